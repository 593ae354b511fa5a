// Stand-in for Kinect.Toolbox: stream managers that turn frames into a bindable bitmap, and the
// replay frames they read.
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Kinect.Toolbox.Record;

namespace Kinect.Toolbox
{
    public abstract class StreamManager : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public WriteableBitmap Bitmap { get; private set; }

        protected void Show(int width, int height, byte[] bgra)
        {
            if (Bitmap == null || Bitmap.PixelWidth != width || Bitmap.PixelHeight != height)
            {
                Bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Bitmap"));
            }
            Bitmap.WritePixels(new Int32Rect(0, 0, width, height), bgra, width * 4, 0);
        }
    }

    public class ColorStreamManager : StreamManager
    {
        public void Update(ReplayColorImageFrame frame)
        {
            Show(frame.Width, frame.Height, frame.Pixels);
        }
    }

    public class DepthStreamManager : StreamManager
    {
        /// <summary>
        /// Shows depth as grey, near as light and far as dark, for distances up to 4 metres.
        /// </summary>
        public void Update(ReplayDepthImageFrame frame)
        {
            var bgra = new byte[frame.Pixels.Length * 4];
            for (var i = 0; i < frame.Pixels.Length; i++)
            {
                // This stub drops the three player-index bits and greys every pixel alike, whereas
                // Kinect.Toolbox colours depth pixels by the player they belong to.
                var depth = frame.Pixels[i] >> 3;
                var grey = (byte)(depth <= 0 || depth >= 4000 ? 0 : 255 - depth * 255 / 4000);
                bgra[i * 4] = bgra[i * 4 + 1] = bgra[i * 4 + 2] = grey;
            }
            Show(frame.Width, frame.Height, bgra);
        }
    }
}

namespace Kinect.Toolbox.Record
{
    using Microsoft.Kinect;

    public class ReplayColorImageFrame
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public byte[] Pixels { get; private set; }

        public static implicit operator ReplayColorImageFrame(ColorImageFrame frame)
        {
            var pixels = new byte[frame.PixelDataLength];
            frame.CopyPixelDataTo(pixels);
            return new ReplayColorImageFrame { Width = frame.Width, Height = frame.Height, Pixels = pixels };
        }
    }

    public class ReplayDepthImageFrame
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public short[] Pixels { get; private set; }

        public static implicit operator ReplayDepthImageFrame(DepthImageFrame frame)
        {
            var pixels = new short[frame.PixelDataLength];
            frame.CopyPixelDataTo(pixels);
            return new ReplayDepthImageFrame { Width = frame.Width, Height = frame.Height, Pixels = pixels };
        }
    }
}
