/*
 * Holds all game settings and highscore tables as strings in one dictionary, read through an
 * indexer that falls back to built-in defaults and through typed properties that parse the value
 * on each read. Highscore keys are a prefix plus "pos,level,mode", such as "hsscore3,2,1", across
 * 2 modes, 4 levels and 10 places. Save writes a SHA-1 hash of every highscore, then one key;value
 * line per entry. Load reads these back and resets the highscores when parsing fails or the stored
 * hash no longer matches. A single instance is created lazily through Get.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using TrainRush.Highscores;

namespace TrainRush
{
    class Settings
    {
		/// <summary>
		/// This corresponds to the inifile version.
		/// If highscore or graphics will be changed, or highscore should be resetted for other reason,
		/// this number will be increased and the game will generate a new inifile at startup if necessary (equal value).
		/// </summary>
		public const int VersionNo = 4;

        /// <summary>Version of game. Not used yet.</summary>
        public const string VersionString = "1.2";
        private const string path = "settings.ini";
		private const int amountOfHighscores = 10;

        private static Settings instance;


        public static Settings Get
        {
            get
            {
                if (instance == null)
                {
                    return instance = new Settings();
                }
                else
                    return instance;
            }
        }

		private System.Collections.Generic.Dictionary<string, string> hashList;
		/// <summary>
		/// Unset keys are read from defaults, so every known key has a value; a key missing from
		/// both throws KeyNotFoundException.
		/// </summary>
		private string this[string key]
		{
			get 
			{
				if(this.hashList.ContainsKey(key))
					return this.hashList[key];
				else
					return this.defaults[key];
			}
			set 
			{
				this.hashList[key] = value;
			}
		}

		/// <summary>
		/// Built anew on each access: 4 plain settings plus 3 keys for each of the 80 highscore
		/// places, 244 entries in all.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> defaults
		{
			get {
				System.Collections.Generic.Dictionary<string, string> defs = new System.Collections.Generic.Dictionary<string, string>();

				defs.Add("goondrag", true.ToString());
				defs.Add("musicvolume", 100.ToString());
				defs.Add("showtutorial", true.ToString());
				defs.Add("onlinescores", true.ToString());
				for (int mode = 0; mode <= 1; mode++)
				{
					for (int level = 0; level <= 3; level++)
					{
						for (int pos = 0; pos < amountOfHighscores; pos++)
						{
							string keyEnd = pos.ToString() + "," + level.ToString() + "," + mode.ToString();
							defs.Add("hsname" + keyEnd, "");
							defs.Add("hsscore" + keyEnd, 0.ToString());
							defs.Add("hstime" + keyEnd, TimeSpan.Zero.ToString(@"mm\:ss"));
						}
					}
				}
				return defs;
			}
		}

		public Highscore[] GetHighScores(LevelFactory.GameMode mode, int levelId)
		{
			Highscore[] highscores = new Highscore[amountOfHighscores];

			for (int i = 0; i < highscores.Length; i++)
			{
				string keyEnd = i.ToString() + "," + levelId.ToString() + "," + ((int)mode).ToString();

				// Times are stored as "mm:ss", so "0:" is put in front to parse them as
				// hours:minutes:seconds; "02:15" becomes two minutes fifteen seconds.
				highscores[i] = new Highscore(this["hsname" + keyEnd], int.Parse(this["hsscore" + keyEnd]),
					TimeSpan.Parse("0:" + this["hstime" + keyEnd]), mode, levelId);
			}

			return highscores;
		}

		public void SetHighScores(LevelFactory.GameMode mode, int levelId, Highscore[] hs)
		{
			// Writes at most amountOfHighscores entries; a shorter array leaves the remaining
			// places unchanged.
			for (int i = 0; i < amountOfHighscores && i < hs.Length; i++)
			{
				string keyEnd = i.ToString() + "," + levelId.ToString() + "," + ((int)mode).ToString();

				this["hsname" + keyEnd] = hs[i].Name;
				this["hsscore" + keyEnd] = hs[i].Score.ToString();
				this["hstime" + keyEnd] = hs[i].Time.ToString(@"mm\:ss");
			}
		}

		public bool GoOnDrag
		{
			get
			{
				return bool.Parse(this["goondrag"]);
			}
			set
			{
				this["goondrag"] = value.ToString();
			}
		}

		public int MusicVolume
		{
			get
			{
				return int.Parse(this["musicvolume"]);
			}
			set
			{
				this["musicvolume"] = value.ToString();
			}
		}

		public bool ShowTutorial
		{
			get
			{
				return bool.Parse(this["showtutorial"]);
			}
			set
			{
				this["showtutorial"] = value.ToString();
			}
		}

		public bool OnlineScores
		{
			get
			{
				return bool.Parse(this["onlinescores"]);
			}
			set
			{
				this["onlinescores"] = value.ToString();
			}
		}

        /// <summary>
        /// A plain field, not kept in the dictionary, so Save and Load do not touch it.
        /// </summary>
        public bool BonusWagonAvailable = true;

        private Settings()
        {
            this.hashList = new System.Collections.Generic.Dictionary<string, string>();
			// SetDefaults runs while the dictionary is empty, so its read of the current
			// highscores yields the default entries.
			this.SetDefaults();
        }

		private string calcScoreHash()
		{
			string scoreText = "";
			for (int mode = 0; mode <= 1; mode++)
			{
				for (int level = 0; level <= 3; level++)
				{
					// Scores are joined in mode, level, place order and lowercased, so the hash
					// depends on every stored score and its position.
					Highscore[] hs = GetHighScores((LevelFactory.GameMode)mode, level);
					for (int i = 0; i < hs.Length; i++)
					{
						scoreText += hs[i].ToString().ToLower();
					}
				}
			}
			scoreText.Insert(9, "SALT_PLACEHOLDER");
			System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
			for (int i = 0; i < scoreText.Length; i++)
				bytes.AddRange(System.BitConverter.GetBytes(scoreText[i]));
			using (HashAlgorithm hasher = new SHA1CryptoServiceProvider())
				return System.BitConverter.ToString(hasher.ComputeHash(bytes.ToArray())).Replace("-", "");
		}

        public bool Load()
        {
            bool loadSuccess = false;
			

            if (!File.Exists(path))
                return false;
			string cs;
			string line;
			string[] kvp;
			try
			{
				using (StreamReader st = new StreamReader(path))
				{
					// The first line is the score hash written by Save; the lines after it are
					// key;value pairs.
					cs = st.ReadLine();
					while ((line = st.ReadLine()) != null)
					{
						kvp = line.Split(';');
						// A line without a semicolon makes kvp[1] throw, which is caught below and
						// resets the highscores.
						this[kvp[0]] = kvp[1];
					}
					loadSuccess = true;
				}
			}
			catch 
			{
				AppManager.MessageScreen.Show(
					"(!) The inifile was incorrectly modified." + System.Environment.NewLine + "The highscores will be resetted.",
					Color.Black, 0f, 2f);
				ResetHighscores();
				return false;
			}

			// check if changes have been made without recalculating the hash => reset hs
			if (cs != this.calcScoreHash())
			{
				AppManager.MessageScreen.Show(
					"(!) The inifile was incorrectly modified." + System.Environment.NewLine + "The highscores will be resetted.",
					Color.Black, 0f, 2f);
				// Other settings already read from the file are kept; only the highscore entries
				// are zeroed.
				ResetHighscores();
				return false;
			}

            return loadSuccess;
        }

		public bool Save()
		{
			bool saveSuccess = false;
			using (StreamWriter st = new StreamWriter(path))
			{
				// The hash is computed from the current highscores, so Load can compare it with
				// the scores it reads back.
				st.WriteLine(this.calcScoreHash());
				// The dictionary starts as a copy of the full defaults, so every key is written,
				// not only the changed ones.
				foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in this.hashList)
				{
					st.WriteLine(kvp.Key + ";" + kvp.Value);
				}
				saveSuccess = true;
			}

			return saveSuccess;
		}

		/// <summary>
		/// Restores every plain setting to its default while keeping the highscores. Scores are
		/// read out first, the dictionary is replaced with the defaults, and the scores are written
		/// back; reading them after the replace would lose them.
		/// </summary>
		public void SetDefaults()
		{
			Highscore[,][] hs = new Highscore[2, 4][];
			for (int mode = 0; mode <= 1; mode++)
			{
				for (int level = 0; level <= 3; level++)
				{
					hs[mode, level] = GetHighScores((LevelFactory.GameMode)mode, level);
				}
			}

			// clear everything
			this.hashList = new System.Collections.Generic.Dictionary<string, string>(this.defaults);

			// restore hs
			if (hs.Length > 0)
			{
				for (int mode = 0; mode <= 1; mode++)
				{
					for (int level = 0; level <= 3; level++)
					{
						SetHighScores((LevelFactory.GameMode)mode, level, hs[mode, level]);
					}
				}
			}
			
		}

		public void ResetHighscores()
		{
			for (int m = 0; m <= 1; m++)
			{
				for (int l = 0; l <= 3; l++)
				{
					Highscore[] hs = new Highscore[amountOfHighscores];
					for (int i = 0; i < hs.Length; i++)
					{
						hs[i] = new Highscore("", 0, TimeSpan.Zero, (LevelFactory.GameMode)m, l);
					}
					this.SetHighScores((LevelFactory.GameMode)m, l, hs);
				}
			}
		}

		public void ApplyGraphicChanges(ScreenManager sM)
		{
			sM.ApplyGraphicChanges();
		}

        public static string Vec2Str(Vector2 v, char seperator = ',')
        {
            // Coordinates are truncated to whole numbers, so (800.7, 600) becomes "800,600".
            return ((int)v.X).ToString() + seperator + ((int)v.Y).ToString();
        }

        public static Vector2 Str2Vec(string s, char seperator = ',')
        {
            string[] split = s.Split(seperator);
            // Each part must parse as an int, so "800.5,600" throws FormatException.
            return new Vector2(int.Parse(split[0]), int.Parse(split[1]));
        }
    }
}
