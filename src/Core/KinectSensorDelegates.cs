/*
 * Declares handler signatures for Kinect sensor events. Three take the SDK's color, depth and
 * skeleton frame-ready arguments, and three take KinectSensorEventArgs for a sensor changing,
 * closing or starting.
 */
using Microsoft.Kinect;

namespace PresentationAid.Core
{
    public delegate void ColorFrameReady(object sender, ColorImageFrameReadyEventArgs e);

    public delegate void DepthFrameReady(object sender, DepthImageFrameReadyEventArgs e);

    public delegate void SkeletonFrameReady(object sender, SkeletonFrameReadyEventArgs e);

    public delegate void KinectSensorActiveChanged(object sender, KinectSensorEventArgs args);

    public delegate void KinectSensorActiveClosed(object sender, KinectSensorEventArgs args);

    public delegate void KinectSensorActiveStarted(object sender, KinectSensorEventArgs args);
}
