/*
 * Shows a modal message window with either an OK button or Yes and No buttons, and reports the
 * choice as a bool. Each static ShowDialog overload builds a fresh window, keeps it in a shared
 * static field, sets the buttons and image, then blocks until the window closes. OK and Yes return
 * true; No returns false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BkLogger;

namespace STUnitBoxLabelMaker
{
    /// <summary>
    /// BKMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BKMessageBox : Window
    {
        private static BKMessageBox _messageBox;

        public enum MessageBoxButtonType
        {
            OK,
            YesNo
        }

        public enum MessageBoxImage
        {
            Question,
            Information,
            Error,
            None,
        }

        /// <summary>
        /// Shortest form: OK button only, no image.
        /// </summary>
        public static bool ShowDialog(string msg)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(MessageBoxButtonType.OK);
            _messageBox.SetImage(MessageBoxImage.None);
            return _messageBox.ShowDialog().Value;
        }

        public static bool ShowDialog(string msg, MessageBoxButtonType btn)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(MessageBoxImage.None);
            return _messageBox.ShowDialog().Value;
        }

        public static bool ShowDialog(string msg, MessageBoxButtonType btn, MessageBoxImage img)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(img);
            return _messageBox.ShowDialog().Value;
        }

        public BKMessageBox(string message)
        {
            InitializeComponent();
            txtMessage.Text = message;
        }

        /// <summary>
        /// OK shows only the OK button, makes it the Enter default and focuses it. YesNo only makes
        /// Yes the default and changes no visibility, so the buttons shown are whatever the window
        /// starts with.
        /// </summary>
        private void SetButton(MessageBoxButtonType type)
        {
            switch (type)
            {
                default:
                    break;
                case MessageBoxButtonType.OK:
                    OK.Visibility = Visibility.Visible;
                    OK.IsDefault = true;
                    Yes.Visibility = Visibility.Hidden;
                    No.Visibility = Visibility.Hidden;
                    OK.Focus();
                    break;
                case MessageBoxButtonType.YesNo:
                    Yes.IsDefault = true;
                    break;
            }
        }

        /// <summary>
        /// Maps the icon to a resource path. None, or any other value, leaves the path empty, and
        /// Error uses the warning picture.
        /// </summary>
        private void SetImage(MessageBoxImage icon)
        {
            string imgPath = "";
            switch (icon)
            {
                case MessageBoxImage.Question:
                    imgPath = "/Resources/question_px256.png";
                    break;
                case MessageBoxImage.Information:
                    imgPath = "/Resources/info_px256.png";
                    break;
                case MessageBoxImage.Error:
                    imgPath = "/Resources/warning_px128.png";
                    break;
            }

            Uri imgUri = new Uri(imgPath, UriKind.RelativeOrAbsolute);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is the value the static ShowDialog overloads hand back
            // to their caller.
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike the button handlers.
        /// </summary>
        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
