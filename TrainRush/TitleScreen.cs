/*
 * Builds the main menu: the constructor initializes the level factory, adds five items whose
 * clicks push the level select, highscores, settings and about screens or exit, and lays them out
 * along the bottom of the screen; OnApplyGraphics repeats the sizing and layout after a resolution
 * change.
 */
using System;
using AppManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager.Helpers;

namespace TrainRush
{
    class TitleScreen : FavMenuScreen
    {
        public TitleScreen(ScreenManager sM) : base(sM, true, false)
        {
            // Runs once when the title screen is built, before any menu item can open level
            // selection.
            LevelFactory.Initialize(content);
            backgroundSprite = content.Load<Texture2D>("Sprites/Grass");

            // The menu spans the width less 120 pixels, is 300 tall, and sits against the bottom
            // with a 60 pixel left margin; e.g. at 1280 by 720 the size is 1160 by 300 and the
            // offset (60, 420).
            MenuSize = new Vector2(screenManager.ScreenResolution.X - 120, 300);
            MenuOffset = new Vector2(60, screenManager.ScreenResolution.Y - MenuSize.Y);

             
            #region PlayGame
            MenuItem playGame = new MenuItem("Play Game");
            base.AddMenuItem(playGame, 0);
            playGame.OnClick += delegate(object o, EventArgs e)
            {
                screenManager.AddScreen(new LevelSelectScreen(screenManager));
            };
            #endregion

            #region HighScoreListScreen
            MenuItem highscoreScreen = new MenuItem("Highscores");
            base.AddMenuItem(highscoreScreen, 0);
            highscoreScreen.OnClick += delegate(object o, EventArgs e)
            {
                screenManager.AddScreen(new HighscoreScreen(screenManager));
            };
            #endregion
 
            #region SettingsScreen
            MenuItem settingsScreen = new MenuItem("Settings");
            base.AddMenuItem(settingsScreen, 0);
            settingsScreen.OnClick += delegate(object o, EventArgs e)
            {
                screenManager.AddScreen(new SettingsScreen(screenManager));
            };
            #endregion

            #region AboutScreen
            MenuItem aboutScreen = new MenuItem("About");
            base.AddMenuItem(aboutScreen, 0);
            aboutScreen.OnClick += delegate(object o, EventArgs e)
            {
                screenManager.AddScreen(new AboutScreen(screenManager));
            };
            #endregion

            #region Exit
            MenuItem exit = new MenuItem("Exit");
            base.AddMenuItem(exit, 0);
            exit.OnClick += delegate(object o, EventArgs e)
            {
                Exit();
            };
            #endregion

            //LAY MENU items OUT
            base.FastLayout(this.FavMenuItem);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Draw(spriteBatch, gameTime);

            SpriteFont smallFont = content.Load<SpriteFont>("Fonts/ParagraphFont");
            // Drawn after the base so it sits over the menu, 140 pixels in from the right edge and
            // 30 up from the bottom.
            spriteBatch.DrawString(smallFont, "Version 1.2", screenManager.ScreenResolution - new Vector2(140, 30), Color.Black);
        }

        /// <summary>
        /// Called after the resolution changes; recomputes the menu width and its place at the
        /// bottom edge, and lays the items out again.
        /// </summary>
        public override void OnApplyGraphics()
        {
            MenuSize = new Vector2(screenManager.ScreenResolution.X - 120, 300);
            MenuOffset = new Vector2(60, screenManager.ScreenResolution.Y - MenuSize.Y);

            base.FastLayout(this.FavMenuItem);
        }

        //Exit game through Escape
        public override void OnEscapePress()
        {
            // Escape on the title screen quits the whole game through the screen manager.
            Exit();
        }

        //Exit function
        public void Exit()
        {
            screenManager.Exit();
        }

    }
}
