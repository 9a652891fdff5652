/*
 * Plays the real game's screens through GameHost, picking menu items with arrow keys and Enter.
 * The tests check where each title item and level item leads, what the pause menu does, how
 * settings are saved or dropped, and how the tutorial holds a round. They also cover how local
 * highscore tables are shown, filled from name entry, reset and checked on loading. Settings that
 * a test changes are set back where later tests would notice them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AppManager;
using TrainRush.Highscores;
using Xunit;

namespace TrainRush.Tests
{
    public class ScreenTests
    {
        private static TrainGameEnvironment round(GameScreen screen)
        {
            // Reads the round's private environment to check its tracks and state.
            return GameHost.Private<TrainGameEnvironment>(screen, "environment");
        }

        [Fact]
        public void TitleMenuOpensItsScreensAndEscapeComesBack()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                // The first three title items open these screens in order, and Escape returns each
                // time.
                Type[] opened = { typeof(LevelSelectScreen), typeof(HighscoreScreen), typeof(SettingsScreen) };
                for (int item = 0; item < opened.Length; item++)
                {
                    GameHost.Choose(item);
                    Assert.IsType(opened[item], GameHost.Top);
                    GameHost.Press(Keys.Escape);
                    Assert.IsType<TitleScreen>(GameHost.Top);
                }

                // About closes on any key.
                GameHost.Choose(3);
                Assert.IsType<AboutScreen>(GameHost.Top);
                GameHost.Press(Keys.A);
                Assert.IsType<TitleScreen>(GameHost.Top);
            });
        }

        [Fact]
        public void LevelSelectStartsRoundsOfThreeToSixTracksInTheChosenMode()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.ShowTutorial = false;
                GameHost.Choose(0);
                for (int level = 0; level < 4; level++)
                {
                    // Item level + 1 starts that level; for example, item 1 gives three tracks and
                    // level id 0.
                    GameHost.Choose(level + 1);
                    GameScreen game = Assert.IsType<GameScreen>(GameHost.Top);
                    Assert.Equal(level + 3, round(game).AmountOfRails);
                    Assert.Equal(level, game.LevelId);
                    Assert.Equal(LevelFactory.GameMode.NORMAL, game.GameMode);
                    game.Exit();
                    // Exit brings back the level select, so the next item is chosen from it
                    // without going through the title again.
                    GameHost.Frame();
                }

                // Item 0 of the level select switches to survival before level item 1 is chosen.
                GameHost.Choose(0);
                GameHost.Choose(1);
                Assert.Equal(LevelFactory.GameMode.SURVIVAL, Assert.IsType<GameScreen>(GameHost.Top).GameMode);
            });
        }

        [Fact]
        public void PauseMenuResumesRestartsAndExits()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.ShowTutorial = false;
                LevelSelectScreen.StartLevel(GameHost.Screens, 4, LevelFactory.GameMode.SURVIVAL, 1);
                GameScreen game = (GameScreen)GameHost.Top;

                GameHost.Press(Keys.Escape);
                Assert.IsType<GameMenuScreen>(GameHost.Top);
                // The pause menu freezes the round, and Escape from the menu sets it running
                // again.
                Assert.Equal(TrainGameEnvironment.GameState.FREEZE, round(game).State);
                GameHost.Press(Keys.Escape);
                Assert.Same(game, GameHost.Top);
                Assert.Equal(TrainGameEnvironment.GameState.CHOOCHOO, round(game).State);

                // Continue, Restart, Highscores, About, Exit
                GameHost.Press(Keys.Escape);
                // Restart replaces the round with a new one with the same mode, level and track
                // count, and the old round leaves the stack.
                GameHost.Choose(1);
                GameScreen again = Assert.IsType<GameScreen>(GameHost.Top);
                Assert.NotSame(game, again);
                Assert.Equal(1, again.LevelId);
                Assert.Equal(LevelFactory.GameMode.SURVIVAL, again.GameMode);
                Assert.Equal(4, round(again).AmountOfRails);
                Assert.DoesNotContain(game, GameHost.Stack);

                GameHost.Press(Keys.Escape);
                // Item 4 of the pause menu is Exit, which goes straight back to the title.
                GameHost.Choose(4);
                Assert.IsType<TitleScreen>(GameHost.Top);
            });
        }

        [Fact]
        public void SettingsSaveKeepsAndCancelDropsTheChoices()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings settings = Settings.Get;
                settings.GoOnDrag = true;
                settings.MusicVolume = 100;
                // Known values first, so the toggles below have a definite result.
                settings.ShowTutorial = true;

                // Go on drag, Music volume, Enable online scores, Reset Tutorial, Save, Cancel
                GameHost.Screens.AddScreen(new SettingsScreen(GameHost.Screens));
                GameHost.Choose(0);
                // Cancel, item 5, drops the toggled drag setting.
                GameHost.Choose(5);
                Assert.IsType<TitleScreen>(GameHost.Top);
                Assert.True(settings.GoOnDrag);

                GameHost.Screens.AddScreen(new SettingsScreen(GameHost.Screens));
                GameHost.Choose(0);
                // One choice of the volume item takes it from 100 to 0, and Save, item 4, keeps
                // both changes.
                GameHost.Choose(1);
                GameHost.Choose(4);
                Assert.IsType<TitleScreen>(GameHost.Top);
                Assert.False(settings.GoOnDrag);
                Assert.Equal(0, settings.MusicVolume);
                // Reset Tutorial left at No keeps a tutorial still to come.
                Assert.True(settings.ShowTutorial);

                settings.GoOnDrag = true;
                // Set back, since other tests use the drag setting and need to hear the music.
                settings.MusicVolume = 100;
            });
        }

        [Fact]
        public void TutorialHoldsTheFirstRoundUntilEnter()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.ShowTutorial = true;
                LevelSelectScreen.StartLevel(GameHost.Screens, 3, LevelFactory.GameMode.NORMAL, 0);
                GameScreen game = GameHost.Stack.OfType<GameScreen>().Single();
                Assert.IsType<TutorialOverlay>(GameHost.Top);

                TimeSpan left = game.Time;
                GameHost.Press(Keys.Escape);
                // Escape leaves both the overlay and the round's time untouched, so the round is
                // held.
                Assert.Equal(left, game.Time);
                Assert.IsType<TutorialOverlay>(GameHost.Top);

                GameHost.Press(Keys.Enter);
                Assert.Same(game, GameHost.Top);
                // After Enter the round's time runs down, and the tutorial is marked as seen.
                Assert.True(game.Time < left);
                Assert.False(Settings.Get.ShowTutorial);
            });
        }

        private static Highscore[] table(params int[] scores)
        {
            // Always ten rows: the given scores under names P0, P1 and so on, then rows with an
            // empty name and 0, all for normal level 2.
            return Enumerable.Range(0, 10).Select(i => new Highscore(i < scores.Length ? "P" + i : "",
                i < scores.Length ? scores[i] : 0, TimeSpan.Zero, LevelFactory.GameMode.NORMAL, 2)).ToArray();
        }

        [Fact]
        public void NameEntryStoresTheScoreAtItsRankAndIgnoresAnEmptyName()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.ShowTutorial = false;
                Settings.Get.OnlineScores = false;
                Settings.Get.SetHighScores(LevelFactory.GameMode.NORMAL, 2, table(90, 70, 50));
                // A round for level 2 on five tracks, as rails - 3 gives, with the score set and
                // the name entry pushed above it.
                Func<int, (GameScreen, EnterHighScoreScreen)> open = score =>
                {
                    TrainGameEnvironment environment = LevelFactory.Create(5, 2, LevelFactory.GameMode.NORMAL);
                    environment.IncreaseScore(score);
                    GameScreen round = new GameScreen(GameHost.Screens, environment);
                    GameHost.Screens.AddScreen(round);
                    EnterHighScoreScreen screen = new EnterHighScoreScreen(GameHost.Screens, round);
                    GameHost.Screens.AddScreen(screen);
                    return (round, screen);
                };
                Action<EnterHighScoreScreen, int> boxOnRow = (screen, row) =>
                {
                    ParagraphList list = GameHost.Private<ParagraphList>(screen, "text");
                    // The expected row top is the list's top, plus row times the line spacing,
                    // plus 26, plus the height of the header text.
                    float y = list.Position.Y + row * list.Font.LineSpacing + 26
                        + GameHost.Private<Microsoft.Xna.Framework.Graphics.SpriteFont>(list, "headerFont").MeasureString("New highscore!").Y;
                    Assert.InRange(GameHost.Private<MenuItemTextbox>(screen, "tbHSName").Position.Y, y - 5, y + 5);
                };
                // A score of 80 ranks between 90 and 70, so the name entry's list holds a blank
                // row 1.
                var (game, entry) = open(80);

                // The text box sits on the blank row reserved under 90.
                ParagraphList text = GameHost.Private<ParagraphList>(entry, "text");
                Assert.Equal(new[] { "P0: 90", "", "P1: 70" }, text[0].Text.Split(System.Environment.NewLine).Take(3));
                boxOnRow(entry, 1);

                GameHost.Press(Keys.Enter);
                // Enter with no name typed is ignored, and the entry stays on top.
                Assert.Same(entry, GameHost.Top);

                // Shift with B gives a capital, so the name typed is Bob.
                GameHost.Press(Keys.LeftShift, Keys.B);
                GameHost.Press(Keys.O);
                GameHost.Press(Keys.B);
                GameHost.Press(Keys.Enter);
                Assert.DoesNotContain(entry, GameHost.Stack);
                Assert.DoesNotContain(game, GameHost.Stack);
                // Bob is stored at rank 1, and the rest move down by one.
                Assert.Equal(new[] { "P0", "Bob", "P1", "P2", "" },
                    Settings.Get.GetHighScores(LevelFactory.GameMode.NORMAL, 2).Take(5).Select(h => h.Name));

                // A score under the last of a full table gets the row after the last one.
                Settings.Get.SetHighScores(LevelFactory.GameMode.NORMAL, 2, table(90, 80, 70, 60, 50, 40, 30, 20, 10, 5));
                (game, entry) = open(3);
                boxOnRow(entry, 10);
                GameHost.Press(Keys.C);
                GameHost.Press(Keys.Enter);
                Assert.DoesNotContain(entry, GameHost.Stack);
                Assert.DoesNotContain(game, GameHost.Stack);
            });
        }

        [Fact]
        public void HighscoresShowEachLevelsLocalScoresAndResetEmptiesThem()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings.Get.OnlineScores = false;
                Settings.Get.SetHighScores(LevelFactory.GameMode.NORMAL, 0, table(90));
                Settings.Get.SetHighScores(LevelFactory.GameMode.NORMAL, 1, table(60, 40));
                GameHost.Choose(1);
                HighscoreScreen screen = Assert.IsType<HighscoreScreen>(GameHost.Top);
                // The text ends with a newline, so the last, empty piece of the split is dropped.
                Func<string[]> lines = () => GameHost.Private<ParagraphList>(screen, "text")[0].Text.Split(System.Environment.NewLine)[..^1];
                // Level 0 shows its one score, and the empty rows read as 0.
                Assert.Equal(new[] { "P0: 90", "0" }, lines().Take(2));

                // Back, game mode, level, Reset highscores
                GameHost.Choose(2);
                // Item 2 moves the screen on to level 1 and its two scores.
                Assert.Equal(new[] { "P0: 60", "P1: 40", "0" }, lines().Take(3));
                GameHost.Choose(3);
                Assert.All(lines(), line => Assert.Equal("0", line));
                // Reset has emptied level 0 as well as the level 1 table shown.
                Assert.All(Settings.Get.GetHighScores(LevelFactory.GameMode.NORMAL, 0), h => Assert.Equal(0, h.Score));
                GameHost.Choose(0);
                Assert.IsType<TitleScreen>(GameHost.Top);
            });
        }

        [Fact]
        public void HandEditedHighscoreIsCaughtAtStart()
        {
            GameHost.Run(() =>
            {
                GameHost.Reset();
                Settings settings = Settings.Get;
                settings.SetHighScores(LevelFactory.GameMode.SURVIVAL, 3, table(40));
                settings.Save();
                // A saved table loads back without complaint.
                Assert.True(settings.Load());
                Assert.False(MessageScreen.Visible);

                // Only the stored 40 becomes 4000 in the saved text; nothing else in the file is
                // changed to match.
                File.WriteAllText("settings.ini", File.ReadAllText("settings.ini").Replace("hsscore0,3,1;40", "hsscore0,3,1;4000"));
                // Load reports the edit, shows a message, and zeroes that table.
                Assert.False(settings.Load());
                Assert.True(MessageScreen.Visible);
                Assert.All(settings.GetHighScores(LevelFactory.GameMode.SURVIVAL, 3), h => Assert.Equal(0, h.Score));
            });
        }

        [Fact]
        public void HighscoreRules()
        {
            GameHost.Run(() =>
            {
                Settings.Get.OnlineScores = false;
                LevelFactory.GameMode normal = LevelFactory.GameMode.NORMAL;

                // Add places a score under the first that is not smaller, pushing the rest down.
                Settings.Get.SetHighScores(normal, 2, table(90, 70, 70, 50, 40, 30, 20, 10, 5, 1));
                Highscore.Add("New", normal, 2, 70, TimeSpan.Zero);
                // The new 70 goes under both earlier 70s, at index 3, and the 1 drops off the end.
                Assert.Equal(new[] { 90, 70, 70, 70, 50, 40, 30, 20, 10, 5 }, Settings.Get.GetHighScores(normal, 2).Select(h => h.Score));
                Assert.Equal("New", Settings.Get.GetHighScores(normal, 2)[3].Name);
                Highscore.Add("Top", normal, 2, 100, TimeSpan.Zero);
                Assert.Equal("Top", Settings.Get.GetHighScores(normal, 2)[0].Name);
                Highscore.Add("Low", normal, 2, 10, TimeSpan.Zero);
                // The table is now 100, 90, 70, 70, 70, 50, 40, 30, 20, 10. A 10 would go under
                // the last 10, at index 10, which is outside the ten rows, so it is not kept.
                Assert.DoesNotContain("Low", Settings.Get.GetHighScores(normal, 2).Select(h => h.Name));

                // The list reserves a blank row where a score ranks and hands back that rank.
                Settings.Get.SetHighScores(normal, 2, table(90, 70, 50));
                int[] scores = { 80, 95, 70, 0 };
                // In the table 90, 70, 50 followed by seven zeros, 80 ranks 1 and 95 ranks 0. The
                // score 70 goes under the existing 70, at 2, and 0 goes under all seven zero rows,
                // at 10.
                int[] ranks = { 1, 0, 2, 10 };
                for (int i = 0; i < scores.Length; i++)
                {
                    ParagraphList text = new ParagraphList(null, null, Vector2.Zero, 0, 0, 0);
                    int rank = scores[i];
                    // The score goes in through rank and comes back out through it as the row
                    // reserved for it.
                    HighscoreScreen.CreateHighScoreList(text, false, normal, 2, ref rank);
                    Assert.Equal(ranks[i], rank);
                }
            });
        }
    }
}
