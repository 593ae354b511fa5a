/*
 * NLog target that formats each log event as "[HH:MM:SS][Level] message" plus a newline, appends
 * it to a WPF TextBox and scrolls to the end. The constructor is private, so callers reach one
 * shared instance through Instance, which creates it on first access. Events are discarded until
 * TargetTextBox is set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NLog.Config;
using NLog.Targets;

namespace PresentationAid.Lib.Helpers {
    public class CustomLoggerTarget : Target {

        public LoggingRule Rule { set; get; }
        public TextBox TargetTextBox { get; set; }

        static CustomLoggerTarget instance;

        CustomLoggerTarget() {
            

        }

        public static CustomLoggerTarget Instance {
            get {
                if (instance == null)
                    instance = new CustomLoggerTarget();
                return instance;
            }
        }

        protected override void Write(NLog.LogEventInfo logEvent) {
            if (TargetTextBox == null)
                return;

            StringBuilder sb = new StringBuilder("[");
            // Pads values below 10 with a leading zero, so hour 9 becomes "09" while 14 stays
            // "14".
            sb.Append((logEvent.TimeStamp.Hour < 10) ? "0" + logEvent.TimeStamp.Hour : logEvent.TimeStamp.Hour.ToString(CultureInfo.InvariantCulture));
            sb.Append(":");
            sb.Append((logEvent.TimeStamp.Minute < 10) ? "0" + logEvent.TimeStamp.Minute : logEvent.TimeStamp.Minute.ToString(CultureInfo.InvariantCulture));
            sb.Append(":");
            sb.Append((logEvent.TimeStamp.Second < 10) ? "0" + logEvent.TimeStamp.Second : logEvent.TimeStamp.Second.ToString(CultureInfo.InvariantCulture));

            sb.Append("][");
            sb.Append(logEvent.Level);
            sb.Append("] ");
            sb.Append(logEvent.FormattedMessage);
            sb.Append("\n");

            // The TextBox may only be touched on the UI thread, so Invoke runs the append there
            // and blocks the logging thread until it finishes.
            if (!Application.Current.Dispatcher.CheckAccess()) {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    TargetTextBox.AppendText(sb.ToString());
                    TargetTextBox.ScrollToEnd();
                }));
                // Returning here keeps the line from being appended a second time.
                return;
            }
            TargetTextBox.AppendText(sb.ToString());
            TargetTextBox.ScrollToEnd();
        }
    }
}
