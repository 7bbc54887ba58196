/*
 * Builds the combined FATCA, KYC and UBO registration request. The constructor appends the
 * endpoint name to Url and builds an NMFIIService DataSet with a service_request table plus Kyc,
 * Fatca and Ubo tables. Each child table is linked to service_request by a nested relation on pan,
 * so its rows are written inside the matching service_request element. The FatcaData setter stamps
 * credentials into row 0, hides the child pan columns and serializes the DataSet into PostContent.
 * Callers must add the service_request row before its child rows.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class Fatca_KYC_UBO_Reg : dalteLio
    {
        #region " data members "

        private DataSet _FatcaData;

        #endregion

        #region " methods, properties, events "

        public DataSet FatcaData
        {
            get
            {
                return _FatcaData;
            }
            set
            {
                _FatcaData = value;

                DataTable Master = _FatcaData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                // Hidden columns are left out of GetXml, so the pan linking each child row to its
                // parent appears only once, on service_request. For example, a service_request row
                // with pan X and one Kyc row with pan X gives a service_request element containing
                // pan and a nested Kyc element without pan. A DataSet lacking the Kyc, Fatca or
                // Ubo table fails here.
                _FatcaData.Tables["Kyc"].Columns["pan"].ColumnMapping = MappingType.Hidden;
                _FatcaData.Tables["Fatca"].Columns["pan"].ColumnMapping = MappingType.Hidden;
                _FatcaData.Tables["Ubo"].Columns["pan"].ColumnMapping = MappingType.Hidden;

                xmlDoc.LoadXml(_FatcaData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public Fatca_KYC_UBO_Reg()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "FATCAKYCUBOREG";

            string[] Service_Req = { "appln_id", "password","broker_code", "pan", "tax_status", "investor_name", "chkExempIndValid", "editor_id", "KYC_availability", "FATCA_availability", "UBO_availability", "ubo_applicable_count" };

            string[] Kyc = { "pan", "app_income_code", "net_worth", "net_worth_date", "pep", "occ_code", "source_wealth", "corp_servs", "aadhaar_rp" };

            string[] Fatca = {  "pan","dob", "addr_type", "data_src", "log_name", "country_of_birth", "place_birth",
        "tax_residency", "country_tax_residency1", "tax_payer_identityno1", "id1_type", "country_tax_residency2",
        "tax_payer_identityno2", "id2_type", "country_tax_residency3", "tax_payer_identityno3", "id3_type", 
        "country_tax_residency4", "tax_payer_identityno4", "id4_type", "ffi_drnfe", "nffe_catg", "nature_bus", 
        "act_nfe_subcat", "stock_exchange", "listed_company", "us_person", "exemp_code", "giin_applicable", "giin", "giin_exem_cat", "sponcer_entity", "giin_not_app", "fatca_dec_received"
							};
            string[] ubo = {  "pan","ubo_add1","ubo_add2", "ubo_add3", "ubo_applicable",
        "ubo_master_codes",
        "ubo_pan_no",
        "ubo_name",
        "ubo_country_tax_residency",
        "ubo_cob",
        "ubo_cocn",
        "ubo_country",
        "ubo_declartion",
        "ubo_dob",
        "ubo_father_nam",
        "ubo_gender",
        "ubo_holding_perc",
        "ubo_occ_code",
        "ubo_tel_no",
        "ubo_mobile",
        "ubo_pincode",
        "ubo_city",
        "ubo_state",
        "ubo_add_type", "ubo_id_type", "ubo_tin_no"
							};


            _FatcaData = new DataSet("NMFIIService");
            DataTable Master = _FatcaData.Tables.Add("service_request");
            DataTable kycMaster = _FatcaData.Tables.Add("Kyc");
            DataTable fatcaMaster = _FatcaData.Tables.Add("Fatca");
            DataTable uboMaster = _FatcaData.Tables.Add("Ubo");

            //Master Column Def
            foreach (string strTemp in Service_Req)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }

            //Child Column Def
            foreach (string strTemp in Kyc)
            {
                kycMaster.Columns.Add(strTemp);
                kycMaster.Columns[strTemp].DefaultValue = "";
            }

            foreach (string strTemp in Fatca)
            {
                fatcaMaster.Columns.Add(strTemp);
                fatcaMaster.Columns[strTemp].DefaultValue = "";
            }

            foreach (string strTemp in ubo)
            {
                uboMaster.Columns.Add(strTemp);
                uboMaster.Columns[strTemp].DefaultValue = "";
            }

            // Adding the relation also creates a unique constraint on service_request.pan and a
            // foreign key on Kyc.pan. Two header rows therefore cannot share a pan, and a Kyc row
            // whose pan matches no header row is rejected when added. Nested places each Kyc
            // element inside its parent in the XML.
            _FatcaData.Relations.Add("RelServiceKyc", Master.Columns["pan"],
                        kycMaster.Columns["pan"]).Nested = true;

            _FatcaData.Relations.Add("RelServiceFatca", Master.Columns["pan"],
                       fatcaMaster.Columns["pan"]).Nested = true;

            // The same rules apply to Ubo; several Ubo rows may share one pan, each becoming its
            // own nested element.
            _FatcaData.Relations.Add("RelServiceUbo", Master.Columns["pan"],
                       uboMaster.Columns["pan"]).Nested = true;
        }

        #endregion

    }
}
