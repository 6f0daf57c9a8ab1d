/*
 * Gates the main window behind a login that checks a lot number, an operator ID from a
 * registered-ID file, and a job order from the database. On load it fills the line number from the
 * config file. LogIn_Click runs its checks in order and stops at the first failure. Whether the
 * form closes after a successful login decides if the main window is shown or closed.
 */
using System;
using System.Data;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using System.IO;
using System.Xml;

namespace STUnitBoxLabelMaker
{
    public partial class LoginForm : Window
    {
        private MainWindow mainWindow = null;

        // 로그인 성공여부.. 
        private bool bLoginSuccess = false;

        public LoginForm(MainWindow wnd)
        {
            mainWindow = wnd;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!ReadOption())
            {
                BKMessageBox.ShowDialog("Failed to get Line No. from option file!");
            }
        }

        /// <summary>
        /// True only when the config file exists and has a LineNo element under Root. Otherwise the
        /// box keeps its initial text and the form stays usable.
        /// </summary>
        private bool ReadOption()
        {
            if (File.Exists(mainWindow.ConfigFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(mainWindow.ConfigFile);
                XmlNode rootNode = xmlDoc.SelectSingleNode("/Root");

                if (rootNode != null)
                {
                    if (rootNode["LineNo"] != null)
                    {
                        txtLineNo.Text = rootNode["LineNo"].InnerText;
                        return true;
                    }
                }
            }

            return false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LogIn_Click(object sender, RoutedEventArgs e)
        {
            if ((txtLOT.Text == "") || (txtID.Text == ""))
            {
                // 로그인 실패
                BKMessageBox.ShowDialog("Please fill required fields.");
                return;
            }

            // Only the length is checked, so any eight characters pass, letters included.
            if (txtLOT.Text.Length != 8)
            {
                BKMessageBox.ShowDialog("Lot number must be entered in 8 digits.");
                return;
            }

            // id 유효성 검사..
            string STask_Info_File = mainWindow.IDInfoFile;
            if (File.Exists(STask_Info_File))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(STask_Info_File);

                DataTable dt = ds.Tables[0];

                // Doubling single quotes keeps the ID inside the filter's string literal, so an ID
                // of a'b becomes ID = 'a''b'. Only the first table of the file is searched.
                DataRow[] rows = dt.Select("ID = '" + txtID.Text.Replace("'", "''") + "'");

                if (rows.Count() <= 0)
                {
                    // 로그인 실패
                    BKMessageBox.ShowDialog("Only registered IDs can log in.");
                    return;
                }
            }
            else
            {
                BKMessageBox.ShowDialog("'STracker_Id' file could not be found!");
                return;
            }

            if (!mainWindow.ReadDBInfo())
            {
                BKMessageBox.ShowDialog("DB information could not be found!");
                return;
            }

            // A false result leaves the form open for another try, and this method shows no
            // message.
            if (mainWindow.GetJobOrderFromDB(txtID.Text, txtLOT.Text, txtLineNo.Text))
            {
                // 로그인 성공
                bLoginSuccess = true;
            }
            else
            {
                // 로그인 실패
                return;
            }

            // 종료..
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel or the close command, used before a successful login, reaches the else branch
            // and closes the main window too.
            if (bLoginSuccess)
            {
                mainWindow.Show();
            }
            else
            {
                mainWindow.Close();
            }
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
