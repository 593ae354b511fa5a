/*
 * Content for a tray balloon shown through an H.NotifyIcon TaskbarIcon, with a title, text, an
 * image from the app's Resources folder and a close button. Hovering highlights the border, shows
 * the close button and restarts the balloon's close timer. When the icon starts closing the
 * balloon, OnBalloonClosing marks the event handled and sets isClosing, which stops further hover
 * reactions; the popup itself is closed in OnFadeOutCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using H.NotifyIcon;
using NLog;

namespace PresentationAid.Control
{
    /// <summary>
    /// Interaction logic for NotificationControl.xaml
    /// </summary>
    public partial class NotificationControl
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set once the balloon starts closing and never cleared, so hovering after that no longer
        /// highlights the border or restarts the close timer.
        /// </summary>
        private bool isClosing = false;

        public NotificationControl()
        {
            Logger.Trace("Init: NotificationControl");
            InitializeComponent();
            // Routes the icon's balloon-closing event for this control to OnBalloonClosing.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);

            CloseButton.Visibility = Visibility.Hidden;
        }

        public int CloseDelay { get; set; }

        public string NotificationImage
        {
            get
            {
                var bitmapImage = (BitmapImage)NotificationImageElement.Source;
                return bitmapImage.UriSource.ToString();
            }
            set
            {
                // The value is relative to the Resources folder, so setting "Images/x.png" makes
                // the getter return "/PresentationAid;component/Resources/Images/x.png", not the
                // string that was set.
                var notificationImageUri = new Uri("/PresentationAid;component/Resources/" + value, UriKind.RelativeOrAbsolute);
                NotificationImageElement.Source = new BitmapImage(notificationImageUri);
            }
        }

        public string NotificationText
        {
            get { return NotificationTextTextBlock.Text; }
            set { NotificationTextTextBlock.Text = value; }
        }

        public string NotificationTitle
        {
            get { return NotificationTitleTextBlock.Text; }
            set { NotificationTitleTextBlock.Text = value; }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            Logger.Trace("Event: CloseButtonClick - CloseBallon, TaskbarIcon: {0}", taskbarIcon);
            if (taskbarIcon != null)
                taskbarIcon.CloseBalloon();
        }

        private void MainBorderMouseEnter(object sender, MouseEventArgs e)
        {
            if (isClosing)
                return;

            Logger.Trace("Event: MainBorderMouseEnter");
            MainBorder.BorderThickness = new Thickness(2);
            CloseButton.Visibility = Visibility.Visible;

            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            // Restarts the icon's countdown so the balloon stays up while the pointer is over it.
            taskbarIcon.ResetBalloonCloseTimer();
        }

        private void MainBorderMouseLeave(object sender, MouseEventArgs e)
        {
            Logger.Trace("Event: MainBorderMouseLeave");
            MainBorder.BorderThickness = new Thickness();
            CloseButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Marks the routed event handled and records that closing has begun; the parent popup is
        /// closed later by OnFadeOutCompleted.
        /// </summary>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // mark as handled
            e.Handled = true;

            isClosing = true;
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Closes the balloon by setting IsOpen false on the Popup that hosts this control.
            var popup = (Popup)Parent;
            popup.IsOpen = false;
        }
    }
}
