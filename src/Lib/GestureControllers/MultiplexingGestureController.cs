using System;
using System.Collections.Generic;
using Microsoft.Kinect;
using NLog;
using PresentationAid.Lib.Enums;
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
        private readonly Dictionary<int, List<GestureCommand>> gestureCommands;
        private readonly List<IGestureController> gestureControllers;
        private readonly Dictionary<int, DateTime> lastRecognitions;
        private Skeleton[] skeletons;

        public MultiplexingGestureController()
        {
            Logger.Trace("Init: MultiplexingGestureController - BlockSize: 1000");
            gestureControllers = new List<IGestureController>();
            gestureCommands = new Dictionary<int, List<GestureCommand>>();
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
            Logger.Trace("EventDetail: GestureRecognized - GestureHistory: {0}", gestureCommands.ContainsKey(e.TrackingId));
            if (gestureCommands.ContainsKey(e.TrackingId))
            {
                // The time is measured from when this person's block opened, not from their last
                // gesture.
                TimeSpan sinceBlockOpened = DateTime.Now - lastRecognitions[e.TrackingId];
                // Inside the block the incoming gesture is dropped: the gesture that opened the
                // block has already fired.
                if (sinceBlockOpened.TotalMilliseconds > BlockSize)
                {
                    Logger.Trace("EventDetail: GestureRecognized - LastSecondMove: {0}, BlockSize: {1}", (DateTime.Now - lastRecognitions[e.TrackingId]).TotalMilliseconds, BlockSize);
                    if (gestureCommands[e.TrackingId].Count > 0)
                    {
                        Logger.Trace("EventDetail: GestureRecognized - BlockCheck, TrackingId: {0}, Count: {1}", e.TrackingId, gestureCommands[e.TrackingId].Count);
                        Dictionary<GestureCommand, int> counts = new Dictionary<GestureCommand, int>();
                        foreach (GestureCommand command in gestureCommands[e.TrackingId])
                        {
                            if (counts.ContainsKey(command))
                                counts[command] = counts[command] + 1;
                            else
                                counts.Add(command, 1);
                        }
                        // Ties keep the first-recorded command, because the loop below only
                        // replaces on a strictly higher count.
                        GestureCommand maxCommand = gestureCommands[e.TrackingId][0];
                        int maxFrequency = counts[maxCommand];
                        foreach (KeyValuePair<GestureCommand, int> command in counts)
                            if (command.Value > maxFrequency)
                            {
                                maxCommand = command.Key;
                                maxFrequency = command.Value;
                            }
                        Logger.Trace("EventDetail: GestureRecognized - MaxCommand: {0}, TrackingId: {1}", maxCommand.ToString(), e.TrackingId);
                        // Raising the event with no subscriber throws a NullReferenceException,
                        // because the handler is not null-checked.
                        GestureRecognized(this, new GestureEventArgs(maxCommand, e.TrackingId));
                    }
                    else
                    {
                        Logger.Trace("EventDetail: GestureRecognized - EmptyBlock: {0}, TrackingId: {1}", e.Command.ToString(), e.TrackingId);
                        GestureRecognized(this, e);
                    }
                    // Reopens the block from now, so the next gesture within BlockSize
                    // milliseconds is swallowed again.
                    lastRecognitions[e.TrackingId] = DateTime.Now;
                    gestureCommands[e.TrackingId].Clear();
                }
            }
            else
            {
                // A person's first gesture fires at once and opens their block.
                GestureRecognized(this, e);
                gestureCommands.Add(e.TrackingId, new List<GestureCommand>());
                lastRecognitions.Add(e.TrackingId, DateTime.Now);
            }

            // Drops every person whose block opened more than BlockSize ago, this sender included,
            // so their next gesture starts a new block.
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
                gestureCommands.Remove(deleteRecognition);
            }
        }
    }
}
