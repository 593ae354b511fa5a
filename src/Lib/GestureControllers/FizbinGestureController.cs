/*
 * Adapts the Fizbin gesture library to the throttled controller base. Each frame's tracked
 * skeletons are fed to the library's GestureController. Its recognitions are then mapped onto the
 * app's Wave and JoinedHands commands and passed through ExecuteGestureRecognized.
 */
using Fizbin.Kinect.Gestures;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Lib.Enums;

namespace PresentationAid.Lib.GestureControllers
{
	public class FizbinGestureController : DelayGestureController
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly GestureController gestureController;
		private Skeleton[] skeletons;

		public FizbinGestureController()
		{
			Logger.Trace("Init: FizbinGestureController");
			gestureController = new GestureController();
			gestureController.GestureRecognized += OnGestureRecognized; // Sets up our GestureRecognized event handler
		}

		public override void Recognize(SkeletonFrame frame)
		{
			// A fresh array sized to the frame is filled on every call, so nothing from earlier
			// frames survives in it.
			skeletons = new Skeleton[frame.SkeletonArrayLength];
			frame.CopySkeletonDataTo(skeletons);
			foreach (Skeleton skeleton in skeletons)
			{
				if (skeleton.TrackingState == SkeletonTrackingState.Tracked)
				{
					gestureController.UpdateAllGestures(skeleton);
				}
			}
		}

		#region Methods

		/// <summary>
		/// GestureEventArgs here is the Fizbin type named in the usings. Both wave directions map
		/// to the same Wave command, and any gesture type not listed is dropped with only the debug
		/// log.
		/// </summary>
		private void OnGestureRecognized(object sender, GestureEventArgs e)
		{
			Logger.Debug("Event: GestureRecognized - GestureType: {0}", e.GestureType);

			switch (e.GestureType)
			{
					// Hands joined in front of the body
				case GestureType.JoinedHands:
					ExecuteGestureRecognized(GestureCommand.JoinedHands, e.TrackingId);
					break;
					// Wave with either hand
				case GestureType.WaveLeft:
				case GestureType.WaveRight:
					ExecuteGestureRecognized(GestureCommand.Wave, e.TrackingId);
					break;
			}
		}

		#endregion
	}
}
