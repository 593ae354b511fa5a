/*
 * Builds the debug tab's UI, then makes its DebugDisplay box the TargetTextBox of
 * CustomLoggerTarget.Instance; InitializeComponent must run first because it creates DebugDisplay.
 */
using System.Windows.Controls;
using NLog;
using PresentationAid.Lib.Helpers;

namespace PresentationAid.Tabs
{
    public partial class DebugTab
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DebugTab()
        {
            Logger.Trace("Init: DebugTab");
            InitializeComponent();
            CustomLoggerTarget.Instance.TargetTextBox = DebugDisplay;
        }
    }
}
