/*
 * Shows a three-step readiness checklist for presenting with a Kinect sensor. Step one tracks
 * whether the sensor runs, step two whether a presenter is tracked, and step three whether
 * PowerPoint or a usable gesture engine is available. Events from the KinectSensorManager
 * singleton drive steps one and two, while a 200 ms DispatcherTimer polls step three. Every change
 * goes through SetStepSetting, which swaps the step's icon and label and then rebuilds the main
 * title and help button from the icons. The icons' file names act as the shared state that
 * GetStepSetting reads back, and the help button's caption in turn decides what a click does.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Core;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines;

namespace PresentationAid.Tabs
{
    public partial class PresentationTab
    {
        #region Members

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Drives the step-three check by calling Update on every tick; the field keeps the timer
        /// referenced after the constructor starts it.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer dispatcherTimer;

        #endregion



        #region Constructor

        public PresentationTab()
        {
            Logger.Trace("Init: PresentationTab");

            InitializeComponent();

            Logger.Trace("InitDetail: DispatcherTimer - StartKinect, Interval: {0}", 200);

            // A DispatcherTimer raises Tick on the UI thread that created it, so Update can set
            // controls directly.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            dispatcherTimer.Tick += Update;
            dispatcherTimer.Start();
            
            // These four handlers feed steps one and two, and each ends in SetStepSetting.
            KinectSensorManager.Instance.KinectSensorActiveChanged += OnKinectSensorActiveChanged;
            KinectSensorManager.Instance.KinectSensorActiveStarted += OnKinectSensorActiveStarted;
            KinectSensorManager.Instance.KinectSensorActiveClosed += OnKinectSensorActiveClosed;
            KinectSensorManager.Instance.SkeletonFrameReady += OnSkeletonFrameReady;
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Gets the setting for step: checkbox, error or warning.
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public string GetStepSetting(int step)
        {
            // Any step number other than 2 or 3 falls back to step one's icon, so
            // GetStepSetting(0) reads step one.
            var imgSource = step switch
            {
                1 => this.StepOneIcon.Source,
                2 => this.StepTwoIcon.Source,
                3 => this.StepThreeIcon.Source,
                _ => this.StepOneIcon.Source,
            };

            // A step whose icon was never set has a null Source, so ToString throws here; that is
            // logged at trace level and the step reads as an error.
            try
            {
                // Source.ToString gives the pack URI built in SetStepSetting, so GetFileName
                // yields a name such as "warning2_32.png".
                var fileName = System.IO.Path.GetFileName(imgSource.ToString());
                if (fileName != null)
                {
                    // Stripping the suffix and every "2" turns "warning2_32.png" into "warning"
                    // and "check_32.png" into "check", so a set icon reads back as "check",
                    // "error" or "warning".
                    return fileName.Replace("_32.png", string.Empty).Replace("2", string.Empty);
                }
            }
            catch (Exception e)
            {
                Logger.Trace("MethodDetail: GetStepSetting - Step: {0}, Exception: {1}", step, e.Message);
            }

            // Also reached when GetFileName returns null.
            return "error";
        }



        /// <summary>
        /// Sets the help button text and title.
        /// </summary>
        /// <param name="helpText"></param>
        /// <param name="buttonTitle"></param>
        public void SetHelpButtons(string helpText, string buttonTitle)
        {
            // An empty text makes the icons decide, checked in priority order: a step-one error
            // outranks a step-two error, which outranks step three's warning or error (those two
            // share one question).
            if (string.IsNullOrEmpty(helpText))
            {
                if (GetStepSetting(1) == "error")
                {
                    HelpText.Text = "Where to get it?";
                }
                else if (GetStepSetting(2) == "error")
                {
                    HelpText.Text = "Why does this happen?";
                }
                else if (GetStepSetting(3) == "warning")
                {
                    HelpText.Text = "Why does it say that?";
                }
                else if (GetStepSetting(3) == "error")
                {
                    HelpText.Text = "Why does it say that?";
                }
                else
                {
                    // Reached only when no step is an error and step three is not a warning, i.e.
                    // every step shows a check.
                    HelpText.Text = "Don't know how?";
                }
            }
            else
            {
                HelpText.Text = helpText;
            }

            // Uses the same priority order as the help text; these captions are exactly the
            // strings HelpButtonClick switches on, so a caption changed here must be changed there
            // too.
            if (string.IsNullOrEmpty(buttonTitle))
            {
                if (GetStepSetting(1) == "error")
                {
                    HelpButton.Content = "MICROSOFT STORE";
                }
                else if (GetStepSetting(2) == "error")
                {
                    HelpButton.Content = "GET HELP";
                }
                else if (GetStepSetting(3) == "warning")
                {
                    HelpButton.Content = "GET ANSWER";
                }
                else if (GetStepSetting(3) == "error")
                {
                    HelpButton.Content = "GET ANSWER";
                }
                else
                {
                    HelpButton.Content = "START TUTORIAL";
                }
            }
            else
            {
                // A caller-supplied caption that matches none of HelpButtonClick's cases leaves
                // the button doing nothing when clicked.
                HelpButton.Content = buttonTitle;
            }

            Logger.Trace("Method: SetHelpButton HelpTitle: {0}, Text: {1}", HelpText.Text, HelpButton.Content);
        }



        /// <summary>
        /// Sets the main title.
        /// </summary>
        /// <param name="title"></param>
        public void SetMainTitle(string title)
        {
            // The title follows the same priority order as the help button, so a missing sensor is
            // reported before a missing presenter or application.
            if (string.IsNullOrEmpty(title))
            {
                if (GetStepSetting(1) == "error")
                {
                    MainTitle.Text = "Sorry, you cannot present without Microsoft Kinect™ sensor.";
                }
                else if (GetStepSetting(2) == "error")
                {
                    MainTitle.Text = "Kinect™ must be able to see a presenter, so it can read your gestures.";
                }
                else if (GetStepSetting(3) == "warning")
                {
                    // Update sets the step-three warning only for non-PowerPointEngine engines, so
                    // this test tells the extended keystroke case from the plain one.
                    if (KinectSensorManager.Instance.GestureEngine is ExtendedKeystrokeEngine)
                    {
                        MainTitle.Text = "Extended Keystroke Engine might not work correctly with other applications.";
                    }
                    else
                    {
                        MainTitle.Text = "Keystroke Gensture Engine is not fully supported, use Extended if possible.";
                    }
                }
                else if (GetStepSetting(3) == "error")
                {
                    MainTitle.Text = "You need Microsoft PowerPoint™ running to begin the presentation!";
                }
                else
                {
                    // Depends on Gesture Mapping

                    var gestureEngine = KinectSensorManager.Instance.GestureEngine as PowerPointEngine;

                    // Only a PowerPointEngine exposes a gesture mapping, so the prompt names the
                    // gesture mapped to StartStopSlideshow, e.g. Wave gives "You can now start
                    // presentation by waving either of your hand!".
                    if (gestureEngine != null)
                    {
                        MainTitle.Text = "You can now start presentation by ";
                        switch (gestureEngine.GetMapping(SlideShowCommand.StartStopSlideshow))
                        {
                            case GestureCommand.JoinedHands:
                                MainTitle.Text += "putting your hands together";
                                break;
                            case GestureCommand.SwipeLeft:
                                MainTitle.Text += "swiping your left hand right";
                                break;
                            case GestureCommand.SwipeRight:
                                MainTitle.Text += "swiping your right hand left";
                                break;
                            case GestureCommand.Wave:
                                MainTitle.Text += "waving either of your hand";
                                break;
                            case GestureCommand.None:
                                // None replaces the whole sentence instead of appending, and the
                                // "!" below is still added, giving "...start presentation in
                                // PowerPoint™!".
                                MainTitle.Text = "You can now start presentation in PowerPoint™";
                                break;
                        }
                        MainTitle.Text += "!";
                    }
                    else
                    {
                        // Without a PowerPointEngine there is no mapping to describe, so only a
                        // general prompt is shown.
                        MainTitle.Text = "You can now activate PowerPoint™ window and start with presentation!";
                    }
                }
            }
            else
            {
                MainTitle.Text = title;
            }

            Logger.Trace("Method: SetMainTitle - Title: {0}", MainTitle.Text);
        }

        #endregion



        #region Private Eventhandlers

        /// <summary>
        /// Help Button Click Handler 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Help Button Click.");
            // The cast holds because SetHelpButtons only ever stores strings as Content.
            var buttonCaption = (string) HelpButton.Content;

            // The caption alone picks the action: the first three open web pages in the default
            // handler, and the tutorial caption opens the gesture window.
            switch (buttonCaption)
            {
                case "MICROSOFT STORE":
                    Process.Start("http://www.microsoftstore.com/store/msstore/pd/Kinect-for-Windows/productID.244210600/");
                    break;
                case "GET HELP":
                    Process.Start("http://project-help.example/documentation");
                    break;
                case "GET ANSWER":
                    Process.Start("http://project-help.example/faq");
                    break;
                case "START TUTORIAL":
                    // Relies on the application's main window being a MainWindow; the cast throws
                    // otherwise.
                    var mainWindow = (MainWindow) Application.Current.MainWindow;
                    mainWindow.DisplayGestureWindow();
                    break;
            }
        }



        /// <summary>
        /// KinectSensorActiveChanged Event Handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnKinectSensorActiveChanged(object sender, KinectSensorEventArgs args)
        {
            Logger.Debug("Event: KinectSensorActiveChanged - IsRunning: {0}", KinectSensorManager.Instance.IsRunning);
            
            // The state is read from the singleton rather than from the event arguments.
            if (KinectSensorManager.Instance.IsRunning)
            {
                SetStepSetting(1, "check", "Connected and configured Microsoft Kinect™ sensor.");
            }
            else
            {
                SetStepSetting(1, "error", "Connect and configure Microsoft Kinect™ sensor.");
            }
        }



        private void OnKinectSensorActiveClosed(object sender, KinectSensorEventArgs args)
        {
            Logger.Debug("Event: KinectSensorActiveClosed");
            // Closing always marks step one as an error, without checking IsRunning.
            SetStepSetting(1, "error", "Connect and configure Microsoft Kinect™ sensor.");
        }

        private void OnKinectSensorActiveStarted(object sender, KinectSensorEventArgs args)
        {
            Logger.Debug("Event: KinectSensorActiveStarted");
            SetStepSetting(1, "check", "Connected and configured Microsoft Kinect™ sensor.");
        }

        private void OnSkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs args)
        {
            // Runs for every skeleton frame; the unchanged-label check in SetStepSetting keeps
            // repeated frames from reloading the icon and rebuilding the titles.
            if (KinectSensorManager.Instance.IsTracking)
            {
                SetStepSetting(2, "check", "Kinect™ sensor can see the presenter.");
            }
            else
            {
                SetStepSetting(2, "error", "Stand in front of the Kinect™ sensor.");
            }
        }

        #endregion



        #region Private Methods

        /// <summary>
        /// Sets the setting for step: checkbox, error or warning.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        private void SetStepSetting(int step, string icon, string title)
        {
            // Step must be 1 to 3, because any other value throws IndexOutOfRangeException when
            // indexing this array.
            var stepLabels = new[] { StepOneText, StepTwoText, StepThreeText };

            // Only the label text is compared, so a call with the same title but another icon is
            // ignored. Because handlers and the timer send the same state over and over, most
            // calls end here.
            if (stepLabels[step - 1].Text == title)
            {
                return;
            }

            Logger.Debug("Method: SetStepSetting - Step: {0}, Icon: {1}, Title: {2}", step, icon, title);

            switch (step)
            {
                case 1:
                    // The icon name must match a resource file "<icon>_32.png", e.g. "warning2"
                    // loads "warning2_32.png", which GetStepSetting reads back as "warning".
                    StepOneIcon.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/Icons/" + icon + "_32.png", UriKind.RelativeOrAbsolute));
                    break;
                case 2:
                    StepTwoIcon.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/Icons/" + icon + "_32.png", UriKind.RelativeOrAbsolute));
                    break;
                case 3:
                    StepThreeIcon.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/Icons/" + icon + "_32.png", UriKind.RelativeOrAbsolute));
                    break;
            }

            stepLabels[step - 1].Text = title;

            // Runs after the icon and label are set because both rebuilds read the new icons
            // through GetStepSetting; empty arguments make them derive their text from that state.
            SetMainTitle(string.Empty);
            SetHelpButtons(string.Empty, string.Empty);
        }



        /// <summary>
        /// Timer Update Call.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void Update(object sender, EventArgs eventArgs)
        {
            // Each tick re-derives step three from the current gesture engine, so swapping engines
            // is picked up within 200 ms.
            var powerPointEngine = KinectSensorManager.Instance.GestureEngine as PowerPointEngine;

            if (powerPointEngine != null)
            {
                if (powerPointEngine.IsRunning)
                {
                    SetStepSetting(3, "check", "Microsoft PowerPoint™ " + powerPointEngine.OfficeVersion + " is already running.");
                }
                else
                {
                    SetStepSetting(3, "error", "Microsoft PowerPoint™ needs to be launched.");
                }
            }
            else if (KinectSensorManager.Instance.GestureEngine is ExtendedKeystrokeEngine)
            {
                var powerPointFound = false;

                // Scans every process on each tick while the extended engine is active, matching
                // any name that contains "powerpnt" in any letter case.
                foreach (var p in Process.GetProcesses())
                {
                    if (p.ProcessName.ToLower().Contains("powerpnt"))
                    {
                        powerPointFound = true;
                        break;
                    }
                }

                if (powerPointFound)
                {
                    SetStepSetting(3, "check", "Microsoft PowerPoint™ is currently running.");
                }
                else
                {
                    // "warning2" selects the warning icon file, and GetStepSetting reports it as
                    // "warning", which drives the engine-specific title.
                    SetStepSetting(3, "warning2", "Other applications are not fully supported.");
                }
            }
            else
            {
                // Covers every engine that is neither a PowerPointEngine nor an
                // ExtendedKeystrokeEngine.
                SetStepSetting(3, "warning2", "Keystroke Gesture Engine is not recommended.");
            }
        }

        #endregion
    }
}
