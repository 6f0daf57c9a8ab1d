/*
 * Makes the operator rescan a just-printed label, and closes with a true result only when the scan
 * equals the expected QR code. The main window supplies the code and the reprint routine. Enter in
 * the scan box triggers the comparison, and the button reprints the same file.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace STUnitBoxLabelMaker
{
    public partial class CheckPrintedForm : Window
    {
        private MainWindow mainWindow = null;

        private string ProductQrCode = "";
        private bool bChecked = false;

        public CheckPrintedForm(MainWindow wnd, string qrCode)
        {
            mainWindow = wnd;
            ProductQrCode = qrCode;
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtProductQRCode.Text = ProductQrCode;            
            txtNotify.Text = "Please scan printed label.";
            txtReScanned.Focus();
        }

        private void txtReScanned_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Exact, case-sensitive comparison. On a mismatch the box is cleared so the next
                // scan starts empty.
                if (txtReScanned.Text == ProductQrCode)
                {
                    bChecked = true;
                    DialogResult = true;                    
                    Close();
                }
                else
                {
                    txtNotify.Text = "Barcode doesn't match!";
                    txtReScanned.Text = "";
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reprints the file the main window last prepared and resets the prompt for a fresh
            // scan.
            mainWindow.PrintPrn(mainWindow.ToPrintFile);
            txtNotify.Text = "Please scan printed label.";
            txtReScanned.Text = "";
            txtReScanned.Focus();
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
