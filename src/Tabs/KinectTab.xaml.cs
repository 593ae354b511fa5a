/*
 * Shows the Kinect sensors attached to the computer in a combo box, starts the one the user picks
 * through the shared KinectSensorManager singleton, and displays its color or depth stream with an
 * optional skeleton overlay. The constructor subscribes to the manager's lifecycle and frame
 * events and to the SDK's sensor status changes. Lifecycle and status events rebuild the list
 * through LoadKinectSensors. The toggle handlers set the isDepthView, isSeated and isSkeleton
 * fields, and the frame handlers read those fields to decide what to draw. The skeleton display
 * manager is created only when the active sensor changes.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Elysium;

using Kinect.Toolbox;
using Kinect.Toolbox.Record;

using Microsoft.Kinect;

using NLog;

using PresentationAid.Control;
using PresentationAid.Core;
using PresentationAid.Lib;

#endregion

namespace PresentationAid.Tabs
{
  public partial class KinectTab
  {
    #region Static Fields

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    #endregion

    #region Fields

    /// <summary>
    /// Both stream managers live for the whole tab. KinectImage binds to one of them at a time, and
    /// each frame handler updates only the manager that is currently in view.
    /// </summary>
    private readonly ColorStreamManager colorManager;
    private readonly DepthStreamManager depthManager;

    private bool isDepthView;
    /// <summary>
    /// True while the combo box is being cleared and refilled, so the selection changes this causes
    /// are not taken as a user choosing a sensor.
    /// </summary>
    private bool isLoading;
    private bool isSeated;
    private bool isSkeleton;
    /// <summary>
    /// Created in OnKinectSensorActiveChanged for the sensor that became active, and replaced each
    /// time the active sensor changes.
    /// </summary>
    private MetroSkeletonDisplayManager skeletonDisplayManager;

    #endregion

    #region Constructors and Destructors

    public KinectTab()
    {
      Logger.Trace("Init: KinectTab");

      // Color Manager
      this.colorManager = new ColorStreamManager();

      // Depth Manager
      this.depthManager = new DepthStreamManager();

      // Init Component
      this.InitializeComponent();

      // Attach events
      KinectSensorManager.Instance.KinectSensorActiveChanged += this.OnKinectSensorActiveChanged;
      KinectSensorManager.Instance.KinectSensorActiveStarted += this.OnKinectSensorActiveStarted;
      KinectSensorManager.Instance.KinectSensorActiveClosed += this.OnKinectSensorActiveClosed;
      KinectSensorManager.Instance.ColorFrameReady += this.OnColorFrameReady;
      KinectSensorManager.Instance.DepthFrameReady += this.OnDepthFrameReady;
      KinectSensorManager.Instance.SkeletonFrameReady += this.OnSkeletonFrameReady;
      KinectSensor.KinectSensors.StatusChanged += this.OnKinectSensorsStatusChanged;
      this.ElevationControl.ElevationChanged += this.ElevationControlOnElevationChanged;

      // Runs after InitializeComponent because it fills KinectSensorList, which exists only once
      // the XAML is loaded.
      this.LoadKinectSensors();

      // Color is the default view, matching isDepthView starting out false.
      this.KinectImage.DataContext = this.colorManager;
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Builds a two-column grid with a 50-pixel icon column. With a subtitle the grid has two rows:
    /// the icon spans both, and the subtitle sits under the title in 9-point text. Without one
    /// there is a single row and the title is centered vertically. imageUri is appended to a
    /// component path in the PresentationAid assembly.
    /// </summary>
    public ComboBoxItem CreateComboBoxItem(string imageUri, double size, string mainTitle, string subTitle)
    {
      // Create Item
      var item = new ComboBoxItem { Content = new Grid() };

      // Create Container
      var container = (Grid)item.Content;
      container.ColumnDefinitions.Add(new ColumnDefinition());
      container.ColumnDefinitions.Add(new ColumnDefinition());
      container.ColumnDefinitions[0].Width = new GridLength(50);
      container.RowDefinitions.Add(new RowDefinition());
      if (!string.IsNullOrEmpty(subTitle))
      {
        container.RowDefinitions.Add(new RowDefinition());
      }

      // Create Icon
      var icon = new Image
      {
        Source = new BitmapImage(new Uri("/PresentationAid;component/" + imageUri, UriKind.RelativeOrAbsolute)),
        Width = size,
        Margin = new Thickness(0, 0, 5, 0),
        VerticalAlignment = VerticalAlignment.Center,
        HorizontalAlignment = HorizontalAlignment.Center,
      };
      if (!string.IsNullOrEmpty(subTitle))
      {
        Grid.SetRowSpan(icon, 2);
      }

      container.Children.Add(icon);

      // Create FriendlyName
      var friendlyName = new TextBlock { Text = mainTitle };
      Grid.SetColumn(friendlyName, 1);
      container.Children.Add(friendlyName);

      // Create Xbox360/WindowsID
      if (!string.IsNullOrEmpty(subTitle))
      {
        var id = new TextBlock { Text = subTitle, FontSize = 9 };
        Grid.SetColumn(id, 1);
        Grid.SetRow(id, 1);
        container.Children.Add(id);
      }
      else
      {
        friendlyName.VerticalAlignment = VerticalAlignment.Center;
      }

      return item;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Switches KinectImage's binding between the depth and color managers. It also sets the flag
    /// that decides which frame handler feeds its manager.
    /// </summary>
    private void DepthViewToggleChanged()
    {
      Logger.Debug("Method: DepthViewToggleChanged - IsDepthView: {0}", this.DepthViewToggle.IsChecked);

      this.isDepthView = this.DepthViewToggle.IsChecked;

      if (this.isDepthView)
      {
        this.KinectImage.DataContext = this.depthManager;
      }
      else
      {
        this.KinectImage.DataContext = this.colorManager;
      }
    }

    private void DepthViewToggleChecked(object sender, RoutedEventArgs e)
    {
      this.DepthViewToggleChanged();
    }

    private void DepthViewToggleUnchecked(object sender, RoutedEventArgs e)
    {
      this.DepthViewToggleChanged();
    }

    /// <summary>
    /// Angle changes are passed to the sensor only while it runs. Once a sensor starts,
    /// OnKinectSensorActiveStarted copies the sensor's angle back into the control.
    /// </summary>
    private void ElevationControlOnElevationChanged(object sender, EventArgs eventArgs)
    {
      if (KinectSensorManager.Instance.IsRunning)
      {
        KinectSensorManager.Instance.ElevationAngle = this.ElevationControl.ElevationAngle;
      }
    }

    private void KinectSensorListSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.isLoading)
      {
        return;
      }

      Logger.Debug("Event: KinectSensorListSelectionChanged - SelectedIndex: {0}", this.KinectSensorList.SelectedIndex);

      // Mirrors the placeholder rule in LoadKinectSensors: a "Choose device" item occupies index 0
      // exactly when no sensor is initialized and running. Choosing the placeholder, or having no
      // selection (-1), returns here.
      var isActive = KinectSensorManager.Instance.IsInitialized && KinectSensorManager.Instance.IsRunning;
      if (this.KinectSensorList.SelectedIndex < (isActive ? 0 : 1))
      {
        return;
      }

      // The index is shifted back by one when the placeholder is present. For example, with two
      // idle sensors the items are [Choose, 1, 2], so index 2 maps to KinectSensors[1].
      if (KinectSensor.KinectSensors.Count > 0)
      {
        KinectSensorManager.Instance.InitializeSensor(
          KinectSensorManager.Instance.IsInitialized && KinectSensorManager.Instance.IsRunning
            ? KinectSensor.KinectSensors[this.KinectSensorList.SelectedIndex]
            : KinectSensor.KinectSensors[this.KinectSensorList.SelectedIndex - 1]);

        // Starting the sensor raises KinectSensorActiveStarted, which rebuilds this list without
        // the placeholder.
        KinectSensorManager.Instance.StartKinect();
      }
    }

    /// <summary>
    /// Rebuilds the device list from scratch on each call. The isLoading guard keeps the selection
    /// handler from reacting to the clearing and refilling.
    /// </summary>
    private void LoadKinectSensors()
    {
      Logger.Debug("Method: LoadKinectSensors - SensorCount: {0}", KinectSensor.KinectSensors.Count);

      this.isLoading = true;
      this.KinectSensorList.Items.Clear();

      // If there is no Kinect device connected
      if (KinectSensor.KinectSensors.Count == 0)
      {
        // With no sensors, the list is disabled and shows a single message item, so the selection
        // handler cannot be reached.
        this.KinectSensorList.IsEnabled = false;
        var item = this.CreateComboBoxItem("Resources/Images/Icons/no-icon-disabled.png", 24, "Microsoft Kinect™ not found", string.Empty);
        this.KinectSensorList.Items.Add(item);
        this.KinectSensorList.SelectedIndex = 0;
      }
      else
      {
        this.KinectSensorList.IsEnabled = true;

        // Fix for WPF + DataBinding + Wait for Kinect Starting Thread
        if (!KinectSensorManager.Instance.IsInitialized || !KinectSensorManager.Instance.IsRunning)
        {
          Logger.Debug("MethodDetail: LoadKinectSensors - DummyItemCreate");

          var dummyItem = this.CreateComboBoxItem("Resources/Images/Icons/no-icon-disabled.png", 24, "- Choose device -", string.Empty);
          this.KinectSensorList.Items.Add(dummyItem);
          this.KinectSensorList.SelectedIndex = 0;
        }

        // List Each Kinect on the computer
        var i = 0;
        foreach (var sensor in KinectSensor.KinectSensors)
        {
          // Labels are numbered from 1 and show the sensor's status, such as "1: Connected".
          var friendlyName = (i + 1) + ": " + sensor.Status;
          var iconUri = "Resources/Images/Icons/xbox360-icon.png";
          if (sensor.IsWindowsKinect())
          {
            iconUri = "Resources/Images/Icons/windows-icon.png";
          }

          // A sensor that reports running while the manager has not initialized any sensor is
          // labelled "Running" instead of by its status.
          if (sensor.IsRunning && !KinectSensorManager.Instance.IsInitialized)
          {
            friendlyName = (i + 1) + ": Running";
          }

          var deviceId = "[" + sensor.UniqueKinectId + "]";

          // Sensors that are not Connected keep their Xbox 360 or Windows icon, but in its
          // disabled variant.
          if (sensor.Status != KinectStatus.Connected)
          {
            iconUri = sensor.IsWindowsKinect() ? "Resources/Images/Icons/windows-icon-disabled.png" : "Resources/Images/Icons/xbox360-icon-disabled.png";
          }

          var item = this.CreateComboBoxItem(iconUri, 24, friendlyName, deviceId);
          this.KinectSensorList.Items.Add(item);

          // Select running sensor
          if (KinectSensorManager.Instance.KinectSensor == sensor)
          {
            // The item just added is selected, behind the placeholder when there is one. Any
            // selection made here is ignored by the isLoading guard.
            this.KinectSensorList.SelectedIndex = this.KinectSensorList.Items.Count - 1;
          }

          Logger.Trace("Method: LoadKinectSensors - TestedSensor, SensorNumber: {0}, Status: {1}, IsWindows: {2}, IsRunning: {3}", i, sensor.Status, sensor.IsWindowsKinect(), sensor.IsRunning);
          i++;
        }
      }

      this.isLoading = false;
    }

    /// <summary>
    /// Frames are disposed through using. Color frames still arrive while the depth view is shown,
    /// but they are dropped.
    /// </summary>
    private void OnColorFrameReady(object sender, ColorImageFrameReadyEventArgs e)
    {
      using (var frame = e.OpenColorImageFrame())
      {
        if (frame == null)
        {
          return;
        }

        if (!this.isDepthView)
        {
          this.colorManager.Update((ReplayColorImageFrame)frame);
        }
      }
    }

    /// <summary>
    /// Mirrors the color handler: depth frames reach the depth manager only while the depth view is
    /// selected.
    /// </summary>
    private void OnDepthFrameReady(object sender, DepthImageFrameReadyEventArgs e)
    {
      using (var frame = e.OpenDepthImageFrame())
      {
        if (frame == null)
        {
          return;
        }

        if (this.isDepthView)
        {
          this.depthManager.Update((ReplayDepthImageFrame)frame);
        }
      }
    }

    private void OnKinectSensorActiveChanged(object sender, KinectSensorEventArgs args)
    {
      // Draws tracked skeletons on SkeletonCanvas with blue and magenta accent brushes, bound to
      // the newly active sensor.
      this.skeletonDisplayManager = new MetroSkeletonDisplayManager(args.Sensor, this.SkeletonCanvas, AccentBrushes.Blue, AccentBrushes.Magenta);
    }

    private void OnKinectSensorActiveClosed(object sender, KinectSensorEventArgs args)
    {
      // Once the sensor is closed, the tilt cannot be changed, and the rebuilt list gets its
      // placeholder back.
      this.ElevationControl.IsEnabled = false;
      this.LoadKinectSensors();
    }

    private void OnKinectSensorActiveStarted(object sender, KinectSensorEventArgs args)
    {
      // Syncs the elevation control to the sensor's current angle before rebuilding the list. The
      // rebuilt list then selects the running sensor and has no placeholder.
      this.ElevationControl.IsEnabled = true;
      this.ElevationControl.ElevationAngle = KinectSensorManager.Instance.ElevationAngle;
      this.LoadKinectSensors();
    }

    private void OnSkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs e)
    {
      // The flag is checked before the frame is opened, so no skeleton data is copied while the
      // overlay is hidden.
      if (!this.isSkeleton)
      {
        return;
      }

      using (var frame = e.OpenSkeletonFrame())
      {
        if (frame == null)
        {
          return;
        }

        // The array is sized from the frame, and CopySkeletonDataTo fills it.
        var skeletons = new Skeleton[frame.SkeletonArrayLength];
        frame.CopySkeletonDataTo(skeletons);
        // isSeated is passed through to the drawing call for each frame, so toggling it affects
        // the very next frame.
        this.skeletonDisplayManager.Draw(skeletons, this.isSeated);
      }
    }

    /// <summary>
    /// Plugging in, unplugging or a change in a sensor's state rebuilds the whole list, refreshing
    /// labels and icons.
    /// </summary>
    private void OnKinectSensorsStatusChanged(object sender, StatusChangedEventArgs e)
    {
      this.LoadKinectSensors();
    }

    private void SeatedToggleChanged()
    {
      Logger.Debug("Method: SeatedToggleChanged - IsSeated: {0}", this.SeatedToggle.IsChecked);

      this.isSeated = this.SeatedToggle.IsChecked;
    }

    private void SeatedToggleChecked(object sender, RoutedEventArgs e)
    {
      this.SeatedToggleChanged();
    }

    private void SeatedToggleUnchecked(object sender, RoutedEventArgs e)
    {
      this.SeatedToggleChanged();
    }

    private void SkeletonToggleChanged()
    {
      Logger.Debug("Method: SkeletonToggleChanged - IsSkeleton: {0}", this.SkeletonToggle.IsChecked);
      this.isSkeleton = this.SkeletonToggle.IsChecked;
      // Hidden, rather than Collapsed, keeps the canvas's place in the layout while the overlay is
      // off.
      this.SkeletonCanvas.Visibility = this.isSkeleton ? Visibility.Visible : Visibility.Hidden;
    }

    private void SkeletonToggleChecked(object sender, RoutedEventArgs e)
    {
      this.SkeletonToggleChanged();
    }

    private void SkeletonToggleUnchecked(object sender, RoutedEventArgs e)
    {
      this.SkeletonToggleChanged();
    }

    /// <summary>
    /// Keeps the overlay canvas the same size as the displayed image, so skeleton drawings line up
    /// with the picture.
    /// </summary>
    private void UserControlSizeChanged(object sender, SizeChangedEventArgs e)
    {
      this.SkeletonCanvas.Width = this.KinectImage.ActualWidth;
      this.SkeletonCanvas.Height = this.KinectImage.ActualHeight;
    }

    #endregion
  }
}
