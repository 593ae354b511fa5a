/*
 * Declares the per-user settings that ApplicationSettingsBase loads and saves. Each property reads
 * and writes the base indexer under its own name. The DefaultSettingValue string gives its value
 * until the user saves one.
 */
using System.Configuration;

namespace PresentationAid.Properties
{
    /// <summary>
    /// The per-user store behind SettingManager. The defaults match SettingManager's constructor.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so that it can be used from more than one
        /// thread.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The default string is converted to the property's type, here "True" to bool.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoUpdate
        {
            // The indexer key must equal the property name; a mismatch throws
            // SettingsPropertyNotFoundException when the value is read.
            get { return (bool)this["AutoUpdate"]; }
            set { this["AutoUpdate"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CanMinimizeToTray
        {
            get { return (bool)this["CanMinimizeToTray"]; }
            set { this["CanMinimizeToTray"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DebugMode
        {
            get { return (bool)this["DebugMode"]; }
            set { this["DebugMode"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DisplayOverlay
        {
            get { return (bool)this["DisplayOverlay"]; }
            set { this["DisplayOverlay"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DisplayPopupNotifications
        {
            get { return (bool)this["DisplayPopupNotifications"]; }
            set { this["DisplayPopupNotifications"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string GestureEngineMapping
        {
            get { return (string)this["GestureEngineMapping"]; }
            set { this["GestureEngineMapping"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int GestureEngineType
        {
            get { return (int)this["GestureEngineType"]; }
            set { this["GestureEngineType"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Language
        {
            get { return (int)this["Language"]; }
            set { this["Language"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public long LastUpdateCheck
        {
            get { return (long)this["LastUpdateCheck"]; }
            set { this["LastUpdateCheck"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MoveToTray
        {
            get { return (bool)this["MoveToTray"]; }
            set { this["MoveToTray"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool NoPresenterOverlay
        {
            get { return (bool)this["NoPresenterOverlay"]; }
            set { this["NoPresenterOverlay"] = value; }
        }
    }
}
