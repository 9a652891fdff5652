/*
 * Holds text as paragraphs of lines, each with an optional header, and draws them in black as one
 * column. ParagraphList keeps the fonts and spacing. It walks the paragraphs in the order they
 * were added, moving a running position down after each header, each line and each paragraph.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AppManager
{
    /// <summary>
    /// An optional header with lines of text under it.
    /// </summary>
    public class Paragraph
    {
        private List<string> lines = new List<string>();

        public string Header { get; set; }

        /// <summary>
        /// Every line ends with the platform newline, the last one included, so a paragraph with no
        /// lines gives an empty string.
        /// </summary>
        public string Text { get { return string.Concat(lines.ConvertAll(line => line + System.Environment.NewLine)); } }

        internal IEnumerable<string> Lines { get { return lines; } }

        /// <summary>
        /// Header is null here, and Draw skips a null header.
        /// </summary>
        public Paragraph()
            : this(null)
        {
        }

        public Paragraph(string header)
        {
            Header = header;
        }

        public void AddLine(string line)
        {
            lines.Add(line);
        }
    }

    /// <summary>
    /// Paragraphs drawn one under the other from Position: each header, then headerSpace pixels,
    /// then its lines indented by indent, then paragraphSpace pixels before the next paragraph.
    /// </summary>
    public class ParagraphList
    {
        private List<Paragraph> paragraphs = new List<Paragraph>();
        private SpriteFont headerFont;
        private int indent;
        private int paragraphSpace;
        private int headerSpace;

        public SpriteFont Font { get; private set; }
        public Vector2 Position { get; set; }

        public Paragraph this[int index] { get { return paragraphs[index]; } }

        public ParagraphList(SpriteFont font, SpriteFont headerFont, Vector2 position, int indent, int paragraphSpace, int headerSpace)
        {
            Font = font;
            this.headerFont = headerFont;
            Position = position;
            this.indent = indent;
            this.paragraphSpace = paragraphSpace;
            this.headerSpace = headerSpace;
        }

        public void Add(Paragraph paragraph)
        {
            paragraphs.Add(paragraph);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 position = Position;
            foreach (Paragraph paragraph in paragraphs)
            {
                if (paragraph.Header != null)
                {
                    spriteBatch.DrawString(headerFont, paragraph.Header, position, Color.Black);
                    // The header advances by its measured height plus headerSpace. Lines advance
                    // by the font's LineSpacing, so even an empty line takes up room. Example: a
                    // header 30 high, headerSpace 5, two lines with LineSpacing 20 and
                    // paragraphSpace 10 put the next paragraph 30+5+40+10 = 85 pixels lower.
                    position.Y += headerFont.MeasureString(paragraph.Header).Y + headerSpace;
                }
                foreach (string line in paragraph.Lines)
                {
                    // Only lines are indented; the header stays at the list's x.
                    spriteBatch.DrawString(Font, line, position + new Vector2(indent, 0), Color.Black);
                    position.Y += Font.LineSpacing;
                }
                position.Y += paragraphSpace;
            }
        }
    }
}
