// Stand-in for the Kinect for Windows SDK: the frames and skeleton data that the simulated sensor
// delivers, which tests can also build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Kinect
{
    public enum SkeletonTrackingState
    {
        NotTracked,
        PositionOnly,
        Tracked
    }

    public enum JointTrackingState
    {
        NotTracked,
        Inferred,
        Tracked
    }

    public enum JointType
    {
        HipCenter,
        Spine,
        ShoulderCenter,
        Head,
        ShoulderLeft,
        ElbowLeft,
        WristLeft,
        HandLeft,
        ShoulderRight,
        ElbowRight,
        WristRight,
        HandRight,
        HipLeft,
        KneeLeft,
        AnkleLeft,
        FootLeft,
        HipRight,
        KneeRight,
        AnkleRight,
        FootRight
    }

    /// <summary>
    /// A position in metres from the sensor: X to the right, Y up, Z away from the sensor.
    /// </summary>
    public struct SkeletonPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public struct Joint
    {
        public JointType JointType { get; set; }
        public SkeletonPoint Position { get; set; }
        public JointTrackingState TrackingState { get; set; }
    }

    public class JointCollection : IEnumerable<Joint>
    {
        private readonly Joint[] joints = Enum.GetValues(typeof(JointType)).Cast<JointType>().Select(type => new Joint { JointType = type }).ToArray();

        public Joint this[JointType jointType]
        {
            get { return joints[(int)jointType]; }
            set { joints[(int)jointType] = value; }
        }

        public IEnumerator<Joint> GetEnumerator()
        {
            return ((IEnumerable<Joint>)joints).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Skeleton
    {
        public JointCollection Joints { get; } = new JointCollection();
        public int TrackingId { get; set; }
        public SkeletonTrackingState TrackingState { get; set; }
    }

    public class SkeletonFrame : IDisposable
    {
        private readonly Skeleton[] skeletons;

        /// <param name="timestamp">Milliseconds since the sensor started.</param>
        public SkeletonFrame(Skeleton[] skeletons, long timestamp)
        {
            this.skeletons = skeletons;
            Timestamp = timestamp;
        }

        public int SkeletonArrayLength
        {
            get { return skeletons.Length; }
        }

        public long Timestamp { get; }

        public void CopySkeletonDataTo(Skeleton[] skeletonData)
        {
            Array.Copy(skeletons, skeletonData, skeletons.Length);
        }

        /// <summary>
        /// Dispose does nothing in this stub, so the frame stays readable after it. The SDK's
        /// frames release their data when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class ImageFrame<T> : IDisposable
    {
        private readonly T[] pixels;

        internal ImageFrame(int width, int height, T[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = pixels;
        }

        public int Width { get; }
        public int Height { get; }

        public int PixelDataLength
        {
            get { return pixels.Length; }
        }

        public void CopyPixelDataTo(T[] pixelData)
        {
            Array.Copy(pixels, pixelData, pixels.Length);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// BGR32 pixels.
    /// </summary>
    public class ColorImageFrame : ImageFrame<byte>
    {
        internal ColorImageFrame(int width, int height, byte[] pixels)
            : base(width, height, pixels)
        {
        }
    }

    /// <summary>
    /// Distances in millimetres, shifted left by three player-index bits.
    /// </summary>
    public class DepthImageFrame : ImageFrame<short>
    {
        internal DepthImageFrame(int width, int height, short[] pixels)
            : base(width, height, pixels)
        {
        }
    }

    /// <summary>
    /// Each handler of a frame event may open the frame, and each gets its own copy.
    /// </summary>
    public abstract class FrameReadyEventArgs<T> : EventArgs
    {
        private readonly Func<T> open;

        internal FrameReadyEventArgs(Func<T> open)
        {
            this.open = open;
        }

        protected T Open()
        {
            return open();
        }
    }

    public class ColorImageFrameReadyEventArgs : FrameReadyEventArgs<ColorImageFrame>
    {
        internal ColorImageFrameReadyEventArgs(Func<ColorImageFrame> open)
            : base(open)
        {
        }

        public ColorImageFrame OpenColorImageFrame()
        {
            return Open();
        }
    }

    public class DepthImageFrameReadyEventArgs : FrameReadyEventArgs<DepthImageFrame>
    {
        internal DepthImageFrameReadyEventArgs(Func<DepthImageFrame> open)
            : base(open)
        {
        }

        public DepthImageFrame OpenDepthImageFrame()
        {
            return Open();
        }
    }

    public class SkeletonFrameReadyEventArgs : FrameReadyEventArgs<SkeletonFrame>
    {
        internal SkeletonFrameReadyEventArgs(Func<SkeletonFrame> open)
            : base(open)
        {
        }

        public SkeletonFrame OpenSkeletonFrame()
        {
            return Open();
        }
    }
}
