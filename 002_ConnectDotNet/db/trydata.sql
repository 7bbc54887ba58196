-- Rows for trying a job by hand against the SQL Server stand-in; not needed to run. Applied after
-- schema.sql by `stubs/SqlServer/start-db.sh --trydata`; safe to run again. No licence rows: licence
-- checks stay in force.

-- a back-office user and a logged-in web session for it (ssConnectApplication.cSessionId = 'TRYSESSION0000001')
INSERT INTO admin.shuser (user_id, user_name, userfullname, usercode, manager, email, mobile)
VALUES ('1', 'TRYUSER', 'Try User', 'TRY01', 0, 'try.user@example.com', '5550100100')
ON CONFLICT (user_id) DO NOTHING;

INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYSESSION0000001', 'TRYUSER',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try User</userfullname>'
     || '<username>TRYUSER</username><clogintype>USER</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<user_id>1</user_id><usercode>TRY01</usercode><isheadoffice>Y</isheadoffice><orgcode>TRY01</orgcode>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;

-- an option read through GetSysProp
INSERT INTO sh2526.sysprop (idtype, optionkey, cvalue) VALUES ('SYSTEM', 'SYS_ACNOWEB', 'Simple')
ON CONFLICT DO NOTHING;

-- area: TorriRel. The API key the TorriRel API checks (body "key"), a client, and the code lists.
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('API_TORRIRELRESTAPI_APIKEY', 'TRYAPIKEY0001', 'TorriRel REST API key (try data)')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlmast (subcd, nse_alias, descr, pan_no, web_pwd)
SELECT 'TRY0001', 'TRYUCC01', 'Try Client', 'ABCDE1234F', 'trypwd1'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast WHERE subcd = 'TRY0001');
INSERT INTO sh2526.states (statecd, descr, gststatecd, gststateno) VALUES
    ('MH', 'Maharashtra', 'MH', '27'), ('GJ', 'Gujarat', 'GJ', '24'), ('HR', 'Haryana', 'HR', '06')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.kramaster (system, type, code, descr) VALUES
    ('CDSL', 'IDPROOF', '01', 'PAN card'), ('CDSL', 'IDPROOF', '02', 'Passport'), ('CDSL', 'ADDPROOF', '01', 'Passport'),
    ('CDSL', 'STATE', '27', 'Maharashtra'), ('CDSL', 'COUNTRY', '101', 'India')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.branches (branchid, branchname, status, address1, city, pin) VALUES
    ('HO', 'Head Office', 'A', '1 Main Road', 'Mumbai', '400001')
ON CONFLICT DO NOTHING;
-- area: TorriRelApiFolder
-- IntegratedAPI odinFW / PaymentGatewayAPI odinFT accept calls from this machine (they then stop at
-- the licence check); the verify token that Meta's webhook subscription must send (hub.verify_token)
INSERT INTO admin.sysdata (cdataid, cdata) VALUES ('ODINFT_IPRESTRICTION', '127.0.0.1'),
                                                  ('WHATSAPP_CALLBACK_VERIFICATION_TOKEN', 'try-verify-token')
ON CONFLICT DO NOTHING;
-- area: AccountModification — a logged-in client web session (Subcd TRYAM01) for the ReKYC pages
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYAMCLIENT00001', 'TRYAM01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try Client</userfullname>'
     || '<username>TRYAM01</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYAM01</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
-- area: ReKYC: a client's web session and an open re-KYC request (step IncomeProfile) for it
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYREKYCSESS0001', 'TRYRK01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try ReKYC Client</userfullname>'
     || '<username>TRYRK01</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYRK01</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.rekyc_requests (subcd, ucc, status, changes, step)
SELECT 'TRYRK01', 'TRYRK01', 0, 'Income,Segments', 'IncomeProfile'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.rekyc_requests WHERE subcd = 'TRYRK01' AND status <> 2);
-- area: EKyc — the broker, the OTP template and an account-opening request whose mobile OTP is
-- validated (reach it through OpenAccount.aspx?qsdata=…, see the README)
INSERT INTO admin.colist (co, descr) VALUES ('01', 'Try Broking Ltd') ON CONFLICT (co) DO NOTHING;
INSERT INTO sh2526.msgtemplates (tempid, html, sms)
VALUES ('EKYC_OTP', 'Dear <%= Name %>, your OTP for <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> - <%= BrokerName %>')
ON CONFLICT (tempid) DO NOTHING;
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status)
VALUES (900001, '9876500001', 'Self', 'Validated Mobile OTP', '0')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step, pan = '', email = '';
INSERT INTO sh2526.dlmast (subcd, pan_no) VALUES ('TRY001', 'ABCDE1234F') ON CONFLICT DO NOTHING;
-- area: EKyc — a request at step Profile: its next page is addBank.aspx
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, lastname, email, birthdate)
VALUES (900002, '9876500002', 'Self', 'Profile', '0', 'Asha', 'Rao', 'asha.rao@example.com', '1990-05-01')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step;
DELETE FROM sh2526.ekyc_banks WHERE ekycid = 900002;
-- area: Other — a logged-in client (Subcd TRYCL01) and today's trades of it (Mobile/*, LiveTradesService)
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYCLIENTSESS0001', 'TRYCL01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try Client</userfullname>'
     || '<username>TRYCL01</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYCL01</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.itc (itemcd, descr, nse_itemcd, nse_series) VALUES ('TRYITEM1', 'TRY INDUSTRIES LTD', 'TRYIND', 'EQ')
ON CONFLICT (itemcd) DO NOTHING;
DELETE FROM sh2526.livetrades WHERE subcd = 'TRYCL01';
INSERT INTO sh2526.livetrades (co, subcd, ordno, itemcd, trdt, trdtime, qty, act_rate) VALUES
    ('SH', 'TRYCL01', 'ORD1', 'TRYITEM1', localtimestamp, '10:15:00', 10, 101.5),
    ('SH', 'TRYCL01', 'ORD2', 'TRYITEM1', localtimestamp, '11:20:00', -4, 103.25);
-- a CDSL pledge request of that client awaiting CDSL's answer (CDSLMPI/response.aspx, reqid=TRYCDSL1)
DELETE FROM sh2526.mpiapiorders WHERE requestreference = 'TRYCDSL1';
INSERT INTO sh2526.mpiapiorders (requestreference, subcd, sessionid, pledgordpid)
VALUES ('TRYCDSL1', 'TRYCL01', 'TRYCLIENTSESS0001', '12081600');
-- two rows of the web request log (Admin/RequestLogs.aspx)
DELETE FROM admin.wwrequestlog WHERE reqid IN ('TRYREQ1', 'TRYREQ2');
INSERT INTO admin.wwrequestlog (time, reqid, script, remoteaddr, error) VALUES
    (localtimestamp, 'TRYREQ1', '/Default.aspx', '127.0.0.9', '1'),
    (localtimestamp, 'TRYREQ2', '/Other.aspx', '127.0.0.8', '0');
INSERT INTO sh2526.kramaster (system, type, code, descr, ss_stacity) VALUES ('UCC_MCXSX', 'STATECITY', 'MUM', 'Mumbai', 'MH-MUM')
ON CONFLICT DO NOTHING;
INSERT INTO admin.colist (co) SELECT 'SH' WHERE NOT EXISTS (SELECT 1 FROM admin.colist WHERE co = 'SH');
INSERT INTO sh2526.mailmast (id, mobileno, email, emailstat) SELECT 'CTRY0001', '5550100101', 'try.client@example.com', 'VERIFIED'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.mailmast WHERE id = 'CTRY0001');
INSERT INTO sh2526.dlmast_reg2 (subcd, status, effectdate) SELECT 'TRY0001', 'ACTIVE', '2025-04-01'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast_reg2 WHERE subcd = 'TRY0001');
UPDATE admin.colist SET system = 'NSE' WHERE co = 'SH' AND system = '';
INSERT INTO sh2526.bankmast (bankcd, descr) SELECT 'UTIB', 'Axis Bank' WHERE NOT EXISTS (SELECT 1 FROM sh2526.bankmast WHERE bankcd = 'UTIB');
INSERT INTO sh2526.bkmast (subcd, acno, bankcd, type) SELECT 'TRY0001', '123456789', 'UTIB', 'Primary'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.bkmast WHERE subcd = 'TRY0001' AND acno = '123456789');
UPDATE sh2526.bankmast SET rtgs = 'UTIB0000034', micrno = '700211009' WHERE bankcd = 'UTIB' AND rtgs = '';
UPDATE sh2526.bankmast SET branch = 'Kolkata Main' WHERE bankcd = 'UTIB' AND branch = ''; -- area: EKyc (addBank finds it by IFSC)
INSERT INTO sh2526.ledger (co, subcd, date, vtype, vno, narration, debit, credit)
SELECT 'SH', 'TRY0001', '2025-04-10', 'BR', '1', 'Funds received', 0, 5000 WHERE NOT EXISTS (SELECT 1 FROM sh2526.ledger WHERE subcd = 'TRY0001');
INSERT INTO sh2526.dlagree (subcd) SELECT 'TRY0001' WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlagree WHERE subcd = 'TRY0001');
INSERT INTO admin.colist (co, system) SELECT 'CD', 'CDSL' WHERE NOT EXISTS (SELECT 1 FROM admin.colist WHERE co = 'CD');
INSERT INTO sh2526.cdmast (subcd, clientid, dpid, type) VALUES ('TRY0001', '1200000000000001', '12000000', 'Primary'), ('TRY0001', '1200000000000002', '12000000', 'Secondary')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.cllist (benacnum, co, nse_alias) VALUES ('1200000000000001', 'CD', 'TRYUCC01') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dptxn (co, benacnum, date, isin, descr, txntype, qty)
SELECT 'CD', '1200000000000001', '2025-05-02', 'INE000A01010', 'Try Ltd', 'CREDIT', 10 WHERE NOT EXISTS (SELECT 1 FROM sh2526.dptxn WHERE benacnum = '1200000000000001');
INSERT INTO sh2526.bomast (bocode, co, benacnum, ucc, pan, ph1, email) VALUES ('1200000000000001', 'CD', '1200000000000001', 'TRYUCC01', 'ABCDE1234F', '5550100101', 'try.client@example.com')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlmast_nominee (subcd, nomineeno, date, "percent", descr, relation, city) VALUES ('TRY0001', '1', '2025-04-01', 100, 'Try Nominee', 'Spouse', 'Mumbai')
ON CONFLICT DO NOTHING;
INSERT INTO sh2526.settsummary (segment, subcd, trdt) SELECT 'NSE', 'TRY0001', '2025-06-02' WHERE NOT EXISTS (SELECT 1 FROM sh2526.settsummary WHERE subcd = 'TRY0001');
INSERT INTO sh2526.ly_trades (segment, subcd, trdt) SELECT 'NSE', 'TRY0001', '2024-11-05' WHERE NOT EXISTS (SELECT 1 FROM sh2526.ly_trades WHERE subcd = 'TRY0001');
UPDATE sh2526.bomast SET branchid = 'HO', boname = 'Try', cusrchnm = 'Client' WHERE bocode = '1200000000000001' AND boname = '';
INSERT INTO sh2526.boothac (co, bocode, ppcode, slno, nomslno, name, relship, sharepr)
SELECT 'CD', '1200000000000001', 6, 0, '1', 'Try Nominee', 'Spouse', '100' WHERE NOT EXISTS (SELECT 1 FROM sh2526.boothac WHERE bocode = '1200000000000001');
-- the exchanges behind the segments that selectSegments offers (checkbox values EQ, FO, CD, COMM, MF, SLB)
INSERT INTO sh2526.realexchanges (system, co, segment, realexchange) VALUES
    ('NSE', '01', 'EQ', 'NSE'), ('BSE', '02', 'EQ', 'BSE'), ('NFO', '03', 'FO', 'NSE'), ('MCX', '04', 'COMM', 'MCX')
ON CONFLICT DO NOTHING;
-- states for the address pages (KRA_CKYC codes)
INSERT INTO sh2526.kramaster (system, type, code, descr, code2)
SELECT 'KRA_CKYC', 'STATE', '27', 'Maharashtra', 'IN' WHERE NOT EXISTS (SELECT 1 FROM sh2526.kramaster WHERE system = 'KRA_CKYC' AND type = 'STATE' AND code = '27');
INSERT INTO sh2526.kramaster (system, type, code, descr, code2)
SELECT 'KRA_CKYC', 'COUNTRY', 'IN', 'India', '' WHERE NOT EXISTS (SELECT 1 FROM sh2526.kramaster WHERE system = 'KRA_CKYC' AND type = 'COUNTRY' AND code = 'IN');
-- a brokerage scheme for brokerageScheme.aspx
INSERT INTO admin.ekycbrkg (basketcd, html) VALUES ('BASIC', '<p>Basic plan: 0.03% per trade</p>') ON CONFLICT DO NOTHING;
-- area: Root — statuses and a staff member for updatestatus.aspx?EntityCD=TRYCL01
INSERT INTO sh2526.stfstatus (statuscd, status, type) VALUES ('CA', 'Call again', 'INACTIVE'), ('NI', 'Not interested', 'INACTIVE'),
    ('FS', 'Form sent', 'INACTIVE'), ('FA', 'Form approved', 'INACTIVE') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.orgtree (orgcode, descr) VALUES ('TRY01', 'Try User') ON CONFLICT DO NOTHING;
-- a client's web session (subcd TRYCL01) and the MTF agreement for Client_MtfReg.aspx
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYSESSIONROOT01', 'TRYCL01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><username>TRYCL01</username><clogintype>CLIENT</clogintype>'
     || '<admindbname>admin</admindbname><dbname>sh2526</dbname><subcd>TRYCL01</subcd>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.msgtemplates (tempid, html) VALUES ('CL_MTF_AGREEMENT', '<p>MTF agreement text</p>') ON CONFLICT DO NOTHING;
-- a product and suppliers for InventoryStockAddEdit.aspx?ProductCd=TRYPR01
INSERT INTO sh2526.invproduct (productcd, descr) VALUES ('TRYPR01', 'Try Product') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.invsupplier (suppliercd, descr) VALUES ('OP', 'Opening'), ('SUP01', 'Try Supplier') ON CONFLICT DO NOTHING;

-- click-to-call report (CallStatusReport.aspx): two successful calls of the try user today, to a client and to a lead
INSERT INTO sh2526.stfleadmast (leadcd, descr) VALUES ('LEADTRY1', 'Try Lead') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.clickcalllogs (sourceid, targetid, targettype, type, success, calltime)
SELECT 'TRY01', 'TRY0001', 'CLIENT', 'CLIENT', 1, date_trunc('day', localtimestamp)
WHERE NOT EXISTS (SELECT 1 FROM sh2526.clickcalllogs WHERE sourceid = 'TRY01' AND targetid = 'TRY0001');
INSERT INTO sh2526.clickcalllogs (sourceid, targetid, targettype, type, success, calltime)
SELECT 'TRY01', 'LEADTRY1', 'LEAD', 'LEAD', 1, date_trunc('day', localtimestamp)
WHERE NOT EXISTS (SELECT 1 FROM sh2526.clickcalllogs WHERE sourceid = 'TRY01' AND targetid = 'LEADTRY1');

-- inventory holdings (InventoryStockHoldings.aspx): head TRYHEAD with product TRYPEN, 10 in HO stock
INSERT INTO sh2526.invproduct (productcd, descr) VALUES ('TRYHEAD', 'Try Stationery') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.invproduct (productcd, descr, parent) VALUES ('TRYPEN', 'Try Pen', 'TRYHEAD') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.invproductstock (productcd, qty, stockdate)
SELECT 'TRYPEN', 10, localtimestamp WHERE NOT EXISTS (SELECT 1 FROM sh2526.invproductstock WHERE productcd = 'TRYPEN');

-- a logged-in client session (client TRY0001, not registered for MTF: Client_MtfRequest.aspx shows the registration note)
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYCLIENTSESSION1', 'TRY0001',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><username>TRY0001</username><clogintype>CLIENT</clogintype>'
     || '<admindbname>admin</admindbname><dbname>sh2526</dbname><subcd>TRY0001</subcd>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.dlagree (subcd) VALUES ('TRY0001') ON CONFLICT DO NOTHING;
-- a lead TRYBD01 with one status-log row (LeadManagement/LeadStatus.aspx?BD_NUM=TRYBD01)
INSERT INTO admin.bd (descr, status) VALUES ('IN_CUSTOMER_ACCOUNT_OPENING_INITIATED', 'Initiated'), ('IN_CUSTOMER_ACCT_OPENING_WAIT_FOR_PAYMENT', 'Wait for payment') ON CONFLICT DO NOTHING;
INSERT INTO admin.users (user_id, name) VALUES ('TRYU1', 'Try Staff') ON CONFLICT DO NOTHING;
DELETE FROM admin.bd_status_lw WHERE bd_num = 'TRYBD01';
INSERT INTO admin.bd_status_lw (lwdate, bd_num, status, remarks, user_id) VALUES (localtimestamp, 'TRYBD01', 'Initiated', 'called the lead', 'TRYU1');
DELETE FROM admin.dropdownmaster WHERE name = 'KYC_FORM_TY';
INSERT INTO admin.dropdownmaster (name, text, value) VALUES ('KYC_FORM_TY', 'Individual', 'I'), ('KYC_FORM_TY', 'Non-Individual', 'N');
-- an authorised person, active (TorriRel ap_* operations)
INSERT INTO sh2526.sbmast (sbcode, shortcode, descr, dt_active) VALUES ('AP01', 'APONE', 'Try AP', '20250401') ON CONFLICT (sbcode) DO NOTHING;
-- Root: DP account type setting, two DPs, an order-confirmation registration (orgcode TRYORG01, PAN on one DP account)
INSERT INTO sh2526.cconnectsetting (ckey, cvalue) VALUES ('AccType', 'BO') ON CONFLICT (ckey) DO NOTHING;
INSERT INTO angel_demat.demconmast (pa_code, pa_name, distrid) VALUES ('IN300126', 'Try Depository Participant', 'D1'), ('IN300999', 'Other DP', 'D2') ON CONFLICT (pa_code) DO NOTHING;
INSERT INTO mimer.onlinefororderconf (orgcode, subcd, pan) VALUES ('TRYORG01', 'TRYC01', 'ABCDE1234F') ON CONFLICT (orgcode) DO NOTHING;
DELETE FROM sh2526.dpaccount WHERE subcd = 'TRYC01';
INSERT INTO sh2526.dpaccount (subcd, refcd, accstatus) VALUES ('TRYC01', 'abcde1234f', '');
