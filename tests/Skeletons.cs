/*
 * Supplies Kinect skeleton test data: Point builds a position at a fixed depth, and Person returns
 * a tracked skeleton with only head and hands set through Track.
 */
using Microsoft.Kinect;

namespace PresentationAid.Tests
{
    /// <summary>
    /// Builds the skeletons of one person standing two metres from the sensor, head at 0.6 m.
    /// </summary>
    internal static class Skeletons
    {
        public static readonly SkeletonPoint Head = Point(0, 0.6f);
        public static readonly SkeletonPoint LeftRest = Point(-0.3f, -0.3f);
        public static readonly SkeletonPoint RightRest = Point(0.3f, -0.3f);

        public static SkeletonPoint Point(float x, float y)
        {
            return new SkeletonPoint { X = x, Y = y, Z = 2 };
        }

        /// <summary>
        /// Other joints stay as a new Skeleton leaves them; only these three are marked tracked.
        /// </summary>
        public static Skeleton Person(int trackingId, SkeletonPoint leftHand, SkeletonPoint rightHand)
        {
            var skeleton = new Skeleton { TrackingId = trackingId, TrackingState = SkeletonTrackingState.Tracked };
            Track(skeleton, JointType.Head, Head);
            Track(skeleton, JointType.HandLeft, leftHand);
            Track(skeleton, JointType.HandRight, rightHand);
            return skeleton;
        }

        private static void Track(Skeleton skeleton, JointType jointType, SkeletonPoint position)
        {
            // Assigning through the indexer replaces that joint, so a second Track call for one
            // type keeps the last position.
            skeleton.Joints[jointType] = new Joint { JointType = jointType, Position = position, TrackingState = JointTrackingState.Tracked };
        }
    }
}
