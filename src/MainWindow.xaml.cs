/*
 * Runs the tray-resident main window: a 200 ms dispatcher timer calls Update, which reads the
 * three presentation steps, switches the tray icon, status text and tooltip, and can hide the
 * window to the tray once everything is ready. Gestures and skeleton frames arrive from
 * KinectSensorManager.Instance. A gesture is turned into a message, shown, and only then executed
 * by the gesture engine. Skeleton frames drive a "presenter lost" notice. Feedback appears either
 * in the shared OverlayWindow or as a tray balloon, depending on DisplayOverlay and
 * DisplayPopupNotifications. The constructor must run InitializeComponent before ToggleDebugMode
 * and Update, because both touch named elements.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.AutoUpdate.Core;
using System.AutoUpdate.Managers;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Threading;
using H.NotifyIcon;
using Microsoft.Kinect;
using NLog;
using NLog.Config;
using PresentationAid.Control;
using PresentationAid.Core;
using PresentationAid.Dialog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureControllers;
using PresentationAid.Lib.GestureEngines;
using PresentationAid.Lib.Gestures;
using PresentationAid.Lib.Helpers;
using PresentationAid.Settings;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Controls.MenuItem;
using ComboBox = System.Windows.Controls.ComboBox;

#endregion

namespace PresentationAid
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Static Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        /// <summary>
        /// Created once and reused. While it is shown, OnGestureRecognized is detached, so gestures
        /// made during the test are not executed.
        /// </summary>
        private readonly GestureTest gestureDialog;
        /// <summary>
        /// One overlay instance is reused for every overlay message. Each DisplayOverlayWindow call
        /// overwrites its image, text, title and delay.
        /// </summary>
        private readonly OverlayWindow overlayWindow;
        private readonly DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Holds the icon that was last applied. Update compares against it so the icon file is not
        /// reloaded every 200 ms. It starts at None, so the first definite state always sets an
        /// icon.
        /// </summary>
        private ApplicationIconType applicationIconType;
        /// <summary>
        /// Becomes true after Update hides the window on reaching the ready state. Only the error
        /// and warning branches reset it, so the window is hidden at most once per ready period.
        /// </summary>
        private bool hasMovedToTray;
        /// <summary>
        /// The presenter-lost state from the previous skeleton frame. OnSkeletonFrameReady acts
        /// only when the state changes, and it starts as false.
        /// </summary>
        private bool isPresenterLost;
        /// <summary>
        /// Time of the first ignored gesture in the current run. DisplayNotTrackedNotice measures
        /// its 30-second window from here.
        /// </summary>
        private DateTime notTrackedFirstGesture;
        private int notTrackedNoticeCount;
        /// <summary>
        /// Replaced with a new array on every skeleton frame that opens.
        /// </summary>
        private Skeleton[] skeletons;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            Logger.Trace("Init: MainWindow");
            overlayWindow = new OverlayWindow();
            gestureDialog = new GestureTest();
            applicationIconType = ApplicationIconType.None;
            // Must precede ToggleDebugMode and Update, which use DebugTab, PresentationTabElement,
            // NotifyIcon and TrayMenuStatus.
            InitializeComponent();
            ToggleDebugMode(SettingManager.Instance.DebugMode);
            // Runs once immediately, so the tray icon matches the steps before the first timer
            // tick 200 ms later.
            Update(this, new EventArgs());
            Logger.Trace("InitDetail: MainWindow - StartDispatcherTimer: {0}", 200);
            // A DispatcherTimer ticks on the UI thread, so Update can touch controls directly.
            dispatcherTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(200)
                };
            
            dispatcherTimer.Tick += Update;
            dispatcherTimer.Start();

            // The handlers are attached before the sensor is initialized and started, so events
            // raised right after start are not missed.
            UpdateManager.Instance.UpdateCheckFinished += OnUpdateCheckFinished;
            KinectSensorManager.Instance.GestureRecognized += OnGestureRecognized;
            KinectSensorManager.Instance.SkeletonFrameReady += OnSkeletonFrameReady;
            KinectSensorManager.Instance.InitializeDefaultSensor();
            // StartKinect is called only when initialization succeeded. If it did not, no gesture
            // or skeleton events are raised by this start.
            if (KinectSensorManager.Instance.IsInitialized)
            {
                Logger.Debug("Init: MainWindow - SensorInitialized, Sensor: {0}", KinectSensorManager.Instance.KinectSensor);
                KinectSensorManager.Instance.StartKinect();
            }

        }
        #endregion




        #region Public Methods and Operators

        /// <summary>
        /// Changes the tray icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        public void ChangeTrayIcon(ApplicationIconType icon)
        {
            // Default icon, used for None and for any enum value that has no case below.
            var resource = new Uri("/PresentationAid;component/Resources/Icons/presentation-aid-icon.ico", UriKind.RelativeOrAbsolute);
            switch (icon)
            {
                case ApplicationIconType.Ready:
                    resource = new Uri("/PresentationAid;component/Resources/Icons/presentation-aid-ready-icon.ico", UriKind.RelativeOrAbsolute);
                    break;
                case ApplicationIconType.Warning:
                    resource = new Uri("/PresentationAid;component/Resources/Icons/presentation-aid-icon-warn.ico", UriKind.RelativeOrAbsolute);
                    break;
                case ApplicationIconType.Error:
                    resource = new Uri("/PresentationAid;component/Resources/Icons/presentation-aid-disconnected-icon.ico", UriKind.RelativeOrAbsolute);
                    break;
            }

            StreamResourceInfo iconResource = Application.GetResourceStream(resource);
            
            // applicationIconType changes only when a stream was obtained. Without one the field
            // keeps its old value, so Update tries again on its next tick.
            if (iconResource != null)
            {
                applicationIconType = icon;
                // NotifyIcon.Icon takes a System.Drawing.Icon, so the WPF resource stream is
                // wrapped in one.
                NotifyIcon.Icon = new System.Drawing.Icon(iconResource.Stream);
            }
        }

        /// <summary>
        /// Closes the gesture window.
        /// </summary>
        public void CloseGestureWindow()
        {
            Logger.Info("Method: CloseGestureWindow");
            gestureDialog.Hide();
            Logger.Trace("Method: CloseGestureWindow - AddGestureRecognizedEvent");
            // Reverses the detach in DisplayGestureWindow. Calls must alternate with
            // DisplayGestureWindow, because each call here adds one more subscription and the
            // handler would then run once per subscription.
            KinectSensorManager.Instance.GestureRecognized += OnGestureRecognized;
        }

        /// <summary>
        /// Displays the gesture window.
        /// </summary>
        public void DisplayGestureWindow()
        {
            Logger.Info("Method: DisplayGestureWindow");
            gestureDialog.Show();
            Logger.Trace("Method: DisplayGestureWindow - RemoveGestureRecognizedEvent");
            KinectSensorManager.Instance.GestureRecognized -= OnGestureRecognized;
        }

        /// <summary>
        /// Displays the notification.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        public void DisplayNotification(string title, string text)
        {
            // Uses the warning icon and a 5000 ms lifetime.
            this.DisplayNotification("Images/Icons/warning_32.png", title, text, 5000);
        }

        /// <summary>
        /// Displays the notification.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="delay">The delay.</param>
        public void DisplayNotification(string uri,string title, string text, int delay=5000)
        {
            // With popup notifications disabled nothing is shown, including the balloons that
            // DisplayOverlayWindow falls back to.
            if (!SettingManager.Instance.DisplayPopupNotifications)
            {
                return;
            }
            Logger.Debug("Method: DisplayNotification - Uri: {0}, Title: {1}, Text: {2}, Delay: {3}", uri, title, text, delay);
            // CloseDelay is also stored on the control. ForceCloseNotificationWindow reads it back
            // to tell persistent balloons (0) from timed ones.
            var notification = new NotificationControl
                                       {
                                           NotificationImage = uri,
                                           NotificationTitle = title,
                                           NotificationText = text,
                                           CloseDelay = delay,
                                       };
            // A positive delay becomes the balloon timeout. Zero or a negative value passes null,
            // so the balloon stays open until something closes it, such as
            // ForceCloseNotificationWindow.
            if (delay > 0)
            {
                NotifyIcon.ShowCustomBalloon(notification, PopupAnimation.Fade, delay);
            }
            else
            {
                NotifyIcon.ShowCustomBalloon(notification, PopupAnimation.Fade, null);
            }
        }

        /// <summary>
        /// Displays the overlay window.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        public void DisplayOverlayWindow(string title, string text)
        {
            // A null image makes the overlay collapse its image element. A delay of 0 keeps the
            // overlay up until ForceCloseOverlayWindow.
            this.DisplayOverlayWindow(null, title, text, 0);
        }
        /// <summary>
        /// Displays the overlay window.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        /// <param name="closeDelay">The close delay.</param>
        public void DisplayOverlayWindow(string image, string title, string text, int closeDelay=0)
        {
            // With the overlay disabled, the message goes to a tray balloon instead.
            if (!SettingManager.Instance.DisplayOverlay)
            {
                // The presenter-lost notice, recognised by its image name, becomes a persistent
                // balloon (delay 0) with the user icon, but only when no custom balloon is already
                // open. Otherwise, and for every other image, a 5000 ms balloon is shown with the
                // image path passed through unchanged.
                if (image != null && image.EndsWith("presenter.png") && this.NotifyIcon.CustomBalloon == null)
                {
                    DisplayNotification("Images/Icons/user_32.png", title, text, 0);
                    return;
                }
                else
                {
                    DisplayNotification(image, title, text);
                    return;
                }
                
            }
 	
            Logger.Debug("Method: DisplayOverlayWindow - Image: {0}, Title: {1}, Text: {2}, Debug: {3}", image, title, text, closeDelay);
            // Passing null here collapses the overlay image; any other value is resolved under the
            // Resources folder.
            overlayWindow.OverlayImage = image;
            overlayWindow.OverlayText = text;
            // The overlay upper-cases the title, so title must not be null.
            overlayWindow.OverlayTitle = title;
            // A delay of 0 sets HasNoDelay, so the overlay's activation handler never starts its
            // close timer. Any other value, for example 4000, sets the interval, and the overlay
            // hides itself 4 seconds after it is activated.
            if(closeDelay == 0)
            {
                overlayWindow.HasNoDelay = true;
            }
            else
            {
                overlayWindow.CloseDelay = closeDelay;
                overlayWindow.HasNoDelay = false;
            }
            
            overlayWindow.Show();
        }

        /// <summary>
        /// Forces the close notification window.
        /// </summary>
        public void ForceCloseNotificationWindow()
        {
            if (!SettingManager.Instance.DisplayPopupNotifications)
            {
                return;
            }
            // No custom balloon is open, so there is nothing to close.
            if (NotifyIcon.CustomBalloon == null)
            {
                return;
            }
            // The cast relies on every custom balloon opened here carrying a NotificationControl.
            var notification = (NotificationControl)NotifyIcon.CustomBalloon.Child;
            // Timed balloons are left to expire on their own. Only balloons opened with delay 0
            // are force-closed.
            if (notification.CloseDelay != 0)
            {
                return;
            }
            Logger.Debug("Method: ForceCloseNotificationWindow");
            NotifyIcon.CloseBalloon();
        }

        /// <summary>
        /// Forces the close overlay window.
        /// </summary>
        public void ForceCloseOverlayWindow()
        {
            // With the overlay disabled, persistent messages were shown as balloons, so the
            // balloon is closed instead.
            if (!SettingManager.Instance.DisplayOverlay)
            {
                ForceCloseNotificationWindow();
                return;
            }

            // Only a visible, undelayed overlay is hidden. A timed overlay, such as the 4000 ms
            // not-tracked notice, keeps running on its own timer.
            if (!overlayWindow.IsVisible || !overlayWindow.HasNoDelay)
            {
                return;
            }
            Logger.Debug("Method: ForceCloseOverlayWindow");
            overlayWindow.Hide();
        }

        #region GestureEvents

        /// <summary>
        /// Called when [gesture recognized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PresentationAid.Lib.Gestures.GestureEventArgs"/> instance containing the event data.</param>
        public void OnGestureRecognized(object sender, GestureEventArgs e)
        {
            Logger.Info("Event: GestureRecognized - GestureCommand: {0}, TrackingId: {1}, ControlId: {2}, ControlGesture: {3}", e.Command.ToString(), e.TrackingId, KinectSensorManager.Instance.GestureEngine.ControlId, KinectSensorManager.Instance.GestureEngine.ControlGesture.ToString());
            // An empty title at the end means nothing is shown and the gesture is not executed.
            var title = string.Empty;
            var text = string.Empty;
            var icon = "Images/Icons/warning_32.png";
            // Maps the raw gesture to the slideshow action configured in the current engine. Only
            // the message choice below uses this mapping; ExecuteGesture still receives the raw
            // command.
            SlideShowCommand actionCommand = KinectSensorManager.Instance.GestureEngine.GetSlideShowCommand(e.Command);
            Logger.Debug("EventDetail: GestureRecognized - MappedSlideShowCommand: {0}, IsInSlideshow: {1}", actionCommand.ToString(), KinectSensorManager.Instance.GestureEngine.IsInSlideshow);

            // check if this is the command that puts user in control
            if (e.Command == KinectSensorManager.Instance.GestureEngine.ControlGesture 
                && !KinectSensorManager.Instance.GestureEngine.IsInControl(e.TrackingId) 
                && KinectSensorManager.Instance.GestureEngine.ControlGesture != GestureCommand.None)
            {
                // Reached when someone not yet in control performs the control gesture and a
                // control gesture is configured. Setting a title sends the gesture to
                // ExecuteGesture below with this tracking id.
                title = "Person: " + e.TrackingId + " is now presenting";
                text = "You are now in control of the presentation, you may use gestures to control presentation.";
                icon = "Images/Icons/user_32.png";
            }
            else if(KinectSensorManager.Instance.GestureEngine.IsInControl(e.TrackingId))
            {
                // The person in control gets a message chosen by the mapped slideshow action.
                switch (actionCommand)
                {
                    case (SlideShowCommand.StartStopSlideshow):
                        // IsInSlideshow is read before the gesture executes, so "Ending" is chosen
                        // while a slideshow is still running.
                        if (KinectSensorManager.Instance.GestureEngine.IsInSlideshow)
                        {
                            title = "Ending Slideshow";
                            text = "Slideshow finished, returning to PowerPoint. Thank you for using PresentationAid!";
                            icon = "Images/Icons/exit_32.png";
                        }
                        else
                        {
                            title = "Starting Slideshow";
                            text = "Starting Slideshow of the presentation. Good luck to all of you!";
                            icon = "Images/Icons/presentation_32.png";
                        }
                        break;
                    case (SlideShowCommand.NextSlide):
                        // With PowerPointEngine, slide moves count only inside a slideshow.
                        // Otherwise the title stays empty and the gesture is not executed; other
                        // engines always execute it.
                        if (KinectSensorManager.Instance.GestureEngine.GetType() != typeof(PowerPointEngine) || KinectSensorManager.Instance.GestureEngine.IsInSlideshow)
                        {
                            title = "Next slide";
                            text = "Moving to the next slide of the presentation.";
                            icon = "Images/Icons/next_32.png";
                        }
                        break;
                    case (SlideShowCommand.PreviousSlide):
                        if (KinectSensorManager.Instance.GestureEngine.GetType() != typeof(PowerPointEngine) || KinectSensorManager.Instance.GestureEngine.IsInSlideshow)
                        {
                            title = "Previous slide";
                            text = "Moving to the previous slide of the presentation.";
                            icon = "Images/Icons/previous_32.png";
                        }
                        break;
                    default:
                        // Unmapped gestures still execute, with a warning. The exception is the
                        // controller repeating the control gesture: the title stays empty and
                        // nothing runs.
                        if (KinectSensorManager.Instance.GestureEngine.ControlGesture != e.Command)
                        {
                            title = "Gesture detection warning";
                            text = "A gesture was detected by the system, but it is not mapped to a slideshow action. It is still exectued.";
                            icon = "Images/Icons/warning2_32.png";
                        }
                        break;
                }
            }
            else
            {
                // The gesture came from someone not in control who is not taking control. It is
                // ignored and only counted toward the not-tracked notice.
                Logger.Debug("EventDetail: GestureRecognized - GestureIgnored, Gesture: {0}, TrackingId: {1}, ControlId: {2}, MappedSlideShowCommand: {3}", e.Command.ToString(), e.TrackingId, KinectSensorManager.Instance.GestureEngine.ControlId, actionCommand.ToString());
                DisplayNotTrackedNotice();
            }

            if (!string.IsNullOrEmpty(title))
            {
                Logger.Debug("EventDetail: GestureRecognized - ExecuteGesture, Gesture: {0}, TrackingId: {1}, ControlId: {2}, MappedSlideShowCommand: {3}", e.Command.ToString(), e.TrackingId, KinectSensorManager.Instance.GestureEngine.ControlId, actionCommand.ToString());
                // The notification is shown before execution, so the message appears even if
                // executing the gesture takes time.
                DisplayNotification(icon, title, text);
                KinectSensorManager.Instance.GestureEngine.ExecuteGesture(e.Command, e.TrackingId);
            }
        }
        #endregion

        /// <summary>
        /// Toggles the debug mode.
        /// </summary>
        /// <param name="on">if set to <c>true</c> [on].</param>
        public void ToggleDebugMode(bool on = true)
        {
            
            Logger.Info("Method: ToggleDebugMode - On: {0}", on);
            // The tab follows the parameter, but the logging branch below reads the setting
            // instead. The two agree only when the caller passes the setting's value, as the
            // constructor does.
            DebugTab.Visibility = !on ? Visibility.Collapsed : Visibility.Visible;
            
            if (SettingManager.Instance.DebugMode)
            {
                // The asynchronous wrapper queues log events for CustomLoggerTarget, so writing to
                // the debug tab does not block the logging caller.
                var debugAsyncLogger = new NLog.Targets.Wrappers.AsyncTargetWrapper
                    {
                        Name = "windowLogger", WrappedTarget = CustomLoggerTarget.Instance
                    };

                // The rule is kept on the target instance, so the else branch can remove the exact
                // rule object that was added.
                CustomLoggerTarget.Instance.Rule = new LoggingRule("*", LogLevel.Info, debugAsyncLogger);
                LogManager.Configuration.AddTarget("debugTab", debugAsyncLogger);
                LogManager.Configuration.LoggingRules.Add(CustomLoggerTarget.Instance.Rule);
                // Loggers that already exist take up changed rules only when reconfigured.
                LogManager.ReconfigExistingLoggers();
            }
            else
            {
                // Undoes the enabling branch, using the same stored rule and the same "debugTab"
                // target name.
                LogManager.Configuration.LoggingRules.Remove(CustomLoggerTarget.Instance.Rule);
                LogManager.Configuration.RemoveTarget("debugTab");
                LogManager.ReconfigExistingLoggers();
            }
        }
        #endregion

        #region Methods

        private void AboutTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: AboutTrayMenuItemClick");
            // Modal dialog owned by this window, so it stays on top of it.
            var about = new About { Owner = this };
            about.ShowDialog();
        }
        
        private void DisplayNotTrackedNotice()
        {
            Logger.Debug("Method: DisplayNotTrackedNotice, NotTrackedNoticeCount: {0}", notTrackedNoticeCount);
            // Trace: counts go 1 to 6 on the first six ignored gestures. The seventh finds 6 > 5
            // and checks the time elapsed since the first.
            if (notTrackedNoticeCount > 5)
            {
                if ((DateTime.Now - notTrackedFirstGesture).TotalSeconds < 30)
                {
                    // The 4000 ms delay lets the overlay close itself. With the overlay disabled,
                    // this becomes a 5000 ms balloon through the fallback in DisplayOverlayWindow.
                    DisplayOverlayWindow(
                        "Images/Other/troll.png",
                        "You are an idiot !",
                        "You should know not to mess with your friend's presentation! If you want to take control, you should use the appropriate gesture. Otherwise just sit down and be quiet, so presenter can do his job properly.",
                        4000);
                    // A reset to 0 makes the next ignored gesture count as 1 and restart the
                    // clock.
                    notTrackedNoticeCount = 0;
                }
                else
                {
                    // Past the 30-second window this gesture starts a new run, and with it a new
                    // window.
                    notTrackedNoticeCount = 1;
                    
                }

            }
            else
            {
                notTrackedNoticeCount++;
            }

            // Set on the first gesture of every run, whether it came from incrementing 0 or from
            // the reset to 1.
            if (notTrackedNoticeCount == 1)
            {
                notTrackedFirstGesture = DateTime.Now;
            }
        }


        private void HelpTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: HelpTrayMenuItemClick");
            Process.Start("http://presentation-help.example/documentation");
        }

        private void KinectTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: KinectTrayMenuItemClick - IsVisible: {0}", IsVisible);
            if (!IsVisible)
            {
                Show();
            }
            // Tab index 1 is the one this menu item opens. The presentation and settings items use
            // 0 and 2.
            MainTabControl.SelectedIndex = 1;
        }

        private void NotifyIconTrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: NotifyIconTrayMouseDoubleClick - IsVisible: {0}", IsVisible);
            if (!IsVisible)
            {
                Show();
            }
        }

        private void OnUpdateCheckFinished(object sender, OperationEventArgs args)
        {
            Logger.Debug("Event: UpdateCheckFinished - SelectedIndex: {0}, AvailableVersionCount: {1}", MainTabControl.SelectedIndex, args.UpdateInfo.AvailableVersions.Count);
            // Skips the notice while index 2, the tab the settings menu item opens, is selected.
            // The index keeps that value even while the window is hidden.
            if (MainTabControl.SelectedIndex != 2 && args.UpdateInfo.AvailableVersions.Count > 0)
            {
                DisplayNotification("Images/Icons/info_32.png", "Update available!", "Select the settings tab and click UPDATE NOW button.");
            }
        }

        private void OnSkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs e)
        {
            // OpenSkeletonFrame can return null when the frame is no longer available; the using
            // block disposes the frame once its data is copied.
            using (SkeletonFrame frame = e.OpenSkeletonFrame())
            {
                if (frame == null)
                {
                    return;
                }
                skeletons = new Skeleton[frame.SkeletonArrayLength];
                frame.CopySkeletonDataTo(skeletons);
            }

            GestureEngine engine = KinectSensorManager.Instance.GestureEngine;
            // The presenter counts as lost only during a slideshow with NoPresenterOverlay on, and
            // only when no tracked skeleton belongs to the person in control. Example: in a
            // slideshow where only a non-controlling person is tracked, this is true.
            bool presenterLost = engine.IsInSlideshow
                && SettingManager.Instance.NoPresenterOverlay
                && !skeletons.Any(s => s.TrackingState == SkeletonTrackingState.Tracked && engine.IsInControl(s.TrackingId));
            // The notice opens once when the presenter is lost and closes once they are tracked
            // again, not on every frame.
            if (presenterLost == isPresenterLost)
            {
                return;
            }
            isPresenterLost = presenterLost;
            Logger.Debug("Event: SkeletonFrameReady - PresenterLost: {0}, ControlId: {1}", presenterLost, engine.ControlId);
            if (presenterLost)
            {
                // A delay of 0 keeps the notice up until the presenter returns and
                // ForceCloseOverlayWindow runs below.
                DisplayOverlayWindow(
                    "Images/Other/presenter.png",
                    "Where is the presenter?",
                    "Kinect™ sensor cannot see the person in control of the presentation. Please step back in front of the sensor.",
                    0);
            }
            else
            {
                // Hides only an undelayed overlay, so a timed overlay that replaced the notice
                // meanwhile is not cut short.
                ForceCloseOverlayWindow();
            }
        }

        private void PresentationTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: PresentationTrayMenuItemClick - IsVisible: {0}", IsVisible);
            if (!IsVisible)
            {
                Show();
            }
            MainTabControl.SelectedIndex = 0;
        }
        private void QuitTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: QuitTrayMenuItemClick");
            // The sensor is closed and the tray icon disposed before shutdown, so neither outlives
            // the application.
            KinectSensorManager.Instance.CloseKinect();
            Logger.Trace("EventDetail: QuitTrayMenuItemClick - DisposeIcon");
            NotifyIcon.Dispose();
            Application.Current.Shutdown();
        }

        private void SettingsTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: SettingsTrayMenuItemClick - IsVisible: {0}", IsVisible);
            if (!IsVisible)
            {
                Show();
            }
            MainTabControl.SelectedIndex = 2;
        }

        /// <summary>
        /// The three presentation steps report one of "error", "warning" or "check"
        /// (GetStepSetting reads the "warning2" icon as "warning"); an error outranks a warning,
        /// and ready needs all three checks.
        /// </summary>
        private void Update(object sender, EventArgs e)
        {
            // Each step reports one of the strings checked below.
            var stepSettings = new[]
                {
                    PresentationTabElement.GetStepSetting(1),
                    PresentationTabElement.GetStepSetting(2),
                    PresentationTabElement.GetStepSetting(3),
                };

            // The order of the checks sets the priority. If any step reports a value outside the
            // three, and there is no error or warning, no branch runs and the icon and
            // hasMovedToTray stay unchanged.
            if (stepSettings.Any(s=> s == "error"))
            {
                if (applicationIconType != ApplicationIconType.Error)
                {
                    Logger.Trace("Method: Update - TrayIconToError");
                    ChangeTrayIcon(ApplicationIconType.Error);
                    TrayMenuStatus.Header = "Error in configuration...";
                    NotifyIcon.ToolTipText = "PresentationAid - Error";
                }
                // Leaving the ready state re-arms the automatic hide for the next time all steps
                // pass.
                hasMovedToTray = false;
            }
            else if (stepSettings.Any(s=> s == "warning"))
            {
                if (applicationIconType != ApplicationIconType.Warning)
                {
                    Logger.Trace("Method: Update - TrayIconToWarning");
                    ChangeTrayIcon(ApplicationIconType.Warning);
                    TrayMenuStatus.Header = "Check configuration...";
                    NotifyIcon.ToolTipText = "PresentationAid - Warning";
                }
                hasMovedToTray = false;
            }
            else if (stepSettings.All(s=> s == "check"))
            {
                if (applicationIconType != ApplicationIconType.Ready)
                {
                    Logger.Trace("Method: Update - TrayIconToReady");
                    ChangeTrayIcon(ApplicationIconType.Ready);
                    TrayMenuStatus.Header = "Ready to start...";
                    NotifyIcon.ToolTipText = "PresentationAid - Ready";
                }

                // The IsVisible test means that a window already hidden when ready is reached
                // leaves hasMovedToTray false. If it is shown again while still ready, it is
                // hidden on the next tick.
                if (SettingManager.Instance.CanMinimizeToTray && 
                    SettingManager.Instance.MoveToTray && 
                    !hasMovedToTray &&
                    this.IsVisible)
                {
                    Logger.Debug("Method: Update - MoveToTray, CanMinimizeToTray: {0}, MoveToTray: {1}, HasMovedToTray: {2}", 
                                SettingManager.Instance.CanMinimizeToTray,
                                SettingManager.Instance.MoveToTray,
                                hasMovedToTray);
                    this.Hide();
                    hasMovedToTray = true;
                }
            }
        }
        private void WebsiteTrayMenuItemClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: WebsiteTrayMenuItemClick");
            Process.Start("http://presentation-help.example/");
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            Logger.Debug("Event: WindowClosing - CanMinimizeToTray: {0}", SettingManager.Instance.CanMinimizeToTray);
            if (SettingManager.Instance.CanMinimizeToTray)
            {
                // Cancelling the close and hiding instead keeps the tray icon, timer and sensor
                // running.
                e.Cancel = true;
                Hide();
            }
            else
            {
                // Same shutdown sequence as the Quit tray item: sensor, tray icon, then the
                // application.
                KinectSensorManager.Instance.CloseKinect();
                NotifyIcon.Dispose();
                Application.Current.Shutdown();
            }
        }

        #endregion
    }
}
