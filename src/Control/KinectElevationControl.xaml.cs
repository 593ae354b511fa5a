/*
 * Provides a vertical drag slider for picking an elevation angle from -27 to 27 degrees. The
 * mouse-down handler captures the mouse. While the mouse is captured, each move maps the pointer's
 * height on the track to an angle and assigns it through ElevationAngle, which rotates the tilt
 * graphic and updates the label. Release ends the capture and raises ElevationChanged once.
 * Changes to IsEnabled swap all three images between their normal and disabled versions.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Controls;
using NLog;

namespace PresentationAid.Control
{
    /// <summary>
    /// Interaction logic for KinectElevationControl.xaml
    /// </summary>
    public partial class KinectElevationControl : UserControl
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private int elevationAngle;

        /// <summary>
        /// Backing delegate for ElevationChanged; the explicit add and remove accessors route
        /// subscriptions here, so SliderMouseUp can invoke it directly.
        /// </summary>
        private ElevationEventHandler elevationChanged;

        public event ElevationEventHandler ElevationChanged
        {
            add { elevationChanged += value; }
            remove { elevationChanged -= value; }
        }

        public int ElevationAngle
        {
            get
            {
                return elevationAngle;
            }
            set
            {
                elevationAngle = value;
                // Rotates by -1.5 degrees per degree of elevation, so 27 gives -40.5 and -27 gives
                // 40.5.
                Transform.Angle = value * -1.5;
                ElevationLabel.Text = value.ToString() + "°";
            }
        }

        public KinectElevationControl()
        {
            Logger.Trace("Init: KinectElevationControl");

            InitializeComponent();
            // Images are chosen only when IsEnabled changes; the constructor itself sets none.
            IsEnabledChanged += this.OnIsEnabledChanged;
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (IsEnabled)
            {
                Slider.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/slider.png", UriKind.RelativeOrAbsolute));
                SliderTrack.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/slider-track.png", UriKind.RelativeOrAbsolute));
                Tilt.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/tilt.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                Slider.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/slider-disabled.png", UriKind.RelativeOrAbsolute));
                SliderTrack.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/slider-track-disabled.png", UriKind.RelativeOrAbsolute));
                Tilt.Source = new BitmapImage(new Uri("/PresentationAid;component/Resources/Images/ElevationControl/tilt-disabled.png", UriKind.RelativeOrAbsolute));
            }
        }

        private void SliderMouseDown(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            // Begin dragging the control.
            if (frameworkElement.CaptureMouse())
            {
                // The press is marked handled only when capture succeeds.
                e.Handled = true;
            }
        }

        private void SliderMouseMove(object sender, MouseEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            if (!frameworkElement.IsMouseCaptured)
            {
                return;
            }

            // Position is relative to the track, so Y is 0 at its top edge and grows downward.
            var position = Mouse.GetPosition(SliderTrack);

            // Inverts Y so the top maps high: Y = 0 gives 27 and Y = height gives -27. With a
            // 200-pixel track, Y = 50 gives -27 + round(40.5) = 13, since Math.Round rounds halves
            // to even.
            var tempElevationAngle = -27 + (int)Math.Round((54 * (SliderTrack.ActualHeight - position.Y) / SliderTrack.ActualHeight));

            // Captured moves keep arriving after the pointer leaves the track, so Y can fall
            // outside the track's height; clamping keeps the angle within -27 to 27.
            if (tempElevationAngle < -27)
            {
                tempElevationAngle = -27;
            }
            else if (tempElevationAngle > 27)
            {
                tempElevationAngle = 27;
            }

            ElevationAngle = tempElevationAngle;
            ElevationLabel.Text = tempElevationAngle + "°";
        }

        private void SliderMouseUp(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }

            if (!frameworkElement.IsMouseCaptured)
            {
                return;
            }

            Logger.Info("Event: SliderMouseUp - ElevationAngle: {0}", ElevationAngle);

            // End dragging the control.
            frameworkElement.ReleaseMouseCapture();
            e.Handled = true;
            // Listeners are notified only here, once per drag, after the last move has set the
            // angle.
            elevationChanged(this, new EventArgs());
        }

    }
}
