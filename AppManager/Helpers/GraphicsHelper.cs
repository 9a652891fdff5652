/*
 * Lines and filled rectangles come from one white pixel texture, stretched, turned and tinted, and
 * outlined text is the string drawn several times. All of it goes into the SpriteBatch given to
 * Initialize, so Initialize must run before any draw, and draws only work between that batch's
 * Begin and End.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager.Helpers
{
    /// <summary>
    /// Shapes and outlined text, drawn into the frame's SpriteBatch.
    /// </summary>
    public static class GraphicsHelper
    {
        private static SpriteBatch spriteBatch;
        private static Texture2D pixel;

        internal static void Initialize(SpriteBatch frameBatch)
        {
            spriteBatch = frameBatch;
            // A 1x1 white texture takes on exactly the colour passed to Draw, and scaling
            // stretches it to any size.
            pixel = new Texture2D(frameBatch.GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
        }

        public static void DrawLine(Vector2 from, Vector2 to, int width, Color colour)
        {
            Vector2 line = to - from;
            // The pixel is turned by the line's angle and scaled to its length by width. Origin
            // (0, 0.5) pivots on the middle of its left edge, so the line starts at from and its
            // thickness is centred on it. Example: (0,0) to (0,10), width 2, gives angle pi/2 and
            // scale (10, 2).
            spriteBatch.Draw(pixel, from, null, colour, (float)Math.Atan2(line.Y, line.X), new Vector2(0, 0.5f),
                new Vector2(line.Length(), width), SpriteEffects.None, 0);
        }

        public static void DrawRectangle(Rectangle rectangle, Color colour)
        {
            spriteBatch.Draw(pixel, rectangle, colour);
        }

        public static void DrawOutlinedString(SpriteFont font, string text, Vector2 position, Color textColour, Color outlineColour)
        {
            // Eight copies, each one pixel off in a different direction, form the outline; the
            // text is drawn last so it sits on top.
            for (int x = -1; x <= 1; x++)
                for (int y = -1; y <= 1; y++)
                    if (x != 0 || y != 0)
                        spriteBatch.DrawString(font, text, position + new Vector2(x, y), outlineColour);
            spriteBatch.DrawString(font, text, position, textColour);
        }
    }
}
