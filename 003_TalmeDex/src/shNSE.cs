/*
 * Downloads a mutual fund scheme listing page from the base URL stored under key NSE_URL, then
 * downloads every file its anchors link to into the download folder. GetNseData returns either a
 * DataSet of companies, scheme rows and a fetch timestamp, or all CSV lines joined under one
 * header. Results accumulate in the instance's fields, so repeated calls on one object add to
 * earlier output.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;

using HtmlAgilityPack;

using garvaNor;

namespace TalmeDex
{
	public class shNSE : shObject
	{
		private DataSet dstNseData;
		private string 	cCsv = string.Empty;
		private string _cDownloadFolder = "";

		/// <summary>
		/// Appends a trailing backslash when it is missing, e.g. "D:\data" becomes "D:\data\",
		/// because file names are joined to the folder directly.
		/// </summary>
		public string cDownloadFolder
		{
			set
			{
				_cDownloadFolder = value;
				if (!_cDownloadFolder.EndsWith("\\"))
				{
					_cDownloadFolder += "\\";
				}
			}
		}

		public enum DataFormat
		{
			DataSet, CSV
		}

		public shNSE() : base()
		{
			dstNseData = new DataSet("NseData");
			dstNseData.Tables.Add("Companies");
			dstNseData.Tables.Add("Schemes");
			dstNseData.Tables.Add("DateTime");
			DataTable tblCompanies = dstNseData.Tables["Companies"];
			tblCompanies.Columns.Add("NseCode");
			tblCompanies.Columns.Add("Company");
			dstNseData.Tables["DateTime"].Columns.Add("LastReceivedOn");
		}

		public object GetNseData(DataFormat dataFormat)
		{
			string cNseUrl = ssFunctions.GetKeyData("NSE_URL");
			string cUrl = cNseUrl + "/products/dynaContent/equities/mutual_funds/mf_schemes.htm";
			string cMFPage = _cDownloadFolder + "mf_schemes.htm";

			// With no folder set or a failed page download, the DataSet is returned as it is, even
			// when CSV was asked for.
			if (_cDownloadFolder == "" || !ssFunctions.URLDownloadToFile(cUrl, cMFPage))
			{
				return dstNseData;
			}

			DataTable tblCompanies = dstNseData.Tables["Companies"], tblSchemes = dstNseData.Tables["Schemes"];
			HtmlDocument doc = new HtmlDocument();

			doc.LoadHtml(WebUtility.HtmlDecode(System.IO.File.ReadAllText(cMFPage, Encoding.UTF8)));
			HtmlNode docNode = doc.DocumentNode;
			bool lFirstCSV = true;
			foreach (HtmlNode link in docNode.Descendants("a"))
			{
				string cHref = link.GetAttributeValue("href", "");
				cHref = cNseUrl + cHref;
				if (dataFormat == DataFormat.DataSet)
				{
					// The code is the link's last path segment up to its first underscore, e.g.
					// ".../ABC_x.csv" gives "ABC"; the row is added even if the file download then
					// fails.
					string cNseCode = cHref.Substring(cHref.LastIndexOf("/") + 1).Split('_')[0];
					tblCompanies.Rows.Add(new object[] { cNseCode, link.InnerText });
				}

				string cCsvFileName = _cDownloadFolder + cHref.Substring(cHref.LastIndexOf('/') + 1);
				if (ssFunctions.URLDownloadToFile(cHref, cCsvFileName))
				{
					if (dataFormat == DataFormat.DataSet)
					{
						string[] csvLinesArray = System.IO.File.ReadAllLines(cCsvFileName);
						bool lFirstLine = true;
						foreach (string cLine in csvLinesArray)
						{
							// Only the first CSV's header creates columns, with spaces turned to
							// underscores; later files' headers are skipped and their fields are
							// placed by position.
							if (lFirstCSV && lFirstLine)
							{
								foreach (string cColName in cLine.Split(','))
								{
									string cName = cColName.Replace(' ', '_').Trim();
									if (!tblSchemes.Columns.Contains(cName))
									{
										tblSchemes.Columns.Add(cName);
									}
								}
								lFirstCSV = false;
								lFirstLine = false;
							}
							else if (lFirstLine)
							{
								lFirstLine = false;
							}
							else
							{
								int nItem = 0;
								DataRow dr = tblSchemes.NewRow();
								foreach (string cItem in cLine.Split(','))
								{
									dr[nItem] = cItem;
									nItem++;
								}
								tblSchemes.Rows.Add(dr);
							}
						}
					}
					else
					{
						string[] cLines = File.ReadAllLines(cCsvFileName);
						// Keeps only the first file's header and appends the data lines of every
						// file, trimming trailing line breaks after each.
						if (lFirstCSV)
						{
							cCsv = cLines[0];
							lFirstCSV = false;
						}

						for (int i = 1; i < cLines.Length; i++)
						{
							cCsv += Environment.NewLine + cLines[i];
						}

						cCsv = cCsv.TrimEnd(Environment.NewLine.ToArray());
					}
				}
			}

			if (dataFormat == DataFormat.DataSet)
			{
				dstNseData.Tables["DateTime"].Rows.Add(new object[] { DateTime.Now });

				return dstNseData;
			}
			else
			{
				return cCsv;
			}
		}
	}
}
