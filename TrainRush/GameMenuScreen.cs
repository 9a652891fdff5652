/*
 * In-game pause menu drawn over a running GameScreen. It dims the whole screen with a translucent
 * rectangle and lists five actions that either call back into the game or push other screens.
 * Escape is handled like Continue, so the game resumes before the menu is removed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;

namespace TrainRush
{
    class GameMenuScreen : FavMenuScreen
    {
        private GameScreen game;

        public GameMenuScreen(ScreenManager sM, GameScreen game)
            : base(sM, visible: true, transparant: true)
        {
            this.game = game;
            // As a transparent overlay, it drops the grass background set by FavMenuScreen so the
            // game stays visible beneath.
            backgroundSprite = null;

            MenuSize = new Vector2(150, 150);
            // Centres the 150×150 menu and then lifts it by Offset; at 800×600 this gives (325,
            // 225) minus 60 on Y, so (325, 165).
            MenuOffset = (this.screenManager.ScreenResolution - MenuSize) / 2 + new Vector2(0, -1 * Offset);

            // Continue
            MenuItem Continue = new MenuItem("Continue");
            this.AddMenuItem(Continue, 0);
            Continue.OnClick += new EventHandler(continueGame);
            // Restart
            MenuItem restart = new MenuItem("Restart");
            this.AddMenuItem(restart, 0);
            restart.OnClick += (o, e) => { Remove(); this.game.Restart(); };
			// Highscores
			MenuItem highscores = new MenuItem("Highscores");
			this.AddMenuItem(highscores, 0);
			// Highscores and About are pushed on top without removing this menu, so closing them
			// returns here.
			highscores.OnClick += (o, e) => { this.screenManager.AddScreen(new HighscoreScreen(this.screenManager)); };
            // About
            MenuItem instruction = new MenuItem("About");
            this.AddMenuItem(instruction, 0);
            instruction.OnClick += (o, e) => { this.screenManager.AddScreen(new AboutScreen(this.screenManager)); };
            // Exit
            MenuItem exit = new MenuItem("Exit");
            this.AddMenuItem(exit, 0);
            exit.OnClick += (o, e) => { Remove(); this.game.Exit(); };

            base.FastLayout(FavMenuItem);
        }

        public override void OnEscapePress()
        {
            // Replaces the base Remove-only behaviour so the game is resumed as well.
            continueGame(this, EventArgs.Empty);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Texture2D pixel = this.content.Load<Texture2D>("Pixel");
            spriteBatch.Draw(pixel, new Rectangle(0, 0,
                 (int)this.screenManager.ScreenResolution.X,
                 (int)this.screenManager.ScreenResolution.Y), new Color(60, 60, 60, 60));
            base.Draw(spriteBatch, gameTime);
        }

        private void continueGame(object o, EventArgs e)
        {
            this.game.Continue();
            Remove();
        }
    }
}
