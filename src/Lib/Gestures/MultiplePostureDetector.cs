using System;
using System.Collections.Generic;
using Kinect.Toolbox;
using Microsoft.Kinect;
using NLog;

namespace PresentationAid.Lib.Gestures
{
	/// <summary>
	/// Here is a more advanced class that can be used to detect multiple postures.
	/// It is based on a accumulator in order to avoid noise.
	/// You need to perform the posture at least 10 times before the PostureDetected event is raised
	/// </summary>
	public class MultiplePostureDetector
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// All three dictionaries are keyed by skeleton TrackingId and gain their entries together
		/// on first sight. Entries are never removed.
		/// </summary>
		private readonly Dictionary<int, string> accumulatedPosture;
		private readonly Dictionary<int, int> accumulator;
		private readonly int accumulatorTarget;
		private readonly Dictionary<int, string> previousPosture;

		/// <summary>
		/// Initializes a new instance of the <see cref="MultiplePostureDetector" /> class.
		/// </summary>
		public MultiplePostureDetector()
		{
			// A posture has to be seen on 10 frames in a row before it is reported.
			accumulatorTarget = 10;
			Epsilon = 0.1f; // To determine if hands are joined
			MaxRange = 0.25f; // To determine if a hand is up or not

			accumulatedPosture = new Dictionary<int, string>();
			accumulator = new Dictionary<int, int>();
			previousPosture = new Dictionary<int, string>();
		}

		/// <summary>
		/// Occurs when a posture is detected
		/// </summary>
		public event Action<string, int> PostureDetected;

		/// <summary>
		/// Gets or sets Maximum distance between 2 hands in order for posture to be detected
		/// </summary>
		public float Epsilon { get; set; }

		/// <summary>
		/// Gets or sets Maximum distance between head and hand in order for posture to be detected
		/// </summary>
		public float MaxRange { get; set; }

		/// <summary>
		/// Track postures for a skeleton
		/// </summary>
		/// <param name="skeleton">The skeleton to track</param>
		public void TrackPostures(Skeleton skeleton)
		{
			// Frames where the skeleton is not fully tracked return before anything is touched, so
			// they neither add to nor reset the count.
			if (skeleton.TrackingState != SkeletonTrackingState.Tracked)
				return;

			if (!accumulator.ContainsKey(skeleton.TrackingId))
			{
				accumulator.Add(skeleton.TrackingId, 0);
				accumulatedPosture.Add(skeleton.TrackingId, string.Empty);
				previousPosture.Add(skeleton.TrackingId, string.Empty);
			}

			// A joint that is not Tracked stays null. Every check below then returns false for it,
			// so a lost hand reads as no posture.
			Vector3? headPosition = null;
			Vector3? leftHandPosition = null;
			Vector3? rightHandPosition = null;

			foreach (Joint joint in skeleton.Joints)
			{
				if (joint.TrackingState != JointTrackingState.Tracked)
					continue;

				switch (joint.JointType)
				{
					// Store needed values for gesture validation
					case JointType.Head:
						headPosition = joint.Position.ToVector3();
						break;
					case JointType.HandLeft:
						leftHandPosition = joint.Position.ToVector3();
						break;
					case JointType.HandRight:
						rightHandPosition = joint.Position.ToVector3();
						break;
				}
			}

			// Order sets priority: joined hands win over hand over head, which wins over hello,
			// and the left hand is tested before the right. If none match, the skeleton's state is
			// reset.
			if (CheckHandsJoined(rightHandPosition, leftHandPosition))
			{
				RaisePostureDetected("HandsJoined", skeleton.TrackingId);
			}
			else if (CheckHandOverHead(headPosition, leftHandPosition))
			{
				RaisePostureDetected("LeftHandOverHead", skeleton.TrackingId);
			}
			else if (CheckHandOverHead(headPosition, rightHandPosition))
			{
				RaisePostureDetected("RightHandOverHead", skeleton.TrackingId);
			}
			else if (CheckHello(headPosition, leftHandPosition))
			{
				RaisePostureDetected("LeftHello", skeleton.TrackingId);
			}
			else if (CheckHello(headPosition, rightHandPosition))
			{
				RaisePostureDetected("RightHello", skeleton.TrackingId);
			}
			else
			{
				Reset(skeleton.TrackingId);
			}
		}

		/// <summary>
		/// Raises the posture detected event
		/// </summary>
		/// <param name="posture">The posture.</param>
		/// <param name="trackingId">Id of the skeleton</param>
		protected void RaisePostureDetected(string posture, int trackingId)
		{
			Logger.Trace("Method: RaisePostureDetected - Posture: {0}, TrackingId: {1}, AccumulatorCount: {2}, Accumulated: {3}, Previous: {4}", posture, trackingId, accumulator[trackingId], accumulatedPosture[trackingId], previousPosture[trackingId]);

			// Counts frames of the same posture. A different posture restarts the count at 1.
			// Example: with target 10, the event can fire on the 11th matching call at the
			// earliest.
			if (accumulator[trackingId] < accumulatorTarget || accumulatedPosture[trackingId] != posture)
			{
				if (accumulatedPosture[trackingId] != posture)
				{
					accumulator[trackingId] = 0;
					accumulatedPosture[trackingId] = posture;
				}
				accumulator[trackingId]++;
				return;
			}

			// The same posture held is reported only once, until Reset clears previousPosture or
			// another posture is reported.
			if (previousPosture[trackingId] == posture)
				return;

			previousPosture[trackingId] = posture;

			var handler = PostureDetected;
			if (handler != null)
			{
				Logger.Trace("MethodDetail: RaisePostureDetected - PostureDetected executed");
				handler(posture, trackingId);
			}

			// After firing, the posture has to build up 10 more frames before a different one can
			// be reported.
			accumulator[trackingId] = 0;
		}

		/// <summary>
		/// Resets the accumulator for the skeleton
		/// </summary>
		/// <param name="trackingId">Id of the skeleton</param>
		protected void Reset(int trackingId)
		{
			// accumulatedPosture is kept, and the next RaisePostureDetected replaces it if it
			// differs.
			accumulator[trackingId] = 0;
			previousPosture[trackingId] = string.Empty;
		}

		/// <summary>
		/// Determines if a hand is over a head
		/// </summary>
		/// <param name="headPosition">Position of the head.</param>
		/// <param name="handPosition">Position of the hand.</param>
		/// <returns>A boolean indicating if the hand is over the head</returns>
		private bool CheckHandOverHead(Vector3? headPosition, Vector3? handPosition)
		{
			// Y grows upward and Z is depth, so this needs the hand at or above the head, within
			// MaxRange (0.25) of it sideways and in depth.
			if (!handPosition.HasValue || !headPosition.HasValue)
				return false;

			// Check if the any hand is up
			if (handPosition.Value.Y < headPosition.Value.Y)
				return false;

			// Check if hands are not too close or too far
			if (Math.Abs(handPosition.Value.X - headPosition.Value.X) > MaxRange)
				return false;
			if (Math.Abs(handPosition.Value.Z - headPosition.Value.Z) > MaxRange)
				return false;

			return true;
		}

		/// <summary>
		/// Checks if hands are joined
		/// </summary>
		/// <param name="leftHandPosition">The left hand position.</param>
		/// <param name="rightHandPosition">The right hand position.</param>
		/// <returns>A boolean indicating if hands are joined</returns>
		private bool CheckHandsJoined(Vector3? leftHandPosition, Vector3? rightHandPosition)
		{
			if (!leftHandPosition.HasValue || !rightHandPosition.HasValue)
				return false;

			// Check if the hands are joined
			float distance = (leftHandPosition.Value - rightHandPosition.Value).Length;
			// Straight-line distance between the hands, in the same units as the joint positions.
			// Example: hands 0.06 apart on X and 0.08 on Y give 0.1, which equals Epsilon and
			// still counts as joined.
			if (distance > Epsilon)
				return false;

			return true;
		}

		/// <summary>
		/// Determines if a hand is saying hello
		/// </summary>
		/// <param name="headPosition">Position of the head.</param>
		/// <param name="handPosition">Position of the hand.</param>
		/// <returns>A boolean indicating if the hand is saying hello</returns>
		private bool CheckHello(Vector3? headPosition, Vector3? handPosition)
		{
			// Hello means the hand is out to the side by at least MaxRange, yet within MaxRange of
			// head height and depth.
			if (!handPosition.HasValue || !headPosition.HasValue)
				return false;

			// Check if hand is not behind the head
			if (Math.Abs(handPosition.Value.X - headPosition.Value.X) < MaxRange)
				return false;
			
			// Check if hand is not over or under the head
			if (Math.Abs(handPosition.Value.Y - headPosition.Value.Y) > MaxRange)
				return false;
			
			// Check if hand is not too close or too far
			if (Math.Abs(handPosition.Value.Z - headPosition.Value.Z) > MaxRange)
				return false;

			return true;
		}
	}
}
