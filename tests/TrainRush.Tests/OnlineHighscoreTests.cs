/*
 * Runs online highscores end to end for survival level 2. The manager's cached instance is
 * cleared, so the list first reads as loading. The in-memory server is then started on the port
 * that GameHost put in http_proxy, and scores are posted to it and read back ranked. After the
 * server stops, a further score drives the manager into its error state while the local table
 * still takes it.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using AppManager;
using TrainRush.Highscores;
using Xunit;

namespace TrainRush.Tests
{
    public class OnlineHighscoreTests
    {
        private const LevelFactory.GameMode mode = LevelFactory.GameMode.SURVIVAL;

        private static string[] online()
        {
            return Highscore.Request(mode, 2, true).Select(h => h.Name).ToArray();
        }

        private static string list()
        {
            // A list with no fonts and zero sizes is enough here, since only the text written into
            // its first paragraph is read.
            ParagraphList text = new ParagraphList(null, null, Vector2.Zero, 0, 0, 0);
            HighscoreScreen.CreateHighScoreList(text, true, mode, 2);
            return text[0].Text;
        }

        [Fact]
        public void ScoresGoToTheServerAndComeBackRankedOrFailWithoutIt()
        {
            GameHost.Run(() => { Settings.Get.OnlineScores = true; });
            // Asked for before the manager's first load has begun, the scores read as loading.
            typeof(HighscoreManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Equal("Loading highscores..." + Environment.NewLine, list());
            HighscoreServer.Server server = new HighscoreServer.Server();
            // Listening on the proxy port is how the game's requests reach this server without the
            // game knowing its address.
            server.Start(GameHost.ProxyPort);
            try
            {
                // The scores go in as 50, 30, 40. The order Ann, Bob, Cid checked below therefore
                // comes from ranking by score, not from the order they were added.
                foreach (var (name, score) in new[] { ("Ann", 50), ("Cid", 30), ("Bob", 40) })
                {
                    Highscore.Add(name, mode, 2, score, TimeSpan.FromSeconds(score));
                    // Each name is polled for, up to ten seconds, before the next is added, so the
                    // three posts reach the server one after another.
                    Assert.True(GameHost.WaitFor(() => HighscoreManager.ManagerState == HighscoreManager.State.OK && online().Contains(name)));
                }
                Assert.Equal(new[] { "Ann", "Bob", "Cid" }, online());
                // Index 1 is Bob, whose time was set to his score of 40 seconds, so the time
                // survives the round trip.
                Assert.Equal(TimeSpan.FromSeconds(40), Highscore.Request(mode, 2, true)[1].Time);
                Assert.StartsWith("Ann: 50 trains", list());
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion above fails, so the
                // rest of the test and later tests do not find a server still answering.
                server.Stop();
            }

            // With nothing listening on the proxy port, sending Dan's score cannot succeed.
            Highscore.Add("Dan", mode, 2, 60, TimeSpan.Zero);
            Func<bool> failed = () => HighscoreManager.ManagerState == HighscoreManager.State.ERROR;
            Assert.True(GameHost.WaitFor(failed));
            // The second wait after a pause checks that ERROR holds rather than passing briefly.
            System.Threading.Thread.Sleep(300);
            Assert.True(GameHost.WaitFor(failed));
            Assert.Equal("An error occured when retrieving the highscores." + Environment.NewLine, list());
            // Locally Dan's 60 beats the 50, 40 and 30 added earlier, so he ranks first.
            Assert.Equal("Dan", Settings.Get.GetHighScores(mode, 2)[0].Name);
        }
    }
}
