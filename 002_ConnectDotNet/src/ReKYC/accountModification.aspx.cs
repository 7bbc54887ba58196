/*
 * Builds the account-modification page from the client's master record and keeps the client's bank
 * accounts and nominees as DataTables in session between postbacks. For banks and nominees, each
 * bind takes the session table, or loads a fresh one when the session has none, and writes a
 * summary into a display span. It then applies the pending action named in hdnModType, stores the
 * table back in session and binds it to its grid. Removals only mark rows through modStatus and
 * btnDisplay and leave them in the table, while a nominee update replaces the row. Hidden fields
 * return row counts and nominee share totals to the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data;
using garvaNor;
using Connect_DotNet.App_Code.Kyc;
using System.Text;
using System.Text.RegularExpressions;
using Connect_DotNet.KRASOAP;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Bank rows are keyed by account number followed by the session Subcd, so account "12345"
        /// with Subcd "C001" gives ID "12345C001". Only the first matching action in the if/else-if
        /// chain is applied on a call, even when hdnModType contains more than one marker.
        /// </summary>
        private void bindBankAcounts()
        {

            // Taking the table from session first keeps the edits from earlier postbacks, because
            // the table is only loaded again when the session has none.
            DataTable dt = Session["dtBanks"] as DataTable;
            if (dt == null)
            {
                dt = getBanksTable("");
            }
            // The separator is added only when the span already has text, so two rows give
            // "R1-A1-T1, R2-A2-T2". Each value is HTML-encoded before it is appended to the
            // markup.
            foreach (DataRow dr in dt.Rows)
            {
                spanBankDetails.InnerHtml +=
                    (string.IsNullOrEmpty(spanBankDetails.InnerHtml) ? "" : ", ") +
                    HttpUtility.HtmlEncode(Convert.ToString(dr["RTGS"]) + "-" + Convert.ToString(dr["ACNO"]) + "-" + Convert.ToString(dr["TYPE"]));
            }
            // These columns are unlocked before any edit below, because assigning a value to a
            // read-only DataColumn throws.
            dt.Columns["ID"].ReadOnly = false;
            dt.Columns["btnDisplay"].ReadOnly = false;
            dt.Columns["modStatus"].ReadOnly = false;
            dt.Columns["apiValidation"].ReadOnly = false;
            dt.Columns["apiSuccess"].ReadOnly = false;
            dt.Columns["apiResponse"].ReadOnly = false;
            if (hdnModType.Value.Contains(typeAddBank) && !string.IsNullOrEmpty(txtBankAcNo.Value))
            {
                string id = txtBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                // If a row with this ID already exists, nothing is added, so submitting the same
                // account twice does not create a duplicate row.
                DataRow[] rows = dt.Select("ID = '" + id + "'");
                if (rows.Count() < 1)
                {
                    DataRow dataRow = dt.NewRow();
                    // This is called before the new row is added to the table, so
                    // setSecondaryBankAuto sees only the rows that already exist.
                    if (selectBankType.Value == selectPrimary)
                        setSecondaryBankAuto(dt);
                    dataRow["ID"] = id;
                    dataRow["TYPE"] = selectBankType.Value;
                    string bankCode = "";
                    string bankName = "";
                    string rtgs = "";
                    string micr = "";
                    string accountNo = "";
                    string nameInBank = "";
                    // Session data counts as API-verified only when it is non-empty and the page
                    // reports "CashFreeAPI" as the validation mode. apiSuccess takes that same
                    // value.
                    string apiCallSuccessful = Convert.ToString(Session["BankVerificationAPIdata"]);
                    bool apiValidation = !string.IsNullOrEmpty(apiCallSuccessful) && hdnBankValidation.Value == "CashFreeAPI";
                    bool apiSuccess = apiValidation;
                    string apiResponse = "";
                    if (apiValidation)
                    {
                        // The session value is pipe-separated in a fixed order: code, name, RTGS,
                        // MICR, account number, name in bank, then the response as Base64 of UTF-8
                        // text. Fewer than seven fields makes the indexing throw.
                        string[] apiData = apiCallSuccessful.Split('|');
                        bankCode = apiData[0];
                        bankName = apiData[1];
                        rtgs = apiData[2];
                        micr = apiData[3];
                        accountNo = apiData[4];
                        nameInBank = apiData[5];
                        apiResponse = Encoding.UTF8.GetString(Convert.FromBase64String(apiData[6]));
                    }
                    else
                    {
                        // Without API data, the dropdown text is read as "name|RTGS|MICR" and the
                        // item value as the bank code, while the account number and name come from
                        // the text boxes.
                        string[] bankValue = cmbBanks.SelectedItem.Text.Split('|');
                        bankCode = cmbBanks.SelectedItem.Value;
                        bankName = bankValue[0];
                        rtgs = bankValue[1];
                        micr = bankValue[2];
                        accountNo = txtBankAcNo.Value;
                        nameInBank = txtBankAcName.Value;
                    }

                    dataRow["BANKCD"] = bankCode;
                    dataRow["BANK"] = bankName;
                    dataRow["RTGS"] = rtgs;
                    dataRow["MICR"] = micr;
                    dataRow["ACNO"] = accountNo;
                    dataRow["CLIENTNAME"] = nameInBank;
                    dataRow["apiValidation"] = apiValidation;
                    dataRow["apiSuccess"] = apiSuccess;
                    dataRow["apiResponse"] = apiResponse;
                    if (hdnModType.Value.Contains(typeAddBank))
                    {
                        dataRow["modStatus"] = statusAdd;
                    }
                    else
                    {
                        dataRow["modStatus"] = statusUpdate;
                    }
                    // Setting displayNone marks the row as pending, and the same marking is used
                    // for set-primary and remove below.
                    dataRow["btnDisplay"] = displayNone;
                    dt.Rows.Add(dataRow);
                }
            }
            else if (hdnModType.Value.Contains(typeSetPrimaryBank) && !string.IsNullOrEmpty(txtPrimaryBankAcNo.Value))
            {
                // setSecondaryBankAuto runs only when the chosen account exists, so an unknown
                // account number changes nothing.
                string id = txtPrimaryBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                var rows = dt.Select("ID = '" + id + "'");
                if (rows.Length > 0)
                    setSecondaryBankAuto(dt);
                foreach (DataRow row in rows)
                {
                    row["TYPE"] = selectPrimary;
                    row["btnDisplay"] = displayNone;
                    row["modStatus"] = statusSetPrimary;
                }
            }
            else if (hdnModType.Value.Contains(typeRemoveBank) && !string.IsNullOrEmpty(hdnRemoveBankAcNo.Value))
            {
                // The row is flagged with statusRemove rather than deleted, so it stays in the
                // grid and in the session table.
                string id = hdnRemoveBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                var rows = dt.Select("ID = '" + id + "'");
                foreach (DataRow row in rows)
                {
                    row["btnDisplay"] = displayNone;
                    row["modStatus"] = statusRemove;
                }
            }
            // The sort applies to the DefaultView that the grid binds through, not to the order of
            // dt.Rows.
            dt.DefaultView.Sort = "TYPE ASC";
            // Session.Add replaces any existing "dtBanks" entry, so the edited table is the one
            // the next postback reads.
            Session.Add("dtBanks", dt);
            grdBanks.DataSource = dt;
            grdBanks.KeyFieldName = "ID";
            grdBanks.DataBind();
            // Unless primary is chosen, the type selector goes to its first option when there are
            // no accounts and to its second option otherwise.
            if (selectBankType.Value != selectPrimary)
            {
                if (dt.Rows.Count == 0)
                    selectBankType.SelectedIndex = 0;
                else
                    selectBankType.SelectedIndex = 1;
            }
            // The count includes rows that are only marked for removal.
            hdnBankAvailable.Value = Convert.ToString(dt.Rows.Count);
        }
        /// <summary>
        /// Loads the nominees for the session Subcd with text columns trimmed and MinorDOB aliased
        /// as DOB. The constant columns start every loaded row as 'Available' and 'block', which
        /// bindNominees later treats as unchanged rows.
        /// </summary>
        private DataTable getNomineesTable()
        {
            ssDataFilter dtFilter = new ssDataFilter();
            dtFilter.TableName = "DLMAST_NOMINEE";
            // The line breaks and spaces inside the string are only whitespace in the select list,
            // and Percent is bracketed because PERCENT is a reserved word in SQL Server.
            dtFilter.Columns = "NomineeNo,\r\n" +
                               "                                        Date,\r\n" +
                               "                                        LTRIM(RTRIM(Prefix)) as Prefix,\r\n" +
                               "                                        LTRIM(RTRIM(Descr)) as Descr,\r\n" +
                               "                                        [Percent],\r\n" +
                               "                                        LTRIM(RTRIM(Relation)) as Relation,\r\n" +
                               "                                        LTRIM(RTRIM(Add1)) as Add1,\r\n" +
                               "                                        LTRIM(RTRIM(Add2)) as Add2,\r\n" +
                               "                                        LTRIM(RTRIM(Add3)) as Add3,\r\n" +
                               "                                        LTRIM(RTRIM(City)) as City,\r\n" +
                               "                                        LTRIM(RTRIM(Pincode)) as Pincode,\r\n" +
                               "                                        LTRIM(RTRIM(State)) as State,\r\n" +
                               "                                        LTRIM(RTRIM(Country)) as Country,\r\n" +
                               "                                        LTRIM(RTRIM(Mobile)) as Mobile,\r\n" +
                               "                                        LTRIM(RTRIM(Phone)) as Phone,\r\n" +
                               "                                        LTRIM(RTRIM(Email)) as Email,\r\n" +
                               "                                        LTRIM(RTRIM(IdType)) as IdType,\r\n" +
                               "                                        LTRIM(RTRIM(IdNumber)) as IdNumber,\r\n" +
                               "                                        IsMinor,\r\n" +
                               "                                        MinorDOB as DOB,\r\n" +
                               "                                        LTRIM(RTRIM(GdPrefix)) as GdPrefix,\r\n" +
                               "                                        LTRIM(RTRIM(GdDescr)) as GdDescr,\r\n" +
                               "                                        LTRIM(RTRIM(GdRelation)) as GdRelation,\r\n" +
                               "                                        LTRIM(RTRIM(GdAdd1)) as GdAdd1,\r\n" +
                               "                                        LTRIM(RTRIM(GdAdd2)) as GdAdd2,\r\n" +
                               "                                        LTRIM(RTRIM(GdAdd3)) as GdAdd3,\r\n" +
                               "                                        LTRIM(RTRIM(GdCity)) as GdCity,\r\n" +
                               "                                        LTRIM(RTRIM(GdPincode)) as GdPincode,\r\n" +
                               "                                        LTRIM(RTRIM(GdState)) as GdState,\r\n" +
                               "                                        LTRIM(RTRIM(GdCountry)) as GdCountry,\r\n" +
                               "                                        LTRIM(RTRIM(GdMobile)) as GdMobile,\r\n" +
                               "                                        LTRIM(RTRIM(GdPhone)) as GdPhone,\r\n" +
                               "                                        LTRIM(RTRIM(GdEmail)) as GdEmail,\r\n" +
                               "                                        LTRIM(RTRIM(GdIdType)) as GdIdType,\r\n" +
                               "                                        LTRIM(RTRIM(GdIdNumber)) as GdIdNumber,\r\n" +
                               "                                        'Available' as modStatus,\r\n" +
                               "                                        'block' as btnDisplay";
            dtFilter.AddWhere("SUBCD='" + ssApp.oApp.SessionVars.Subcd + "'");
            return dtFilter.getDataTable(true);
        }
        /// <summary>
        /// Nominee add and update share one path. That path builds a full row from the form,
        /// deletes any row with the same NomineeNo and adds the new row. Removal only marks the
        /// row, and afterwards the shares of the unchanged rows are summed into hidden fields.
        /// </summary>
        private void bindNominees()
        {

            DataTable dt = Session["dtNominees"] as DataTable;
            if (dt == null)
            {
                dt = getNomineesTable();
            }
            // Each nominee is summarised as name and share, for example "Name-50%", separated by
            // commas.
            foreach (DataRow dr in dt.Rows)
            {
                spanNomination.InnerHtml +=
                    (string.IsNullOrEmpty(spanNomination.InnerHtml) ? "" : ", ") +
                    HttpUtility.HtmlEncode(Convert.ToString(dr["Descr"]) + "-" + Convert.ToString(dr["Percent"]) + "%");
            }

            dt.Columns["btnDisplay"].ReadOnly = false;
            dt.Columns["modStatus"].ReadOnly = false;
            if (hdnModType.Value.Contains(typeAddNominee) || hdnModType.Value.Contains(typeUpdateNominee))
            {
                // The date1 and subcd columns are added only when first needed, because the loaded
                // table lacks them. The Contains checks stop a second add from throwing on a
                // duplicate column name.
                if (!dt.Columns.Contains("date1"))
                    dt.Columns.Add("date1", typeof(DateTime));
                if (!dt.Columns.Contains("subcd"))
                    dt.Columns.Add("subcd", typeof(string));
                DataRow dataRow = dt.NewRow();
                int nomineeNo = 0;
                // An update takes its number from hdnModTypeValue and an add from
                // hdnAddNomineeValue. If both markers are present, the add value wins because it
                // is assigned last.
                if (hdnModType.Value.Contains(typeUpdateNominee) && !string.IsNullOrEmpty(hdnModTypeValue.Value))
                {
                    nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);
                }
                if (hdnModType.Value.Contains(typeAddNominee) && !string.IsNullOrEmpty(hdnAddNomineeValue.Value))
                {
                    nomineeNo = Convert.ToInt32(hdnAddNomineeValue.Value);
                }
                // With no nominee number, the method returns before the table is saved to session
                // and before the grid is bound for this request.
                if (nomineeNo == 0)
                {
                    return;
                }
                dataRow["NomineeNo"] = nomineeNo;
                dataRow["Date"] = DateTime.Now.Date;
                dataRow["Descr"] = txtNomName.Value;
                dataRow["Prefix"] = selectNomPrefix.Value;
                dataRow["Relation"] = txtNomRelation.Value;
                // An empty percent becomes "0.00" through getDefaultValue, so Convert.ToDecimal
                // receives a parseable value.
                dataRow["Percent"] = Convert.ToDecimal(getDefaultValue(txtNomPercent.Value, "ToDecimal"));
                dataRow["Add1"] = txtNomAdd1.Value;
                dataRow["Add2"] = txtNomAdd2.Value;
                dataRow["Add3"] = txtNomAdd3.Value;
                dataRow["City"] = txtNomCity.Value;
                dataRow["Pincode"] = txtNomPincode.Value;
                dataRow["State"] = cmbNomState.SelectedItem.Value;
                dataRow["Country"] = cmbNomCountry.SelectedItem.Value;
                dataRow["Mobile"] = txtNomMobile.Value;
                dataRow["Phone"] = txtNomPhone.Value;
                dataRow["Email"] = txtNomEmail.Value;
                dataRow["IdType"] = cmbNomIdType.SelectedItem.Value;
                string IDNo = Convert.ToString(txtNomIDNo.Value).Trim();
                // For ID type "E", all but the last four characters are masked, so "123456789012"
                // becomes "xxxxxxxx9012". The pattern needs at least five characters, so a value
                // of four or fewer is stored unchanged.
                if (cmbNomIdType.SelectedItem.Value == "E")
                {
                    IDNo = Regex.Replace(IDNo, "^.+(....$)", "xxxxxxxx$1");
                }
                dataRow["IdNumber"] = IDNo;
                dataRow["IsMinor"] = chkNomIsMinor.Checked;
                // An empty date of birth becomes 1 January 1900 through getDefaultValue instead of
                // failing to convert.
                dataRow["DOB"] = Convert.ToDateTime(getDefaultValue(dtNomDateofBirth.Value, "ToDateTime"));
                dataRow["date1"] = Convert.ToDateTime(getDefaultValue(dtNomDateofBirth.Value, "ToDateTime"));
                dataRow["subcd"] = ssApp.oApp.SessionVars.Subcd;
                dataRow["GdPrefix"] = selectNomMinorGuardianPrefix.Value;
                dataRow["GdDescr"] = txtNomMinorGuardianName.Value;
                dataRow["GdRelation"] = txtNomMinorGuardianRelation.Value;
                dataRow["GdAdd1"] = txtNomMinorGuardianAdd1.Value;
                dataRow["GdAdd2"] = txtNomMinorGuardianAdd2.Value;
                dataRow["GdAdd3"] = txtNomMinorGuardianAdd3.Value;
                dataRow["GdCity"] = txtNomMinorGuardianCity.Value;
                dataRow["GdPincode"] = txtNomMinorGuardianPincode.Value;
                dataRow["GdState"] = cmbNomMinorGuardianState.SelectedItem.Value;
                dataRow["GdCountry"] = cmbNomMinorGuardianCountry.SelectedItem.Value;
                dataRow["GdMobile"] = txtNomMinorGuardianMobile.Value;
                dataRow["GdPhone"] = txtNomMinorGuardianPhone.Value;
                dataRow["GdEmail"] = txtNomMinorGuardianEmail.Value;
                dataRow["GdIdType"] = cmbNomMinorGuardianIdType.SelectedItem.Value;
                string GdIDNo = Convert.ToString(txtNomMinorGuardianIDNo.Value).Trim();
                if (cmbNomMinorGuardianIdType.SelectedItem.Value == "E")
                {
                    GdIDNo = Regex.Replace(GdIDNo, "^.+(....$)", "xxxxxxxx$1");
                }
                dataRow["GdIdNumber"] = GdIDNo;
                if (hdnModType.Value.Contains(typeAddNominee))
                {
                    dataRow["modStatus"] = statusAdd;
                }
                else
                {
                    dataRow["modStatus"] = statusUpdate;
                }
                dataRow["btnDisplay"] = displayNone;
                // Removing the old row before adding the new one makes an update replace the
                // nominee. The DataTable expression compares the quoted number against the numeric
                // NomineeNo column.
                DataRow[] rows = dt.Select("NomineeNo = '" + nomineeNo.ToString() + "'");
                foreach (DataRow row in rows)
                {
                    dt.Rows.Remove(row);
                }
                dt.Rows.Add(dataRow);
            }
            // This is a separate if rather than an else-if, so it can run in the same call as an
            // add or update. Only the part before '#' is used, so "2#x" selects nominee 2.
            if (hdnModType.Value.Contains(typeRemoveNominee) && !string.IsNullOrEmpty(hdnModTypeValue.Value))
            {
                string[] hdnValue = hdnModTypeValue.Value.Split('#');
                var rows = dt.Select("NomineeNo = '" + hdnValue[0] + "'");
                foreach (DataRow row in rows)
                {
                    row["btnDisplay"] = displayNone;
                    row["modStatus"] = statusRemove;
                }
            }
            dt.DefaultView.Sort = "NomineeNo ASC";
            // The count includes rows marked for removal.
            hdnNomineesAvailable.Value = Convert.ToString(dt.Rows.Count);
            // Only rows still 'Available' count toward the total, so rows that were added, updated
            // or removed are left out. Shares of 60 and 30 give a residual of 10. An empty percent
            // counts as 0, and nominees 1 to 3 also get their own hidden share field.
            double residualPercent = 100;
            foreach (DataRow dr in dt.Select("modStatus = 'Available'"))
            {
                double share = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(dr["Percent"])) ? "0" : Convert.ToString(dr["Percent"]));
                if (Convert.ToInt32(dr["NomineeNo"]) == 1)
                {
                    hdnNominee1Share.Value = Convert.ToString(share);
                }
                else if (Convert.ToInt32(dr["NomineeNo"]) == 2)
                {
                    hdnNominee2Share.Value = Convert.ToString(share);
                }
                else if (Convert.ToInt32(dr["NomineeNo"]) == 3)
                {
                    hdnNominee3Share.Value = Convert.ToString(share);
                }
                residualPercent = residualPercent - share;
            }
            hdnNomResidualPercent.Value = Convert.ToString(residualPercent);
            // The table is stored again so the next postback continues from these edits.
            Session.Add("dtNominees", dt);
            grdNominees.DataSource = dt;
            grdNominees.KeyFieldName = "NomineeNo";
            grdNominees.DataBind();
        }
        /// <summary>
        /// Turns an empty or null input into a default that its caller can convert: "" for
        /// ToString, "0.00" for ToDecimal, and the 1900-01-01 timestamp for ToDateTime. Non-empty
        /// input is returned unchanged, and so is empty input with any other type name.
        /// </summary>
        private string getDefaultValue(string cValue, string type = "ToString")
        {
            if (string.IsNullOrEmpty(cValue))
            {
                if (type == "ToString")
                    return string.Empty;
                else if (type == "ToDecimal")
                    return "0.00";
                else if (type == "ToDateTime")
                    return "1900-01-01 00:00:00.000";
            }
            return cValue;
        }
        /// <summary>
        /// Fills the current-value fields and display spans from the first row of getMastData, then
        /// binds the state and country lists and returns the master table. An empty master table
        /// makes the first Rows[0] access throw.
        /// </summary>
        private DataTable bindData()
        {
            txtUCC.Value = ssApp.oApp.SessionVars.UserName;
            // The name is looked up in DLMAST by the Subcd from ssCon.vars(), while the UCC comes
            // from the session user name.
            txtName.Value = ssCon.Db().GetSingleField("DLMAST", "DESCR", "SUBCD = '" + ssCon.vars().Subcd + "' ");
            DataTable dtSMaster = getMastData();
            txtMobileOld.Value = Convert.ToString(dtSMaster.Rows[0]["mobileno"]);
            spanMobile.InnerHtml = HttpUtility.HtmlEncode(txtMobileOld.Value);
            txtEmailOld.Value = Convert.ToString(dtSMaster.Rows[0]["email"]);
            spanEmail.InnerHtml = HttpUtility.HtmlEncode(txtEmailOld.Value);
            // A null birth date makes Convert.ToDateTime throw. The span gets the fixed yyyy-MM-dd
            // text without encoding.
            dtDateofBirthOld.Value = Convert.ToDateTime(dtSMaster.Rows[0]["BIRTH_DATE"]).ToString("yyyy-MM-dd");
            spanDateofBirth.InnerHtml = dtDateofBirthOld.Value;
            txtCurrentIncome.Value = Convert.ToString(dtSMaster.Rows[0]["AnnIncome"]);
            spanIncomeRange.InnerHtml = HttpUtility.HtmlEncode(txtCurrentIncome.Value);
            // Address parts are joined with ", " and encoded as one string, so empty parts still
            // leave their separators in the text.
            txtOldPermAddress.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtSMaster.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["ADD3"]) +
                ", " + Convert.ToString(dtSMaster.Rows[0]["CITY"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["PIN"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["STATECD"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["COUNTRY"]));
            // The span reuses the markup that was already encoded above.
            spanAddress.InnerHtml = txtOldPermAddress.InnerHtml;
            spanAuthorizedRepresentative.InnerHtml = "NA";
            txtOldCorrAddress.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtSMaster.Rows[0]["RES_ADD1"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["RES_ADD2"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["RES_ADD3"]) +
                ", " + Convert.ToString(dtSMaster.Rows[0]["RES_CITY"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["RES_PIN"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["ResStatecd"]) + ", " + Convert.ToString(dtSMaster.Rows[0]["Res_Count"]));

            txtPAN.Value = Convert.ToString(dtSMaster.Rows[0]["PAN_NO"]).Trim();
            spanPAN.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtSMaster.Rows[0]["PAN_NO"]).Trim());
            string ididno = Convert.ToString(dtSMaster.Rows[0]["UID"]).Trim();
            // The UID shown uses the same masking as the nominee IDs, so only its last four
            // characters stay visible.
            spanAadhaar.InnerHtml = HttpUtility.HtmlEncode(Regex.Replace(ididno, "^.+(....$)", "xxxxxxxx$1"));
            spanName.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtSMaster.Rows[0]["DESCR"]).Trim());
            // The broker name is read from the COLIST table for company code '01'.
            spanBrokerName.InnerHtml = HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "descr", "CO='01'").Trim());


            // The state and country tables are each fetched once and shared by every address,
            // nominee and guardian list below.
            DataTable dtState = getKRAMASTERCodeList("KRA_CKYC", "STATE");
            DataTable dtCountry = getKRAMASTERCodeList("KRA_CKYC", "COUNTRY");
            cmbAddressState.DataSource = dtState;
            cmbAddressState.DataTextField = "DESCR";
            cmbAddressState.DataValueField = "CODE";
            cmbAddressState.DataBind();
            // State lists get a blank "Please select" first item, while country lists instead
            // preselect "IN". Setting SelectedValue to a value that is not in the bound list
            // throws.
            cmbAddressState.Items.Insert(0, new ListItem("Please select", ""));

            cmbCorrAddressState.DataSource = dtState;
            cmbCorrAddressState.DataTextField = "DESCR";
            cmbCorrAddressState.DataValueField = "CODE";
            cmbCorrAddressState.DataBind();
            cmbCorrAddressState.Items.Insert(0, new ListItem("Please select", ""));

            cmbAddressCountry.DataSource = dtCountry;
            cmbAddressCountry.DataTextField = "DESCR";
            cmbAddressCountry.DataValueField = "CODE";
            cmbAddressCountry.DataBind();
            cmbAddressCountry.SelectedValue = "IN";

            cmbCorrAddressCountry.DataSource = dtCountry;
            cmbCorrAddressCountry.DataTextField = "DESCR";
            cmbCorrAddressCountry.DataValueField = "CODE";
            cmbCorrAddressCountry.DataBind();
            cmbCorrAddressCountry.SelectedValue = "IN";

            // The nominee and guardian lists follow the same pattern, so the form's SelectedItem
            // reads in bindNominees always find an item.
            cmbNomState.DataSource = dtState;
            cmbNomState.DataTextField = "DESCR";
            cmbNomState.DataValueField = "CODE";
            cmbNomState.DataBind();
            cmbNomState.Items.Insert(0, new ListItem("Please select", ""));

            cmbNomMinorGuardianState.DataSource = dtState;
            cmbNomMinorGuardianState.DataTextField = "DESCR";
            cmbNomMinorGuardianState.DataValueField = "CODE";
            cmbNomMinorGuardianState.DataBind();
            cmbNomMinorGuardianState.Items.Insert(0, new ListItem("Please select", ""));

            cmbNomCountry.DataSource = dtCountry;
            cmbNomCountry.DataTextField = "DESCR";
            cmbNomCountry.DataValueField = "CODE";
            cmbNomCountry.DataBind();
            cmbNomCountry.SelectedValue = "IN";

            cmbNomMinorGuardianCountry.DataSource = dtCountry;
            cmbNomMinorGuardianCountry.DataTextField = "DESCR";
            cmbNomMinorGuardianCountry.DataValueField = "CODE";
            cmbNomMinorGuardianCountry.DataBind();
            cmbNomMinorGuardianCountry.SelectedValue = "IN";

            return dtSMaster;
        }
    }
}
