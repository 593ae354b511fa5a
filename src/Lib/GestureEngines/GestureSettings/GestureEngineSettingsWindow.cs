using System.ComponentModel;
using System.Windows;
using NLog;
using PresentationAid.Settings;

namespace PresentationAid.Lib.GestureEngines.GestureSettings
{
    /// <summary>
    /// Base of the engines' settings windows. GestureEngine.ShowSettings shows the same window
    /// every time, so saving and closing only hide it.
    /// </summary>
    public abstract class GestureEngineSettingsWindow : Window
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly GestureEngine engine;

        protected GestureEngineSettingsWindow(GestureEngine engine)
        {
            this.engine = engine;
        }

        public abstract void CreateSettings();

        public abstract void LoadSettings();

        protected override void OnClosing(CancelEventArgs e)
        {
            Logger.Trace("Event: Closing - Hide");
            e.Cancel = true;
            Hide();
        }

        protected void RestoreDefaultsButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: RestoreDefaultsButtonClick");
            engine.SetDefaultMapping();
            LoadSettings();
        }

        /// <summary>
        /// The stored mapping is parsed by KinectSensorManager when the engine is next built.
        /// </summary>
        protected void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Event: SaveButtonClick");
            SettingManager.Instance.GestureEngineMapping = engine.GetMapping();
            Hide();
        }
    }
}
