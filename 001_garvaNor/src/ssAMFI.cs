/*
 * Scrapes the association's members page into one in-memory DataSet of categories, subcategories,
 * fund-house names and companies, and can also load a scheme CSV into a Schemes table. The
 * constructor builds the table shapes, and GetAmfiData fills them in a fixed order. Companies are
 * loaded first because the profile walk and the scheme lookup both find rows in that table. The
 * scheme step runs only when a download folder has been set. A row in the DateTime table records
 * when the data was received.
 */
using System;
using System.Net;
using System.Linq;
using System.IO;
using System.Data;
using HtmlAgilityPack;



namespace garvaNor
{
    public class ssAMFI:ssObject
	{
        #region Properties
        private string _cDownloadFolder = "";
        /// <summary>
        /// Adds a trailing backslash, so a file name can be appended directly to the folder path.
        /// </summary>
        public string cDownloadFolder
        {
            set
            {
                _cDownloadFolder = value;
                if (!_cDownloadFolder.EndsWith("\\"))
                {
                    _cDownloadFolder = _cDownloadFolder + "\\";
                }
            }
        }
        #endregion

        #region Class Variables
            /// <summary>
            /// Created once per instance and returned by reference, so each GetAmfiData call adds
            /// rows to the same tables.
            /// </summary>
            DataSet dstAmfiData;
        #endregion
        
        public ssAMFI()
        {
            dstAmfiData = new DataSet("AmfiData");
            dstAmfiData.Tables.Add("Categories");
            dstAmfiData.Tables.Add("SubCategories");
            dstAmfiData.Tables.Add("AmcNames");
            dstAmfiData.Tables.Add("Companies");
            dstAmfiData.Tables.Add("Schemes");
            dstAmfiData.Tables.Add("DateTime");
            
            DataTable dt = dstAmfiData.Tables["Categories"];
                dt.Columns.Add("Code");
                dt.Columns.Add("Descr");

            dt = dstAmfiData.Tables["SubCategories"];
                dt.Columns.Add("Code");
                dt.Columns.Add("Descr");

            dt = dstAmfiData.Tables["AmcNames"];
                dt.Columns.Add("Code");
                dt.Columns.Add("Descr");
            
            dt = dstAmfiData.Tables["Companies"];
                dt.Columns.Add("AMFAMC_Code");
                dt.Columns.Add("AMF_Name");
                dt.Columns.Add("AMC_Name");
                dt.Columns.Add("AMF_Category");
                // The key on the code lets the profile pass use Rows.Find. Adding a code that is
                // already present throws ConstraintException.
                dt.PrimaryKey = new DataColumn[1] { dt.Columns["AMFAMC_Code"] };

            dstAmfiData.Tables["DateTime"].Columns.Add("LastReceivedOn");
        }

		public DataSet GetAmfiData()
		{
            DataTable dtAmfiAmc = dstAmfiData.Tables["Categories"];
            DataTable dtAmfiCat = dstAmfiData.Tables["SubCategories"];
            DataTable dtAmfiAmcName = dstAmfiData.Tables["AmcNames"];
            DataTable dtAmfiCom = dstAmfiData.Tables["Companies"];
            DataTable dtAmfiSch = dstAmfiData.Tables["Schemes"];

            var docHtmlMain = new HtmlDocument();
            // The whole page is HTML-decoded before parsing, so entities in names come out as
            // plain characters.
            docHtmlMain.LoadHtml(WebUtility.HtmlDecode(new WebClient().DownloadString(ssFunctions.GetKeyData("AMFI_URL") + "/amfi-members-details")));

            #region Code to extract AMC Names

            var nodeAmcNameList = docHtmlMain.GetElementbyId("AmcName");
            // Each option of the AmcName element supplies its value as the company code and its
            // following text node as the name. Options with an empty value are skipped, as is the
            // last node, which has no next sibling.
            foreach (HtmlNode child in nodeAmcNameList.ChildNodes)
            {
                if (child.NextSibling != null && child.GetAttributeValue("value", "").Trim() != ""
                    && dtAmfiCom.Rows.Find(child.GetAttributeValue("value", "").Trim()) == null)
                {
                    dtAmfiCom.Rows.Add(new object[] { child.Attributes["value"].Value.Trim(), child.NextSibling.InnerText.Trim(), "", "" });
                }
            }
            #endregion

            #region Code to extract AMC categories and subcategories
            string cAmfiSubCategoryCode;

            string cAmfiAmcCode;
            HtmlNode docHtmlAmc = docHtmlMain.GetElementbyId("amcprofileshow");

            cAmfiSubCategoryCode = "";
            cAmfiAmcCode = "";

            // Descendants come in document order. Each h3 sets the current category code, each h4
            // the subcategory code, and each link takes the latest pair. An h3 "A. Open" followed
            // by h4 "1. Debt" gives a following link the category "A1".
            foreach (HtmlNode child in docHtmlAmc.Descendants())
            {
                // pos is -1 when the text has no dot, and Substring(0, -1) then throws for an h3
                // or h4.
                int pos = child.InnerText.IndexOf(".");
                if (child.Name.ToLower() == "h3")
                {
                    cAmfiSubCategoryCode = child.InnerText.Substring(0, pos).Trim();
                    dtAmfiAmc.Rows.Add(new object[] { cAmfiSubCategoryCode, child.InnerText.Substring(pos + 1).Trim() });
                }
                else if (child.Name.ToLower() == "h4")
                {
                    cAmfiAmcCode = child.InnerText.Substring(0, pos).Trim();
                    dtAmfiCat.Rows.Add(new object[] { cAmfiAmcCode, child.InnerText.Substring(pos + 1).Trim() });
                }
                else if (child.Name.ToLower() == "a")
                {
                    // The link id is split on '_' and the second part is the company key. An
                    // unknown key makes Find return null, and the next line then throws.
                    DataRow drAmfiAmc = dtAmfiCom.Rows.Find(child.GetAttributeValue("id", "").Split('_')[1]);
                    drAmfiAmc["AMC_Name"] = child.InnerText.Trim("- ".ToArray()).Trim();
                    drAmfiAmc["AMF_Category"] = cAmfiSubCategoryCode + cAmfiAmcCode;
                    dtAmfiAmcName.Rows.Add(new object[] { drAmfiAmc["AMF_Category"], drAmfiAmc["AMC_Name"] });
                }
            }
            // Companies never linked from the profile section still have an empty AMC_Name, so
            // they are labelled closed and given category "ZZ".
            foreach (DataRow drClosedAmc in dtAmfiCom.Select("AMC_Name=''"))
            {
                drClosedAmc["AMC_Name"] = "Closed and transferred to other AMC";
                drClosedAmc["AMF_Category"] = "ZZ";
            }
            #endregion

            #region Code to Extract AMC Scheme Data

            string cUrl = ssFunctions.GetKeyData("AMFI_PORTAL_URL") + "/DownloadSchemeData_Po.aspx?mf=0";
            string cAmfFile = _cDownloadFolder + "AmfiSchemeData.csv";

            // The && short-circuits, so nothing is downloaded when no folder is set and Schemes
            // stays without columns.
            if (_cDownloadFolder != "" && ssFunctions.URLDownloadToFile(cUrl, cAmfFile))
            {
                string[] arrContents = File.ReadAllLines(cAmfFile);
                bool bReadHeader = true;
                foreach (string cLine in arrContents)
                {
                    if (bReadHeader)
                    {
                        // Concat("", ",") yields ",", so the header splits on commas, and spaces
                        // in names become underscores, e.g. "Scheme Name" becomes "Scheme_Name".
                        foreach (string cHeader in cLine.Split(String.Concat("", ",").ToCharArray()))
                        {
                            dtAmfiSch.Columns.Add(cHeader.Replace(' ', '_').Trim());
                        }
                        bReadHeader = false;
                    }
                    else
                    {
                        int nCol = 0;
                        DataRow dr = dtAmfiSch.NewRow();
                        // A plain comma split with no quote handling, so a value containing a
                        // comma shifts later columns. More values than headers throws.
                        foreach (string cText in cLine.Split(","[0]))
                        {
                            // Leading '(', '-' and '.' are stripped from each value.
                            dr[nCol] = cText.Trim().TrimStart(new char[] { '(', '-', '.' });
                            nCol++;
                        }
                        // Replaces the fund-house name in the AMC column with its company code.
                        // Quotes are doubled for the Select filter syntax. A name with no matching
                        // company throws at [0], and a header without an "AMC" column throws as
                        // well.
                        dr["AMC"] = dtAmfiCom.Select(string.Format("AMC_Name='{0}'", dr["AMC"].ToString().Replace("'", "''")))[0]["AMFAMC_Code"];
                        dtAmfiSch.Rows.Add(dr);
                    }
                }
            }
            #endregion
	        dstAmfiData.Tables["DateTime"].Rows.Add(new object[]{ DateTime.Now });
            return dstAmfiData;
		}
    }
}
