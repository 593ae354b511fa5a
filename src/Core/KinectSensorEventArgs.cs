using Microsoft.Kinect;

namespace PresentationAid.Core
{
    /// <summary>
    /// Handlers read from this which sensor raised the event.
    /// </summary>
    public class KinectSensorEventArgs
    {
        // Provides access to the Microsoft.Kinect.KinectSensor object instance that raised the event.
        public KinectSensor Sensor { get; set; }
    }
}
