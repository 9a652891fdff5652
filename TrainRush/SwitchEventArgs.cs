/*
 * Event data carrying the temporary rail that a switch event concerns.
 */
using System;

namespace TrainRush
{
    class SwitchEventArgs : EventArgs
    {
        public TemporaryRail Rail { get; private set; }

        public SwitchEventArgs(TemporaryRail r)
        {
            this.Rail = r;
        }
    }
}
