using QUABERIX.Component.Alpha.Common.MessageBox;
using System.Windows;

namespace QUABERIX.Component.Alpha.Common.Control
{
    /// <summary>
    /// The dialog AlphaMessageBox shows: caption, message and the OK (and Cancel) buttons.
    /// </summary>
    public partial class AlphaMsgWindow : Window
    {
        public AlphaMsgWindow()
        {
            InitializeComponent();
        }

        public AlphaMessageType MessageType { get; set; }

        /// <summary>OK alone shows only the OK button; any other choice also shows Cancel.</summary>
        public MessageBoxButton AlphaMsgButton
        {
            get { return _alphaMsgButton; }
            set
            {
                _alphaMsgButton = value;
                btnCancel.Visibility = value == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        private MessageBoxButton _alphaMsgButton = MessageBoxButton.OK;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
