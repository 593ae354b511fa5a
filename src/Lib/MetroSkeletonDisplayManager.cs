/*
 * Redraws tracked Kinect skeletons as stick figures on a WPF canvas. Each Draw call empties the
 * canvas, then for every tracked skeleton adds ellipse markers at joints (Plot) and lines between
 * neighbouring joints (Trace). All of them are placed through GetCoordinates, which turns a
 * joint's sensor position into canvas pixels. The colour is picked per skeleton: the control brush
 * when the gesture engine reports that skeleton in control, otherwise the highlight brush. Seated
 * mode draws only the upper body, and debug mode labels each head with its tracking id.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Kinect.Toolbox;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Core;
using PresentationAid.Lib.Enums;
using PresentationAid.Settings;

namespace PresentationAid.Lib
{
    public class MetroSkeletonDisplayManager
    {
        private readonly Canvas rootCanvas;
        private readonly KinectSensor sensor;
        /// <summary>
        /// Not readonly, so SetControlBrush and SetHighlightBrush can swap them; a change shows
        /// from the next Draw.
        /// </summary>
        private SolidColorBrush controlBrush;
        private SolidColorBrush highlightBrush;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public MetroSkeletonDisplayManager(KinectSensor kinectSensor, Canvas root, SolidColorBrush highlightBrush, SolidColorBrush controlBrush)
        {
            rootCanvas = root;
            sensor = kinectSensor;
            this.highlightBrush = highlightBrush;
            this.controlBrush = controlBrush;

            Logger.Trace("Init: MetroSkeletonDisplayManager");
        }

        public void Draw(Skeleton[] skeletons, bool seated)
        {
            // When nothing is tracked, or the array is empty, the canvas is left blank; skeletons
            // itself must not be null.
            if (skeletons.All(s => s.TrackingState == SkeletonTrackingState.NotTracked))
            {
                rootCanvas.Children.Clear();
                return;
            }

            // No shapes are kept between calls; every frame rebuilds them all from scratch.
            rootCanvas.Children.Clear();
            foreach (Skeleton skeleton in skeletons)
            {
                // Skeletons in any other tracking state, such as PositionOnly, are skipped.
                if (skeleton.TrackingState == SkeletonTrackingState.Tracked)
                {
                    SolidColorBrush brush = highlightBrush;

                    // The control colour needs both this skeleton in control and a control gesture
                    // configured; with ControlGesture None every skeleton uses the highlight
                    // brush.
                    if (KinectSensorManager.Instance.GestureEngine.IsInControl(skeleton.TrackingId) && 
                        KinectSensorManager.Instance.GestureEngine.ControlGesture != GestureCommand.None)
                    {
                        brush = controlBrush;
                    }

                    // Joints and bones form one path from the left hand through the shoulders and
                    // head to the right hand. Each joint's Plot comes after the Trace reaching it,
                    // so its marker is added later and drawn over that line.
                    Plot(JointType.HandLeft, skeleton.Joints, brush);
                    Trace(JointType.HandLeft, JointType.WristLeft, skeleton.Joints, brush);
                    Plot(JointType.WristLeft, skeleton.Joints, brush);
                    Trace(JointType.WristLeft, JointType.ElbowLeft, skeleton.Joints, brush);
                    Plot(JointType.ElbowLeft, skeleton.Joints, brush);
                    Trace(JointType.ElbowLeft, JointType.ShoulderLeft, skeleton.Joints, brush);
                    Plot(JointType.ShoulderLeft, skeleton.Joints, brush);
                    Trace(JointType.ShoulderLeft, JointType.ShoulderCenter, skeleton.Joints, brush);
                    Plot(JointType.ShoulderCenter, skeleton.Joints, brush);
                    Trace(JointType.ShoulderCenter, JointType.Head, skeleton.Joints, brush);
                    // The head uses the sizing overload, so its circle's diameter is the vertical
                    // distance from head to shoulder centre.
                    Plot(JointType.Head, JointType.ShoulderCenter, skeleton.Joints, brush);

                    if (SettingManager.Instance.DebugMode)
                    {
                        Text(JointType.Head, JointType.ShoulderCenter, skeleton.Joints, skeleton.TrackingId, brush);
                    }

                    Trace(JointType.ShoulderCenter, JointType.ShoulderRight, skeleton.Joints, brush);
                    Plot(JointType.ShoulderRight, skeleton.Joints, brush);
                    Trace(JointType.ShoulderRight, JointType.ElbowRight, skeleton.Joints, brush);
                    Plot(JointType.ElbowRight, skeleton.Joints, brush);
                    Trace(JointType.ElbowRight, JointType.WristRight, skeleton.Joints, brush);
                    Plot(JointType.WristRight, skeleton.Joints, brush);
                    Trace(JointType.WristRight, JointType.HandRight, skeleton.Joints, brush);
                    Plot(JointType.HandRight, skeleton.Joints, brush);

                    // Seated mode stops after the arms and head; spine, hips and legs are drawn
                    // only when standing.
                    if (seated) continue;

                    Trace(JointType.ShoulderCenter, JointType.Spine, skeleton.Joints, brush);
                    Plot(JointType.Spine, skeleton.Joints, brush);
                    Trace(JointType.Spine, JointType.HipCenter, skeleton.Joints, brush);
                    Plot(JointType.HipCenter, skeleton.Joints, brush);
                    Trace(JointType.HipCenter, JointType.HipLeft, skeleton.Joints, brush);
                    Plot(JointType.HipLeft, skeleton.Joints, brush);
                    Trace(JointType.HipLeft, JointType.KneeLeft, skeleton.Joints, brush);
                    Plot(JointType.KneeLeft, skeleton.Joints, brush);
                    Trace(JointType.KneeLeft, JointType.AnkleLeft, skeleton.Joints, brush);
                    Plot(JointType.AnkleLeft, skeleton.Joints, brush);
                    Trace(JointType.AnkleLeft, JointType.FootLeft, skeleton.Joints, brush);
                    Plot(JointType.FootLeft, skeleton.Joints, brush);

                    Trace(JointType.HipCenter, JointType.HipRight, skeleton.Joints, brush);
                    Plot(JointType.HipRight, skeleton.Joints, brush);
                    Trace(JointType.HipRight, JointType.KneeRight, skeleton.Joints, brush);
                    Plot(JointType.KneeRight, skeleton.Joints, brush);
                    Trace(JointType.KneeRight, JointType.AnkleRight, skeleton.Joints, brush);
                    Plot(JointType.AnkleRight, skeleton.Joints, brush);
                    Trace(JointType.AnkleRight, JointType.FootRight, skeleton.Joints, brush);
                    Plot(JointType.FootRight, skeleton.Joints, brush);
                }
            }
        }

        public void SetControlBrush(SolidColorBrush brush)
        {
            controlBrush = brush;
        }

        public void SetHighlightBrush(SolidColorBrush brush)
        {
            highlightBrush = brush;
        }

        /// <summary>
        /// Scales the Vector2 from Tools.Convert by the canvas's current size, e.g. (0.5, 0.25) on
        /// an 800x600 canvas gives (400, 150). First throws InvalidOperationException if no joint
        /// has the requested type.
        /// </summary>
        private void GetCoordinates(JointType jointType, IEnumerable<Joint> joints, out float x, out float y)
        {
            Joint joint = joints.First(j => j.JointType == jointType);
            Vector2 vector2 = Tools.Convert(sensor, joint.Position);

            x = (float)(vector2.X * rootCanvas.ActualWidth);
            y = (float)(vector2.Y * rootCanvas.ActualHeight);
        }

        private void Plot(JointType centerId, IEnumerable<Joint> joints, SolidColorBrush brush)
        {
            float x, y;
            GetCoordinates(centerId, joints, out x, out y);

            var marker = new Ellipse
            {
                Width = 8,
                Height = 8,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                StrokeThickness = 4,
                Stroke = brush,
                StrokeLineJoin = PenLineJoin.Round
            };

            // Offsets by half the 8-pixel size so the marker is centred on the joint: a joint at x
            // 400 gets Left 396.
            Canvas.SetLeft(marker, x - marker.Width / 2);
            Canvas.SetTop(marker, y - marker.Height / 2);

            rootCanvas.Children.Add(marker);
        }
        
        /// <summary>
        /// Overload whose marker size comes from a second joint instead of a fixed 8 pixels.
        /// </summary>
        private void Plot(JointType centerId, JointType baseId, JointCollection joints, SolidColorBrush brush)
        {
            float x, y;
            GetCoordinates(centerId, joints, out x, out y);
            float bx, by;
            GetCoordinates(baseId, joints, out bx, out by);

            // For example, head at y 100 and shoulder centre at y 160 give a 60-pixel circle
            // centred on the head.
            double thickness = System.Math.Abs(by - y);

            var marker = new Ellipse
            {
                Width = thickness,
                Height = thickness,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                StrokeThickness = 4,
                Stroke = brush,
                StrokeLineJoin = PenLineJoin.Round
            };

            Canvas.SetLeft(marker, x - marker.Width / 2);
            Canvas.SetTop(marker, y - marker.Height / 2);

            rootCanvas.Children.Add(marker);
        }

        /// <summary>
        /// Puts the id label right of the head circle and level with its centre: with cx 400 and a
        /// 60-pixel distance, Left is 465 and Top is cy.
        /// </summary>
        private void Text(JointType centerId, JointType baseId, JointCollection joints, int id, SolidColorBrush brush)
        {
            var textBlock = new TextBlock(new Run(id.ToString(CultureInfo.InvariantCulture)))
            {
                FontSize = 24,
                FontWeight = FontWeights.SemiBold,
                Foreground = brush
            };

            float cx, cy;
            GetCoordinates(centerId, joints, out cx, out cy);
            float bx, by;
            GetCoordinates(baseId, joints, out bx, out by);

            double thickness = System.Math.Abs(by - cy);

            Canvas.SetLeft(textBlock, cx + thickness + 5);
            Canvas.SetTop(textBlock, cy);

            rootCanvas.Children.Add(textBlock);
        }

        /// <summary>
        /// Lines carry canvas coordinates directly in X1/Y1/X2/Y2, so unlike the markers they need
        /// no Canvas.SetLeft or SetTop.
        /// </summary>
        private void Trace(JointType sourceId, JointType destinationId, JointCollection joints, SolidColorBrush brush)
        {
            float sx, sy;
            GetCoordinates(sourceId, joints, out sx, out sy);
            float dx, dy;
            GetCoordinates(destinationId, joints, out dx, out dy);

            var trace = new Line
            {
                X1 = sx,
                Y1 = sy,
                X2 = dx,
                Y2 = dy,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                StrokeThickness = 4,
                Stroke = brush,
                StrokeLineJoin = PenLineJoin.Round
            };

            rootCanvas.Children.Add(trace);
        }
    }
}
