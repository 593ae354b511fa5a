/*
 * Checks that SettingManager keeps values across reloads, both in the user store read by
 * LoadSettings(false) and in settings.xml under the test home, read by LoadSettings(true). The
 * static constructor points XDG_DATA_HOME at a fresh temporary folder before any test runs, and
 * each test first reloads the user store.
 */
using System;
using System.IO;
using System.Linq;
using PresentationAid.Settings;
using Xunit;

namespace PresentationAid.Tests
{
    /// <summary>
    /// Runs under a temporary home, so no real settings are touched.
    /// </summary>
    public class SettingManagerTests
    {
        /// <summary>
        /// A new GUID each run keeps this folder apart from earlier runs.
        /// </summary>
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "PresentationAid.Tests." + Guid.NewGuid());

        static SettingManagerTests()
        {
            Directory.CreateDirectory(Home);
            // The user.config search in the first test looks only under Home, so stored files must
            // end up there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
        }

        [Fact]
        public void UserSettingsStoreKeepsChangedValues()
        {
            SettingManager.Instance.LoadSettings(false);
            SettingManager.Instance.MoveToTray = true;
            SettingManager.Instance.GestureEngineMapping = "JoinedHands:TakeControl;Wave:F5";

            // The assertions after this reload pass only if the changes were written out.
            SettingManager.Instance.LoadSettings(false);

            Assert.True(SettingManager.Instance.MoveToTray);
            Assert.Equal("JoinedHands:TakeControl;Wave:F5", SettingManager.Instance.GestureEngineMapping);
            var stored = Directory.GetFiles(Home, "user.config", SearchOption.AllDirectories).Select(File.ReadAllText);
            Assert.Contains(stored, text => text.Contains("JoinedHands:TakeControl;Wave:F5"));
        }

        [Fact]
        public void XmlFileKeepsChangedValues()
        {
            SettingManager.Instance.LoadSettings(false);
            SettingManager.Instance.Language = 3;
            // The file holds 5 while the user store keeps 3, so the reload shows which source is
            // read.
            File.WriteAllText(Path.Combine(Home, "settings.xml"), "<SettingManager><Language>5</Language></SettingManager>");
            SettingManager.Instance.LoadSettings(true);
            Assert.Equal(5, SettingManager.Instance.Language);

            SettingManager.Instance.Language = 9;
            // Getting 9 back means the setter wrote to settings.xml.
            SettingManager.Instance.LoadSettings(true);

            Assert.Equal(9, SettingManager.Instance.Language);
            // Reading settings.xml leaves the user store as it was.
            SettingManager.Instance.LoadSettings(false);
            Assert.Equal(3, SettingManager.Instance.Language);
        }
    }
}
