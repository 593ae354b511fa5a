/*
 * Shows a message window whose three buttons record Yes, No or Cancel in its DialogResult property
 * before closing, while pressing Return closes it with None. Callers read DialogResult once the
 * window has closed. SetIcon either loads a 32-pixel resource icon or hides the icon area.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NLog;

namespace PresentationAid.Dialog
{
    /// <summary>
    /// Interaction logic for Message.xaml
    /// </summary>
    public sealed partial class Message
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public Message()
        {
            Logger.Trace("Init: Message");
            InitializeComponent();
        }

        public MessageBoxResult DialogResult { get; set; }

        /// <summary>
        /// iconUrl is a bare name, not a URL: a name n loads Resources/Images/Icons/n_32.png, while
        /// null or empty collapses the icon instead.
        /// </summary>
        public void SetIcon(string iconUrl)
        {
            if (!string.IsNullOrEmpty(iconUrl))
            {
                this.MessageBoxIcon.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/Icons/" + iconUrl + "_32.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                this.MessageBoxIcon.Visibility = Visibility.Collapsed;
            }
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = MessageBoxResult.Yes;
            Close();
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = MessageBoxResult.No;
            Close();
        }

        private void Button3Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = MessageBoxResult.Cancel;
            Close();
        }

        private void WindowKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Return is tied to no button, so it yields None rather than one of the three choices.
            this.DialogResult = MessageBoxResult.None;
            Close();
        }
    }
}
