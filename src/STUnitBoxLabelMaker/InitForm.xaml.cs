/*
 * Collects the starting and ending serial index, stores them in the shared XML config, and seeds
 * the serial-number file with the starting index in base 33. Validation runs first and returns
 * early with a message box. Only after it passes are the config and serial file written and the
 * dialog result set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.IO;
using System.Xml;

namespace STUnitBoxLabelMaker
{
    public partial class InitForm : Window
    {
        private MainWindow mainWindow = null;

        public InitForm(MainWindow wnd)
        {
            mainWindow = wnd;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(txtIndexMin.Text, out int indexMin) || indexMin <= 0)
            {
                BKMessageBox.ShowDialog("The minimum value must be greater than 0!");
                return;
            }

            // Only zero or a non-number is rejected here. The maximum is not compared with the minimum.
            if (!int.TryParse(txtIndexMax.Text, out int indexMax) || indexMax == 0)
            {
                BKMessageBox.ShowDialog("The maximum value must be a number other than zero!");
                return;
            }

            if (File.Exists(mainWindow.ConfigFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(mainWindow.ConfigFile);
                XmlNode rootNode = xmlDoc.SelectSingleNode("/Root");

                if (rootNode != null)
                {
                    if (rootNode["IndexMin"] != null)
                    {
                        // The raw text is stored, not the parsed number, so input that
                        // int.TryParse accepts, such as " 7" or "007", is saved unchanged. Missing
                        // nodes are not created.
                        rootNode["IndexMin"].InnerText = txtIndexMin.Text;
                    }

                    if (rootNode["IndexMax"] != null)
                    {
                        rootNode["IndexMax"].InnerText = txtIndexMax.Text;
                    }
                }

                xmlDoc.Save(mainWindow.ConfigFile);
            }

            // Runs even when the config file is absent. Passing false overwrites the file, so it
            // holds only the new start index.
            using (StreamWriter sw = new StreamWriter(mainWindow.UnitboxSNFile, false))
            {
                string tmp = mainWindow.DecimalToBase33((uint)indexMin);
                sw.WriteLine(tmp);
            }

            // Setting DialogResult closes the window when it was opened with ShowDialog.
            this.DialogResult = true;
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
