/*
 * Keeps two snapshots of the keyboard and mouse so that a fresh press can be told from a hold. A
 * hit means down now and up last frame; a release means the reverse. Update must be called once
 * per frame before any query, and before the first call every state is the default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AppManager.Helpers
{
    /// <summary>
    /// This frame's and the last frame's keyboard and mouse, handed in once a frame.
    /// </summary>
    public static class InputManager
    {
        private static KeyboardState keyboard;
        private static KeyboardState lastKeyboard;
        private static MouseState mouse;
        private static MouseState lastMouse;

        public static void Update(KeyboardState keyboardState, MouseState mouseState)
        {
            // The current state becomes the last one before the new one is stored. A second call
            // in the same frame would make last equal current, so every hit would vanish.
            lastKeyboard = keyboard;
            lastMouse = mouse;
            keyboard = keyboardState;
            mouse = mouseState;
        }

        public static bool IsKeyHit(Keys key)
        {
            return keyboard.IsKeyDown(key) && lastKeyboard.IsKeyUp(key);
        }

        internal static bool IsKeyDown(Keys key)
        {
            return keyboard.IsKeyDown(key);
        }

        public static bool IsAnyKeyPressed()
        {
            // Counts every key held, not only new presses, so holding a key keeps this true.
            return keyboard.GetPressedKeyCount() > 0;
        }

        public static bool IsLeftMouseHit()
        {
            return mouse.LeftButton == ButtonState.Pressed && lastMouse.LeftButton == ButtonState.Released;
        }

        public static bool IsLeftMousePressed()
        {
            return mouse.LeftButton == ButtonState.Pressed;
        }

        public static bool IsLeftMouseReleased()
        {
            return mouse.LeftButton == ButtonState.Released && lastMouse.LeftButton == ButtonState.Pressed;
        }

        public static Vector2 MousePosition()
        {
            return new Vector2(mouse.X, mouse.Y);
        }
    }
}
