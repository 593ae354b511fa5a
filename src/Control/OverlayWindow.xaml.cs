#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NLog;

#endregion

namespace PresentationAid.Control
{
    /// <summary>
    ///     Interaction logic for OverlayWindow.xaml
    /// </summary>
    public partial class OverlayWindow
    {
        #region Static Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        private readonly DispatcherTimer dispatcherTimer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlayWindow"/> class.
        /// </summary>
        public OverlayWindow()
        {
            // The overlay hides itself 4000 ms after activation unless a caller changes CloseDelay
            // or sets HasNoDelay.
            Logger.Trace("Init: OverlayWindow - CloseInterval: {0}", 4000);
            InitializeComponent();
            dispatcherTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(4000)
                };
            dispatcherTimer.Tick += DispatcherTimerTick;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the close delay.
        /// </summary>
        /// <value>
        /// The close delay.
        /// </value>
        public int CloseDelay
        {
            get
            {
                // Rounds back to whole milliseconds, so a value set through the setter reads back
                // unchanged.
                return (int)Math.Round(dispatcherTimer.Interval.TotalMilliseconds);
            }
            set
            {
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has no delay.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has no delay; otherwise, <c>false</c>.
        /// </value>
        public bool HasNoDelay { get; set; }

        /// <summary>
        /// Gets or sets the overlay image.
        /// </summary>
        /// <value>
        /// The overlay image.
        /// </value>
        public string OverlayImage
        {
            get
            {
                // A collapsed image reports an empty string, not the last source it held.
                if (OverlayImageElement.Visibility == Visibility.Collapsed)
                {
                    return string.Empty;
                }
                var bitmapSource = (BitmapImage)OverlayImageElement.Source;
                return bitmapSource.UriSource.ToString();
            }
            set
            {
                // Null collapses the image instead of loading one, so a text-only overlay takes up
                // no image column.
                if (value == null)
                {
                    OverlayImageElement.Visibility = Visibility.Collapsed;
                    return;
                }
                // The value is a path relative to the Resources folder of this assembly, for
                // example "Images/Icons/user_32.png".
                var uri = new Uri("/PresentationAid;component/Resources/" + value, UriKind.RelativeOrAbsolute);
                OverlayImageElement.Source = new BitmapImage(uri);
                OverlayImageElement.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the overlay text.
        /// </summary>
        /// <value>
        /// The overlay text.
        /// </value>
        public string OverlayText
        {
            get
            {
                return OverlayTextTextBlock.Text;
            }
            set
            {
                OverlayTextTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the overlay title.
        /// </summary>
        /// <value>
        /// The overlay title.
        /// </value>
        public string OverlayTitle
        {
            get
            {
                return OverlayTitleTextBlock.Text;
            }
            set
            {
                // Titles are always shown in upper case; a null title throws here.
                OverlayTitleTextBlock.Text = value.ToUpper();
            }
        }
        #endregion

        #region Methods

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            Logger.Debug("Event: TimerTick - CloseWindow, IsVisible: {0}", IsVisible);
            // The timer runs once per activation, so it is stopped before the window hides.
            dispatcherTimer.Stop();
            if (!IsVisible)
            {
                return;
            }
            Hide();
        }

        private void WindowActivated(object sender, EventArgs e)
        {
            Logger.Debug("Event: WindowActivated - HasNoDelay: {0}", HasNoDelay);
            // With HasNoDelay the window stays until something hides it directly, as
            // ForceCloseOverlayWindow does.
            if (HasNoDelay)
            {
                return;
            }
            // Starting on activation means each reactivation begins a new countdown of the full
            // CloseDelay.
            dispatcherTimer.Start();
        }

        #endregion
    }
}
