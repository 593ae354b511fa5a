/*
 * Shows a styled modal dialog in place of the WPF system message box, offering the same set of
 * Show signatures. Each shorter overload fills in the missing arguments (no owner, an empty
 * caption, an OK button, no icon, no default result, no options) and passes them to the full
 * overload. The full overload configures a new Message window from the button, icon and option
 * values, shows it modally, and turns what it reports into the result for the requested buttons.
 * Nothing is kept between calls except the logger.
 */
using System.Windows;
using NLog;

namespace PresentationAid.Dialog
{
    /// <summary>
    /// Holds only static members, and each call builds its own Message window.
    /// </summary>
    public sealed class MessageBox
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(null, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return Show(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            return Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(null, messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return Show(null, messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return Show(null, messageBoxText, caption, button, icon, defaultResult, options);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return Show(owner, messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // Every argument is logged at Debug before the window is created, including the full
            // message text.
            Logger.Debug("Method: Show - Owner: {0}, MessageBoxText: {1}, Caption: {2}, Button: {3}, Image: {4}, DefaultResult: {5}, Options: {6}", owner, messageBoxText, caption, button.ToString(), icon.ToString(), defaultResult.ToString(), options.ToString());
            Message message = new Message();
            // With an owner, the dialog belongs to that window; without one, it opens centered on
            // the screen instead.
            if (owner != null)
                message.Owner = owner;
            else
                message.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // A null caption is stored as an empty string, while the message text is assigned
            // exactly as given.
            message.MessageBoxCaption.Text = !string.IsNullOrEmpty(caption) ? caption : string.Empty;
            message.MessageBoxText.Text = messageBoxText;
            // Button1 is the first button in every layout. YesNo only hides the third button and
            // keeps the labels the window already has. YesNoCancel matches no case, so all three
            // buttons keep their existing content.
            switch (button)
            {
                case MessageBoxButton.OK:
                    message.Button1.Content = "OK";
                    message.Button2.Visibility = Visibility.Collapsed;
                    message.Button3.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    message.Button1.Content = "OK";
                    message.Button2.Content = "Cancel";
                    message.Button3.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    message.Button3.Visibility = Visibility.Collapsed;
                    break;
            }
            // In WPF, Error and Stop share the value of Hand, Warning shares Exclamation, and
            // Information shares Asterisk, so those names reach the same cases here.
            switch (icon)
            {
                case MessageBoxImage.None:
                    message.SetIcon(null);
                    break;
                case MessageBoxImage.Hand:
                    message.SetIcon("error");
                    break;
                case MessageBoxImage.Question:
                    message.SetIcon("question");
                    break;
                case MessageBoxImage.Exclamation:
                    message.SetIcon("warning2");
                    break;
                case MessageBoxImage.Asterisk:
                    message.SetIcon("info");
                    break;
            }
            // The option values are flags, but each case matches a single value exactly. A
            // combination such as RightAlign with RtlReading matches no case, and None changes
            // nothing.
            switch (options)
            {
                // These two options also show the system message box when an owner is given, and
                // the styled dialog still opens after it. The system box takes no owner with them.
                case MessageBoxOptions.DefaultDesktopOnly:
                case MessageBoxOptions.ServiceNotification:
                    if (owner != null)
                        System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options);
                    break;
                // Only the caption and text blocks are aligned right; nothing else in the window
                // is changed.
                case MessageBoxOptions.RightAlign:
                    message.MessageBoxCaption.HorizontalAlignment = HorizontalAlignment.Right;
                    message.MessageBoxText.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                // FlowDirection is inherited in WPF, so setting it on the window also reverses the
                // elements inside it that do not set their own.
                case MessageBoxOptions.RtlReading:
                    message.MessageBoxCaption.FlowDirection = FlowDirection.RightToLeft;
                    message.MessageBoxText.FlowDirection = FlowDirection.RightToLeft;
                    message.MessageBoxIcon.FlowDirection = FlowDirection.RightToLeft;
                    message.FlowDirection = FlowDirection.RightToLeft;
                    break;
            }

            // This call blocks until the dialog closes, so the result is read only afterwards.
            message.ShowDialog();

            MessageBoxResult result = message.DialogResult;
            // The default result wins whenever the dialog reports None, and this check runs before
            // the button mapping. With OK buttons and a default of Cancel, a None result returns
            // Cancel, not OK.
            if (defaultResult != MessageBoxResult.None && result == MessageBoxResult.None)
                return defaultResult;
            switch (button)
            {
                // Once the default check has passed, an OK-only dialog always answers OK, whatever
                // the dialog reported.
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;
                case MessageBoxButton.OKCancel:
                    // Yes becomes OK; any other value, such as No or a None with no default result
                    // set, becomes Cancel.
                    return result == MessageBoxResult.Yes ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            }
            // YesNo and YesNoCancel pass the dialog's result through unchanged.
            return result;
        }
    }
}
