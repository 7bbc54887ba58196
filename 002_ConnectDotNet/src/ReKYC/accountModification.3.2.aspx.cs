/*
 * Builds the list of pending account-change requests shown in the requests grid. populateData
 * reads the hidden mod-type field to find which change was just made, composes a display text and
 * a stored value from page controls or session tables, and hands each one to addModification.
 * addModification appends a row to a DataTable kept in session under "dtAccountModification" and
 * rebinds the grid, skipping any row whose modType is already present. Other helpers load code
 * lists from KRAMASTER, read KYC settings from an INI file, and fill instruction and terms HTML
 * from message templates with the broker name put in.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI.WebControls;
using Connect_DotNet.eKYC;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region Database functions
        /// <summary>
        /// Returns trimmed CODE and DESCR pairs from KRAMASTER in the application database that
        /// match System and Type; both are sent as SQL parameters, and a null argument is passed as
        /// DBNull.
        /// </summary>
        private DataTable getKRAMASTERCodeList(string System, string Type)
        {
            string cKRAQry = @" SELECT LTRIM(RTRIM(CODE)) as CODE,
                                    LTRIM(RTRIM(DESCR)) as DESCR 
                             FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				             WHERE  SYSTEM = @System AND type = @Type ";

            // For the KRA_CKYC STATE list only, rows are further limited to those whose Code2 is
            // 'IN'.
            if (System == "KRA_CKYC" && Type == "STATE")
            {
                cKRAQry += " AND Code2 = 'IN' ";
            }

                SqlDataAdapter drKRAMASTER = new SqlDataAdapter(cKRAQry,
                                                            ssConnApp.oApp.oDbEngine.oConnection);
            drKRAMASTER.SelectCommand.Parameters.AddWithValue("@System", (object)System ?? DBNull.Value);
            drKRAMASTER.SelectCommand.Parameters.AddWithValue("@Type", (object)Type ?? DBNull.Value);
            DataTable tbTemp = new DataTable();
            // Fill opens the adapter's connection if it is closed and returns it to its prior
            // state afterwards, so no explicit open or close is needed here.
            drKRAMASTER.Fill(tbTemp);
            return tbTemp;
        }

        /// <summary>
        /// Appends one change request to the session table, creating the table with five untyped
        /// columns on first use, then rebinds the grid.
        /// </summary>
        private void addModification(string modType, string recordType, string Modification, string ModificationValue)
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
            DataRow newRow = dtAccountModification.NewRow();

            // Slno is the next position in the table, so with two rows already present the new row
            // gets 3; rows are never removed here, so numbers stay consecutive.
            newRow["Slno"] = dtAccountModification.Rows.Count + 1;
            newRow["modType"] = modType;
            newRow["recordType"] = recordType;
            newRow["Modification"] = Modification;
            newRow["ModificationValue"] = ModificationValue;

            // Looks for a row with the same modType, doubling single quotes for the Select filter
            // syntax. The new row is built first but added only if there is no match, so repeating
            // a change such as "Add Bank| AcNo -123" keeps only the first entry.
            DataRow[] dr = dtAccountModification.Select("modType = '" + Convert.ToString(modType).Replace("'", "''") + "'");
            if (dr.Count() == 0)
            {
                dtAccountModification.Rows.Add(newRow);
            }

            // Session.Add replaces any existing value, which stores the table the first time it is
            // created; later calls write back the same table.
            Session.Add("dtAccountModification", dtAccountModification);

            grdModificationRequests.DataSource = dtAccountModification;
            grdModificationRequests.KeyFieldName = "Slno";
            grdModificationRequests.DataBind();
        }
        #endregion

        #region Show controls on page load
        /// <summary>
        /// Picks one branch from hdnModType.Value and records the matching change. The checks run
        /// in order and the first match wins; most later branches use Contains, so a value
        /// containing "Bank" reaches the bank loop unless an earlier check matched first.
        /// </summary>
        private void populateData()
        {
            if (hdnModType.Value == typeUpdateMobile)
            {
                // The new mobile number comes from session, not from a page control.
                addModification(typeUpdateMobile, typeUpdateMobile, "Updated Mobile number " + Convert.ToString(Session["newMobile"]), Convert.ToString(Session["newMobile"]));

            }
            else if (hdnModType.Value == typeUpdateEmail)
            {
                addModification(typeUpdateEmail, typeUpdateEmail, "Updated Email " + Convert.ToString(Session["newEmail"]), Convert.ToString(Session["newEmail"]));
            }
            else if (hdnModType.Value == typeUpdateAddress)
            {
                addModification(typeUpdateAddress, typeUpdateAddress, "Updated Address : " + txtAddress1.Value + ", " + txtAddress2.Value + ", " + txtAddress3.Value + ", " + txtAddressCity.Value + ", " + txtAddressPincode.Value + ", " + cmbAddressState.SelectedItem.Value, txtAddress1.Value);
            }
            else if (hdnModType.Value == typeUpdateDOB)
            {
                // The date is converted only for dd-MM-yyyy display text, while the raw control
                // value is what is stored.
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
                string[] stringSeparators = new string[] { "#" };
                string[] result;
                // hdnModTypeValue must hold at least one '#': the part before it is stored, and
                // the part after it is shown beside it in the text.
                result = hdnModTypeValue.Value.Split(stringSeparators, StringSplitOptions.None);
                // The whole hdnModType.Value is used as modType, so each nominee gets its own row
                // instead of replacing another.
                addModification(hdnModType.Value, typeRemoveNominee, "Nominee Removed" + result[0] + ": " + result[1], result[0]);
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
                // Each row of the session bank table is checked, and its modStatus picks the
                // action. Rows with any other status add nothing. Because modType embeds the
                // account number, one account can have one entry per action.
                DataTable dtBanks = Session["dtBanks"] as DataTable;
                foreach (DataRow dr in dtBanks.Rows)
                {
                    string status = Convert.ToString(dr["modStatus"]);
                    string bankCode = Convert.ToString(dr["BANKCD"]);
                    string bankName = Convert.ToString(dr["BANK"]);
                    string micr = Convert.ToString(dr["MICR"]);
                    string rtgs = Convert.ToString(dr["RTGS"]);
                    string accountName = Convert.ToString(dr["CLIENTNAME"]);
                    string accountNo = Convert.ToString(dr["ACNO"]);

                    if (status == statusAdd)
                    {
                        addModification("Add Bank| AcNo -" + accountNo, typeAddBank, "Added New Bank A/C: " + bankName + "| AcNo -" + accountNo, accountNo);
                    }
                    else if (status == statusRemove)
                    {
                        addModification("Remove Bank| AcNo -" + accountNo, typeRemoveBank, "Removed Bank A/C: " + bankName + ": " + accountNo, accountNo);
                    }
                    else if (status == statusSetPrimary)
                    {
                        addModification("Set Primary Bank| AcNo -" + accountNo, typeSetPrimaryBank, "Set Primary Bank: " + bankName + ": " + accountNo, accountNo);
                    }
                    else if (status == statusSetSecondary)
                    {
                        addModification("Set Secondary Bank| AcNo -" + accountNo, typeSetSecondaryBank, "Set Secondary Bank: " + bankName + ": " + accountNo, accountNo);
                    }
                }
            }
            else if (hdnModType.Value.Contains(typeAddAuthorizedRepresentative))
            {
                addModification(hdnModType.Value, typeAddAuthorizedRepresentative, "Added Authorized Representative : " + authorizedRepresentativeName.Value, authorizedRepresentativeName.Value);
            }
            else if (hdnModType.Value.Contains(" DP"))
            {
                // Works like the bank loop but keys each entry on the DP row ID. Only the add, set
                // primary and set secondary statuses produce an entry.
                DataTable dtDP = Session["dtDP"] as DataTable;
                foreach (DataRow dr in dtDP.Rows)
                {
                    string ID = Convert.ToString(dr["ID"]);
                    string Type = Convert.ToString(dr["TYPE"]);
                    string CLIENTID = Convert.ToString(dr["CLIENTID"]);
                    string DPID = Convert.ToString(dr["DPID"]);
                    string DPName = Convert.ToString(dr["DPName"]);
                    string Status = Convert.ToString(dr["modStatus"]);

                    if (Status == statusAdd)
                    {
                        addModification("Add DP| ID -" + ID, typeAddDP, "Added New DP A/c : " + DPName + "| DPID -" + DPID + "| ClientId -" + CLIENTID, ID);
                    }
                    else if (Status == statusSetPrimary)
                    {
                        addModification("Set Primary DP| ID -" + ID, typeSetPrimaryDP, "Set Primary DP: " + DPName + "| DPID -" + DPID + "| ClientId -" + CLIENTID, ID);
                    }
                    else if (Status == statusSetSecondary)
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
                // Each checkbox value has five '#'-separated parts: system, co, code, status,
                // descr. Its checked state is compared with the current status from
                // getAvailableSegments. Checking a segment that is not Active gives an Activate
                // entry, unchecking an Active one gives a Deactivate entry, and unchanged items
                // give nothing.
                DataTable dtContents = getAvailableSegments();
                foreach (ListItem item in chblSegments.Items)
                {
                    string[] stringSeparators = new string[] { "#" };
                    string[] result;
                    result = item.Value.ToString().Split(stringSeparators, StringSplitOptions.None);
                    string system = result[0];
                    string co = result[1];
                    string code = result[2];
                    string status = result[3];
                    string descr = result[4];

                    // Every checkbox needs a matching system and co row in the available segments,
                    // because CopyToDataTable throws when the filter returns no rows.
                    DataTable dtCopy = dtContents.Select("system = '" + system.Replace("'", "''") + "' AND co = '" + co.Replace("'", "''") + "'").CopyToDataTable();
                    if (item.Selected && Convert.ToString(dtCopy.Rows[0]["status"]) != Active)
                    {
                        // modType is system plus Segment, so two changed segments of the same
                        // system share one key and only the first is kept. The value repeats the
                        // five-part form with the new status in fourth place.
                        addModification(system + Segment, Activate + " " + Segment, Activate + " " + descr + " " + Segment, system + "#" + co + "#" + code + "#" + Activate + "#" + descr);
                    }
                    else if (Convert.ToString(dtCopy.Rows[0]["status"]) == Active && !item.Selected)
                    {
                        addModification(system + Segment, Deactivate + " " + Segment, Deactivate + " " + descr + " " + Segment, system + "#" + co + "#" + code + "#" + Deactivate + "#" + descr);
                    }
                }
            }
            else
            {
                // With no recognised change, the existing session table, if any, is simply rebound
                // so the grid stays filled across postbacks.
                DataTable dtAccountModification = Session["dtAccountModification"] as DataTable;
                if (dtAccountModification != null)
                {
                    grdModificationRequests.DataSource = dtAccountModification;
                    grdModificationRequests.KeyFieldName = "Slno";
                    grdModificationRequests.DataBind();
                }
            }
            // Clearing the field keeps the same change from being added again on the next
            // postback.
            hdnModType.Value = string.Empty;
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Hides the main section and shows the error block. The message is set as inner HTML, so
        /// any markup in it is rendered.
        /// </summary>
        private void showErrorMsg(string cErrorMsg)
        {
            divMain.Visible = false;
            divErrorMsg.Style.Add("display", displayBlock);
            spanError.InnerHtml = cErrorMsg;
        }

        /// <summary>
        /// Reads the given key from the KYC section of shrdbms_web.ini.
        /// </summary>
        private string getKycSetup(string key)
        {
            INIFile oINI = new INIFile("shrdbms_web.ini");
            return oINI.Read("KYC", key);
        }
        #endregion

        /// <summary>
        /// Loads the REKYC_INSTRUCTIONS template, fills BrokerName with the trimmed DESCR of the
        /// COLIST row whose CO is '01', and shows the result in the instruction block.
        /// </summary>
        private void setInstruction()
        {
            string cSubject = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate(
                                                                "REKYC_INSTRUCTIONS", false));

            cSubject = eKYCfunctions.replaceTemplateVar(cSubject, "BrokerName", ssCon.Db().GetSingleField(
                                              ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'")
                                              .Trim());

            divInstructionContent.InnerHtml = cSubject;
        }

        /// <summary>
        /// Builds the terms HTML the same way from the REKYC_TERMS template, but stores it in
        /// termsandconditionsHTML instead of writing it to a control.
        /// </summary>
        private void AddtermsandconditionsHTML()
        {
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate(
                                                              "REKYC_TERMS", false));

            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", ssCon.Db().GetSingleField(
                                              ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'")
                                              .Trim());
        }

        /// <summary>
        /// Handles row creation for the banks grid without changing the rows.
        /// </summary>
        protected void grdBanks_HtmlRowCreated(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
        {
        }
    }
}
