/*
 * Holds one score entry and the table logic around it: Request reads a table from the online
 * HighscoreManager or from local Settings, and Add merges a new score into the local table, saves
 * it, and forwards it online when that setting is on.
 */
using System;
using AppManager.Helpers;
using Microsoft.Xna.Framework;

namespace TrainRush.Highscores
{
    struct Highscore
    {
        public LevelFactory.GameMode GameMode;
        public int LevelId;

        public string Name;
        public int Score;
        public TimeSpan Time;

        public string LevelName
        {
            get
            {
                // Ids 0 to 3 map to difficulty names; any other id gives "Unknown".
                switch (LevelId)
                {
                    case 0: return "Easy";
                    case 1: return "Medium";
                    case 2: return "Hard";
                    case 3: return "Impossible";
                }
                return "Unknown";
            }
        }

        public Highscore(string name, int score, TimeSpan time, LevelFactory.GameMode gameMode, int levelId)
        {
            GameMode = gameMode;
            LevelId = levelId;

            Name = name;
            Score = score;
            Time = time;
        }

        public override string ToString()
        {
            // Normal mode prints the score alone, after the name if one is set; other modes print
            // a train count and the time as minutes and seconds, e.g. "3 trains, for 02:05".
            return GameMode == LevelFactory.GameMode.NORMAL
                ? Name == ""
                    ? Score.ToString()
                    : Name + ": " + Score.ToString()
                : Name == ""
                    ? Score.ToString() + " train" + (Score > 1 ? "s" : "") + ", for " + Time.ToString(@"mm\:ss")
                    : Name + ": " + Score.ToString() + " trains,  for " + Time.ToString(@"mm\:ss");
        }

        public static Highscore[] Request(LevelFactory.GameMode gameMode, int levelID, bool online = true)
        {
            return online
                ? HighscoreManager.Instance[(int) gameMode, levelID]
                : Settings.Get.GetHighScores(gameMode, levelID);
        }

        /// <summary>
        /// Expects the local table sorted best first with at least two entries; it returns true,
        /// and it saves the table and sends the score online even when the score did not make the
        /// table.
        /// </summary>
        public static bool Add(string name, LevelFactory.GameMode gameMode, int levelID, int score, TimeSpan time)
        {
            Highscore[] highscores = Settings.Get.GetHighScores(gameMode, levelID);

            // First check if new highscore
            if (score > highscores[highscores.Length - 1].Score)
            {
                // Search correct location
                int i;
                // Walks up from the second-worst slot, shifting lower scores down one place until
                // one at least as high is found; e.g. [50, 30, 10] with 40 becomes [50, 40, 30].
                for (i = highscores.Length - 2; i >= 0; i--)
                {
                    if (highscores[i].Score < score)
                    {
                        highscores[i + 1] = highscores[i];
                    }
                    else
                    {
                        highscores[i + 1] = new Highscore(name, score, time, gameMode, levelID);
                        break;
                    }
                }

                // With a sorted table this holds only when the loop passed the top without
                // inserting: slot 1 then holds the old best, and the new score takes slot 0.
                if (score > highscores[1].Score)
                {
                    highscores[0] = new Highscore(name, score, time, gameMode, levelID);
                }
            }

            Settings.Get.SetHighScores(gameMode, levelID, highscores);

            if (Settings.Get.OnlineScores)
            {
                HighscoreManager.SetScore(name, gameMode, levelID, score, time);
            }

            return true;
        }

    }
}
