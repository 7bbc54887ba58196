/*
 * Collects a client's account change requests into a DataTable kept in Session under
 * "dtAccountModification" and shows them in grdModificationRequests. populateData reads the chosen
 * change type from the hdnModType hidden field and routes it through addModification.
 * addModification keeps at most one row per modType and rebinds the grid after every call. Bank
 * and DP changes are read from the "dtBanks" and "dtDP" session tables. Segment changes come from
 * comparing the checkbox list with the current segment statuses. Helper methods read KRAMASTER
 * code lists and an INI setting, and fill the instruction and terms HTML from message templates,
 * inserting the broker name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Data;
using System.Data.SqlClient;
using garvaNor;
using System.Net.Http;
using Newtonsoft.Json;
using static Connect_DotNet.eKYC.eKYCfunctions;
using System.Security;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification: commonPageClass
    {
        /// <summary>
        /// Filled by AddtermsandconditionsHTML and null until that method runs; it is public, so it
        /// can be read from outside the class.
        /// </summary>
        public string termsandconditionsHTML;

        #region Modification types

        /// <summary>
        /// These strings are compared with hdnModType.Value in populateData. The first five and the
        /// opt-out must match exactly. The others are matched with Contains, so the hidden value
        /// may carry extra text, and that full text becomes the modType key.
        /// </summary>
        public const string typeUpdateMobile = "Update Mobile";
        public const string typeUpdateEmail = "Update Email";
        public const string typeUpdateAddress = "Update Address";
        public const string typeUpdateDOB = "Update DOB";
        public const string typeUpdateIncomeRange = "Update Income Range";

        /// <summary>
        /// Within the else-if chain in populateData, Remove Nominee is tested before Update
        /// Nominee, and Update Nominee before Add Nominee, so a value containing more than one of
        /// these takes the earliest branch.
        /// </summary>
        public const string typeOptoutNomination = "Opt out of Nomination";

        public const string typeSetSecondaryBank = "Set Secondary Bank";

        public const string typeAddAuthorizedRepresentative = "Add Authorized Representative";

        /// <summary>
        /// The DP branch tests for " DP" with a leading space, so a value holding "DDPI" does not
        /// match it and falls through to the DDPI branch.
        /// </summary>
        public const string typeAddDP = "Add DP";
        public const string typeSetPrimaryDP = "Set Primary DP";
        public const string typeSetSecondaryDP = "Set Secondary DP";

        public const string typeDDPI = "DDPI";
        public const string typeUpdateSegments = "Update Segments";
        /// <summary>
        /// Appended with no space to the segment code from a checkbox value to build that segment's
        /// modType, so each segment code has one slot in the request list.
        /// </summary>
        public const string Segment = "Segment";
        #endregion

        #region Status
        public const string statusSetSecondary = "Set Secondary";
        /// <summary>
        /// CSS display value used by showErrorMsg to reveal the error panel.
        /// </summary>
        public const string displayBlock = "block";
        #endregion

        #region Segments
        /// <summary>
        /// Compared with the status column returned by getAvailableSegments, to decide whether a
        /// ticked or unticked segment is a change.
        /// </summary>
        public const string Active = "Active";
        public const string Activate = "Activate";
        public const string Deactivate = "Deactivate";
        #endregion


        protected System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divInstructionContent;

        protected System.Web.UI.HtmlControls.HtmlInputText txtAddress1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAddress2;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAddress3;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAddressCity;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAddressPincode;

        protected System.Web.UI.HtmlControls.HtmlInputText dtDateofBirth;
        protected System.Web.UI.WebControls.DropDownList cmbIncomeRange;
        protected System.Web.UI.HtmlControls.HtmlInputText authorizedRepresentativeName;
        protected System.Web.UI.WebControls.RadioButtonList rblDDPIAdditionRevocation;
        protected System.Web.UI.WebControls.CheckBoxList chblSegments;

        protected ASPxGridView grdModificationRequests;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanError;



        /// <summary>
        /// Returns trimmed CODE and DESCR pairs from KRAMASTER. The database name is joined into
        /// the SQL, while System and Type are passed as parameters, and a null argument is sent as
        /// DBNull.
        /// </summary>
        private DataTable getKRAMASTERCodeList(String System, String Type)
        {
            String strSql = @" SELECT LTRIM(RTRIM(CODE)) as CODE,
                                    LTRIM(RTRIM(DESCR)) as DESCR 
                             FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				             WHERE  SYSTEM = @System AND type=@Type ";
            
            // Only the KRA_CKYC STATE list gets the extra filter, which keeps rows whose Code2 is
            // 'IN'.
            if (System == "KRA_CKYC" && Type == "STATE") 
            {
                strSql += " AND Code2 = 'IN' ";
            }

            SqlDataAdapter SqlDa = new SqlDataAdapter(strSql, ssConnApp.oApp.oDbEngine.oConnection);
            SqlDa.SelectCommand.Parameters.AddWithValue("@System", (object)System ?? DBNull.Value);
            SqlDa.SelectCommand.Parameters.AddWithValue("@Type", (object)Type ?? DBNull.Value);

            DataTable dtResult = new DataTable();
            // Fill opens the connection if it is closed and closes it again afterwards, and leaves
            // an already open connection open.
            SqlDa.Fill(dtResult);
            return dtResult;
        }

        /// <summary>
        /// The session table is created on first use with five string columns. A new row is added
        /// only if no row has the same modType, so the first request of a type wins and later ones
        /// are dropped. The grid is rebound in every case.
        /// </summary>
        private void addModification(String modType, String recordType, String Modification, String ModificationValue)
        {
            DataTable dtAccountModification = Session["dtAccountModification"] as DataTable;
            if (dtAccountModification == null)
            {
                dtAccountModification = new DataTable();
                dtAccountModification.Clear();
                dtAccountModification.Columns.Add("Slno");
                dtAccountModification.Columns.Add("modType");
                dtAccountModification.Columns.Add("recordType");
                dtAccountModification.Columns.Add("Modification");
                dtAccountModification.Columns.Add("ModificationValue");
            }
            DataRow drNew = dtAccountModification.NewRow();
            // Slno is the row count plus one; for example, with 2 rows stored, a new type gets
            // Slno 3. It is computed before the duplicate check, so a rejected row uses no number.
            drNew["Slno"] = dtAccountModification.Rows.Count + 1;
            drNew["modType"] = modType;
            drNew["recordType"] = recordType;
            drNew["Modification"] = Modification;
            drNew["ModificationValue"] = ModificationValue;
            // Single quotes are doubled so that a modType containing an apostrophe still forms a
            // valid DataTable filter expression.
            DataRow[] dr = dtAccountModification.Select("modType = '" + Convert.ToString(modType).Replace("'", "''") + "'");
            if (dr.Count() == 0)
            {
                dtAccountModification.Rows.Add(drNew);
            }
            // Writes the same table back under the same key, which also stores it the first time
            // it is created.
            Session.Add("dtAccountModification", dtAccountModification);
            grdModificationRequests.DataSource = dtAccountModification;
            grdModificationRequests.KeyFieldName = "Slno";
            grdModificationRequests.DataBind();
        }

        /// <summary>
        /// Uses hdnModType to pick one branch. Exact-match types use the constant as modType, while
        /// Contains-matched types use the hidden value or a composed key, so several nominees,
        /// accounts or segments can each have an entry.
        /// </summary>
        private void populateData()
        {
            if (hdnModType.Value == typeUpdateMobile)
            {
                addModification(typeUpdateMobile, typeUpdateMobile, "Updated Mobile number " + Convert.ToString(Session["newMobile"]), Convert.ToString(Session["newMobile"]));
            }
            else if (hdnModType.Value == typeUpdateEmail)
            {
                addModification(typeUpdateEmail, typeUpdateEmail, "Updated Email " + Convert.ToString(Session["newEmail"]), Convert.ToString(Session["newEmail"]));
            }
            else if (hdnModType.Value == typeUpdateAddress)
            {
                // The grid text shows the full address and the selected state, while
                // ModificationValue keeps only the first address line.
                String Addrs = "Updated Address : " + txtAddress1.Value + ", " + txtAddress2.Value + ", " + txtAddress3.Value + ", " + txtAddressCity.Value + ", " + txtAddressPincode.Value + ", " + cmbAddressState.SelectedItem.Value;
                addModification(typeUpdateAddress, typeUpdateAddress, Addrs, txtAddress1.Value);
            }
            else if (hdnModType.Value == typeUpdateDOB)
            {
                // The value is parsed by Convert.ToDateTime for display as dd-MM-yyyy, and the raw
                // field value is what gets stored.
                addModification(typeUpdateDOB, typeUpdateDOB, "Updated Date of Birth : " + Convert.ToDateTime(dtDateofBirth.Value).ToString("dd-MM-yyyy"), dtDateofBirth.Value);
            }

            else if (hdnModType.Value == typeUpdateIncomeRange)
            {
                addModification(typeUpdateIncomeRange, typeUpdateIncomeRange, "Updated Income Range : " + cmbIncomeRange.SelectedItem.Text, cmbIncomeRange.SelectedItem.Text);
            }
            else if (hdnModType.Value == typeOptoutNomination)
            {
                addModification(typeOptoutNomination, typeOptoutNomination, "Opt out of Nomination. You do not wish to appoint any nominee", typeOptoutNomination);
            }
            else if (hdnModType.Value.Contains(typeRemoveNominee))
            {
                // For a value "A#B", the grid shows "Nominee RemovedA: B" and stores "A". A value
                // without '#' has no str[1], so indexing it throws.
                String[] str = hdnModTypeValue.Value.Split(new Char[] { '#' });
                addModification(hdnModType.Value, typeRemoveNominee, "Nominee Removed" + str[0] + ": " + str[1], str[0]);
            }
            else if (hdnModType.Value.Contains(typeUpdateNominee))
            {
                addModification(hdnModType.Value, typeUpdateNominee, "Updated Nominee " + hdnModTypeValue.Value + ": " + txtNomName.Value, hdnModTypeValue.Value);
            }

            else if (hdnModType.Value.Contains(typeAddNominee))
            {
                addModification(hdnModType.Value, typeAddNominee, "Added New Nominee " + txtNomName.Value, hdnAddNomineeValue.Value);
            }

            else if (hdnModType.Value.Contains("Bank"))
            {
                // Walks every row of the session bank table, not only the one just changed. Each
                // account number and action forms its own key, so re-running this branch adds only
                // new changes, and rows with any other modStatus are skipped.
                DataTable dtBanks = Session["dtBanks"] as DataTable;
                foreach (DataRow dr in dtBanks.Rows)
                {
                    String modStatus = Convert.ToString(dr["modStatus"]);
                    String BANKCD = Convert.ToString(dr["BANKCD"]);
                    String BANK = Convert.ToString(dr["BANK"]);
                    String MICR = Convert.ToString(dr["MICR"]);
                    String RTGS = Convert.ToString(dr["RTGS"]);
                    String CLIENTNAME = Convert.ToString(dr["CLIENTNAME"]);
                    String ACNO = Convert.ToString(dr["ACNO"]);
                    if (modStatus == statusAdd)
                    {
                        addModification("Add Bank| AcNo -" + ACNO, typeAddBank, "Added New Bank A/C: " + BANK + "| AcNo -" + ACNO, ACNO);
                    }
                    else if (modStatus == statusRemove)
                    {
                        addModification("Remove Bank| AcNo -" + ACNO, typeRemoveBank, "Removed Bank A/C: " + BANK + ": " + ACNO, ACNO);
                    }
                    else if (modStatus == statusSetPrimary)
                    {
                        addModification("Set Primary Bank| AcNo -" + ACNO, typeSetPrimaryBank, "Set Primary Bank: " + BANK + ": " + ACNO, ACNO);
                    }
                    else if (modStatus == statusSetSecondary)
                    {
                        addModification("Set Secondary Bank| AcNo -" + ACNO, typeSetSecondaryBank, "Set Secondary Bank: " + BANK + ": " + ACNO, ACNO);
                    }
                }
            }

            else if (hdnModType.Value.Contains(typeAddAuthorizedRepresentative))
            {
                addModification(hdnModType.Value, typeAddAuthorizedRepresentative, "Added Authorized Representative : " + authorizedRepresentativeName.Value, authorizedRepresentativeName.Value);
            }

            else if (hdnModType.Value.Contains(" DP"))
            {
                // Same walk as for banks, keyed on the DP row ID. Only the add, set-primary and
                // set-secondary statuses are handled.
                DataTable dtDP = Session["dtDP"] as DataTable;
                foreach (DataRow dr in dtDP.Rows)
                {
                    String ID = Convert.ToString(dr["ID"]);
                    String TYPE = Convert.ToString(dr["TYPE"]);
                    String CLIENTID = Convert.ToString(dr["CLIENTID"]);
                    String DPID = Convert.ToString(dr["DPID"]);
                    String DPName = Convert.ToString(dr["DPName"]);
                    String modStatus = Convert.ToString(dr["modStatus"]);
                    if (modStatus == statusAdd)
                    {
                        addModification("Add DP| ID -" + ID, typeAddDP, "Added New DP A/c : " + DPName + "| DPID -" + DPID + "| ClientId -" + CLIENTID, ID);
                    }
                    else if (modStatus == statusSetPrimary)
                    {
                        addModification("Set Primary DP| ID -" + ID, typeSetPrimaryDP, "Set Primary DP: " + DPName + "| DPID -" + DPID + "| ClientId -" + CLIENTID, ID);
                    }
                    else if (modStatus == statusSetSecondary)
                    {
                        addModification("Set Secondary DP| ID -" + ID, typeSetSecondaryDP, "Set Secondary DP: " + DPName + "| DPID -" + DPID + "| ClientId -" + CLIENTID, ID);
                    }
                }
            }

            else if (hdnModType.Value.Contains(typeDDPI))
            {
                addModification(hdnModType.Value, typeDDPI, "DDPI : " + rblDDPIAdditionRevocation.SelectedItem.Value, rblDDPIAdditionRevocation.SelectedItem.Value);
            }

            else if (hdnModType.Value.Contains(typeUpdateSegments))
            {
                // Each checkbox value holds five '#'-separated fields: segment, company code, fee
                // type, fee level and exchange code. CopyToDataTable throws if no segment row
                // matches system and co, so every checkbox needs a matching row.
                DataTable dtSegments = getAvailableSegments();
                foreach (ListItem li in chblSegments.Items)
                {
                    String[] str = li.Value.ToString().Split(new Char[] { '#' });
                    String segment = str[0];
                    String cocd = str[1];
                    String feeType = str[2];
                    String Feelevel = str[3];
                    String exchangeCd = str[4];
                    DataTable dr = dtSegments.Select("system = '" + segment + "' AND co = '" + cocd + "'").CopyToDataTable();
                    // An entry is added only when the checkbox differs from the stored status:
                    // ticked and not Active gives Activate, and Active and unticked gives
                    // Deactivate. Because the first entry per key wins, changing a segment back
                    // later does not replace an entry already listed.
                    if (li.Selected && Convert.ToString(dr.Rows[0]["status"]) != Active)
                    {
                        addModification(segment + Segment, "Activate Segment", "Activate " + exchangeCd + " Segment", segment + "#" + cocd + "#" + feeType + "#Activate#" + exchangeCd);
                    }
                    else if (Convert.ToString(dr.Rows[0]["status"]) == Active && !li.Selected)
                    {
                        addModification(segment + Segment, "Deactivate Segment", "Deactivate " + exchangeCd + " Segment", segment + "#" + cocd + "#" + feeType + "#Deactivate#" + exchangeCd);
                    }
                }
            }

            else
            {
                // Reached for an empty or unrecognised type, including after the reset below. It
                // only rebinds the stored list, so the grid keeps showing collected requests
                // across postbacks.
                DataTable dtAccountModification = Session["dtAccountModification"] as DataTable;
                if (dtAccountModification != null)
                {
                    grdModificationRequests.DataSource = dtAccountModification;
                    grdModificationRequests.KeyFieldName = "Slno";
                    grdModificationRequests.DataBind();
                }
            }
            hdnModType.Value = String.Empty;
        }

        /// <summary>
        /// Setting Visible to false stops divMain from rendering at all. The message is assigned to
        /// InnerHtml, so it is rendered as markup.
        /// </summary>
        private void showErrorMsg(String cErrorMsg)
        {
            divMain.Visible = false;
            divErrorMsg.Style.Add("display", displayBlock);
            spanError.InnerHtml = cErrorMsg;
        }

        /// <summary>
        /// Reads the given key from the KYC section of shrdbms_web.ini through INIFile.
        /// </summary>
        private string getKycSetup(string key)
        {
            INIFile ini = new INIFile("shrdbms_web.ini");
            return ini.Read("KYC", key);
        }
        /// <summary>
        /// Builds the instruction panel from the REKYC_INSTRUCTIONS template and fills BrokerName
        /// with the trimmed DESCR of the COLIST row where CO is '01'.
        /// </summary>
        private void setInstruction()
        {
            string InstructionHTML = replaceHTMLTemplateHEADBODY(getMsgTemplate("REKYC_INSTRUCTIONS", false));
            InstructionHTML = replaceTemplateVar(InstructionHTML, "BrokerName", ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
            divInstructionContent.InnerHtml = InstructionHTML;
        }

        /// <summary>
        /// Same template steps as setInstruction, using REKYC_TERMS, and runs its own COLIST lookup
        /// for the broker name.
        /// </summary>
        private void AddtermsandconditionsHTML()
        {
            termsandconditionsHTML = replaceHTMLTemplateHEADBODY(getMsgTemplate("REKYC_TERMS", false));
            termsandconditionsHTML = replaceTemplateVar(termsandconditionsHTML , "BrokerName"  , ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
        }
        /// <summary>
        /// The handler body is empty, so row creation in the bank grid runs without any added
        /// logic.
        /// </summary>
        protected void grdBanks_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
        {
        }

    }
}
