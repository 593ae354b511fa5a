/*
 * IsWindowsKinect forces the infrared emitter off and then back on, returning false if either
 * setter throws.
 */
using System;
using Microsoft.Kinect;

namespace PresentationAid.Core
{
    public static class KinectSensorExtensions
    {
        public static bool IsWindowsKinect(this KinectSensor kinect)
        {
            try
            {
                kinect.ForceInfraredEmitterOff = true;
                kinect.ForceInfraredEmitterOff = false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
