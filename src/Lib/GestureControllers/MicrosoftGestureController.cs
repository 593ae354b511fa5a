/*
 * Adapts the Kinect swipe-gesture sample Recognizer to the throttled controller base. Each frame's
 * skeletons go to the recognizer, and its left and right swipe events become SwipeLeft and
 * SwipeRight commands.
 */
using Microsoft.Kinect;
using Microsoft.Samples.Kinect.SwipeGestureRecognizer;
using NLog;
using PresentationAid.Lib.Enums;

namespace PresentationAid.Lib.GestureControllers
{
	public class MicrosoftGestureController : DelayGestureController
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly Recognizer swipeGestureRecognizer;
		private Skeleton[] skeletons;

		public MicrosoftGestureController()
		{
			Logger.Trace("Init: MicrosoftGestureController");
			swipeGestureRecognizer = CreateSwipeRecognizer();
		}

		/// <summary>
		/// Both handlers report through ExecuteGestureRecognized, so swipes share the one-second
		/// throttle with each other. The tracking id is taken from the skeleton attached to the
		/// swipe event.
		/// </summary>
		private Recognizer CreateSwipeRecognizer()
		{
			var recognizer = new Recognizer();

			// Swipe right moves forward
			recognizer.SwipeRightDetected += (s, e) =>
			{
				Logger.Debug("EventDetail: GestureRecognized - Gesture: SwipeRight");
				ExecuteGestureRecognized(GestureCommand.SwipeRight, e.Skeleton.TrackingId);
			};

			// Swipe left moves back
			recognizer.SwipeLeftDetected += (s, e) =>
			{
				Logger.Debug("EventDetail: GestureRecognized - Gesture: SwipeLeft");
				ExecuteGestureRecognized(GestureCommand.SwipeLeft, e.Skeleton.TrackingId);
			};

			return recognizer;
		}

		public override void Recognize(SkeletonFrame frame)
		{
			skeletons = new Skeleton[frame.SkeletonArrayLength];
			frame.CopySkeletonDataTo(skeletons);
			// Passes the controller as sender along with the raw frame and the copied skeleton
			// array.
			swipeGestureRecognizer.Recognize(this, frame, skeletons);
		}
	}
}
