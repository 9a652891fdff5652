/*
 * A clickable line of text for a MenuScreen. The screen sets Column in AddMenuItem, places and
 * styles the item through CopyLayoutFrom, FastLayout or PositionInsideMenuScreen, then each frame
 * calls Update, hit-tests it with Contains, calls Click on a mouse hit or Enter, and draws it with
 * its selected state. Subclasses change the shown text through DisplayText. Without a Font the
 * item is neither drawn nor hit by the mouse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager
{
    /// <summary>
    /// A line of text in a MenuScreen, drawn from Position; the text itself is what the mouse hits.
    /// Size is the room the layout gives it.
    /// </summary>
    public class MenuItem
    {
        /// <summary>
        /// Cast to int as 0, 1 and 2, these place the item at none, half or all of the spare room.
        /// </summary>
        public enum HorizontalAlign { Left, Center, Right }
        public enum VerticalAlign { Top, Center, Bottom }

        public EventHandler OnClick;

        public SpriteFont Font;
        public Color Colour = Color.White;
        public Color SelectedColour = Color.Yellow;
        public Vector2 Size = new Vector2(200, 40);
        public Vector2 Position;

        protected string text;
        internal int Column;

        protected virtual string DisplayText { get { return text; } }

        public MenuItem(string text)
        {
            this.text = text;
        }

        public void CopyLayoutFrom(MenuItem template)
        {
            Font = template.Font;
            Colour = template.Colour;
            SelectedColour = template.SelectedColour;
            Size = template.Size;
        }

        /// <summary>
        /// Aligns the item's Size inside the menu rectangle of the screen.
        /// </summary>
        public void PositionInsideMenuScreen(MenuScreen menuScreen, HorizontalAlign horizontal, VerticalAlign vertical)
        {
            Vector2 room = menuScreen.MenuSize - Size;
            // With MenuSize 960x540, Size 200x40, Center and Top: room is (760, 500), so Position
            // is MenuOffset plus (380, 0).
            Position = menuScreen.MenuOffset + new Vector2(room.X * (int)horizontal, room.Y * (int)vertical) * 0.5f;
        }

        internal bool Contains(Vector2 point)
        {
            if (Font == null)
                return false;
            // The hit area follows the measured text, not Size.
            Vector2 size = Font.MeasureString(DisplayText);
            return new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y).Contains(point);
        }

        internal virtual void Update(bool hasInput)
        {
        }

        internal virtual void Click()
        {
            if (OnClick != null)
                OnClick(this, EventArgs.Empty);
        }

        internal void Draw(SpriteBatch spriteBatch, bool isSelected)
        {
            if (Font != null)
                spriteBatch.DrawString(Font, DisplayText, Position, isSelected ? SelectedColour : Colour);
        }
    }
}
