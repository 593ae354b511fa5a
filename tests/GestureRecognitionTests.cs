/*
 * Feeds synthetic skeleton frames through the same multiplexing controller that wraps both
 * recognisers and records every raised command with the tracking id of its person. Each frame
 * carries the tracked person alongside a default skeleton, and the timestamps advance by 33 ms per
 * frame. Held postures and swept hands are both expected to raise exactly one command for that
 * person.
 */
using System.Collections.Generic;
using Microsoft.Kinect;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureControllers;
using Xunit;
using static PresentationAid.Tests.Skeletons;

namespace PresentationAid.Tests
{
    /// <summary>
    /// Recognition as KinectSensorManager joins it: both recognisers behind one multiplexing
    /// controller, fed a frame every 33 ms.
    /// </summary>
    public class GestureRecognitionTests
    {
        /// <summary>
        /// The second skeleton in each frame keeps the default id 0 and the default state
        /// NotTracked, so only this id should appear in the results.
        /// </summary>
        private const int PersonId = 7;

        private readonly MultiplexingGestureController controller = new MultiplexingGestureController();
        private readonly List<(GestureCommand, int)> recognized = new List<(GestureCommand, int)>();
        /// <summary>
        /// Milliseconds, advanced before each frame, so the first frame is stamped 33 and the tenth
        /// is stamped 330.
        /// </summary>
        private long timestamp;

        public GestureRecognitionTests()
        {
            // Delay 0 keeps the controller's delay window, which DelayDropsSecondGestureInsideIt
            // exercises, from holding back a recognised gesture.
            controller.AddGestureController(new MicrosoftGestureController { Delay = 0 });
            controller.AddGestureController(new PostureGestureController { Delay = 0 });
            controller.GestureRecognized += (sender, e) => recognized.Add((e.Command, e.TrackingId));
        }

        /// <summary>
        /// The joined hands sit 5 cm apart at height 0, and each Wave row lifts one hand over the
        /// head while the other rests.
        /// </summary>
        public static IEnumerable<object[]> Postures()
        {
            yield return new object[] { GestureCommand.JoinedHands, Point(-0.02f, 0), Point(0.03f, 0) };
            yield return new object[] { GestureCommand.Wave, Point(0, 0.8f), RightRest };
            yield return new object[] { GestureCommand.Wave, LeftRest, Point(0.4f, 0.6f) };
        }

        [Theory]
        [MemberData(nameof(Postures))]
        public void HeldPostureRaisesItsCommand(GestureCommand command, SkeletonPoint leftHand, SkeletonPoint rightHand)
        {
            Feed(Person(PersonId, LeftRest, RightRest));
            // A posture is reported only after ten frames, so the eleventh frame is the first one
            // that can raise it.
            for (var frame = 0; frame < 11; frame++)
            {
                Feed(Person(PersonId, leftHand, rightHand));
            }

            // Exactly one pair is expected: the held posture reports once, not once per frame.
            Assert.Equal(new[] { (command, PersonId) }, recognized);
        }

        /// <summary>
        /// For SwipeRight the right hand moves from x 0.3 by -0.05 each frame, reaching -0.15 at
        /// frame 9, so it travels 0.45 m leftward within 297 ms.
        /// </summary>
        [Theory]
        [InlineData(GestureCommand.SwipeRight, 0.3f, -0.05f)]
        [InlineData(GestureCommand.SwipeLeft, -0.3f, 0.05f)]
        public void SweptHandRaisesSwipe(GestureCommand command, float start, float step)
        {
            var right = command == GestureCommand.SwipeRight;
            for (var frame = 0; frame < 10; frame++)
            {
                var hand = Point(start + step * frame, 0);
                Feed(right ? Person(PersonId, LeftRest, hand) : Person(PersonId, hand, RightRest));
            }

            Assert.Equal(new[] { (command, PersonId) }, recognized);
        }

        /// <summary>
        /// Feed increments the timestamp before building the frame.
        /// </summary>
        private void Feed(Skeleton person)
        {
            timestamp += 33;
            // SkeletonArrayLength here is the length of whatever array the frame was built from,
            // such as 2 in the tests, whereas the SDK's skeleton frame always holds six skeletons.
            controller.Recognize(new SkeletonFrame(new[] { person, new Skeleton() }, timestamp));
        }
    }
}
