/*
 * Anything with a position, used as a rail endpoint such as RailNode.
 */
using Microsoft.Xna.Framework;

namespace TrainRush
{
    interface INode
    {
        Vector2 Position { get;  }
    }
}
