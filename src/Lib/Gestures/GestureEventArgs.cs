/*
 * Carries a recognized gesture command and the tracking id of the person who made it, for gesture
 * events.
 */
using PresentationAid.Lib.Enums;

namespace PresentationAid.Lib.Gestures
{
    public class GestureEventArgs
    {
        public GestureEventArgs()
        {
            // TrackingId keeps its default of 0 here.
            Command = GestureCommand.None;
        }
        
        public GestureEventArgs(GestureCommand command, int trackingId)
        {
            Command = command;
            TrackingId = trackingId;
        }

        public GestureCommand Command { get; set; }
        public int TrackingId { get; set; }
    }
}
