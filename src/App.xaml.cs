/*
 * Handles application startup and exit. At startup it loads settings, registers a web text source
 * with the update source manager, cleans the update manager, and checks for updates only when the
 * AutoUpdate setting is on. At exit it closes the shared Kinect sensor manager and then disposes
 * it.
 */
namespace PresentationAid {
    using System;
    public partial class App : System.Windows.Application {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private void ApplicationExit(object sender, System.Windows.ExitEventArgs e) {
            Logger.Info("Event: ApplicationExit - CloseKinect");
            PresentationAid.Core.KinectSensorManager.Instance.CloseKinect();
            Logger.Trace("EventDetail: ApplicationExit - DisposeKinect");
            PresentationAid.Core.KinectSensorManager.Instance.Dispose();
        }
        private void ApplicationStartup(object sender, System.Windows.StartupEventArgs e) {
            Logger.Info("Event: ApplicationStartup");
            // Settings must be loaded first, because the AutoUpdate flag read below comes from
            // them.
            PresentationAid.Settings.SettingManager.Instance.LoadSettings(false);
            Logger.Trace("EventDetail: ApplicationStartup - AutoUpdate");
            System.AutoUpdate.Managers.SourceManager.Instance.Sources.Add(new System.AutoUpdate.Sources.TextWebSource("https://www.updates.example/update/PresentationAid", "versionList", "get"));
            System.AutoUpdate.Managers.UpdateManager.Instance.Clean();
            Logger.Debug("Event: ApplicationStartup - CheckForUpdate: {0}", PresentationAid.Settings.SettingManager.Instance.AutoUpdate);
            if (PresentationAid.Settings.SettingManager.Instance.AutoUpdate) {
                // The check time is stored as ticks before the check runs, so it is recorded even
                // if the check fails.
                PresentationAid.Settings.SettingManager.Instance.LastUpdateCheck = DateTime.Now.Ticks;
                System.AutoUpdate.Managers.UpdateManager.Instance.CheckForUpdates();
            }
        }
    }
}
