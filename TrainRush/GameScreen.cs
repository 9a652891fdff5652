/*
 * Runs one play session as a screen: it wraps a TrainGameEnvironment, passes Update and Draw to
 * it, and plays the theme through an audio engine, sound bank, wave bank and cue that it creates
 * and releases itself. Each Update watches the environment state, and once it reaches KABOOM or
 * YAY it either opens high-score entry or ends the session. Exit removes the screen and disposes
 * the audio objects, and Restart calls it before starting the same level again.
 */
using System;
using AppManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using AppManager.Helpers;

namespace TrainRush
{
  class GameScreen: Screen
  {
		TrainGameEnvironment environment;

		AudioEngine audioEngine;
		SoundBank soundBank;
		WaveBank waveBank;
		Cue cue;

		Texture2D textureGrass; // background

		public int Score {
			get {
				return environment.Score;
			}
		}
		public TimeSpan Time {
			get {
				return environment.Time;
			}
		}
		public int LevelId
		{
			get {
				return environment.LevelId;
			}
		}
		public LevelFactory.GameMode GameMode {
			get {
				return environment.GameMode;
			}
		}

		public GameScreen(ScreenManager sM, TrainGameEnvironment env) : base(sM, true, false)
		{
			environment = env;
			// Music
			audioEngine = new AudioEngine(@"Content\Music\traintheme.xgs");
			soundBank = new SoundBank(audioEngine, @"Content\Music\Sound Bank.xsb");
			waveBank = new WaveBank(audioEngine, @"Content\Music\Wave Bank.xwb");
			cue = soundBank.GetCue("Theme");
			// The setting is mapped linearly, so a MusicVolume of 100 gives 6 and 0 gives -30; at
			// 0 the cue is never started at all.
			cue.SetVariable("Volume", 0.36f * Settings.Get.MusicVolume - 30f);
			if (Settings.Get.MusicVolume > 0)
			{
				cue.Play();
			}


			textureGrass = content.Load<Texture2D>("Sprites/Grass");
			if (Settings.Get.ShowTutorial)
			{
				// The environment is frozen before the overlay is stacked so nothing moves under
				// the tutorial; the overlay unpauses it when dismissed.
				environment.TogglePause(true);
				screenManager.AddScreen(new TutorialOverlay(screenManager, environment));
			}
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			environment.Update(gameTime);
			audioEngine.Update();

			// Waiting until the message screen is hidden lets the "Game over" text finish first; a
			// score of zero has nothing to record, so the session just ends.
			if (environment.State == TrainGameEnvironment.GameState.KABOOM && !MessageScreen.Visible) {
				if (environment.Score > 0)
				{
					screenManager.AddScreen(new EnterHighScoreScreen(screenManager, this));
					IsActive = false;
				}
				else
				{
					Exit();
				}
			}
			if (environment.State == TrainGameEnvironment.GameState.YAY && !MessageScreen.Visible) {
				if (environment.Score > 0)
				{
					screenManager.AddScreen(new EnterHighScoreScreen(screenManager, this));
					IsActive = false;
				}
				else
				{
					Exit();
				}

			}

		}

		/// <summary>
		/// Freezes the environment before pushing the in-game menu, which is handed this screen;
		/// Continue is the public way to unpause.
		/// </summary>
		public override void OnEscapePress()
		{
			if (InputManager.IsKeyHit(Keys.Escape))
			{
				environment.TogglePause(true);
				screenManager.AddScreen(new GameMenuScreen(screenManager, this));
			}
			
		}

    public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
    {
			spriteBatch.Draw(textureGrass, Vector2.Zero, Color.White);
			environment.Draw(gameTime, spriteBatch);

			// Each HUD row sits 20 pixels below the last, starting at y=10; Combo only appears in
			// NORMAL mode, so Time lands at y=50 there and at y=30 otherwise.
			int currentY = 0;
			SpriteFont hudFont = content.Load<SpriteFont>("Fonts/HUDFont");
			spriteBatch.DrawString(hudFont, "Score: " + environment.Score, new Vector2(10, 10 + 20 * currentY++), Color.LightYellow);
			if (environment.GameMode == LevelFactory.GameMode.NORMAL)
			{
				spriteBatch.DrawString(hudFont, "Combo: " + environment.Combo + "x", new Vector2(10, 10 + 20 * currentY++), Color.LightYellow);
			}
			// The colon is escaped because TimeSpan custom format strings treat an unescaped colon
			// as invalid.
			spriteBatch.DrawString(hudFont, "Time : " + environment.Time.ToString("mm\\:ss"), new Vector2(10, 10+20 * currentY++), Color.LightYellow);
    }

		public void Continue()
		{
			environment.TogglePause(false);
		}

		/// <summary>
		/// Exit runs first so this screen's music and audio objects are released before a new
		/// session with the same rail count, mode and level is started.
		/// </summary>
		public void Restart()
		{
			Exit();
			LevelSelectScreen.StartLevel(screenManager, environment.AmountOfRails, GameMode, LevelId);
		}

		public void Exit()
		{
			Remove();
			// The cue is stopped immediately before being disposed, and the engine is disposed
			// last, after the banks that were created from it.
			cue.Stop(AudioStopOptions.Immediate);
			cue.Dispose();
			soundBank.Dispose();
			waveBank.Dispose();
			audioEngine.Dispose();
		}
	}
}
