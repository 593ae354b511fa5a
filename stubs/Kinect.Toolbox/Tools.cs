// Stand-in for Kinect.Toolbox, a helper library for the Kinect SDK that no registry serves: the
// vectors and conversions that the program calls.
using System;
using Microsoft.Kinect;

namespace Kinect.Toolbox
{
    public struct Vector2
    {
        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }

    public struct Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }
    }

    public static class Tools
    {
        // The depth camera's focal length in pixels at 640x480.
        private const float FocalLength = 571.4f;

        /// <summary>
        /// Projects a skeleton point onto the depth view: 0 to 1 from left to right and from top
        /// to bottom.
        /// </summary>
        public static Vector2 Convert(KinectSensor sensor, SkeletonPoint position)
        {
            if (position.Z <= 0)
            {
                return new Vector2(0.5f, 0.5f);
            }
            return new Vector2(0.5f + position.X * FocalLength / (position.Z * 640), 0.5f - position.Y * FocalLength / (position.Z * 480));
        }

        public static Vector3 ToVector3(this SkeletonPoint point)
        {
            return new Vector3(point.X, point.Y, point.Z);
        }
    }

    /// <summary>
    /// Makes the sensor's tilt bindable.
    /// </summary>
    public class BindableNUICamera
    {
        private readonly KinectSensor sensor;

        public BindableNUICamera(KinectSensor sensor)
        {
            this.sensor = sensor;
        }

        public int ElevationAngle
        {
            get { return sensor.ElevationAngle; }
            set { sensor.ElevationAngle = Math.Max(-27, Math.Min(27, value)); }
        }
    }
}
