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

        public void Dispose()
        {
        }
    }

    public class ColorImageFrame : IDisposable
    {
        private readonly byte[] pixels;

        internal ColorImageFrame(int width, int height, byte[] pixels)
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

        public void CopyPixelDataTo(byte[] pixelData)
        {
            Array.Copy(pixels, pixelData, pixels.Length);
        }

        public void Dispose()
        {
        }
    }

    public class DepthImageFrame : IDisposable
    {
        private readonly short[] pixels;

        internal DepthImageFrame(int width, int height, short[] pixels)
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

        public void CopyPixelDataTo(short[] pixelData)
        {
            Array.Copy(pixels, pixelData, pixels.Length);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Each handler of a frame event may open the frame, and each gets its own copy.
    /// </summary>
    public class ColorImageFrameReadyEventArgs : EventArgs
    {
        private readonly Func<ColorImageFrame> open;

        internal ColorImageFrameReadyEventArgs(Func<ColorImageFrame> open)
        {
            this.open = open;
        }

        public ColorImageFrame OpenColorImageFrame()
        {
            return open();
        }
    }

    public class DepthImageFrameReadyEventArgs : EventArgs
    {
        private readonly Func<DepthImageFrame> open;

        internal DepthImageFrameReadyEventArgs(Func<DepthImageFrame> open)
        {
            this.open = open;
        }

        public DepthImageFrame OpenDepthImageFrame()
        {
            return open();
        }
    }

    public class SkeletonFrameReadyEventArgs : EventArgs
    {
        private readonly Func<SkeletonFrame> open;

        public SkeletonFrameReadyEventArgs(Func<SkeletonFrame> open)
        {
            this.open = open;
        }

        public SkeletonFrame OpenSkeletonFrame()
        {
            return open();
        }
    }
}
