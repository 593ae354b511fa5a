/*
 * Tests each posture and timing rule separately. MultiplePostureDetector is fed skeletons directly
 * to check how many frames a posture needs and which posture wins when several apply.
 * PostureGestureController is checked for its Delay window. MultiplexingGestureController is
 * checked for its per-person block, using a hand-driven source in place of a recogniser.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Kinect;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureControllers;
using PresentationAid.Lib.Gestures;
using Xunit;
using static PresentationAid.Tests.Skeletons;

namespace PresentationAid.Tests
{
    public class GestureRuleTests
    {
        /// <summary>
        /// A hand 0.8 above the origin counts as over the head in every test here.
        /// </summary>
        private static readonly SkeletonPoint OverHead = Point(0, 0.8f);

        [Fact]
        public void PostureIsReportedAfterTenFramesAndOnceWhileHeld()
        {
            var detector = new MultiplePostureDetector();
            var detected = new List<string>();
            detector.PostureDetected += (posture, trackingId) => detected.Add(posture);

            for (var frame = 0; frame < 10; frame++)
            {
                detector.TrackPostures(Person(1, OverHead, RightRest));
            }
            Assert.Empty(detected);

            // Forty frames of the same posture in all, yet the list below expects a single report.
            for (var frame = 0; frame < 30; frame++)
            {
                detector.TrackPostures(Person(1, OverHead, RightRest));
            }
            Assert.Equal(new[] { "LeftHandOverHead" }, detected);

            // One frame of another posture is noise and starts a new count.
            detector.TrackPostures(Person(1, LeftRest, OverHead));
            // Still one entry: the right-hand posture has only one frame and would need ten of its
            // own.
            Assert.Equal(new[] { "LeftHandOverHead" }, detected);
        }

        /// <summary>
        /// Each row places the hands where more than one rule could apply. In the first row both
        /// hands are at 0.8 and 5 cm apart, and the expected HandsJoined shows that joining wins.
        /// </summary>
        [Theory]
        [InlineData("HandsJoined", 0f, 0.8f, 0.05f, 0.8f)]
        [InlineData("LeftHandOverHead", 0f, 0.8f, 0.4f, 0.6f)]
        [InlineData("RightHandOverHead", -0.4f, 0.6f, 0f, 0.8f)]
        public void PostureOrderOfPriority(string expected, float leftX, float leftY, float rightX, float rightY)
        {
            var detector = new MultiplePostureDetector();
            var detected = new List<string>();
            detector.PostureDetected += (posture, trackingId) => detected.Add(posture);

            // Eleven frames is one more than the ten that are not yet enough, so exactly one name
            // is expected.
            for (var frame = 0; frame < 11; frame++)
            {
                detector.TrackPostures(Person(1, Point(leftX, leftY), Point(rightX, rightY)));
            }

            Assert.Equal(new[] { expected }, detected);
        }

        [Fact]
        public void DelayDropsSecondGestureInsideIt()
        {
            // A 60 s delay covers the whole test, so the second posture is always inside the
            // window.
            var controller = new PostureGestureController { Delay = 60000 };
            var recognized = new List<GestureCommand>();
            controller.GestureRecognized += (sender, e) => recognized.Add(e.Command);

            // The first pass joins the hands at height 0, and the second pass holds the left hand
            // over the head.
            foreach (var leftHand in new[] { Point(0, 0), OverHead })
            {
                for (var frame = 0; frame < 11; frame++)
                {
                    // A left hand at height 0 pairs with a right hand 5 cm away to form joined
                    // hands; otherwise the right hand rests.
                    var rightHand = leftHand.Y == 0 ? Point(0.05f, 0) : RightRest;
                    // The frame timestamps restart at 0 in the second pass, so both postures carry
                    // the same 0 to 10 ms span.
                    controller.Recognize(new SkeletonFrame(new[] { Person(1, leftHand, rightHand) }, frame));
                }
            }

            // Only the first posture's command gets through; the second is dropped inside the
            // delay.
            Assert.Equal(GestureCommand.JoinedHands, Assert.Single(recognized));
        }

        [Fact]
        public void MultiplexingBlocksEachPerson()
        {
            var source = new GestureSource();
            // The sleep of 150 further on suggests a BlockSize of 100 ms.
            var controller = new MultiplexingGestureController { BlockSize = 100 };
            controller.AddGestureController(source);
            var recognized = new List<(GestureCommand, int)>();
            controller.GestureRecognized += (sender, e) => recognized.Add((e.Command, e.TrackingId));

            source.Raise(GestureCommand.Wave, 1);
            source.Raise(GestureCommand.SwipeLeft, 1);
            source.Raise(GestureCommand.SwipeRight, 2);
            // Person 1's SwipeLeft falls inside the block opened by its Wave, while person 2 has
            // its own block and passes.
            Assert.Equal(new[] { (GestureCommand.Wave, 1), (GestureCommand.SwipeRight, 2) }, recognized);

            // Waiting 150 ms outlasts the 100 ms block.
            Thread.Sleep(150);
            source.Raise(GestureCommand.SwipeRight, 1);
            source.Raise(GestureCommand.SwipeLeft, 1);
            Assert.Equal((GestureCommand.SwipeRight, 1), recognized[2]);
            // The new SwipeRight opens a fresh block for person 1, which drops the SwipeLeft
            // straight after it.
            Assert.Equal(3, recognized.Count);
        }

        /// <summary>
        /// GestureSource raises commands on demand in place of a recogniser, and its Recognize
        /// ignores frames.
        /// </summary>
        private class GestureSource : IGestureController
        {
            public event GestureEventHandler GestureRecognized;

            public void Raise(GestureCommand command, int trackingId)
            {
                GestureRecognized(this, new GestureEventArgs(command, trackingId));
            }

            public void Recognize(SkeletonFrame frame)
            {
            }
        }
    }
}
