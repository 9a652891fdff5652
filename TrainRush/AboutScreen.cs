/*
 * Shows a static about page over a grass background: the constructor fills a three-paragraph list
 * once, Draw paints the background and then the text, and Update closes the screen on the first
 * key or left click that follows a moment with no input held.
 */
using AppManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;

namespace TrainRush
{
    class AboutScreen : Screen
    {
        protected ParagraphList text;
        /// <summary>
        /// Becomes true on the first update with no key or left button down; until then presses are
        /// ignored, so the press that opened this screen does not close it at once.
        /// </summary>
        bool noInput;
        Texture2D backgroundSprite;

        public AboutScreen(ScreenManager sM) : base(sM, true, false)
        {
            SpriteFont headerFont = content.Load<SpriteFont>("Fonts/MenuHeaderFont");
            SpriteFont paragraphFont = content.Load<SpriteFont>("Fonts/ParagraphFont");
            backgroundSprite = content.Load<Texture2D>("Sprites/Grass");

            text = new ParagraphList(paragraphFont, headerFont, new Vector2(60, 40), 10, 50, 26);
            noInput = false;

            text.Add(new Paragraph());
            text[0].AddLine("This is the story of a new train manager: you.");
            text[0].AddLine("He needed to manage the constant chain of goods.");
            text[0].AddLine("Day in day out.");
            text[0].AddLine("Manually.");
            text[0].AddLine("Poor him.");

            text.Add(new Paragraph("Controls"));
            text[1].AddLine("Use your mouse to drag the trains to the right tracks.");
            // The setting is read once here, so the controls text keeps the wording from when the
            // screen was built even if the setting changes while it is open.
            if (Settings.Get.GoOnDrag) text[1].AddLine("Click a train to pause it, click or drag to unpause.");
            else text[1].AddLine("Click a train to pause or unpause it.");
            text[1].AddLine("Press escape to pause and show the menu.");

            text.Add(new Paragraph("About"));
            text[2].AddLine("Created for the Sample Community 4th gamejam, released under the CC-BY-NC-ND license");
            text[2].AddLine("By Jane Doe and John Smith");
            text[2].AddLine("Credits for the music go to Sample Composer (www.composer.example)");
        }

        public override void Update(GameTime gameTime)
        {
            if(InputManager.IsAnyKeyPressed() || InputManager.IsLeftMousePressed())
            {
                if (noInput)
                {
                    Remove();
                    return;
                }
            }
            else noInput = true;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The background goes first, at the origin, so the paragraphs are drawn over it.
            spriteBatch.Draw(backgroundSprite, Vector2.Zero, Color.White);
            text.Draw(spriteBatch, gameTime);
        }
    }
}
