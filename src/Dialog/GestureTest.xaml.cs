/*
 * Runs a step-by-step gesture tutorial window, with currentStep moving from 0 through 4 as the
 * user makes each expected gesture. KinectSensorManager's GestureRecognized and SkeletonFrameReady
 * events drive it, but only while the window is active: they are subscribed on activation and
 * removed on deactivation. Every gesture event may advance or reset the step. SetStep then redraws
 * the prompt through DisplayStep, or shows a not-tracking notice instead. Closing the window is
 * redirected to the main window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Core;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.Gestures;

namespace PresentationAid.Dialog
{
	public partial class GestureTest : Elysium.Controls.Window
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Tutorial position from 0 to 4. It starts at 0, so the wave prompt shows first. The
		/// default branches in DisplayStep and OnGestureRecognized treat 0, and any value outside
		/// 1–4, as that opening step.
		/// </summary>
		private int currentStep;

		public GestureTest()
		{
			Logger.Trace("Init: GestureTest");
			InitializeComponent();
			// Runs before any sensor events are subscribed, so the first screen reflects the
			// tracking state at construction time.
			SetStep();
		}

		/// <summary>
		/// Picks the message from IsRunning: a running sensor that isn't tracking anyone means the
		/// user is out of view, while a stopped sensor means no working sensor is selected.
		/// </summary>
		public void DisplayNotTrackingNotice()
		{
			if (KinectSensorManager.Instance.IsRunning)
			{
				GestureTitle.Text = "MOVE IN FRONT OF THE SENSOR!";
				GestureDescription.Text =
					"Kinect™ Sensor cannot see you, please stand in front of the sensor.";
				SetImage("no");
			}
			else
			{
				GestureTitle.Text = "CONNECT THE SENSOR!";
				GestureDescription.Text =
					"Selected Kinect™ Sensor is currently offline, please select another on the Kinect tab or connect a working sensor to your computer USB port.";
				SetImage("no");
			}
		}

		private void DisplayStep(int step)
		{
			switch (step)
			{
				case 1:
					// Right hand swipe
					GestureTitle.Text = "EXCELLENT! NOW SWIPE YOUR RIGHT HAND LEFT";
					GestureDescription.Text =
						"Every move needs some practice, so try making a slow and wide move from right to left with your right hand.";
					SetImage("swiperight");
					break;
				case 2:
					// Left hand swipe
					GestureTitle.Text = "GOOD JOB! TRY AGAIN WITH YOUR LEFT HAND";
					GestureDescription.Text =
						"This time try swiping your left hand to the right side. This move usually represents a back action.";
					SetImage("swipeleft");
					break;
				case 3:
					// Hands joined
					GestureTitle.Text = "PERFECT! NOW PUT YOUR HANDS TOGETHER";
					GestureDescription.Text =
						"Slowly put your hands together in front of your body. Try moving them up and down slowly.";
					SetImage("joinedhands");
					break;
				case 4:
					// Last step
					GestureTitle.Text = "CONGRATIULATIONS!";
					GestureDescription.Text =
						"You have now learned all available gestures. Put your hands together to start again or wave to quit.";
					SetImage("wave");
					break;
				default:
					// Wave right away
					GestureTitle.Text = "START BY WAVING YOUR HAND";
					GestureDescription.Text =
						"You can use either hand and it should be on approximately same height as your head. Wave gesture usually means hello.";
					SetImage("wave");
					break;
			}
		}

		/// <summary>
		/// Advances only when the command matches the one the current step expects, and a wrong
		/// gesture leaves the step unchanged. TrackingId is logged but not compared, so any tracked
		/// person can move the tutorial forward.
		/// </summary>
		private void OnGestureRecognized(object sender, GestureEventArgs gestureEventArgs)
		{
			Logger.Info("Event: GestureRecognized - Gesture: {0}, TrackingId: {1}, CurrentStep: {2}", gestureEventArgs.Command.ToString(), gestureEventArgs.TrackingId, currentStep);

			switch (currentStep)
			{
				case 1:
					// Right hand swipe
					if (gestureEventArgs.Command == GestureCommand.SwipeRight)
					{
						Logger.Debug("EventDetail: CorrectGesture - CurrentStepIncrease");
						currentStep++;
					}
					else
					{
						Logger.Debug("EventDetail: WrongGesture");
					}
					break;
				case 2:
					// Left hand swipe
					if (gestureEventArgs.Command == GestureCommand.SwipeLeft)
					{
						Logger.Debug("EventDetail: CorrectGesture - CurrentStepIncrease");
						currentStep++;
					}
					else
					{
						Logger.Debug("EventDetail: WrongGesture");
					}
					break;
				case 3:
					// Hands joined
					if (gestureEventArgs.Command == GestureCommand.JoinedHands)
					{
						Logger.Debug("EventDetail: CorrectGesture - CurrentStepIncrease");
						currentStep++;
					}
					else
					{
						Logger.Debug("EventDetail: WrongGesture");
					}
					break;
				// On the final step, a wave closes the window and a joined-hands gesture restarts;
				// both set currentStep to 0, so the next run starts at the wave prompt. Any other
				// command is ignored here without logging.
				case 4:
					// Last step
					if (gestureEventArgs.Command == GestureCommand.Wave)
					{
						// Close window
						Logger.Debug("EventDetail: CloseGestureWindow - CorrectStep=0");
						var mainWindow = (MainWindow) Application.Current.MainWindow;
						mainWindow.CloseGestureWindow();
						mainWindow.Activate();
						currentStep = 0;
					}
					else if (gestureEventArgs.Command == GestureCommand.JoinedHands)
					{
						// Start again
						Logger.Debug("EventDetail: ResetGestureWindow - CorrectStep=0");
						currentStep = 0;
					}
					break;
				default:
					// Wave right away
					if (gestureEventArgs.Command == GestureCommand.Wave)
					{
						Logger.Debug("EventDetail: CorrectGesture - CurrentStepIncrease");
						currentStep++;
					}
					else
					{
						Logger.Debug("EventDetail: WrongGesture");
					}
					break;
			}
			// Called after every event, including wrong gestures, so the prompt is redrawn, or
			// replaced by the notice if tracking has been lost.
			SetStep();
		}

		/// <summary>
		/// Only handles loss of tracking. The step text comes back through SetStep, which runs on
		/// activation and after each gesture.
		/// </summary>
		private void OnSkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs args)
		{
			if (!KinectSensorManager.Instance.IsTracking)
			{
				DisplayNotTrackingNotice();
			}
		}

		private void SetImage(string gestureImage)
		{
			// Builds a pack URI to an embedded image from the key; for example, "swipeleft"
			// resolves to .../Gestures/swipeleft-gesture.png.
			var image = new BitmapImage(new Uri(@"/PresentationAid;component/Resources/Images/Gestures/" + gestureImage + @"-gesture.png", UriKind.RelativeOrAbsolute));
			GestureImage.Source = image;
		}

		private void SetStep()
		{
			if (KinectSensorManager.Instance.IsTracking)
			{
				DisplayStep(currentStep);
			}
			else
			{
				DisplayNotTrackingNotice();
			}
		}

		/// <summary>
		/// Activation can happen many times, and the matching unsubscribe in WindowDeactivated
		/// keeps a single handler attached at a time.
		/// </summary>
		private void WindowActivated(object sender, EventArgs e)
		{
			KinectSensorManager.Instance.GestureRecognized += OnGestureRecognized;
            KinectSensorManager.Instance.SkeletonFrameReady += OnSkeletonFrameReady;
			SetStep();
		}

		/// <summary>
		/// The close is cancelled and handed to the main window's CloseGestureWindow. When no main
		/// window exists, the early return skips e.Cancel and the window really closes.
		/// </summary>
		private void WindowClosing(object sender, CancelEventArgs e)
		{
			var mainWindow = (MainWindow) Application.Current.MainWindow;
			if (mainWindow == null) return;
			mainWindow.CloseGestureWindow();
			mainWindow.Activate();
			e.Cancel = true;
		}

		private void WindowDeactivated(object sender, EventArgs e)
		{
			KinectSensorManager.Instance.GestureRecognized -= OnGestureRecognized;
			KinectSensorManager.Instance.SkeletonFrameReady -= OnSkeletonFrameReady;
		}
	}
}
