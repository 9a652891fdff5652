/*
 * A rail end that both spawns trains and receives them. It counts down to the next train, shows a
 * three-frame signal, builds a locomotive and its wagons onto its rail, and scores the parts that
 * sink into it. Connect makes the rail between a left and a right factory and sets each one's
 * spawn point and direction. SpawnPulse and spawnTrain both use that rail. Sunk parts are kept in
 * a stack and only leave the environment once 5 seconds pass without a sink, or when a different
 * train begins sinking.
 */
using System;
using Microsoft.Xna.Framework;
using Particles;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using AppManager.Environment;
using AppManager.Helpers;
using TrainRush;

namespace TrainRush
{
    // is also INode
    class TrainFactory : DrawableWorldObject<TrainGameEnvironment>, TrainRush.INode
    {
        protected PermanentRail rail;
        protected float railPosition;
        protected bool spawnLeftToRight;

        private double timeTillNextTrain;
        private Texture2D signalSprite;

        public override int DrawPriority { get { return (int)TrainGameEnvironment.DrawPriorities.SIGNAL; } }
        public int ID { get; private set; }

        /// <summary>
        /// Update counts down only while this is true. So a larger value, such as the random
        /// starting value or the MaxValue set after a spawn, stays put until SpawnPulse sets it to
        /// 3.
        /// </summary>
        public bool IsSpawning { get { return timeTillNextTrain <= 3; } }

        /// <summary>
        /// Only remove after everything is clear, next factory shouldn't see these things
        /// </summary>
        private Stack<TrainPart> sunkParts = new Stack<TrainPart>();
        /// <summary>
        /// Starts at 6, so a new factory neither holds back a countdown nor shows a score
        /// (scoreOpacity is 0).
        /// </summary>
        private double timeSinceLastSink = 6;
        /// <summary>
        /// Running total shown beside the signal for the train currently sinking here.
        /// removeSunkParts clears it.
        /// </summary>
        private int currentTrainScore = 0;

        public TrainFactory(TrainGameEnvironment environment, Vector2 position, int id) : base(environment, null)
        {
            this.position = position;

            timeTillNextTrain = GlobalRandom.NextDouble(3, 30);
            ID = id;
            signalSprite = environment.Content.Load<Texture2D>("Sprites/Signals");
        }

        public void SetSpawnParameters(PermanentRail r, float railPos, bool spawnLeftToRight)
        {
            rail = r;
            railPosition = railPos;
            this.spawnLeftToRight = spawnLeftToRight;
        }

        // (fairly) hardcoded
        public static PermanentRail Connect(TrainGameEnvironment env, TrainFactory left, TrainFactory right)
        {
            PermanentRail rail = new PermanentRail(env, left, right);
            // The left factory spawns at position 0 heading right, and the right factory spawns at
            // the rail's far end heading left.
            left.SetSpawnParameters(rail, 0, true);
            right.SetSpawnParameters(rail, rail.Length, false);
            return rail;
        }


        public override void Update(GameTime gameTime)
        {
            // While the last sink was under 5 s ago, the countdown is pinned at 6 minus that time,
            // which is above 1 and can't fire. For example, 4 s after a sink it reads 2. A sink
            // under 3 s ago gives a value above 3, which ends IsSpawning until the next
            // SpawnPulse.
            if (IsSpawning)
            {
                // timeSinceLastSink calculation is zeer lelijk
                if (timeSinceLastSink < 5) timeTillNextTrain = 6 - timeSinceLastSink;
                else timeTillNextTrain -= gameTime.ElapsedGameTime.TotalSeconds;

                if (timeTillNextTrain < 0)
                {
                    // MaxValue keeps the factory idle after spawning until SpawnPulse starts a new
                    // countdown.
                    timeTillNextTrain = double.MaxValue;
                    spawnTrain();
                }
            }
            timeSinceLastSink += gameTime.ElapsedGameTime.TotalSeconds;
            // Once past 5 s this runs every frame. After the first call the stack is empty, so
            // later calls only reset currentTrainScore to 0.
            if (timeSinceLastSink >= 5) removeSunkParts();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Rectangle r = new Rectangle(0, 0, 0, 0);
            // The signal sheet holds three equal frames side by side: the first when under 1 s
            // remains, the second when under 3 s remains, and the third otherwise, including while
            // idle.
            int sWidth = signalSprite.Width / 3;
            if (timeTillNextTrain < 1)
            {
                r = new Rectangle(0, 0, sWidth, signalSprite.Height);
            }
            else if (timeTillNextTrain < 3)
            {
                r = new Rectangle(sWidth, 0, sWidth, signalSprite.Height);
            }
            else
            {
                r = new Rectangle(2 * sWidth, 0, sWidth, signalSprite.Height);
            }

            Vector2 spritePosition = Position;
            // The signal is drawn 15 px toward the side trains leave by, and the score a further
            // 35 px out.
            if (spawnLeftToRight) spritePosition.X += 15;
            else spritePosition.X -= 15;

            spriteBatch.Draw(signalSprite, spritePosition, r, Color.White, 0, new Vector2(sWidth * 0.5f, signalSprite.Height * 0.5f), 1, SpriteEffects.None, 0);

            if (spawnLeftToRight) spritePosition.X += 35;
            else spritePosition.X -= 35;

            if (currentTrainScore != 0)
            {
                SpriteFont font = environment.Content.Load<SpriteFont>("Fonts/ScoreFont");
                string score = Math.Abs(currentTrainScore).ToString();
                // Subtracting half the measured size centres the number on that point.
                spritePosition -= font.MeasureString(score) * 0.5f;
                // A positive total is green and a negative one red, showing the absolute value.
                // Both colours fade through scoreOpacity.
                GraphicsHelper.DrawOutlinedString(font, score, spritePosition, (currentTrainScore > 0 ? Color.DarkGreen : Color.Red) * scoreOpacity(),
                    (currentTrainScore > 0 ? new Color(0, 40, 0) : Color.DarkRed) * scoreOpacity());
            }
        }

        public void Sink(TrainPart part)
        {
            // Parts of one train sink one after another. When a part of a different locomotive
            // arrives, the previous train's parts are cleared first, so the scores don't mix.
            if (sunkParts.Count > 0 && part.Loco != sunkParts.Peek().Loco)
                removeSunkParts();

            switch (environment.GameMode)
            {
                // NORMAL scores every part. At the right destination a part earns Combo ×
                // BaseScore, and a locomotive adds a combo hit before its own points are counted.
                // At the wrong one a part loses BaseScore, and a locomotive resets the combo.
                case LevelFactory.GameMode.NORMAL:
                    if (part.Destination == this)
                    {
                        if (part is Locomotive) environment.AddComboHit();
                        environment.IncreaseScore(environment.Combo * TrainPart.BaseScore);
                        currentTrainScore += environment.Combo * TrainPart.BaseScore;
                    }
                    else
                    {
                        if (part is Locomotive) environment.ResetCombo();
                        environment.DecreaseScore(TrainPart.BaseScore);
                        currentTrainScore -= TrainPart.BaseScore;
                    }
                    break;
                // SURVIVAL counts locomotives only, 1 point each way, and shows that single point
                // instead of a running total.
                case LevelFactory.GameMode.SURVIVAL:
                    if (part is Locomotive)
                    {
                        if (part.Destination == this)
                        {
                            environment.IncreaseScore(1);
                            currentTrainScore = 1;
                        }
                        else
                        {
                            environment.DecreaseScore(1);
                            currentTrainScore = -1;
                        }
                    }
                    break;
            }
            // The part is unregistered at once but stays in the world until removeSunkParts runs,
            // 5 s after the last sink.
            environment.UnRegisterTrainPart(part.ID);
            sunkParts.Push(part);
            timeSinceLastSink = 0;
        }

        /// <summary> Only adds the signal pulse if the left/right rail part is available.</summary>
        public bool SpawnPulse()
        {
            if (IsSpawning) return false; // don't attempt to spawn until spawn delay is over

            if (spawnLeftToRight)
            {
                // From the left end, the nearest part must be at least 150 units in if it is
                // moving away, or 400 if it is coming toward this end, before a countdown can
                // start.
                TrainPart nearest = rail.FirstObstacleRight(float.MinValue);
                if (nearest != null && nearest.RailPosition < (nearest.LeftToRight ? 150 : 400)) return false;
            }
            else
            {
                // The right end uses the same distances, measured back from rail.Length.
                TrainPart nearest = rail.FirstObstacleLeft(float.MaxValue);
                if (nearest != null && nearest.RailPosition > (rail.Length - (nearest.LeftToRight ? 400 : 150))) return false;
            }
            timeTillNextTrain = 3;
            return true;
        }



        /// <summary> Actually removes the sunk parts from the environment </summary>
        private void removeSunkParts()
        {
            while (sunkParts.Count > 0)
                sunkParts.Pop().RemoveFromEnvironment();
            currentTrainScore = 0;
        }

        private void spawnTrain()
        {
            string color = (GlobalRandom.Next(2) == 0 ? "Blue" : "Red");
            Texture2D locoTexture = environment.Content.Load<Texture2D>("Sprites/Loco" + color);
            Texture2D wagonTexture = environment.Content.Load<Texture2D>("Sprites/CoalWagon" + color);
            Texture2D wagon2Texture = environment.Content.Load<Texture2D>("Sprites/Wagon2" + color);

            TrainFactory destination;
            destination = spawnLeftToRight ? environment.RandomRightFactory() : environment.RandomLeftFactory();
            // A destination on this factory's own rail is drawn again once, and the second pick is
            // used whichever rail it is on.
            if (destination.rail == this.rail)
                destination = spawnLeftToRight ? environment.RandomRightFactory() : environment.RandomLeftFactory();

            // trainOffset is the distance from the spawn point to the rear of the train so far.
            // Parts sit behind the spawn point, so a train leaving the left end starts at negative
            // positions. For example, a 100 px locomotive is centred at -50, and trainOffset
            // becomes 100 for the first wagon.
            float trainOffset = locoTexture.Width / 2;

            Locomotive loco = new Locomotive(environment, locoTexture,
                destination, this.rail, railPosition + trainOffset * (spawnLeftToRight ? -1 : 1), spawnLeftToRight);
            environment.AddWorldObject(loco.ID, loco);

            trainOffset += locoTexture.Width / 2;

            Wagon lastWagon = addWagon(wagonTexture, destination, loco, ref trainOffset, TrainPart.TrainPartType.COALWAGON);

            int extraWagons = GlobalRandom.Next(3);

            // Within this score range, and only on left-to-right trains, one extra long wagon is
            // added. Clearing the setting keeps it from appearing again.
            if (environment.Score > 1337 && environment.Score < 1463 && spawnLeftToRight && Settings.Get.BonusWagonAvailable)
            {
                Settings.Get.BonusWagonAvailable = false;
                lastWagon = addWagon(environment.Content.Load<Texture2D>("Sprites/HupHollandHup"), destination, lastWagon, ref trainOffset, TrainPart.TrainPartType.LONGWAGON);
            }

            for (int i = 0; i < extraWagons; i++)
                lastWagon = addWagon(wagon2Texture, destination, lastWagon, ref trainOffset, TrainPart.TrainPartType.SHORTWAGON);
        }

        private Wagon addWagon(Texture2D texture, TrainFactory destination, TrainPart attachedTo, ref float offset, TrainPart.TrainPartType partType)
        {
            // Adding half the width before and after placing the wagon keeps parts edge to edge.
            // Each wagon's centre lands half its width beyond the previous rear.
            offset += texture.Width / 2;
            Wagon w = new Wagon(environment, texture,
                destination, attachedTo, railPosition + offset * (spawnLeftToRight ? -1 : 1), partType);
            environment.AddWorldObject(w.ID, w);
            offset += texture.Width / 2;
            return w;
        }

        private float scoreOpacity()
        {
            // Full opacity for the first 2 s after a sink, fading to zero at 3 s. For example, 2.5
            // s gives 0.5.
            return MathHelper.Clamp(3 - (float)timeSinceLastSink, 0, 1);
        }

        /// <summary>
        /// Explicit INode implementation that returns the world position.
        /// </summary>
        Vector2 INode.Position
        {
          get { return Position; }
        }
    }
}
