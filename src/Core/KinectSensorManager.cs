/*
 * Wraps one Kinect sensor behind a lazily created shared instance, picks a gesture engine from
 * settings and feeds skeleton frames to a multiplexing gesture controller. A sensor is bound
 * through InitializeSensor or InitializeDefaultSensor, which enable the color, depth and skeleton
 * streams and hook their frame events. StartKinect must follow before any frames arrive. Sensor
 * frames and recognized gestures are re-raised as this class's own events. CloseKinect unhooks and
 * stops the sensor, and any status change on the bound sensor calls it.
 */
using System;
using System.Linq;
using Microsoft.Kinect;
using PresentationAid.Settings;
using PresentationAid.Lib.GestureControllers;
using PresentationAid.Lib.GestureEngines;

namespace PresentationAid.Core
{
    public partial class KinectSensorManager : IDisposable
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the single shared object, created on the first read of Instance.
        /// </summary>
        private static KinectSensorManager instance;
        private IGestureController gestureController;
        private KinectSensor kinectSensor;
        private Kinect.Toolbox.BindableNUICamera nuiCamera;
        /// <summary>
        /// Replaced on each non-null skeleton frame; null until the first such frame arrives.
        /// </summary>
        private Skeleton[] skeletons;

        private KinectSensorManager()
        {
            Logger.Trace("Init: KinectSensorManager");
            // Watches every attached sensor so that a status change on the bound one closes it.
            KinectSensor.KinectSensors.StatusChanged += KinectSensorsOnStatusChanged;
            // Setting 1 gives ExtendedKeystrokeEngine, 2 gives KeystrokeEngine, and any other
            // value, including 0, falls back to PowerPointEngine.
            switch (SettingManager.Instance.GestureEngineType)
            {
                case 1:
                    GestureEngine = new ExtendedKeystrokeEngine();
                    break;
                case 2:
                    GestureEngine = new KeystrokeEngine();
                    break;
                default:
                    GestureEngine = new PowerPointEngine();
                    break;
            }
            // The mapping is parsed only here, so an engine assigned later through the
            // GestureEngine setter is not given this mapping.
            GestureEngine.ParseMapping(SettingManager.Instance.GestureEngineMapping);
            Logger.Trace("Init: DefaultMultiplexingGestureController - initialized");
            var multiplexing = new MultiplexingGestureController();
            multiplexing.AddGestureController(new MicrosoftGestureController());
            multiplexing.AddGestureController(new PostureGestureController());
            // Assigned through the property setter, not the field, so that OnGestureRecognized is
            // subscribed.
            GestureController = multiplexing;
        }

        public event ColorFrameReady ColorFrameReady;
        public event DepthFrameReady DepthFrameReady;
        public event GestureEventHandler GestureRecognized;
        public event KinectSensorActiveChanged KinectSensorActiveChanged;
        public event KinectSensorActiveClosed KinectSensorActiveClosed;
        public event KinectSensorActiveStarted KinectSensorActiveStarted;
        public event SkeletonFrameReady SkeletonFrameReady;

        public static KinectSensorManager Instance
        {
            get { return instance ?? (instance = new KinectSensorManager()); }
        }

        public int ElevationAngle
        {
            get { return nuiCamera.ElevationAngle; }
            set
            {
                // nuiCamera is assigned in InitializeSensor, so this check passes once any sensor
                // has been initialized, started or not.
                if (nuiCamera == null)
                {
                    throw new NullReferenceException("Kinect sensor must be started before you can change elevation.");
                }
                nuiCamera.ElevationAngle = value;
            }
        }

        public IGestureController GestureController
        {
            get { return gestureController; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Returning early on the same instance keeps its handler from being subscribed
                // twice.
                if (gestureController == value) { return; }
                gestureController = value;
                gestureController.GestureRecognized += OnGestureRecognized;
            }
        }

        public GestureEngine GestureEngine { get; set; }

        public bool IsInitialized
        {
            get { return kinectSensor != null; }
        }

        public bool IsRunning
        {
            get { return kinectSensor != null && kinectSensor.IsRunning; }
        }

        public bool IsTracking
        {
            // True when at least one skeleton in the most recent frame is fully tracked.
            get { return IsRunning && skeletons.Any(s => s.TrackingState == SkeletonTrackingState.Tracked); }
        }

        public KinectSensor KinectSensor
        {
            get { return kinectSensor; }
            set
            {
                // A different sensor goes through the full InitializeSensor checks. Null also
                // differs from a bound sensor, so it closes that sensor and then throws
                // ArgumentNullException.
                if (kinectSensor != value)
                {
                    InitializeSensor(value);
                }
            }
        }

        public KinectStatus Status
        {
            get
            {
                if (kinectSensor == null)
                {
                    throw new NullReferenceException("Kinect sensor must be initialized before you can read status.");
                }
                return kinectSensor.Status;
            }
        }

        public void CloseKinect()
        {
            Logger.Info("Method: CloseKinect");
            if (kinectSensor != null)
            {
                Logger.Debug("Method: CloseKinect - Dispose");
                // Handlers are removed before stopping so no further frames are forwarded for this
                // sensor.
                kinectSensor.ColorFrameReady -= KinectRuntimeColorFrameReady;
                kinectSensor.DepthFrameReady -= KinectRuntimeDepthFrameReady;
                kinectSensor.SkeletonFrameReady -= KinectRuntimeSkeletonFrameReady;
                if (kinectSensor.IsRunning)
                {
                    kinectSensor.Stop();
                }
                // Cleared before the closed event, so handlers already see IsInitialized and
                // IsRunning as false.
                kinectSensor = null;
                KinectSensorActiveClosed(this, new KinectSensorEventArgs());
            }
        }

        public void Dispose()
        {
            CloseKinect();
            // Disposes every sensor in the collection, not only the one this manager bound.
            foreach (var sensor in KinectSensor.KinectSensors)
            {
                sensor.Dispose();
            }
        }

        public void InitializeDefaultSensor()
        {
            if (kinectSensor != null)
            {
                CloseKinect();
            }
            foreach (var sensor in KinectSensor.KinectSensors)
            {
                // Only connected, idle sensors are tried, and the first that initializes ends the
                // loop. If none succeeds, no sensor is bound and nothing is thrown.
                if (sensor.Status == KinectStatus.Connected && !sensor.IsRunning)
                {
                    try
                    {
                        InitializeSensor(sensor);
                        break;
                    }
                    // Pass it silently, if sensor failed,
                    // nothing should happen, just skip to 
                    // the next sensor.
                    catch (Exception ex)
                    {
                        Logger.WarnException("Method: InitializeDefaultSensor - sensor failed", ex);
                    }
                }
            }
        }

        public void InitializeSensor(KinectSensor sensor)
        {
            // The current sensor is closed before the argument is validated, so a rejected sensor
            // still leaves the manager with none bound.
            if (kinectSensor != null)
            {
                CloseKinect();
            }
            if (sensor == null)
            {
                throw new ArgumentNullException("sensor");
            }
            if (sensor.Status != KinectStatus.Connected)
            {
                Logger.Debug("Method: InitializeSensor - InvalidStatus: {0}", sensor.Status);
                throw new ArgumentException("Cannot initialize Kinect sensor, invalid status: " + sensor.Status);
            }
            if (sensor.IsRunning)
            {
                Logger.Debug("Method: InitializeSensor - IsRunning: {0}", sensor.IsRunning);
                throw new ArgumentException("Cannot initialize Kinect sensor, it is already in use.");
            }
            // Bound before the streams are enabled, so a failure below leaves this sensor bound
            // with its handlers partly hooked.
            kinectSensor = sensor;
            nuiCamera = new Kinect.Toolbox.BindableNUICamera(kinectSensor);

            // Color and depth both run at 640x480 and 30 frames per second.
            kinectSensor.ColorStream.Enable(ColorImageFormat.RgbResolution640x480Fps30);
            kinectSensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
            kinectSensor.SkeletonStream.Enable();
            kinectSensor.ColorFrameReady += KinectRuntimeColorFrameReady;
            kinectSensor.DepthFrameReady += KinectRuntimeDepthFrameReady;
            kinectSensor.SkeletonFrameReady += KinectRuntimeSkeletonFrameReady;

            // Raised once the streams are set up but before StartKinect, so listeners can attach
            // to a sensor that is not yet running.
            KinectSensorActiveChanged(this, new KinectSensorEventArgs
            {
                Sensor = kinectSensor
            });
        }

        public void StartKinect()
        {
            Logger.Info("Method: StartKinect");
            if (kinectSensor == null)
            {
                var ex = new NullReferenceException("Kinect sensor is not yet initialized.");
                Logger.WarnException("Method: StartKinect - NotInitialized", ex);
                throw ex;
            }
            // Frames begin arriving only after this, through the handlers hooked in
            // InitializeSensor.
            kinectSensor.Start();
            KinectSensorActiveStarted(this, new KinectSensorEventArgs
            {
                Sensor = kinectSensor
            });
        }

        private void KinectRuntimeColorFrameReady(object sender, ColorImageFrameReadyEventArgs e)
        {
            ColorFrameReady(sender, e);
        }

        private void KinectRuntimeDepthFrameReady(object sender, DepthImageFrameReadyEventArgs e)
        {
            DepthFrameReady(sender, e);
        }

        private void KinectRuntimeSkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs e)
        {
            // The frame may be null when it is no longer available, and the using block disposes
            // it once recognition has run.
            using (SkeletonFrame frame = e.OpenSkeletonFrame())
            {
                if (frame == null)
                {
                    return;
                }
                // Kept for IsTracking, which reads the latest frame's skeletons.
                skeletons = new Skeleton[frame.SkeletonArrayLength];
                frame.CopySkeletonDataTo(skeletons);
                // Recognition runs inside the using block, while the frame is still valid.
                GestureController.Recognize(frame);
            }
            // Raised only for non-null frames, after the gesture controller has seen the frame.
            SkeletonFrameReady(sender, e);
        }

        private void KinectSensorsOnStatusChanged(object sender, StatusChangedEventArgs statusChangedEventArgs)
        {
            // Any status change on the bound sensor, whatever the new status, closes it, while
            // changes on other sensors are ignored.
            if (statusChangedEventArgs.Sensor == kinectSensor)
            {
                CloseKinect();
            }
        }

        private void OnGestureRecognized(object sender, Lib.Gestures.GestureEventArgs e)
        {
            // Passes the gesture controller's own sender through unchanged.
            GestureRecognized(sender, e);
        }
    }
}
