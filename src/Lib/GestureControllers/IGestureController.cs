using Microsoft.Kinect;
using PresentationAid.Lib.Gestures;

namespace PresentationAid.Lib.GestureControllers
{
    public delegate void GestureEventHandler(object sender, GestureEventArgs e);

    /// <summary>
    /// Takes every skeleton frame and raises GestureRecognized for each gesture found in it.
    /// </summary>
    public interface IGestureController
    {
        event GestureEventHandler GestureRecognized;

        void Recognize(SkeletonFrame frame);
    }
}
