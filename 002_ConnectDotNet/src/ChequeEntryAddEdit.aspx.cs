/*
 * Serves a web form that records a received cheque or bank transfer against a client and saves it
 * as a row in the BRANCHQ table, either as a new row or as an edit of an existing one. Page_Load
 * rejects sessions whose login type is missing or not one of four types, and loads the row named
 * by the "idn" query value. It then fills the segment list, and for an edit it replays the
 * segment, receiving-bank, client and account handlers through ShowData. Choosing a segment stores
 * the table, columns, company and permitted ids in session, and the static GetCompletionList reads
 * them back to suggest clients. SaveData checks every field, writes the row through a data adapter
 * and attaches any cheque image left in the temp folder by btnUpload_Click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

using TalmeDex;
using AjaxControlToolkit;

using DevExpress.Web;
using garvaNor;
using System.Drawing;


namespace Connect_DotNet
{
    public partial class ChequeEntryAddEdit : TalmeDex.shPageClass
    {
        /// <summary>
        /// Defaults for non-depository segments. cboSegment_SelectedIndexChanged overwrites these
        /// and copies them into session, because the static GetCompletionList cannot read page
        /// fields.
        /// </summary>
        static string cTableName = "DLMAST";
        static string cDescrField = "descr";
        /// <summary>
        /// Third column matched by the completion search and shown in brackets. It is never
        /// reassigned, so it is queried against CLLIST as well as DLMAST.
        /// </summary>
        static string cUccField = "nse_alias";
        static string cSubCdField = "subcd";
        static string cCo = "";
        /// <summary>
        /// Quoted, comma-joined list of the ids the login may see, such as B1','B2.
        /// GetCompletionList strips the quotes and binds each id as its own parameter.
        /// </summary>
        static string cFilterIds = "";

        static string cLoginType = "";
        static string cUserName = "";

        /// <summary>
        /// Both the gate checks and the optional save run on every request, including postbacks.
        /// Control setup only runs on the first GET.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both values are lower-cased here, so later comparisons use lower-case literals.
            cLoginType = ssApp.oApp.SessionVars.cLoginType.ToLower();
            cUserName = ssApp.oApp.SessionVars.UserName.ToLower();

            //Restrict web access to login type only
            if (string.IsNullOrEmpty(cLoginType))
            {
                // The form is hidden instead of redirecting, and returning early skips saving and
                // control setup.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alert('Session expired please login again!');", true);
                frmChequeEntries.Style.Add("display", "none");
                return;
            }
            // Only these four login types may use the page. GetCompletionList repeats the same
            // list.
            if (!"branch,crm,sub-broker,dealer".Split(',').Contains(cLoginType))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alert('" + cLoginType + "- Login type not allowed');", true);
                frmChequeEntries.Style.Add("display", "none");
                return;
            }

            string branch_ids = "";
            // A user named manager sees any row. Every other user is limited to rows whose
            // weblogin and webuser match their own session.
            if (ssApp.oApp.SessionVars.UserName.ToLower() != "manager")
            {
                branch_ids = " AND BranChq.weblogin=@weblogin AND BranChq.webuser=@webuser";
            }

            DataTable tblBranChq = new System.Data.DataTable();
            // An idn query value means edit mode. Loading the row first proves that it exists and
            // belongs to this login before any save or display.
            if (!string.IsNullOrEmpty(Request.QueryString["idn"]))
            {
                // The null-or-empty branch can't be reached inside this if, so the raw query value
                // is always bound.
                string idn = string.IsNullOrEmpty(Request.QueryString["idn"]) ? "0" : Request.QueryString["idn"];
                string sql = $@"SELECT co,accd,tt,subcode,narr,amtcr,cheqno,cheqdt,bankcd,acno,LETTREF  
								FROM {CommonFunctions.getCurrentDbTableName("BRANCHQ")} WHERE idn=@idn" + branch_ids;
                SqlCommand cmd = new SqlCommand(sql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@idn", idn);
                cmd.Parameters.AddWithValue("@weblogin", ssApp.oApp.SessionVars.cLoginType);
                cmd.Parameters.AddWithValue("@webuser", ssApp.oApp.SessionVars.UserName);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.Fill(tblBranChq);
                // Zero rows means a wrong idn or a row owned by another user, and both stop the
                // page the same way.
                if (tblBranChq.Rows.Count < 1)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alert('idn not found!');", true);
                    frmChequeEntries.Style.Add("display", "none");
                    return;
                }
            }

            // A buttonclicked query value triggers a save during page load. The row id comes from
            // the query string and is parsed with int.Parse, which throws on non-numeric text.
            if (Request.QueryString["buttonclicked"] != null)
            {
                if (Request.QueryString["idn"] != null)
                {
                    SaveData(int.Parse(Request.QueryString["idn"]));
                }
                else
                {
                    SaveData();
                }
            }

            if (!Page.IsPostBack)
            {
                //Decide compulsion on debit account no
                string acnoweb = garvaNor.ssFunctions.GetSysProp("SYSTEM", "SYS_ACNOWEB", "", "", null, "Simple").ToString().Trim();
                cboAccNo.Visible = acnoweb == "Simple";
                txtAccNo.Visible = acnoweb == "Stringent";

                // New entries default the cheque date to today. ShowData replaces it when editing.
                dtCheque.Value = DateTime.Today.Date;

                shSegments segment = new shSegments();
                foreach (shSegments.shSegment item in segment.GetSegmentList())
                {
                    // Segments of these systems are never offered.
                    if (new[] { "LIVE", "MF", "PMS", "PWM", "ACC", "NBFC" }.Contains(item.System.ToUpper()))
                        continue;
                    // Depository segments appear only for the depository company tied to this
                    // user.
                    if (item.System.ToUpper() == "NSDL" && item.Co != ssApp.oApp.SessionVars.cUserNSDLco)
                        continue;
                    if (item.System.ToUpper() == "CDSL" && item.Co != ssApp.oApp.SessionVars.cUserCDSLco)
                        continue;
                    // The display text is the exchange, followed by the DP id in brackets when
                    // there is one, for example "NSDL [X1]". The item value is the company code,
                    // which SaveData stores in co.
                    string sText = item.Exchange + (item.DpId != "" ? " [" + item.DpId + "]" : "");
                    cboSegment.Items.Add(new ListEditItem(sText, item.Co));
                }

                AutoCompleteExtender1.CompletionSetCount = 10;

                if (Request.QueryString["idn"] != null)
                {
                    // Runs only after the segment list is filled, because ShowData selects a
                    // segment by its value.
                    ShowData(tblBranChq);
                }
            }
        }

        /// <summary>
        /// Resets the receiving bank, then rebuilds the search state and the bank list for the
        /// chosen segment. ShowData also calls this directly with null arguments.
        /// </summary>
        protected void cboSegment_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Clear bank on segment change
            cboRecvBank.Items.Clear();
            cboRecvBank.SelectedIndex = -1;
            txtRecvAcc.Text = "";

            // Depository segments search the CLLIST table by holder name and beneficiary account,
            // scoped to the segment's company. All others search DLMAST with no company filter.
            if (cboSegment.Text.StartsWith("NSDL") || cboSegment.Text.StartsWith("CDSL"))
            {
                cTableName = "CLLIST";
                cDescrField = "ben1holder";
                cSubCdField = "benacnum";
                cCo = cboSegment.SelectedItem.Value.ToString();
            }
            else
            {
                cTableName = "DLMAST";
                cDescrField = "descr";
                cSubCdField = "subcd";
                cCo = "";
            }
            cFilterIds = "";
            if (ssApp.oApp.SessionVars.cLoginType.ToLower() == "branch" && !string.IsNullOrEmpty(ssApp.oApp.SessionVars.BranchId))
            {
                // Branch logins may see their own branch plus any extra branches in BranchList.
                // For BranchId B1 and BranchList "B2,B3" this gives B1','B2','B3.
                cFilterIds = ssApp.oApp.SessionVars.BranchList.ssEmpty() ? ssApp.oApp.SessionVars.BranchId : ssApp.oApp.SessionVars.BranchId + "','" + ssApp.oApp.SessionVars.BranchList.Replace("'", "").Replace(",", "','");
            }
            else if (ssApp.oApp.SessionVars.cLoginType.ToLower() == "crm")
            {
                // CRM logins combine OrgCode with OrgList in the same quoted format. Unlike the
                // branch case, quotes are not stripped from OrgList first.
                cFilterIds = ssApp.oApp.SessionVars.OrgList.ssEmpty() ? ssApp.oApp.SessionVars.OrgCode : ssApp.oApp.SessionVars.OrgCode + "','" + ssApp.oApp.SessionVars.OrgList.Replace(",", "','");
            }
            else if (ssApp.oApp.SessionVars.cLoginType.ToLower() == "sub-broker")
            {
                cFilterIds = ssApp.oApp.SessionVars.SbCode;
            }
            else if (ssApp.oApp.SessionVars.cLoginType.ToLower() == "dealer")
            {
                cFilterIds = ssApp.oApp.SessionVars.DlrCode;
            }
            // The order of this array is fixed. GetCompletionList reads the fields back by
            // position 0 to 4.
            Session["ChequeEntryAddEdit_Segment"] = new string[] { cTableName, cDescrField, cSubCdField, cCo, cFilterIds };

            shSegmentBanks segmentBanks = null;
            List<shSegmentBanks.shBank> banks = null;
            // For depository segments the full segment text is tried first. If no returned bank
            // has exactly that exchange text, the lookup is repeated with only the first word, for
            // example "NSDL" from "NSDL [X1]".
            if (cboSegment.Text.StartsWith("NSDL", StringComparison.InvariantCultureIgnoreCase) || cboSegment.Text.StartsWith("CDSL", StringComparison.InvariantCultureIgnoreCase))
            {
                segmentBanks = new shSegmentBanks(cboSegment.Value.ToString(), cboSegment.Text);
                banks = segmentBanks.GetBankList();
                int iCnt = 0;
                foreach (shSegmentBanks.shBank bank in banks)
                {
                    if (bank.Exchange == cboSegment.Text) iCnt++;
                }
                if (iCnt == 0)
                {
                    segmentBanks = new shSegmentBanks(cboSegment.Value.ToString(), cboSegment.Text.Split()[0]);
                }
            }
            else
            {
                segmentBanks = new shSegmentBanks(cboSegment.Value.ToString(), "");
            }

            foreach (shSegmentBanks.shBank bank in segmentBanks.GetBankList())
            {
                // Each item's value is "TT - AcNo". SaveData reads the tt column from the part
                // before the hyphen, and ShowData matches a stored tt against the start of this
                // value.
                cboRecvBank.Items.Add(new ListEditItem(bank.Descr, bank.TT + " - " + bank.AcNo));
            }
            // The first bank is preselected, so the receiving bank is only empty when the segment
            // has no banks.
            if (cboRecvBank.Items.Count > 0)
            {
                cboRecvBank.SelectedIndex = 0;
                txtRecvAcc.Text = cboRecvBank.Value.ToString();
            }
        }

        /// <summary>
        /// Page method for the client auto-complete box. It runs without a page instance, so all
        /// segment context comes from session, falling back to DLMAST defaults when session holds
        /// none.
        /// </summary>
        [System.Web.Script.Services.ScriptMethod()]
        [System.Web.Services.WebMethod(EnableSession = true)]
        public static List<string> GetCompletionList(string prefixText, int count)
        {
            string[] segState = HttpContext.Current.Session?["ChequeEntryAddEdit_Segment"] as string[] ?? new string[] { "DLMAST", "descr", "subcd", "", "" };
            string cTableName = segState[0], cDescrField = segState[1], cSubCdField = segState[2], cCo = segState[3], cFilterIds = segState[4];
            string cLoginType = ssApp.oApp.SessionVars.cLoginType.ToLower();
            string cUserName = ssApp.oApp.SessionVars.UserName.ToLower();
            // Clients are suggested only to the logins that the page itself lets in
            if (!"branch,crm,sub-broker,dealer".Split(',').Contains(cLoginType))
                return new List<string>();
            String sqlString = "";
            String sWhere1 = "";
            String sWhere2 = "";
            String sWhere3 = "";
            // A non-empty company means a depository segment. Rows are then restricted to that
            // company and to BENSTAT values 1 to 3.
            if (cCo != "")
            {
                sWhere2 = "AND CO = @cCo";
                sWhere3 = "AND BENSTAT IN (1,2,3)";
            }
            List<string> filterParams = new List<string>();
            // Quotes are removed and the ids split on commas, giving @filterIdParam0,
            // @filterIdParam1 and so on. An empty filter still yields one empty id.
            foreach (string id in cFilterIds.Replace("'", "").Split(','))
            {
                filterParams.Add(id);
            }
            List<string> filterParamNames = filterParams.Select((c, index) => $"@filterIdParam{index}").ToList();

            // Branch users are limited to their branch ids unless the user is manager or no ids
            // are known.
            if (cLoginType == "branch" && cUserName != "manager" && !string.IsNullOrEmpty(cFilterIds))
            {
                sWhere1 = "AND BRANCHID IN (" + string.Join(", ", filterParamNames) + ")";
            }
            else if (cLoginType == "crm")
            {
                // For CRM the latest ORGCLIENT row per client is found among the permitted org
                // codes, then joined to DLMAST to get each client's subcode and alias.
                sqlString = $@"WITH CTE1 AS (SELECT MAX(effectdate) AS EffectDate,subcd from {CommonFunctions.getCurrentDbTableName("ORGCLIENT")} 
								WHERE orgcode IN (" + string.Join(", ", filterParamNames) + $@") GROUP BY subcd)
								SELECT OrgClient.subcd AS SubCd,nse_alias from {CommonFunctions.getCurrentDbTableName("ORGCLIENT")} AS OrgClient 
								JOIN CTE1 ON OrgClient.subcd=CTE1.subcd AND OrgClient.effectdate=CTE1.EffectDate
								JOIN {CommonFunctions.getCurrentDbTableName("DLMAST")} DlMast on DlMast.subcd=OrgClient.SubCd";
                DataTable dlClient = new DataTable();
                using (SqlCommand cmd = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection))
                {
                    for (var i = 0; i < filterParams.Count; i++)
                    {
                        cmd.Parameters.AddWithValue($"@filterIdParam{i}", filterParams[i]);
                    }
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd);
                    dataAdapter.Fill(dlClient);
                }
                // The client list is turned into a literal IN list. Depository segments match on
                // alias, the others on the segment's subcode column. Embedded quotes are doubled.
                if (cCo != "")
                {
                    sWhere1 = "AND nse_alias IN ('";
                    foreach (DataRow row in dlClient.Rows)
                    {
                        string sSubCd = row["nse_alias"].ToString().Trim();
                        if (sSubCd != "")
                        {
                            sWhere1 += sSubCd.Replace("'", "''") + "','";
                        }
                    }
                }
                else
                {
                    sWhere1 = "AND " + cSubCdField + " IN ('";
                    foreach (DataRow row in dlClient.Rows)
                    {
                        sWhere1 += row["SubCd"].ToString().Trim().Replace("'", "''") + "','";
                    }
                }
                // With no clients the list stays "IN ('", which becomes "IN ('')" and only matches
                // empty values. Otherwise the trailing "','" loses its last two characters before
                // ")" is added, so "('A','B','" becomes "('A','B')".
                sWhere1 = sWhere1.EndsWith("('") ? sWhere1 + "')" : sWhere1.Substring(0, sWhere1.Length - 2) + ")";
            }
            else if (cLoginType == "sub-broker")
            {
                // Depository tables are linked through nse_alias to DLMAST rows of the permitted
                // sub-broker. Other segments filter SBCODE directly.
                if (cCo != "")
                {
                    sWhere1 = $"AND nse_alias IN (SELECT DlMast.nse_alias from {CommonFunctions.getCurrentDbTableName("DLMAST")} AS DlMast WHERE sbcode IN (" + string.Join(", ", filterParamNames) + $"))";
                }
                else
                {
                    sWhere1 = "AND SBCODE IN (" + string.Join(", ", filterParamNames) + ")";
                }
            }
            else if (cLoginType == "dealer")
            {
                // The dealer case follows the same pattern as sub-broker, using dlrcode.
                if (cCo != "")
                {
                    sWhere1 = $"AND nse_alias IN (SELECT DlMast.nse_alias from {CommonFunctions.getCurrentDbTableName("DLMAST")} AS DlMast WHERE dlrcode in (" + string.Join(", ", filterParamNames) + $"))";
                }
                else
                {
                    sWhere1 = "AND DLRCODE in (" + string.Join(", ", filterParamNames) + ")";
                }
            }

            // The prefix is matched anywhere in the description, subcode or alias. Results look
            // like "Name [subcode] [alias]" with the subcode as the value, and ShowData relies on
            // that bracket layout. The count argument becomes the TOP limit.
            sqlString = $@"SELECT TOP {count.ToString()} RTRIM({cDescrField}) + ' [' + RTRIM({cSubCdField}) + '] [' + RTRIM({cUccField}) + ']' AS Entity, RTRIM({cSubCdField}) AS SubCd
						FROM {CommonFunctions.getCurrentDbTableName(cTableName)}
						WHERE ({cDescrField} LIKE '%' + @prefixText + '%' OR {cSubCdField} LIKE '%' + @prefixText + '%' OR {cUccField} LIKE '%' + @prefixText + '%') 
						{sWhere1} {sWhere2} {sWhere3} ORDER BY {cDescrField} ASC";
            DataTable dl = new DataTable();
            using (SqlCommand cmd = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                for (var i = 0; i < filterParams.Count; i++)
                {
                    cmd.Parameters.AddWithValue($"@filterIdParam{i}", filterParams[i]);
                }
                // @cCo and every filter parameter are bound even when the chosen WHERE fragments
                // do not use them.
                cmd.Parameters.AddWithValue("@cCo", cCo);
                cmd.Parameters.AddWithValue("@prefixText", prefixText);
                SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd);
                dataAdapter.Fill(dl);
            }
            List<string> items = new List<string>();
            foreach (DataRow dr in dl.Rows)
            {
                items.Add(AutoCompleteExtender.CreateAutoCompleteItem(dr["Entity"].ToString(), dr["SubCd"].ToString()));
            }
            return items;
        }

        /// <summary>
        /// Rebuilds the client's registered accounts after a client is chosen, using the subcode
        /// held in hdnSubCd. It returns early when there is no client text or no segment.
        /// </summary>
        protected void txtClient_TextChanged(object sender, EventArgs e)
        {
            //Clear client bank on client change
            cboAccNo.Items.Clear();
            cboAccNo.SelectedIndex = -1;
            txtAccNo.Text = "";
            txtBank.Text = "";
            hdnBankCd.Value = "";

            if (txtClient.Text.Trim() == "" || cboSegment.Value == null)
                return;

            // Accounts are only loaded when the combo mode is active. In text-box mode the account
            // is checked later by txtAccNo_TextChanged.
            if (cboAccNo.Visible == true)
            {
                shEntityBanks bank = new shEntityBanks(hdnSubCd.Value, cboSegment.Value.ToString());
                foreach (shEntityBanks.shBank bnk in bank.GetBankList())
                {
                    string sText = bnk.Type + " - " + bnk.AcNo;
                    // Each item's value is "BankCd,Descr". SaveData takes the bank code before the
                    // comma, and the bank name shown here is the part after it.
                    string sValue = bnk.BankCd + "," + bnk.Descr;
                    cboAccNo.Items.Add(new ListEditItem(sText, sValue));
                }
                if (cboAccNo.Items.Count > 0)
                {
                    cboAccNo.SelectedIndex = 0;
                    txtBank.Text = cboAccNo.Value.ToString().Split(',')[1];
                }
            }
        }

        /// <summary>
        /// Checks a typed account number against the client's registered accounts for the selected
        /// segment, using an exact match on the trimmed text.
        /// </summary>
        protected void txtAccNo_TextChanged(object sender, EventArgs e)
        {
            hdnBankCd.Value = "";
            txtBank.ForeColor = System.Drawing.Color.Black;
            txtBank.Text = "";

            if (txtClient.Text.Trim() == "" || cboSegment.Value == null)
                return;
            shEntityBanks bank = new shEntityBanks(hdnSubCd.Value, cboSegment.Value.ToString());
            List<shEntityBanks.shBank> banks = bank.GetBankList();
            shEntityBanks.shBank found = banks.Find(b => b.AcNo == txtAccNo.Text.Trim());
            // An unknown number clears the box, so SaveData's empty-account check blocks the save.
            // hdnBankCd stays empty.
            if (found == null)
            {
                txtAccNo.Text = "";
                txtBank.ForeColor = System.Drawing.Color.Crimson;
                txtBank.Text = "Unregistered client bank . . .";
            }
            else
            {
                // A match rewrites the box as "Type - AcNo", the layout SaveData splits on the
                // hyphen to store acno.
                txtAccNo.Text = found.Type + " - " + found.AcNo;
                txtBank.Text = found.Descr;
                hdnBankCd.Value = found.BankCd;
            }
        }

        /// <summary>
        /// The button path always saves as a new row, with id 0.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Fills the form from a loaded BRANCHQ row by replaying the same handlers a user would
        /// trigger. Segment, receiving bank, client and client accounts are restored in that order,
        /// because each list depends on the one before it.
        /// </summary>
        private void ShowData(DataTable tblBranChq)
        {
            DataRow drBranChq = tblBranChq.Rows[0];
            cboSegment.Value = drBranChq["co"].ToString();
            // Called directly so the bank list and session search state exist before the stored
            // values are matched against them.
            cboSegment_SelectedIndexChanged(null, null);

            foreach (ListEditItem item in cboRecvBank.Items)
            {
                if (item.Value.ToString().StartsWith(drBranChq["tt"].ToString()))
                {
                    cboRecvBank.SelectedItem = item;
                    txtRecvAcc.Text = item.Value.ToString();
                    break;
                }
            }
            string sSubCode = drBranChq["subcode"].ToString().Trim();
            // Searches with the stored subcode and no row limit, then keeps the first suggestion
            // whose brackets hold exactly that subcode.
            string sCompletion = GetCompletionList(sSubCode, int.MaxValue).FirstOrDefault(s => s.Contains(" [" + sSubCode + "] [")) ?? "";
            if (sCompletion != "")
                txtClient.Text = sCompletion.Substring(sCompletion.IndexOf(':') + 2, sCompletion.IndexOf(',') - sCompletion.IndexOf(':') - 3);
            hdnSubCd.Value = drBranChq["subcode"].ToString();
            // Needs hdnSubCd set first, because the account list is loaded for that subcode.
            txtClient_TextChanged(null, null);

            foreach (ListEditItem item in cboAccNo.Items)
            {
                // Stored bank codes are matched against the start of the "BankCd,Descr" value.
                if (item.Value.ToString().StartsWith(drBranChq["bankcd"].ToString()))
                {
                    cboAccNo.SelectedItem = item;
                    txtBank.Text = cboAccNo.Value.ToString().Split(',')[1];
                    break;
                }
            }
            txtAmount.Text = drBranChq["amtcr"].ToString();
            txtChequeNo.Text = drBranChq["cheqno"].ToString();
            dtCheque.Value = drBranChq["cheqdt"];
            txtNarration.Text = drBranChq["narr"].ToString();
            // A DBNull column value is not null, so this branch runs for every row. The text box
            // is refilled and checked even in combo mode.
            if (drBranChq["acno"] != null)
            {
                txtAccNo.Text = drBranChq["acno"].ToString().Trim();
                txtAccNo_TextChanged(null, null);
            }

            if (drBranChq["LETTREF"] != null)
            {
                txtReference.Text = drBranChq["LETTREF"].ToString().Trim();
            }
        }

        /// <summary>
        /// Validates the form, then inserts a row (nIdn 0) or updates the row with that idn. The
        /// outcome is reported through CommonFunctions.GetJson with a message and a success flag.
        /// </summary>
        private void SaveData(int nIdn = 0)
        {
            CommonFunctions oCommon = new CommonFunctions();

            //Validate data
            string msg = "";
            // All checks run and their messages are joined with <br/>, so the user sees every
            // problem at once.
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.cLoginType.Trim()))
            {
                msg += "Session expired please login again!<br/>";
            }
            if (cboSegment.Text == "")
            {
                msg += "Segment not selected . . . !<br/>";
            }
            if (cboRecvBank.Text == "")
            {
                msg += "The receiving bank account is not selected . . . !<br/>";
            }
            if (txtClient.Text == "")
            {
                msg += "Client not selected . . . !<br/>";
            }
            // Only the visible account control is required. If neither is visible, no account
            // check applies.
            if (cboAccNo.Visible == true && cboAccNo.Text == "")
            {
                msg += "The Client's bank account is not selected . . . !<br/>";
            }
            else if (txtAccNo.Visible == true && txtAccNo.Text == "")
            {
                msg += "The Client's bank account is not selected . . . !<br/>";
            }
            double amount;
            // Text that does not parse and a value of exactly zero are both rejected. Negative
            // amounts pass.
            if (!double.TryParse(txtAmount.Text, out amount) || amount == 0)
            {
                msg += "Amount cannot be ZERO . . . !<br/>";
            }

            // Accepts exactly six digits or the literal words NEFT or RTGS, case-sensitive.
            if (!System.Text.RegularExpressions.Regex.IsMatch(txtChequeNo.Text, @"^[0-9]{6}$") && txtChequeNo.Text != "NEFT" && txtChequeNo.Text != "RTGS")
            {
                msg += "Enter a valid 6 digit Cheque Number or one the following Values NEFT,RTGS!<br/>";
            }
            if (dtCheque.Value == null)
            {
                msg += "Cheque date not provided . . . !<br/>";
            }
            if (txtNarration.Text == "")
            {
                msg += "A narration has to be written . . . !";
            }
            if (msg != "")
            {
                oCommon.GetJson(Response, msg, false);
            }
            else
            {
                string whereClause = "";
                if (nIdn == 0)
                {
                    // For a new entry the 1=2 condition returns no rows, giving an empty table
                    // with the right columns for NewRow.
                    whereClause = "1=2";
                }
                else
                {
                    whereClause = "idn=@nIdn";
                }
                string sql = $@"SELECT co,idn,vrdt,branchid,tt,p_r,accd,subcode,narr,amtcr,cheqno,cheqdt,bankcd,acno,weblogin,webuser,img,LETTREF  
								FROM {CommonFunctions.getCurrentDbTableName("BRANCHQ")} WHERE " + whereClause;
                DataTable dtBranChq = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@nIdn", nIdn);
                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                adp.SqlBuildCommands();
                adp.Fill(dtBranChq);

                DataRow drBranChq = null;
                if (nIdn == 0)
                {
                    drBranChq = dtBranChq.NewRow();
                    drBranChq["idn"] = 0;
                    dtBranChq.Rows.Add(drBranChq);
                }
                else
                {
                    // Edit mode expects the row to still exist. Page_Load has already checked its
                    // ownership.
                    drBranChq = dtBranChq.Rows[0];
                }

                drBranChq["co"] = cboSegment.Value;
                drBranChq["vrdt"] = garvaNor.ssFunctions.GetServerDateTime(true);
                // Takes the part of "TT - AcNo" before the first hyphen, with leading spaces
                // trimmed.
                drBranChq["tt"] = cboRecvBank.Value.ToString().Split('-')[0].TrimStart();
                drBranChq["p_r"] = "R";
                // The accd code and the branch lookup depend on whether the segment text begins
                // with NSDL, CDSL or anything else.
                if (cboSegment.Text.StartsWith("NSDL"))
                {
                    drBranChq["accd"] = "63";
                    drBranChq["branchid"] = ssApp.oApp.SessionVars.GetBranchIdOfClient(hdnSubCd.Value, "NSDL", cboSegment.Value.ToString());
                }
                else if (cboSegment.Text.StartsWith("CDSL"))
                {
                    drBranChq["accd"] = "64";
                    drBranChq["branchid"] = ssApp.oApp.SessionVars.GetBranchIdOfClient(hdnSubCd.Value, "CDSL", cboSegment.Value.ToString());
                }
                else
                {
                    drBranChq["accd"] = "62";
                    drBranChq["branchid"] = ssApp.oApp.SessionVars.GetBranchIdOfClient(hdnSubCd.Value, "", "");
                }
                drBranChq["subcode"] = hdnSubCd.Value;
                drBranChq["narr"] = txtNarration.Text.Trim();
                // amtcr stores the raw text, not the parsed double checked above.
                drBranChq["amtcr"] = txtAmount.Text;
                drBranChq["cheqno"] = txtChequeNo.Text;
                drBranChq["cheqdt"] = dtCheque.Value;
                drBranChq["LETTREF"] = txtReference.Text;

                if (cboAccNo.Visible == true)
                    drBranChq["bankcd"] = cboAccNo.Value.ToString().Split(',')[0];
                else if (txtAccNo.Visible == true)
                    drBranChq["bankcd"] = hdnBankCd.Value;

                // Both controls hold "Type - AcNo", so the part after the first hyphen is stored
                // as the account number.
                if (cboAccNo.Visible == true)
                    drBranChq["acno"] = cboAccNo.Text.Split('-')[1].TrimStart();
                else if (txtAccNo.Visible == true)
                    drBranChq["acno"] = txtAccNo.Text.Split('-')[1].TrimStart();

                drBranChq["weblogin"] = ssApp.oApp.SessionVars.cLoginType;
                drBranChq["webuser"] = ssApp.oApp.SessionVars.UserName;
                //HandleImageUpload
                if (lblUploadStatus.Text == "Successfully Uploaded" && hdnFileName.Value != "")
                {
                    string sSourceFilePath = GetTempImagePath(hdnFileName.Value);
                    drBranChq["img"] = File.ReadAllText(sSourceFilePath, System.Text.Encoding.Default);
                    File.Delete(sSourceFilePath);
                }
                // Success requires exactly one affected row. On success the form is cleared and a
                // success response is written.
                if (adp.Update(dtBranChq) == 1)
                {
                    ClearData();
                    oCommon.GetJson(Response, "", true);
                }
                else
                {
                    oCommon.GetJson(Response, "Error in saving. Please retry.", false);
                }
            }
        }

        /// <summary>
        /// Builds the full path of a file in the TempImages folder using only the file-name part of
        /// the input. It throws when the resolved path falls outside that folder or names the
        /// folder itself.
        /// </summary>
        private string GetTempImagePath(string sFileName)
        {
            string sFolder = Path.GetFullPath(Page.MapPath("TempImages")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string sPath = Path.GetFullPath(Path.Combine(sFolder, Path.GetFileName(sFileName ?? "")));
            if (!sPath.StartsWith(sFolder, StringComparison.OrdinalIgnoreCase) || sPath.Length == sFolder.Length)
                throw new ArgumentException("Invalid image file name.");
            return sPath;
        }

        /// <summary>
        /// Resets the entry fields after a save. Segment, reference, account text box and upload
        /// label keep their values.
        /// </summary>
        private void ClearData()
        {
            cboRecvBank.SelectedIndex = -1;
            txtRecvAcc.Text = "";
            txtClient.Text = "";
            cboAccNo.SelectedIndex = -1;
            txtBank.Text = "";
            txtAmount.Text = "";
            txtChequeNo.Text = "";
            dtCheque.Text = "";
            dtCheque.Value = null;
            txtNarration.Text = "";
            hdnFileName.Value = "";
        }

        /// <summary>
        /// Saves a chosen cheque image to the temp folder under a fresh name and records that name
        /// for SaveData. Any exception clears the name and shows Upload Failed.
        /// </summary>
        protected void btnUpload_Click(object sender, EventArgs e)
        {
            try
            {
                // Red is set first, so every rejection or failure message shows in red. Only
                // success switches to blue.
                lblUploadStatus.ForeColor = Color.Crimson;
                if (uldChequeImage.HasFile)
                {
                    bool isTooBig = false, isWrongFileType = false;
                    // Size is capped at 1000000 bytes and only the listed image extensions are
                    // accepted. The two out flags say which rule failed, and both messages are
                    // shown when both apply.
                    bool isValid = ssFunctions.ValidateImageUploadFromWeb(uldChequeImage.PostedFile, 1000000, new string[] { ".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff" }, out isTooBig, out isWrongFileType);
                    string sMsg = "";
                    if (!isValid)
                    {
                        if (isTooBig)
                            sMsg += "Image file size must be within 1MB" + "\n";
                        if (isWrongFileType)
                            sMsg += "Image file format allowed are .png, .jpg, .jpeg, .bmp, .tif, .tiff";
                        hdnFileName.Value = "";
                        lblUploadStatus.Text = sMsg;
                        return;
                    }
                    // The name combines the client subcode, a new GUID without dashes and the
                    // lower-cased original extension, so repeated uploads don't overwrite each
                    // other.
                    hdnFileName.Value = "TempChequeEntry_" + hdnSubCd.Value + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(uldChequeImage.FileName).ToLower();
                    string sDestFilePath = GetTempImagePath(hdnFileName.Value);
                    // The folder may not exist yet. GetTempImagePath only resolves paths, so the
                    // folder is created before the file is written.
                    if (!Directory.Exists(Page.MapPath("TempImages")))
                    {
                        Directory.CreateDirectory(Page.MapPath("TempImages"));
                    }
                    uldChequeImage.SaveAs(sDestFilePath);
                    lblUploadStatus.ForeColor = Color.MediumBlue;
                    // SaveData compares this exact text to decide whether to attach the image.
                    lblUploadStatus.Text = "Successfully Uploaded";
                }
            }
            catch
            {
                hdnFileName.Value = "";
                lblUploadStatus.Text = "Upload Failed";
            }
        }
    }
}
