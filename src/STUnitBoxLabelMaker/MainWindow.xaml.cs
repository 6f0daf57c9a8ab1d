/*
 * Runs a packing station that prints unit box labels for one LOT. The login dialog calls
 * GetJobOrderFromDB, which sets ID, LOT and LineNo and loads the job order and the current
 * Packing2 count. Window_Loaded then reads Config.xml, builds UnitLabelTable and starts a worker
 * task that preloads the LOT's existing Packing2 rows. Each scanned process label is checked
 * against Packing2 and the EOL, BLE_TEST and UWB_TEST results, turned into a QR code and a print
 * file, sent to LPT1, confirmed by the operator, inserted into Packing2 and added to
 * UnitLabelTable. When the count reaches the job order quantity, the table is written as CSV and
 * further scans are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using BkLogger;
namespace STUnitBoxLabelMaker
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Operator ID from login. GetUserLevel matches it against STracker_Id.xml, and each insert
		/// stores it as Packing2_Operator.
		/// </summary>
		public string ID;
		public string LOT;
		/// <summary>
		/// Base64 public key from the last successful CheckResult. AddRowToLabelTable copies it
		/// into each row it adds.
		/// </summary>
		private string ED_PublicKey64;
		/// <summary>
		/// Raw scanned text, stored before validation. InsertUnitLabelToDB writes it as
		/// Packing2_Product_Label.
		/// </summary>
		private string ProcessLabel;
		/// <summary>
		/// Filled by MakeQrCode. MakeUnitBoxPrn embeds it in the print file and the insert stores
		/// it, so it must be built before either runs.
		/// </summary>
		private string QRCode;
		private string AmoSN;
		private string SKU;
		private string QuavilorSN;
		/// <summary>
		/// Quantity from the job order. Once CurrentCount, the Packing2 row count for this LOT,
		/// reaches it, the station deactivates.
		/// </summary>
		private uint PackingQuantity;
		private uint CurrentCount;
		public string LineNo;
		private string FactoryLocation;
		/// <summary>
		/// State and Type come from Config.xml and are written into every CSV row, both preloaded
		/// and newly scanned.
		/// </summary>
		private string State_inOption;
		private string Type_inOption;
		/// <summary>
		/// Scans are processed only while this is true. SetActivate is the only method that changes
		/// it.
		/// </summary>
		private bool bActivate;
		/// <summary>
		/// Shared by the preload task, the UI thread and SaveCsvProc. Row adds and the CSV export
		/// run under a lock on this object.
		/// </summary>
		private DataTable UnitLabelTable;
		/// <summary>
		/// These paths are built from Environment.CurrentDirectory, so they depend on the working
		/// directory the process was started in.
		/// </summary>
		public readonly string IDInfoFile = Environment.CurrentDirectory + "\\Config\\STracker_Id.xml";
		public readonly string ConfigFile = Environment.CurrentDirectory + "\\Config\\Config.xml";
		public readonly string UnitboxSNFile = Environment.CurrentDirectory + "\\Config\\usn.dat";
		public readonly string ToPrintFile = Environment.CurrentDirectory + "\\toPrint.prn";
		public DBConf dbConf = new DBConf();
		/// <summary>
		/// Holds the EOL values from the most recent CheckResult call. They are used for the QR
		/// code, the colour checks, the insert and the new table row.
		/// </summary>
		private EOL_Data EolData = new EOL_Data();

		/// <summary>
		/// ShowDialog blocks the constructor until the login dialog closes, so the login work
		/// finishes before the window is shown and Loaded fires.
		/// </summary>
		public MainWindow()
		{
			this.InitializeComponent();
			Logger.Instance.Info("-------- 프로그램을 시작합니다 --------");
			new LoginForm(this).ShowDialog();
		}
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If options fail to load, the station stays inactive and neither the table nor the
			// preload task is created.
			if (!this.ReadOption())
			{
				this.txtNotify.Text = "Failed to read option!";
				this.SetActivate(false);
				return;
			}
			this.CreateDataTable();
			// The preload runs on a pool thread while the UI stays responsive. Scans can therefore
			// add rows before it finishes, which is why both paths lock the table.
			new Task(this.FillDataTablefromDBDataProc).Start();
			// The Option button is enabled only for users whose level is "su".
			if (this.GetUserLevel())
			{
				this.Option.IsEnabled = true;
			}
			// CurrentCount and PackingQuantity were set by GetJobOrderFromDB during login. A LOT
			// that is already complete is blocked here.
			if (this.CurrentCount >= this.PackingQuantity)
			{
				BKMessageBox.ShowDialog("The packing count has been reached.\r\nPlease Log in with a new LOT!");
				this.txtNotify.Text = "The packing count has been reached.\r\nPlease Log in with a new LOT!";
				this.SetActivate(false);
				return;
			}
			this.SetActivate(true);
			// Maps LPT1 to the ZD share on this machine, so the copy to LPT1 in PrintPrn reaches
			// that share.
			this.RunCmd(string.Format("net use LPT1 \\\\{0}\\ZD /yes", Environment.MachineName));
		}
		/// <summary>
		/// Runs on a worker thread, so every UI update goes through Dispatcher.Invoke. It loads all
		/// Packing2 rows for the LOT into the table, then looks up each row's public key.
		/// </summary>
		private void FillDataTablefromDBDataProc()
		{
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection
			{
				ConnectionString = connectionString
			};
			// On a failed open it only reports and logs. The State check below then skips all
			// remaining work.
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
				{
					this.txtNotify.Text = "Failed to open DB !";
				}));
				Logger.Instance.Error("[GetDBDataProc] DB connecting error : " + this.dbConf.IP);
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				SqlCommand sqlCommand = new SqlCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = "select * from Packing2 where Packing2_Lot_No = @param1";
				sqlCommand.Parameters.AddWithValue("@param1", this.LOT);
				try
				{
					// The table is locked while rows are added, because the UI thread adds
					// confirmed units to it at the same time.
					lock (this.UnitLabelTable)
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						while (sqlDataReader.Read())
						{
							DataRow dataRow = this.UnitLabelTable.NewRow();
							// These constant columns match AddRowToLabelTable, so preloaded rows
							// and new rows agree in the CSV. Change both together.
							dataRow["partner"] = "partner.dcon";
							dataRow["vendor"] = "Quavilor Electronics";
							dataRow["productId"] = "YOUR_PRODUCT_ID";
							dataRow["key.type"] = "ECPUBKEY";
							dataRow["crv"] = "ED25519";
							dataRow["Serial Number"] = sqlDataReader["Packing2_Serial_No"].ToString().Trim();
							dataRow["MNID"] = sqlDataReader["Packing2_MNID"].ToString().Trim();
							dataRow["modelName"] = sqlDataReader["Packing2_Model"].ToString().Trim();
							// Packing2_Color_No goes into the onboardingId column, the same way
							// AddRowToLabelTable stores colorNo there.
							dataRow["onboardingId"] = sqlDataReader["Packing2_Color_No"].ToString().Trim();
							dataRow["sku"] = sqlDataReader["Packing2_SKU"].ToString().Trim();
							// State and type come from the current options, not from the stored
							// Packing2 row.
							dataRow["state"] = this.State_inOption;
							dataRow["type"] = this.Type_inOption;
							this.UnitLabelTable.Rows.Add(dataRow);
						}
					}
				}
				catch (Exception)
				{
					this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
					{
						this.txtNotify.Text = "Failed to get Packing2 Result!";
					}));
					Logger.Instance.Error("[GetDBDataProc] DB execute error : " + sqlCommand.CommandText);
				}
				// The key is written only when the lookup succeeds. A serial with no flagged
				// BLE_TEST row keeps an empty key cell, which the CSV writes as an empty field.
				string publicKey = "";
				// This second pass reuses the open connection and runs one BLE_TEST query per row.
				lock (this.UnitLabelTable)
				for (int i = 0; i < this.UnitLabelTable.Rows.Count; i++)
				{
					string strSN = this.UnitLabelTable.Rows[i]["Serial Number"].ToString();
					if (this.GetPublicKeyFromBLETable(sqlConnection, strSN, ref publicKey))
					{
						this.UnitLabelTable.Rows[i]["ED25519 PublicKey (BASE64)"] = publicKey;
					}
				}
				sqlConnection.Close();
				// The SaveCsv button is enabled only if the LOT is already complete. Otherwise
				// SaveCsvProc enables it later.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
				{
					if (this.CurrentCount >= this.PackingQuantity)
					{
						this.SaveCsv.IsEnabled = true;
					}
				}));
			}
		}
		/// <summary>
		/// Reads the first BLE_TEST row for the serial that carries BLE_Last_Flag '1'. If there is
		/// no row or the query fails, it returns false and leaves publicKey unchanged. Unlike
		/// CheckResult, it does not look at BLE_Result.
		/// </summary>
		private bool GetPublicKeyFromBLETable(SqlConnection connection, string strSN, ref string publicKey)
		{
			bool result = false;
			SqlCommand sqlCommand = new SqlCommand();
			sqlCommand.Connection = connection;
			sqlCommand.CommandText = "select * from BLE_TEST where BLE_Serial_No = @param1 and BLE_Last_Flag='1'";
			sqlCommand.Parameters.AddWithValue("@param1", strSN);
			try
			{
				using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
				{
					if (sqlDataReader.Read())
					{
						result = true;
						publicKey = sqlDataReader["BLE_ED25519_PublicKey_64"].ToString().Trim();
					}
					else
					{
						Logger.Instance.Error("Public key 읽기에 실패!");
					}
				}
			}
			catch (Exception)
			{
				Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
			}
			return result;
		}
		/// <summary>
		/// The caller must hold the lock on UnitLabelTable. The key column takes ED_PublicKey64,
		/// which ProcessLabelInput sets just before printing.
		/// </summary>
		private void AddRowToLabelTable(string amoSN, string mnId, string modelName, string colorNo, string sku, string state, string type)
		{
			DataRow dataRow = this.UnitLabelTable.NewRow();
			dataRow["partner"] = "partner.dcon";
			dataRow["vendor"] = "Quavilor Electronics";
			dataRow["productId"] = "YOUR_PRODUCT_ID";
			dataRow["key.type"] = "ECPUBKEY";
			dataRow["crv"] = "ED25519";
			dataRow["Serial Number"] = amoSN;
			dataRow["MNID"] = mnId;
			dataRow["modelName"] = modelName;
			dataRow["onboardingId"] = colorNo;
			dataRow["sku"] = sku;
			dataRow["state"] = state;
			dataRow["type"] = type;
			dataRow["ED25519 PublicKey (BASE64)"] = this.ED_PublicKey64;
			Logger.Instance.Debug(" csv add row -----");
			Logger.Instance.Debug(string.Format("(Serial Number) : {0}, (MNID) : {1}, (modelName):{2}, (onboardingId) : {3}, (sku) : {4}",
				amoSN,
				mnId,
				modelName,
				colorNo,
				sku));
			Logger.Instance.Debug(string.Format("(state):{0}, (type):{1}, (PublicKey) : {2}", state, type, this.ED_PublicKey64));
			this.UnitLabelTable.Rows.Add(dataRow);
		}
		/// <summary>
		/// The order in which columns are added here is the CSV column order and header order.
		/// </summary>
		private void CreateDataTable()
		{
			this.UnitLabelTable = new DataTable();
			this.UnitLabelTable.Columns.Add("Serial Number", typeof(string));
			this.UnitLabelTable.Columns.Add("MNID", typeof(string));
			this.UnitLabelTable.Columns.Add("modelName", typeof(string));
			this.UnitLabelTable.Columns.Add("onboardingId", typeof(string));
			this.UnitLabelTable.Columns.Add("partner", typeof(string));
			this.UnitLabelTable.Columns.Add("sku", typeof(string));
			this.UnitLabelTable.Columns.Add("vendor", typeof(string));
			this.UnitLabelTable.Columns.Add("state", typeof(string));
			this.UnitLabelTable.Columns.Add("type", typeof(string));
			this.UnitLabelTable.Columns.Add("productId", typeof(string));
			this.UnitLabelTable.Columns.Add("key.type", typeof(string));
			this.UnitLabelTable.Columns.Add("crv", typeof(string));
			this.UnitLabelTable.Columns.Add("ED25519 PublicKey (BASE64)", typeof(string));
		}
		/// <summary>
		/// Activating does not re-enable RePrint. Only the deactivate path touches that button.
		/// </summary>
		private void SetActivate(bool bAct)
		{
			if (bAct)
			{
				this.bActivate = true;
				return;
			}
			this.bActivate = false;
			this.RePrint.IsEnabled = false;
		}
		/// <summary>
		/// Each of the four elements is read on its own, so one missing element sets the result to
		/// false but the others are still loaded. A missing file or missing /Root also gives false.
		/// </summary>
		private bool ReadOption()
		{
			bool result = true;
			if (File.Exists(this.ConfigFile))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(this.ConfigFile);
				XmlNode xmlNode = xmlDocument.SelectSingleNode("/Root");
				if (xmlNode != null)
				{
					if (xmlNode["LineNo"] == null)
					{
						Logger.Instance.Warn("LineNo 읽기 실패!");
						result = false;
					}
					else
					{
						// This sets only the text box. The LineNo field used in queries comes from
						// GetJobOrderFromDB.
						this.txtLineNo.Text = xmlNode["LineNo"].InnerText;
					}
					if (xmlNode["FactoryLocation"] == null)
					{
						result = false;
						Logger.Instance.Warn("FactoryLocation 읽기 실패!");
					}
					else
					{
						this.FactoryLocation = xmlNode["FactoryLocation"].InnerText;
					}
					if (xmlNode["State"] == null)
					{
						result = false;
						Logger.Instance.Warn("State 읽기 실패!");
					}
					else
					{
						this.State_inOption = xmlNode["State"].InnerText;
					}
					if (xmlNode["Type"] == null)
					{
						result = false;
						Logger.Instance.Warn("Type 읽기 실패!");
					}
					else
					{
						this.Type_inOption = xmlNode["Type"].InnerText;
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Uses the first table of STracker_Id.xml. The first row whose Id matches decides the
		/// result, and no match gives false.
		/// </summary>
		private bool GetUserLevel()
		{
			bool result = false;
			DataSet dataSet = new DataSet();
			dataSet.ReadXml(this.IDInfoFile);
			DataTable dataTable = dataSet.Tables[0];
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				if (dataTable.Rows[i]["Id"].ToString() == this.ID)
				{
					result = dataTable.Rows[i]["Level"].ToString() == "su";
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Addr, User and Pwd must all be present under /DBInfo. Otherwise it returns false and
		/// leaves dbConf unchanged. Every connection string in this class is built from dbConf.
		/// </summary>
		public bool ReadDBInfo()
		{
			string path = Environment.CurrentDirectory + "\\Config\\db.xml";
			if (File.Exists(path))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(path);
				XmlNode xmlNode = xmlDocument.SelectSingleNode("/DBInfo");
				if (xmlNode != null)
				{
					if (xmlNode["Addr"] == null || xmlNode["User"] == null || xmlNode["Pwd"] == null)
					{
						return false;
					}
					this.dbConf.IP = xmlNode["Addr"].InnerText;
					this.dbConf.UserID = xmlNode["User"].InnerText;
					this.dbConf.Pwd = xmlNode["Pwd"].InnerText;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Called from the login form before the window loads. It sets ID, LOT and LineNo, which
		/// every later query uses. It returns false only on a connection failure, a missing or
		/// unreadable job order or a count error.
		/// </summary>
		public bool GetJobOrderFromDB(string id, string lot, string lineNo)
		{
			// These fields are set before connecting, so they keep the login values even when this
			// method returns false.
			this.ID = id;
			this.LOT = lot;
			this.LineNo = lineNo;
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection();
			sqlConnection.ConnectionString = connectionString;
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				BKMessageBox.ShowDialog("Failed to open DB!");
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
				return false;
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				SqlCommand sqlCommand = new SqlCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = "select * from JobOrder where JobOrder_Lot_No = @param1 and JobOrder_Line_No = @param2";
				sqlCommand.Parameters.AddWithValue("@param1", this.LOT);
				sqlCommand.Parameters.AddWithValue("@param2", this.LineNo);
				try
				{
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						// Only the first job order row that matches both LOT and line is used.
						if (sqlDataReader.Read())
						{
							this.SKU = sqlDataReader["JobOrder_SKU"].ToString().Trim();
							this.txtSKU.Text = this.SKU;
							this.txtQuantity.Text = sqlDataReader["JobOrder_Quantity"].ToString().Trim();
							// uint.Parse throws on an empty or negative quantity. The catch below
							// then shows the DB error and the login fails.
							this.PackingQuantity = uint.Parse(this.txtQuantity.Text);
							this.txtColorNo.Text = sqlDataReader["JobOrder_ColorNo"].ToString().Trim();
							this.txtType.Text = sqlDataReader["JobOrder_Type"].ToString().Trim();
							this.txtCsvFileName.Text = sqlDataReader["JobOrder_CSV_File"].ToString().Trim();
							this.txtLOT.Text = this.LOT;
							this.txtID.Text = this.ID;
							this.txtLineNo.Text = this.LineNo;
							// ColorNumberToName maps only "431" and "432". Any other number shows
							// an empty colour name.
							this.txtColor.Text = this.ColorNumberToName(sqlDataReader["JobOrder_ColorNo"].ToString().Trim());
							Logger.Instance.Info(" 로그인 정보 -----");
							Logger.Instance.Info(string.Format("[SKU] : {0}\t[Quantity] : {1}\t[ColorNo] : {2}\t[Color] : {3}\t[Type] : {4}",
								sqlDataReader["JobOrder_SKU"].ToString().Trim(),
								sqlDataReader["JobOrder_Quantity"].ToString().Trim(),
								sqlDataReader["JobOrder_ColorNo"].ToString().Trim(),
								this.txtColor.Text,
								sqlDataReader["JobOrder_Type"].ToString().Trim()));
							Logger.Instance.Info(string.Format("[ID] : {0}\t\t[LOT] : {1}\t[Line No.] : {2}\t[csv file] : {3}",
								this.ID,
								this.LOT,
								this.LineNo,
								sqlDataReader["JobOrder_CSV_File"].ToString().Trim()));
						}
						else
						{
							BKMessageBox.ShowDialog("There is no data in the DB with matching LOT and Line No.!");
							sqlConnection.Close();
							return false;
						}
					}
				}
				catch (Exception)
				{
					BKMessageBox.ShowDialog("Failed to get data from DB. \r\nPlease check DB table or fields.");
					Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
					sqlConnection.Close();
					return false;
				}
				SqlCommand sqlCommand2 = new SqlCommand();
				sqlCommand2.Connection = sqlConnection;
				// COUNT over a CASE counts only rows whose Packing2_Lot_No equals the LOT.
				// GetLabelCount uses the same query.
				sqlCommand2.CommandText = string.Format("SELECT COUNT(CASE WHEN Packing2_Lot_No = @param1 THEN 1 END) FROM {0}", "Packing2");
				sqlCommand2.Parameters.AddWithValue("@param1", this.LOT);
				try
				{
					using (SqlDataReader sqlDataReader2 = sqlCommand2.ExecuteReader())
					{
						if (sqlDataReader2.Read())
						{
							this.CurrentCount = (uint)sqlDataReader2.GetInt32(0);
							this.txtCount.Text = this.CurrentCount.ToString();
						}
						else
						{
							BKMessageBox.ShowDialog("There is no data in the DB with matching LOT!");
							sqlConnection.Close();
							return false;
						}
					}
				}
				catch (Exception)
				{
					BKMessageBox.ShowDialog("Failed to get data from DB. \r\nPlease check DB table or fields.");
					Logger.Instance.Error("DB execute error : " + sqlCommand2.CommandText);
					sqlConnection.Close();
					return false;
				}
				sqlConnection.Close();
			}
			return true;
		}
		/// <summary>
		/// An exact string match: "431" gives "Denim Blue", "432" gives "Black", and anything else
		/// gives "".
		/// </summary>
		private string ColorNumberToName(string colorNo)
		{
			string result = "";
			if (colorNo == "431")
			{
				result = "Denim Blue";
			}
			else if (colorNo == "432")
			{
				result = "Black";
			}
			return result;
		}
		/// <summary>
		/// Acts only on Enter. An inactive station clears the box and, if the LOT is complete,
		/// explains why.
		/// </summary>
		private void txtLabelScan_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				if (this.bActivate)
				{
					// The raw text is kept before validation so the insert stores exactly what was
					// scanned.
					this.ProcessLabel = this.txtLabelScan.Text;
					this.ProcessLabelInput(this.txtLabelScan.Text);
					return;
				}
				if (this.CurrentCount >= this.PackingQuantity)
				{
					this.txtNotify.Text = "The packing count has been reached.\r\nPlease Log in with a new LOT!";
				}
				this.txtLabelScan.Text = "";
			}
		}
		/// <summary>
		/// A process label must be exactly six ';'-separated fields. Field 0 is the serial used for
		/// the test-result, duplicate and Packing2 lookups, field 2 is the colour number, and field
		/// 4 is the 14-character Quavilor S/N.
		/// </summary>
		private void ProcessLabelInput(string inputString)
		{
			Logger.Instance.Info("공정라벨을 스캔했습니다 : " + inputString);
			// For example, "A1;X;431;Y;12345678901234;Z" splits into six fields: amoSN "A1",
			// colour "431" and the 14-character serial.
			string[] fields = inputString.Split(';');
			if (fields.Length != 6)
			{
				Logger.Instance.Warn("There are missing field in the process label!");
				this.txtNotify.Text = "There are missing field in the process label!";
				this.txtLabelScan.Text = "";
				return;
			}
			// A single lowercase character anywhere in the label rejects the whole scan.
			if (inputString.Any(char.IsLower))
			{
				Logger.Instance.Warn("Only uppercase letters are valid!");
				this.txtNotify.Text = "Only uppercase letters are valid!";
				this.txtLabelScan.Text = "";
				return;
			}
			string amoSN = fields[0];
			string colorNo = fields[2];
			this.QuavilorSN = fields[4];
			// Unlike the other rejections, this path shows a dialog and leaves the scanned text in
			// the box.
			if (this.QuavilorSN.Length != 14)
			{
				BKMessageBox.ShowDialog("Quavilor S/N must be 14 digits.");
				this.txtNotify.Text = "Quavilor S/N must be 14 digits.";
				return;
			}
			// Only a result of 1 (already stored) stops the scan. Both 0 and the -1 error result
			// let it continue.
			if (this.CheckExistQuavilorSN(fields[4]) == 1)
			{
				this.txtNotify.Text = "This Quavilor S/N is already exist!";
				this.txtLabelScan.Text = "";
				return;
			}
			string errorMsg = "";
			string publicKey = "";
			// CheckResult fills EolData and publicKey. It may fail without a message, so a default
			// message is supplied below.
			if (!this.CheckResult(amoSN, ref this.EolData, ref publicKey, ref errorMsg))
			{
				if (errorMsg == "")
				{
					errorMsg = "Failed to get data from DB.";
				}
				Logger.Instance.Error(errorMsg);
				this.txtNotify.Text = errorMsg;
				this.txtLabelScan.Text = "";
				return;
			}
			this.ED_PublicKey64 = publicKey;
			// The colour is checked first against the job order colour shown in txtColorNo, then
			// against the EOL setup ID.
			if (colorNo != this.txtColorNo.Text)
			{
				Logger.Instance.Warn("Color No. do not match!");
				BKMessageBox.ShowDialog("Color No. do not match!");
				this.txtLabelScan.Text = "";
				return;
			}
			if (colorNo != this.EolData.EOLColorNo)
			{
				Logger.Instance.Warn("Color No. and 'EOL color No.' do not match!");
				BKMessageBox.ShowDialog("Color No. and 'EOL color No.' do not match!");
				this.txtLabelScan.Text = "";
				return;
			}
			this.AmoSN = amoSN;
			Logger.Instance.Info("[Amo SN] : " + this.AmoSN);
			string packingErrorMsg = "";
			// The serial must not already be in Packing2. Otherwise the label is treated as
			// already printed.
			if (!this.CheckExistInPacking2(amoSN, ref packingErrorMsg))
			{
				this.txtNotify.Text = packingErrorMsg;
				this.txtLabelScan.Text = "";
				return;
			}
			// The QR code must be built first because MakeUnitBoxPrn embeds QRCode into the print
			// file.
			this.MakeQrCode(this.EolData.ManufactureID, this.EolData.EOLColorNo, this.AmoSN, this.EolData.ModelName);
			string nationCode = "";
			string nCodeType = "";
			// A missing nation code stops the scan before anything is printed or stored.
			if (!this.ReadNationCode(ref nationCode, ref nCodeType))
			{
				this.txtNotify.Text = "Failed to get Nation Code!";
				return;
			}
			this.MakeUnitBoxPrn(this.ToPrintFile, this.AmoSN, this.EolData.ModelName, this.QuavilorSN, nationCode, nCodeType);
			// The label is printed before the operator confirms. CheckProcessLabel shows the check
			// dialog and inserts the Packing2 row only on confirmation.
			this.PrintPrn(this.ToPrintFile);
			if (this.CheckProcessLabel())
			{
				// The load-time preload task adds rows to the same table under this lock.
				lock (this.UnitLabelTable)
				{
					// The model name is fixed at "EI-T7300", the same value the insert stores as
					// Packing2_Model.
					this.AddRowToLabelTable(this.AmoSN, this.EolData.ManufactureID, "EI-T7300", this.EolData.EOLColorNo, this.SKU, this.State_inOption, this.Type_inOption);
				}
			}
			// This fires once the count reaches or passes PackingQuantity, e.g. when another
			// station packs the same lot. Once deactivated, further scans are ignored.
			if (this.CurrentCount >= this.PackingQuantity)
			{
				// The CSV is written on a worker thread while the dialog below blocks the UI
				// thread.
				new Task(this.SaveCsvProc).Start();
				this.SetActivate(false);
				BKMessageBox.ShowDialog("The packing count has been reached.\r\nPlease Log in with a new LOT");
			}
		}
		/// <summary>
		/// Runs on a worker thread. The file name is read through Dispatcher.Invoke because the
		/// text box belongs to the UI thread.
		/// </summary>
		private void SaveCsvProc()
		{
			string csvLocal = "";
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
			{
				csvLocal = string.Format(Environment.CurrentDirectory + "\\CSVs\\{0}", this.txtCsvFileName.Text);
			}));
			// Tries to create the CSVs folder up to five times. The folder check happens only
			// after each attempt.
			int num = 5;
			DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(csvLocal));
			while (!directoryInfo.Exists && num > 0)
			{
				num--;
				directoryInfo.Create();
				directoryInfo = new DirectoryInfo(Path.GetDirectoryName(csvLocal));
			}
			if (num == 0)
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
				{
					BKMessageBox.ShowDialog("Failed to create csv folder!");
				}));
				Logger.Instance.Error("Failed to create csv folder!");
				return;
			}
			// Writes the whole table, preloaded rows included. SaveDatatableToCsv takes the table
			// lock.
			if (this.SaveDatatableToCsv(this.UnitLabelTable, csvLocal))
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
				{
					this.txtNotify.Text = "The csv file has been saved.";
				}));
			}
			else
			{
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
				{
					BKMessageBox.ShowDialog("Failed to save csv file!");
				}));
			}
			// SaveCsv is enabled whether or not the save worked, so the operator can retry by
			// hand.
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
			{
				this.SaveCsv.IsEnabled = true;
				this.txtNotify.Text = "The packing count has been reached.\r\nPlease Log in with a new LOT";
			}));
		}
		/// <summary>
		/// Returns false without creating a file when the table has no rows. The file is
		/// overwritten, not appended.
		/// </summary>
		private bool SaveDatatableToCsv(DataTable dataTable, string fileName)
		{
			bool result = false;
			if (dataTable.Rows.Count <= 0)
			{
				return result;
			}
			try
			{
				// SaveCsvProc runs on a worker thread, and the load-time preload task may still be
				// filling the table.
				lock (dataTable)
				using (StreamWriter streamWriter = new StreamWriter(fileName, false))
				{
					for (int i = 0; i < dataTable.Columns.Count; i++)
					{
						// Each DataColumn is written by its ToString, which here gives the column
						// name, so the first line is the header.
						streamWriter.Write(dataTable.Columns[i]);
						if (i < dataTable.Columns.Count - 1)
						{
							streamWriter.Write(",");
						}
					}
					streamWriter.Write(streamWriter.NewLine);
					foreach (DataRow dataRow in dataTable.Rows)
					{
						for (int j = 0; j < dataTable.Columns.Count; j++)
						{
							// A DBNull cell becomes an empty field between commas.
							if (!Convert.IsDBNull(dataRow[j]))
							{
								string value = dataRow[j].ToString();
								// A value that contains a comma is wrapped in double quotes. For
								// example, a,b is written as "a,b" so it stays one field.
								if (value.Contains(','))
								{
									value = string.Format("\"{0}\"", value);
									streamWriter.Write(value);
								}
								else
								{
									streamWriter.Write(value);
								}
							}
							if (j < dataTable.Columns.Count - 1)
							{
								streamWriter.Write(",");
							}
						}
						streamWriter.Write(streamWriter.NewLine);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Warn("Failed to save result! : " + ex.Message);
			}
			return result;
		}
		/// <summary>
		/// Returns 1 if some Packing2 row already has this serial, 0 if none does, and -1 if the
		/// connection or the query fails.
		/// </summary>
		private int CheckExistQuavilorSN(string strQuavilorSN)
		{
			int result = 0;
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection();
			sqlConnection.ConnectionString = connectionString;
			SqlCommand sqlCommand = new SqlCommand();
			sqlCommand.Connection = sqlConnection;
			sqlCommand.CommandText = "select * from Packing2 where Packing2_QUAVILOR_SN = @param1";
			sqlCommand.Parameters.AddWithValue("@param1", strQuavilorSN);
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
				result = -1;
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				try
				{
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						if (sqlDataReader.Read())
						{
							Logger.Instance.Info("동일한 quavilor SN 존재! : " + sqlCommand.CommandText);
							result = 1;
						}
						else
						{
							result = 0;
						}
					}
				}
				catch (Exception)
				{
					Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
					result = -1;
				}
				finally
				{
					sqlConnection.Close();
				}
			}
			return result;
		}
		/// <summary>
		/// Shows CheckPrintedForm for the current serial. It returns true only when the dialog
		/// returns true and the Packing2 insert succeeds.
		/// </summary>
		private bool CheckProcessLabel()
		{
			bool result = false;
			if (new CheckPrintedForm(this, this.QuavilorSN).ShowDialog() == true)
			{
				this.txtLabelScan.Text = "";
				this.txtLabelScan.Focus();
				this.txtNotify.Text = "";
				if (this.InsertUnitLabelToDB())
				{
					// The insert succeeded, so a count that failed (0 or -1) is taken as one more unit.
					int labelCount = this.GetLabelCount();
					// For example, if CurrentCount is 7 and GetLabelCount returns 0 or -1, the
					// count becomes 8. If it returns 9, the count becomes 9.
					this.CurrentCount = labelCount > 0 ? (uint)labelCount : this.CurrentCount + 1;
					this.txtCount.Text = this.CurrentCount.ToString();
					this.txtNotify.Text = "Save to DB complete. \r\nPlease scan the next label.";
					Logger.Instance.Info("Printed and Saved Unit box Label Count = " + this.txtCount.Text);
					this.txtLabelScan.Text = "";
					result = true;
				}
				else
				{
					this.txtNotify.Text = "Failed to save to DB!";
				}
			}
			else
			{
				this.txtNotify.Text = "Not saved!";
			}
			return result;
		}
		/// <summary>
		/// Inserts one Packing2 row for the current scan, using the fields set by ProcessLabelInput
		/// and the job order text boxes. It returns true only when ExecuteNonQuery completes.
		/// </summary>
		private bool InsertUnitLabelToDB()
		{
			bool result = false;
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection(connectionString);
			SqlCommand sqlCommand = new SqlCommand();
			sqlCommand.Connection = sqlConnection;
			sqlCommand.CommandText = "insert into Packing2(Packing2_Maker,Packing2_Operator,Packing2_Production_Date,Packing2_Line_No,Packing2_Lot_No,Packing2_Quantity, Packing2_Type,Packing2_SKU,Packing2_Serial_No, Packing2_MNID,Packing2_Color_No,Packing2_Qrcode,Packing2_Model,Packing2_QUAVILOR_SN,Packing2_CSV_File, Packing2_Scan, Packing2_Result, Packing2_Product_Label) values (@param1,@param2,@param3, @param4, @param5, @param6, @param7, @param8, @param9,@param10,@param11, @param12,@param13, @param14,@param15,@param16,@param17,@param18)";
			sqlCommand.Parameters.AddWithValue("@param1", "NORBEREX");
			sqlCommand.Parameters.AddWithValue("@param2", this.ID);
			// The en-US culture fixes the AM/PM designator of this 12-hour timestamp, so the
			// stored text does not depend on the machine's culture.
			sqlCommand.Parameters.AddWithValue("@param3", DateTime.Now.ToString("yyyy-MM-dd tt hh:mm:ss", CultureInfo.CreateSpecificCulture("en-US")));
			sqlCommand.Parameters.AddWithValue("@param4", this.LineNo);
			sqlCommand.Parameters.AddWithValue("@param5", this.LOT);
			// Quantity, type and CSV file name are taken from the text boxes that
			// GetJobOrderFromDB filled.
			sqlCommand.Parameters.AddWithValue("@param6", this.txtQuantity.Text);
			sqlCommand.Parameters.AddWithValue("@param7", this.txtType.Text);
			sqlCommand.Parameters.AddWithValue("@param8", this.SKU);
			sqlCommand.Parameters.AddWithValue("@param9", this.AmoSN);
			sqlCommand.Parameters.AddWithValue("@param10", this.EolData.ManufactureID);
			sqlCommand.Parameters.AddWithValue("@param11", this.EolData.EOLColorNo);
			sqlCommand.Parameters.AddWithValue("@param12", this.QRCode);
			sqlCommand.Parameters.AddWithValue("@param13", "EI-T7300");
			sqlCommand.Parameters.AddWithValue("@param14", this.QuavilorSN);
			sqlCommand.Parameters.AddWithValue("@param15", this.txtCsvFileName.Text);
			sqlCommand.Parameters.AddWithValue("@param16", "PASS");
			sqlCommand.Parameters.AddWithValue("@param17", "PASS");
			sqlCommand.Parameters.AddWithValue("@param18", this.ProcessLabel);
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
			}
			// If the open failed, ExecuteNonQuery throws on the closed connection. The catch logs
			// it and the method returns false.
			try
			{
				sqlCommand.ExecuteNonQuery();
				result = true;
			}
			catch (Exception ex)
			{
				Logger.Instance.Error("DB execute error : " + ex.Message);
			}
			finally
			{
				sqlConnection.Close();
			}
			return result;
		}
		/// <summary>
		/// Returns the number of Packing2 rows for this LOT. It returns -1 on a query error and 0
		/// when the connection fails.
		/// </summary>
		private int GetLabelCount()
		{
			int result = 0;
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection();
			sqlConnection.ConnectionString = connectionString;
			SqlCommand sqlCommand = new SqlCommand();
			sqlCommand.Connection = sqlConnection;
			sqlCommand.CommandText = string.Format("SELECT COUNT(CASE WHEN Packing2_Lot_No = @param1 THEN 1 END) FROM {0}", "Packing2");
			sqlCommand.Parameters.AddWithValue("@param1", this.LOT);
			try
			{
				sqlConnection.Open();
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex.Message + " :" + ex.HResult);
				// This touches a UI control directly, so GetLabelCount must run on the UI thread.
				this.txtNotify.Text = "Failed to open DB!";
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				try
				{
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						if (sqlDataReader.Read())
						{
							result = sqlDataReader.GetInt32(0);
						}
					}
				}
				catch (Exception)
				{
					BKMessageBox.ShowDialog("Failed to get data from DB. \r\nPlease check DB table or fields.");
					Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
					result = -1;
				}
				finally
				{
					sqlConnection.Close();
				}
			}
			return result;
		}
		/// <summary>
		/// Looks up an element named after the SKU under /Root in nation_code.xml. For example, SKU
		/// "ABC" is read from /Root/ABC. CODE must be present and non-empty, and TYPE must be
		/// present.
		/// </summary>
		private bool ReadNationCode(ref string nationCode, ref string nCodeType)
		{
			string path = Environment.CurrentDirectory + "\\Config\\nation_code.xml";
			if (File.Exists(path))
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(path);
				XmlNode xmlNode = xmlDocument.SelectSingleNode("/Root/" + this.SKU);
				if (xmlNode != null)
				{
					if (xmlNode["CODE"] == null)
					{
						Logger.Instance.Error("CODE 읽기 실패!");
						return false;
					}
					nationCode = xmlNode["CODE"].InnerText;
					if (nationCode == "")
					{
						Logger.Instance.Error("CODE 값이 없습니다!");
						return false;
					}
					if (xmlNode["TYPE"] == null)
					{
						Logger.Instance.Error("TYPE 읽기 실패!");
						return false;
					}
					// "EAN" becomes "BEN" and "UPC" becomes "BUN". Any other TYPE leaves nCodeType
					// as the caller passed it and still returns true.
					switch (xmlNode["TYPE"].InnerText)
					{
						case "EAN":
							nCodeType = "BEN";
							break;
						case "UPC":
							nCodeType = "BUN";
							break;
					}
				}
				else
				{
					Logger.Instance.Error(this.SKU + " 항목이 없습니다!");
					return false;
				}
				return true;
			}
			Logger.Instance.Error(path + " 파일이 없습니다!");
			return false;
		}
		/// <summary>
		/// Reads the unit.qr template and replaces every occurrence of each placeholder. The result
		/// is kept in QRCode for the print file and the insert.
		/// </summary>
		private void MakeQrCode(string manufacture, string colorNo, string amoSN, string modelName)
		{
			string path = Environment.CurrentDirectory + "\\Config\\unit.qr";
			using (StreamReader streamReader = new StreamReader(path))
			{
				string qrCode = streamReader.ReadToEnd();
				qrCode = qrCode.Replace("[MANUFACTUREID]", manufacture);
				qrCode = qrCode.Replace("[COLOR_NO]", colorNo);
				qrCode = qrCode.Replace("[AMO_SN]", amoSN);
				qrCode = qrCode.Replace("[MODEL_NAME]", modelName);
				this.QRCode = qrCode;
				Logger.Instance.Info("[Unit QrCode] : " + qrCode);
			}
		}
		/// <summary>
		/// Fills the UnitLabel.prn template and overwrites toPrnFile. RePrint later resends this
		/// same file.
		/// </summary>
		private void MakeUnitBoxPrn(string toPrnFile, string amoSN, string modelName, string quavilorSN, string nationCode, string nCodeType)
		{
			string path = Environment.CurrentDirectory + "\\Config\\UnitLabel.prn";
			using (StreamReader streamReader = new StreamReader(path))
			{
				string prn = streamReader.ReadToEnd();
				prn = prn.Replace("[QR_CODE]", this.QRCode);
				// The QR text is the last four characters of amoSN. For example, "AB123456" gives
				// "3456". Fewer than four characters makes Substring throw.
				prn = prn.Replace("[QR_TEXT]", amoSN.Substring(amoSN.Length - 4));
				prn = prn.Replace("[MODEL_NAME]", modelName);
				prn = prn.Replace("[SKU]", this.SKU);
				prn = prn.Replace("[DATE]", DateTime.Now.ToString("yyyy.MM.dd"));
				prn = prn.Replace("[CUSTOMER_SN]", quavilorSN);
				prn = prn.Replace("[NATION_CODE]", nationCode);
				prn = prn.Replace("[N_CODE_TYPE]", nCodeType);
				using (StreamWriter streamWriter = new StreamWriter(toPrnFile, false))
				{
					streamWriter.Write(prn);
				}
				Logger.Instance.Info(string.Format("[QR_TEXT] : {0}", amoSN.Substring(amoSN.Length - 4)));
				Logger.Instance.Info(string.Format("[MODEL_NAME] : {0}", modelName));
				Logger.Instance.Info(string.Format("[NATION_CODE] : {0}", nationCode));
				Logger.Instance.Info(string.Format("[N_CODE_TYPE] : {0}", nCodeType));
			}
		}
		/// <summary>
		/// Returns true only when the connection opens and no Packing2 row has this serial. In
		/// every other case errorMsg explains the failure.
		/// </summary>
		private bool CheckExistInPacking2(string strSN, ref string errorMsg)
		{
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection();
			sqlConnection.ConnectionString = connectionString;
			SqlCommand sqlCommand = new SqlCommand();
			sqlCommand.Connection = sqlConnection;
			sqlCommand.CommandText = "select * from Packing2 where Packing2_Serial_No = @param1";
			sqlCommand.Parameters.AddWithValue("@param1", strSN);
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				errorMsg = "Failed to open DB!";
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				try
				{
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						if (sqlDataReader.Read())
						{
							errorMsg = "This label has already been printed!";
						}
						else
						{
							return true;
						}
					}
				}
				catch (Exception)
				{
					errorMsg = "Failed to get data from DB. \r\nPlease check DB table or fields.";
					Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
				}
				finally
				{
					sqlConnection.Close();
				}
			}
			return false;
		}
		/// <summary>
		/// Runs EOL, BLE_TEST and UWB_TEST queries for the serial on one connection, each limited
		/// to rows flagged '1'. Only an EOL row with PASS sets the result to true. A BLE or UWB row
		/// that does not pass clears it. A missing BLE or UWB row does not change the result. When
		/// several checks fail, the last errorMsg set is the one returned.
		/// </summary>
		private bool CheckResult(string strSN, ref EOL_Data EolData, ref string publicKey, ref string errorMsg)
		{
			bool result = false;
			string connectionString = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}",
				this.dbConf.IP,
				this.dbConf.UserID,
				this.dbConf.Pwd,
				"DB_S-Tracker");
			SqlConnection sqlConnection = new SqlConnection();
			sqlConnection.ConnectionString = connectionString;
			try
			{
				sqlConnection.Open();
			}
			catch (Exception)
			{
				errorMsg = "Failed to open DB!";
				Logger.Instance.Error("DB connecting error : " + this.dbConf.IP);
			}
			if (sqlConnection.State == ConnectionState.Open)
			{
				SqlCommand sqlCommand = new SqlCommand();
				sqlCommand.Connection = sqlConnection;
				sqlCommand.CommandText = "select * from EOL WHERE EOL_Serial_No = @param1 and EOL_Last_Flag='1'";
				sqlCommand.Parameters.AddWithValue("@param1", strSN);
				try
				{
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						if (sqlDataReader.Read())
						{
							// Writes the EOL serial and result to the console as well as using
							// them below.
							Console.WriteLine(sqlDataReader["EOL_Serial_No"].ToString() + " " + sqlDataReader["EOL_Result"].ToString() + " ");
							if (sqlDataReader["EOL_Result"].ToString().Trim() == "PASS")
							{
								EolData.ManufactureID = sqlDataReader["EOL_NVC_Manufacture_ID"].ToString().Trim();
								EolData.ModelName = sqlDataReader["EOL_NVC_Model_Name"].ToString().Trim();
								EolData.EOLColorNo = sqlDataReader["EOL_NVC_Setup_ID"].ToString().Trim();
								result = true;
							}
							else
							{
								errorMsg = "EOL_Result is 'FAIL'!";
								result = false;
							}
						}
					}
				}
				catch (Exception)
				{
					errorMsg = "Failed to get EOL Result!";
					Logger.Instance.Error("DB execute error : " + sqlCommand.CommandText);
				}
				SqlCommand sqlCommand2 = new SqlCommand();
				sqlCommand2.Connection = sqlConnection;
				sqlCommand2.CommandText = "select * from BLE_TEST where BLE_Serial_No = @param1 and BLE_Last_Flag='1'";
				sqlCommand2.Parameters.AddWithValue("@param1", strSN);
				try
				{
					using (SqlDataReader sqlDataReader2 = sqlCommand2.ExecuteReader())
					{
						if (sqlDataReader2.Read())
						{
							if (sqlDataReader2["BLE_Result"].ToString().Trim() == "PASS")
							{
								// publicKey is set only when the BLE row passes. Otherwise it
								// keeps the value the caller passed in.
								publicKey = sqlDataReader2["BLE_ED25519_PublicKey_64"].ToString().Trim();
							}
							else
							{
								errorMsg = "BLE_Result is 'FAIL'!";
								result = false;
							}
						}
					}
				}
				catch (Exception)
				{
					errorMsg = "Failed to get BLE Result!";
					Logger.Instance.Error("DB execute error : " + sqlCommand2.CommandText);
				}
				SqlCommand sqlCommand3 = new SqlCommand();
				sqlCommand3.Connection = sqlConnection;
				sqlCommand3.CommandText = "select * from UWB_TEST WHERE UWB_Serial_No = @param1 and UWB_Last_Flag='1'";
				sqlCommand3.Parameters.AddWithValue("@param1", strSN);
				try
				{
					using (SqlDataReader sqlDataReader3 = sqlCommand3.ExecuteReader())
					{
						if (sqlDataReader3.Read())
						{
							if (sqlDataReader3["UWB_Result"].ToString().Trim() != "PASS")
							{
								errorMsg = "UWB_Result is 'FAIL'!";
								result = false;
							}
						}
					}
				}
				catch (Exception)
				{
					errorMsg = "Failed to get UWB Result!";
					Logger.Instance.Error("DB execute error : " + sqlCommand3.CommandText);
				}
				sqlConnection.Close();
			}
			Logger.Instance.Info(string.Format("EOL_NVC_Manufacture_ID: {0}, EOL_NVC_Model_Name : {1}, EOL_NVC_Setup_ID: {2}\r\nBLE_ED25519_PublicKey_64 :{3}",
				EolData.ManufactureID,
				EolData.ModelName,
				EolData.EOLColorNo,
				publicKey));
			return result;
		}
		/// <summary>
		/// Converts to a fixed five-character base-33 string. The alphabet holds the digits and the
		/// letters without I, O and U. Digits are stored least significant first and then reversed,
		/// so five digits cover 0 to 39135392. For example, 100 gives 100 % 33 = 1, leaving 3, and
		/// 3 % 33 = 3, leaving 0, so the result is "00031".
		/// </summary>
		public string DecimalToBase33(uint number)
		{
			char[] digits = new char[]
			{
				'0',
				'0',
				'0',
				'0',
				'0'
			};
			char[] alphabet = new char[]
			{
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'A',
				'B',
				'C',
				'D',
				'E',
				'F',
				'G',
				'H',
				'J',
				'K',
				'L',
				'M',
				'N',
				'P',
				'Q',
				'R',
				'S',
				'T',
				'V',
				'W',
				'X',
				'Y',
				'Z'
			};
			int index = 0;
			uint rest = number;
			// The loop writes at least one digit, so 0 becomes "00000".
			for (;;)
			{
				digits[index] = alphabet[rest % 33u];
				rest /= 33u;
				if (rest == 0u)
				{
					break;
				}
				index++;
			}
			string result = "";
			for (int i = 4; i >= 0; i--)
			{
				result += digits[i];
			}
			return result;
		}
		/// <summary>
		/// The inverse of DecimalToBase33. The input is upper-cased, right-aligned into five slots
		/// padded with '0', and each digit's alphabet index is multiplied by 33 to the power of its
		/// position. For example, "31" becomes "00031", which gives 3 × 33 + 1 = 100.
		/// </summary>
		public uint Base33ToDecimal(string strBase33)
		{
			string alphabet = "0123456789ABCDEFGHJKLMNPQRSTVWXYZ";
			uint result = 0u;
			char[] digits = new char[]
			{
				'0',
				'0',
				'0',
				'0',
				'0'
			};
			char[] input = strBase33.ToUpper().ToCharArray();
			int shift = 0;
			int pos = input.Length - 1;
			while (pos >= 0)
			{
				digits[4 - shift] = input[pos];
				pos--;
				shift++;
			}
			int power = 4;
			for (int i = 0; i < digits.Length; i++)
			{
				uint value = (uint)alphabet.IndexOf(digits[i]);
				// A zero digit skips the multiplication because its contribution stays 0.
				if (value != 0u)
				{
					for (int j = 0; j < power; j++)
					{
						value *= 33u;
					}
				}
				result += value;
				power--;
			}
			return result;
		}
		/// <summary>
		/// Sends the command to cmd.exe through standard input, then reads all output before
		/// waiting for the process to exit. The calling thread, often the UI thread, blocks until
		/// the command finishes.
		/// </summary>
		private void RunCmd(string cmd)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			Process process = new Process();
			processStartInfo.FileName = "cmd.exe";
			processStartInfo.CreateNoWindow = true;
			processStartInfo.UseShellExecute = false;
			processStartInfo.RedirectStandardInput = true;
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.RedirectStandardError = true;
			process.StartInfo = processStartInfo;
			process.Start();
			process.StandardInput.WriteLine(cmd);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			process.Close();
			Logger.Instance.Info(cmd);
			Logger.Instance.Info(output);
		}
		/// <summary>
		/// Copies the file to LPT1, which Window_Loaded mapped to the ZD share with net use.
		/// </summary>
		public void PrintPrn(string targetFile)
		{
			this.RunCmd("copy \"" + targetFile + "\" LPT1");
		}
		/// <summary>
		/// Resends the last generated print file without checking or storing anything in the
		/// database.
		/// </summary>
		private void RePrint_Click(object sender, RoutedEventArgs e)
		{
			this.PrintPrn(this.ToPrintFile);
		}
		private void GetYearCode()
		{
		}
		/// <summary>
		/// Runs on the UI thread and uses the same path as SaveCsvProc, but does not create the
		/// CSVs folder first.
		/// </summary>
		private void SaveCsv_Click(object sender, RoutedEventArgs e)
		{
			string fileName = string.Format(Environment.CurrentDirectory + "\\CSVs\\{0}", this.txtCsvFileName.Text);
			if (this.SaveDatatableToCsv(this.UnitLabelTable, fileName))
			{
				this.txtNotify.Text = "The csv file has been saved.";
				return;
			}
			BKMessageBox.ShowDialog("Failed to save csv file!");
		}
		/// <summary>
		/// When maximized, the border thickness is set to 8 and the restore button replaces the
		/// maximize button. Any other state reverses this.
		/// </summary>
		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (base.WindowState == WindowState.Maximized)
			{
				this.MainWindowBorder.BorderThickness = new Thickness(8.0);
				this.RestoreButton.Visibility = Visibility.Visible;
				this.MaximizeButton.Visibility = Visibility.Collapsed;
				return;
			}
			this.MainWindowBorder.BorderThickness = new Thickness(0.0);
			this.RestoreButton.Visibility = Visibility.Collapsed;
			this.MaximizeButton.Visibility = Visibility.Visible;
		}
		/// <summary>
		/// Every bound window command is always allowed to run.
		/// </summary>
		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		private void CommandBinding_Minimize(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MinimizeWindow(this);
		}
		private void CommandBinding_Maximize(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MaximizeWindow(this);
		}
		private void CommandBinding_Restore(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.RestoreWindow(this);
		}
		private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}
		private void Option_Click(object sender, RoutedEventArgs e)
		{
			new OptionForm(this).ShowDialog();
		}
		private void Exit_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}
		private void Window_Closing(object sender, CancelEventArgs e)
		{
		}
	}
}
