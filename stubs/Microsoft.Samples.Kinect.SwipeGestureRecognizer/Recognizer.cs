// Stand-in for the swipe gesture recognizer of the Kinect for Windows samples, which no registry
// serves. It follows each tracked person's hands over time and reports a swipe across the body.
using System;
using System.Collections.Generic;
using Microsoft.Kinect;

namespace Microsoft.Samples.Kinect.SwipeGestureRecognizer
{
    public class GestureEventArgs : EventArgs
    {
        public GestureEventArgs(Skeleton skeleton)
        {
            Skeleton = skeleton;
        }

        public Skeleton Skeleton { get; }
    }

    public class Recognizer
    {
        // A swipe covers this many metres sideways, within this time, and keeps its height.
        private const float MinimumDistance = 0.35f;
        private const long MaximumDuration = 1000;
        private const float MaximumHeightChange = 0.2f;
        // A hand that moves back by more than this starts its track again.
        private const float Tolerance = 0.02f;

        private readonly Dictionary<int, List<Sample>> leftHands = new Dictionary<int, List<Sample>>();
        private readonly Dictionary<int, List<Sample>> rightHands = new Dictionary<int, List<Sample>>();

        /// <summary>
        /// The right hand swept to the left.
        /// </summary>
        public event EventHandler<GestureEventArgs> SwipeRightDetected;

        /// <summary>
        /// The left hand swept to the right.
        /// </summary>
        public event EventHandler<GestureEventArgs> SwipeLeftDetected;

        public void Recognize(object sender, SkeletonFrame frame, Skeleton[] skeletons)
        {
            foreach (var skeleton in skeletons)
            {
                if (skeleton == null || skeleton.TrackingState != SkeletonTrackingState.Tracked)
                {
                    continue;
                }
                if (Track(rightHands, skeleton, JointType.HandRight, -1, frame.Timestamp))
                {
                    SwipeRightDetected?.Invoke(sender, new GestureEventArgs(skeleton));
                }
                if (Track(leftHands, skeleton, JointType.HandLeft, 1, frame.Timestamp))
                {
                    SwipeLeftDetected?.Invoke(sender, new GestureEventArgs(skeleton));
                }
            }
        }

        private static bool Track(Dictionary<int, List<Sample>> hands, Skeleton skeleton, JointType handType, int direction, long timestamp)
        {
            List<Sample> track;
            if (!hands.TryGetValue(skeleton.TrackingId, out track))
            {
                hands.Add(skeleton.TrackingId, track = new List<Sample>());
            }
            var hand = skeleton.Joints[handType];
            if (hand.TrackingState != JointTrackingState.Tracked)
            {
                track.Clear();
                return false;
            }

            var sample = new Sample { X = hand.Position.X, Y = hand.Position.Y, Timestamp = timestamp };
            if (track.Count > 0 && (sample.X - track[track.Count - 1].X) * direction < -Tolerance)
            {
                track.Clear();
            }
            track.RemoveAll(s => timestamp - s.Timestamp > MaximumDuration);
            track.Add(sample);

            var start = track[0];
            if ((sample.X - start.X) * direction < MinimumDistance || Math.Abs(sample.Y - start.Y) > MaximumHeightChange)
            {
                return false;
            }
            track.Clear();
            return true;
        }

        private struct Sample
        {
            public float X;
            public float Y;
            public long Timestamp;
        }
    }
}
