/*
 * Keeps a second key per gesture, which GetPressedKey picks while IsInSlideshow is true and skips
 * when no alternate is set. The base engine uses that one choice both to send the key and to
 * decide whether to flip IsInSlideshow.
 */
using System.Windows.Input;
using NLog;
using PresentationAid.Lib.Enums;
using PresentationAid.Lib.GestureEngines.GestureSettings;

namespace PresentationAid.Lib.GestureEngines
{
    /// <summary>
    /// A keystroke engine that presses a gesture's alternate key instead of its main key while a
    /// slideshow runs, so one gesture both starts and ends the show.
    /// </summary>
    public sealed class ExtendedKeystrokeEngine : KeystrokeEngine
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ExtendedKeystrokeEngine()
            : base(false)
        {
            Logger.Trace("Init: ExtendedKeystrokeEngine");
            EngineSettings = new ExtendedKeystrokeSettings(this);
        }

        public Key GetAlternateMapping(GestureCommand gesture)
        {
            return AlternateMapping.TryGetValue(gesture, out Key key) ? key : Key.None;
        }

        public void SetAlternateMapping(GestureCommand gesture, Key key)
        {
            Logger.Debug("Method: SetAlternateMapping - Gesture: {0}, Key: {1}", gesture.ToString(), key.ToString());
            AlternateMapping[gesture] = key;
        }

        public override void SetDefaultMapping()
        {
            // The base call clears both tables, so the Escape alternate has to be added after it
            // or it would be wiped.
            base.SetDefaultMapping();
            SetAlternateMapping(GestureCommand.Wave, Key.Escape);
        }

        protected override Key GetPressedKey(GestureCommand gesture)
        {
            Key alternateKey = GetAlternateMapping(gesture);
            // For example, Wave outside a slideshow gives F5 and inside one gives Escape. A
            // gesture with no alternate keeps its main key in both cases.
            return IsInSlideshow && alternateKey != Key.None ? alternateKey : GetMapping(gesture);
        }
    }
}
