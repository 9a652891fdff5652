/*
 * Shows one highscore table chosen by game mode and difficulty, and by online or local source when
 * online scores are enabled; changing any selector rebuilds the table. The static
 * CreateHighScoreList fills a ParagraphList from Highscore.Request and can also work out the rank
 * a given score would take, leaving an empty line there. Update compares
 * HighscoreManager.ManagerState with the state recorded at the last build, so a pending online
 * fetch is redrawn once it finishes or fails.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using TrainRush.Highscores;

namespace TrainRush
{
	class HighscoreScreen : FavMenuScreen
	{
		private MenuItemList miGameMode;
		private MenuItemList miGameLevel;
		private MenuItemList miSource;
		protected ParagraphList text;
		private HighscoreManager.State hManagerState;

		public HighscoreScreen(ScreenManager sM)
			: base(sM, true, false)
		{
			MenuOffset = new Vector2(60, 30);
			MenuSize = new Vector2(screenManager.ScreenResolution.X - 120, screenManager.ScreenResolution.Y - 60);

			MenuItem back = new MenuItem("Back");
			AddMenuItem(back, 0);
			back.OnClick += (o, e) => { Remove(); };

			miGameMode = new MenuItemList("", new List<string>(2) { "Normal", "Survival" });
			AddMenuItem(miGameMode, 0);
			miGameMode.OnClick += (o, e) => { createHighScoreList(); };

			miGameLevel = new MenuItemList("", new List<string>(4) { "Easy", "Medium", "Hard", "Impossible" });
			AddMenuItem(miGameLevel, 0);
			miGameLevel.OnClick += (o, e) => { createHighScoreList(); };

			miSource = new MenuItemList("", new List<string>(4){ "Online", "Local" });
			if (Settings.Get.OnlineScores)
			{
				this.AddMenuItem(miSource, 0);
				miSource.OnClick += (o, e) => { createHighScoreList(); };
			}
			else
			{
				// Without the online option, the source selector is never shown. Index 1 selects
				// Local, because the table treats only index 0 as online.
				miSource.SelectedIndex = 1;
			}

			MenuItem resetHs = new MenuItem("Reset highscores");
			AddMenuItem(resetHs, 0);
			resetHs.OnClick += resetHighscores;

			// let other menu items be positioned relative
			this.createHighScoreList();
			FastLayout(FavMenuItem);

			// do position spill in Topleft
			miGameMode.Position = new Vector2(300, 50);
			miGameLevel.Position = new Vector2(440, 50);
			miSource.Position = new Vector2(625, 50);

			// Layout of buttons
			resetHs.PositionInsideMenuScreen(this, MenuItem.HorizontalAlign.Center, MenuItem.VerticalAlign.Bottom);
			back.Size = new Vector2(back.Size.X / 2, back.Size.Y);
			back.PositionInsideMenuScreen(this, MenuItem.HorizontalAlign.Right, MenuItem.VerticalAlign.Bottom);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (HighscoreManager.ManagerState != this.hManagerState)
			{
				this.createHighScoreList();
			}

		}

		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			base.Draw(spriteBatch, gameTime);

			this.text.Draw(spriteBatch, gameTime);
		}

		private void createHighScoreList()
		{
			SpriteFont h1 = content.Load<SpriteFont>("Fonts/MenuHeaderFont");
			SpriteFont p = content.Load<SpriteFont>("Fonts/ParagraphFont");
			// A new ParagraphList is built on each rebuild, so lines from the previous table are
			// discarded rather than added to.
			this.text = new ParagraphList(p, h1, new Vector2(60, 40),
				10, 50, 26);

			CreateHighScoreList(text, miSource.SelectedIndex == 0,
				(LevelFactory.GameMode)miGameMode.SelectedIndex, miGameLevel.SelectedIndex);
			this.hManagerState = HighscoreManager.ManagerState;
		}

		public static void CreateHighScoreList(ParagraphList text, bool online, LevelFactory.GameMode gameMode, int levelIndex)
		{
			// Callers that need no reserved rank pass 0. With scores of zero or more, no gap is
			// placed, and the resulting rank is thrown away.
			int dummyInt = 0;
			CreateHighScoreList(text, online, gameMode, levelIndex, ref dummyInt);
		}

		/// <summary>
		/// Writes a heading, then one line per score into text[0]. It then turns the ref argument
		/// from a score into the zero-based rank that score would take, with an empty line written
		/// at that rank; an equal score ranks below the existing one.
		/// </summary>
		public static void CreateHighScoreList(ParagraphList text, bool online, LevelFactory.GameMode gameMode, int levelIndex,
			ref int optionalScoreToReserveASpotFor)
		{
			bool optionalScoreFound = false;
			text.Add(new Paragraph("Highscores"));

			if (online && Settings.Get.OnlineScores)
			{
				switch (HighscoreManager.ManagerState)
				{
					case HighscoreManager.State.OK:
						Highscore[] fetchedScores = Highscore.Request(gameMode, levelIndex, true);
						// A score above the top entry goes first: with 500, 300, 100, a score of
						// 600 gets the empty line before 500 and rank 0.
						if (!optionalScoreFound && fetchedScores.Length > 0 && optionalScoreToReserveASpotFor > fetchedScores[0].Score)
						{
							text[0].AddLine("");
							optionalScoreFound = true;
							optionalScoreToReserveASpotFor = 0;
						}
						for (int i = 0; i < fetchedScores.Length; i++)
						{
							text[0].AddLine(fetchedScores[i].ToString());
							// Places the gap between an entry at or above the score and the next
							// entry below it: with 500, 300, 100, a score of 350 gets rank 1, and
							// 300 gets rank 2.
							if (!optionalScoreFound && 
								i+1 < fetchedScores.Length && optionalScoreToReserveASpotFor <= fetchedScores[i].Score &&
								optionalScoreToReserveASpotFor > fetchedScores[i+1].Score)
							{
								text[0].AddLine("");
								optionalScoreFound = true;
								optionalScoreToReserveASpotFor = i + 1;
							}
						}
						// A score that fits no pair checked, such as 50 against 500, 300, 100,
						// gets rank 3 (the list length) and no empty line; an empty list gives
						// rank 0.
						if (!optionalScoreFound)
						{
							optionalScoreFound = true;
							optionalScoreToReserveASpotFor = fetchedScores.Length;
						}
					break;
					case HighscoreManager.State.LOADING:
						text[0].AddLine("Loading highscores...");
					break;
					case HighscoreManager.State.ERROR:
						text[0].AddLine("An error occured when retrieving the highscores.");
					break;
				}
				// While loading, or after an error, no scores are listed, so the reserved rank
				// becomes 0.
				if (!optionalScoreFound)
				{
					optionalScoreFound = true;
					optionalScoreToReserveASpotFor = 0;
				}
			}
			else
			{
				// Used whenever online is not requested or online scores are disabled, whatever
				// the manager's state.
				Highscore[] local_hs = Highscore.Request(gameMode, levelIndex, false);
				if (!optionalScoreFound && local_hs.Length > 0 && optionalScoreToReserveASpotFor > local_hs[0].Score)
				{
					text[0].AddLine("");
					optionalScoreFound = true;
					optionalScoreToReserveASpotFor = 0;
				}
				for (int i = 0; i < local_hs.Length; i++)
				{
					text[0].AddLine(local_hs[i].ToString());
					if (!optionalScoreFound &&
						i + 1 < local_hs.Length && optionalScoreToReserveASpotFor <= local_hs[i].Score &&
						optionalScoreToReserveASpotFor > local_hs[i + 1].Score)
					{
						text[0].AddLine("");
						optionalScoreFound = true;
						optionalScoreToReserveASpotFor = i + 1;
					}
				}
				if (!optionalScoreFound)
				{
					optionalScoreFound = true;
					optionalScoreToReserveASpotFor = local_hs.Length;
				}
			}
		}

		private void resetHighscores(object o, EventArgs e)
		{
			// Zeroes the in-memory tables in Settings, then rebuilds the shown table.
			Settings.Get.ResetHighscores();
			createHighScoreList();
		}

	}
}
