/*
 * Shows the message dialog modally through one shared instance and returns the button the user
 * chose.
 */
using System.Windows;

namespace DrateRia
{
    /// <summary>
    /// Singleton helper that shows a MessageBoxMetro as a modal dialog and returns the answer.
    /// </summary>
    public class MetroMessageBoxDispatcher
    {
        private static MetroMessageBoxDispatcher _instance; //singleton
        public MessageBoxMetro.MessageBoxAnswer Answer;

        private MetroMessageBoxDispatcher()
        {
        }

        public static MetroMessageBoxDispatcher Instance
        {
            get { return _instance ?? (_instance = new MetroMessageBoxDispatcher()); }
        }

        public MessageBoxMetro.MessageBoxAnswer Show(string message, string title, MessageBoxMetro.MessageBoxType type, Window callerWindow)
        {
            // Reset first so an earlier answer does not carry over; closing by OK or by the
            // window's close button leaves Other.
            Answer = MessageBoxMetro.MessageBoxAnswer.Other;
            var messageBox = new MessageBoxMetro(message, title, type);
            // Without an owner, the dialog has no window to centre on.
            if (callerWindow != null)
                messageBox.Owner = callerWindow;

            messageBox.ShowDialog();
            return Answer;
        }
    }
}
