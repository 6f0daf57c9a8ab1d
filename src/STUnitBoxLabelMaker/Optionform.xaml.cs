/*
 * A settings window that edits the user ID list and the line configuration. On load it reads the
 * ID list from an XML file into a DataTable shown in a grid, fills the factory combo box, then
 * loads the configuration fields from the main window's config file. Adding and deleting IDs only
 * change the in-memory table. Submit writes both the ID table and the configuration back to disk,
 * while Cancel closes without saving. The factory location is stored as a code that both
 * ReadOption and SaveOption map to a combo box index, so those two methods and the item order must
 * stay in step.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Xml;
using System.Xml.Linq;

using System.Windows.Input;
using BkLogger;

namespace STUnitBoxLabelMaker
{
    /// <summary>
    /// OptionForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OptionForm : Window
    {
        MainWindow mainWindow;
        /// <summary>
        /// The path depends on the process working directory, not on where the executable lives.
        /// </summary>
        public string IDInfoFile = Environment.CurrentDirectory+@"\Config\STracker_Id.xml";

        // Id List Table
        DataTable IdTable = null;

        // Model List Table
        DataTable ModelTable = null;

        public OptionForm(MainWindow wnd)
        {
            mainWindow = wnd;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ID List 테이블정보 읽어 옮
            DataSet dsTemp = new DataSet();
            dsTemp.ReadXml(IDInfoFile);
            // The first table is taken as the ID list; DoAddId and DeleteID_Click rely on its "ID"
            // and "Level" columns.
            IdTable = dsTemp.Tables[0];

            // Binding through a DataView lets the grid show rows added to or deleted from IdTable
            // without rebinding.
            DataView dataView = new DataView(IdTable);
            dataGridId.ItemsSource = dataView;

            // 생산지역 콤보 항목 
            FactoryLocation.Items.Add("Vietnam");
            // Item order fixes the indexes used by ReadOption and SaveOption: index 0 is Vietnam
            // (code "F") and index 1 is Korea (code "3").
            FactoryLocation.Items.Add("Korea");

            // configuration
            ReadOption();
        }

        private void AddId_Click(object sender, RoutedEventArgs e) {
            DoAddId();
        }

        private void InitIndex_Click(object sender, RoutedEventArgs e)
        {
            // When the dialog returns true, the fields are reloaded so they show what the config
            // file now holds.
            if (new InitForm(mainWindow).ShowDialog() == true)
                ReadOption();
        }
        /**************************************************************************/
        /*  Configuration파일에서 옵션값 : default 읽기                           */
        void ReadOption()
        {
            // If the file is absent, the fields keep their current values; each element below is
            // optional and is skipped when missing.
            if (File.Exists(mainWindow.ConfigFile))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(mainWindow.ConfigFile);

                XmlNode root = xmldoc.SelectSingleNode("/Root");
                if (root != null)
                {
                    if (root["LineNo"] != null)
                    {
                        txtLineNo.Text = root["LineNo"].InnerText;
                         
                    }
                    if (root["FactoryLocation"] != null)
                    {
                        // Any code other than "F" or "3" leaves the combo selection unchanged.
                        switch (root["FactoryLocation"].InnerText)
                        {
                            case "F":
                                FactoryLocation.SelectedIndex = 0;
                               break;
                            case "3":
                                FactoryLocation.SelectedIndex = 1;
                                break;
                        };
                    }

                    if (root["IndexMin"] != null)
                    {
                        txtIndexMin.Text = root["IndexMin"].InnerText;
                    }

                    if (root["IndexMax"] != null)
                    {
                        txtIndexMax.Text = root["IndexMax"].InnerText;
                    }

                    if (root["State"] != null)
                    {
                        txtState.Text = root["State"].InnerText;
                    }
                    if (root["Type"] != null)
                    {
                        txtType.Text = root["Type"].InnerText;
                    }
                }


            }


        }


        /// <summary>
        /// This rebuilds and overwrites the whole config file. If no factory is selected, it writes
        /// an empty string, which ReadOption then matches to no index.
        /// </summary>
        void SaveOption()
        {
            XDocument xDoc = new XDocument();

            // "F" : Vietnam, "3" : Korea
            string FactoryLocation_txt = "";
            switch (FactoryLocation.SelectedIndex)
            {
                case 0:
                    FactoryLocation_txt = "F";
        break;
                case 1:
                    FactoryLocation_txt = "3";
        break;
            }
            XElement root = new XElement("Root",
                            new XElement("LineNo" , txtLineNo.Text),
                            new XElement("FactoryLocation", FactoryLocation_txt), 
                            new XElement("IndexMin", txtIndexMin.Text), 
                            new XElement("IndexMax", txtIndexMax.Text), 
                            new XElement("State", txtState.Text), 
                            new XElement("Type", txtType.Text)
                            );

            xDoc.Add(root);
            xDoc.Save(mainWindow.ConfigFile);

        }

        void DoAddId()
        {
            // An empty box is ignored silently. The length check counts characters, so "1234567"
            // is rejected and "12345678" is accepted.
            if (txtId.Text == "")
                return;
            if ( txtId.Text.Length != 8)
            {
                BKMessageBox.ShowDialog("ID must be entered in 8 digits!");
                return;
            }
            DataRow newRow = IdTable.NewRow();
            newRow["ID"] = txtId.Text;
            newRow["Level"] = (bSu.IsChecked == true ? "su" : "user");
            // The row exists only in memory until Submit writes the table.
            IdTable.Rows.Add(newRow);

            txtId.Text = "";
        }

        private void DeleteID_Click(object sender, RoutedEventArgs e)
        {
            DataRowView rowView = dataGridId.SelectedItem as DataRowView;
            if (rowView == null)
                return;

            // This stops removal of the ID held by the main window.
            if (rowView["ID"].ToString() == mainWindow.ID)
            {
                BKMessageBox.ShowDialog("You cannot delete yourself!");
                return;
            }

            // The row is marked deleted, which hides it from the view; WriteXml on Submit leaves
            // deleted rows out.
            rowView.Row.Delete();
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // 사용자 ID 
            IdTable.WriteXml(IDInfoFile);
            // 설정 저장 
            SaveOption();

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void txtId_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                DoAddId();
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only the last character of the composed text is tested. For example, typing "a" sets
            // Handled, so the character never reaches the box.
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
            }
        }
    }
}
