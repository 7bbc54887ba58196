/*
 * Static helpers that the rest of the program calls through ssFunctions. Most database helpers run
 * on the shared connection ssApp.oApp.oDbEngine.oConnection and name objects in the admin database
 * held in ssApp.oApp.cAdminDbName. Calls that use ExecuteScalar or ExecuteNonQuery therefore need
 * that connection already open. Serial numbers and record codes all come from the GetNewSerial
 * procedure through GetSerial, which GetNewUniqueSerial, GetNewUniqueKey and GetNewSubcd build on,
 * optionally inside a caller's transaction. Key data and options are read through SQL functions,
 * and the licence checks compare stored expiry dates with the server date from GetServerDt. The
 * remaining members are standalone utilities for quoting, SQL date text, web requests, XML
 * signing, culture setup, status panel layout and upload checks.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Net;

using System.Collections.Specialized;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Drawing;

namespace garvaNor
{
	public static class ssFunctions
	{
		#region pInvokes
		/// <summary>
		/// Native download entry point, called only by the bool URLDownloadToFile wrapper below
		/// with zero for caller, reserved and callback. The wrapper treats a non-zero returned code
		/// as failure and otherwise judges success by whether the file exists.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Urlmon.dll", EntryPoint = "URLDownloadToFile")]
		public static extern int URLDownloadToFile(
			int pCaller,
			string szURL,
			string szFileName,
			int dwReserved,
			int lpfnCB);
		#endregion

		#region database and sql statements

		/// <summary>
		/// Builds an ssDataFilter from the table name, an optional column list and the where text,
		/// then lets the filter run the query. cColumns must not be null because Trim is called on
		/// it. A blank list leaves the filter's own column setting in place.
		/// </summary>
		public static ssDataTable getDataTable(string tableName, string cWhere, string cColumns = "")
		{
			ssDataFilter df = new ssDataFilter();
			if (!string.IsNullOrEmpty(cColumns.Trim()))
				df.Columns = cColumns;

			df.TableName = tableName;
			df.AddWhere(cWhere);

			return df.getDataTable(true);
		}
		/// <summary>
		/// Same as the overload above, but hands the parameter dictionary to the filter so the
		/// where text can use named placeholders.
		/// </summary>
		public static ssDataTable getDataTable(string tableName, string cWhere, Dictionary<string, object> parameters, string cColumns = "")
		{
			ssDataFilter df = new ssDataFilter();
			if (!string.IsNullOrEmpty(cColumns.Trim()))
				df.Columns = cColumns;

			df.TableName = tableName;
			df.AddWhere(cWhere);

			return df.getDataTable(parameters, true);
		}

		public static ssDataTable getDataTable(string tableName, ssDataFilter df)
		{
			df.TableName = tableName;
			return df.getDataTable(true);
		}

		/// <summary>Text of the code in the dropdown master list of the type.</summary>
		public static string getDescription(string cType, string cCode)
		{
			return ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssApp.oApp.cAdminDbName + "..dropdownmaster", "text", "name=@name and value=@value", new Dictionary<string, object>() { { "@name", cType }, { "@value", cCode } });
		}

		/// <summary>Adds a log row (name/value pairs, stamped with LWDATE) to the table.</summary>
		public static void addLWData(DbEngineMssql db, string cTable, params string[] aNameValues)
		{
			SqlCommand cmd = new SqlCommand("", db.oConnection);
			string cNames = "LWDATE", cValues = "getdate()";
			for (int i = 0; i + 1 < aNameValues.Length; i += 2)
			{
				cNames += "," + aNameValues[i]; cValues += ",@p" + i;
				cmd.Parameters.AddWithValue("@p" + i, aNameValues[i + 1] ?? "");
			}
			cmd.CommandText = "INSERT INTO " + cTable + " (" + cNames + ") VALUES (" + cValues + ")";
			if (db.oConnection.State == ConnectionState.Closed) db.oConnection.Open();
			cmd.ExecuteNonQuery();
		}

		/// <summary>Runs an UPDATE/INSERT/DELETE text on the application's connection; true when it touched a row.</summary>
		public static bool UpdateData(string cSql)
		{
			SqlConnection cn = ssApp.oApp.oDbEngine.oConnection;
			if (cn.State == ConnectionState.Closed) cn.Open();
			return SqlHelper.ExecuteNonQuery(cn, CommandType.Text, cSql) > 0;
		}

		//Return SqlDataTable
		public static DataTable getDataTable(string cSql)
		{
			// Runs the text as given, with no parameters. Fill opens the shared connection if it
			// is closed and closes it again, leaving it as it was found.
			SqlDataAdapter sda = new SqlDataAdapter(cSql, ssApp.oApp.oDbEngine.oConnection);
			DataTable dt = new DataTable();
			sda.Fill(dt);
			return dt;
		}

		public static DataTable getDataTable(string cSql, Dictionary<string, object> parameters)
		{
			// Each dictionary entry becomes one command parameter named by its key, so the keys
			// must match the placeholders in cSql, including the @ sign.
			using (SqlCommand cmd = new SqlCommand(cSql, ssApp.oApp.oDbEngine.oConnection))
			{
				if (parameters != null)
				{
					foreach (var keyValue in parameters)
					{
						// A ready-made SqlParameter keeps its type and size but is renamed to the
						// dictionary key. This is why getVarcharParam can give its placeholder
						// name and the key still wins.
						var param = keyValue.Value as SqlParameter;
						if (param != null)
						{
							param.ParameterName = keyValue.Key;
							cmd.Parameters.Add(param);
						}
						else
						{
							// Plain values get their SQL type inferred from their .NET type by
							// AddWithValue.
							cmd.Parameters.AddWithValue(keyValue.Key, keyValue.Value);
						}
					}
				}

				SqlDataAdapter sda = new SqlDataAdapter(cmd);
				DataTable dt = new DataTable();
				sda.Fill(dt);

				return dt;
			}
		}

		//Returns SQL convertible date string.
		public static string sqlDate(DateTime date)
		{
			// Produces the quoted text 'yyyy-MM-dd' for direct use inside SQL statements. It uses
			// the invariant digit pattern, so the server reads it the same way regardless of its
			// language setting.
			return qt(date.ToString("yyyy-MM-dd"), "'");
		}

		//Returns SQL convertible date string.
		public static string sqlDate(string stringDate)
		{
			// Text that ssEmpty treats as empty falls back to the default date built here, so
			// callers always get a quoted date and never a blank.
			DateTime date = DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", null);	// Default date
			if (!stringDate.ssEmpty())
			{
				try
				{
					date = DateTime.ParseExact(stringDate, "dd/MM/yyyy", null);
				}
				catch (Exception)
				{
					// A four-digit year is tried first. Only if that fails is a two-digit year
					// tried. If both fail, the second ParseExact throws FormatException to the
					// caller. A null provider means the current culture decides how two-digit
					// years are mapped.
					date = DateTime.ParseExact(stringDate, "dd/MM/yy", null);
				}
			}

			return sqlDate(date);
		}

		public static string sqlDateTime(DateTime dateTime)
		{
			// Uses the 24-hour HH pattern, so afternoon times keep their hour in the SQL text.
			return qt(dateTime.ToString("yyyy-MM-dd HH:mm:ss"), "'");
		}

		public static string sqlDateTime(string stringDateTime)
		{
			DateTime date = DateTime.ParseExact("01/01/1900 00:00:00", "dd/MM/yyyy HH:mm:ss", null); // Default date
			if (!stringDateTime.ssEmpty())
			{
				// The input must use the 12-hour clock with an AM/PM designator, and there is no
				// fallback here. Text in 24-hour form therefore throws FormatException.
				date = DateTime.ParseExact(stringDateTime, "dd/MM/yyyy hh:mm:ss tt", null);
			}

			return sqlDateTime(date);
		}
		#endregion

		#region member functions simulation in fox
		//Quote string
		public static string qt(string cStr, string cQuoteWith = "'")
		{
			// A two-character quote argument is split into an opening and a closing mark, so
			// qt("x", "[]") gives "[x]". A one-character argument is used on both sides, so
			// qt("x") gives 'x'. The string itself is inserted unchanged.
			string cEndQuote = cQuoteWith;
			if (cQuoteWith.Length == 2)
			{
				cEndQuote = cQuoteWith.Substring(1, 1);
				cQuoteWith = cQuoteWith.Substring(0, 1);
			}

			return cQuoteWith + cStr + cEndQuote;
		}

		public static int Occurs(string cSearchExpression, string cExpressionSearched)
		{
			// The first argument is used as a regular expression pattern, not as literal text, so
			// characters such as a dot or a parenthesis act as pattern syntax. Matching ignores
			// case, so Occurs("a", "Banana") returns 3.
			return System.Text.RegularExpressions.Regex.Matches(cExpressionSearched, cSearchExpression, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Count;
		}

		//Check whether search expr exists in comma separated list,char list or sql in ( ,, )
		public static bool InCommaList(this string cSearchExpression, string cExpressionSearched, char cDelimiter = ',')
		{
			// Both the searched list and the search value are upper-cased and trimmed, so matching
			// ignores case. For example, InCommaList("AB", "x, ab") and InCommaList("ab", "ab")
			// are both true.
			return Array.Exists(cExpressionSearched.ToUpper().Split(cDelimiter), element => element.Trim() == cSearchExpression.Trim().ToUpper());
		}

		public static bool YesNo(string cMessage, string cCaption)
		{
			// Semicolons mark line breaks, so "Save?;Changes will be lost" shows as two lines. The
			// method returns true only when the user picks Yes.
			string[] cMsgs = cMessage.Split(';');
			cMessage = string.Empty;
			foreach (string cMsg in cMsgs)
				cMessage = cMessage + cMsg + Environment.NewLine;

			return (MessageBox.Show(cMessage, cCaption, MessageBoxButtons.YesNo) == DialogResult.Yes);
		}

		//Extract string in between delimiter pairs
		public static string StringExtract(string cSearchString, string cBeginDelim, string cEndDelim = null, int nOccurance = 1)
		{
			// Each loop pass skips past the next begin delimiter and takes the text up to the
			// following end delimiter. It then keeps the remainder starting at that end delimiter.
			// For StringExtract("a[b]c[d]", "[", "]", 2), pass one yields "b" and pass two yields
			// "d".
			string m = cSearchString;
			string sRet = "";
			int nBegin = 0;
			if (string.IsNullOrEmpty(cEndDelim))
				cEndDelim = cBeginDelim;

			// When both delimiters are the same, the leftover end delimiter is found again as the
			// next begin. So StringExtract("'a'b'c'", "'", null, 2) returns "b". A count below 1
			// skips the loop entirely.
			for (int i = 1; i <= nOccurance; i++)
			{
				nBegin = m.IndexOf(cBeginDelim);
				if (nBegin < 0)
					return "";
				nBegin += cBeginDelim.Length;

				m = m.Substring(nBegin);
				nBegin = m.IndexOf(cEndDelim);
				if (nBegin < 0)
					return "";

				sRet = m.Substring(0, nBegin);
				m = m.Substring(nBegin);
			}
			return sRet;
		}

		//Creates primary key in .NET datatable.
		public static void CreateDataTablePrimaryKey(DataTable dataTable, string cIndexColumns)
		{
			// Column names are separated by commas and trimmed, and they must exist in the table.
			// Setting PrimaryKey adds a unique constraint, so the existing rows must already be
			// unique and non-null on those columns.
			string[] cKeys = cIndexColumns.Split(',');
			DataColumn[] key = new DataColumn[cKeys.Length];
			for (int i = 0; i <= cKeys.Length - 1; i++)
			{
				key[i] = dataTable.Columns[cKeys[i].Trim()];
			}

			dataTable.PrimaryKey = key;
		}


		//Converts xml to dataset
		public static DataTable Xml2DataTable(string cXml, short XmlType = 1)
		{
			// XmlType 1 treats cXml as a file path or URL to read. Any other value parses it as
			// XML text. Only the first table that ReadXml infers is returned, so XML that yields
			// no tables fails on Tables[0].
			try
			{
				DataSet ds = new DataSet();
				if (XmlType == ssConstants.XmlFile)//If source is file
					ds.ReadXml(cXml);
				else//if source is string
					ds.ReadXml(new StringReader(cXml));
				return ds.Tables[0];
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		//Converts xml to Dataset
		public static DataSet Xml2DataSet(string cXml, short XmlType = 1)
		{
			try
			{
				// Same two input modes as Xml2DataTable, but returns every inferred table.
				DataSet ds = new DataSet();
				if (XmlType == ssConstants.XmlFile)//If source is file
					ds.ReadXml(cXml);
				else//if source is string
					ds.ReadXml(new StringReader(cXml));
				return ds;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		#endregion

		#region Application functions
		public static List<string> GetComputersOnNetwork()
		{
			List<string> nodes = new List<string>();
			// Under the WinNT provider, the root's children are domains or workgroups and their
			// children are the machines. Entries named Schema are skipped so that only machine
			// names are collected.
			using (DirectoryEntry root = new DirectoryEntry("WinNT:"))
			{
				foreach (DirectoryEntry folder in root.Children)
					foreach (DirectoryEntry computer in folder.Children)
						if (computer.Name != "Schema") nodes.Add(computer.Name);
				return nodes;
			}
		}

		public static StringCollection GetNetworkSqlServers()
		{
			// Runs osql -L through a hidden command prompt and captures both output streams. Any
			// text on the error stream is raised as an exception.
			Process p = new Process { StartInfo = { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true, FileName = @"cmd.exe", Arguments = "/c osql -L" } };
			p.Start();
			string output = p.StandardOutput.ReadToEnd();
			string error = p.StandardError.ReadToEnd();
			p.Close();
			p.Dispose();

			if (error != "") throw new Exception(error);
			StringCollection comps = new StringCollection();
			// Spaces are stripped, and the text is split on either CR or LF because the string
			// becomes a character array. Blank pieces and any piece containing a colon, such as
			// the list header, are dropped.
			string[] servers = output.Replace(" ", "").Split("\r\n".ToArray()).Where(s => s != "" && s != " " && !s.Contains(":")).ToArray();
			comps.AddRange(servers);
			return comps;
		}

		/// <summary>
		/// A blank user id restores both the default user and the default password, so a password
		/// passed with an empty user is discarded.
		/// </summary>
		public static string GetConnectionString(ssEnums.ConnectionType cnnType, string cServer, ssEnums.AuthenticationType authType, string cAppName = "", string cUserID = "sh_users", string cPassword = "<password>", string cDatabaseName = "")
		{
			string cRet = "";
			if (cUserID == "")
			{
				cUserID = "sh_users";
				cPassword = "<password>";
			}
			switch (cnnType)
			{
				// Only this branch produces text. Multiple active result sets are always enabled,
				// and Windows authentication leaves the user and password out entirely.
				case ssEnums.ConnectionType.SqlConnection:
					SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
					if (!string.IsNullOrWhiteSpace(cAppName))
						builder.ApplicationName = cAppName.Trim();
					builder.DataSource = cServer;
					if (cDatabaseName != "")
						builder.InitialCatalog = cDatabaseName;

					if (authType == ssEnums.AuthenticationType.WindowAuthentication)
						builder.IntegratedSecurity = true;
					else
					{
						builder.UserID = cUserID;
						builder.Password = cPassword;
					}
					builder.MultipleActiveResultSets = true;
					cRet = builder.ConnectionString;

					break;
				case ssEnums.ConnectionType.OleDb:
					System.Data.OleDb.OleDbConnectionStringBuilder o = new System.Data.OleDb.OleDbConnectionStringBuilder();
					break;
				case ssEnums.ConnectionType.Odbc:
					System.Data.Odbc.OdbcConnectionStringBuilder oo = new System.Data.Odbc.OdbcConnectionStringBuilder();
					break;
			}

			return cRet;
		}

		public static string GetXmlAttrNameFromEnumValue(Type oEnumType, object oEnum)
		{
			string cRet;
			// oEnum may be the enum value itself or its name or number as text, because it is
			// parsed from its ToString. The matching field must carry an XmlEnum attribute, or
			// indexing [0] throws. The attribute's Name is the text XML serialisation writes for
			// that value.
			var cEnumValue = (Enum)Enum.Parse(oEnumType, oEnum.ToString());
			XmlEnumAttribute cAttribute = (XmlEnumAttribute)oEnumType.GetField(Enum.GetName(oEnumType, cEnumValue)).GetCustomAttributes(typeof(XmlEnumAttribute), false)[0];
			cRet = cAttribute.Name;

			return cRet;
		}

		public static SqlParameter getVarcharParam(string value, int size = -1)
		{
			// Gives the parameter a placeholder name, which getDataTable replaces with the
			// dictionary key.
			return ssFunctions.getVarcharParam("paramName", value, size);
		}

		public static SqlParameter getVarcharParam(string name, string value, int size = -1)
		{
			// A size of -1 with VarChar means the max length. A null value is sent as DBNull.Value
			// so the parameter is still supplied.
			var returnObject = new SqlParameter()
			{
				ParameterName = name,
				SqlDbType = SqlDbType.VarChar,
				Size = size,
				Value = (object)value ?? DBNull.Value
			};

			return returnObject;
		}

		#endregion

		public static string GetServerDateTimeFox(bool GetOnlyDate = false)
		{
			string cRet;
			// Starts from the local clock so a string is always returned, then replaces it with
			// the server time formatted without milliseconds. With GetOnlyDate the time part reads
			// 00:00:00.
			cRet = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			try
			{
				cRet = GetServerDt(GetOnlyDate).ToString("yyyy-MM-dd HH:mm:ss");
			}
			catch
			{ }
			return cRet;
		}

		public static string GetServerDateTime(bool GetOnlyDate = false)
		{
			// Same as GetServerDateTimeFox but keeps milliseconds. The licence checks parse this
			// string back with Convert.ToDateTime.
			string cRet = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			try
			{
				cRet = GetServerDt(GetOnlyDate).ToString("yyyy-MM-dd HH:mm:ss.fff"); // HH for 24 hrs clock, hh for 12
			}
			catch
			{ }
			return cRet;
		}

		public static DateTime GetServerDt(bool GetOnlyDate = false)
		{
			DateTime cRet = DateTime.Now;
			string cCmd = "SELECT GETDATE()";
			try
			{
				SqlConnection cnn = ssApp.oApp.oDbEngine.oConnection;
				if (GetOnlyDate)
					cCmd = "SELECT DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE()))";

				SqlCommand cmd = new SqlCommand(cCmd, cnn);
				// Any failure, such as a closed connection, is swallowed and leaves the full local
				// DateTime.Now. In that case the time part remains even when only the date was
				// requested.
				cRet = Convert.ToDateTime(cmd.ExecuteScalar());
			}
			catch
			{ }
			return cRet;
		}

		/// <summary>
		/// cStatusStyle holds four digits that switch on, in order, the top-left, top-middle and
		/// top-right memo boxes and the bottom browser. Any non-zero digit counts as on, and a
		/// non-digit makes int.Parse throw. All four controls are always created and added,
		/// starting at 0x0 size, and only the enabled ones are laid out.
		/// </summary>
		public static void CreateStatusControls(Control StatusContainer, string cStatusStyle = "1111")
		{
			//This controls will be on every form
			ssMemoEdit txtTopLeft = new ssMemoEdit();
			// The control is added to the container before its font is set, because Parent is
			// assigned by Controls.Add and the next lines read Parent.Font and later Parent's
			// size.
			StatusContainer.Controls.Add(txtTopLeft);
			txtTopLeft.Name = "txtTopLeft";
			txtTopLeft.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
			txtTopLeft.Font = txtTopLeft.Parent.Font;
			txtTopLeft.ReadOnly = true;
			txtTopLeft.Properties.ScrollBars = ScrollBars.None;
			txtTopLeft.Size = new Size(0, 0);
			txtTopLeft.Location = new System.Drawing.Point(0, 0);

			ssMemoEdit txtTopMiddle = new ssMemoEdit();
			StatusContainer.Controls.Add(txtTopMiddle);
			txtTopMiddle.Name = "txtTopMiddle";
			txtTopMiddle.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
			txtTopMiddle.Font = txtTopMiddle.Parent.Font;
			txtTopMiddle.ReadOnly = true;
			txtTopMiddle.Properties.ScrollBars = ScrollBars.None;
			txtTopMiddle.Size = new Size(0, 0);
			txtTopMiddle.Location = new System.Drawing.Point(0, 0);

			ssMemoEdit txtTopRight = new ssMemoEdit();
			StatusContainer.Controls.Add(txtTopRight);
			txtTopRight.Name = "txtTopRight";
			txtTopRight.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
			txtTopRight.Font = txtTopRight.Parent.Font;
			txtTopRight.ReadOnly = true;
			txtTopRight.Properties.ScrollBars = ScrollBars.None;
			txtTopRight.Size = new Size(0, 0);
			txtTopRight.Location = new System.Drawing.Point(0, 0);

			ssWebBrowser txtBottom = new ssWebBrowser();
			StatusContainer.Controls.Add(txtBottom);
			txtBottom.Name = "txtBottom";
			txtBottom.IsWebBrowserContextMenuEnabled = false;
			txtBottom.Size = new Size(0, 0);
			txtBottom.Location = new System.Drawing.Point(0, 0);

			var topLeft = System.Convert.ToBoolean(int.Parse(cStatusStyle.Substring(0, 1)));
			var topMiddle = System.Convert.ToBoolean(int.Parse(cStatusStyle.Substring(1, 1)));
			var topRight = System.Convert.ToBoolean(int.Parse(cStatusStyle.Substring(2, 1)));
			var bottomOnly = System.Convert.ToBoolean(int.Parse(cStatusStyle.Substring(3, 1)));
			if (bottomOnly)
			{
				txtBottom.Width = txtBottom.Parent.Width;
				if (topLeft || topMiddle || topRight)
				{
					// Integer division is used. With a parent 200 high, the browser starts at 50
					// and is 150 high, leaving the top quarter for the memo boxes.
					txtBottom.Height = txtBottom.Parent.Height / 4 * 3;
					txtBottom.Location = new System.Drawing.Point(0, txtBottom.Parent.Height / 4);
				}
				else
					txtBottom.Height = txtBottom.Parent.Height;
				// All four edges are anchored so each box stretches with the container when it is
				// resized.
				txtBottom.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
							| AnchorStyles.Left)
							| AnchorStyles.Right));
			}

			if (topLeft == true)
			{
				txtTopLeft.Location = new System.Drawing.Point(0, 0);
				// The top band is split into thirds, halves or the full width depending on how
				// many of the three top boxes are on. With a parent 300 wide and all three on, the
				// boxes span 0–100, 100–200 and 200–300.
				if (topMiddle == true && topRight == true)
					txtTopLeft.Width = txtTopLeft.Parent.Width / 3;
				else if (topMiddle == true || topRight == true)
					txtTopLeft.Width = txtTopLeft.Parent.Width / 2;
				else
					txtTopLeft.Width = txtTopLeft.Parent.Width;
				txtTopLeft.Height = txtTopLeft.Parent.Height / 4;
				txtTopLeft.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
								| AnchorStyles.Left)
								| AnchorStyles.Right));
			}

			if (topMiddle == true)
			{
				// The box is placed at the left box's right edge. When the left box is off, that
				// box is still 0x0 at the origin, so the position is 0 either way.
				txtTopMiddle.Location = new System.Drawing.Point(txtTopLeft.Right, 0);
				if (topLeft == true && topRight == true)
					txtTopMiddle.Width = txtTopMiddle.Parent.Width / 3;
				else if (topLeft == true || topRight == true)
				{
					if (topLeft == false)
						txtTopMiddle.Location = new System.Drawing.Point(0, 0);
					txtTopMiddle.Width = txtTopMiddle.Parent.Width / 2;
				}
				else
					txtTopMiddle.Width = txtTopMiddle.Parent.Width;
				txtTopMiddle.Height = txtTopMiddle.Parent.Height / 4;
				txtTopMiddle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
								| AnchorStyles.Left)
								| AnchorStyles.Right));
			}

			if (topRight == true)
			{
				if (topLeft == true && topMiddle == true)
				{
					// Placed after the middle box when all three top boxes are shown.
					txtTopRight.Location = new System.Drawing.Point(txtTopMiddle.Right, 0);
					txtTopRight.Width = txtTopRight.Parent.Width / 3;
				}
				else if (topLeft == true || topMiddle == true)
				{
					if (topMiddle == false)
						txtTopRight.Location = new System.Drawing.Point(txtTopLeft.Right, 0);
					else
						txtTopRight.Location = new System.Drawing.Point(txtTopMiddle.Right, 0);
					txtTopRight.Width = txtTopRight.Parent.Width / 2;
				}
				else
					txtTopRight.Width = txtTopRight.Parent.Width;
				txtTopRight.Height = txtTopRight.Parent.Height / 4;
				txtTopRight.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
								| AnchorStyles.Left)
								| AnchorStyles.Right));
			}
		}

		public static String GetUrlResponse(String cRequestUrl, String cUserName = "", String cPassword = "", Int32 nRequestTimeout = -1, ssEnums.WebResponseType webResponseType = ssEnums.WebResponseType.ResponseStream)
		{
			// The https check is case-sensitive. Both ServicePointManager settings apply to the
			// whole application domain, so they stay in force for every later request, including
			// POSTs.
			if (cRequestUrl.StartsWith("https"))
			{

				//This line is usefull for consuming https protocol.
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			}
			// Replaces the process-wide certificate callback on every call. The callback accepts a
			// server certificate only when it reports no policy errors.
			ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);

			String cRetVal = "";
			try
			{
				WebRequest webRequest = HttpWebRequest.Create(new Uri(cRequestUrl));

				// Credentials are attached only when both the user name and the password are
				// non-blank.
				if (cUserName != "" && cPassword != "")
				{
					webRequest.Credentials = new NetworkCredential(cUserName, cPassword);
				}
				// The default of -1 is Timeout.Infinite, so the request waits without limit.
				webRequest.Timeout = nRequestTimeout;
				webRequest.Method = "GET";
				using (WebResponse webresponse = webRequest.GetResponse())
				{
					// ResponseStatus returns the status description text. ResponseStream returns
					// the body decoded as UTF-8.
					if (webResponseType == ssEnums.WebResponseType.ResponseStatus)
						cRetVal = ((HttpWebResponse)webresponse).StatusDescription;
					else if (webResponseType == ssEnums.WebResponseType.ResponseStream)
					{
						Stream dataStream;
						dataStream = webresponse.GetResponseStream();
						using (StreamReader sr = new StreamReader(dataStream, System.Text.Encoding.UTF8))
						{
							//Read the content.
							cRetVal = sr.ReadToEnd();
						}
					}
					webresponse.Close();
				}
			}
			catch (Exception e)
			{
				// Every failure returns the exception message in place of a body. GetResponse
				// throws WebException for error statuses, so those also come back as message text
				// and never as a body.
				cRetVal = e.Message;
			}
			return cRetVal;
		}

		/// <summary>
		/// POST overload that sends cPostContent as XML. It does not touch the security protocol
		/// setting, so it uses whatever the domain currently holds, which the GET overload may
		/// already have set.
		/// </summary>
		public static String GetUrlResponse(String cRequestUrl, String cPostContent, String cUserName = "", String cPassword = "", Int32 nRequestTimeout = -1, ssEnums.WebResponseType webResponseType = ssEnums.WebResponseType.ResponseStream)
		{
			ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);

			String cRetVal = "";
			try
			{
				WebRequest webRequest = HttpWebRequest.Create(new Uri(cRequestUrl));

				if (cUserName != "" && cPassword != "")
				{
					webRequest.Credentials = new NetworkCredential(cUserName, cPassword);
				}
				webRequest.Timeout = nRequestTimeout;
				webRequest.Method = "POST";
				webRequest.ContentType = "Application/XML";
				byte[] RequestBytes = System.Text.Encoding.UTF8.GetBytes(cPostContent);
				// ContentLength must be set before GetRequestStream opens the body stream. The
				// stream is closed by the using block before GetResponse is called.
				webRequest.ContentLength = RequestBytes.Length;

				using (Stream requestStream = webRequest.GetRequestStream())
				{
					requestStream.Write(RequestBytes, 0, RequestBytes.Length);
				}

				using (WebResponse webresponse = webRequest.GetResponse())
				{
					if (webResponseType == ssEnums.WebResponseType.ResponseStatus)
						cRetVal = ((HttpWebResponse)webresponse).StatusDescription;
					else if (webResponseType == ssEnums.WebResponseType.ResponseStream)
					{
						Stream dataStream;
						dataStream = webresponse.GetResponseStream();
						using (StreamReader sr = new StreamReader(dataStream, System.Text.Encoding.UTF8))
						{
							//Read the content.
							cRetVal = sr.ReadToEnd();
						}
					}
				}

			}
			catch (Exception e)
			{
				cRetVal = e.Message;
			}
			return cRetVal;
		}

		/// <summary>
		/// Certificate callback installed by both GetUrlResponse overloads. It returns true only
		/// when sslPolicyErrors is None.
		/// </summary>
		public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
			{
				return true;
			}

			return false;
		}


		public static String GetKeyData(String cDatabase, SqlConnection cnnData, String cDataKey)
		{
			String cRetVal = "";
			// The database name is placed into the SQL text, while the key is passed as a
			// parameter. The company and user arguments are fixed to blank and 0.
			String cCommandText = "SELECT " + cDatabase + ".dbo.GetKeyData(@cDataKey,'',0)";
			SqlCommand cmd = new SqlCommand(cCommandText, cnnData);
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue("@cDataKey", cDataKey);
			// A SQL NULL comes back as DBNull, whose ToString gives an empty string. The trimmed
			// text is returned.
			cRetVal = cmd.ExecuteScalar().ToString().Trim();
			return cRetVal;
		}

		public static String GetKeyData(String cDataKey, String cCo = "", Int32 nUserId = 0)
		{
			String cRetVal = "";
			String cCommandText = "SELECT " + ssApp.oApp.cAdminDbName + ".dbo.GetKeyData(@cDataKey,@cCo,@nUserId)";
			SqlCommand cmd = new SqlCommand(cCommandText, ssApp.oApp.oDbEngine.oConnection);
			cmd.CommandType = CommandType.Text;
			// Raised from the 30-second default to 120 seconds.
			cmd.CommandTimeout = 120; // second // To avoid timeout exception when sqlcache is call as its add trr0qvops record at moment 
			cmd.Parameters.AddWithValue("@cDataKey", cDataKey);
			cmd.Parameters.AddWithValue("@cCo", cCo);
			cmd.Parameters.AddWithValue("@nUserId", nUserId);
			cRetVal = cmd.ExecuteScalar().ToString().Trim();

			return cRetVal;
		}

		// Gets option value for date, entity and co
		public static String GetSysProp(String idType, String optionKey, String co = "", string entityId = "", DateTime? date = null, string defaultValue = "")
		{
			// A missing date becomes the local machine's date, not the server's.
			if (date == null) date = DateTime.Today;
			String cRetVal = "";
			// GetDbTableName turns the function name into the database-qualified, bracketed
			// upper-case form, so the call targets whichever database the engine maps GetSysProp
			// to.
			String cCommandText = "SELECT " + GetDbTableName("GetSysProp") + " " +
											"(@idType,@optionKey,@co,@entityId,@date,@defaultValue)";
			SqlCommand cmd = new SqlCommand(cCommandText, ssApp.oApp.oDbEngine.oConnection);
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue("@idType", idType);
			cmd.Parameters.AddWithValue("@optionKey", optionKey);
			cmd.Parameters.AddWithValue("@co", co);
			cmd.Parameters.AddWithValue("@entityId", entityId);
			cmd.Parameters.AddWithValue("@date", date);
			cmd.Parameters.AddWithValue("@defaultValue", defaultValue);
			cRetVal = cmd.ExecuteScalar().ToString().Trim();

			return cRetVal;
		}

		public static Int32 SetKeyData(String cDatabase, SqlConnection cnnData, String cDataKey, String cValue)
		{
			Int32 nRetVal = 0;
			// Calls the SetKeyData procedure in the named database with blank company and user 0.
			// The return value is the affected row count reported by ExecuteNonQuery.
			SqlCommand cmd = new SqlCommand(cDatabase + ".dbo.SetKeyData", cnnData);
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.AddWithValue("@cDataKey", cDataKey);
			cmd.Parameters.AddWithValue("@cValue", cValue);
			cmd.Parameters.AddWithValue("@cCo", "");
			cmd.Parameters.AddWithValue("@nUserId", 0);
			nRetVal = cmd.ExecuteNonQuery();
			return nRetVal;
		}

		public static Boolean SetKeyData(String cDataKey, String cValue)
		{
			SqlCommand cmd = new SqlCommand(ssApp.oApp.cAdminDbName + ".dbo.SetKeyData", ssApp.oApp.oDbEngine.oConnection);
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.AddWithValue("@cDataKey", cDataKey);
			cmd.Parameters.AddWithValue("@cValue", cValue);
			cmd.Parameters.AddWithValue("@cCo", "");
			cmd.Parameters.AddWithValue("@nUserId", 0);
			// Reports true only when ExecuteNonQuery reports more than zero affected rows. A
			// procedure running with NOCOUNT ON reports -1, which reads as false here.
			return cmd.ExecuteNonQuery() > 0;
		}

		public static bool IsLicenseAvailable(String ProductName)
		{
			Boolean result = false;
			if (String.IsNullOrEmpty(ProductName))
			{
				return false;
			}
			else
			{
				try
				{
					// SET ARITHABORT ON is sent in the same batch, ahead of the procedure call.
					SqlCommand adapterCommand = new SqlCommand("SET ARITHABORT ON exec " + ssApp.oApp.cAdminDbName + ".dbo.Get_LicProduct @ProductName", ssApp.oApp.oDbEngine.oConnection);
					adapterCommand.Parameters.AddWithValue("@ProductName", ProductName);
					SqlDataAdapter sqlda = new SqlDataAdapter(adapterCommand);
					DataTable table = new DataTable("Get_LicProduct");
					sqlda.Fill(table);
					DateTime systemserverdate = Convert.ToDateTime(GetServerDateTime(true));

					// Any returned row whose expdate is on or after the server date grants the
					// licence. Rows with a blank expdate are skipped, and any exception, including
					// a closed connection, yields false.
					foreach (DataRow dr in table.Rows)
					{

						String productcd = Convert.ToString(dr["productcd"]);
						String expdate = Convert.ToString(dr["expdate"]);
						if (!String.IsNullOrEmpty(expdate))
						{
							if (Convert.ToDateTime(expdate).Date >= systemserverdate.Date)
							{
								result = true;
								break;
							}
						}
					}
					return result;
				}
				catch (Exception)
				{
					return result;
				}
			}
		}

		public static bool IsSystemLicenseAvailable(String SystemName)
		{
			Boolean result = false;
			if (String.IsNullOrEmpty(SystemName)) { return false; }
			else
			{
				try
				{
					// Finds the company code registered for the system in COLIST. That code then
					// selects the licensee entry inside the stored XML.
					string co = ssApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("COLIST"), "co", "system = @SystemName ", new Dictionary<string, object>
					{
						{ "@SystemName", SystemName }
					});
					// Casts the LICENSEE_COINFO row of SYSDATA to XML and returns one row per
					// licensee node whose code equals @co. If no company is found, @co is blank,
					// nothing matches and the check returns false.
					SqlCommand adapterCommand = new SqlCommand(
						"SELECT \r\n" +
						"            licensee.value('(fxpname)[1]', 'VARCHAR(100)') AS fxpname,\r\n" +
						"            licensee.value('(code)[1]', 'VARCHAR(10)') AS code,\r\n" +
						"            licensee.value('(company)[1]', 'VARCHAR(200)') AS company,\r\n" +
						"            licensee.value('(startdate)[1]', 'DATE') AS startdate,\r\n" +
						"            licensee.value('(expdate)[1]', 'DATE') AS expdate\r\n" +
						"        FROM (\r\n" +
						"            SELECT CAST(cdata AS XML) AS c\r\n" +
						"            FROM " + ssApp.oApp.cAdminDbName + "..SYSDATA\r\n" +
						"            WHERE cdataid = 'LICENSEE_COINFO'\r\n" +
						"        ) AS x\r\n" +
						"        CROSS APPLY x.c.nodes('/VFPData/licensee[code=sql:variable(\"@co\")]') AS t(licensee)", ssApp.oApp.oDbEngine.oConnection);
					adapterCommand.Parameters.AddWithValue("@SystemName", SystemName);
					adapterCommand.Parameters.AddWithValue("@co", co ?? "");
					SqlDataAdapter sqlda = new SqlDataAdapter(adapterCommand);
					DataTable table = new DataTable();
					sqlda.Fill(table);
					DateTime systemserverdate = Convert.ToDateTime(GetServerDateTime(true));

					// Only expdate decides the result, using the same on-or-after-server-date rule
					// as IsLicenseAvailable.
					foreach (DataRow dr in table.Rows)
					{

						String fxpname = Convert.ToString(dr["fxpname"]);
						String code = Convert.ToString(dr["code"]);
						String company = Convert.ToString(dr["company"]);
						String startdate = Convert.ToString(dr["startdate"]);
						String expdate = Convert.ToString(dr["expdate"]);
						if (!String.IsNullOrEmpty(expdate))
						{
							if (Convert.ToDateTime(expdate).Date >= systemserverdate.Date)
							{
								result = true;
								break;
							}
						}
					}
					return result;
				}
				catch (Exception)
				{
					return result;
				}
			}
		}

		public static bool ValidateApiKey(string apiKeyId, string apiKey, out string error)
		{
			if (string.IsNullOrEmpty(apiKey))
			{
				error = "API Key is required.";
				return false;
			}

			// The expected key is stored as key data under apiKeyId. The comparison below is exact
			// and case-sensitive.
			string apiKey_DB = GetKeyData(apiKeyId);

			if (string.IsNullOrEmpty(apiKey_DB))
			{
				error = "API Key is not set.";
				return false;
			}

			if (apiKey_DB != apiKey)
			{
				error = "Invalid API Key.";
				return false;
			}

			error = "";
			return true;
		}

		public static void SetCultureFormat()
		{
			string cCurrencySymbol = "Rs.";
			try
			{
				cCurrencySymbol = (new System.Globalization.CultureInfo("en-IN", true)).NumberFormat.CurrencySymbol;
			}
			catch { }

			// Works on a clone, because the current culture object is read-only.
			System.Globalization.CultureInfo ssCulture = (System.Globalization.CultureInfo)Application.CurrentCulture.Clone();
			// Uses Indian digit grouping, where the last group size repeats. So 1234567.5 formats
			// as 12,34,567.50.
			ssCulture.NumberFormat.NumberGroupSizes = new int[] { 3, 2 };
			ssCulture.NumberFormat.NumberDecimalDigits = 2;
			ssCulture.NumberFormat.NumberNegativePattern = 1;
			ssCulture.NumberFormat.CurrencyGroupSizes = new int[] { 3, 2 };
			ssCulture.NumberFormat.CurrencySymbol = cCurrencySymbol;
			ssCulture.NumberFormat.CurrencyDecimalDigits = 2;
			// Currency pattern 2 puts the symbol, a space and then the number. Negative pattern 12
			// puts the symbol, a space and then the minus sign and number.
			ssCulture.NumberFormat.CurrencyPositivePattern = 2;
			ssCulture.NumberFormat.CurrencyNegativePattern = 12;
			ssCulture.DateTimeFormat.LongDatePattern = "dddd, MMMM d, yyyy";
			ssCulture.DateTimeFormat.ShortDatePattern = "dd.MMM.yyyy";
			ssCulture.DateTimeFormat.LongTimePattern = "hh:mm:ss tt";
			ssCulture.DateTimeFormat.ShortTimePattern = "hh:mm tt";
			// Only the application-domain default culture is set. The calling thread's
			// CurrentCulture is not assigned here.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ssCulture;
		}

		public static Microsoft.Office.Interop.Outlook.Application GetOutlook()
		{
			Microsoft.Office.Interop.Outlook.Application oApplication = null;
			try
			{
				// Attach to already started copy of outlook
				oApplication = (Microsoft.Office.Interop.Outlook.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Outlook.Application");
				if (oApplication == null)
				{
					oApplication = (Microsoft.Office.Interop.Outlook.Application)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
				}
			}
			catch
			{
				oApplication = (Microsoft.Office.Interop.Outlook.Application)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
			}
			return oApplication;
		}

		public static string SignXml(string cXml, string cSignCertFilePath, string cSignCertPassword, string cSerialNumber = "")
		{

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// Whitespace is discarded on load, and the signature is computed over the document as
			// loaded here. Any later reformatting of the returned text changes the signed content.
			doc.PreserveWhitespace = false;
			doc.LoadXml(cXml);
			var CfgDoc = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
			var xmlElement = doc.DocumentElement;
			doc.InsertBefore(CfgDoc, xmlElement);
			System.Security.Cryptography.Xml.SignedXml signedXml = new System.Security.Cryptography.Xml.SignedXml(doc);
			System.Security.Cryptography.X509Certificates.X509Certificate2 signingCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(cSignCertFilePath, cSignCertPassword, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.DefaultKeySet);
			// A certificate file without a private key makes the method look up the certificate by
			// serial number in the default store. Only valid certificates are considered, and
			// indexing [0] throws when none is found.
			if (signingCert.PrivateKey == null)
			{
				System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store();
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
				signingCert = store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindBySerialNumber, cSerialNumber, true)[0];
				store.Close();
			}

			signedXml.SigningKey = System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPrivateKey(signingCert);
			var signature = signedXml.Signature;
			System.Security.Cryptography.Xml.Reference reference = new System.Security.Cryptography.Xml.Reference();
			// An empty reference URI with the enveloped-signature transform signs the whole
			// document while leaving the Signature element itself out of the digest.
			reference.Uri = "";
			System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform transform = new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform();
			reference.AddTransform(transform);
			System.Security.Cryptography.Xml.KeyInfo keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
			System.Security.Cryptography.Xml.KeyInfoX509Data keyInfoData = new System.Security.Cryptography.Xml.KeyInfoX509Data();
			// Both the subject name and the certificate are embedded so a receiver can identify
			// and check the signer.
			keyInfoData.AddSubjectName(signingCert.Subject);
			keyInfoData.AddCertificate(signingCert);
			keyInfo.AddClause(keyInfoData);
			signedXml.KeyInfo = keyInfo;
			signedXml.AddReference(reference);
			signedXml.ComputeSignature();
			// Append the element to the XML document.
			System.Xml.XmlElement signatureElement = signedXml.GetXml();
			// The Signature element is appended as the last child of the root, and the returned
			// text includes the XML declaration added above.
			doc.DocumentElement.AppendChild(signatureElement);
			return doc.OuterXml;
		}

		#region Getting Data from Json String
		public static String GetValueFromJsonString(String cJsonData, String cKey)
		{

			System.Web.Script.Serialization.JavaScriptSerializer oJavaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			// A JSON object deserialises to a string-keyed dictionary. A missing key throws
			// KeyNotFoundException, and the dynamic return to String needs the value to be a JSON
			// string.
			dynamic oDynamic = oJavaScriptSerializer.Deserialize<object>(cJsonData);

			return oDynamic[cKey];
		}
		#endregion

		public static string GetDbTableName(string cTableName)
		{
			string cRetVal;
			cTableName = cTableName.Trim().ToLower();
			// The name is lower-cased for the lookup. The prefix returned by
			// GetDbnameFromTableName is joined directly to the bracketed upper-case name, so any
			// separator has to come from that prefix. For example, " colist " ends in "[COLIST]".
			cRetVal = ssApp.oApp.oDbEngine.GetDbnameFromTableName(cTableName).ToUpper() + "[" + cTableName.ToUpper() + "]";
			return cRetVal;
		}

		public static SqlConnection GetDbConnection(string cTableName = "")
		{
			SqlConnection cConn;
			// With no table name, the shared connection is returned, and the caller does not own
			// it.
			if (cTableName == "")
				cConn = ssApp.oApp.oDbEngine.oConnection;
			else
			{
				string cDbName = ssApp.oApp.oDbEngine.GetDbnameFromTableName(cTableName);
				// For a table, a new, unopened connection is built with an Initial Catalog part
				// placed before the shared connection's string. The caller must open and dispose
				// it.
				cConn = new SqlConnection("Initial Catalog=" + cDbName + ";" + ssApp.oApp.oDbEngine.oConnection.ConnectionString);

			}
			return cConn;
		}

		public static string GetTablePrimaryKey(string cTableName)
		{
			string cRetVal;
			cTableName = cTableName.Trim().ToLower();
			// The key text from the engine is returned in lower case.
			cRetVal = ssApp.oApp.oDbEngine.GetTablePrimaryKey(cTableName).ToLower();

			return cRetVal;
		}

		public static string GetTableColumns(string cTableName)
		{
			return ssApp.oApp.oDbEngine.GetTableColumns(cTableName);
		}

		public static string GetNewSubcd(string cSerialKey, SqlTransaction oTransaction = null)
		{
			cSerialKey = cSerialKey.Trim().ToUpper();
			string cSerial = "";
			string cPrefix = "C";
			// Uses a counter of its own under the key plus "_C". A serial of 42 becomes
			// "C000000042".
			int nSerial = GetSerial(cSerialKey + "_" + cPrefix, true, oTransaction);
			if (nSerial < 999999999)
			{
				cSerial = cPrefix + nSerial.ToString().PadLeft(9, '0');
			}
			while (true)
			{
				// If the code already exists in the table's SUBCD column, the digit run is
				// incremented and the check repeats. "C000000042" becomes "C000000043", with the
				// width kept by the zero format. Only the local code moves, and the stored counter
				// is not changed.
				if (cSerial == ssApp.oApp.oDbEngine.GetSingleField(GetDbTableName(cSerialKey), "SUBCD", "SUBCD='" + cSerial + "'").Trim())
				{
					cSerial = System.Text.RegularExpressions.Regex.Replace(cSerial, @"\d+", m => (int.Parse(m.Value) + 1).ToString(new string('0', m.Value.Length)));
				}
				else
				{
					break;
				}
			}
			return cSerial;
		}

		public static int GetNewUniqueSerial(string cSerialKey, SqlTransaction oTransaction = null)
		{
			cSerialKey = cSerialKey.Trim().ToUpper();
			if (!cSerialKey.Contains("_"))
			{
				// A key without an underscore gets "_INT32" appended, so "order" uses the counter
				// "ORDER_INT32". Keys that already contain an underscore are used as given.
				cSerialKey = cSerialKey + "_INT32";
			}
			return GetSerial(cSerialKey, true, oTransaction);
		}

		public static string GetNewUniqueKey(string cSerialKey, SqlTransaction oTransaction = null)
		{
			cSerialKey = cSerialKey.Trim().ToUpper();
			string cSerial = "";
			for (int i = 1; i <= 26; i++)
			{
				// 64 + i runs from A to Z, and each letter has its own counter, such as "INV_A" or
				// "INV_B". The first letter whose new serial is below 999999999 wins, giving for
				// example "A000000007". Each attempt advances that letter's counter.
				char charSerialPrefix = System.Convert.ToChar(64 + i);
				int nSerial = GetNewUniqueSerial(string.Format("{0}_{1}", cSerialKey, charSerialPrefix), oTransaction);
				if (nSerial < 999999999)
				{
					cSerial = charSerialPrefix.ToString() + nSerial.ToString().PadLeft(9, '0');
					break;
				}
			}
			return cSerial;
		}

		//Gets new unique key for master using prefix and first letter of text
		public static string GetNewUniqueKeyBy_Prefix_And_FirstLetterOfText(string cName, string cCodeCl, string cTable, string cPrefix = "C")
		{
			string cSerial = "";
			// The code prefix is cPrefix plus the upper-cased first letter of the name, so "acme"
			// with the default prefix gives "CA". An empty name makes Substring throw.
			string cString = cPrefix + cName.Substring(0, 1).ToUpper();

			// The numeric part is read from the third character for eight characters, which fits a
			// one-character prefix plus the letter. It is incremented, right-aligned to width 8 by
			// STR, and its spaces become zeros. A maximum of "CA00000041" yields "CA00000042".
			SqlCommand cmd = new SqlCommand(
						"SELECT @cString + REPLACE(STR((SUBSTRING(ISNULL(MAX(" + cCodeCl + "),''), 3, 8) + 1), 8), ' ', '0')\r\n" +
						"								FROM " + GetDbTableName(cTable) + "\r\n" +
						"								WHERE " + cCodeCl + " LIKE @cString + '%'"
						, ssApp.oApp.oDbEngine.oConnection);
			cmd.Parameters.AddWithValue("@cString", cString);
			cSerial = cmd.ExecuteScalar().ToString();

			return cSerial;
		}

		public static int GetSerial(string cSerialKey, bool lIncreament = true, SqlTransaction oTransaction = null)
		{
			int nSerial;
			SqlCommand cmd = new SqlCommand(ssApp.oApp.cAdminDbName + ".dbo.GetNewSerial", ssApp.oApp.oDbEngine.oConnection);
			// A command on a connection with a pending local transaction must be given that
			// transaction, so callers inside a transaction have to pass it here.
			if (oTransaction != null) cmd.Transaction = oTransaction;
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.AddWithValue("@cSerialKey", cSerialKey);
			// The bool is sent to the procedure as 1 or 0.
			cmd.Parameters.AddWithValue("@nAutoIncrement", lIncreament == true ? 1 : 0);
			SqlParameter returnSerialParam = cmd.Parameters.Add("@nReturnSerial", SqlDbType.Int);
			returnSerialParam.Direction = ParameterDirection.Output;
			cmd.ExecuteNonQuery();
			// The new serial comes back through the output parameter, and the cast throws if the
			// procedure leaves it NULL.
			nSerial = (int)returnSerialParam.Value;
			return nSerial;
		}

		public static T ToType<T>(string value)
		{
			T result = default(T);

			try
			{
				// Converts with the current culture, so ToType<int>("12") gives 12. A null string
				// for a value type raises InvalidCastException and becomes the default, 0 for int.
				// FormatException, for example from "abc", and OverflowException are not caught
				// and reach the caller.
				result = (T)Convert.ChangeType(value, typeof(T));
			}
			catch (InvalidCastException)
			{
				result = default(T);
			}
			catch (ArgumentException)
			{
				result = default(T);
			}
			return result;
		}

		//Generate AES Key
		public static byte[] GenerateSessionKey()
		{
			byte[] Key = null;
			using (var RijndaelCrypto = new System.Security.Cryptography.AesCryptoServiceProvider())
			{
				// Produces a random 256-bit key, 32 bytes. The padding setting has no effect on
				// the key itself.
				RijndaelCrypto.KeySize = 256;
				RijndaelCrypto.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
				RijndaelCrypto.GenerateKey();
				Key = RijndaelCrypto.Key;
			}
			return Key;
		}

		//function to download files from server
		public static bool URLDownloadToFile(string cUrl, string cFilePath)
		{
			string cFileDir = Path.GetDirectoryName(cFilePath);

			// The target folder is created first so the download has somewhere to write.
			if (!Directory.Exists(cFileDir))
				Directory.CreateDirectory(cFileDir);

			if (ssFunctions.URLDownloadToFile(0, cUrl, cFilePath, 0, 0) != 0) return false;
			// After a successful return code, success is judged by the file existing afterwards.
			if (!File.Exists(cFilePath)) return false;
			return true;
		}

		public static string GetAssemblyFileName(string assemblyFileName)
		{
			assemblyFileName = assemblyFileName.Trim();
			String desiredFileName = "";
			// Tries ".Dll" and then ".Exe" inside AssamblyFolder and returns the first path that
			// exists. A name already ending in that extension is kept as is, so "Report" checks
			// "Report.Dll" and then "Report.Exe". A result of "" means neither exists.
			foreach (String x in "Dll,Exe".Split(','))
			{
				if (assemblyFileName.EndsWith("." + x, StringComparison.InvariantCultureIgnoreCase))
					desiredFileName = assemblyFileName;
				else
					desiredFileName = assemblyFileName + "." + x;

				desiredFileName = ssApp.oApp.AssamblyFolder + "\\" + desiredFileName;
				if (File.Exists(desiredFileName)) break;
				desiredFileName = "";
			}
			return desiredFileName;
		}

		public static string Base64Encode(string plainText)
		{
			var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
			return System.Convert.ToBase64String(plainTextBytes);
		}

		public static string Base64Decode(string base64EncodedData)
		{
			var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
			// Throws FormatException when the input is not valid Base64.
			return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
		}

		public static string[] EnumArrayToStringArray(Type oEnumType)
		{
			return Enum.GetNames(oEnumType).Cast<string>().Select(x => x.ToString()).ToArray();
		}

		/// <summary>
		/// Fetch KRA master data from db
		/// </summary>
		/// <returns></returns>
		public static DataTable GetKraMastersFromDb()
		{
			// The KRA masters are stored as XML text under the key SSKRAMASTER, so XmlType 2
			// parses them as a string.
			DataTable tblKraInput = ssFunctions.Xml2DataTable(ssFunctions.GetKeyData("SSKRAMASTER"), ssConstants.XmlString);

			// Copying the rows into a clone returns a table with the same columns that does not
			// belong to the DataSet ReadXml created.
			DataTable tblKra = tblKraInput.Clone();
			foreach (DataRow dataRow in tblKraInput.Rows)
			{
				tblKra.Rows.Add(dataRow.ItemArray);
			}
			return tblKra;
		}
		public enum kraMasterType { ROLE, IDPROOF, ADDPROOF, NATION, PEP, OCCUPN, STATE, COUNTRY, STATIND, MARITAL, GROSS_IND, PANEXAM, PANEXPROOF, DOCSUBDTL, STATECITY, RELATION }
		public enum kraMasterSystem { CDSL, NSDL, ISO, UCC_MCXSX, UCC_BSE, UCC_MCX, NMF }
		/// <summary>
		/// To filter data table as per kra master
		/// </summary>
		/// <param name="tblKra"></param>
		/// <param name="type"></param>
		/// <param name="system"></param>
		/// <returns></returns>
		public static DataTable GetKraMaster(DataTable tblKra, kraMasterType type, kraMasterSystem system)
		{
			//Filter as per Type and System
			var tblSystemSpecificKra = tblKra.Clone();
			// The type and the system are both matched exactly. The table needs columns named
			// type and system.
			var drFiltered = tblKra.Select("type='" + type.ToString() + "' AND system='" + system.ToString() + "'");
			foreach (DataRow dataRow in drFiltered)
			{
				tblSystemSpecificKra.Rows.Add(dataRow.ItemArray);
			}

			return tblSystemSpecificKra;
		}

		public static bool ValidateImageUploadFromWeb(System.Web.HttpPostedFile postedFile, int sizeRestriction, string[] typeRestrictions, out bool isSizeExceeded, out bool isTypeMismatch)
		{
			isSizeExceeded = false;
			isTypeMismatch = false;

			// Validate file size
			if (postedFile.ContentLength > sizeRestriction)
			{
				isSizeExceeded = true;
			}

			// Validate file extension
			var fileExtension = System.IO.Path.GetExtension(postedFile.FileName).ToLower();
			bool isExtensionNotAllowed = false;
			// The extension must appear in the caller's list, compared without regard to case.
			if (!typeRestrictions.Contains(fileExtension, StringComparer.InvariantCultureIgnoreCase))
			{
				isExtensionNotAllowed = true;
			}

			// Validate file content (file signature)
			bool isMagicBytesNotMatch = false;
			var imageMagicBytes = new Dictionary<string, byte[]>
			{
				{ ".jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 } },
				{ ".jpeg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 } },
				{ ".png", new byte[] { 0x89, 0x50, 0x4E, 0x47 } },
				{ ".tif", new byte[] { 0x49, 0x49, 0x2A, 0x00 } },
				{ ".tiff", new byte[] { 0x49, 0x49, 0x2A, 0x00 } },
				{ ".gif", new byte[] { 0x47, 0x49, 0x46, 0x38 } },
				{ ".bmp", new byte[] { 0x42, 0x4D } }, // BM
				{ ".ico", new byte[] { 0x00, 0x00, 0x01, 0x00 } }
			};
			// Check if the extension is valid
			if (imageMagicBytes.ContainsKey(fileExtension))
			{
				var magicBytes = imageMagicBytes[fileExtension];
				var fileBytes = new byte[magicBytes.Length];
				// Reading the leading bytes moves the upload stream forward, so code that later
				// saves the stream must rewind it first.
				postedFile.InputStream.Read(fileBytes, 0, fileBytes.Length);
				if (magicBytes.Length == fileBytes.Length)
				{
					for (int i = 0; i < magicBytes.Length; i++)
					{
						if (magicBytes[i] != fileBytes[i])
						{
							isMagicBytesNotMatch = true;
							break;
						}
					}
				}
			}
			else
			{
				isMagicBytesNotMatch = true;
			}

			isTypeMismatch = isExtensionNotAllowed || isMagicBytesNotMatch;

			// Returns true only when neither the size flag nor the type flag is set.
			return !(isSizeExceeded || isTypeMismatch);
		}

		public static bool ValidateFileUploadFromWeb(System.Web.HttpPostedFile postedFile, int sizeRestriction, string[] typeRestrictions, out bool isSizeExceeded, out bool isTypeMismatch)
		{
			isSizeExceeded = false;
			isTypeMismatch = false;

			// Validate file size
			if (postedFile.ContentLength > sizeRestriction)
			{
				isSizeExceeded = true;
			}

			// Validate file extension
			var fileExtension = System.IO.Path.GetExtension(postedFile.FileName).ToLower();
			bool isExtensionNotAllowed = false;
			if (!typeRestrictions.Contains(fileExtension, StringComparer.InvariantCultureIgnoreCase))
			{
				isExtensionNotAllowed = true;
			}

			// Validate file content (file signature)
			bool isMagicBytesNotMatch = false;
			// Entries with an empty signature have nothing to compare, so those extensions pass
			// the content check on their extension alone.
			var fileMagicBytes = new Dictionary<string, byte[]>
			{
				{ ".pdf", new byte[] { 0x25, 0x50, 0x44, 0x46 } },
				{ ".xls", new byte[] { 0xD0, 0xCF, 0x11, 0xE0 } },
				{ ".xlsx", new byte[] { 0x50, 0x4B, 0x03, 0x04 } },//PK is ASCII code 50 and 4B for magic number - represents ZIP file
				{ ".csv", new byte[] {} },
				{ ".txt", new byte[] {} }
			};

			// Check if the extension is valid
			if (fileMagicBytes.ContainsKey(fileExtension))
			{
				var magicBytes = fileMagicBytes[fileExtension];
				var fileBytes = new byte[magicBytes.Length];
				// Same as the image check: the leading bytes are read from the stream and compared
				// one by one, which leaves the stream advanced.
				postedFile.InputStream.Read(fileBytes, 0, fileBytes.Length);
				if (magicBytes.Length == fileBytes.Length)
				{
					for (int i = 0; i < magicBytes.Length; i++)
					{
						if (magicBytes[i] != fileBytes[i])
						{
							isMagicBytesNotMatch = true;
							break;
						}
					}
				}
			}
			else
			{
				isMagicBytesNotMatch = true;
			}

			isTypeMismatch = isExtensionNotAllowed || isMagicBytesNotMatch;


			return !(isSizeExceeded || isTypeMismatch);
		}

		public static string getErrorWithInnerException(Exception ex)
		{
			// Joins the message with up to four levels of inner exception messages, each separated
			// by ". ". A chain of "A" wrapping "B" gives "A. B", and messages deeper than four
			// levels are left out.
			string errorMsg = ex.Message;
			if (ex.InnerException != null)
			{
				errorMsg += ". " + ex.InnerException.Message;

				if (ex.InnerException.InnerException != null)
				{
					errorMsg += ". " + ex.InnerException.InnerException.Message;

					if (ex.InnerException.InnerException.InnerException != null)
					{
						errorMsg += ". " + ex.InnerException.InnerException.InnerException.Message;

						if (ex.InnerException.InnerException.InnerException.InnerException != null)
						{
							errorMsg += ". " + ex.InnerException.InnerException.InnerException.InnerException.Message;
						}
					}
				}
			}

			return errorMsg;
		}


	}
}
