/*
 * Marks a junction as a position along an In rail and along an Out rail. BezierCurve.FromSwitch
 * bends a curve between the two positions.
 */
namespace TrainRush
{
    class Switch
    {
        public Rail In { get; private set; }
        public Rail Out { get; private set; }

        public float InRailPosition { get; private set; }
        public float OutRailPosition { get; private set; }

        public Switch(Rail inRail, Rail outRail, float inRailPos, float outRailPos)
        {
            this.In = inRail;
            this.Out = outRail;

            this.InRailPosition = inRailPos;
            this.OutRailPosition = outRailPos;
        }
    }
}
