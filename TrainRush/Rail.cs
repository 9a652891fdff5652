/*
 * Base for all track pieces: a rail is defined by two nodes, and its length, direction and angle
 * are recomputed from the nodes' current positions on every access, so a rail follows nodes that
 * move.
 */
using System;
using AppManager.Environment;
using Microsoft.Xna.Framework.Graphics;
using AppManager;
using Microsoft.Xna.Framework;
using Particles;
using AppManager.Helpers;
using Microsoft.Xna.Framework.Input;

namespace TrainRush
{
    abstract class Rail : DrawableWorldObject<TrainGameEnvironment>
    {
        protected const int railBlockSpace = 36;

        INode start;
        INode end;

        public override int DrawPriority { get { return (int)TrainGameEnvironment.DrawPriorities.RAIL; } }

        public INode Start { get { return start; } }

        public INode End { get { return end; } }

        public Vector2 StartPosition { get { return start.Position; } }

        public Vector2 EndPosition { get { return end.Position; } }

        /// <summary>
        /// PositionOnRail measures pos along Direction, so pos runs from 0 at Start to this length
        /// at End.
        /// </summary>
        public float Length { get { return (EndPosition - StartPosition).Length(); } }

        public Vector2 Direction
        {
            get
            {
                Vector2 dir = EndPosition - StartPosition;
                dir.Normalize();
                return dir;
            }
        }

        public float Rotation
        {
            get
            {
                Vector2 dir = EndPosition - StartPosition;
                return (float) Math.Atan2(dir.Y, dir.X);
            }
        }

        protected Texture2D textureRailBlock;

        public Rail(TrainGameEnvironment environment, INode start, INode end) : base(environment, null)
        {
            this.start = start;
            this.end = end;
            this.texture = base.environment.Content.Load<Texture2D>("Sprites/Rail");
            this.textureRailBlock = base.environment.Content.Load<Texture2D>("Sprites/RailBlock");
            // The constructor body runs after the field initializer, so this random value always
            // replaces the default of 12.
            railBlockOffset = GlobalRandom.Next(5, 15);
        }

        protected int railBlockOffset = 12;

        /// <summary>
        /// For example, start (100, 200), end (300, 200) and pos 50 give (150, 200).
        /// </summary>
        public Vector2 PositionOnRail(float pos)
        {
            return StartPosition + pos * Direction;
        }
    }
}
