using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Lib.Gestures;

namespace PresentationAid.Lib.GestureControllers
{
    /// <summary>
    /// Merges gestures from several recognisers so each tracked person fires at most one command
    /// per block of BlockSize milliseconds.
    /// </summary>
    public class MultiplexingGestureController : IGestureController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly List<IGestureController> gestureControllers;
        private readonly Dictionary<int, DateTime> lastRecognitions;
        private Skeleton[] skeletons;

        public MultiplexingGestureController()
        {
            Logger.Trace("Init: MultiplexingGestureController - BlockSize: 1000");
            gestureControllers = new List<IGestureController>();
            lastRecognitions = new Dictionary<int, DateTime>();
            BlockSize = 1000;
        }

        public event GestureEventHandler GestureRecognized;

        public int BlockSize { get; set; }

        public void AddGestureController(IGestureController controller)
        {
            Logger.Debug("Method: AddGestureController - GestureController: {0}", controller.GetType().Name);
            controller.GestureRecognized += OnGestureRecognized;
            gestureControllers.Add(controller);
        }

        public void Recognize(SkeletonFrame frame)
        {
            foreach (IGestureController controller in gestureControllers)
            {
                controller.Recognize(frame);
            }
        }

        private void OnGestureRecognized(object sender, GestureEventArgs e)
        {
            Logger.Info("Event: GestureRecognized - Gesture: {0}, Sender: {1}", e.Command.ToString(), sender.GetType().Name);
            Logger.Trace("EventDetail: GestureRecognized - GestureHistory: {0}", lastRecognitions.ContainsKey(e.TrackingId));
            // A person's first gesture fires at once and opens their block. The block is measured
            // from when it opened, not from their last gesture: inside it gestures are dropped,
            // and the first one after it fires and opens a new block.
            if (!lastRecognitions.TryGetValue(e.TrackingId, out DateTime blockOpened)
                || (DateTime.Now - blockOpened).TotalMilliseconds > BlockSize)
            {
                GestureRecognized(this, e);
                lastRecognitions[e.TrackingId] = DateTime.Now;
            }

            // Drops every person whose block opened more than BlockSize ago. Their next gesture
            // would fire and open a new block either way, so this only keeps the table small.
            Logger.Trace("EventDetail: GestureRecognized - CleanTracking");
            // Keys are collected first because removing from a dictionary while enumerating it
            // throws.
            List<int> deleteRecognitions = new List<int>();
            foreach(KeyValuePair<int, DateTime> lastRecognition in lastRecognitions)
                if ((DateTime.Now - lastRecognition.Value).TotalMilliseconds > BlockSize)
                    deleteRecognitions.Add(lastRecognition.Key);
            foreach (int deleteRecognition in deleteRecognitions)
            {
                lastRecognitions.Remove(deleteRecognition);
            }
        }
    }
}
