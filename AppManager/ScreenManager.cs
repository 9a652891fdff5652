using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace AppManager
{
    /// <summary>
    /// The stack of screens. Overlays stay above the other screens, each group in the order added;
    /// the message stays above them all.
    /// </summary>
    public class ScreenManager
    {
        private Game game;
        private GraphicsDeviceManager graphics;
        private List<Screen> screens = new List<Screen>();
        private bool messageUp;

        public ContentLibrary Content { get; private set; }

        public Vector2 ScreenResolution { get; set; }
        public bool FullScreen { get; set; }
        public bool MouseVisible { get; set; }

        public ScreenManager(Game game, GraphicsDeviceManager graphics, ContentLibrary content)
        {
            this.game = game;
            this.graphics = graphics;
            Content = content;
            ScreenResolution = new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
        }

        public void ApplyGraphicChanges()
        {
            graphics.PreferredBackBufferWidth = (int)ScreenResolution.X;
            graphics.PreferredBackBufferHeight = (int)ScreenResolution.Y;
            graphics.IsFullScreen = FullScreen;
            graphics.ApplyChanges();
            game.IsMouseVisible = MouseVisible;

            foreach (Screen screen in stack())
                screen.OnApplyGraphics();
        }

        public void AddScreen(Screen screen)
        {
            screens.Add(screen);
        }

        internal void RemoveScreen(Screen screen)
        {
            screens.Remove(screen);
        }

        public void Exit()
        {
            game.Exit();
        }

        /// <summary>
        /// Menu input and Escape go to the top screen alone, and to none while a message is up.
        /// </summary>
        internal bool HasInput(Screen screen)
        {
            List<Screen> current = stack();
            return !messageUp && !MessageScreen.Visible && current.Count > 0 && current[current.Count - 1] == screen;
        }

        public void Update(GameTime gameTime)
        {
            // The key or click that closes a message goes no further this frame.
            messageUp = MessageScreen.Visible;
            MessageScreen.Update(gameTime);

            // Screens added or removed from here on only count from the next frame.
            List<Screen> current = stack();
            if (current.Count == 0)
                return;

            if (!messageUp && InputManager.IsKeyHit(Keys.Escape))
                current[current.Count - 1].OnEscapePress();

            foreach (Screen screen in uncovered(current))
            {
                if (screen.IsActive && screens.Contains(screen))
                    screen.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            foreach (Screen screen in uncovered(stack()))
            {
                if (screen.Visible)
                    screen.Draw(spriteBatch, gameTime);
            }

            MessageScreen.Draw(spriteBatch, Content, ScreenResolution);
        }

        private List<Screen> stack()
        {
            return screens.Where(s => !(s is Overlay)).Concat(screens.Where(s => s is Overlay)).ToList();
        }

        /// <summary>
        /// The topmost opaque screen and everything above it.
        /// </summary>
        private static IEnumerable<Screen> uncovered(List<Screen> stack)
        {
            return stack.Skip(Math.Max(0, stack.FindLastIndex(s => !s.Transparent)));
        }
    }
}
