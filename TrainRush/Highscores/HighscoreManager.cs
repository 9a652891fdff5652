/*
 * Keeps one lazily created instance that fetches top-score tables from a web service, one table
 * per game mode and level, and posts new scores to it. Construction queues a background load, and
 * SetScore queues a post followed by a full reload on a pool thread. Both paths write the shared
 * table array and state field. The indexer returns an empty array unless the last load reached OK,
 * so callers see no entries while loading or after an error.
 */
using System;
using AppManager.Web;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace TrainRush.Highscores
{
    class HighscoreManager
    {
        const int limit = 10;
        const int gameModeCount = 2;
        const int levelIDCount = 4;

        static HighscoreManager instance;
        /// <summary>
        /// Jagged table indexed by game mode and level ID; each cell holds up to limit entries in
        /// the order the service returns them.
        /// </summary>
        Highscore[,][] highscores;
        State managerState;
        WebInterface web;

        public enum State { OK, LOADING, ERROR }

        public static HighscoreManager Instance
        {
            get
            {
                // The first access builds the instance, and building it starts the initial load.
                if(instance == null)
                    instance = new HighscoreManager();
                return instance;
            }
        }

        public static State ManagerState { get { return Instance.managerState; } }

        private HighscoreManager()
        {
            web = new WebInterface("http://game.example/request.php",
                "YOUR_GAME_ID", "YOUR_SECRET_KEY");
            highscores = new Highscore[gameModeCount, levelIDCount][];

            // Loading runs on a pool thread so the constructor returns at once; until it is done
            // the tables read as loading.
            managerState = State.LOADING;
            ThreadPool.QueueUserWorkItem(loadScores);
        }

        // One load at a time, so a reload after a new score cannot overlap the first load.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void loadScores(Object state)
        {
            this.managerState = State.LOADING;
            try
            {
                // Requests the 2 × 4 = 8 tables one after another; any failure skips the rest,
                // leaving earlier cells filled but the state ERROR.
                for (int i = 0; i < gameModeCount; i++)
                    for (int j = 0; j < levelIDCount; j++)
                    {

                        JSONObject request = new JSONObject();
                        request.Add("function", "requesthighscores");
                        request.Add("gamemode", i.ToString());
                        request.Add("levelid", j.ToString());
                        request.Add("limit", limit.ToString());
                        JSONObject result;
                        web.JSONRequest(request, out result);
                        // The service's error code becomes the exception message, which the catch
                        // below prints.
                        if (result["success"] != "1")
                            throw new Exception(result["error_code"]);

                        // The data field holds ';'-separated records of name, score and seconds;
                        // for example "Ann,120,45.5;" gives one entry with score 120 and 45.5
                        // seconds, parsed with the invariant culture so '.' is the decimal point.
                        String[] values = result["data"].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        highscores[i, j] = new Highscore[values.Length];
                        for (int k = 0; k < values.Length; k++)
                        {
                            String[] scores = values[k].Split(',');

                            highscores[i, j][k] = new Highscore(scores[0],
                                int.Parse(scores[1]), TimeSpan.FromSeconds(double.Parse(scores[2], CultureInfo.InvariantCulture)),
                                (LevelFactory.GameMode)i, j);
                        }
                    }
                this.managerState = State.OK;
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.StackTrace);
                this.managerState = State.ERROR;
            }
        }

        public static void SetScore(string name, LevelFactory.GameMode gameMode, int levelID, int score, TimeSpan time)
        {
            // Values are packed as strings for the pool callback; the time is cut to whole
            // seconds, so 45.9 s is sent as 45.
            ThreadPool.QueueUserWorkItem(Instance.setScore, new string[] { name, ((int)gameMode).ToString(), levelID.ToString(), score.ToString(), ((int)time.TotalSeconds).ToString() });
        }

        private void setScore(Object p)
        {
            string[] values = p as string[];

            JSONObject request = new JSONObject();
            request.Add("function", "sethighscore");
            request.Add("name", values[0]);
            request.Add("gamemode", values[1]);
            request.Add("levelid", values[2]);
            request.Add("score", values[3]);
            request.Add("time", values[4]);

            try
            {
                JSONObject result;
                web.JSONRequest(request, out result);
            }
            catch {
                // A failed post still falls through to the reload, which sets the state again, so
                // this ERROR lasts only until that load ends.
                managerState = State.ERROR;
            }

            // The reload runs on this pool thread and, being synchronized, waits for any load
            // already in progress.
            loadScores(null);
        }

        public Highscore[] this[int gameMode, int levelID]
        {
            get
            {
                // Any state other than OK yields a fresh empty array, never partial data.
                if (managerState == State.OK)
                    return highscores[gameMode, levelID];
                return new Highscore[0];
            }
        }
    }
}
