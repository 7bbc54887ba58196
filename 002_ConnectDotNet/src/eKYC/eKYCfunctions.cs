/*
 * Static helpers shared by the account-opening pages. They map the last saved step to its page and
 * progress number and redirect the browser there. They also encrypt and decrypt values, fill
 * placeholders in templates, turn codes into labels and build dropdown lists. Master codes,
 * message templates and stored files are read from the database. Files kept in EXTERNALFILES are
 * stored as text made with Encoding.Default and turned back into bytes the same way, which ties
 * the file helpers to the zip backup routine. No method keeps state between calls; callers pass in
 * the current Response, Request or controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC
{
    public class eKYCfunctions
    {
        // dataContent:-  This must be a string and you want to Encrypt or Decrypt
        // encrypted:- :- Pass false for Decrypt, for Encrypt keep it blank or true.
        public static string getQSdata(string dataContent, bool encrypted = true)
        {
            // The same fixed key is used in both directions, so only this method can reverse its
            // own output.
            string keyData = "REPLACE_WITH_32_CHAR_SECRET_KEY!";

            // Null or empty input returns an empty string in either direction, without calling the
            // cipher.
            if (string.IsNullOrEmpty(dataContent)) return string.Empty;

            if(encrypted) return CommonFunctions.aesEncryptString(dataContent, keyData);
            else
            {
                // When a value travels in a URL query, a '+' can be decoded as a space, so spaces
                // are turned back into '+' before decrypting.
                dataContent = dataContent.Replace(" ", "+");
                return CommonFunctions.aesDecryptString(dataContent, keyData);
            }
        }

        public static garvaNor.ssDataTable getEkycRequestDt(string ekycId)
        {
            // A blank id becomes 0. Any other value must be an integer, or Int32.Parse throws a
            // FormatException.
            int id = string.IsNullOrWhiteSpace(ekycId) ? 0 : Int32.Parse(ekycId);
            return garvaNor.ssFunctions.getDataTable("EKYC_REQUESTS", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", id } });
        }

        public static string replaceTemplateVar(string data, string varName, string replaceString)
        {
            // Handles three placeholder forms for varName "Name": "<%= Name %>", its HTML-encoded
            // form, and "<<Name>>". Spacing inside the first two must match exactly.
            return data.Replace("<%= " + varName + " %>", replaceString).Replace("&lt;%= " + varName + " %&gt;", replaceString).Replace("<<" + varName + ">>", replaceString);
        }


        /// <summary>
        /// Maps the last completed step to the page for the next one; for example "PAN verified"
        /// leads to selectSegments.aspx. Any unlisted step, including a blank one, goes to
        /// OpenAccount.aspx.
        /// </summary>
        public static string getRedirectPage(string step)
        {
            step = step.Trim();

            string redirectPage = "OpenAccount.aspx";
            if (step == "Validated Mobile OTP") redirectPage = "YourDetails.aspx";
            if (step == "Validated Email OTP") redirectPage = "PANVerification.aspx";
            if (step == "PAN verified") redirectPage = "selectSegments.aspx";
            if (step == "Segments updated") redirectPage = "aadhaarKYC.aspx";
            if (step == "Aadhaar KYC") redirectPage = "capturePhoto.aspx";
            if (step == "Photo Captured") redirectPage = "profile.aspx";
            if (step == "Profile") redirectPage = "addBank.aspx";
            if (step == "Added Bank") redirectPage = "Nomination.aspx";
            if (step == "Nomination") redirectPage = "dematAccount.aspx";
            if (step == "Demat Account") redirectPage = "authRepresentative.aspx";
            if (step == "Authorized Representative") redirectPage = "IPV.aspx";
            if (step == "IPV") redirectPage = "uploadDocuments.aspx";
            if (step == "Upload documents") redirectPage = "eSign.aspx";

            return redirectPage;
        }

        /// <summary>
        /// lessStep is subtracted from the result, so "Profile" with lessStep 2 gives 5. An unknown
        /// step gives 0 minus lessStep.
        /// </summary>
        public static int getStepNo(string step, int lessStep = 0)
        {
            step = step.Trim();

            int stepNo = 0;
            if (step == "Validated Mobile OTP") stepNo = 1;
            if (step == "Validated Email OTP") stepNo = 2;
            if (step == "PAN verified") stepNo = 3;
            if (step == "Segments updated") stepNo = 4;
            if (step == "Aadhaar KYC") stepNo = 5;
            if (step == "Photo Captured") stepNo = 6;
            if (step == "Profile") stepNo = 7;
            if (step == "Added Bank") stepNo = 8;
            if (step == "Nomination") stepNo = 9;
            if (step == "Demat Account") stepNo = 10;
            if (step == "Authorized Representative") stepNo = 11;
            if (step == "IPV") stepNo = 12;
            if (step == "Upload documents") stepNo = 13;

            return stepNo - lessStep;
        }

        /// <summary>
        /// A value with any non-blank character is returned untrimmed, so "  a " stays "  a ".
        /// Null, empty or all-space input gives defaultValue.
        /// </summary>
        public static string setEmptyDefaultValue(string cValue, string defaultValue = "")
        {
            if (!string.IsNullOrEmpty(cValue))
            {
                if (!string.IsNullOrEmpty(cValue.Trim())) return cValue;
                else return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Only the first EKYC_SEGMENTS row is read. The result is true when any of Derivative,
        /// Currency, Commodity, MF or SLB is set, so Equity alone gives false. With no rows the
        /// result is false.
        /// </summary>
        public static bool shouldUploadIncomeProof(string ekycId)
        {
            bool shouldUploadIncomeProof = false;
            var dt = garvaNor.ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId ?? "" } });
            foreach (DataRow dr in dt.Rows)
            {
                bool EquitySeg = Convert.ToBoolean(dr["Equity"]);
                bool DerivativesSeg = Convert.ToBoolean(dr["Derivative"]);
                bool CurrencyDerivativeSeg = Convert.ToBoolean(dr["Currency"]);
                bool CommoditySeg = Convert.ToBoolean(dr["Commodity"]);
                bool MFSeg = Convert.ToBoolean(dr["MF"]);
                bool SLBSeg = Convert.ToBoolean(dr["SLB"]);

                shouldUploadIncomeProof = DerivativesSeg || CurrencyDerivativeSeg || CommoditySeg || MFSeg || SLBSeg;
                break;
            }

            return shouldUploadIncomeProof;
        }

        public static void redirectToLastPage(System.Web.HttpResponse Response, string step, string currentpageurl, int rowsCount)
        {
            // A positive row count becomes non-blank data, which stops the redirect. Zero or
            // negative counts allow it.
            redirectToLastPage(Response, step, currentpageurl, rowsCount < 1 ? "" : Convert.ToString(rowsCount));
        }
        /// <summary>
        /// Redirects only when the step's page differs from the current page and data is blank or
        /// whitespace. Pages are compared by the last path segment, without regard to case.
        /// </summary>
        public static void redirectToLastPage(System.Web.HttpResponse Response, string step, string currentpageurl, string data)
        {
            string redirectPage = getRedirectPage(step);
            if (redirectPage.ToLower().Trim() != Regex.Replace(currentpageurl, @"^.+/(.+.aspx$)", "$1").ToLower().Trim()
                && string.IsNullOrEmpty(data.Trim()))
            {
                Response.Redirect(redirectPage);
            }
        }

        public static string getLast4digitsAadhaar(string aadhaar)
        {
            aadhaar = aadhaar.Trim();
            // Input of four characters or fewer comes back whole after trimming. "1234 5678 9012"
            // gives "9012".
            return 4 >= aadhaar.Length ? aadhaar : aadhaar.Substring(aadhaar.Length - 4).Trim();
        }
        public static string getGenderByCode(string genderCode)
        {
            string gender = "";
            // Codes are case-sensitive, and any code not listed gives an empty string.
            if (genderCode == "M") gender = "Male";
            else if (genderCode == "F") gender = "Female";
            else if (genderCode == "O") gender = "Other";

            return gender;
        }
        public static string getMaritalStatus(string code)
        {
            string str = "";
            // The two-letter code "SE" is matched exactly. Other codes, including lowercase ones,
            // give an empty string.
            if (code == "S") str = "Single";
            else if (code == "M") str = "Married";
            else if (code == "W") str = "Widowed";
            else if (code == "D") str = "Divorced";
            else if (code == "SE") str = "Separated";
            return str;
        }
        /// <summary>
        /// Returns an empty collection when the field is missing, the file is empty, or reading
        /// fails. Otherwise it holds four keys: the file name, the extension without its dot
        /// ("scan.PDF" gives "PDF"), Base64 content, and the content decoded with Encoding.Default.
        /// </summary>
        public static NameValueCollection getHttpPostedFileInfo(System.Web.HttpRequest Request, string fileIdName)
        {
            NameValueCollection nvcFile = new NameValueCollection();
            if (Request.Files[fileIdName] != null)
            {
                var postedFile = Request.Files[fileIdName];
                try
                {
                    if (postedFile.ContentLength > 0)
                    {
                        var fileName = postedFile.FileName;
                        var byteFile = new Byte[] { };
                        using (var sr = new BinaryReader(postedFile.InputStream))
                        {
                            byteFile = sr.ReadBytes(postedFile.ContentLength);
                        }

                        string extension = Path.GetExtension(fileName).Replace(".", "");

                        if (byteFile != null)
                        {
                            nvcFile.Add("fileName", fileName);
                            nvcFile.Add("fileExtension", extension);
                            nvcFile.Add("fileContentBase64", Convert.ToBase64String(byteFile));
                            nvcFile.Add("fileContentEncodingDefault", System.Text.Encoding.Default.GetString(byteFile));
                        }
                    }
                }
                catch (Exception) { }
            }
            return nvcFile;
        }
        public static string getTextByValue(ListItemCollection listItems, string value)
        {
            string text = "";
            try
            {
                // FindByValue returns null when no item has the value. The resulting exception is
                // caught, so an unknown value gives an empty string.
                text = listItems.FindByValue(value).Text;
            }
            catch (Exception) { }
            return text;
        }
        public static ListItemCollection getNomineeRelation()
        {
            ListItemCollection lstItems = new ListItemCollection();
            // Both the text and the value of the first item end with a space, so a stored value
            // has to include it to match.
            lstItems.Add(new ListItem("Spouse ", "Spouse "));
            lstItems.Add(new ListItem("Son", "Son"));
            lstItems.Add(new ListItem("Daughter", "Daughter"));
            lstItems.Add(new ListItem("Father", "Father"));
            lstItems.Add(new ListItem("Mother", "Mother"));
            lstItems.Add(new ListItem("Brother", "Brother"));
            lstItems.Add(new ListItem("Grand-Son", "Grand-Son"));
            lstItems.Add(new ListItem("Granddaughter", "Granddaughter"));
            lstItems.Add(new ListItem("Grandfather", "Grandfather"));
            lstItems.Add(new ListItem("Grandmother", "Grandmother"));
            lstItems.Add(new ListItem("Others", "Others"));

            return lstItems;
        }
        public static ListItemCollection getIntroducerTypes()
        {
            ListItemCollection lstItems = new ListItemCollection();
            // The empty value marks "no introducer", so a blank selection means the customer came
            // directly.
            lstItems.Add(new ListItem("I came on my own", ""));
            lstItems.Add(new ListItem("A Client", "Client"));
            lstItems.Add(new ListItem("Our AP", "AP"));
            lstItems.Add(new ListItem("A Dealer", "Dealer"));
            lstItems.Add(new ListItem("A Relationship Manager", "RM"));
            lstItems.Add(new ListItem("A Sales Representative", "Sales Representative"));

            return lstItems;
        }

        public static void bindIntroducerTypesDDL(DropDownList dropDownList)
        {
            // Builds a fresh list on each call and clears the control first, so calling it twice
            // does not duplicate items.
            dropDownList.Items.Clear();
            foreach (ListItem listItem in getIntroducerTypes())
            {
                dropDownList.Items.Add(listItem);
            }

        }

        public static ListItemCollection getDependancy()
        {
            ListItemCollection lstItems = new ListItemCollection();
            lstItems.Add(new ListItem("Me", "Self"));
            lstItems.Add(new ListItem("Spouse", "Spouse"));
            lstItems.Add(new ListItem("Dependent Father", "Dependent Father"));
            lstItems.Add(new ListItem("Dependent Mother", "Dependent Mother"));
            lstItems.Add(new ListItem("Dependent Child", "Dependent Child"));
            lstItems.Add(new ListItem("Dependent Child 2", "Dependent Child 2"));
            lstItems.Add(new ListItem("Dependent Child 3", "Dependent Child 3"));
            lstItems.Add(new ListItem("Dependent Child 4", "Dependent Child 4"));

            return lstItems;
        }

        /// <summary>
        /// Folds the detailed choices from getDependancy into the four categories of
        /// getActualDependancy. For example, "Dependent Child 3" becomes "Dependent Children",
        /// "Dependent Mother" becomes "Dependent Parent", and null becomes "Self". Matching is
        /// case-sensitive.
        /// </summary>
        public static string getDependancyActualValue(string dependancy)
        {
            if (String.IsNullOrEmpty(dependancy) || dependancy == "Self") return "Self";

            if (dependancy.Contains("Father") || dependancy.Contains("Mother")) return "Dependent Parent";

            if (dependancy.Contains("Child")) return "Dependent Children";

            return dependancy;

        }

        public static ListItemCollection getActualDependancy()
        {
            ListItemCollection lstItems = new ListItemCollection();
            lstItems.Add(new ListItem("Self", "Self"));
            lstItems.Add(new ListItem("Spouse", "Spouse"));
            lstItems.Add(new ListItem("Dependent Parent", "Dependent Parent"));
            lstItems.Add(new ListItem("Dependent Children", "Dependent Children"));

            return lstItems;
        }

        public static void bindDependancyDDL(DropDownList dropDownList, bool isActual = false)
        {
            dropDownList.Items.Clear();

            // isActual chooses the four category items instead of the eight detailed ones.
            var lstItems = isActual ? getActualDependancy() : getDependancy();

            foreach (ListItem listItem in lstItems)
            {
                dropDownList.Items.Add(listItem);
            }
        }

        public static ListItemCollection getIdType()
        {
            ListItemCollection lstItems = new ListItemCollection();
            lstItems.Add(new ListItem("UID / AADHAR", "E"));
            lstItems.Add(new ListItem("PAN", "C"));

            return lstItems;
        }


        /// <summary>
        /// Returns trimmed CODE and DESCR pairs from KRAMASTER in the application database, using
        /// parameters for System and Type. Null values are bound as empty strings.
        /// </summary>
        public static DataTable getKRAMASTERCodeList(string System, string Type, string Descr = "")
        {
            var connApp = ssConnApp.oApp.oDbEngine;

            string cmdText = @" SELECT LTRIM(RTRIM(CODE)) as CODE,
                                    LTRIM(RTRIM(DESCR)) as DESCR 
                             FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				             WHERE  SYSTEM = @System AND type=@Type ";
            if (System == "KRA_CKYC" && Type == "STATE")
            {
                // Only the KRA_CKYC state list is narrowed to rows whose Code2 is 'IN'.
                cmdText += " AND Code2 = 'IN' ";
            }
            // A non-empty Descr adds a prefix match, so "Mah" matches any description starting
            // with "Mah".
            if (!string.IsNullOrEmpty(Descr)) cmdText = cmdText + " AND Descr like @Descr + '%' ";

            SqlDataAdapter adp = new SqlDataAdapter(cmdText, connApp.oConnection);
            adp.SelectCommand.Parameters.AddWithValue("@System", System ?? "");
            adp.SelectCommand.Parameters.AddWithValue("@Type", Type ?? "");
            if (!string.IsNullOrEmpty(Descr)) adp.SelectCommand.Parameters.AddWithValue("@Descr", Descr);
            DataTable dtKRAMaster = new DataTable();
            adp.Fill(dtKRAMaster);

            return dtKRAMaster;
        }

        /// <summary>
        /// Returns the CODE of the first row and falls back to Descr itself when there are no rows.
        /// A table passed in is not filtered here, so its first row decides the result.
        /// </summary>
        public static string getKRAMASTERCodeFromUsingDescr(string System, string Type, string Descr, DataTable tbl = null)
        {
            string Code = Descr;
            if (tbl == null) tbl = getKRAMASTERCodeList(System, Type, Descr);
            if (tbl.Rows.Count > 0)
            {
                Code = Convert.ToString(tbl.Rows[0]["CODE"]);
            }

            return Code;
        }

        public static string getEkycTemplateContent(string templateFileName)
        {
            var path = CommonFunctions.getKYCbaseFolderPath() + "\\eKYC\\Templates";
            var finalPath = CommonFunctions.getFolder(path);

            // The template is read from the Templates folder under the KYC base folder;
            // File.ReadAllText throws if the file is absent.
            return File.ReadAllText(finalPath + "\\" + templateFileName);
        }



        /// <summary>
        /// Returns false when no stored content exists or any step throws. A file whose bytes
        /// already match is left untouched; otherwise the file is written or overwritten.
        /// </summary>
        public static bool saveFromExternalFiles(string id, string filePath)
        {
            try
            {
                byte[] file = getExternalFileData(id);
                if (file == null) return false;

                if (File.Exists(filePath))
                {
                    if (file.SequenceEqual(File.ReadAllBytes(filePath))) return true;
                }
                File.WriteAllBytes(filePath, file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string getEkycSetupFile(string id, bool Isdocx = true, string fileName = "")
        {
            string returnPath = "";
            var dt = getExternalFilesDT(id, fileName);
            if (dt.Rows.Count > 0)
            {
                string filename = Convert.ToString(dt.Rows[0]["FILENAME"]).Trim();
                // With no stored file name, the name becomes the row id plus ".docx", or ".docm"
                // when Isdocx is false.
                if (string.IsNullOrEmpty(filename) & Isdocx) filename = Convert.ToString(dt.Rows[0]["id"]).Trim() + ".docx";
                if (string.IsNullOrEmpty(filename) && !Isdocx) filename = Convert.ToString(dt.Rows[0]["id"]).Trim() + ".docm";

                Random rnd = new Random();
                // Random.Next excludes its upper bound, so the suffix runs from 1000 to 9998.
                int ix = rnd.Next(1000, 9999);

                var keyData = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER").Trim() + "\\temp";
                var tmpFolder = CommonFunctions.getFolder(keyData);
                var path = tmpFolder + "\\";

                // The temp name joins the server time (ddMMyyyyHHmmssfff), the random suffix, an
                // underscore and the file name, so repeated requests get separate copies. With no
                // matching row, an empty path is returned.
                returnPath = path + Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime()).ToString("ddMMyyyyHHmmssfff") + ix.ToString() + "_" + filename;
                File.WriteAllBytes(returnPath, System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["CONTENTS"])));
            }
            return returnPath.Trim();
        }

        public static byte[] getExternalFileData(string id, string fileName = "")
        {
            byte[] returnBytes = null;
            var dt = getExternalFilesDT(id, fileName);
            if (dt.Rows.Count > 0)
            {
                // Stored text is turned back into bytes with Encoding.Default, the same encoding
                // used when a zip is saved. Null means no row was found.
                returnBytes = System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["CONTENTS"]));
            }
            return returnBytes;
        }

        public static garvaNor.ssDataTable getExternalFilesDT(string id, string fileName = "")
        {
            // A non-empty fileName switches the lookup to the FILENAME column and is bound to @id
            // in place of id.
            string EID = string.IsNullOrEmpty(fileName) ? "id=@id " : "FILENAME=@id ";
            return garvaNor.ssFunctions.getDataTable("EXTERNALFILES", EID, new Dictionary<string, object>() { { "@id", (string.IsNullOrEmpty(fileName) ? id : fileName) ?? "" } });
        }

        /// <summary>
        /// This method will Zip all eKYC related Files, Templates and Folder structure
        /// on every Monday amd Friday.
        /// </summary>
        public static void backupsEkycSetup()
        {
            // Any exception ends the run quietly. Because the stored DATETIME is only updated near
            // the end, the next call tries again.
            try
            {
                string folderPath = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER").Trim();

                string backupFolderName = "eKYC_backups";
                string backupZipFileName = "eKYC_backups.zip";
                string backup_folder_path = folderPath + "\\" + backupFolderName;

                string serverDate = garvaNor.ssFunctions.GetServerDateTime();
                DateTime serverDateTime = Convert.ToDateTime(serverDate);

                // Looks up the single stored backup record by its fixed zip name.
                string EID = "FILENAME='" + backupZipFileName + "' ";
                var dt = garvaNor.ssFunctions.getDataTable("EXTERNALFILES", EID);

                bool dataExist = dt.Rows.Count > 0;

                // Runs only when no backup has been stored with today's server date. On top of
                // that, it must be Monday or Friday, no backup record may exist yet, or a debugger
                // must be attached.
                if ((!(dataExist ? Convert.ToDateTime(dt.Rows[0]["DATETIME"]).ToString("yyyy-MM-dd") == serverDateTime.ToString("yyyy-MM-dd") : false)) &&
                    (!(!new List<DayOfWeek>() { DayOfWeek.Monday, DayOfWeek.Friday }.Contains(serverDateTime.DayOfWeek) && dataExist != false) || System.Diagnostics.Debugger.IsAttached))
                {
                    // See if this zip exist in external files or not. if exist then copy it to the backups with its date folder
                    if (dataExist)
                    {
                        // Before the stored zip is replaced, it is written to the backups folder
                        // under the date it was saved.
                        File.WriteAllBytes(CommonFunctions.getFolder(folderPath + "\\backups") + "\\" + Convert.ToDateTime(dt.Rows[0]["DATETIME"]).ToString("dd-MM-yyyy") + ".zip", System.Text.Encoding.Default.GetBytes(Convert.ToString(dt.Rows[0]["CONTENTS"])));
                    }

                    // Copy folder templates to backup
                    CommonFunctions.CopyFolder(folderPath + "\\eKYC\\Templates", backup_folder_path + "\\eKYC\\Templates");

                    // Copy the eSignRequiredFiles for eKYC Setup files to the backup 
                    CommonFunctions.CopyFolder(folderPath + "\\eSignRequiredFiles", backup_folder_path + "\\eSignRequiredFiles");

                    // Copy the ReKYC Setup files to the backup 
                    CommonFunctions.CopyFolder(folderPath + "\\ReKYC\\Closure\\Templates", backup_folder_path + "\\ReKYC\\Closure\\Templates");
                    CommonFunctions.CopyFolder(folderPath + "\\ReKYC\\Modification\\Templates", backup_folder_path + "\\ReKYC\\Modification\\Templates");

                    // Copy .ini file
                    var iniFile = System.IO.Directory.GetParent(System.IO.Directory.GetParent(System.Web.Hosting.HostingEnvironment.MapPath(@"~")).ToString()).ToString() + "\\shrdbms_web.ini";
                    // The ini file is found by going up from the site root with two GetParent
                    // calls, and any earlier copy in the staging folder is overwritten.
                    File.Copy(iniFile, backup_folder_path + "\\shrdbms_web.ini", true);

                    // Zip and save to the External Files, Then copy to the backup folder
                    string newZipFileToDelete = backup_folder_path + ".zip";
                    // A leftover zip from an earlier failed run is removed first, because
                    // CreateFromDirectory will not overwrite an existing file.
                    if (File.Exists(newZipFileToDelete)) File.Delete(newZipFileToDelete);

                    if (!File.Exists(newZipFileToDelete))
                    {
                        // The staging folder is deleted after zipping, so the next run copies into
                        // an empty folder.
                        System.IO.Compression.ZipFile.CreateFromDirectory(backup_folder_path, newZipFileToDelete);
                        // Clean the Folder
                        Directory.Delete(backup_folder_path, true);
                    }

                    // Without an existing record, a new row is appended and named; otherwise the
                    // existing row is overwritten in place.
                    if (!dataExist)
                    {
                        dt.ssAppendBlank();
                        dt.ssReplace("FILENAME", backupZipFileName);
                    }
                    dt.ssReplace("FILEPATH", folderPath);
                    var zipBytes = File.ReadAllBytes(newZipFileToDelete);

                    // The zip bytes are stored as Encoding.Default text, and the archive step
                    // above reads them back the same way.
                    dt.ssReplace("CONTENTS", System.Text.Encoding.Default.GetString(zipBytes));
                    dt.ssReplace("SIZE", zipBytes.Length);

                    dt.ssReplace("DATETIME", serverDate);

                    dt.ssUpdate();

                    // A second dated copy is kept under today's server date before the temporary
                    // zip is deleted.
                    File.Copy(newZipFileToDelete, CommonFunctions.getFolder(folderPath + "\\backups") + "\\" + serverDateTime.ToString("dd-MM-yyyy") + ".zip", true);

                    File.Delete(newZipFileToDelete);
                }
            }
            catch (Exception) { }
        }

        public static string getRealExchangesWithSegments(string Segments)
        {
            string returnString = "";
            Random rnd = new Random();
            int ix = rnd.Next(1000, 9999);

            // The time and random suffix give each call its own temp table name within the
            // session.
            string tmpTable = "#tmp_realExchanges" + System.DateTime.Now.ToString("ddMMyyyyHHmmssfff") + ix.ToString();

            string cmdText = @"
                            USE [" + ssApp.oApp.SessionVars.cDbName + @"]  
                                
                                SELECT *
                                INTO " + tmpTable + @"
                                FROM GetRealExchangeCursor ('')

                                select RE.system,
		                               RE.co,
                                       RE.segment,
                                       RE.RealExchange
	                            from " + tmpTable + @" RE 

                                drop table " + tmpTable + @" ";

            SqlDataAdapter adp = new SqlDataAdapter(cmdText, ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dtReal = new DataTable();
            adp.Fill(dtReal);


            // Segments are not trimmed. For "EQ,FO" with rows (EQ, NSE), (EQ, BSE) and (FO, NSE)
            // the result is "EQ: NSE, BSE ◙ FO: NSE". A segment with no rows still appears, as
            // "XX: ".
            string[] segs = Segments.Split(',');
            foreach (string seg in segs)
            {
                string tmpStr = "";
                foreach (DataRow dr in dtReal.Rows)
                {
                    if (seg == Convert.ToString(dr["segment"]))
                    {
                        // Rows whose exchange is CSE are left out of the list.
                        if (Convert.ToString(dr["RealExchange"]) == "CSE")
                        {
                            continue;
                        }
                        else
                        {
                            // The regex drops the leading ", " that the first exchange would
                            // otherwise start with.
                            tmpStr = Regex.Replace(tmpStr + ", " + Convert.ToString(dr["RealExchange"]), @"^, ", "");
                        }
                    }
                }
                returnString = returnString + "####" + seg + ": " + tmpStr;
            }

            // The "####" separators join the segments; the leading one is removed and the rest
            // become " ◙ ".
            return Regex.Replace(returnString, @"^####", "").Replace("####", " ◙ ");
        }

        public static string getAnnualIncomeRange(long annualIncome)
        {
            string range = "Not Applicable";

            // The bounds overlap at the edges: 100000 and 500000 both give "Rs. 1-5 Lacs", and
            // 10000001 gives the top band. Zero or a negative amount gives "Not Applicable".
            if (annualIncome <= 0) range = "Not Applicable";
            else if (annualIncome < 100000) range = "Less than Rs. 1 Lac";
            else if (annualIncome < 500001) range = "Rs. 1-5 Lacs";
            else if (annualIncome < 1000001) range = "Rs. 5-10 Lacs";
            else if (annualIncome < 2500001) range = "Rs. 10-25 Lacs";
            else if (annualIncome < 10000001) range = "Rs. 25 Lacs - 1 Core";
            else if (annualIncome > 10000000) range = "More than Rs. 1 Core";

            return range;
        }

        public static garvaNor.ssDataTable getMsgTemplateDt(string TempId)
        {
            garvaNor.ssDataFilter sFilter = new garvaNor.ssDataFilter("MsgTemplates");
            // Single quotes are doubled so the id stays one SQL string literal; null is treated as
            // empty.
            sFilter.AddWhere("TempId='" + (TempId ?? "").Replace("'", "''") + "'");
            return sFilter.getDataTable();
        }

        public static string getMsgTemplate(string TempId, bool isSMS = false)
        {
            string returnData = "";
            var dt = getMsgTemplateDt(TempId);
            if (dt.Rows.Count > 0)
                returnData = isSMS ? Convert.ToString(dt.Rows[0]["Sms"]) : Convert.ToString(dt.Rows[0]["Html"]);
            return returnData;
        }

        public static string replaceHTMLTemplateHEADBODY(string data)
        {
            //While saving HTML email Templates into table, when using HTML editor remove below unnessary HTML tags, it will create problem while un-encoding since <> tags available on the content
            data = data.Replace("<HEAD></HEAD>", "").Replace(@"<BODY contentEditable=true>", "").Replace("</BODY>", "").Replace("<HEAD><TITLE>Title of the document</TITLE></HEAD>", "");
            // Both uppercase and lowercase forms of the editor's wrapper tags are removed.
            data = data.Replace("<head></head>", "").Replace(@"<body contenteditable=""true"">", "").Replace("</body>", "").Replace("<head><title>Title of the document</title></head>", "");
            data = data.Replace(@" contenteditable=true", "");
            // Turns the "#amp#" marker back into a literal ampersand.
            data = data.Replace("#amp#", "&");
            return data;
        }

        public static string getSMSTemplateDLTCID(string TempId)
        {
            // The key is the fixed prefix plus the template id, so "OTP1" looks up
            // "DLTCID_TEMPLATE_OTP1"; the result is trimmed.
            return garvaNor.ssFunctions.GetKeyData("DLTCID_TEMPLATE_" + TempId).Trim();
        }

    }
}
