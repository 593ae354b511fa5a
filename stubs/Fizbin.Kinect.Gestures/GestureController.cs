// Stand-in for the Fizbin Kinect gesture library, which no registry serves. It follows each
// tracked skeleton from frame to frame and finds joined hands and waves of either hand.
using System;
using System.Collections.Generic;
using Microsoft.Kinect;

namespace Fizbin.Kinect.Gestures
{
    /// <summary>
    /// This stub has only three gesture types, while Fizbin's GestureType also has others, such as
    /// swipes, which this stub never raises.
    /// </summary>
    public enum GestureType
    {
        JoinedHands,
        WaveLeft,
        WaveRight
    }

    public class GestureEventArgs : EventArgs
    {
        public GestureEventArgs(GestureType gestureType, int trackingId)
        {
            GestureType = gestureType;
            TrackingId = trackingId;
        }

        public GestureType GestureType { get; }
        public int TrackingId { get; }
    }

    public class GestureController
    {
        // Hands this close for this many frames are joined.
        private const float JoinedDistance = 0.1f;
        private const int JoinedFrames = 10;
        // A wave is this many swings of a raised hand across its elbow, each within this many
        // frames.
        private const float WaveOffset = 0.05f;
        private const int WaveSwings = 4;
        private const int WaveSwingFrames = 30;

        private readonly Dictionary<int, PersonState> people = new Dictionary<int, PersonState>();

        public event EventHandler<GestureEventArgs> GestureRecognized;

        /// <summary>
        /// Takes the next frame of one tracked skeleton.
        /// </summary>
        public void UpdateAllGestures(Skeleton skeleton)
        {
            PersonState state;
            if (!people.TryGetValue(skeleton.TrackingId, out state))
            {
                people.Add(skeleton.TrackingId, state = new PersonState());
            }
            var joints = skeleton.Joints;

            var joined = IsTracked(joints, JointType.HandLeft) && IsTracked(joints, JointType.HandRight) && Distance(joints[JointType.HandLeft].Position, joints[JointType.HandRight].Position) <= JoinedDistance;
            state.JoinedFrames = joined ? state.JoinedFrames + 1 : 0;
            if (state.JoinedFrames == JoinedFrames)
            {
                Raise(GestureType.JoinedHands, skeleton.TrackingId);
            }

            if (UpdateWave(state.LeftWave, joints, JointType.HandLeft, JointType.ElbowLeft))
            {
                Raise(GestureType.WaveLeft, skeleton.TrackingId);
            }
            if (UpdateWave(state.RightWave, joints, JointType.HandRight, JointType.ElbowRight))
            {
                Raise(GestureType.WaveRight, skeleton.TrackingId);
            }
        }

        private static bool UpdateWave(WaveState wave, JointCollection joints, JointType handType, JointType elbowType)
        {
            var hand = joints[handType].Position;
            var elbow = joints[elbowType].Position;
            if (!IsTracked(joints, handType) || !IsTracked(joints, elbowType) || hand.Y <= elbow.Y || ++wave.Frames > WaveSwingFrames)
            {
                wave.Side = 0;
                wave.Swings = 0;
                wave.Frames = 0;
                return false;
            }

            var side = hand.X > elbow.X + WaveOffset ? 1 : hand.X < elbow.X - WaveOffset ? -1 : 0;
            if (side == 0 || side == wave.Side)
            {
                return false;
            }
            if (wave.Side != 0)
            {
                wave.Swings++;
            }
            wave.Side = side;
            wave.Frames = 0;
            if (wave.Swings < WaveSwings)
            {
                return false;
            }
            wave.Swings = 0;
            return true;
        }

        private static bool IsTracked(JointCollection joints, JointType jointType)
        {
            return joints[jointType].TrackingState == JointTrackingState.Tracked;
        }

        private static float Distance(SkeletonPoint a, SkeletonPoint b)
        {
            return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
        }

        private void Raise(GestureType gestureType, int trackingId)
        {
            GestureRecognized?.Invoke(this, new GestureEventArgs(gestureType, trackingId));
        }

        private class PersonState
        {
            public int JoinedFrames;
            public readonly WaveState LeftWave = new WaveState();
            public readonly WaveState RightWave = new WaveState();
        }

        private class WaveState
        {
            public int Side;
            public int Swings;
            public int Frames;
        }
    }
}
