/*
 * A settings tab whose bindings use the shared SettingManager and whose update panel follows the
 * shared UpdateManager. UpdateManager events and the update button both go through DisplayStatus.
 * DisplayStatus records the shown state in updateStatus and redraws the icon, progress ring,
 * detail text and button. UpdateButtonClick then reads updateStatus to choose between checking,
 * downloading and shutting down. The constructor picks the first state from the manager's current
 * status and the stored last-check time. Other handlers swap the Kinect gesture engine, open its
 * settings and pass the debug flag to the main window.
 */
using System;
using System.AutoUpdate.Core;
using System.AutoUpdate.Library;
using System.AutoUpdate.Managers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using NLog;
using PresentationAid.Core;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines;
using PresentationAid.Settings;
using MessageBox = PresentationAid.Dialog.MessageBox;

namespace PresentationAid.Tabs
{
    /// <summary>
    /// Interaction logic for SettingsTab.xaml
    /// </summary>
    public partial class SettingsTab
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Saved by OnUpdateCheckFinished when versions are available and passed to
        /// UpdateManager.Update when the button is clicked in the UpdatesAvailable state.
        /// </summary>
        private UpdateInfo updateInfo;
        /// <summary>
        /// The tab starts with no status, so the status the constructor asks for is always shown;
        /// DisplayStatus ignores a request that matches the current one.
        /// </summary>
        private UpdateDialogStatus? updateStatus;

        public SettingsTab()
        {
            Logger.Trace("Init: SettingsTab");
            InitializeComponent();

            // Makes the XAML bindings read and write the shared settings object, so handlers below
            // read values such as DebugMode and GestureEngineType from it.
            DataContext = SettingManager.Instance;

            //subscribe to events
            UpdateManager.Instance.UpdateCheckFinished += OnUpdateCheckFinished;
            UpdateManager.Instance.ApplyCompleted += OnApplyCompleted;
            // These handlers are attached to the singleton and change this tab's controls
            // directly.
            UpdateManager.Instance.StatusChanged += OnStatusChanged;
            UpdateManager.Instance.DownloadProgress += OnDownloadProgress;


            Logger.Trace("InitDetail: SettingsTab - UpdateManagerStatus: {0}", UpdateManager.Instance.Status.ToString());
            // If a check is already running when the tab is built, it shows Checking, which keeps
            // the button disabled until the check-finished event arrives.
            if (UpdateManager.Instance.Status == UpdateStatus.Checking)
                DisplayStatus(UpdateDialogStatus.Checking);
            else
            {
                // A check more than a day ago, or none (zero ticks), shows OutOfDate.
                var lastUpdateCheck = new DateTime(SettingManager.Instance.LastUpdateCheck);
                // LastUpdateCheck holds ticks, so a check 30 hours ago gives 1.25 days and shows
                // OutOfDate, while one 20 hours ago gives about 0.83 days and shows UpToDate.
                DisplayStatus((DateTime.Now - lastUpdateCheck).TotalDays > 1 ? UpdateDialogStatus.OutOfDate : UpdateDialogStatus.UpToDate);
            }
        }

        /// <summary>
        /// The open or closed state is kept only in the button's label, so the comparison needs the
        /// exact "Show advanced settings..." text that the else branch writes back.
        /// </summary>
        private void AdvancedSettingsButtonClick(object sender, RoutedEventArgs e)
        {
            // run animation
            if (AdvancedSettingsButton.Content as string == "Show advanced settings...")
            {
                var openStoryboard = (Storyboard)TryFindResource("SettingsSlideOpenAnimation");
                openStoryboard.Begin();
                AdvancedSettingsButton.Content = "Hide advanced settings...";
            }
            else
            {
                var closeStoryboard = (Storyboard)TryFindResource("SettingsSlideCloseAnimation");
                closeStoryboard.Begin();
                AdvancedSettingsButton.Content = "Show advanced settings...";
            }
        }

        private void DebugModeCheckboxChecked(object sender, RoutedEventArgs e)
        {
            // Both checkbox handlers pass the DebugMode value from SettingManager, so one call
            // serves checking and unchecking.
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.ToggleDebugMode(SettingManager.Instance.DebugMode);
        }

        private void DebugModeCheckboxUnchecked(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.ToggleDebugMode(SettingManager.Instance.DebugMode);
        }

        /// <summary>
        ///     Displays the update status
        /// </summary>
        /// <param name="status">Status to be displayed</param>
        private void DisplayStatus(UpdateDialogStatus status)
        {
            // A request equal to the current state is ignored. For example, a second Downloading
            // request does not reset the progress ring to 0.
            if (updateStatus == status)
                // no update
                return;

            updateStatus = status;

            // Only the OutOfDate case reads this, to show when the last check happened.
            DateTime lastUpdateCheck;

            // Each case shows either the icon or the progress ring and collapses the other. It
            // then sets the detail text and the button's label and enabled state, which together
            // with updateStatus decide what UpdateButtonClick does.
            switch (status)
            {
                case UpdateDialogStatus.OutOfDate:
                    //set tooltip
                    lastUpdateCheck = new DateTime(SettingManager.Instance.LastUpdateCheck);

                    //set image
                    UpdateImage.Source =
                        new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/Icons/warning2_16.png",
                                                UriKind.RelativeOrAbsolute));

                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Collapsed;
                    UpdateImage.Visibility = Visibility.Visible;

                    UpdateDetailTextBlock.Text = "You have last checked for updates at: ";
                    // Zero ticks means no check time was ever stored, so the text reads "never."
                    // rather than a date in year 1.
                    if (lastUpdateCheck.Ticks == 0)
                        UpdateDetailTextBlock.Text += "never.";
                    else
                        UpdateDetailTextBlock.Text += lastUpdateCheck.ToShortDateString() + " " +
                                                      lastUpdateCheck.ToShortTimeString();

                    UpdateButton.Content = "CHECK FOR UPDATES";
                    UpdateButton.IsEnabled = true;
                    break;

                case UpdateDialogStatus.UpToDate:
                    //set image
                    UpdateImage.Source = new BitmapImage(
                        new Uri("/PresentationAid;component/Resources/Images/Icons/check_16.png",
                                UriKind.RelativeOrAbsolute));


                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Collapsed;
                    UpdateImage.Visibility = Visibility.Visible;


                    UpdateDetailTextBlock.Text = "PresentationAid is up to date.";
                    UpdateButton.Content = "CHECK FOR UPDATES";
                    UpdateButton.IsEnabled = true;
                    break;

                case UpdateDialogStatus.Checking:
                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Visible;
                    UpdateImage.Visibility = Visibility.Collapsed;

                    // Checking reports no progress, so the ring spins without a value.
                    UpdateProgressRing.State = Elysium.Controls.ProgressState.Indeterminate;
                    UpdateDetailTextBlock.Text = "Checking online for updates...";
                    UpdateButton.IsEnabled = false;
                    UpdateButton.Content = "CHECKING...";
                    break;

                case UpdateDialogStatus.UpdatesAvailable:
                    //set image
                    UpdateImage.Source = new BitmapImage(
                        new Uri("/PresentationAid;component/Resources/Images/Icons/info_16.png",
                                UriKind.RelativeOrAbsolute));


                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Collapsed;
                    UpdateImage.Visibility = Visibility.Visible;


                    UpdateDetailTextBlock.Text = "A newer version of PresentationAid is available.";
                    UpdateButton.Content = "UPDATE NOW";
                    UpdateButton.IsEnabled = true;

                    break;
                case UpdateDialogStatus.Downloading:
                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Visible;
                    UpdateImage.Visibility = Visibility.Collapsed;

                    UpdateDetailTextBlock.Text = "Downloading updates...";
                    // Downloading uses a determinate ring starting at 0, which OnDownloadProgress
                    // then advances.
                    UpdateProgressRing.State = Elysium.Controls.ProgressState.Normal;
                    UpdateProgressRing.Value = 0;
                    UpdateButton.IsEnabled = false;
                    UpdateButton.Content = "DOWNLOADING...";

                    break;

                case UpdateDialogStatus.Extracting:
                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Visible;
                    UpdateImage.Visibility = Visibility.Collapsed;

                    UpdateDetailTextBlock.Text = "Extracting updates...";
                    UpdateProgressRing.State = Elysium.Controls.ProgressState.Busy;
                    UpdateButton.IsEnabled = false;
                    UpdateButton.Content = "EXTRACTING...";

                    break;
                case UpdateDialogStatus.ReadyToApply:
                    //set image
                    UpdateImage.Source = new BitmapImage(
                        new Uri("/PresentationAid;component/Resources/Images/Icons/info_16.png",
                                UriKind.RelativeOrAbsolute));


                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Collapsed;
                    UpdateImage.Visibility = Visibility.Visible;

                    UpdateDetailTextBlock.Text = "Update will be installed on next start.";
                    // Enabled here because a click in ReadyToApply shuts the application down.
                    UpdateButton.IsEnabled = true;
                    UpdateButton.Content = "RESTART NOW";
                    break;

                case UpdateDialogStatus.Error:
                    //set image
                    UpdateImage.Source = new BitmapImage(
                        new Uri("/PresentationAid;component/Resources/Images/Icons/error_16.png",
                                UriKind.RelativeOrAbsolute));


                    //set visibility
                    UpdateProgressViewbox.Visibility = Visibility.Collapsed;
                    UpdateImage.Visibility = Visibility.Visible;

                    //set button and text
                    UpdateDetailTextBlock.Text = "Error during updating, please try again later.";

                    // The button stays usable after an error, and UpdateButtonClick treats Error
                    // like OutOfDate by starting a new check.
                    UpdateButton.IsEnabled = true;
                    UpdateButton.Content = "CHECK FOR UPDATES";
                    break;
            }
        }

        private void GestureEngineConfigureButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: GestureEngineConfigureButtonClick - GestureEngine: {0}", KinectSensorManager.Instance.GestureEngine.GetType().Name);

            // ShowSettings returns false when the current engine has no settings, and the user
            // then gets an error box.
            if (!KinectSensorManager.Instance.GestureEngine.ShowSettings())
            {
                Logger.Warn("Event: GestureEngineConfigureButtonClick - UnsupportedSettings");
                MessageBox.Show(Application.Current.MainWindow,
                    "Sorry, there are no settings available for selected gesture engine.",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void GestureEngineSelectorOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GestureEngine gestureEngine;
            // The setting maps 1 to ExtendedKeystrokeEngine and 2 to KeystrokeEngine; any other
            // number, including 0, gives PowerPointEngine.
            switch (SettingManager.Instance.GestureEngineType)
            {
                case 1:
                    gestureEngine = new ExtendedKeystrokeEngine();
                    break;
                case 2:
                    gestureEngine = new KeystrokeEngine();
                    break;
                default:
                    gestureEngine = new PowerPointEngine();
                    break;
            }

            // A new engine is built on every selection change but installed only when its type
            // differs. So re-selecting the current type keeps the running engine and its mappings,
            // and SetDefaultMapping runs only after a real switch.
            if (gestureEngine.GetType() != KinectSensorManager.Instance.GestureEngine.GetType())
            {
                Logger.Info("Event: GestureEngineSelectionChanged - SelectedEngine: {0}", gestureEngine.GetType().Name);
                KinectSensorManager.Instance.GestureEngine = gestureEngine;
                KinectSensorManager.Instance.GestureEngine.SetDefaultMapping();
            }
        }

        private void OnApplyCompleted(object sender, OperationEventArgs args)
        {
            // A null exception means the update was applied, so the tab shows ReadyToApply; any
            // exception shows Error.
            if (args.Exception == null)
            {
                Logger.Info("Event: ApplyComplete");
                DisplayStatus(UpdateDialogStatus.ReadyToApply);
            }
            else
            {
                Logger.WarnException("Event: ApplyComplete", args.Exception);
                DisplayStatus(UpdateDialogStatus.Error);
            }
        }

        private void OnDownloadProgress(object sender, OperationEventArgs args)
        {
            // Ring value is only meaningful in the Downloading state, where DisplayStatus set the
            // ring to Normal.
            UpdateProgressRing.Value = args.Progress;
        }

        private void OnStatusChanged(object sender, StatusEventArgs eventArgs)
        {
            // An exception on any status change shows Error no matter which status the manager is
            // in.
            if (eventArgs.Exception != null)
            {
                DisplayStatus(UpdateDialogStatus.Error);
                Logger.WarnException("Event: StatusChanged - status: {0}", eventArgs.Exception);
            }
            else
            {
                Logger.Trace("Event: StatusChanged - status: {0}", UpdateManager.Instance.Status);
                // Extracting, ReadyToApply and Applying all show as Extracting, and other statuses
                // change nothing here. The ReadyToApply display comes only from OnApplyCompleted.
                switch (UpdateManager.Instance.Status)
                {
                    case UpdateStatus.Extracting:
                    case UpdateStatus.ReadyToApply:
                    case UpdateStatus.Applying:
                        DisplayStatus(UpdateDialogStatus.Extracting);
                        break;
                }
            }

        }

        private void OnUpdateCheckFinished(object sender, OperationEventArgs args)
        {
            // A missing UpdateInfo and an empty version list both count as up to date, unless the
            // check failed.
            if (args.UpdateInfo != null && args.UpdateInfo.AvailableVersions.Count > 0)
            {
                Logger.Debug("Event: UpdateCheckFinished - UpdateInfoVersionCount: {0}", args.UpdateInfo.AvailableVersions.Count);
                // Kept so the later click on "UPDATE NOW" can pass the same info to Update.
                updateInfo = args.UpdateInfo;
                DisplayStatus(UpdateDialogStatus.UpdatesAvailable);
            }
            else
            {
                Logger.WarnException("Event: UpdateCheckFinished - NoUpdateVersion", args.Exception);
                // With no versions found, an exception shows Error; without one, the tab reports
                // UpToDate.
                DisplayStatus(args.Exception != null ? UpdateDialogStatus.Error : UpdateDialogStatus.UpToDate);
            }
        }

        private void UpdateButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Info("Event: UpdateButtonClick - CurrentUpdateStatus: {0}", updateStatus.ToString());

            // A null updateStatus and the busy states (Checking, Downloading, Extracting) match no
            // case, so a click in those states does nothing.
            switch (updateStatus)
            {
                case UpdateDialogStatus.OutOfDate:
                case UpdateDialogStatus.UpToDate:
                case UpdateDialogStatus.Error:
                    // The Checking state is shown before the check starts. If CheckForUpdates
                    // raised its finished event during the call, showing Checking afterwards would
                    // overwrite the result.
                    DisplayStatus(UpdateDialogStatus.Checking);
                    UpdateManager.Instance.CheckForUpdates();
                    Logger.Debug("EventDetail: UpdateButtonClick - CheckForUpdates");
                    break;

                case UpdateDialogStatus.UpdatesAvailable:
                    // Downloading is shown first for the same reason, and it resets the ring to 0
                    // before progress events arrive.
                    DisplayStatus(UpdateDialogStatus.Downloading);
                    UpdateManager.Instance.Update(updateInfo);
                    Logger.Debug("EventDetail: UpdateButtonClick - UpdateApplicationAction");
                    break;

                case UpdateDialogStatus.ReadyToApply:
                    // Ends the application; the detail text shown in this state says the update is
                    // installed on the next start.
                    Application.Current.Shutdown();
                    break;
            }
        }
    }
}
