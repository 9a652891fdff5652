/*
 * Counts down a level timer and fires Pulse at random intervals between MinDelay and MaxDelay
 * seconds; in normal mode pulses stop once the timer reaches zero, in other modes they go on.
 */
using System;
using System.Linq;
using AppManager.Helpers;
using Microsoft.Xna.Framework;
using Particles;
using AppManager.Environment;

namespace TrainRush
{
    class SpawnController : WorldObject<TrainGameEnvironment>
    {
        public double MinDelay;
        public double MaxDelay = 10;

        double timeTillNextSpawn;

        double levelTimeLeft;
        public TimeSpan TimeLeft { get { return TimeSpan.FromSeconds(levelTimeLeft); } }

        public EventHandler Pulse;
        
        public SpawnController(TrainGameEnvironment env, double levelTime) : base(env)
        {
            levelTimeLeft = levelTime;
        }

        public override void Update(GameTime gameTime)
        {
            timeTillNextSpawn -= gameTime.ElapsedGameTime.TotalSeconds;
            levelTimeLeft = Math.Max(0, levelTimeLeft - gameTime.ElapsedGameTime.TotalSeconds);

            // The countdown starts at zero, so the first update pulses at once; a long frame can
            // fire several pulses in one update, each adding a new delay.
            while ((levelTimeLeft > 0 || base.environment.GameMode != LevelFactory.GameMode.NORMAL) && timeTillNextSpawn <= 0)
            {
                if (Pulse != null) Pulse(this, EventArgs.Empty);
                timeTillNextSpawn += GlobalRandom.NextDouble(MinDelay, MaxDelay);
            }
        }
    }
}
