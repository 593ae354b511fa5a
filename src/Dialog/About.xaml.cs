/*
 * Shows the about dialog, labels it with the executing assembly's version and closes when the OK
 * handler runs.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using NLog;

namespace PresentationAid.Dialog
{
    public partial class About
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public About()
        {
            Logger.Trace("Init: About");
            InitializeComponent();
            // The version's string form follows the word "Version" as dotted numbers.
            VersionTextBlock.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void AboutOkButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.Trace("Event: AboutButtonClick");
            Close();
        }
    }
}
