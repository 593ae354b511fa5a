/*
 * Turns the static postures reported by MultiplePostureDetector into app commands. Every skeleton
 * in each frame goes to the detector, and its string-named postures are mapped to Wave or
 * JoinedHands, then passed through the base class's delay throttle.
 */
using Microsoft.Kinect;
using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.Gestures;

namespace PresentationAid.Lib.GestureControllers
{
	public sealed class PostureGestureController : DelayGestureController
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly MultiplePostureDetector multiplePostureDetector;

		private Skeleton[] skeletons;

		public PostureGestureController()
		{
			Logger.Trace("Init: PostureGestureController");
			multiplePostureDetector = new MultiplePostureDetector();
            // Subscribed once in the constructor. The detector raises this only after a posture
            // has been held for its accumulator target of frames.
            multiplePostureDetector.PostureDetected += OnPostureDetected;
        }

		public override void Recognize(SkeletonFrame frame)
		{
			skeletons = new Skeleton[frame.SkeletonArrayLength];
			frame.CopySkeletonDataTo(skeletons);
			// Skeletons that are not fully tracked are skipped by the detector itself.
			foreach (Skeleton skeleton in skeletons)
			{
				multiplePostureDetector.TrackPostures(skeleton);
			}
		}

		/// <summary>
		/// The case labels must match the detector's posture strings exactly. Hand-over-head and
		/// hello, on either side, all count as Wave, while HandsJoined becomes JoinedHands. Any
		/// other string falls through with no command.
		/// </summary>
		private void OnPostureDetected(string posture, int trackingId)
		{
			Logger.Debug("EventDetail: PostureDetected - Posture: {0}", posture);

			switch (posture)
			{
				// Wave gesture
				case "LeftHello":
				case "RightHello":
				case "LeftHandOverHead":
				case "RightHandOverHead":
					ExecuteGestureRecognized(GestureCommand.Wave, trackingId);
					break;
					// Hands joined posture
				case "HandsJoined":
					ExecuteGestureRecognized(GestureCommand.JoinedHands, trackingId);
					break;
			}
		}
	}
}
