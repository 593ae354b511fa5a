using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines.GestureSettings;

namespace PresentationAid.Lib.GestureEngines
{
	public abstract class GestureEngine
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Starts at 0 until a control gesture or SetControl sets it.
		/// </summary>
		private int trackedId;

		protected GestureEngine()
		{
			ControlGesture = GestureCommand.JoinedHands;
			Logger.Trace("Init: GestureEngine");
		}

		public GestureCommand ControlGesture { get; set; }

		/// <summary>
		/// Id of the currently tracked Person
		/// </summary>
		public int ControlId
		{
			get { return trackedId; }
		}

		public virtual bool IsInSlideshow { get; protected set; }

		protected GestureEngineSettingsWindow EngineSettings { get; set; }

		/// <summary>
		/// If specified, executes gesture only if it comes from person, that raised the control gesture.
		/// </summary>
		/// <param name="gesture">Gesture that was recognized</param>
		/// <param name="trackingId">Id of the skeleton that made the gesture</param>
		/// <returns>False if no action was done</returns>
		public bool ExecuteGesture(GestureCommand gesture, int trackingId)
		{
			Logger.Info("Method: ExecuteGesture - Gesture: {0}, TrackingId: {1}, ControlGesture: {2}", gesture.ToString(), trackingId, ControlGesture.ToString());

			// With a control gesture set, only the person who last made it can drive the slides.
			// The control gesture itself just claims control and returns true without running an
			// action. With None, anyone's gesture runs.
			if (ControlGesture != GestureCommand.None)
			{
				// Test control gesture
				if (gesture == ControlGesture)
				{
					Logger.Debug("MethodDetail: ExecuteGesture - ControlGesture");
					trackedId = trackingId;
				}
				    // Or specific gesture by controlling person
				else if (trackedId == trackingId)
				{
					Logger.Debug("MethodDetail: ExecuteGesture - GestureByTrackingId");
					return ExecuteSpecificGesture(gesture);
				}
				else
				{
					Logger.Trace("MethodDetail: ExecuteGesture - GestureIgnored");
					// Specific gesture wasn't done by controlling person
					return false;
				}
			}
			else
			{
				return ExecuteSpecificGesture(gesture);
			}
			return true;
		}

		/// <summary>
		/// If specified, executes gesture only if it comes from person, that raised the control gesture.
		/// </summary>
		/// <param name="trackingId">Id of the skeleton</param>
		/// <returns>True if gesture issued by current skeleton, or there is no control gesture</returns>
		public bool IsInControl(int trackingId)
		{
			// With no control gesture, every skeleton counts as in control.
			return trackingId == trackedId || ControlGesture == GestureCommand.None;
		}

		/// <summary>
		/// Set specified skeleton, determined by TrackingId, as the active skeleton
		/// </summary>
		/// <param name="trackingId"></param>
		public void SetControl(int trackingId)
		{
			Logger.Debug("Method: SetControl - TrackingId: {0}", trackingId);
			trackedId = trackingId;
		}

		public virtual void SetDefaultMapping()
		{
			Logger.Trace("Method: SetDefaultMapping - Base");
			ControlGesture = GestureCommand.JoinedHands;
		}

		public bool ShowSettings()
		{
			Logger.Trace("Method: ShowSettings");
			// Settings are rebuilt and reloaded on every show. Engines that have no settings
			// window return false.
			if (EngineSettings != null)
			{
				EngineSettings.CreateSettings();
				EngineSettings.LoadSettings();
				EngineSettings.Show();
				return true;
			}
			return false;
		}
		
		protected abstract bool ExecuteSpecificGesture(GestureCommand gesture);
		public abstract string GetMapping();
		public abstract SlideShowCommand GetSlideShowCommand(GestureCommand gesture);
		public abstract bool ParseMapping(string map = null);
	}
}
