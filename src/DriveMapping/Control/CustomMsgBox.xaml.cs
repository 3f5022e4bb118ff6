/*
 * Modal message window with a single confirming action. The static Show creates the window, sets
 * its text and owner, and blocks in ShowDialog until the window closes, then returns its
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRORO.DriveMapping.Control
{
    /// <summary>
    /// Interaction logic for CustomMsgBox.xaml
    /// </summary>
    public partial class CustomMsgBox : Window
    {
        /// <summary>
        /// Private, so instances come only from Show.
        /// </summary>
        private CustomMsgBox()
        {
            InitializeComponent();

            // Enter acts like clicking OK and closes the dialog with DialogResult true.
            this.KeyDown += (object e, KeyEventArgs args) =>
            {
                if (args.Key == Key.Return)
                    Yes_Click(null, null);
            };
        }

        public string Message
        {
            set
            {
                this.lblMsg.Text = value;
            }
            get
            {
                return this.lblMsg.Text;
            }
        }

        /// <summary>
        /// Returns true after OK or Enter, and false when the window is closed any other way.
        /// </summary>
        public static bool? Show(string msg, Window owner)
        {
            CustomMsgBox msgBox = new CustomMsgBox();
            msgBox.Message = msg;
            msgBox.Owner = owner;

            return msgBox.ShowDialog();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void No_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
