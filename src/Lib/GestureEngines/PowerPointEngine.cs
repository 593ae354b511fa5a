/*
 * Drives a PowerPoint slideshow from recognised gestures. A dictionary maps each gesture to one
 * slideshow command. SetMapping, ClearMapping and ParseMapping edit it, and GetMapping() writes it
 * out as text that ParseMapping reads back, with the inherited ControlGesture stored as a
 * TakeControl pair rather than in the dictionary. ExecuteSpecificGesture looks up the gesture and
 * makes the matching call on the interop Application created in the constructor. The state
 * properties and ExecuteSpecificGesture catch every exception and return a fallback value instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.PowerPoint;
using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines.GestureSettings;

namespace PresentationAid.Lib.GestureEngines
{
    public sealed class PowerPointEngine : GestureEngine
    {
        /// <summary>
        /// Gesture-to-command table holding at most one command per gesture; SetMapping never
        /// stores SlideShowCommand.None and removes the key instead.
        /// </summary>
        private readonly Dictionary<GestureCommand, SlideShowCommand> commandMapping;
        /// <summary>
        /// The one interop Application used for every state query and slideshow call below.
        /// </summary>
        private readonly Application powerPointInstance;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public PowerPointEngine()
        {
            Logger.Trace("Init: PowerPointEngine");
            commandMapping = new Dictionary<GestureCommand, SlideShowCommand>();

            // Creates the application through the interop's Application class, which the
            // PowerPoint stand-in in stubs/ implements in memory.
            powerPointInstance = new Application();
            Logger.Trace("InitDetail: PowerPointEngine - CreateSettings");
            // Created last, so the engine passed in already has its mapping table and application
            // object.
            EngineSettings = new PowerPointSettings(this);
        }

        public override bool IsInSlideshow
        {
            get
            {
                try
                {
                    // True while at least one slideshow window is open; any exception from the
                    // interop reads as not in a slideshow.
                    return powerPointInstance.SlideShowWindows.Count > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                try
                {
                    // Counts as running only while the application window is visible; any interop
                    // exception yields false.
                    return powerPointInstance.Visible == Microsoft.Office.Core.MsoTriState.msoTrue;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public string OfficeVersion
        {
            get
            {
                try
                {
                    // Maps the interop version string to a release name; any string not listed
                    // gives "Unknown", and an exception while reading Version gives "None".
                    switch (powerPointInstance.Version)
                    {
                        case "7.0":
                            return "95";
                        case "8.0":
                            return "97";
                        case "9.0":
                            return "2000";
                        case "10.0":
                            return "2002";
                        case "11.0":
                            return "2003";
                        case "12.0":
                            return "2007";
                        case "14.0":
                            return "2010";
                        case "15.0":
                            return "2013";
                        default:
                            return "Unknown";
                    }
                }
                catch (Exception)
                {
                    return "None";
                }
            }
        }

        /// <summary>
        /// Does nothing when the gesture has no mapping, and logs only when an entry is actually
        /// removed.
        /// </summary>
        public void ClearMapping(GestureCommand gesture)
        {
            if (commandMapping.ContainsKey(gesture))
            {
                Logger.Debug("Method: ClearMapping - Gesture: {0}", gesture.ToString());
                commandMapping.Remove(gesture);
            }
        }

        /// <summary>
        /// Returns SlideShowCommand.None for an unmapped gesture, the same value SetMapping treats
        /// as no mapping.
        /// </summary>
        public SlideShowCommand GetMapping(GestureCommand gesture)
        {
            if (!commandMapping.ContainsKey(gesture))
            {
                return SlideShowCommand.None;
            }

            return commandMapping[gesture];
        }

        /// <summary>
        /// Reverse lookup: when several gestures share the command, the first one met in dictionary
        /// enumeration wins, and no match gives GestureCommand.None.
        /// </summary>
        public GestureCommand GetMapping(SlideShowCommand command)
        {
            if (commandMapping.ContainsValue(command))
            {
                Logger.Debug("Method: GetMapping - Command: {0}", command.ToString());
                foreach (var entry in commandMapping)
                {
                    if (entry.Value == command)
                    {
                        Logger.Trace("MethodDetail: GetMapping - Return: {0}", entry.Key);
                        return entry.Key;
                    }
                }

            }
            return GestureCommand.None;
        }

        /// <summary>
        /// Serialises the control gesture first, then every other pair as Gesture:Command, with
        /// semicolons between pairs. For example, with ControlGesture None and only the three
        /// default pairs it gives
        /// "None:TakeControl;Wave:StartStopSlideshow;SwipeRight:NextSlide;SwipeLeft:PreviousSlide",
        /// in dictionary enumeration order.
        /// </summary>
        public override string GetMapping()
        {
            var mapBuilder = new StringBuilder();

            mapBuilder.Append(ControlGesture);
            mapBuilder.Append(":TakeControl;");

            foreach (KeyValuePair<GestureCommand, SlideShowCommand> entry in commandMapping)
            {
                // Skips any entry keyed by the control gesture, so that gesture appears once, as
                // TakeControl.
                if (entry.Key != ControlGesture)
                {
                    mapBuilder.Append(entry.Key + ":" + entry.Value + ";");
                }
            }
            // Drops the final semicolon; the TakeControl pair guarantees one is there, so Length -
            // 1 is never negative.
            mapBuilder.Remove(mapBuilder.Length - 1, 1);

            Logger.Debug("Method: GetMapping - Return: {0}",mapBuilder.ToString());
            return mapBuilder.ToString();
        }

        /// <summary>
        /// Forwards to the dictionary lookup, so an unmapped gesture yields SlideShowCommand.None.
        /// </summary>
        public override SlideShowCommand GetSlideShowCommand(GestureCommand gesture)
        {
            return GetMapping(gesture);
        }

        /// <summary>
        /// Replaces the table with the parsed map and returns true. A null or empty map, or any
        /// parse error, applies SetDefaultMapping instead and returns false.
        /// </summary>
        public override bool ParseMapping(string map = null)
        {
            if (!string.IsNullOrEmpty(map))
            {
                Logger.Debug("Method: ParseMapping - Map: {0}", map);
                try
                {
                    // Cleared before parsing, so entries from an earlier mapping do not survive a
                    // successful parse.
                    commandMapping.Clear();
                    string[] splitMapping = map.Split(';');

                    // Each segment must be Name:Value. A segment without a colon, such as the
                    // empty one a trailing semicolon leaves, makes command[1] throw and sends the
                    // whole parse to the defaults.
                    foreach (string[] command in splitMapping.Select(command => command.Split(':')))
                    {
                        // Only the TakeControl side is trimmed; such a pair sets ControlGesture
                        // instead of adding a table entry.
                        if (command[1].Trim() == "TakeControl")
                        {
                            ControlGesture = (GestureCommand) Enum.Parse(typeof (GestureCommand), command[0]);
                        }
                        else
                        {
                            // Enum.Parse throws on an unknown name, which the catch turns into the
                            // default fallback; a None command here removes the gesture through
                            // SetMapping.
                            SetMapping((GestureCommand) Enum.Parse(typeof (GestureCommand), command[0]),
                                       (SlideShowCommand) Enum.Parse(typeof (SlideShowCommand), command[1]));
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Warn("Method: ParseMapping - Exception: {0}", e.Message);
                }
            }

            // Reached both when no map was given and after a caught parse error.
            SetDefaultMapping();
            return false;
        }

        public override void SetDefaultMapping()
        {
            Logger.Debug("Method: SetDefaultMapping");
            // The base defaults are applied first, then the three gesture pairs are set on top of
            // them.
            base.SetDefaultMapping();

            SetMapping(GestureCommand.Wave, SlideShowCommand.StartStopSlideshow);
            SetMapping(GestureCommand.SwipeRight, SlideShowCommand.NextSlide);
            SetMapping(GestureCommand.SwipeLeft, SlideShowCommand.PreviousSlide);
        }

        public void SetMapping(GestureCommand gesture, SlideShowCommand pptCommand)
        {
            Logger.Debug("Method: SetMapping - Gesture: {0}, PptCommand: {1}", gesture.ToString(), pptCommand.ToString());
            // A None command removes the gesture's mapping.
            if (pptCommand == SlideShowCommand.None)
            {
                ClearMapping(gesture);
                return;
            }

            // Overwrites the command of an already mapped gesture rather than adding a second
            // entry.
            if (commandMapping.ContainsKey(gesture))
            {
                commandMapping[gesture] = pptCommand;
            }
            else
            {
                commandMapping.Add(gesture, pptCommand);
            }
        }

        /// <summary>
        /// Returns true only when a mapped command was handled. An unmapped gesture, a failed
        /// navigation outside a slideshow or any interop exception gives false.
        /// </summary>
        protected override bool ExecuteSpecificGesture(GestureCommand gesture)
        {
            try
            {
                if (commandMapping.ContainsKey(gesture))
                {
                    Logger.Trace("Method: ExecuteSpecificGesture: Gesture: {0}",gesture.ToString());
                    switch (commandMapping[gesture])
                    {
                        // Works as a toggle: it exits a running slideshow, otherwise brings
                        // PowerPoint forward and starts the active presentation's show. It returns
                        // true even when no presentation is open and nothing starts.
                        case SlideShowCommand.StartStopSlideshow:
                            if (IsInSlideshow)
                            {
                                Logger.Trace("MethodDetail: ExecuteSpecificGesture - SlideShowEnd");
                                powerPointInstance.ActivePresentation.SlideShowWindow.View.Exit();
                            }
                            else
                            {
                                if (powerPointInstance.Active != Microsoft.Office.Core.MsoTriState.msoTrue)
                                {
                                    powerPointInstance.Activate();
                                }

                                // Starts a show only when at least one presentation is open.
                                if (powerPointInstance.Presentations.Count > 0)
                                {
                                    Logger.Trace("MethodDetail: ExecuteSpecificGesture - SlideShowRun");
                                    powerPointInstance.ActivePresentation.SlideShowSettings.Run();
                                }
                            }
                            return true;

                        case SlideShowCommand.NextSlide:
                            // Slide navigation acts only inside a running slideshow and reports
                            // false outside one.
                            if (IsInSlideshow)
                            {
                                Logger.Trace("MethodDetail: ExecuteSpecificGesture - NextSlide");
                                powerPointInstance.ActivePresentation.SlideShowWindow.View.Next();
                                return true;
                            }
                            else
                            {
                                Logger.Trace("MethodDetail: ExecuteSpecificGesture - NextSlideFail");
                                return false;
                            }

                        case SlideShowCommand.PreviousSlide:
                            if (IsInSlideshow)
                            {
                                Logger.Trace("MethodDetail: ExecuteSpecificGesture - PreviousSlide");
                                powerPointInstance.ActivePresentation.SlideShowWindow.View.Previous();
                                return true;
                            }
                            else
                            {
                                Logger.Trace("MethodDetail: ExecuteSpecificGesture - PreviousSlideFail");
                                return false;
                            }
                    }
                }

                // Reached for a gesture not in the table, or a mapped command with no case above.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
