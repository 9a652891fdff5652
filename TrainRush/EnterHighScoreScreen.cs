/*
 * Shows the highscore list for the finished game's mode and level, with a name textbox placed on
 * the row where the new score lands, and saves the score once a non-empty name is entered.
 * nameIndex starts as the score and is passed by reference to HighscoreScreen.CreateHighScoreList.
 * The value it holds afterwards is used as the number of list lines above the textbox. Update
 * saves through Highscores.Highscore.Add, then exits the game screen and removes this one. Escape
 * is ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;

namespace TrainRush
{
    internal class EnterHighScoreScreen : FavMenuScreen
    {
        private MenuItemTextbox tbHSName;
        private GameScreen gameScreen;
        private ParagraphList text;

        public EnterHighScoreScreen(ScreenManager sM, GameScreen gameScreen)
            : base(sM, true, true)
        {
            this.gameScreen = gameScreen;
            backgroundSprite = null;

            SpriteFont headerFont = content.Load<SpriteFont>("Fonts/MenuHeaderFont");

            text = new ParagraphList(FavMenuItem.Font, headerFont, new Vector2(60, 10),
                (int)FavMenuItem.Font.MeasureString("- ").X, 50, 26);

            int nameIndex = this.gameScreen.Score;

            HighscoreScreen.CreateHighScoreList(text, Settings.Get.OnlineScores, this.gameScreen.GameMode, this.gameScreen.LevelId, ref nameIndex);

            text[0].Header = "New highscore!";

            tbHSName = new MenuItemTextbox("- Name", 15);
            AddMenuItem(tbHSName, 0);
            tbHSName.CopyLayoutFrom(FavMenuItem);

            string spaces = Environment.NewLine;
            // For n = nameIndex above 0, spaces is the text of the first n lines plus one more
            // line break, so its measured height reaches down to the textbox row. For example, n =
            // 2 keeps two lines and adds a break.
            if (nameIndex > 0) spaces = text[0].Text.Substring(0, indexOfNth(text[0].Text, Environment.NewLine, nameIndex)) + Environment.NewLine;

            tbHSName.Position = text.Position + new Vector2(0, (int)headerFont.MeasureString(text[0].Header).Y + (int)text.Font.MeasureString(spaces).Y);
            // With n = 0, spaces is a lone line break, so the box is moved up 30 pixels toward the
            // top row.
            if (nameIndex == 0) tbHSName.Position -= new Vector2(0, 30);

            tbHSName.SelectedColour = Color.Black;
        }

        /// <summary>
        /// Returns the index of the position-th occurrence of toFind, searching each time from just
        /// past the previous hit. It returns -1 if there are fewer occurrences, or if position is 0
        /// or less.
        /// </summary>
        private static int indexOfNth(string source, string toFind, int position)
        {
            int retval = -1;
            for (int i = 0; i < position; i++)
            {
                retval = source.IndexOf(toFind, retval + 1);
                if (retval == -1) break;
            }
            return retval;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Requiring a non-empty value stops Enter on a blank box from saving a nameless score.
            if (tbHSName.EnterPressed && tbHSName.Value != "")
            {
                Highscores.Highscore.Add(tbHSName.Value, gameScreen.GameMode, gameScreen.LevelId, gameScreen.Score, gameScreen.Time);
                gameScreen.Exit();
                Remove();
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // background colour
            Texture2D pixel = content.Load<Texture2D>("Pixel");
            // A full-screen tint from the one-pixel texture dims whatever lies beneath this
            // screen.
            spriteBatch.Draw(pixel, new Rectangle(0, 0, (int)screenManager.ScreenResolution.X, (int)screenManager.ScreenResolution.Y), new Color(60, 60, 60, 60));

            // if there's a problem with online highscores, display warning
            if (Settings.Get.OnlineScores && Highscores.HighscoreManager.ManagerState == Highscores.HighscoreManager.State.ERROR)
            {
                string errorMessage = "There was a problem with online highscores. Your score will only be saved locally.";
                SpriteFont detailsFont = content.Load<SpriteFont>("Fonts/ParagraphFont");
                Vector2 messageSize = detailsFont.MeasureString(errorMessage);

                // Half of the free width centres the message horizontally, and it sits 40 pixels
                // above the bottom edge.
                spriteBatch.DrawString(detailsFont, errorMessage, new Vector2(0.5f * (screenManager.ScreenResolution.X - messageSize.X), screenManager.ScreenResolution.Y - 40), Color.DarkRed);
            }

            text.Draw(spriteBatch, gameTime);

            // Drawn last, so whatever the base screen draws appears on top of the tint and the
            // list.
            base.Draw(spriteBatch, gameTime);
        }

        public override void OnEscapePress()
        {
            // Don't
        }
    }
}
