/*
 * Fills the page's JSON text box with a sample request body for the API picked in the ddlAPIList
 * drop-down, so a user can edit it there. The selected item's Value is compared against a fixed
 * set of API names, and the matching branch assigns one JSON string. That string is written with
 * CRLF line breaks and mostly four-space indents, so it shows as indented multi-line text. A value
 * that no branch names leaves txtJson as it was. Last, the separate txtOtherAPI box is enabled
 * only for the otherAPI choice.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        /// <summary>
        /// This is the drop-down's change handler, and every comparison reads SelectedItem.Value,
        /// so the list needs a selected item whenever it fires. The compared names are all
        /// distinct, so at most one branch runs and the order of the branches does not change the
        /// result.
        /// </summary>
        protected void ddlAPIList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // C# string equality is ordinal and case-sensitive. ClientPANCheck and clientPANCheck
            // would not match, so the item values in the page must use exactly these spellings,
            // including the lowercase first letters of clientPortfolioCM, clientFOpl and the get…
            // list names.
            if (this.ddlAPIList.SelectedItem.Value == "ClientPANCheck")
            {
                // Each template starts with a key field for the caller's API key. The check
                // templates then add only the one field the call looks up, here pan.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"pan\": \"PAN3145\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "ClientUCCCheck")
            {
                // Same shape as the PAN check, with ucc as the lookup field. ucc is written as a
                // JSON string, not a number, in this and the later templates.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "NewClientRegistration")
            {
                // The largest template, a full client record in one string. The one filled field
                // whose name starts with d holds a dashed year-month-day value. Fields starting
                // with n hold decimal figures, but they are still quoted strings. The cREG_ fields
                // each hold "0", and many optional fields are present with empty strings rather
                // than left out.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cUcc\": \"Z999\",\r\n    \"cClientName\": \"\",\r\n    \"cFatherNm\": \"Dummy Father\",\r\n    \"cMotherNm\": \"Dummy Mother\",\r\n    \"dBirth_Date\": \"1990-06-02\",\r\n    \"cGender\": \"M\",\r\n    \"cMaritalStatus\": \"02\",\r\n    \"dMarriageAniv\": \"\",\r\n    \"cNationality\": \"01\",\r\n    \"cResIndStatus\": \"R\",\r\n    \"cOccupation\": \"\",\r\n    \"cAnnualIncome\": \"Below Rs. 100000\",\r\n    \"cBranchID\": \"kjscjvxkzvkn\",\r\n    \"cPan_No\": \"PAN_EXEMPT\",\r\n    \"cPassport\": \"\",\r\n    \"dPPDate\": \"\",\r\n    \"dPPExpDate\": \"\",\r\n    \"cVoterId\": \"\",\r\n    \"cRationId\": \"\",\r\n    \"cDriveLicense\": \"\",\r\n    \"dDLDate\": \"\",\r\n    \"dDLExpDate\": \"\",\r\n    \"cAadhaar\": \"111122223333\",\r\n    \"cPhotoIdPrf\": \"\",\r\n    \"cAddPrf\": \"\",\r\n    \"cAdd1\": \"Dummy Address 1\",\r\n    \"cAdd2\": \"Dummy Address 2\",\r\n    \"cAdd3\": \"Dummy Address 3\",\r\n    \"cCity\": \"Kolkata\",\r\n    \"cPin\": \"700019\",\r\n    \"cStateCd\": \"WB\",\r\n    \"cCountry\": \"India\",\r\n    \"cPhone\": \"9999-9999\",\r\n    \"cFax\": \"5555-5555\",\r\n    \"cResAdd1\": \"Dummy Res Address 1\",\r\n    \"cResAdd2\": \"Dummy Res Address 2\",\r\n    \"cResAdd3\": \"Dummy Res Address 3\",\r\n    \"cResCity\": \"Pune\",\r\n    \"cResPin\": \"700059\",\r\n    \"cResStateCd\": \"MAHA\",\r\n    \"cResCountry\": \"India\",\r\n    \"cResPhone\": \"\",\r\n    \"cResFax\": \"\",\r\n    \"cEmail\": \"dummy@gamil.com\",\r\n    \"cMobile\": \"+919999999999\",\r\n    \"cKraOccupation\": \"01\",\r\n    \"cKraAnnualInc\": \"01\",\r\n    \"cKraPEP\": \"NA\",\r\n    \"cKraCorrAddPrf\": \"01\",\r\n    \"cKraPermAddPrf\": \"01\",\r\n    \"cKraPermCorrSame\": \"N\",\r\n    \"cKraCorrAddState\": \"01\",\r\n    \"cKraPermAddState\": \"01\",\r\n    \"cKraCorrAddCntry\": \"01\",\r\n    \"cKraPermAddCntry\": \"01\",\r\n    \"cKraIdProof\": \"01\",\r\n    \"cKraStateCity\": \"17102\",\r\n    \"cIntroClId\": \"Z015\",\r\n    \"cIntroName\": \"Dummy Introducer\",\r\n    \"cIntroCtgry\": \"04\",\r\n    \"cIntroCatDscr\": \"\",\r\n    \"cIntroAdd1\": \"Dummy Intro Add 1\",\r\n    \"cIntroAdd2\": \"Dummy Intro Add 2\",\r\n    \"cIntroAdd3\": \"Dummy Intro Add 3\",\r\n    \"cIntroCity\": \"Mumbai\",\r\n    \"cIntroPin\": \"800001\",\r\n    \"cIntroCntry\": \"India\",\r\n    \"cIntroPhone\": \"8888-8888\",\r\n    \"cIntroFather\": \"Dummy Intro Father\",\r\n    \"cIntroRel\": \"Friend\",\r\n    \"cIntroIdPrf\": \"\",\r\n    \"cIntroId\": \"\",\r\n    \"cIntroIdExp\": \"\",\r\n    \"cContactPerson\": \"Dummy CP\",\r\n    \"cCpDesignation\": \"Manager\",\r\n    \"cCpAddress\": \"Dummy CP Add\",\r\n    \"cCpPhone\": \"6767-4545\",\r\n    \"cCpCity\": \"Kolkata\",\r\n    \"cCpPin\": \"700025\",\r\n    \"cCpState\": \"01\",\r\n    \"cCpCountry\": \"01\",\r\n    \"cIfsc\": \"UTIB0000034\",\r\n    \"cMicr\": \"700211009\",\r\n    \"cAcType\": \"Savings\",\r\n    \"cAcNo\": \"123456789\",\r\n    \"cSecIfsc\": \"ALLA0211713\",\r\n    \"cSecMicr\": \"700010086\",\r\n    \"cSecAcType\": \"Savings\",\r\n    \"cSecAcNo\": \"987654321\",\r\n    \"cAutoFundPo\": \"1\",\r\n    \"cClientType\": \"01\",\r\n    \"cDealMode\": \"T\",\r\n    \"cRegFrmRecvd\": \"1\",\r\n    \"cIpvFlag\": \"1\",\r\n    \"cREG_NSE\": \"0\",\r\n    \"cREG_NFO\": \"0\",\r\n    \"cREG_BSE\": \"0\",\r\n    \"cREG_BFO\": \"0\",\r\n    \"cREG_CSE\": \"0\",\r\n    \"cREG_DSE\": \"0\",\r\n    \"cREG_NCDEX\": \"0\",\r\n    \"cREG_MCX\": \"0\",\r\n    \"cREG_MF\": \"0\",\r\n    \"cREG_NBFC\": \"0\",\r\n    \"cREG_DGCX\": \"0\",\r\n    \"cREG_NMCEIL\": \"0\",\r\n    \"cREG_CNFO\": \"0\",\r\n    \"cREG_CMFO\": \"0\",\r\n    \"cREG_CBFO\": \"0\",\r\n    \"cREG_PMS\": \"0\",\r\n    \"cREG_ICFO\": \"0\",\r\n    \"cREG_NMFS\": \"0\",\r\n    \"cREG_NSFO\": \"0\",\r\n    \"cREG_KCFO\": \"0\",\r\n    \"cREG_USFO\": \"0\",\r\n    \"cREG_BMFS\": \"0\",\r\n    \"cHoldDlvry\": \"1\",\r\n    \"cDpId\": \"\",\r\n    \"cBenAcNum\": \"\",\r\n    \"cNomineeNm\": \"\",\r\n    \"cNomineeRel\": \"\",\r\n    \"cGuardianNm\": \"\",\r\n    \"cGuardianPan\": \"\",\r\n    \"dBrkgEffectDate\": \"\",\r\n    \"nDelCMBrkg\": \"0.3\",\r\n    \"nDelCMBrkgMin\": \"0.3\",\r\n    \"nSqCMBrkg\": \"0.03\",\r\n    \"nSqCMBrkgMin\": \"0.03\",\r\n    \"nFutBrkg\": \"0.03\",\r\n    \"nFutBrkgMin\": \"0.03\",\r\n    \"nOptBrkg\": \"50\",\r\n    \"dRunAcRcvdDt\": \"\",\r\n    \"cRunAcSegment\": \"Securities\",\r\n    \"nSettleType\": \"2\",\r\n    \"cGroupCd\": \"A003\",\r\n    \"dAPEffectDate\": \"\",\r\n    \"cAPCd\": \"AP001\",\r\n    \"dRMEffectDate\": \"\",\r\n    \"cRMCd\": \"000034\",\r\n    \"dDealerEffectDate\": \"\",\r\n    \"cDealerCd\": \"4A001\",\r\n    \"dSREffectDate\": \"\",\r\n    \"cSRCd\": \"000500\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "NewCDSLClientRegistration")
            {
                // CDSL registration uses its own naming set: CompanyId and BranchID at the top,
                // Fh-prefixed holder fields, and Nom1-prefixed fields for one nominee. FhDOB is
                // dashed year-month-day, and every value here is a JSON string.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"CompanyId\": \"06\",\r\n    \"BranchID\": \"HO\",\r\n    \"FhTitle\": \"Mr\",\r\n    \"FhFirstName\": \"Dummy First Name\",\r\n    \"FhMiddleName\": \"Dummy Middle Name\",\r\n    \"FhLastName\": \"Dummy Last Name\",\r\n    \"FhFather\": \"Dummy Father Name\",\r\n    \"FhDOB\": \"1990-06-02\",\r\n    \"FhGender\": \"M\",\r\n    \"FhAddr1\": \"Dummy Lane 1\",\r\n    \"FhAddr2\": \"Taltala\",\r\n    \"FhAddr3\": \"New Market\",\r\n    \"FhCity\": \"Kolkata\",\r\n    \"FhStateCode\": \"WB\",\r\n    \"FhCountry\": \"India\",\r\n    \"FhPin\": \"700013\",\r\n    \"FhNationCode\": \"01\",\r\n    \"FhPan\": \"AAAAA1111A\",\r\n    \"FhPhoneInd1\": \"M\",\r\n    \"FhPhone1\": \"9000000001\",\r\n    \"FhPhone2\": \"20000001\",\r\n    \"FhEmail\": \"dummy@gmail.com\",\r\n    \"FhPerAddr1\": \"Dummy Lane 1\",\r\n    \"FhPerAddr2\": \"Taltala\",\r\n    \"FhPerAddr3\": \"New Market\",\r\n    \"FhPerCity\": \"Kolkata\",\r\n    \"FhPerState\": \"West Bengal\",\r\n    \"FhPerCountry\": \"India\",\r\n    \"FhPerPin\": \"700013\",\r\n    \"FhAadhaar\": \"111122223333\",\r\n    \"GSTIN\": \"AAAAA1111A1ZA\",\r\n    \"BankAcNo\": \"1111222233334444\",\r\n    \"MicrNo\": \"110002031\",\r\n    \"IFSC\": \"SBIN0006064\",\r\n    \"Nom1FirstName\": \"Nominee First Name\",\r\n    \"Nom1LastName\": \"Nominee Last Name\",\r\n    \"Nom1Father\": \"Nominee Father Name\",\r\n    \"Nom1Addr1\": \"Nominee Addr1\",\r\n    \"Nom1City\": \"Kolkata\",\r\n    \"Nom1State\": \"West Bengal\",\r\n    \"Nom1Country\": \"India\",\r\n    \"Nom1Pin\": \"700013\",\r\n    \"Mobile\": \"9000000002\",\r\n    \"Email2\": \"nominee@gmail.com\",\r\n    \"SmsRemarks\": \"Test CDSL Client\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "NewNSDLClientRegistration")
            {
                // NSDL registration writes " : " between keys and values, which JSON accepts the
                // same as ":". Unlike the templates above, BankAcType, FhLclMobile, Fh1NomMobile
                // and Fh1NomSharePer are bare JSON numbers, not strings. SigImg is present with an
                // empty value.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"CompanyId\" : \"05\",\r\n    \"BranchId\" : \"HO\",\r\n    \"FhName\" : \"Dummy First Name\",\r\n    \"ShortName\" : \"Dummy Short Name\",\r\n    \"FhDOB\" : \"1984-05-27\",\r\n    \"Gender\" : \"M\",\r\n    \"FhFather\" : \"Dummy Father Name\",\r\n    \"BenType\" : \"01\",\r\n    \"BenSubType\" : \"01\",\r\n    \"BenCategory\" : \"02\",\r\n    \"BenOccupation\" : \"02\",\r\n    \"FhEmail\" : \"dummy@gmail.com\",\r\n    \"FhLandPhone\" : \"033-20000000\",\r\n    \"FhMobile\" : \"9000000003\",\r\n    \"FhSmsYesNo\" : \"Y\",\r\n    \"FhPAN\" : \"AAAAA1111A\",\r\n    \"FhAadhaar\" : \"ASSD56666\",\r\n    \"FhMapin\" : \"700020\",\r\n    \"FhRtaYesNo\" : \"N\",\r\n    \"FhFmlyEmailYesNo\" : \"N\",\r\n    \"FhFmlyMobileYesNo\" : \"N\",\r\n    \"StaningIndicator\" : \"Y\",\r\n    \"CustClntYesNo\" : \"N\",\r\n    \"CustIncomeCd\" : \"\",\r\n    \"SharePerYesNo\" : \"N\",\r\n    \"FhBankAcNo\" : \"12345566\",\r\n    \"BankAcType\" : 10,\r\n    \"MicrNo\" : \"110002031\",\r\n    \"IFSC\" : \"SBIN0006064\",\r\n    \"EStatementYesNo\" : \"Y\",\r\n    \"StateCode\" : \"WB\",\r\n    \"BenLclAdrYesNo\" : \"Y\",\r\n    \"RgessYesNo\" : \"N\",\r\n    \"BsdaYesNo\" : \"N\",\r\n    \"CommodityYesNo\" : \"N\",\r\n    \"AutoPledgeYesNo\" : \"N\",\r\n    \"MinorIndYesNo\" : \"N\",\r\n    \"NomineeIndicator\" : \"\",\r\n    \"NomineeName\" : \"K M\",\r\n    \"NomineeDOB\" : \"1983-01-01\",\r\n    \"FhLclAddress1\" : \"1/1\",\r\n    \"FhLclAddress2\" : \"DUMMY PARK\",\r\n    \"FhLclAddress3\" : \"DUMMY RD\",\r\n    \"FhLclAddress4\" : \"KOLKATA\",\r\n    \"FhLclPin\" : \"700020\",\r\n    \"FhLclPhone\" : \"033-20000000\",\r\n    \"FhLclMobile\" : 9000000003,\r\n    \"FhLclEmail\" : \"dummy@gmail.com\",\r\n    \"FhLclPAN\" : \"BBBBB2222B\",\r\n    \"FhLclAadhaar\" : \"CCCCC3333C\",\r\n    \"FhBnkAddress1\" : \"2\",\r\n    \"FhBnkAddress2\" : \"DUMMY\",\r\n    \"FhBnkAddress3\" : \"DUMMY ROAD\",\r\n    \"FhBnkAddress4\" : \"KOLKATA\",\r\n    \"FhBnkPin\" : \"700056\",\r\n    \"FhBnkPhone\" : \"033-20000000\",\r\n    \"FhBnkEmail\" : \"bank@gmail.com\",\r\n    \"Fh1NomAddress1\" : \"3/1\",\r\n    \"Fh1NomAddress2\" : \"DUMMY\",\r\n    \"Fh1NomAddress3\" : \"DUMMY RD\",\r\n    \"Fh1NomAddress4\" : \"KOLKATA\",\r\n    \"Fh1NomPin\" : \"700080\",\r\n    \"Fh1NomPhone\" : \"033-20000001\",\r\n    \"Fh1NomMobile\" : 9000000004,\r\n    \"Fh1NomEmail\" : \"nominee@gmail.com\",\r\n    \"Fh1NomSharePer\" : 100,\r\n    \"SigImg\" : \"\" \r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "InsertClientImage")
            {
                // The file-upload template. cUcc, cSegment and cCategory come with FileType,
                // cDescr, cNotes and cImgFileName, and cImg carries the file content inline as one
                // long string value. So this template's length comes from that one value rather
                // than from its field count.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cUcc\": \"34400\",\r\n    \"cSegment\": \"CM\",\r\n    \"cCategory\": \"SIG\",\r\n    \"FileType\": \"Image\",\r\n    \"cDescr\": \"This is my signature\",\r\n    \"cNotes\": \"Notes\",\r\n    \"cImgFileName\": \"signature.JPG\",\r\n    \"cImg\": \"/9j/4AAQSkZJRgABAQEAYABgAAD/2wBDAAIBAQIBAQICAgICAgICAwUDAwMDAwYEBAMFBwYHBwcGBwcICQsJCAgKCAcHCg0KCgsMDAwMBwkODw0MDgsMDAz/2wBDAQICAgMDAwYDAwYMCAcIDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAz/wAARCAAxAJ4DASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwD9/KKKKACiiigAoqO7u4rC1knnkjhghQySSSMFWNQMkkngADnJr8qv2Cf+DkXVP+Clv/BVSx+Dvwv+FMjfCO3tdSn1XxZeTyPfxw28MjQXpiUCO3hlnEMIRy7k3CnKnKUAfqzRX5v/ALRf/Bzz+z9+zb/wULt/gPq/9qXFnY3jaR4l8YQkDTfDeohtn2eRCN8io3yyyIcRHIw21tv6QUAFFFFABRRRQAUUUUAFFFFABRRRQAUUUUAFFFFABRRXiv8AwUX/AOFyn9ib4hr+z7DYXHxik05Y/DS3csMSCVpo1lZWnIhEqwGVo/NITzAm75c0AfCP/B1X/wAFK/h/8B/+Cfnjb4J2njOW3+MHxEgsYbLSdJlJurKyW+t5riW7ZSPIhlt45YgGO6XzcBWTey6n/Bqf/wAE2F/Yu/4J92nxG1y3tv8AhNvjpDa+ImkRlka10cxb9Og3DIBeOVp2AOczqrDMfGL+yX/wa3/DHUP2UfE8f7Q1/wCJPH3xu+L9jDc+LPFcl+smoeHrppIrl4tPmcSrvSWNVe4cOZgrDCxuYq5//iCp/ZZ/6H79oD/weaR/8rKAPx7/AOCj11Al9+3tC0kIupP2ptOeOMsPMZFPjoMQOuAWTJHALL6iv6/NO1G31fT4Lu0nhurW6jWaGaFw8cyMMqysOCpBBBHBBr+K/wDbj/ZL+H/7Cnx0/aM+FvirS/ivbeNvC/iaK0+F80slmmnXeji8nL3mqFohJM0tkLVoTbCNDI8hbAUIf1O/4NK/+Ch/xM0X4+/8KD+LXiXxZqHh/wAbeDodb+G0HiC7lnW1hsWkh+z2Xmkslu9vHKVRf3arY/IADyAf0EV+b/7X3/B0x+zD+xn+07rXwq1xPiJ4i1rwzeHTtZ1DQNIt7jTdMulO2WB3luYpGeNsq/lxuAwK5JBA/SCv57/Fvx/+Kn/BAX9v39tXxR4u/Zj8T/GL4O/HDxTD4im8TBJ7Tw/ZW1xeXs8MUty1ncW7lpNUFu0cjIRJGAN25QQD9rP2LP8AgoD8IP8AgoZ8NpPFXwh8a6b4u0y1kEF5HGklveafLgHZPbyqssZ54LLtbBKlhzXslfyueGvG3/BLf/goN431fxf8TrH4wfsj+IrxnuLrRPCtwmreG7qRm+9bGPTbiSJjkkxiCCJQMKK4H9rn/hjj9gLUPht8WP2IP2hviV42+K/hPxbbXVzpfiTS7mG3FmiSS+d5jadZIyebFHFJCWfzUuDwArZAP64a/N//AILE/wDBxPof/BJD9p/wd8M7r4V658QLrxBoKeJtRvLPV0sv7NsmuLiEGOMwyefIPsk7MrNEoUL8/J2/nz+wX/wS/vv+DkTxp8ev2nviN8RPiV4GN14wl034YzWF3HINGhi3S+W8UiZeCCKazjT7PLDmRLgli2SPrz9m/wD4Ne9X8Kftc6P8Ufjj+054w/aIh0vw7qnhh9L8R6NP51xY31heWTW/2u41C5dIUW+uHVEUYdsgjJyAfpp+zh+0J4W/av8AgR4U+JHgm/8A7S8K+MtOi1PTpyu1/Lcco6/wyI25HU8qysDyK7avjf8A4I2/8Epdb/4JK/CrxV4Hn+MuvfFHwnqeoJeeH9MvtJXT4fC8e6ZpUiAmlLtM0qs5GxC0e4RqWYn7IoAKKKKACiiigAooooAKKKKACiiigAr80f8Agv5/wTg+Jnxl8QfDX9pr9ntof+F5/AF3urfThD5k3iPTw/m/Z0HSR42M2ITjzUuZlB3FVb9LqKAPkH/gjv8A8Fd/B/8AwVl+Alxq1hat4a+InhMx2fjHwtMT5uk3LbgJIy3L28hjk2MfmBVlYBl5+E/+CxPxl8Vf8Fqv+CgWj/sH/B3VFs/A/he4XWPix4mhhFxFZNbsreR6HyGKLtyN9zIiHaIWNe5ft2f8G2lh+0J+1nrHxu+Cvx4+IH7OHxC8WOz+Ibjw/E8ttflo1R2iW3uLSWF5CpaUmZ1kZidiksT9Df8ABJj/AIJFeBf+CTfwm1rSdA1bVPGPjHxhdrf+J/Feqxql5rEyg7VCgt5cKlpGVC7tulcs7E8AHnf7Xv8AwbZ/so/tX/DD+yY/hzpfgPxRY6OulaV4m8NobC6tGQKI554ImSC8k+UBmuEd2UkB1OGX5d/YA/4M9fBv7Iv7VXh34g+PPifovxo8O6DHdiXwjrHw9gj0/U3mtpYEacTXdyjLGZfNVTHnfHGQRtr9mKKAKmg6DY+FdDs9L0uytNN03ToEtrS0tYVhgtYkUKkaIoCqqqAAoAAAAFW6KKACiiigAooooAKKKKACiiigAooooAKKKKACiiigAooooAKKKKACiiigAooooAKKKKACiiigD//Z\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "AddOnlineReceipt")
            {
                // The receipt template gives amount as a quoted decimal string. The narrcr and
                // narrdr fields are free text, and their spaces, colons and brackets need no
                // escaping inside a JSON string.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"gateway\": \"RAZOR\",\r\n    \"ucc\": \"34400\",\r\n    \"system\": \"NSE\",\r\n    \"bankacno\": \"000000000000001\",\r\n    \"amount\": \"101.00\",\r\n    \"narrcr\": \"Online Payment from A/c : 000000000000001 in IDBI BANK  Bank Ref : IGAIKKYZD8\",\r\n    \"narrdr\": \"Online Payment from SAMPLE CLIENT [34400]   from A/c : 00000000002 in IDBI BANK   Bank Ref : IGAIKKYZD8   Gateway Ref : 300078282049\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "ClientCredentialCheck")
            {
                // The credential check sends ucc and pwd as two plain string fields.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\",\r\n    \"pwd\": \"YOUR_PASSWORD\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "ClientUpdatePwd")
            {
                // The password update uses cUCC with a capital UCC, plus cOldPwd and cNewPwd. Its
                // key casing differs from the lowercase ucc of the credential check just above.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cUCC\": \"34400\",\r\n    \"cOldPwd\": \"YOUR_OLD_PASSWORD\",\r\n    \"cNewPwd\": \"YOUR_PASSWORD\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetDpHoldingData")
            {
                // segments takes a comma-separated list inside one string. date uses slashes (two
                // digits, two digits, four digits), unlike the dashed dates of the other
                // templates.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\",\r\n    \"segments\": \"NSDL,CDSL\",\r\n    \"date\": \"09/05/2019\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "clientPortfolioCM")
            {
                // From here through GetClientSegmentStatus, every branch assigns the same
                // key-plus-ucc body. Only the matched API name differs.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "clientFOpl")
            {
                // The body is identical to clientPortfolioCM's, so a change to the sample ucc has
                // to be repeated in each of these branches.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientDetails")
            {
                // Also a ucc-only request.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientBankDetails")
            {
                // The bank-details lookup takes the same ucc-only body.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientDPDetails")
            {
                // The DP-details lookup, same ucc-only body.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientLedgerBalances")
            {
                // The ledger-balance lookup, same ucc-only body.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientSegmentStatus")
            {
                // The segment-status lookup, the last branch of the ucc-only run.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "clientLedgerData")
            {
                // Ledger data adds a range as datefrom and dateto, written day-month-year with
                // dashes, plus a segments string. Its ucc sample is a different value from the
                // earlier templates.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"datefrom\": \"17-04-2017\",\r\n    \"dateto\": \"17-04-2020\",\r\n    \"segments\": \"NSE\",\r\n    \"ucc\": \"32S2824\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetNsdlDpTxn")
            {
                // The depository transaction templates also use datefrom and dateto, but in
                // year-month-day order with dashes, the opposite order to clientLedgerData just
                // above.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"datefrom\": \"2018-05-01\",\r\n    \"dateto\": \"2020-05-10\",\r\n    \"ucc\": \"01P444\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetCdslDpTxn")
            {
                // The body is the same as GetNsdlDpTxn's; only the matched API name differs.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"datefrom\": \"2018-05-01\",\r\n    \"dateto\": \"2020-05-10\",\r\n    \"ucc\": \"01P444\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientLast10Deposits")
            {
                // The last-deposits lookup takes only ucc.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetClientLast10Withdrawals")
            {
                // The last-withdrawals lookup mirrors the deposits one with the same ucc-only
                // body.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"ucc\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "BrokerageAnalysis")
            {
                // BrokerageAnalysis has no ucc and sends type and segments instead, with segments
                // set to ALL. Its dates are day-month-year with dashes. The lines after key are
                // indented by one space rather than four, which changes only how the sample looks
                // in the box.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n \"type\": \"Client\", \r\n \"segments\" : \"ALL\", \r\n \"datefrom\" : \"20-04-2020\", \r\n \"dateto\": \"20-04-2020\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "AddPaymentRequest")
            {
                // The payment request pairs segment and ucc with amount and bankacno, all strings.
                // Here amount has no decimal part, unlike the receipt template.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"segment\": \"SEC\", \r\n    \"ucc\" : \"34400\", \r\n    \"amount\" : \"10000\", \r\n    \"bankacno\" : \"000000000000001\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getStateCodeList")
            {
                // This and the six list lookups after it (KRA proof, state, city and country
                // lists, then branches) each send only cSearch, with an empty string as the sample
                // value.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getKRAPhotoIdProofList")
            {
                // The same cSearch-only body as the state-code list.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getKRAAddressProofList")
            {
                // The same cSearch-only body.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getKRAStateCodeList")
            {
                // The same cSearch-only body, for the KRA state codes.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getKRAStateCityList")
            {
                // The same cSearch-only body, for the KRA state-city list.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getKRACountryCodeList")
            {
                // The same cSearch-only body, for the KRA country codes.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getBranchesList")
            {
                // The last of the cSearch-only list lookups.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cSearch\": \"\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getUCCSUBCDbyMobile")
            {
                // The mobile lookup writes cMobile as a bare ten-digit string, while the
                // NewClientRegistration template writes its cMobile with a leading plus and
                // country digits.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cMobile\": \"9000000005\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "AddBankAccount")
            {
                // AddBankAccount uses a capitalised UCC key and gives bIsPrimary as the string
                // "1", not a JSON boolean or number.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\",\r\n    \"ClientName\": \"Sample Client\",\r\n    \"IFSC\": \"SBIN0004514\",\r\n    \"MICR\": \"762002012\",\r\n    \"AcType\": \"Savings\",\r\n    \"Acno\": \"000000003\",\r\n    \"bIsPrimary\": \"1\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "SetPrimaryBank")
            {
                // SetPrimaryBank names the account by Acno for the given UCC, the same key
                // AddBankAccount uses.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\",\r\n    \"Acno\": \"000000003\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "SetPrimaryDP")
            {
                // SetPrimaryDP names the depository account through ClientID alongside UCC.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\",\r\n    \"ClientID\": \"10246201\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "GetFirstLastTradedDateSegmentWise")
            {
                // Only UCC, capitalised as in the bank and DP templates.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "getUCCSUBCDbyEmail")
            {
                // The email lookup mirrors the mobile lookup, with cEmail as its only field.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"cEmail\": \"user1@mail.example\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "updateMobile")
            {
                // updateMobile sends its flags MobileFmlyFlag and CheckMobAlreadyExists as "0" and
                // "1" strings. One line has five spaces of indent, which changes only the
                // displayed layout.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\",\r\n    \"Mobile\": \"9000000006\",\r\n     \"MobileFmlyFlag\": \"0\",\r\n    \"CheckMobAlreadyExists\": \"1\"\r\n}";
            }
            else if (this.ddlAPIList.SelectedItem.Value == "updateEmail")
            {
                // updateEmail mirrors updateMobile with Email, EmailFmlyFlag and
                // CheckEmailAlreadyExists, again as strings.
                this.txtJson.Text = "{\r\n    \"key\": \"YOUR_API_KEY\",\r\n    \"UCC\": \"34400\",\r\n     \"Email\": \"user2@mail.example\",\r\n    \"EmailFmlyFlag\": \"0\",\r\n    \"CheckEmailAlreadyExists\": \"1\"\r\n}";
            }
            // This runs after the if-chain for every selection, so picking any other API disables
            // txtOtherAPI again. No branch above names otherAPI, so choosing it leaves txtJson
            // holding whatever it last showed.
            this.txtOtherAPI.Enabled = (this.ddlAPIList.SelectedItem.Value == "otherAPI");
        }
    }
}
