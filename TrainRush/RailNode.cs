/*
 * A point fixed at a distance along a permanent rail; as an INode it can serve as a rail endpoint,
 * and its Position is recomputed from the rail on each read.
 */
using AppManager;
using AppManager.Environment;
using AppManager.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particles;
using TrainRush.Particles;

namespace TrainRush
{
    class RailNode : INode
    {
        public PermanentRail Rail { get; private set; }

        public float RailPosition { get; private set; }

        public Vector2 Position { get { return Rail.PositionOnRail(RailPosition); } }

        public RailNode(PermanentRail rail, float railPosition)
        {
            Rail = rail;
            RailPosition = railPosition;
        }
    }
}
