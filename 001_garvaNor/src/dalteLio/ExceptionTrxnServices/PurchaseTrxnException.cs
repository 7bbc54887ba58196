/*
 * Builds the request for the purchase-exception operation of the NMF II service. The constructor
 * lays out an empty DataSet named NMFIIService with two tables: service_request for the
 * transaction header and childtrans for scheme lines. Every column is a string that defaults to
 * empty. Callers fill rows through the PurchaseData getter and then assign the DataSet back. The
 * setter stamps the configured credentials into the first header row, serializes the DataSet into
 * the inherited XML document and hands the text to PostContent, to be posted to Url.
 */
namespace garvaNor.dalteLio.ExceptionTrxnServices
{
    #region

    using System.Collections.Generic;
    using System.Linq;
    using System.Data;

    #endregion

    /// <summary>
    /// Built on the TransactionServices setup, so xmlDoc exists for the setter to load into and
    /// UrlParameters stays empty; the credentials travel only inside the XML body.
    /// </summary>
    public class PurchaseTrxnException : dalteLio
    {

        /// <summary>
        /// Holds the DataSet built by the constructor. The getter returns this same instance, so
        /// rows added through it change this object's data but do not change the posted text until
        /// the setter runs.
        /// </summary>
        private DataSet _PurchaseData;

       /// <summary>
       /// The getter and setter work as a pair: take the DataSet, add one service_request row and
       /// one childtrans row per scheme, then assign it back. Reading alone never refreshes
       /// PostContent. If the DataSet is assigned before its rows are complete, the incomplete XML
       /// is what gets posted, until it is assigned again.
       /// </summary>
       public DataSet PurchaseData {
            get
            {
                return _PurchaseData;
            }

            set
            {
                // Any DataSet can be assigned, and the field is replaced before anything is
                // checked. The DataSet must contain a service_request table with at least one row
                // and with columns named appln_id, password and broker_code; otherwise the next
                // lines throw, and PostContent keeps its previous value.
                _PurchaseData = value;

                var dtInput = _PurchaseData.Tables["service_request"];

                // Only the first header row receives the credentials read by the base constructor,
                // overwriting whatever the caller put there; any further service_request rows keep
                // their own values.
                dtInput.Rows[0]["appln_id"] = ApplicationId;
                dtInput.Rows[0]["password"] = Password;
                dtInput.Rows[0]["broker_code"] = BrokerCode;

                // GetXml writes the DataSet name as the root element and each row as an element
                // named after its table, with one child element per column in column order. The
                // tables have no relation, so childtrans elements follow service_request elements
                // as siblings: one header and two schemes give NMFIIService containing one
                // service_request and then two childtrans elements. LoadXml replaces the
                // credential-only envelope from the base constructor completely.
                xmlDoc.LoadXml(_PurchaseData.GetXml());

                // The serialized text goes to PostContent. Because PreserveWhitespace was set in
                // the base constructor, the layout produced by GetXml is kept unchanged in the
                // posted body.
                PostContent = xmlDoc.OuterXml;
            }
        }
        
        /// <summary>
        /// Passing TransactionServices makes Url end in "NMFIITrxnService/NMFTrxnService/" and
        /// gives xmlDoc an initial credential envelope, which the PurchaseData setter later
        /// overwrites.
        /// </summary>
        public PurchaseTrxnException() : base(dalteLio.Services.TransactionServices)
        {

            // The base constructor guarantees that Url ends with a slash, so the operation name is
            // appended directly; the result ends in
            // "NMFIITrxnService/NMFTrxnService/PURCHASETRXNEXCEPTION".
            Url += "PURCHASETRXNEXCEPTION";

            // Column names for the service_request table, in the order their elements appear in
            // the request. The groups are: credentials; investor, demat, bank and broker details;
            // payment instrument fields; up to three nominees; SIP mandate fields; and finally the
            // return-payment flag, the callback URL and the transaction count. The names are used
            // as case-sensitive element names, so changing their spelling or order changes the XML
            // the service receives.
            var lstMainCols = new List<string> {
                                                   // 1
                                                   "appln_id",
                                                   "password",
                                                   "broker_code",
                                                   // 2 service_request Records
                                                   "appln_id",
                                                   "password",
                                                   "broker_code",
                                                   "iin", 
                                                   "sub_trxn_type",
                                                   "poa",
                                                   "trxn_acceptance",
                                                   "demat_user",
                                                   "dp_id",
                                                   "bank",
                                                   "ac_no",
                                                   "ifsc_code",
                                                   "sub_broker_arn_code",
                                                   "sub_broker_code",
                                                   "euin_opted",
                                                   "euin",
                                                   "trxn_execution",
                                                   "remarks",
                                                   // 3 Common Payment Records
                                                   "payment_mode",
                                                   "billdesk_bank",
                                                   "instrm_bank",
                                                   "instrm_ac_no",
                                                   "instrm_no",
                                                   "instrm_amount",
                                                   "instrm_date",
                                                   "instrm_branch",
                                                   "instrm_charges",
                                                   "micr",
                                                   "rtgs_code",
                                                   "neft_ifsc",
                                                   "advisory_charge",
                                                   "dd_charge",
                                                   "cheque_deposit_mode",
                                                   "debit_amount_type",
                                                   // 4 Nominee Records
                                                   "nominee_flag",
                                                   "no_of_nominee",
                                                   "nominee1_name",
                                                   "nominee1_dob",
                                                   "nominee1_addr1",
                                                   "nominee1_addr2",
                                                   "nominee1_addr3",
                                                   "nominee1_city",
                                                   "nominee1_state",
                                                   "nominee1_pincode",
                                                   "nominee1_relation",
                                                   "nominee1_percent",
                                                   "nominee1_guard_name",
                                                   "nominee1_guard_pan",
                                                   "nominee2_name",
                                                   "nominee2_dob",
                                                   "nominee2_relation",
                                                   "nominee2_percent",
                                                   "nominee2_guard_name",
                                                   "nominee2_guard_pan",
                                                   "nominee3_Name",
                                                   "nominee3_dob",
                                                   "nominee3_relation",
                                                   "nominee3_percent",
                                                   "nominee3_guard_name",
                                                   "nominee3_guard_pan",
                                                   // 5 SIP Mandate Records
                                                   "sip_micr_no",
                                                   "sip_bank",
                                                   "sip_branch",
                                                   "sip_acc_no",
                                                   "sip_ac_type",
                                                   "sip_ifsc_code",
                                                   "umrn",
                                                   "ach_amt",
                                                   "ach_fromdate",
                                                   "ach_enddate",
                                                   "until_cancelled",
                                                   // 
                                                   "Return_paymnt_flag",
                                                   "Client_callback_url",
                                                   "trans_count"
                                               };

            // Column names for childtrans, with one row for each scheme being purchased: amc,
            // folio, product code, reinvest choice, amount and the SIP schedule fields. Their
            // order is also the element order inside each childtrans element.
            var lstChildCols = new List<string>() {
                                                   
                                                   "amc",
                                                   "folio",
                                                   "product_code",
                                                   "reinvest",
                                                   "amount",
                                                   "sip_from_date",
                                                   "sip_end_date",
                                                   "sip_freq",
                                                   "sip_amount",
                                                   "sip_period_day"
                                               };

            // The DataSet name becomes the XML root, matching the NMFIIService root used by the
            // envelope in the base constructor.
            _PurchaseData = new DataSet("NMFIIService");

            // The table name becomes the element name of each header row, and the PurchaseData
            // setter looks this table up by exactly this name.
            var dtService_clsMain = _PurchaseData.Tables.Add("service_request");
            // No DataRelation is defined between the two tables, so nothing in the DataSet links a
            // scheme row to a particular header row.
            var dtService_clsChild = _PurchaseData.Tables.Add("childtrans");

            // Columns are added in list order, which fixes the element order GetXml uses for every
            // header row.
            foreach (var col in lstMainCols.Distinct())
            {
                // Adding a column by name alone creates a string column, so every value, including
                // dates and amounts, must be formatted as text by the caller before it is stored.
                dtService_clsMain.Columns.Add(col);
                // With an empty-string default, a row created through NewRow carries "" in every
                // field the caller did not set. GetXml writes such values as empty elements,
                // whereas DBNull values would be left out of the XML entirely, so every header row
                // serializes with the full set of tags.
                dtService_clsMain.Columns[col].DefaultValue = "";
            }

            // Same rule for scheme rows: list order fixes the element order inside each childtrans
            // element.
            foreach (var col in lstChildCols)
            {
                dtService_clsChild.Columns.Add(col);
                // A childtrans row with only amc and amount filled in still serializes with empty
                // folio, reinvest and SIP elements, because every other column defaults to "".
                dtService_clsChild.Columns[col].DefaultValue = "";
            }
        }
    }

}


/*
    
	The data that forms the request sent to the service DOES perform any data validation if it is configured as a Required
	field in the below table. The Service will fail if the data is missing.

	All fields for which data is not supplied should be sent with no content enclosed within its tags.

	The Service does NOT perform any data validation if it is NOT configured as a Required field in the below table.
	You MUST supply the data as part of your request, Send with no content, if applicable. 
    */

/*
	PURCHASE TRANSACTION -EXCEPTION  SERVICE			 
	SERVICE ENDPOINT -  NMFII-ExceptionTrxnService/NMFIIExpTrxnService/PURCHASETRXNEXCEPTION
		 
	The following data is mandatory for all the requests of PURCHASE EXCEPTION SERVICE. Service will fail if data is not send through these fields.
	1. appln_id - Application ID allocated by NMF II
	2. password - Password allocated by NMF II
	3. broker_code - Broker code as allocated by AMCs
	4. iin - Unique investor identification number (This can be UCC code or IRC code)   	 
	5. trxn_acceptance - 
		LL - Bank details and signature of Investor verified as per AMC records
		NN - No signature / No Bank A/c details / Invalid Bank A/c
		DD - No signature / No Bank A/c details / Invalid Bank A/c
		SS - Signature of Investor verified as per AMC records
		IM – Update signature
	6. demat_user - Equal to ‘True’ in case of transaction through DEMAT account details;
		False’ in case of transaction without DEMAT account details.
	7. trxn_execution - 0 (forces the transaction in the system)
	8. payment_mode - Cheque (C) or RTGS/NEFT (R) or ECS(E ) or DD (D) or Others(O) or Non Payment/Switch Transactions
	9. instrm_amount - Format - NUMBER(13,2)	
	10. Client_callback_url - intmediator must send valid and same end point which is configured at WEBBSE 
	11. trans_count – valid transcaction count
    */
/*PURCHASE TRANSACTION /PURCHASE EXCEPTION SERVICE SERVICE DATA
    	
    Service_Req -  Service level information of the request
    appln_id - NOT NULL - NUMBER(7)
    Application ID allocated by NMF II

    password - NOT NULL - VARCHAR2(32)
    Password allocated by NMF II

    broker_code - NOT NULL - NUMBER(5)
    Broker code as allocated by AMCs

    service_request - Request for sale of schemes 
    appln_id -  Application ID allocated by NMF II

    password - Password allocated by NMF II

    broker_code - Broker code as allocated by AMCs

    iin - Unique investor identification number (This can be UCC code or IRC code)

    sub_trxn_type - Equal to ‘New’

    poa - Equal to ‘T’ for Off market transactions, ‘D’ for on market transactions

    trxn_acceptance - 
    NN - No signature / No Bank A/c details / Invalid Bank A/c
    DD -No signature / No Bank A/c details / Invalid Bank A/c
    LL -Bank details and signature of Investor verified as per AMC records
    SS -Signature of Investor verified as per AMC records
    IM – Update signature

    demat_user - Equal to ‘True’ in case of transaction through DEMAT account details; and 
    False’ in case of transaction without DEMAT account details.

    dp_id - 16 characters DP ID details (Valid only in case of demat transactions) for off-market transactions. 
    Alternatively for on market transactions pass BSE as the DP ID.

    bank - Bank in which DEMAT account is held (Valid only in case of demat transactions) for off-market transactions.
    For on market transactions though this data is not required to be passed in the service, the module will write
    'BSE BANK' into the field.

    ac_no - DEMAT Account No (Valid only in case of demat transactions) for off-market transactions. Alternatively
             for on market transactions pass BSE as the A/c No.

    ifsc_code - IFS code of Bank in which DEMAT account is held, (Valid only in case of demat transactions) for off-market 
                transactions. For on market transactions though this data is not required to be passed in the service, 
                the module will write 'BSE Bank' into the field.

    sub_broker_arn_code - Transactions billed to a sub-broker would be indicated by the code of the sub-broker 
                            appearing in this field (present optional data), and the commission shall be distributed suitably.

    sub_broker_code - the sub broker code is meant for purely MFU's purpose. This is NOT to be send in the Service Data.

    euin_opted - Equal to ‘Y’ in case the investor has opted for investor code. 
    Equal to ‘N’ in case the investor has not opted for Investor code

    euin - Equal to ‘E123456’ in case euin_opted.= Y

    trxn_execution - 0 (forces the transaction in the system)

    remarks - execution remarks

    service_payment - Payment data for the purchase transaction

    payment_mode - Cheque (C) or RTGS/NEFT (R) or ECS(E ) or DD (D) or Others(O) or Non Payment/Switch Transactions

    billdesk_bank - Name of the RTGS Bank. Valid Bank Number is required against this Master Services.

    instrm_bank - Cheque / DD Bank number

    instrm_ac_no - Cheque / DD Bank A/C Number

    instrm_no - NUMBER(15)

    Format - NUMBER(13,2)

    instrm_amount - 

    instrm_date - Cheque / DD Instrument date

    instrm_branch - Cheque / DD Branch

    instrm_charges - NUMBER (10,2)

    micr - Format - NUMBER(9)

    rtgs_code - Format - CHAR(11)

    neft_ifsc - Format - CHAR(11)

    advisory_charge - Format - NUMBER(10,2)

    dd_charge - Format - NUMBER(10,2)

    cheque_deposit_mode - 'BRANCH','BANKSTM' or 'LOCAL CLEARING'

    debit_amount_type - 'SIP','XSIP','INVESTOR' or 'INVAMT'

    nominee_details - Nominee data for the purchase transaction

    nominee_flag - 'N' or 'Y' 

    no_of_nominee - 

    nominee1_name - NOT NULL -- SRC considers data length of 20. AMCs can consider standard length.

    nominee1_dob - Format - yyyyMMdd

    nominee1_addr1 - NOT NULL -- SRC considers data length of 30. AMCs can consider standard length.

    nominee1_addr2 - SRC considers data length of 30. AMCs can consider standard length.

    nominee1_addr3 - SRC considers data length of 30. AMCs can consider standard length.

    nominee1_city - SRC considers data length of 30. AMCs can consider standard length.

    nominee1_state - The Service will accept a state code only if it is configured as part of the module area for inquiring against the State Master data for this service.
    Or else, the module will write 'ZZ' into the field.

    nominee1_pincode - NOT NULL -- Numeric on-ly in case Nominee address is Indian. 
    Pincode validation is triggered once the state is found a valid state code. In case of non –Indian state, the pincode validation is bypassed.

    nominee1_relation - SRC considers data length of 15. AMCs can consider standard length.

    nominee1_percent - The Service mandates that this data be sent as 100.00. No validation is performed.

    nominee1_guard_name - SRC considers data length of 20. AMCs can consider standard length.

    nominee1_guard_pan - SRC considers data length of 10. AMCs can consider standard length.

    nominee2_name - SRC considers data length of 20. AMCs can consider standard length.

    nominee2_dob - Format - yyyyMMdd

    nominee2_relation - SRC considers data length of 15. AMCs can consider standard length.

    nominee2_percent - 

    nominee2_guard_name - SRC considers data length of 20. AMCs can consider standard length.

    nominee2_guard_pan - SRC considers data length of 15. AMCs can consider standard length.

    nominee3_Name - SRC considers data length of 20. AMCs can consider standard length.

    nominee3_dob - Format - yyyyMMdd

    nominee3_relation - SRC considers data length of 15. AMCs can consider standard length.

    nominee3_percent - 

    nominee3_guard_name - SRC considers data length of 20. AMCs can consider standard length.

    nominee3_guard_pan - SRC considers data length of 15. AMCs can consider standard length.

    sip_details - SIP / Mandate data for the purchase transaction

    sip_micr_no - Validation required only for NEFT. Nevertheless, data will be send in the service.

    sip_bank - SRC considers data length of 20. AMCs can consider standard length. NEFT, APBS, ACH, ACH DC, NACH DC. Speed PPI (Bank + Fund House). 
    For UPI it is the UPI Bank Code. 
    For ECS and Cited Cards, the BSE Bank number 154 is send in the field.

    sip_branch - SRC considers data length of 50. AMCs can consider standard length.
    NEFT, APBS, ACH, ACH DC, NACH DC. Speed  PPI (Bank and Fund House).
    For UPI it is not an optional field. For ECS and Cited Cards, the service writes 'BSE Bank' into the field.

    sip_acc_no - NEFT, APBS, ACH, ACH DC, NACH DC. Speed  PPI (Bank + Fund House). 
    For UPI it is the Virtual Payment Address (VPA). 
    For ECS in case of account validation the account number gets pass into the  service. 
    For ECS the BSE A/c No is passed in case of mandate generation. 
    For Cited Cards the data is sent in symbolic form.

    sip_ac_type - The generally accepted practice among NACH participating banks is as follows:-

    Savings Bank Account code 10
    Current Account code 11
    Cash Credit Account code 13
    NRE Account code 30
    NRO Account code 31
    Loan Account code 10
    Savings Bank Account code 10
    Current bank Account code 11
    Cash Credit Account code 13
    NRE Savings Bank  Account code 30
    NRO Savings Bank  Account code 31
    Loan Account code 10
    Current account is associated with Corporates

    Having said that banks do not validate account number and account type is the aspect that gets validated by the service.
    The service however will let this aspect go through if the banks do not have a mechanism to validate account type.
    (But banks need to validate the account number data, which it does)

    For ECS, the service writes '10' in case of missing data.

    (Note: for onetime mandate type of ECS, the data should not be passed in this field.
    For Auth mode ECS, the service writes '10' in case of missing data.)

    sip_ifsc_code - Validation required only for NEFT. Nevertheless, data will be send in the service. 
                    For UPI it is not an optional field.

    umrn - Unique Mandate Reference Number applicable only for ECS

    ach_amt - NUMBER(13,2). Should be equal to the debit amount. If it is left blank the Service will pass an amount of Rs 999,999,999,999

    ach_fromdate - Available for ACH, ACH DC, NACH DC.  In case of any migrated record (migrated from registrar platform to AMC platform) 
        the from date can be the day before the day of migration. In case of ACH, ACH DC, NACH DC can be of any length as stipulated in the corresponding mandate. 
        For NACH the maximum length is 40 years. For ECS, the effective date will be from date. 
        Otherwise the from date will be the first SIP installment date

    (Format - yyyyMMdd). 

    ach_enddate - Available for ACH, ACH DC, NACH DC. In case of any migrated record (migrated from registrar platform to AMC platform) 
    the end date can be the day before the day of migration. In case of ACH, ACH DC, NACH DC can be of any length as stipulated in the corresponding mandate. 
    For NACH the maximum length is 40 years. For ECS and Cheque, the effective date will be the last SIP installment date

    (Format - yyyyMMdd)

    until_cancelled - Available for ACH, ACH DC, NACH DC, APBS or any such PPI based bank mandates. In such cases for Until cancelled transaction (SP / IN. format codes) 
    the flag needs to be passed as 'Y'. For SIP transactions AMCs need to floor the SIP date and pass it into the service in the from date field. 
    The to date field in such case will refer to 2099. In all these case the service will pass a big discrete number instance irrespective of the amount field. 
    If the amount field is zero incase of ACH, ACH DC, NACH DC and APBS the number of SIP instance will be passed as 999999 and for PPI based transactions like UPI etc. 
    a big discrete enough number will be passed.

    If an ECS mandate is perpetual until cancelled, the mandate validity will be till 2099 and the SIP instance will be 999999

    Return_payment_flag - Data Type - CHAR(1)
        This field has been added to facilitate payments through NEFT/RTGS channels to IPAs. This has been further standardized to differentiate such  channels into Lockbox/Non Lockbox processes.
        Mandatory only for Lockbox for NEFT/RTGS flow.
        NEFT-> Non Lockbox-> 'N'; Lockbox-> 'O'
        RTGS-> Non Lockbox-> 'B'; Lockbox-> 'Q'
        All of the above fields for IPAs are standard fields. No additional fields are required to be send. Pass Return_payment_flag into the Payment Gateway Return URL.

    Client_callback_url - Data Type - VARCHAR2(125)
        Payment Gateway Return URL / In case of IPAs whom a NEFT/RTGS based payment flow it should be populated with the Admin Code+BSE RTA Code / For direct investment(other wise known as non-RMA flow), the above field should be blank. In addition the above field  
            
    Record Transaction Count - Data Type - NUMBER(5)
        */

/*PURCHASE TRANSACTION /PURCHASE EXCEPTION SERVICE SERVICE DATA

    Service_Req_cls - Scheme records

    amc - Format - CHAR(8)

    folio -  

    product_code - Format - CHAR(15)

    reinvest - The Service passes whatever field is provided by the AMC in this regard. The parameterization for this is as per the BSE SNG module.

    amount - Format - NUMBER(13,2)

    sip_from_date - Format - yyyyMMdd

    sip_end_date - Format - yyyyMMdd

    sip_freq - 

    Format - NUMBER(13,2)

    sip_amount - 

    sip_period_day - 
    "*/
