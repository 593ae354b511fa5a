// Stand-in for the Kinect for Windows SDK (Microsoft.Kinect), a device library that no registry
// serves. It holds one simulated, connected Kinect for Windows sensor whose frames are generated:
// colour and depth pixels that change over time, and skeleton frames of an empty room.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Kinect
{
    public enum KinectStatus
    {
        Undefined,
        Disconnected,
        Connected
    }

    public enum ColorImageFormat
    {
        Undefined,
        RgbResolution640x480Fps30
    }

    public enum DepthImageFormat
    {
        Undefined,
        Resolution640x480Fps30
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public KinectSensor Sensor { get; set; }
    }

    public sealed class KinectSensorCollection : IEnumerable<KinectSensor>
    {
        /// <summary>
        /// The collection always holds this one simulated sensor, whereas the SDK lists only the
        /// sensors actually attached.
        /// </summary>
        private readonly List<KinectSensor> sensors = new List<KinectSensor> { new KinectSensor("USB\\VID_045E&PID_02C2\\SIMULATED") };

        // The simulated sensor stays connected, so its status never changes.
        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            add { }
            remove { }
        }

        public int Count
        {
            get { return sensors.Count; }
        }

        public KinectSensor this[int index]
        {
            get { return sensors[index]; }
        }

        public IEnumerator<KinectSensor> GetEnumerator()
        {
            return sensors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ColorImageStream
    {
        public ColorImageFormat Format { get; private set; }

        public void Enable(ColorImageFormat format)
        {
            Format = format;
        }
    }

    public class DepthImageStream
    {
        public DepthImageFormat Format { get; private set; }

        public void Enable(DepthImageFormat format)
        {
            Format = format;
        }
    }

    public class SkeletonStream
    {
        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
        }
    }

    public sealed class KinectSensor : IDisposable
    {
        private const int Width = 640;
        private const int Height = 480;

        private Timer timer;
        private SynchronizationContext context;
        private int frameNumber;

        internal KinectSensor(string uniqueKinectId)
        {
            UniqueKinectId = uniqueKinectId;
            Status = KinectStatus.Connected;
            ColorStream = new ColorImageStream();
            DepthStream = new DepthImageStream();
            SkeletonStream = new SkeletonStream();
        }

        public static KinectSensorCollection KinectSensors { get; } = new KinectSensorCollection();

        public event EventHandler<ColorImageFrameReadyEventArgs> ColorFrameReady;
        public event EventHandler<DepthImageFrameReadyEventArgs> DepthFrameReady;
        public event EventHandler<SkeletonFrameReadyEventArgs> SkeletonFrameReady;

        public ColorImageStream ColorStream { get; }
        public DepthImageStream DepthStream { get; }
        public SkeletonStream SkeletonStream { get; }
        /// <summary>
        /// Any angle is stored here, whether or not the sensor runs, whereas the SDK throws when
        /// the sensor is not running or the angle lies outside its range of -27 to 27 degrees.
        /// </summary>
        public int ElevationAngle { get; set; }

        // A Kinect for Windows sensor accepts this setting; an Xbox 360 sensor would throw.
        public bool ForceInfraredEmitterOff { get; set; }

        public bool IsRunning
        {
            get { return timer != null; }
        }

        /// <summary>
        /// Status is fixed at Connected, whereas an SDK sensor reports the device's real state.
        /// </summary>
        public KinectStatus Status { get; }
        public string UniqueKinectId { get; }

        public void Start()
        {
            // Frames are delivered on the context that started the sensor, as the SDK delivers
            // them on the UI thread.
            context = SynchronizationContext.Current ?? new SynchronizationContext();
            timer = timer ?? new Timer(state => context.Post(RaiseFrames, null), null, 0, 33);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void RaiseFrames(object state)
        {
            if (!IsRunning)
            {
                return;
            }
            var number = frameNumber++;
            var timestamp = Environment.TickCount;
            if (ColorStream.Format != ColorImageFormat.Undefined)
            {
                var pixels = new Lazy<byte[]>(() => CreateColorPixels(number));
                ColorFrameReady?.Invoke(this, new ColorImageFrameReadyEventArgs(() => new ColorImageFrame(Width, Height, pixels.Value)));
            }
            if (DepthStream.Format != DepthImageFormat.Undefined)
            {
                var pixels = new Lazy<short[]>(() => CreateDepthPixels(number));
                DepthFrameReady?.Invoke(this, new DepthImageFrameReadyEventArgs(() => new DepthImageFrame(Width, Height, pixels.Value)));
            }
            if (SkeletonStream.IsEnabled)
            {
                // Nobody stands in front of the simulated sensor.
                SkeletonFrameReady?.Invoke(this, new SkeletonFrameReadyEventArgs(() => new SkeletonFrame(Enumerable.Range(0, 6).Select(i => new Skeleton()).ToArray(), timestamp)));
            }
        }

        private static byte[] CreateColorPixels(int number)
        {
            // A BGR32 gradient that drifts sideways from frame to frame.
            var pixels = new byte[Width * Height * 4];
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    var i = (y * Width + x) * 4;
                    pixels[i] = (byte)(x + number);
                    pixels[i + 1] = (byte)y;
                    pixels[i + 2] = (byte)(x + y);
                    pixels[i + 3] = 255;
                }
            }
            return pixels;
        }

        private static short[] CreateDepthPixels(int number)
        {
            // Distances in millimetres, shifted left by the three player-index bits as the SDK
            // packs them.
            var pixels = new short[Width * Height];
            for (var i = 0; i < pixels.Length; i++)
            {
                var depth = 800 + (i % Width + number) % 3200;
                pixels[i] = (short)(depth << 3);
            }
            return pixels;
        }
    }
}
