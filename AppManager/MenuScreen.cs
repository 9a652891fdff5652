using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// A screen of menu items in columns. The item under the mouse, or the one reached with the
    /// arrow keys, is selected; a left click or Enter on it raises its OnClick.
    /// </summary>
    public class MenuScreen : Screen
    {
        protected Texture2D backgroundSprite;

        /// <summary>
        /// When false only Up and Down move the selection, otherwise Left and Right do too.
        /// </summary>
        public bool HorizontalAndVerticalArrowKeys = true;
        public Vector2 MenuOffset;
        public Vector2 MenuSize;
        public int NrOfColumns = 1;

        private List<MenuItem> items = new List<MenuItem>();
        private MenuItem selected;
        private Vector2 lastMousePosition;

        public MenuScreen(ScreenManager screenManager, bool visible, bool transparent)
            : base(screenManager, visible, transparent)
        {
            MenuSize = screenManager.ScreenResolution;
        }

        public void AddMenuItem(MenuItem item, int column)
        {
            item.Column = column;
            items.Add(item);
        }

        /// <summary>
        /// Gives every item the template's look and stacks each column's items from the top of the
        /// menu rectangle, the columns side by side.
        /// </summary>
        public void FastLayout(MenuItem template)
        {
            float columnWidth = MenuSize.X / NrOfColumns;
            for (int column = 0; column < NrOfColumns; column++)
            {
                Vector2 position = MenuOffset + new Vector2(column * columnWidth, 0);
                foreach (MenuItem item in items.Where(i => i.Column == column))
                {
                    item.CopyLayoutFrom(template);
                    item.Position = position;
                    position.Y += item.Size.Y;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            bool hasInput = HasInput;
            foreach (MenuItem item in items.ToList())
                item.Update(hasInput);
            if (!hasInput || items.Count == 0)
                return;

            Vector2 mouse = InputManager.MousePosition();
            MenuItem underMouse = items.FirstOrDefault(i => i.Contains(mouse));
            if (mouse != lastMousePosition)
            {
                selected = underMouse;
                lastMousePosition = mouse;
            }

            int index = items.IndexOf(selected);
            if (InputManager.IsKeyHit(Keys.Down) || (HorizontalAndVerticalArrowKeys && InputManager.IsKeyHit(Keys.Right)))
                selected = items[(index + 1) % items.Count];
            if (InputManager.IsKeyHit(Keys.Up) || (HorizontalAndVerticalArrowKeys && InputManager.IsKeyHit(Keys.Left)))
                selected = items[index <= 0 ? items.Count - 1 : index - 1];

            if (InputManager.IsLeftMouseHit() && underMouse != null)
            {
                selected = underMouse;
                underMouse.Click();
            }
            else if (InputManager.IsKeyHit(Keys.Enter) && selected != null)
            {
                selected.Click();
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (backgroundSprite != null)
                spriteBatch.Draw(backgroundSprite, new Rectangle(0, 0, (int)screenManager.ScreenResolution.X, (int)screenManager.ScreenResolution.Y), Color.White);

            foreach (MenuItem item in items)
                item.Draw(spriteBatch, item == selected);
        }
    }
}
