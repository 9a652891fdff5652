using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// Shows "label: value". While its screen has the input, typed letters, digits and spaces go
    /// into Value up to maxLength and Backspace takes one off.
    /// </summary>
    public class MenuItemTextbox : MenuItem
    {
        private int maxLength;
        public string Value = "";

        /// <summary>
        /// True in the frame Enter is hit.
        /// </summary>
        public bool EnterPressed { get; private set; }

        protected override string DisplayText { get { return text + ": " + Value; } }

        public MenuItemTextbox(string label, int maxLength)
            : base(label)
        {
            this.maxLength = maxLength;
        }

        internal override void Update(bool hasInput)
        {
            EnterPressed = hasInput && InputManager.IsKeyHit(Keys.Enter);
            if (!hasInput)
                return;

            if (InputManager.IsKeyHit(Keys.Back) && Value.Length > 0)
                Value = Value.Substring(0, Value.Length - 1);

            bool shift = InputManager.IsKeyDown(Keys.LeftShift) || InputManager.IsKeyDown(Keys.RightShift);
            for (Keys key = Keys.A; key <= Keys.Z; key++)
                type(key, shift ? (char)key : char.ToLower((char)key));
            for (Keys key = Keys.D0; key <= Keys.D9; key++)
                type(key, (char)key);
            type(Keys.Space, ' ');
        }

        private void type(Keys key, char character)
        {
            if (InputManager.IsKeyHit(key) && Value.Length < maxLength)
                Value += character;
        }
    }
}
