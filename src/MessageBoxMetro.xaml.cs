/*
 * Code behind a modal dialog that shows a read-only message with either an OK button or Yes and No
 * buttons. Yes and No store the choice in the Answer of both MetroMessageBoxDispatcher.Instance and
 * the nested MessageBoxDispatcher.Instance and then close the window, while OK only closes it. The
 * nested MessageBoxDispatcher resets its own Answer to Other, shows the dialog modally and returns
 * that field.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrateRia
{
    /// <summary>
    /// Interaction logic for MessageBoxMetro.xaml
    /// </summary>
    public partial class MessageBoxMetro
    {
        /// <summary>
        /// Other is the value left when no Yes or No choice was recorded, such as after OK or
        /// closing the window.
        /// </summary>
        public enum MessageBoxAnswer
        {
            Yes,
            No,
            Other
        }
        public enum MessageBoxType
        {
            OK, YesNo
        }

        public MessageBoxMetro(string message, string title, MessageBoxType type)
        {
            InitializeComponent();
            textMessage.Text = message;
            Title = title;
            switch (type)
            {
                case MessageBoxType.OK:
                    // Hidden rather than collapsed, so the buttons keep their places in the shared
                    // row.
                    btnYes.Visibility = btnNo.Visibility = Visibility.Hidden;
                    btnOK.Visibility = Visibility.Visible;
                    break;
                case MessageBoxType.YesNo:
                    btnYes.Visibility = btnNo.Visibility = Visibility.Visible;
                    btnOK.Visibility = Visibility.Hidden;
                    break;

            }
        }

        private void BtnYesClick(object sender, RoutedEventArgs e)
        {
            // The answer is written before Close because the dispatcher's ShowDialog returns as
            // soon as the window closes and reads Answer then.
            MetroMessageBoxDispatcher.Instance.Answer = MessageBoxDispatcher.Instance.Answer = MessageBoxAnswer.Yes;
            Close();
        }

        private void BtnNoClick(object sender, RoutedEventArgs e)
        {
            MetroMessageBoxDispatcher.Instance.Answer = MessageBoxDispatcher.Instance.Answer = MessageBoxAnswer.No;
            Close();
        }

        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public class MessageBoxDispatcher
        {
            private static MessageBoxDispatcher _instance; //singleton
            public MessageBoxAnswer Answer;

            private MessageBoxDispatcher()
            {
            }

            public static MessageBoxDispatcher Instance
            {
                get { return _instance ?? (_instance = new MessageBoxDispatcher()); }
            }

            public MessageBoxAnswer Show(string message, string title, MessageBoxType type, System.Windows.Window callerWindow)
            {
                Answer = MessageBoxAnswer.Other;
                var window = new MessageBoxMetro(message, title, type)
                                 {
                                     Owner = callerWindow
                                 };
                window.ShowDialog();
                return Answer;
            }
        }
    }
}
