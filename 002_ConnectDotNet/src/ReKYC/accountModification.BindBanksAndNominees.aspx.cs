/*
 * Builds the page state for banks, nominees and the client's current details. The bank and nominee
 * lists are kept as DataTables in Session["dtBanks"] and Session["dtNominees"]. Each bind call
 * starts from the session table, or from the database when the key is absent, applies the change
 * named in the hidden modType field, stores the table back and rebinds its grid. Changes are
 * recorded as modStatus values rather than deletions, so later steps such as the Word bank routine
 * can filter on them. bindData fills the read-only current values and the state and country
 * dropdowns, then returns the master table.
 */
using System;
using System.Data;
using System.Text;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Web.UI;
using System.Security.Policy;
using Org.BouncyCastle.Asn1.X509;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// The type strings are matched with Contains against hdnModType. The status strings are
        /// written to each row's modStatus column, next to the 'Available' given to nominee rows
        /// loaded unchanged from the database.
        /// </summary>
        public const string typeRemoveNominee = "Remove Nominee";
        public const string typeUpdateNominee = "Update Nominee";
        public const string typeAddNominee = "Add Nominee";
        public const string typeAddBank = "Add Bank";
        public const string typeSetPrimaryBank = "Set Primary Bank";
        public const string typeRemoveBank = "Remove Bank";
        public const string statusAdd = "Add";
        public const string statusUpdate = "Update";
        public const string statusRemove = "Remove";
        public const string statusSetPrimary = "Set Primary";
        /// <summary>
        /// Compared with a bank row's TYPE to pick out the primary account, here and in the Word
        /// bank routine.
        /// </summary>
        public const string selectPrimary = "Primary";
        /// <summary>
        /// Written to btnDisplay on every changed row, in place of the 'block' that untouched
        /// nominee rows carry.
        /// </summary>
        public const string displayNone = "none";
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnModType;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnModTypeValue;
        protected System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtUCC;
        protected System.Web.UI.HtmlControls.HtmlInputText txtPAN;
        protected System.Web.UI.HtmlControls.HtmlInputText txtMobileOld;
        protected System.Web.UI.HtmlControls.HtmlInputText txtEmailOld;
        protected System.Web.UI.HtmlControls.HtmlTextArea txtOldPermAddress;
        protected System.Web.UI.WebControls.DropDownList cmbAddressState;
        protected System.Web.UI.WebControls.DropDownList cmbAddressCountry;
        protected System.Web.UI.HtmlControls.HtmlTextArea txtOldCorrAddress;
        protected System.Web.UI.WebControls.DropDownList cmbCorrAddressState;
        protected System.Web.UI.WebControls.DropDownList cmbCorrAddressCountry;
        protected System.Web.UI.HtmlControls.HtmlInputText dtDateofBirthOld;
        protected System.Web.UI.HtmlControls.HtmlInputText txtCurrentIncome;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnBankAvailable;
        protected DevExpress.Web.ASPxGridView grdBanks;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnNomineesAvailable;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnNominee1Share;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnNominee2Share;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnNominee3Share;
        protected DevExpress.Web.ASPxGridView grdNominees;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanAddress;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanDateofBirth;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanIncomeRange;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanBankDetails;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanNomination;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanAuthorizedRepresentative;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnAddNomineeValue;
        protected System.Web.UI.HtmlControls.HtmlSelect selectNomPrefix;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomRelation;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomPercent;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnNomResidualPercent;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomAdd1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomAdd2;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomAdd3;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomCity;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomPincode;
        protected System.Web.UI.WebControls.DropDownList cmbNomState;
        protected System.Web.UI.WebControls.DropDownList cmbNomCountry;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMobile;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomPhone;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomEmail;
        protected System.Web.UI.WebControls.DropDownList cmbNomIdType;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomIDNo;
        protected System.Web.UI.HtmlControls.HtmlInputText dtNomDateofBirth;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkNomIsMinor;
        protected System.Web.UI.HtmlControls.HtmlSelect selectNomMinorGuardianPrefix;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianRelation;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianAdd1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianAdd2;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianAdd3;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianCity;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianPincode;
        protected System.Web.UI.WebControls.DropDownList cmbNomMinorGuardianState;
        protected System.Web.UI.WebControls.DropDownList cmbNomMinorGuardianCountry;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianMobile;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianPhone;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianEmail;
        protected System.Web.UI.WebControls.DropDownList cmbNomMinorGuardianIdType;
        protected System.Web.UI.HtmlControls.HtmlInputText txtNomMinorGuardianIDNo;
        protected System.Web.UI.WebControls.DropDownList cmbBanks;
        protected System.Web.UI.HtmlControls.HtmlSelect selectBankType;
        protected System.Web.UI.HtmlControls.HtmlInputText txtBankAcNo;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnBankValidation;
        protected System.Web.UI.HtmlControls.HtmlInputText txtBankAcName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtPrimaryBankAcNo;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnRemoveBankAcNo;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanName;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;

        #region Bank
        /// <summary>
        /// Applies one bank change per call and keeps the result in session, so repeated postbacks
        /// build up the edited list that the Word form later reads.
        /// </summary>
        private void bindBankAcounts()
        {
            // Reusing the session table keeps earlier edits; the accounts come from getBanksTable
            // only when the key is absent.
            DataTable dt = Session["dtBanks"] as DataTable;
            if (dt == null)
            {
                dt = getBanksTable("");
            }
            // The summary is built before this call's change is applied. It is appended to
            // InnerHtml, so an entry starts with ", " only when the span already holds text, and
            // each entry reads RTGS-ACNO-TYPE, HTML-encoded.
            foreach (DataRow dr in dt.Rows)
            {
                spanBankDetails.InnerHtml += (string.IsNullOrEmpty(spanBankDetails.InnerHtml) ? "" : ", ") +
                                             HttpUtility.HtmlEncode(Convert.ToString(dr["RTGS"]) + "-" +
                                            Convert.ToString(dr["ACNO"]) + "-" +
                                            Convert.ToString(dr["TYPE"]));
            }
            // The branches below write these columns on rows already in the table, and writing an
            // existing row's read-only column throws.
            dt.Columns["ID"].ReadOnly = false;
            dt.Columns["btnDisplay"].ReadOnly = false;
            dt.Columns["modStatus"].ReadOnly = false;
            dt.Columns["apiValidation"].ReadOnly = false;
            dt.Columns["apiSuccess"].ReadOnly = false;
            dt.Columns["apiResponse"].ReadOnly = false;

            #region Add Bank
            // The three branches form an else-if chain, so a modType containing more than one bank
            // type runs only the first of add, set primary and remove. Each branch also needs its
            // own account-number field to be filled.
            if (hdnModType.Value.Contains(typeAddBank) && !string.IsNullOrEmpty(txtBankAcNo.Value))
            {
                // The row key joins the account number with the session's Subcd. Doubling single
                // quotes keeps the value a single literal inside the Select filter expression.
                string ID = txtBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                DataRow[] drs = dt.Select("ID = '" + ID.Replace("'", "''") + "'");
                // An account already in the table is not added again, so a repeated add changes
                // nothing.
                if (drs.Count() < 1)
                {
                    DataRow dr = dt.NewRow();
                    // setSecondaryBankAuto runs only when the new account is chosen as primary,
                    // and before the new row joins the table.
                    if (selectBankType.Value == selectPrimary)
                        setSecondaryBankAuto(dt);
                    dr["ID"] = ID;
                    dr["TYPE"] = selectBankType.Value;

                    string BANKCD = "";
                    string BANK = "";
                    string RTGS = "";
                    string MICR = "";
                    string ACNO = "";
                    string CLIENTNAME = "";

                    string apiResult = Convert.ToString(Session["BankVerificationAPIdata"]);
                    // API data is used only when session holds it and the page's validation field
                    // equals the value tested here. apiSuccess copies this flag, so the two
                    // columns are always both true or both false.
                    bool apiValidation = !string.IsNullOrEmpty(apiResult) && hdnBankValidation.Value == "CashFreeAPI";
                    bool apiSuccess = apiValidation;
                    string apiResponse = "";
                    if (apiValidation)
                    {
                        // Seven '|'-separated fields are expected in this order, the seventh being
                        // Base64 text decoded as UTF-8. Fewer fields throw
                        // IndexOutOfRangeException, and bad Base64 throws FormatException.
                        string[] arr = apiResult.Split('|');
                        BANKCD = arr[0];
                        BANK = arr[1];
                        RTGS = arr[2];
                        MICR = arr[3];
                        ACNO = arr[4];
                        CLIENTNAME = arr[5];
                        apiResponse = Encoding.UTF8.GetString(Convert.FromBase64String(arr[6]));
                    }
                    else
                    {
                        // Without API data, the selected dropdown item's text carries bank name,
                        // RTGS and MICR: "A|B|C" gives BANK A, RTGS B and MICR C. The item's value
                        // is the bank code, and the account number and holder name come from the
                        // text boxes.
                        string[] arr = cmbBanks.SelectedItem.Text.Split('|');
                        BANKCD = cmbBanks.SelectedItem.Value;
                        BANK = arr[0];
                        RTGS = arr[1];
                        MICR = arr[2];
                        ACNO = txtBankAcNo.Value;
                        CLIENTNAME = txtBankAcName.Value;
                    }

                    dr["BANKCD"] = BANKCD;
                    dr["BANK"] = BANK;
                    dr["RTGS"] = RTGS;
                    dr["MICR"] = MICR;
                    dr["ACNO"] = ACNO;
                    dr["CLIENTNAME"] = CLIENTNAME;
                    dr["apiValidation"] = apiValidation;
                    dr["apiSuccess"] = apiSuccess;
                    dr["apiResponse"] = apiResponse;
                    if (hdnModType.Value.Contains(typeAddBank))
                    {
                        dr["modStatus"] = statusAdd;
                    }
                    else
                    {
                        dr["modStatus"] = statusUpdate;
                    }
                    dr["btnDisplay"] = displayNone;
                    dt.Rows.Add(dr);
                }
            }
            #endregion
            #region Set Primary Bank
            else if (hdnModType.Value.Contains(typeSetPrimaryBank) && !string.IsNullOrEmpty(txtPrimaryBankAcNo.Value))
            {
                // setSecondaryBankAuto runs only when the account exists, and before its TYPE
                // becomes primary, so it sees the table as it was. An unknown account number
                // changes nothing.
                string ID = txtPrimaryBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                DataRow[] drs = dt.Select("ID = '" + ID.Replace("'", "''") + "'");
                if (drs.Count() > 0)
                    setSecondaryBankAuto(dt);
                foreach (DataRow dr in drs)
                {
                    dr["TYPE"] = selectPrimary;
                    dr["btnDisplay"] = displayNone;
                    dr["modStatus"] = statusSetPrimary;
                }
            }
            #endregion
            #region Remove Bank
            else if (hdnModType.Value.Contains(typeRemoveBank) && !string.IsNullOrEmpty(hdnRemoveBankAcNo.Value))
            {
                // Removal only marks the row, which stays in the table and the grid. The Word bank
                // routine drops it by filtering on modStatus <> 'Remove'.
                string ID = hdnRemoveBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
                DataRow[] drs = dt.Select("ID = '" + ID.Replace("'", "''") + "'");
                foreach (DataRow dr in drs)
                {
                    dr["btnDisplay"] = displayNone;
                    dr["modStatus"] = statusRemove;
                }
            }
            #endregion
            // Sorting the DefaultView orders the bound grid without reordering dt.Rows, whose
            // order the loops above and the Word bank routine see.
            dt.DefaultView.Sort = "TYPE ASC";
            // Session.Add replaces the key with this same table object, so the next call starts
            // from this call's change.
            Session.Add("dtBanks", dt);
            grdBanks.DataSource = dt;
            grdBanks.KeyFieldName = "ID";
            grdBanks.DataBind();
            // When primary is not chosen, the type dropdown moves to its first option if there are
            // no bank rows and to its second option otherwise.
            if (selectBankType.Value != selectPrimary)
            {
                if (dt.Rows.Count == 0)
                    selectBankType.SelectedIndex = 0;
                else
                    selectBankType.SelectedIndex = 1;
            }
            // The count includes rows marked for removal.
            hdnBankAvailable.Value = Convert.ToString(dt.Rows.Count);     
        }
        #endregion
        #region Nominee
        /// <summary>
        /// Every text column is trimmed in SQL and MinorDOB is returned twice, as DOB and as date1.
        /// Each row starts with modStatus 'Available' and btnDisplay 'block', so untouched nominees
        /// can be told apart from edited ones.
        /// </summary>
        private DataTable getNomineesTable()
        {
            garvaNor.ssDataFilter oFilter = new garvaNor.ssDataFilter();
            oFilter.TableName = "DLMAST_NOMINEE";
            oFilter.Columns = "NomineeNo,\r\n                                        Date,\r\n                                        LTRIM(RTRIM(Prefix)) as Prefix,\r\n                                        LTRIM(RTRIM(Descr)) as Descr,\r\n                                        [Percent],\r\n                                        LTRIM(RTRIM(Relation)) as Relation,\r\n                                        LTRIM(RTRIM(Add1)) as Add1,\r\n                                        LTRIM(RTRIM(Add2)) as Add2,\r\n                                        LTRIM(RTRIM(Add3)) as Add3,\r\n                                        LTRIM(RTRIM(City)) as City,\r\n                                        LTRIM(RTRIM(Pincode)) as Pincode,\r\n                                        LTRIM(RTRIM(State)) as State,\r\n                                        LTRIM(RTRIM(Country)) as Country,\r\n                                        LTRIM(RTRIM(Mobile)) as Mobile,\r\n                                        LTRIM(RTRIM(Phone)) as Phone,\r\n                                        LTRIM(RTRIM(Email)) as Email,\r\n                                        LTRIM(RTRIM(IdType)) as IdType,\r\n                                        LTRIM(RTRIM(IdNumber)) as IdNumber,\r\n                                        IsMinor,\r\n                                        MinorDOB as DOB,\r\n                                        LTRIM(RTRIM(GdPrefix)) as GdPrefix,\r\n                                        LTRIM(RTRIM(GdDescr)) as GdDescr,\r\n                                        LTRIM(RTRIM(GdRelation)) as GdRelation,\r\n                                        LTRIM(RTRIM(GdAdd1)) as GdAdd1,\r\n                                        LTRIM(RTRIM(GdAdd2)) as GdAdd2,\r\n                                        LTRIM(RTRIM(GdAdd3)) as GdAdd3,\r\n                                        LTRIM(RTRIM(GdCity)) as GdCity,\r\n                                        LTRIM(RTRIM(GdPincode)) as GdPincode,\r\n                                        LTRIM(RTRIM(GdState)) as GdState,\r\n                                        LTRIM(RTRIM(GdCountry)) as GdCountry,\r\n                                        LTRIM(RTRIM(GdMobile)) as GdMobile,\r\n                                        LTRIM(RTRIM(GdPhone)) as GdPhone,\r\n                                        LTRIM(RTRIM(GdEmail)) as GdEmail,\r\n                                        LTRIM(RTRIM(GdIdType)) as GdIdType,\r\n                                        LTRIM(RTRIM(GdIdNumber)) as GdIdNumber,\r\n                                        MinorDOB as date1,\r\n                                        'Available' as modStatus,\r\n                                        'block' as btnDisplay";
            // Rows are limited to the session's Subcd, which is joined into the filter text.
            oFilter.AddWhere("SUBCD='" + ssApp.oApp.SessionVars.Subcd + "'");
            return oFilter.getDataTable(true);
        }
        /// <summary>
        /// Applies an add, update or remove to the nominee list kept in session, then recomputes
        /// the share left over for new nominees.
        /// </summary>
        private void bindNominees()
        {
            // As with banks, the session table carries earlier edits, and the database is read
            // only when the key is absent.
            DataTable dt = Session["dtNominees"] as DataTable;
            if (dt == null)
            {
                dt = getNomineesTable();
            }
            foreach (DataRow dr in dt.Rows)
            {
                // Each entry reads name, dash, percent and a percent sign, for example "A-50%",
                // and is built before this call's change.
                spanNomination.InnerHtml += (string.IsNullOrEmpty(spanNomination.InnerHtml) ? "" : ", ") +
                                             HttpUtility.HtmlEncode(Convert.ToString(dr["Descr"]) + "-" +
                                             Convert.ToString(dr["Percent"]) + "%");
            }
            dt.Columns["btnDisplay"].ReadOnly = false;
            dt.Columns["modStatus"].ReadOnly = false;

            #region Add Nominee

            // Add or update and remove are separate ifs rather than an else-if chain, so a modType
            // containing both kinds runs both blocks in one call.
            if (hdnModType.Value.Contains(typeAddNominee) || hdnModType.Value.Contains(typeUpdateNominee))
            {
                DataRow dr = dt.NewRow();
                int nomineeNo = 0;
                // When modType contains both add and update, the add field is read second and
                // wins. A value that is not an integer throws in Convert.ToInt32.
                if (hdnModType.Value.Contains(typeUpdateNominee) && !string.IsNullOrEmpty(hdnModTypeValue.Value))
                {
                    nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);
                }
                if (hdnModType.Value.Contains(typeAddNominee) && !string.IsNullOrEmpty(hdnAddNomineeValue.Value))
                {
                    nomineeNo = Convert.ToInt32(hdnAddNomineeValue.Value);
                }
                // Without a nominee number the method returns at once, so in this call the table
                // is not saved back, the hidden fields are not set and the grid is not bound.
                if (nomineeNo == 0)
                {
                    return;
                }
                
                dr["NomineeNo"] = nomineeNo;
                dr["Date"] = DateTime.Now.Date;
                dr["Descr"] = txtNomName.Value;
                dr["Prefix"] = selectNomPrefix.Value;
                dr["Relation"] = txtNomRelation.Value;
                // getDefaultValue turns an empty percent into "0.00" and, below, an empty birth
                // date into 1900-01-01, so these conversions do not fail on blank fields.
                dr["Percent"] = Convert.ToDecimal(getDefaultValue(txtNomPercent.Value, "ToDecimal"));
                dr["Add1"] = txtNomAdd1.Value;
                dr["Add2"] = txtNomAdd2.Value;
                dr["Add3"] = txtNomAdd3.Value;
                dr["City"] = txtNomCity.Value;
                dr["Pincode"] = txtNomPincode.Value;
                dr["State"] = cmbNomState.SelectedItem.Value;
                dr["Country"] = cmbNomCountry.SelectedItem.Value;
                dr["Mobile"] = txtNomMobile.Value;
                dr["Phone"] = txtNomPhone.Value;
                dr["Email"] = txtNomEmail.Value;
                dr["IdType"] = cmbNomIdType.SelectedItem.Value;
                string finalIDNo = Convert.ToString(txtNomIDNo.Value).Trim();
                // For ID type "E", all characters but the last four become eight x's:
                // "123456789012" gives "xxxxxxxx9012" and "12345" gives "xxxxxxxx2345". Four
                // characters or fewer stay unchanged, because ".+" needs at least one leading
                // character.
                if (cmbNomIdType.SelectedItem.Value == "E")
                {
                    finalIDNo = Regex.Replace(finalIDNo, "^.+(....$)", "xxxxxxxx$1");
                }
                dr["IdNumber"] = finalIDNo;
                dr["IsMinor"] = chkNomIsMinor.Checked;
                dr["DOB"] = Convert.ToDateTime(getDefaultValue(dtNomDateofBirth.Value, "ToDateTime"));
                dr["date1"] = Convert.ToDateTime(getDefaultValue(dtNomDateofBirth.Value, "ToDateTime"));
                dr["subcd"] = ssApp.oApp.SessionVars.Subcd;
                dr["GdPrefix"] = selectNomMinorGuardianPrefix.Value;
                dr["GdDescr"] = txtNomMinorGuardianName.Value;
                dr["GdRelation"] = txtNomMinorGuardianRelation.Value;
                dr["GdAdd1"] = txtNomMinorGuardianAdd1.Value;
                dr["GdAdd2"] = txtNomMinorGuardianAdd2.Value;
                dr["GdAdd3"] = txtNomMinorGuardianAdd3.Value;
                dr["GdCity"] = txtNomMinorGuardianCity.Value;
                dr["GdPincode"] = txtNomMinorGuardianPincode.Value;
                dr["GdState"] = cmbNomMinorGuardianState.SelectedItem.Value;
                dr["GdCountry"] = cmbNomMinorGuardianCountry.SelectedItem.Value;
                dr["GdMobile"] = txtNomMinorGuardianMobile.Value;
                dr["GdPhone"] = txtNomMinorGuardianPhone.Value;
                dr["GdEmail"] = txtNomMinorGuardianEmail.Value;
                dr["GdIdType"] = cmbNomMinorGuardianIdType.SelectedItem.Value;
                string finalMinorGuardianIDNo = Convert.ToString(txtNomMinorGuardianIDNo.Value).Trim();
                if (cmbNomMinorGuardianIdType.SelectedItem.Value == "E")
                {
                    finalMinorGuardianIDNo = Regex.Replace(finalMinorGuardianIDNo, "^.+(....$)", "xxxxxxxx$1");
                }
                dr["GdIdNumber"] = finalMinorGuardianIDNo;
                if (hdnModType.Value.Contains(typeAddNominee))
                {
                    dr["modStatus"] = statusAdd;
                }
                else
                {
                    dr["modStatus"] = statusUpdate;
                }
                dr["btnDisplay"] = displayNone;
                // Every row with this nominee number is removed before the new row is added. An
                // update therefore replaces the loaded row, losing its 'Available' status, and an
                // add with an existing number overwrites that nominee.
                DataRow[] drs = dt.Select("NomineeNo = '" + nomineeNo.ToString() + "'");
                foreach (DataRow drDelete in drs)
                {
                    dt.Rows.Remove(drDelete);
                }
                dt.Rows.Add(dr);
            }
            #endregion
            #region Remove Nominee
            if (hdnModType.Value.Contains(typeRemoveNominee) && !string.IsNullOrEmpty(hdnModTypeValue.Value))
            {
                // Only the text before the first '#' is used as the nominee number. Matching rows
                // are marked, not removed.
                string[] val = hdnModTypeValue.Value.Split('#');
                DataRow[] drs = dt.Select("NomineeNo = '" + val[0].Replace("'", "''") + "'");
                foreach (DataRow dr in drs)
                {
                    dr["btnDisplay"] = displayNone;
                    dr["modStatus"] = statusRemove;
                }
            }
            #endregion
            dt.DefaultView.Sort = "NomineeNo ASC";
            // The count includes rows marked for removal.
            hdnNomineesAvailable.Value = Convert.ToString(dt.Rows.Count);
            // The residual starts at 100 and subtracts the shares of rows still 'Available';
            // added, updated and removed nominees are left out. For example, available nominees 1
            // at 40 and 2 at 35 leave 25.
            double prenominationPercent = 100.00;
            DataRow[] drsAvailable = dt.Select("modStatus = 'Available'");
            foreach (DataRow dr in drsAvailable)
            {
                // A blank Percent counts as 0. Only nominee numbers 1 to 3 have a hidden share
                // field, but every Available row reduces the residual.
                double currentNominationShare = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(dr["Percent"])) ? "0" : Convert.ToString(dr["Percent"]));
                if (Convert.ToInt32(dr["NomineeNo"]) == 1)
                {
                    hdnNominee1Share.Value = Convert.ToString(currentNominationShare);
                }
                else if (Convert.ToInt32(dr["NomineeNo"]) == 2)
                {
                    hdnNominee2Share.Value = Convert.ToString(currentNominationShare);
                }
                else if (Convert.ToInt32(dr["NomineeNo"]) == 3)
                {
                    hdnNominee3Share.Value = Convert.ToString(currentNominationShare);
                }
                prenominationPercent -= currentNominationShare;
            }
            hdnNomResidualPercent.Value = Convert.ToString(prenominationPercent);
            Session.Add("dtNominees", dt);
            grdNominees.DataSource = dt;
            grdNominees.KeyFieldName = "NomineeNo";
            grdNominees.DataBind();
        }
        #endregion
        #region Account Data
        /// <summary>
        /// Empty or null input returns "", "0.00" or a 1900-01-01 timestamp string for the three
        /// known types. Any other type, or any non-empty input, returns cValue unchanged, and the
        /// callers then convert it.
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
        /// Fills the current-value fields and summary spans from the first master row, binds the
        /// state and country dropdowns and returns the master table. An empty table throws at
        /// Rows[0].
        /// </summary>
        private DataTable bindData()
        {
            txtUCC.Value = ssApp.oApp.SessionVars.UserName;
            // Subcd is joined into the filter text.
            txtName.Value = ssCon.Db().GetSingleField("DLMAST", "DESCR", "SUBCD = '" + ssCon.vars().Subcd + "' ");
            DataTable dt = getMastData();
            txtMobileOld.Value = Convert.ToString(dt.Rows[0]["mobileno"]);
            spanMobile.InnerHtml = HttpUtility.HtmlEncode(txtMobileOld.Value);
            txtEmailOld.Value = Convert.ToString(dt.Rows[0]["email"]);
            spanEmail.InnerHtml = HttpUtility.HtmlEncode(txtEmailOld.Value);
            // The date is shown year first, for example 2001-03-09. A DBNull BIRTH_DATE throws in
            // Convert.ToDateTime.
            dtDateofBirthOld.Value = Convert.ToDateTime(dt.Rows[0]["BIRTH_DATE"]).ToString("yyyy-MM-dd");
            spanDateofBirth.InnerHtml = HttpUtility.HtmlEncode(dtDateofBirthOld.Value);
            txtCurrentIncome.Value = Convert.ToString(dt.Rows[0]["AnnIncome"]);
            spanIncomeRange.InnerHtml = HttpUtility.HtmlEncode(txtCurrentIncome.Value);
            txtOldPermAddress.InnerHtml = HttpUtility.HtmlEncode(
                    Convert.ToString(dt.Rows[0]["ADD1"]) + ", " +
                    Convert.ToString(dt.Rows[0]["ADD2"]) + ", " +
                    Convert.ToString(dt.Rows[0]["ADD3"]) + ", " +
                    Convert.ToString(dt.Rows[0]["CITY"]) + ", " +
                    Convert.ToString(dt.Rows[0]["PIN"]) + ", " +
                    Convert.ToString(dt.Rows[0]["STATECD"]) + ", " +
                    Convert.ToString(dt.Rows[0]["COUNTRY"]));
            // The text is already encoded and is copied as it is; encoding it again would show the
            // escaped entities as literal text in the span.
            spanAddress.InnerHtml = txtOldPermAddress.InnerHtml;
            spanAuthorizedRepresentative.InnerHtml = "NA";
            // The correspondence address fills only this text area; no summary span receives it.
            txtOldCorrAddress.InnerHtml = HttpUtility.HtmlEncode(
                    Convert.ToString(dt.Rows[0]["RES_ADD1"]) + ", " +
                    Convert.ToString(dt.Rows[0]["RES_ADD2"]) + ", " +
                    Convert.ToString(dt.Rows[0]["RES_ADD3"]) + ", " +
                    Convert.ToString(dt.Rows[0]["RES_CITY"]) + ", " +
                    Convert.ToString(dt.Rows[0]["RES_PIN"]) + ", " +
                    Convert.ToString(dt.Rows[0]["ResStatecd"]) + ", " +
                    Convert.ToString(dt.Rows[0]["Res_Count"]));
            txtPAN.Value = Convert.ToString(dt.Rows[0]["PAN_NO"]).Trim();
            spanPAN.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["PAN_NO"]).Trim());
            string uid = Convert.ToString(dt.Rows[0]["UID"]).Trim();
            // Masked in the same way as the nominee ID: only the last four characters stay
            // visible, after eight x's.
            spanAadhaar.InnerHtml = HttpUtility.HtmlEncode(Regex.Replace(uid, "^.+(....$)", "xxxxxxxx$1"));
            spanName.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["DESCR"]).Trim());
            spanBrokerName.InnerHtml = HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COLIST"), "descr", "CO='" + "01" + "'").Trim());
            // One state table and one country table feed every matching dropdown below.
            DataTable dt2 = getKRAMASTERCodeList("KRA_CKYC", "STATE");
            DataTable dt3 = getKRAMASTERCodeList("KRA_CKYC", "COUNTRY");
            cmbAddressState.DataSource = dt2;
            cmbAddressState.DataTextField = "DESCR";
            cmbAddressState.DataValueField = "CODE";
            cmbAddressState.DataBind();
            // The empty "Please select" entry is inserted after DataBind, because binding rebuilds
            // the item list. Its empty value is what a nominee's State keeps when no state is
            // picked.
            cmbAddressState.Items.Insert(0, new ListItem("Please select", ""));
            cmbCorrAddressState.DataSource = dt2;
            cmbCorrAddressState.DataTextField = "DESCR";
            cmbCorrAddressState.DataValueField = "CODE";
            cmbCorrAddressState.DataBind();
            cmbCorrAddressState.Items.Insert(0, new ListItem("Please select", ""));
            cmbAddressCountry.DataSource = dt3;
            cmbAddressCountry.DataTextField = "DESCR";
            cmbAddressCountry.DataValueField = "CODE";
            cmbAddressCountry.DataBind();
            // Setting SelectedValue to a code missing from the bound list throws, so the country
            // table must contain IN.
            cmbAddressCountry.SelectedValue = "IN";
            cmbCorrAddressCountry.DataSource = dt3;
            cmbCorrAddressCountry.DataTextField = "DESCR";
            cmbCorrAddressCountry.DataValueField = "CODE";
            cmbCorrAddressCountry.DataBind();
            cmbCorrAddressCountry.SelectedValue = "IN";
            cmbNomState.DataSource = dt2;
            cmbNomState.DataTextField = "DESCR";
            cmbNomState.DataValueField = "CODE";
            cmbNomState.DataBind();
            cmbNomState.Items.Insert(0, new ListItem("Please select", ""));
            cmbNomMinorGuardianState.DataSource = dt2;
            cmbNomMinorGuardianState.DataTextField = "DESCR";
            cmbNomMinorGuardianState.DataValueField = "CODE";
            cmbNomMinorGuardianState.DataBind();
            cmbNomMinorGuardianState.Items.Insert(0, new ListItem("Please select", ""));
            cmbNomCountry.DataSource = dt3;
            cmbNomCountry.DataTextField = "DESCR";
            cmbNomCountry.DataValueField = "CODE";
            cmbNomCountry.DataBind();
            cmbNomCountry.SelectedValue = "IN";
            cmbNomMinorGuardianCountry.DataSource = dt3;
            cmbNomMinorGuardianCountry.DataTextField = "DESCR";
            cmbNomMinorGuardianCountry.DataValueField = "CODE";
            cmbNomMinorGuardianCountry.DataBind();
            cmbNomMinorGuardianCountry.SelectedValue = "IN";
            return dt;
        }
        #endregion
    }
}
