using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// One message, centred above every screen. It shows after its delay and goes after its
    /// duration, or at a key or click once the input has been let go since it showed.
    /// </summary>
    public static class MessageScreen
    {
        private const string fontName = "Fonts/MenuHeaderFont";

        private static string text;
        private static Color colour;
        private static float delay;
        private static float duration;
        private static bool background;
        private static float elapsed;
        private static bool inputReleased;

        /// <summary>
        /// True from Show until the message goes.
        /// </summary>
        public static bool Visible { get; private set; }

        public static void Show(string text, Color colour, float delay, float duration, bool background = true)
        {
            MessageScreen.text = text;
            MessageScreen.colour = colour;
            MessageScreen.delay = delay;
            MessageScreen.duration = duration;
            MessageScreen.background = background;
            elapsed = 0;
            inputReleased = false;
            Visible = true;
        }

        internal static void Update(GameTime gameTime)
        {
            if (!Visible)
                return;
            elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (elapsed < delay)
                return;

            bool input = InputManager.IsAnyKeyPressed() || InputManager.IsLeftMousePressed();
            if (elapsed >= delay + duration || (input && inputReleased))
                Visible = false;
            inputReleased |= !input;
        }

        internal static void Draw(SpriteBatch spriteBatch, ContentLibrary content, Vector2 resolution)
        {
            if (!Visible || elapsed < delay)
                return;

            if (background)
                GraphicsHelper.DrawRectangle(new Rectangle(0, 0, (int)resolution.X, (int)resolution.Y), Color.White * 0.6f);

            SpriteFont font = content.Load<SpriteFont>(fontName);
            Vector2 size = font.MeasureString(text);
            spriteBatch.DrawString(font, text, (resolution - size) * 0.5f, colour);
        }
    }
}
