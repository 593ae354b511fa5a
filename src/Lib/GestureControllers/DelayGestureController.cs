/*
 * Base for the gesture controllers: it throttles recognized gestures so that at most one
 * GestureRecognized event fires per Delay window, and leaves frame analysis to subclasses through
 * Recognize.
 */
using System;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.Gestures;

namespace PresentationAid.Lib.GestureControllers
{
	public abstract class DelayGestureController : IGestureController
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Starts at DateTime.MinValue, so the first gesture always passes the delay check.
		/// </summary>
		private DateTime lastRecognition;

		protected DelayGestureController()
		{
			Logger.Trace("Init: DelayGestureController - Delay: 1000");
			Delay = 1000;
		}

		public event GestureEventHandler GestureRecognized;

		/// <summary>
		/// Delay before recognizing next gesture in miliseconds, default is 1000 (1s).
		/// </summary>
		public int Delay { get; set; }

		/// <summary>
		/// A single timestamp is shared by every command and tracking id, and throttled gestures
		/// are dropped, not queued. With Delay at 1000, a gesture at 0 s fires, one at 0.6 s is
		/// dropped, and one at 1.2 s fires. The comparison is strict, so a gap of exactly Delay ms
		/// is still suppressed.
		/// </summary>
		protected void ExecuteGestureRecognized(GestureCommand command, int trackingId)
		{
			// If specified amount of time passed
			if ((DateTime.Now - lastRecognition).TotalMilliseconds > Delay)
			{
				Logger.Info("MethodDetail: ExecuteGestureRecognited - Executed, Recognizer: {0}, Command: {1}, TrackingId: {2}", GetType().Name, command.ToString(), trackingId);
				lastRecognition = DateTime.Now;
                GestureRecognized(this, new GestureEventArgs(command, trackingId));
            }
            else
            {
                Logger.Debug("MethodDetail: ExecuteGestureRecognited - Delayed, Recognizer: {0}, Command: {1}, TrackingId: {2}, Delay: {3}", GetType().Name, command.ToString(), trackingId, Delay);
			}
		}

		public abstract void Recognize(SkeletonFrame frame);
	}
}
