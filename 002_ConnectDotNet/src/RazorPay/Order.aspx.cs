/*
 * Takes a client's payment through the Razorpay gateway and records it locally. Page_Load first
 * checks the RazorPay licence. With a session sub-code it loads that client through DataLoad;
 * without one it shows only a client-code box. DataLoad fills the name, segment and bank lists and
 * the contact fields. When the smartpay key is "Yes" it also reads the client's virtual account,
 * creating one if none is stored (a customer first, then the account). btnPayment_Click runs in
 * two stages chosen by the button text, and reports its outcome to the browser through
 * hdnRazorpayPaymentClick: "1" means an order was created and saved, "2" means bank transfer.
 */
using DevExpress.Web;
using Razorpay.Api;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Connect_DotNet.RazorPay
{
    public partial class Order : commonPageClass
    {
        CommonFunctions oCommonFunctions = new CommonFunctions();
        /// <summary>
        /// Set in Save_Transaction and Save_Transaction_Test, which use them to insert one row into
        /// livedrcr. The filter is built to return no rows, and the table is its empty result with
        /// one blank row appended.
        /// </summary>
        ssDataFilter oLivedrcrFilter;
        ssDataTable oLivedrcrTable;

        /// <summary>
        /// Both credentials are read from key data each time the page object is built, which is
        /// once per request. They are passed together to every RazorpayClient this page creates.
        /// </summary>
        public string key = ssFunctions.GetKeyData("API_RAZOR_KEY");
        string secret = ssFunctions.GetKeyData("API_RAZOR_SECRETKEY");

        /// <summary>
        /// DataLoad fills these from DLAGREE2 and the API_RAZOR_IFSC key. CreateVirtualAccount
        /// overwrites them after it stores a new account. They stay empty when smartpay is not
        /// "Yes".
        /// </summary>
        public string virtual_account_id = "";
        public string virtual_account_no = "";
        public string virtual_account_ifsc = "";

        /// <summary>
        /// Filled by splitting the cboBank value "BankCd#AcNo#RTGS", where index 1 is the account
        /// number and index 2 is the IFSC. BindOrderData fills them from livedrcr instead.
        /// </summary>
        public string cAccountNumber;
        public string cifsc;
        public string cReceiptid;
        public string cPruductId;
        /// <summary>
        /// Copied as strings from the Razorpay order response in btnPayment_Click. Like every page
        /// field they are rebuilt on each request, so they hold values only during the request that
        /// created the order.
        /// </summary>
        public string orderId;
        public string orderEntity;
        public string orderAmount;
        public string orderAmount_paid;
        public string orderAmount_due;
        public string orderCurrency;
        public string orderReceipt;
        public string orderStatus;
        public string orderOffer_id;
        public string orderAttempts;
        public string orderNotes;
        public string orderCreated_at;

        /// <summary>
        /// The button caption doubles as the stage marker. btnPayment_Click compares
        /// btnPayment.Text to GotoPayment to decide whether to look up the client or take the
        /// payment, so editing either constant changes the branch as well as the label.
        /// </summary>
        public const string GotoPayment = "Go to Payment";
        public const string MakePayment = "Make Payment";
        public const string DemoMobile = "";
        public const string DemoEmail = "";

        /// <summary>
        /// Declared with new, so it hides the base handler; it calls the base handler explicitly
        /// before doing its own work.
        /// </summary>
        protected new void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Runs on every request, postbacks included, so without the licence the form stays
            // hidden and nothing else on the page executes.
            if (!ssFunctions.IsLicenseAvailable("PAYMENT_RAZORPAY"))
            {
                this.imgpleasewait.Visible = false;
                this.tblInput.Visible = false;
                this.lblmsg.Visible = true;
                this.lblmsg.Text = "You do not have licence to make payment using RazorPay Payment gateway!!!";
                this.btnNEFTRTGS.Visible = false;
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('You do not have licence to make payment using RazorPay Payment gateway! Please contact Northwind Systems for support. !!!')", true);
                return;
            }

            // Only the first GET loads client data; on postbacks the controls keep their values
            // from view state and btnPayment_Click does the work.
            if (!Page.IsPostBack)
            {
                string cSubcd = ssApp.oApp.SessionVars.Subcd;

                // With no sub-code or no connect session id, only the client-code row is shown.
                // The caption is set to GotoPayment so that the next click takes the lookup branch
                // in btnPayment_Click.
                if(String.IsNullOrEmpty(cSubcd) || String.IsNullOrEmpty(Convert.ToString(Session["connectSessionid"])) )
                {
                    this.trUserName.Visible = true;
                    this.trName.Visible = false;
                    this.trSegment.Visible = false;
                    this.trMethod.Visible = false;
                    this.trBank.Visible = false;
                    this.trAmount.Visible = false;
                    this.btnNEFTRTGS.Visible = false;
                    this.btnPayment.Text = GotoPayment;

                    this.imgpleasewait.Visible = false;
                    return;
                }

                // IsClientRegistered has already hidden the form and queued the alert, so this
                // method only needs to stop.
                if (!IsClientRegistered(cSubcd))
                {
                    return;
                }

                // Must be set before DataLoad, because DataLoad, Bind_cboBank and
                // CreateVirtualAccount all query by hdnSubcd.Value.
                this.hdnSubcd.Value = cSubcd;

                this.txtClientCode.Text = ssApp.oApp.SessionVars.UserName;

                DataLoad();

                // The heading shows the COList description for the session's company code.
                this.companyName.InnerText = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("COList"), "DESCR",
                                                                              "co = @Co ",
                                                                              new Dictionary<string, object> { { "@Co", ssApp.oApp.SessionVars.Co } });
            }
            this.imgpleasewait.Visible = false;
        }

        /// <summary>
        /// Reads RegPending from DLMAST for the sub-code. The client counts as registered only when
        /// the value is non-empty and converts to false. Convert.ToBoolean accepts "True"/"False"
        /// in any case and throws FormatException for other text such as "1". When the client is
        /// not registered, the method also hides the input table, shows lblmsg and queues an alert,
        /// so callers just return.
        /// </summary>
        private bool IsClientRegistered(string cSubcd)
        {
            Boolean isRegistered = false;
            String cIsRegPending = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "RegPending", "SUBCD = @cSubcd ", 
                new Dictionary<string, object>() 
                {   {"@cSubcd", cSubcd}  });

            if (!String.IsNullOrEmpty(cIsRegPending))
            {
                isRegistered = !Convert.ToBoolean(cIsRegPending);
            }
            
            if(!isRegistered)
            {
                this.imgpleasewait.Visible = false;
                this.tblInput.Visible = false;
                this.lblmsg.Visible = true;
                this.lblmsg.Text = "You are trying to make payment for Client which is not yet registered !!!";
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Client not yet registered !!!')", true);
            }

            return isRegistered;
        }

        /// <summary>
        /// Calls DataLoad to rebuild the lists, then restores amount, segment, method and bank from
        /// the livedrcr row whose mer_txnid equals cOid. Each column is a separate query. The IFSC
        /// comes from BANKMAST's RTGS column for that bank code.
        /// </summary>
        private void BindOrderData(string cOid)
        {
            DataLoad();

            this.txtAmount.Text = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "Amount", "mer_txnid = @cOid ",
                new Dictionary<string, object>() { { "@cOid", cOid } }); 
            this.cboSegment.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "co", "mer_txnid = @cOid ",
                new Dictionary<string, object>() { { "@cOid", cOid } });
            this.cboMethod.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "PayMode", "mer_txnid = @cOid ",
                new Dictionary<string, object>() { { "@cOid", cOid } });
            var bankcd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "bankcd", "mer_txnid = @cOid ",
                new Dictionary<string, object>() { { "@cOid", cOid } });
            cAccountNumber = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "acno", "mer_txnid = @cOid ",
               new Dictionary<string, object>() { { "@cOid", cOid } });
            cifsc = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BANKMAST"), "RTGS", "BankCd = @cBankCD ",
                new Dictionary<string, object>() { { "@cBankCD", bankcd } });
            // Rebuilt in the same "BankCd#AcNo#RTGS" form as the Accdetails value field in
            // Bind_cboBank, so the combo can match one of its items.
            this.cboBank.Value = bankcd + '#' + cAccountNumber + '#' + cifsc;
        }

        /// <summary>
        /// Creates a Razorpay customer from the hidden name, mobile and email fields, with the
        /// client code as a "ucc" note. It sends fail_existing "0", the Razorpay flag asking for a
        /// matching existing customer to be returned instead of an error. On any exception it
        /// queues an alert and returns "". CreateVirtualAccount treats that empty string as a
        /// reason to stop.
        /// </summary>
        private string getRazorCusomerId()
        {
            string customer_id = "";

            Dictionary<string, object> options = new Dictionary<string, object>();
            options.Add("name", this.hdnName.Value);
            options.Add("contact", this.hdnMobile.Value);
            options.Add("email", this.hdnEmail.Value);
            options.Add("fail_existing", "0");
            Dictionary<string, object> notes = new Dictionary<string, object>();
            notes.Add("name", this.hdnName.Value);
            notes.Add("ucc", txtClientCode.Text);

            options.Add("notes", notes);

            // SecurityProtocol is a process-wide setting, so this assignment also applies to every
            // other outbound connection in the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            RazorpayClient client = new RazorpayClient(key, secret);
            try
            {
                Customer customer = client.Customer.Create(options);
                // Only the id is returned to the caller.
                customer_id = customer["id"].ToString();
                var customerName = customer["name"].ToString();
                var customerEmail = customer["email"].ToString();
                var customerContact = customer["contact"].ToString();
                var customerCreatedAt = customer["created_at"].ToString();
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
            }

            return customer_id;
        }

        /// <summary>
        /// Runs in two API steps: getRazorCusomerId, then VirtualAccount.Create. The virtual
        /// account is of type bank_account, and its allowed payers are the client's BKMAST
        /// accounts. The first receiver with an account number is saved to DLAGREE2 and copied into
        /// the virtual_account_* fields.
        /// </summary>
        private void CreateVirtualAccount()
        {
            String receiver_id = getRazorCusomerId();
            if (String.IsNullOrEmpty(receiver_id))
            {
                return;
            }
            // The project name note always uses company code '01', whatever the selected segment.
            String project_name = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COList"), "DESCR", "co = '01' ");

            Dictionary<string, object> options = new Dictionary<string, object>();
            Dictionary<string, object> receivers = new Dictionary<string, object>();
            String[] types = new String[] { "bank_account" };
            receivers.Add("types", types);

            options.Add("receivers", receivers);
            // Same BKMAST and BANKMAST join as Bind_cboBank. Here only the Rtgs and AcNo columns
            // are used.
            ssDataFilter oDataFilter = new ssDataFilter("BKMAST");
            oDataFilter.TableAlias = "M";
            oDataFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
						' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
						' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";

            ssJoinClause oJoinClause_BANKMAST = oDataFilter.AddJoin("BANKMAST", "BankCd");
            oJoinClause_BANKMAST.JoinTableAlias = "B";

            oDataFilter.AddWhere("M.SubCd=@Subcd");        
            ssDataTable oBKMAST = oDataFilter.getDataTable(new Dictionary<string, object> {
                    { "@Subcd", this.hdnSubcd.Value }   }, false);

            // One allowed payer per bank row. A client with no rows sends an empty array.
            Dictionary<string, object>[] allowed_payers = new Dictionary<string, object>[oBKMAST.Rows.Count];

            for (int i = 0; i < oBKMAST.Rows.Count; i++)
            {
                Dictionary<string, object> acInfo = new Dictionary<string, object>();
                acInfo.Add("type", "bank_account");

                Dictionary<string, object> bankAccount = new Dictionary<string, object>();
                // The BANKMAST RTGS code is sent as the payer's IFSC; both values are trimmed
                // because the columns can carry padding.
                bankAccount.Add("ifsc", (oBKMAST.Rows[i]["Rtgs"]).ToString().Trim());
                bankAccount.Add("account_number", oBKMAST.Rows[i]["AcNo"].ToString().Trim());
                acInfo.Add("bank_account", bankAccount);

                allowed_payers[i] = acInfo;
            }

            options.Add("allowed_payers", allowed_payers);
            options.Add("description", "Virtual Account created for " + this.hdnName.Value);
            options.Add("customer_id", receiver_id);

            Dictionary<string, object> notes = new Dictionary<string, object>();
            notes.Add("name", this.hdnName.Value);
            notes.Add("ucc", txtClientCode.Text);
            notes.Add("project_name", project_name);

            options.Add("notes", notes);

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            RazorpayClient client = new RazorpayClient(key, secret);

            try
            {
                VirtualAccount virtualAccount = client.VirtualAccount.Create(options);
                var accountId = virtualAccount["id"].ToString();
                var accountName = virtualAccount["name"].ToString();
                var accountCustomerId = virtualAccount["customer_id"].ToString();
                var accountStatus = virtualAccount["status"].ToString();

                String ReceiverId = "";
                String Entity = "";
                String IFSC = "";
                String BankName = "";
                String Name = "";
                String AccountNumber = "";

                String cSqlUpdate;
                SqlCommand oCommand;

                // Takes the first receiver that has an account number and then breaks. The break
                // sits outside the inner try, so the loop ends even when the database writes fail.
                foreach (var receiver in virtualAccount["receivers"])
                {
                    ReceiverId = receiver["id"].ToString();
                    Entity = receiver["entity"].ToString();
                    IFSC = receiver["ifsc"].ToString();
                    BankName = receiver["bank_name"].ToString();
                    Name = receiver["name"].ToString();
                    AccountNumber = receiver["account_number"].ToString();
                    if(!String.IsNullOrEmpty(AccountNumber))
                    {
                        try
                        {
                            // Stores the virtual account id, its account number and the customer
                            // id against the client's row in dlagree2.
                            cSqlUpdate = "Update " + ssConnApp.oApp.cDbName + "..dlagree2 set RPAY_VIRTUALACID=@RPAY_VIRTUALACID, RPAY_VIRTUALACNO=@RPAY_VIRTUALACNO, " +
                                    "RPAY_CUSTOMERID=@RPAY_CUSTOMERID where  Subcd=@Subcd";

                            oCommand = new SqlCommand(cSqlUpdate, ssConnApp.oApp.oDbEngine.oConnection);
                            oCommand.Parameters.AddWithValue("@Subcd", this.hdnSubcd.Value);
                            oCommand.Parameters.AddWithValue("@RPAY_VIRTUALACID", accountId);
                            oCommand.Parameters.AddWithValue("@RPAY_VIRTUALACNO", AccountNumber);
                            oCommand.Parameters.AddWithValue("@RPAY_CUSTOMERID", receiver_id);      

                            oCommand.ExecuteNonQuery();


                            // virtual_account_ifsc still holds the API_RAZOR_IFSC key read by
                            // DataLoad. The shared sysdata entry is written only when that key is
                            // blank, so it is set once and not overwritten afterwards.
                            if (String.IsNullOrEmpty(virtual_account_ifsc.Trim()))
                            {
                                cSqlUpdate = "Update " + ssConnApp.oApp.cAdminDbName + "..sysdata set cdata=@cdata where " +
                                        " cdatatype='Text' AND cdataid='API_RAZOR_IFSC'";

                                oCommand = new SqlCommand(cSqlUpdate, ssConnApp.oApp.oDbEngine.oConnection);
                                oCommand.Parameters.AddWithValue("@cdata", IFSC);

                                oCommand.ExecuteNonQuery();
                            }

                            // Reached only after the updates succeed. If they throw, the fields
                            // keep the values DataLoad loaded.
                            virtual_account_id = accountId;
                            virtual_account_no = AccountNumber;
                            virtual_account_ifsc = IFSC;
                        }
                        catch (Exception exUpdate)
                        {
                            ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(exUpdate.Message.ToString()) + "')", true);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
            }
        }

        /// <summary>
        /// Fills the hidden name, email and mobile fields and binds both combos for hdnSubcd. With
        /// bIsOutSideLogin true, from the Go to Payment path, email and mobile stay empty, so a
        /// customer created afterwards has blank contact details. The smartpay block then loads, or
        /// creates, the virtual account.
        /// </summary>
        private void DataLoad(bool bIsOutSideLogin=false)
        {
            this.hdnName.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), 
                                    "DESCR", "SUBCD = @Subcd ",
                                    new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
            // Shown as "Name [ code ]", e.g. DESCR "A Kumar" and code "C01" give "A Kumar [ C01
            // ]". The payment stage sends this combined text as the bank account name.
            txtName.Text = hdnName.Value + " [ " + this.txtClientCode.Text + " ]";
            Bind_cboSegment();
            Bind_cboBank(this.hdnSubcd.Value);
            this.hdnEmail.Value = "";
            this.hdnMobile.Value = "";

            if (!bIsOutSideLogin)
            {
                this.hdnEmail.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"),  "EMAIL1", "SUBCD = @Subcd ",
                                            new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                this.hdnMobile.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "MOBILE", "SUBCD = @Subcd ",
                                            new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
            }   
            else
            {
                //for Demo purpose
                this.hdnEmail.Value = "";
                this.hdnMobile.Value = "";
            }
            // The setting must equal "Yes" after trimming; any other value hides the NEFT/RTGS
            // link and skips the virtual account work.
            bool bIsSmartpayRequired = ssFunctions.GetKeyData("API_RAZOR_SMARTPAY").Trim() == "Yes";
            this.btnNEFTRTGS.Visible = bIsSmartpayRequired;
            if(bIsSmartpayRequired)
            {
                virtual_account_id = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACID", "Subcd = @Subcd ",
                                        new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                virtual_account_no = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACNO", "Subcd = @Subcd ",
                                        new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                virtual_account_ifsc = ssFunctions.GetKeyData("API_RAZOR_IFSC");
                // A missing or empty DLAGREE2 account number triggers creation on this request.
                // After a successful create the number is stored, so later loads find it and skip
                // this.
                if (String.IsNullOrEmpty(virtual_account_no))
                {
                    CreateVirtualAccount();
                }
            }
        }
        /// <summary>
        /// Binds segments from M_ATOMSETUP: the company code is the value and the segment name is
        /// the text. Save_Transaction stores both.
        /// </summary>
        private void Bind_cboSegment()
        {
            ssDataFilter oDataFilter = new ssDataFilter();
            oDataFilter.Columns = "segment,co";
            oDataFilter.TableName = "M_ATOMSETUP";
            cboSegment.DataSource = oDataFilter.getDataTable(true);
            cboSegment.ValueField = "co";
            cboSegment.ValueType = typeof(string);
            cboSegment.TextField = "segment";
            cboSegment.DataBind();
        }

        /// <summary>
        /// The value field Accdetails is "BankCd#AcNo#RTGS", which btnPayment_Click and
        /// Save_Transaction split on '#'. The displayed Descr2 masks the account number to its last
        /// three characters: AcNo "1234567890" shows as "[**890] Bank - Branch".
        /// </summary>
        private void Bind_cboBank(string subCd)
        {
            ssDataFilter oDataFilter = new ssDataFilter("BKMAST");
            oDataFilter.TableAlias = "M";
            oDataFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
						' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
						' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";


            ssJoinClause oJoinClause_BANKMAST = oDataFilter.AddJoin("BANKMAST", "BankCd");
            oJoinClause_BANKMAST.JoinTableAlias = "B";
            oDataFilter.AddWhere("M.SubCd=@subCd");
            ssDataTable oBKMAST = oDataFilter.getDataTable(new Dictionary<string, object> {
                    { "@subCd", subCd }
                }, false);

            cboBank.DataSource = oBKMAST;
            cboBank.ValueField = "Accdetails";
            cboBank.ValueType = typeof(string);
            cboBank.TextField = "Descr2";
            cboBank.DataBind();
        }

        /// <summary>
        /// When the caption is GotoPayment, it resolves the typed client code to a sub-code,
        /// reveals the form and returns. Otherwise it validates the input and builds Razorpay order
        /// options. For bank transfer it only sets the hidden flag; for other methods it creates
        /// the order and saves a livedrcr row.
        /// </summary>
        protected void btnPayment_Click(object sender, EventArgs e)
        {

            if (this.btnPayment.Text == GotoPayment)
            {
                this.txtClientCode.Text = this.txtClientCode.Text.Trim();
                if (String.IsNullOrEmpty(this.txtClientCode.Text))
                {
                    ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Client Code can not be empty !!!')", true);
                    return;
                }
                // The typed code is matched against DLMAST.NSE_ALIAS; no match leaves hdnSubcd
                // empty, which the next check rejects.
                this.hdnSubcd.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "SUBCD", "NSE_ALIAS = @ClientCode ",
                                        new Dictionary<string, object>() { { "@ClientCode", this.txtClientCode.Text } });

                if (String.IsNullOrEmpty(this.hdnSubcd.Value))
                {
                    ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Invalid Client Code !!!')", true);
                    return;
                }

                if (!IsClientRegistered(this.hdnSubcd.Value))
                {
                    return;
                }

                this.trUserName.Visible = false;
                this.trName.Visible = true;
                this.trSegment.Visible = true;
                this.trMethod.Visible = true;
                this.trBank.Visible = true;
                this.trAmount.Visible = true;
                this.btnNEFTRTGS.Visible = true;
                this.btnPayment.Text = MakePayment;

                // Loads the client as an outside login, so no email or mobile is read.
                DataLoad(true);
                // Here the heading uses the company code of the segment now selected in
                // cboSegment, not the session's company.
                this.companyName.InnerText = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("COList"), "DESCR",
                                                                              "co = @SegmentCo ", 
                                                                              new Dictionary<string, object> { { "@SegmentCo", this.cboSegment.Value } });
                return;
            }


            // Registration is checked again at payment time, because hdnSubcd comes from a hidden
            // field posted back by the browser.
            if (!IsClientRegistered(this.hdnSubcd.Value))
            {
                return;
            }

            if (this.cboBank.Value == null)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Please select a bank account !!!')", true);
                return;
            }

            decimal nAmount;
            // Rejects text that does not parse and amounts with more than two decimal places.
            // 100.50 × 100 = 10050, which equals its truncation and passes; 10.005 × 100 = 1000.5,
            // which truncates to 1000 and is rejected.
            if (!Decimal.TryParse(this.txtAmount.Text, out nAmount) || (nAmount * 100) != Decimal.Truncate(nAmount * 100))
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Please enter a valid amount !!!')", true);
                return;
            }

            // The serial is drawn before the bank-transfer branch, so that branch also consumes a
            // number.
            cReceiptid = ssFunctions.GetSerial("RazorPay_TXNID", true, null).ToString();
            //Amount and other TXN data
            String[] activecri =  this.cboBank.Value.ToString().Split('#');
            cAccountNumber = activecri[1];
            cifsc = activecri[2];           

            Dictionary<string, object> options = new Dictionary<string, object>();
            // Razorpay takes amounts in the smallest currency unit, so 250.75 INR becomes 25075
            // paise. The check above guarantees the cast loses nothing.
            options.Add("amount", (long)(nAmount * 100));
            options.Add("method", this.cboMethod.Value);
            options.Add("currency", "INR");
            options.Add("receipt", cReceiptid);
            // A payment_capture of 1 asks Razorpay to capture the payment automatically once it is
            // authorised.
            options.Add("payment_capture", 1);
            //Bank Info
            Dictionary<string, object> bankAccount = new Dictionary<string, object>();
            bankAccount.Add("account_number", cAccountNumber);
            bankAccount.Add("name", this.txtName.Text);
            bankAccount.Add("ifsc", cifsc);
            options.Add("bank_account", bankAccount);
            //Notes 
            Dictionary<string, object> notes = new Dictionary<string, object>();
            notes.Add("name", this.txtName.Text);
            notes.Add("ucc", this.txtClientCode.Text);
            options.Add("notes", notes);

            // Bank transfer neither creates an order nor saves a row. The value "2" is left for
            // the page's client side to act on.
            if (Convert.ToString(this.cboMethod.Value) == "banktransfer")
            {
                this.hdnRazorpayPaymentClick.Value = "2";
                return;
            }

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            RazorpayClient client = new RazorpayClient(key, secret);
            try
            {
                // Every response field is copied into the public order fields. A missing key here
                // throws, and the catch below turns that into an alert.
                Razorpay.Api.Order order = client.Order.Create(options);
                orderId = order["id"].ToString();
                orderEntity = order["entity"].ToString();  
                orderAmount = order["amount"].ToString();
                orderAmount_paid = order["amount_paid"].ToString();
                orderAmount_due = order["amount_due"].ToString();
                orderCurrency = order["currency"].ToString();
                orderReceipt = order["receipt"].ToString();
                orderStatus = order["status"].ToString();
                orderOffer_id = order["offer_id"].ToString();
                orderAttempts = order["attempts"].ToString();
                orderNotes = order["notes"].ToString();
                orderCreated_at = order["created_at"].ToString();

                // The livedrcr row is keyed by the Razorpay order id as mer_txnid, which is also
                // what BindOrderData looks up.
                if (!Save_Transaction(orderId))
                {
                    ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Something is wrong! Unable to Save Data !!!')", true);
                    return;
                }

                // Set only after the order exists and the row is saved, so "1" means both steps
                // succeeded.
                this.hdnRazorpayPaymentClick.Value = "1"; 
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message.ToString()) + "')", true);
            }
        }

        /// <summary>
        /// Inserts one livedrcr row for the order from the current form values: segment, client,
        /// bank, method, amount and bank name. Returns false if ssUpdate throws and true otherwise.
        /// </summary>
        private Boolean Save_Transaction(String cOrderId)
        {
            //Amount and other TXN data
            String[] activecri = this.cboBank.Value.ToString().Split('#');
            String cBankCD = activecri[0];
            cAccountNumber = activecri[1];
            cifsc = activecri[2];
            String cBankName =  ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BANKMAST"), "DESCR", 
                                                                        "BANKCD = @cBankCD ", new Dictionary<string, object> { { "@cBankCD", cBankCD } });

            oLivedrcrFilter = new ssDataFilter();
            oLivedrcrFilter.TableName = "livedrcr";
            // A condition that is never true yields the table's columns with no rows, giving an
            // empty table to append the new row to.
            oLivedrcrFilter.AddWhere("1=2");
            oLivedrcrTable = oLivedrcrFilter.getDataTable(true);
            oLivedrcrTable.ssAppendBlank();

            oLivedrcrTable.ssReplace("co", this.cboSegment.Value);
            oLivedrcrTable.ssReplace("segment", this.cboSegment.Text);
            oLivedrcrTable.ssReplace("date", ssFunctions.GetServerDateTime(false));
            oLivedrcrTable.ssReplace("subcd", this.hdnSubcd.Value);
            oLivedrcrTable.ssReplace("clientcode", this.txtClientCode.Text);
            oLivedrcrTable.ssReplace("bankcd", cBankCD);
            oLivedrcrTable.ssReplace("acno", cAccountNumber);
            oLivedrcrTable.ssReplace("PayMode", this.cboMethod.Value);
            oLivedrcrTable.ssReplace("gateway", "RazorPay");
            oLivedrcrTable.ssReplace("mer_txnid", cOrderId);
            // The amount is stored as the text the user typed, in rupees, not the paise value sent
            // to Razorpay.
            oLivedrcrTable.ssReplace("Amount", this.txtAmount.Text);
            oLivedrcrTable.ssReplace("bank_name", cBankName);

            try
            {
                oLivedrcrTable.ssUpdate();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same insert as Save_Transaction, except the order and payment ids come from the query
        /// string and RSigMatch is set to true. After saving, it posts mmp_txn, mer_txn, gateway,
        /// an "ok" F_CODE and the product id to the fund-transfer response page through
        /// RedirectAndPOST.
        /// </summary>
        private void Save_Transaction_Test()
        {
            //Amount and other TXN data
            String cOrderId = (Request.QueryString["OrderId"]);
            String cPaymentId = (Request.QueryString["PaymentId"]);
            String[] activecri = this.cboBank.Value.ToString().Split('#');
            String cBankCD = activecri[0];
            cAccountNumber = activecri[1];
            cifsc = activecri[2];
            String cBankName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BANKMAST"), "DESCR",
                                                                        "BANKCD = @cBankCD ", new Dictionary<string, object> { { "@cBankCD", cBankCD } });



            oLivedrcrFilter = new ssDataFilter();
            oLivedrcrFilter.TableName = "livedrcr";
            oLivedrcrFilter.AddWhere("1=2");
            oLivedrcrTable = oLivedrcrFilter.getDataTable(true);
            oLivedrcrTable.ssAppendBlank();


            oLivedrcrTable.ssReplace("co", this.cboSegment.Value);
            oLivedrcrTable.ssReplace("segment", this.cboSegment.Text);
            oLivedrcrTable.ssReplace("date", ssFunctions.GetServerDateTime(false));
            oLivedrcrTable.ssReplace("subcd", this.hdnSubcd.Value);
            oLivedrcrTable.ssReplace("clientcode", this.txtClientCode.Text);
            oLivedrcrTable.ssReplace("bankcd", cBankCD);
            oLivedrcrTable.ssReplace("acno", cAccountNumber);
            oLivedrcrTable.ssReplace("PayMode", this.cboMethod.Value);
            oLivedrcrTable.ssReplace("gateway", "RazorPay");
            oLivedrcrTable.ssReplace("mer_txnid", cOrderId);
            oLivedrcrTable.ssReplace("Amount", this.txtAmount.Text);
            oLivedrcrTable.ssReplace("bank_name", cBankName);
            // This is the one column Save_Transaction does not set.
            oLivedrcrTable.ssReplace("RSigMatch", true);

            try
            {

                oLivedrcrTable.ssUpdate();


                NameValueCollection parameters = new NameValueCollection();
                parameters.Add("mmp_txn", cPaymentId);
                parameters.Add("mer_txn", cOrderId);
                parameters.Add("Getway", "RazorPay");
                parameters.Add("F_CODE", "ok");
                parameters.Add("Prodid", this.cPruductId);
                CommonFunctions.RedirectAndPOST(this.Page, "http://localhost/shrdbms/html/WebFundTransferResponse.swcxnp", parameters);

            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
            }
        }
    }
}
