using System;
using System.Linq;
using AppManager;
using AppManager.Environment;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AppManager.Helpers;
using TrainRush.Particles;

namespace TrainRush
{
    class Locomotive : TrainPart
    {
        public override float Speed { get { return speed; } }
        public override bool LeftToRight { get { return leftToRight; } }
        public override Locomotive Loco { get { return this; } }

        private float speed;
        private float maxSpeed;

        private bool leftToRight;
        private bool isHalted;
        private bool isWaiting;

        private Steam steam;

        private bool isHoveredOn;
        public override bool IsHoveredOn { get { return isHoveredOn; } set { isHoveredOn = value; } }

        public Locomotive(TrainGameEnvironment environment, Texture2D texture, TrainFactory destination, Rail initialRail, float initialPosition, bool leftToRight)
            : base(environment, texture, destination, initialPosition)
        {
            this.speed = 0.1f;
            this.maxSpeed = 0.1f;

            this.leftToRight = true;

            Rail = initialRail;
            this.leftToRight = leftToRight;

            steam = new Steam(position, environment.Content.Particle);
            base.environment.AddWorldObject(ID + "_steam", new ParticleWorldObject(base.environment, steam, (int)TrainGameEnvironment.DrawPriorities.STEAM));

            PartType = TrainPartType.LOCO;
        }

        /// <summary>
        /// The obstruction check runs before base.Update so isWaiting is already set when the speed
        /// is eased below.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Check for obstructions on rail
            PermanentRail checkRail = null;
            float checkPos = 0;
            float railCorrection = 0;
            if (Rail is PermanentRail)
            {
                checkRail = (PermanentRail) Rail;
                checkPos = RailPosition;
            }
            else if (curve == null)
            {
                // On a temporary rail with no curve, the look-ahead is done on the permanent rail
                // the first switch leads out to.
                checkRail = (PermanentRail) switches.First.Value.Out;
                checkPos = switches.First.Value.OutRailPosition;
                
                // If last part of the the current rail is on a temporary rail, correct for offset on current rail
                railCorrection = (LeftToRight ? Rail.Length - railPosition : railPosition);
            }
            else if (curveSwitch.Out is PermanentRail)
            {
                checkRail = (PermanentRail)curveSwitch.Out;
                checkPos = curveSwitch.OutRailPosition;
            }

            if (checkRail != null)
            {
                // Check first obstacle in front of loco
                TrainPart obstacle;
                if (LeftToRight) obstacle = checkRail.FirstObstacleRight(checkPos);
                else obstacle = checkRail.FirstObstacleLeft(checkPos);

                isWaiting = false;
                // Only traffic moving the same way can make the loco wait; oncoming parts are
                // ignored here.
                if (obstacle != null && obstacle.LeftToRight == LeftToRight)
                {
                    // Calculate distance to object in front
                    float difference = Math.Abs(checkPos - obstacle.RailPosition) + railCorrection - ((Length + obstacle.Length) / 2);

                    // If distance too small, stop
                    if (difference < 20) isWaiting = true;
                }
            }

            // Normal updating of train
            base.Update(gameTime);

            // Eases toward zero with factor 0.2 when halted or waiting, and back toward maxSpeed
            // with 0.05, so stopping is quicker than accelerating.
            speed = (isHalted || isWaiting ? MathHelper.Lerp(speed, 0, 0.2f) : MathHelper.Lerp(speed, maxSpeed, 0.05f));

            // Update steam position
            Vector2 diff = 21.5f * new Vector2((float) Math.Cos(Rail.Rotation), (float) Math.Sin(Rail.Rotation));
            // 21.5 px ahead along the rail in the direction of travel, so the steam sits at the
            // front of the loco.
            if (!LeftToRight) diff *= -1;
            steam.Position = position + diff;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            SpriteFont smallFont = environment.Content.Load<SpriteFont>("Fonts/DestinationFont");

            int paddingX = 8;

            // Background for the destination label
            Vector2 averageSymbolSize = 0.5f * smallFont.MeasureString(Destination.ID.ToString());
            GraphicsHelper.DrawRectangle(new Rectangle((int)(Position.X - averageSymbolSize.X) - paddingX, (int)(Position.Y - averageSymbolSize.Y) - 28, paddingX * 2 + (int)(2 * averageSymbolSize.X), (int)(2 * averageSymbolSize.Y) - 4), Color.Black * 0.3f);

            // Draw destination label
            averageSymbolSize.Y += 30;
            float colorMultiplier = 1;
            // The label is dimmed once the last permanent rail ends at this train's destination.
            if ((LeftToRight && LastRail.End == Destination) || (!LeftToRight && LastRail.Start == Destination)) colorMultiplier = 0.7f;
            spriteBatch.DrawString(smallFont, Destination.ID.ToString(), Position - averageSymbolSize, Color.White * colorMultiplier);
        }

        public override void RemoveFromEnvironment()
        {
            base.RemoveFromEnvironment();

            // The steam emitter is registered under ID + "_steam" in the constructor and must be
            // removed with the loco, or it keeps emitting.
            base.environment.RemoveWorldObject(ID + "_steam");
        }

        public void Toggle()
        {
            // A sunk loco ignores toggling, so it can't be restarted.
            if (!isSunk) isHalted = !isHalted;
        }

        public void Toggle(bool go)
        {
            if (!isSunk) isHalted = !go;
        }

        /// <summary>
        /// Builds a node on the last permanent rail visited, estimating where the loco is relative
        /// to that rail.
        /// </summary>
        public RailNode RailNode()
        {
            // The permanent rail last visited
            float pos = LastRailPosition;

            // If the current rail is not the last visited rail, it is safe to say that the locomotive just left a permanent rail. Else, the locomotive is on the correct rail.
            if (Rail != LastRail)
            {
                // If the train left the start of a rail, it left at the end of that rail and is not at position 0, therefor 2*. The amount left over is indicated by the RailPosition.
                pos += (LeftToRight ? 1 : -1) * 2 * BezierCurve.TrainCurveRadius;
            }
            else
            {
                // If train is still on rail, it is still in the middle of the rail and is half way from the last Rail Node position to the next.
                pos += (LeftToRight ? 0.5f : -0.5f) * Length;
            }

            return new RailNode((PermanentRail)LastRail, pos);
        }
    }
}
