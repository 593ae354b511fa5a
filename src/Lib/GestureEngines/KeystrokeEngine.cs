/*
 * Keeps two gesture-to-key tables, a main one and an alternate one, and converts them to and from
 * the stored mapping string. ParseMapping and SetDefaultMapping both clear the tables before
 * refilling them, and a failed parse always ends in the defaults. ExecuteSpecificGesture and
 * GetSlideShowCommand both resolve a gesture through the virtual GetPressedKey. A subclass that
 * overrides it therefore changes the key sent and the command reported together. Sending a
 * start/stop key flips IsInSlideshow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;
using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines.GestureSettings;

namespace PresentationAid.Lib.GestureEngines
{
    /// <summary>
    /// Presses the key mapped to a gesture in the foreground window, so it drives any program that
    /// takes keys. The mapping string reads like PowerPointEngine's, with keys in place of
    /// commands and an alternate key after a second ':', e.g. "JoinedHands:TakeControl;Wave:F5:Escape".
    /// </summary>
    public class KeystrokeEngine : GestureEngine
    {
        /// <summary>
        /// This keybd_event flag marks the event as a key release; flags of 0 send a press.
        /// </summary>
        private const uint KeyEventKeyUp = 0x0002;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the main key for each gesture. A gesture with no entry resolves to Key.None, and
        /// ExecuteSpecificGesture sends nothing for it.
        /// </summary>
        private readonly Dictionary<GestureCommand, Key> keyMapping;

        public KeystrokeEngine()
            : this(true)
        {
        }

        /// <param name="createSettings">False for an engine that makes its own settings window.</param>
        protected KeystrokeEngine(bool createSettings)
        {
            Logger.Trace("Init: KeystrokeEngine");
            keyMapping = new Dictionary<GestureCommand, Key>();
            AlternateMapping = new Dictionary<GestureCommand, Key>();
            if (createSettings)
            {
                Logger.Trace("InitDetail: KeystrokeEngine - CreateSettings");
                EngineSettings = new KeystrokeSettings(this);
            }
        }

        /// <summary>
        /// Only ExtendedKeystrokeEngine sets and presses these.
        /// </summary>
        protected Dictionary<GestureCommand, Key> AlternateMapping { get; }

        public Key GetMapping(GestureCommand gesture)
        {
            return keyMapping.TryGetValue(gesture, out Key key) ? key : Key.None;
        }

        /// <summary>
        /// Writes the control gesture first, then each other mapped gesture with its alternate key
        /// when it has one, in dictionary enumeration order. A plain KeystrokeEngine also writes
        /// back alternates that ParseMapping read, although it never presses them.
        /// </summary>
        public override string GetMapping()
        {
            var mapBuilder = new StringBuilder();
            mapBuilder.Append(ControlGesture + ":TakeControl");
            // The control gesture's own key entry is skipped, so the string names that gesture
            // only once, as TakeControl.
            foreach (KeyValuePair<GestureCommand, Key> entry in keyMapping.Where(entry => entry.Key != ControlGesture))
            {
                mapBuilder.Append(";" + entry.Key + ":" + entry.Value);
                if (AlternateMapping.TryGetValue(entry.Key, out Key alternateKey))
                {
                    mapBuilder.Append(":" + alternateKey);
                }
            }

            Logger.Debug("Method: GetMapping - Return: {0}", mapBuilder.ToString());
            return mapBuilder.ToString();
        }

        public override SlideShowCommand GetSlideShowCommand(GestureCommand gesture)
        {
            // Reports the command for the key that would be pressed now. With
            // ExtendedKeystrokeEngine, Wave reports StartStopSlideshow both before a show (F5) and
            // during one (Escape).
            return GetSlideShowCommand(GetPressedKey(gesture));
        }

        /// <summary>
        /// A null or empty map, or any parse error, falls back to the default mapping and returns
        /// false.
        /// </summary>
        public override bool ParseMapping(string map = null)
        {
            if (!string.IsNullOrEmpty(map))
            {
                Logger.Debug("Method: ParseMapping - Map: {0}", map);
                try
                {
                    // The tables are cleared before parsing, so an exception part-way leaves them
                    // partly filled until SetDefaultMapping below replaces them. ControlGesture is
                    // not reset: a map with no TakeControl entry keeps the previous control
                    // gesture.
                    keyMapping.Clear();
                    AlternateMapping.Clear();
                    // For example, "Wave:F5:Escape" splits into Wave, F5 and Escape, and any
                    // fields past the third are ignored. An entry with an unknown or empty name or
                    // no ':' throws, and the whole map falls back to the defaults.
                    foreach (string[] command in map.Split(';').Select(command => command.Split(':')))
                    {
                        var gesture = (GestureCommand)Enum.Parse(typeof(GestureCommand), command[0]);
                        if (command[1].Trim() == "TakeControl")
                        {
                            ControlGesture = gesture;
                            continue;
                        }
                        SetMapping(gesture, (Key)Enum.Parse(typeof(Key), command[1]));
                        if (command.Length > 2)
                        {
                            AlternateMapping[gesture] = (Key)Enum.Parse(typeof(Key), command[2]);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Warn("Method: ParseMapping - Exception: {0}", e.Message);
                }
            }

            SetDefaultMapping();
            return false;
        }

        public override void SetDefaultMapping()
        {
            Logger.Debug("Method: SetDefaultMapping");
            base.SetDefaultMapping();
            // ExtendedKeystrokeEngine calls this and then adds its alternate key, so this clear
            // must come before that addition.
            keyMapping.Clear();
            AlternateMapping.Clear();

            SetMapping(GestureCommand.Wave, Key.F5);
            SetMapping(GestureCommand.SwipeRight, Key.Right);
            SetMapping(GestureCommand.SwipeLeft, Key.Left);
        }

        public void SetMapping(GestureCommand gesture, Key key)
        {
            Logger.Debug("Method: SetMapping - Gesture: {0}, Key: {1}", gesture.ToString(), key.ToString());
            keyMapping[gesture] = key;
        }

        /// <summary>
        /// Every key that starts or ends a slideshow flips IsInSlideshow, as the engine cannot see
        /// the program it sends keys to.
        /// </summary>
        protected override bool ExecuteSpecificGesture(GestureCommand gesture)
        {
            Key key = GetPressedKey(gesture);
            if (key == Key.None)
            {
                return false;
            }

            Logger.Trace("Method: ExecuteSpecificGesture - Gesture: {0}, Key: {1}", gesture.ToString(), key.ToString());
            var virtualKey = (byte)KeyInterop.VirtualKeyFromKey(key);
            // A press followed by a release, so the target receives one whole keystroke and the
            // key is not left held down.
            keybd_event(virtualKey, 0, 0, UIntPtr.Zero);
            keybd_event(virtualKey, 0, KeyEventKeyUp, UIntPtr.Zero);
            // The test uses the key actually sent. With ExtendedKeystrokeEngine's defaults, the
            // first Wave sends F5 and sets IsInSlideshow, and the next sends Escape and clears it.
            if (GetSlideShowCommand(key) == SlideShowCommand.StartStopSlideshow)
            {
                IsInSlideshow = !IsInSlideshow;
            }
            return true;
        }

        protected virtual Key GetPressedKey(GestureCommand gesture)
        {
            return GetMapping(gesture);
        }

        private static SlideShowCommand GetSlideShowCommand(Key key)
        {
            // Any key other than these six gives None, so it never flips IsInSlideshow.
            switch (key)
            {
                case Key.F5:
                case Key.Escape:
                    return SlideShowCommand.StartStopSlideshow;
                case Key.Right:
                case Key.PageDown:
                    return SlideShowCommand.NextSlide;
                case Key.Left:
                case Key.PageUp:
                    return SlideShowCommand.PreviousSlide;
                default:
                    return SlideShowCommand.None;
            }
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);
    }
}
