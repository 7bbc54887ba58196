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

-- The API key the TorriRel API checks (body "key"), a client, and the code lists.
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('API_TORRIRELRESTAPI_APIKEY', 'TRYAPIKEY0001', 'TorriRel REST API key (try data)')
ON CONFLICT (cdataid, co, user_id) DO UPDATE SET cdata = EXCLUDED.cdata;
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
-- TorriRelAPI/
-- IntegratedAPI odinFW / PaymentGatewayAPI odinFT accept calls from this machine (they then stop at
-- the licence check); the verify token that Meta's webhook subscription must send (hub.verify_token);
-- the AES key of NSDL's e-PI responses for company SH (IntegratedAPI NSDLEPI/SH)
INSERT INTO admin.sysdata (cdataid, cdata) VALUES ('ODINFT_IPRESTRICTION', '127.0.0.1'),
                                                  ('WHATSAPP_CALLBACK_VERIFICATION_TOKEN', 'try-verify-token'),
                                                  ('NSDL_EP_API_ASEKEY_SH', '6Fd3oedq4ZEsNF1N8NihFQQpBPX/t5IRGjhpEOsVsTY=')
ON CONFLICT DO NOTHING;
-- the brokerage rates of client TRY0001 (UCC TRYUCC01) on NSE cash (co SH) for IntegratedAPI rupeeseedBrokerage
INSERT INTO sh2526.clbrkg (subcd, co, effectdate, delcmbrkg, sqcmbrkg, futbrkg, optbrkg) VALUES ('TRY0001', 'SH', '2020-04-01', 0.3, 0.03, 0.03, 50)
ON CONFLICT DO NOTHING;
-- the chatbot greets client TRY0001 (mobile 5550100101 in MAILMAST) by its birth date
UPDATE sh2526.dlmast SET birth_date = '1980-05-15' WHERE subcd = 'TRY0001' AND birth_date IS NULL;
-- A logged-in client web session (Subcd TRYAM01) for the ReKYC pages
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYAMCLIENT00001', 'TRYAM01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try Client</userfullname>'
     || '<username>TRYAM01</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYAM01</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
-- … its master data, the message templates the re-KYC, re-activation and closure pages read (OTPs, terms, submit mails)
-- and the instructions the pages show
INSERT INTO sh2526.dlmast (subcd, descr, pan_no, add1, city, pin, birth_date) SELECT 'TRYAM01', 'Try Client', 'ABCPT1234K', '12 MG Road', 'Pune', '411001', '1985-08-15'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast WHERE subcd = 'TRYAM01');
INSERT INTO sh2526.dlagree (subcd) SELECT 'TRYAM01' WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlagree WHERE subcd = 'TRYAM01');
INSERT INTO sh2526.mailmast (id, email, mobileno) SELECT 'CTRYAM01', 'try.client@example.com', '9876500000' WHERE NOT EXISTS (SELECT 1 FROM sh2526.mailmast WHERE id = 'CTRYAM01');
INSERT INTO sh2526.msgtemplates (tempid, html, sms) VALUES
    ('REKYC_OTP', 'Dear <%= Name %>, your OTP for the change of your account with <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> for <%= UCC %> - <%= BrokerName %>'),
    ('REKYC_INSTRUCTIONS', '<p>Pick the details to change, then submit and e-sign the form.</p>', ''),
    ('REKYC_TERMS', '<p>I confirm the changes requested with <%= BrokerName %>.</p>', ''),
    ('CLOSURE_OTP', 'Dear <%= Name %>, your account closure OTP is <%= OTP %>', 'Closure OTP <%= OTP %> for <%= UCC %>'),
    ('CLOSURE_TERMS', '<p>I request <%= BrokerName %> to close the accounts below.</p>', ''),
    ('CLOSURE_MAIN_FORM', '<h2>Account closure request <%= requestId %></h2><%= ClosureRequestedFor %><%= TemplatesTradingAccountPart %><%= TemplateDepositoryAccountPart %><p><%= Date %> <%= Latitude %>, <%= Longitude %></p>', ''),
    ('CLOSURE_TR_FORM', '<p>Trading account <%= UCC %> (<%= Name %>), ledger balance <%= LedgerBalance %>, reason: <%= ClosureReason %></p>', ''),
    ('CLOSURE_DP_FORM', '<p>DP account <%= DPID %> <%= ClientId %> (<%= FirstHolder %>), holdings <%= TotalHoldings %>, to <%= TargetDPID %> <%= TargetClientId %>, reason: <%= ClosureReason %></p>', ''),
    ('CLOSURE_FORM_SUBMIT', '<p>Dear <%= Name %>, your account closure request <%= requestId %> with <%= BrokerName %> is submitted.</p>', ''),
    ('REKYC_FORM_SUBMIT_RE', '<p>Dear <%= Name %>, your account change request <%= requestId %> with <%= BrokerName %> is submitted.</p>', ''),
    ('REKYC_TERMS_KRA', '<p>I confirm the KRA details changed with <%= BrokerName %>.</p>', ''),
    ('TWO_FACTOR_AUT', 'Your OTP to log in to <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> - <%= BrokerName %>'),
    ('REACT_OTP', 'Dear <%= Name %>, your OTP for the reactivation of your account with <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> for <%= UCC %> - <%= BrokerName %>'),
    ('REACT_TERMS', '<p>I, <%= Name %>, ask <%= BrokerName %> to reactivate my account (request <%= requestId %>).</p>', ''),
    ('REACT_FORM_SUBMIT_RE', '<p>Dear <%= Name %>, your reactivation request <%= requestId %> with <%= BrokerName %> is submitted.</p>', '')
ON CONFLICT (tempid) DO NOTHING;
-- … its bank account (TRY BANK LTD), DP account (TRY DEPOSITORY PARTICIPANT) and nominee, which the page's changes start from
INSERT INTO sh2526.bkmast (subcd, bankcd, acno, type, clientname) SELECT 'TRYAM01', 'TRYBK1', '50100000000101', 'Primary', 'Try Client'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.bkmast WHERE subcd = 'TRYAM01');
INSERT INTO sh2526.cdmast (subcd, clientid, dpcode, dpid, type) VALUES ('TRYAM01', '10000101', 'TRYDP1', 'IN300999', 'Primary') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlmast_nominee (subcd, nomineeno, date, "percent", descr, relation, city, minordob) SELECT 'TRYAM01', '1', '2025-04-01', 100, 'Try AM Nominee', 'Spouse', 'Pune', '1900-01-01'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast_nominee WHERE subcd = 'TRYAM01');
-- ReKYC: a client's web session and an open re-KYC request (step IncomeProfile) for it
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYREKYCSESS0001', 'TRYRK01',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try ReKYC Client</userfullname>'
     || '<username>TRYRK01</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYRK01</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.rekyc_requests (subcd, ucc, status, changes, step)
SELECT 'TRYRK01', 'TRYRK01', 0, 'Income,Segments', 'IncomeProfile'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.rekyc_requests WHERE subcd = 'TRYRK01' AND status <> 2);
-- its master rows (ConfirmDetails.getMastData), a DP and a bank by IFSC for the step pages, and an account
-- modification request 9001 with KRA changes at the photo step (capturePhoto)
INSERT INTO sh2526.dlmast (subcd, nse_alias, pan_no, descr, add1, city, pin, clientcat, birth_date)
SELECT 'TRYRK01', 'TRYRK01', 'ABCPT1234K', 'RAVI KUMAR TIWARI', '12 MG ROAD', 'MUMBAI', '400069', '01', '1985-08-15'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast WHERE subcd = 'TRYRK01');
INSERT INTO sh2526.dlagree (subcd, uid) VALUES ('TRYRK01', '234567890123') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mailmast (id, mobileno, email) VALUES ('CTRYRK01', '9876500011', 'ravi.try@example.com') ON CONFLICT DO NOTHING;
-- its web login (ReKYC/Login and the back office's autoLogin check the password): UCC TRYRK01 or PAN ABCPT1234K, try-pass
INSERT INTO admin.logininfo (userid, type, web_pwd) VALUES ('TRYRK01', 'CLIENT', 'try-pass') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dpmast (dpcode, dpid, descr) VALUES ('TRYDP1', 'IN300999', 'TRY DEPOSITORY PARTICIPANT') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.bankmast (bankcd, descr, rtgs, micrno) VALUES ('TRYBK1', 'TRY BANK LTD', 'TRYB0000123', '400999001') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.rekycmod_requests (requestid, subcd, status, iskra) VALUES (9001, 'TRYRK01', 0, 1) ON CONFLICT DO NOTHING;
-- eKYC: the broker, the OTP, terms, DDPI, DP tariff and submit templates and an account-opening request whose mobile OTP is
-- validated (reach it through OpenAccount.aspx?qsdata=…, see the README)
INSERT INTO admin.colist (co, descr) VALUES ('01', 'Try Broking Ltd') ON CONFLICT (co) DO NOTHING;
INSERT INTO sh2526.msgtemplates (tempid, html, sms)
VALUES ('EKYC_OTP', 'Dear <%= Name %>, your OTP for <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> - <%= BrokerName %>'),
       ('EKYC_TERMS_FRONTPAGE', '<p>I agree to open my account with <%= BrokerName %> online.</p>', ''),
       ('EKYC_AADHAARCONSENT', '<p>I consent to <%= BrokerName %> using my Aadhaar for my KYC.</p>', ''),
       ('EKYC_BANKTERMS', '<p>I confirm that the bank account I give <%= BrokerName %> is my own.</p>', ''),
       ('EKYC_DDPI', '<p>I authorise <%= BrokerName %> to sell my stocks without a TPIN (DDPI).</p>', ''),
       ('EKYC_DPTARIFF', '<p>DP tariff: account opening free, annual maintenance Rs. 300.</p>', ''),
       ('EKYC_TERMS', '<p>I, <%= Name %>, agree to the terms of <%= BrokerName %> for application <%= eKycId %>.</p>', ''),
       ('EKYC_FORM_SUBMIT_RES', '<p>Dear <%= Name %>, your account opening application <%= requestId %> with <%= BrokerName %> is submitted.</p>', '')
ON CONFLICT (tempid) DO NOTHING;
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status)
VALUES (900001, '9876500001', 'Self', 'Validated Mobile OTP', '0')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step, pan = '', email = '';
INSERT INTO sh2526.dlmast (subcd, pan_no) VALUES ('TRY001', 'ABCDE1234F') ON CONFLICT DO NOTHING;
-- eKYC: a request at step Profile: its next page is addBank.aspx
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, lastname, email, birthdate)
VALUES (900002, '9876500002', 'Self', 'Profile', '0', 'Asha', 'Rao', 'asha.rao@example.com', '1990-05-01')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step;
DELETE FROM sh2526.ekyc_banks WHERE ekycid = 900002;
-- eKYC: a request whose e-mail OTP is validated (next page PANVerification.aspx; NSDL's stand-in knows
-- AKLPT4321Q as RAVI KUMAR TIWARI, born 10/02/1991; ABCPT1234K, the PAN of TRYAM01 / TRYRK01, is refused as registered)
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, middlename, lastname, email)
VALUES (900004, '9876500004', 'Self', 'Validated Email OTP', '0', 'Ravi', 'Kumar', 'Tiwari', 'ravi.k.tiwari@example.com')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step, pan = '';
-- eKYC: a request at step Upload documents (next page eSign.aspx): scheme chosen, IPV video and a bank account
-- kept, no documents yet (eSign's generate goes back to uploadDocuments.aspx)
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, lastname, email, birthdate, brokeragescheme)
VALUES (900005, '9876500005', 'Self', 'Upload documents', '0', 'Meena', 'Iyer', 'meena.iyer@example.com', '1992-03-04', 'BASIC')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step;
-- the opening-kit template (db/EKYC_OPENING_KIT_TEMPLATE.docx) in EXTERNALFILES, byte for byte as the text the code keeps
-- files in (Encoding.Default, Windows-1252; a NUL as U+E000, as the SQL Server stand-in keeps it); start-db.sh gives :root
CREATE FUNCTION pg_temp.win1252(f bytea) RETURNS text LANGUAGE sql AS $$
    SELECT string_agg(CASE WHEN b = 0 THEN chr(57344) WHEN b BETWEEN 128 AND 159 AND b NOT IN (129, 141, 143, 144, 157)
                           THEN convert_from(set_byte('\x00'::bytea, 0, b), 'WIN1252') ELSE chr(b) END, '' ORDER BY i)
    FROM generate_series(0, length(f) - 1) i, get_byte(f, i) b $$;
INSERT INTO sh2526.externalfiles (id, filename, size, contents)
SELECT 'EKYC_OPENING_KIT_TEMPLATE', 'EKYC_OPENING_KIT_TEMPLATE.docx', length(f), pg_temp.win1252(f)
FROM (SELECT pg_read_binary_file(:'root' || '/002_ConnectDotNet/db/EKYC_OPENING_KIT_TEMPLATE.docx') AS f) x
ON CONFLICT (id) DO UPDATE SET contents = EXCLUDED.contents;
-- the re-KYC / re-activation kit (ReKYC/eSign) and the KRA form (ReKYC/eSignKRA) the same way
INSERT INTO sh2526.externalfiles (id, filename, size, contents)
SELECT 'REACTIVATION_KIT_TEMPLATE', 'REACTIVATION_KIT_TEMPLATE.docx', length(f), pg_temp.win1252(f)
FROM (SELECT pg_read_binary_file(:'root' || '/002_ConnectDotNet/db/REACTIVATION_KIT_TEMPLATE.docx') AS f) x
ON CONFLICT (id) DO UPDATE SET contents = EXCLUDED.contents;
INSERT INTO sh2526.externalfiles (id, filename, size, contents)
SELECT 'REACT_KRA_FORM_TEMPLATE', 'REACT_KRA_FORM_TEMPLATE.docx', length(f), pg_temp.win1252(f)
FROM (SELECT pg_read_binary_file(:'root' || '/002_ConnectDotNet/db/REACT_KRA_FORM_TEMPLATE.docx') AS f) x
ON CONFLICT (id) DO UPDATE SET contents = EXCLUDED.contents;
-- the account modification form (ReKYC/accountModification) the same way
INSERT INTO sh2526.externalfiles (id, filename, size, contents)
SELECT 'REKYC_MODIFICATION_KIT_TEMPLATE', 'REKYC_MODIFICATION_KIT_TEMPLATE.docx', length(f), pg_temp.win1252(f)
FROM (SELECT pg_read_binary_file(:'root' || '/002_ConnectDotNet/db/REKYC_MODIFICATION_KIT_TEMPLATE.docx') AS f) x
ON CONFLICT (id) DO UPDATE SET contents = EXCLUDED.contents;
-- stamp papers for DDPI additions (db/STAMP_PAPER.pdf, one page) the same way, free again on each load
INSERT INTO sh2526.stampstock (serialno, pdf)
SELECT 'TRYSTAMP000' || n, pg_temp.win1252(f)
FROM generate_series(1, 3) n, (SELECT pg_read_binary_file(:'root' || '/002_ConnectDotNet/db/STAMP_PAPER.pdf') AS f) x
ON CONFLICT (serialno) DO UPDATE SET pdf = EXCLUDED.pdf, lused = 0, usedfor = '', userdocid = '', corrupted = 0, corruptexmsg = '';
INSERT INTO sh2526.ekyc_ipv (ekycid, videofilename, videofilecontent) VALUES (900005, 'ipv_900005.webm', 'webm') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.ekyc_banks (ekycid, bank, acno, rtgs, apivalidation, apisuccess)
SELECT 900005, 'Test Bank', '1234567890', 'UTIB0000001', 1, 1 WHERE NOT EXISTS (SELECT 1 FROM sh2526.ekyc_banks WHERE ekycid = 900005);
-- what the steps before kept for 900005: profile, manual address (last 4 Aadhaar digits), equity, opt-out of nomination,
-- a new NSDL demat account (dematAccount keeps an Open and an Existing row), no authorised representative; the
-- documents row goes, so SignaturePad, capturePhoto and uploadDocuments fill it again; the opening kit's placement
-- of photo, signature and eSign boxes (page,w,h,x,y for images; page-x,y,h,w; for eSign)
UPDATE sh2526.ekyc_requests SET fetchdatafrom = 'Manually', aadhaar = '9012', pan = 'AAAPI1234C', title = 'Ms', gender = 'F',
       nationality = 'Indian', maritalstatus = 'S', fatherfirstname = 'Ramesh', fatherlastname = 'Iyer', annualincome = '600000',
       occupation = 'Service', emailstat = 'Self', ddpi = 0, status = '0' WHERE ekycid = 900005;
INSERT INTO sh2526.ekyc_address (ekycid, add1, add2, city, state, country, pin) VALUES (900005, '4 Lake View', 'Adyar', 'Chennai', 'Tamil Nadu', 'India', '600020') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.ekyc_segments (ekycid, equity) SELECT 900005, 1 WHERE NOT EXISTS (SELECT 1 FROM sh2526.ekyc_segments WHERE ekycid = 900005);
INSERT INTO sh2526.ekyc_nominees (ekycid, nomineeno, optout) VALUES (900005, 1, 1) ON CONFLICT DO NOTHING;
INSERT INTO sh2526.ekyc_dp (ekycid, type, depository, dptariffscheme) VALUES (900005, 'Open', 'NSDL', 'BASIC'), (900005, 'Existing', '', '') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.ekyc_authrep (ekycid, name) VALUES (900005, 'Skip') ON CONFLICT DO NOTHING;
DELETE FROM sh2526.ekyc_documents WHERE ekycid = 900005;
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('COORDINATES_KYC_SETUP',
  '{"PDFphoto":"1,90,110,460,60","PDFWetSignature":"1,150,50,60,700","Logo":"","LogoPortrait":"","AuthorizedRepresentativeNA":"1,60,20,300,560","NominationNA":"1,60,20,300,600","OptOutNominationNA":"1,60,20,300,600","CommonPages":"","ApplicantEsign":"1-400,60,50,150;","DDPIAddition":"","Nomination":"","OptOutNomination":"","AuthorizedRepresentative":"","LastPage":"400,60,50,150;"}',
  'eKYC opening kit: where photo, signature, NA marks and eSign boxes go (try data)') ON CONFLICT DO NOTHING;
-- eKYC: a request at step Aadhaar KYC (next page capturePhoto.aspx, whose Send mails / texts the link
-- that resumes it on another device) and the template of that message
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, lastname, email, birthdate, pan)
VALUES (900003, '9876500003', 'Self', 'Aadhaar KYC', '0', 'Ravi', 'Tiwari', 'ravi.tiwari@example.com', '1985-08-15', '')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step, pan = '';
INSERT INTO sh2526.msgtemplates (tempid, html, sms)
VALUES ('EKYC_PHOTO_CAPTURE', '<p>Dear <%= Name %>, capture your photo for <%= BrokerName %>: <a href="<%= Link %>"><%= Link %></a></p>',
        'Dear <%= Name %>, capture your photo for <%= BrokerName %>: <%= Link %>')
ON CONFLICT (tempid) DO NOTHING;
-- the links that the Send buttons of eKYC/IPV and ReKYC/takePhoto, ReKYC/IPV mail and text, to go on with the step on another device
INSERT INTO sh2526.msgtemplates (tempid, html, sms) VALUES
    ('EKYC_IPV_LINK', '<p>Dear <%= Name %>, make your in-person verification for <%= BrokerName %>: <a href="<%= Link %>"><%= Link %></a></p>',
     'Dear <%= Name %>, make your in-person verification for <%= BrokerName %>: <%= Link %>'),
    ('REKYC_PHOTO_CAPTURE', '<p>Dear <%= Name %>, capture your photo for <%= BrokerName %>: <a href="<%= Link %>"><%= Link %></a></p>',
     'Dear <%= Name %>, capture your photo for <%= BrokerName %>: <%= Link %>'),
    ('REACT_PHOTO_CAPTURE', '<p>Dear <%= Name %>, capture your photo for <%= BrokerName %>: <a href="<%= Link %>"><%= Link %></a></p>',
     'Dear <%= Name %>, capture your photo for <%= BrokerName %>: <%= Link %>'),
    ('REKYC_IPV_LINK', '<p>Dear <%= Name %>, make your in-person verification for <%= BrokerName %>: <a href="<%= Link %>"><%= Link %></a></p>',
     'Dear <%= Name %>, make your in-person verification for <%= BrokerName %>: <%= Link %>')
ON CONFLICT (tempid) DO NOTHING;
-- A logged-in client (Subcd TRYCL01) and today's trades of it (Mobile/*, LiveTradesService)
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
UPDATE sh2526.bankmast SET branch = 'Kolkata Main' WHERE bankcd = 'UTIB' AND branch = ''; -- addBank finds it by IFSC
-- the branches of request 900005's bank account and of the Cashfree stand-in's accounts (data/bank-accounts.txt)
INSERT INTO sh2526.bankmast (bankcd, descr, rtgs, micrno, branch) VALUES ('UTIB1', 'Axis Bank', 'UTIB0000001', '400211002', 'Mumbai Main'),
    ('HDFC', 'HDFC BANK', 'HDFC0000123', '400240002', 'FORT'), ('SBIN', 'STATE BANK OF INDIA', 'SBIN0001234', '411002003', 'SHIVAJI NAGAR') ON CONFLICT DO NOTHING;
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
-- Statuses and a staff member for updatestatus.aspx?EntityCD=TRYCL01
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
INSERT INTO sh2526.dlmast (subcd, nse_alias, descr) VALUES ('TRYCL01', 'TRYCL01', 'Try Web Client') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlagree (subcd) VALUES ('TRYCL01') ON CONFLICT DO NOTHING;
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

-- a logged-in client session (client TRY0001, registered for MTF in DLAGREE: Client_MtfRequest.aspx lists today's trades)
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
-- a branch login (DailyExposure.aspx) that is also an MF client (MfClientDashboard.aspx): session TRYSESSIONROOT02
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYSESSIONROOT02', 'TRYUSER',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><username>TRYUSER</username><clogintype>BRANCH</clogintype>'
     || '<admindbname>admin</admindbname><dbname>sh2526</dbname><user_id>1</user_id><usercode>TRY01</usercode><orgcode>TRY01</orgcode><mfsubcd>MFTRY01</mfsubcd>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
DELETE FROM sh2526.fundposhist WHERE subcd = 'TRY0001';
INSERT INTO sh2526.fundposhist (date, subcd, branchid, segment, todatebal, cashcomp, sharemrgn, initmargin)
VALUES (date_trunc('day', localtimestamp), 'TRY0001', 'HO', 'CASH', 1500, 1000, 500, 200);
-- an MF client MFTRY01 of agent TRY01 (category A) with one folio in two schemes, NAVs of yesterday and today
INSERT INTO sh2526.orgclient (subcd, orgcode, treetype) SELECT 'MFTRY01', 'TRY01', 'MFA'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.orgclient WHERE subcd = 'MFTRY01');
INSERT INTO sh2526.mfcllist (mfsubcd, descr, groupcd, cat) VALUES ('MFTRY01', 'Try MF Client', 'G1', 'A') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mffoliomast (foliocd, mfsubcd, holdnature) VALUES ('FTRY001', 'MFTRY01', 'SI') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mfschememast (mfschmstcd, descr, customcat, amfcat) VALUES ('STRY1', 'Try Equity Fund', 'Equity', 'GROWTH'),
    ('STRY2', 'Try Liquid Fund', 'Liquid', 'LIQUID') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mfschemes (amfschcode, mfschmstcd) VALUES ('900001', 'STRY1'), ('900002', 'STRY2') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mfschplans (mfsplancd, amfschcode) VALUES ('PTRY1', '900001'), ('PTRY2', '900002') ON CONFLICT DO NOTHING;
DELETE FROM sh2526.mffol_bal WHERE foliocd = 'FTRY001';
INSERT INTO sh2526.mffol_bal (foliocd, mfsplancd, units) VALUES ('FTRY001', 'PTRY1', 1000000), ('FTRY001', 'PTRY2', 500000);
DELETE FROM sh2526.mftran WHERE foliocd = 'FTRY001';
INSERT INTO sh2526.mftran (foliocd, mfsplancd, amfschcode, trtype, trdt, qty, amount) VALUES
    ('FTRY001', 'PTRY1', '900001', 'P', date_trunc('day', localtimestamp), 1000000, 1000000),
    ('FTRY001', 'PTRY2', '900002', 'P', date_trunc('day', localtimestamp), 500000, 5000000);
DELETE FROM gb_mf.mfnav WHERE amfschcode IN ('900001', '900002');
INSERT INTO gb_mf.mfnav (amfschcode, navdate, nav) VALUES ('900001', current_date - 1, 10), ('900001', current_date, 11),
    ('900002', current_date - 1, 100), ('900002', current_date, 99.5);
-- NewClientStatus.aspx (session TRYSESSION0000001, staff TRY01): clients from its leads, TRYNC01 not paid, TRYNC02 paid; neither traded
INSERT INTO sh2526.dlmast (subcd, nse_alias, descr) VALUES ('TRYNC01', 'TRYNC01', 'Try New Client'), ('TRYNC02', 'TRYNC02', 'Try Paid Client') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlagree (subcd, leadcd) VALUES ('TRYNC01', 'LEADNC1'), ('TRYNC02', 'LEADNC2') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlmast_reg (subcd, co, dt_active) VALUES ('TRYNC01', 'SH', '20250401'), ('TRYNC02', 'SH', '20250401') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.stfleadhistory (leadcd, staffcd, remarks) SELECT l, 'TRY01', 'converted' FROM (VALUES ('LEADNC1'), ('LEADNC2')) v(l)
WHERE NOT EXISTS (SELECT 1 FROM sh2526.stfleadhistory WHERE leadcd = l);
DELETE FROM sh2526.ledger WHERE subcd = 'TRYNC02';
INSERT INTO sh2526.ledger (co, subcd, date, vtype, narration, credit) VALUES ('SH', 'TRYNC02', current_date, 'RCPT', 'cheque received', 5000);
-- InventoryStockHoldings.aspx detail tab "Branch Holdings": 3 of TRYPEN issued from HO to the branch staff TRYBR1 of branch HO
INSERT INTO sh2526.orgtree (orgcode, descr, mapid, maptype) VALUES ('TRYBR1', 'Try Branch Staff', 'HO', 'BRANCH') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.invtrfile (productcd, qty, fromtype, "from", totype, "to")
SELECT 'TRYPEN', 3, 'HO', 'HO', 'BRANCH', 'TRYBR1' WHERE NOT EXISTS (SELECT 1 FROM sh2526.invtrfile WHERE productcd = 'TRYPEN' AND "to" = 'TRYBR1');
-- digiLockerConnect.aspx from the account-opening step Aadhaar KYC (eKYC/aadhaarKYC.aspx, reached with a resume link
-- for request 900006); the applicant is DigiLocker stand-in user tryuser (PIN 123456): same PAN, name and birth date
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status, firstname, lastname, pan, email, birthdate)
VALUES (900006, '9876500006', 'Self', 'Segments updated', '0', 'Try', 'Client', 'ABCDE1234F', 'try.client@example.com', '1990-08-15')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step;
-- TorriRelAPIController: an NSDL company and account (GetNsdlDpTxn), the DP master for updateIncomeRange, a KYC image
-- (getDocument KYC), the AP's brokerage / commission (ap_getCommission) and ledger (ap_getLedger)
INSERT INTO admin.colist (co, system) SELECT 'NS', 'NSDL' WHERE NOT EXISTS (SELECT 1 FROM admin.colist WHERE co = 'NS');
INSERT INTO sh2526.cllist (benacnum, co, nse_alias) VALUES ('IN30000010000001', 'NS', 'TRYUCC01N') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dptxn (co, benacnum, date, isin, descr, txntype, qty)
SELECT 'NS', 'IN30000010000001', '2025-05-05', 'INE000A01010', 'Try Ltd', 'CREDIT', 25 WHERE NOT EXISTS (SELECT 1 FROM sh2526.dptxn WHERE benacnum = 'IN30000010000001');
INSERT INTO sh2526.dpmast (dpcode, dpid) VALUES ('CD1', '12000000') ON CONFLICT DO NOTHING;
UPDATE admin.colist SET dpid = '12000000' WHERE co = 'CD' AND dpid = '';
UPDATE sh2526.cdmast SET dpcode = 'CD1' WHERE subcd = 'TRY0001' AND clientid = '1200000000000001' AND dpcode = '';
INSERT INTO mail.scanimage (id, idtype, ucc, category, filetype, filename, img, date)
SELECT 'TRY0001', 'CLIENT', 'TRYUCC01', 'PAN', 'jpg', 'pan.jpg', 'try image bytes', '2025-04-02' WHERE NOT EXISTS (SELECT 1 FROM mail.scanimage WHERE id = 'TRY0001');
INSERT INTO sh2526.trcommission (trdt, subcd, commcode, qty, brkg_to, commission)
SELECT '2025-05-06', 'TRY0001', 'AP01', 100, 0.5, 0.2 WHERE NOT EXISTS (SELECT 1 FROM sh2526.trcommission WHERE commcode = 'AP01');
INSERT INTO sh2526.ledger (co, subcd, date, vtype, vno, narration, debit, credit)
SELECT '01', 'AP01', d, 'JV', v, n, 0, a FROM (VALUES ('2025-03-31'::date, '1', 'Commission March', 800), ('2025-05-31'::date, '2', 'Commission May', 40)) x(d, v, n, a)
WHERE NOT EXISTS (SELECT 1 FROM sh2526.ledger WHERE subcd = 'AP01');
-- margin pledge of TRY0001 (NSDL_MPI / CDSLMPI pledgeSetup, behind the MPIAPI / CDSLMPIAPI licences): the CDSL demat
-- 1200000000000001 at DP CD01, the broker's pool account there, free holdings and prices
UPDATE admin.colist SET dpid = '12000000', dpcode = 'CD01' WHERE co = 'CD';
INSERT INTO sh2526.dpmast (dpcode, dpid, descr) SELECT 'CD01', '12000000', 'Try CDSL DP' WHERE NOT EXISTS (SELECT 1 FROM sh2526.dpmast WHERE dpcode = 'CD01');
UPDATE sh2526.cdmast SET dpcode = 'CD01' WHERE subcd = 'TRY0001' AND clientid = '1200000000000001';
INSERT INTO sh2526.dpacmast (dpcode, clientid, clientname, type, code) SELECT 'CD01', '1200000000009999', 'Try Broking Pool', 'TM-CMPA', 'POOL01'
    WHERE NOT EXISTS (SELECT 1 FROM sh2526.dpacmast WHERE dpcode = 'CD01' AND clientid = '1200000000009999');
DELETE FROM sh2526.hold WHERE benacnum = '1200000000000001';
INSERT INTO sh2526.hold (co, holddate, benacnum, isincd, balance, pldgbal) VALUES ('CD', '2026-04-01', '1200000000000001', 'INE000A01011', 100, 0), ('CD', '2026-04-01', '1200000000000001', 'INE000B01012', 50, 50);
INSERT INTO sh2526.isinlist (isincd, compname, isinshort) VALUES ('INE000A01011', 'Try Industries', 'EQ'), ('INE000B01012', 'Try Power', 'EQ') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.isinmast (isincd, itemcd) VALUES ('INE000A01011', 'TRYIND'), ('INE000B01012', 'TRYPWR') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dpprice (isincd, actdate, rate) SELECT 'INE000A01011', '2026-04-01', 250.5 WHERE NOT EXISTS (SELECT 1 FROM sh2526.dpprice WHERE isincd = 'INE000A01011');
-- the payment-gateway segment (RazorPay Order / OrderNew, behind the PAYMENT_RAZORPAY licence)
INSERT INTO sh2526.m_atomsetup (co, segment, productid) VALUES ('SH', 'NSE Cash', 'TRYNSE') ON CONFLICT DO NOTHING;
-- margin-pledge requests of TRY0001 waiting for the depository's answer (POST NSDL_MPI/Success.aspx, CDSLMPI/response.aspx)
DELETE FROM sh2526.pledgebatch WHERE bo_batch IN ('TRYNSDL0001', 'TRYCDSL0001');
DELETE FROM sh2526.mpiapiorders WHERE requestreference IN ('TRYNSDL0001', 'TRYCDSL0001');
INSERT INTO sh2526.mpiapiorders (requestreference, subcd, transactiontype, requestorid, channel, requesttime, brokerorderno, exchange, segment, numofsecurities, secdtls,
    pledgordpid, pledgordpcode, pledgorclientid, pledgorucc, pledgeedpid, pledgeedpcode, pledgeeclientid, tmid, cmid, sessionid) VALUES
    ('TRYNSDL0001', 'TRY0001', 'PLEDGE', 'IN300000', 'WEB', '2026-04-01T11:03:12', 'TRYBRK0001', 'NSE', 'CM', '1', '', 'IN300000', 'CD01', '1200000000000001', 'TRY0001',
     'IN300000', 'CD01', '1200000000009999', 'TM01', 'CM01', 'TRYCLIENTSESSION1'),
    ('TRYCDSL0001', 'TRY0001', 'MP', '000', 'CDSL', '01042026110312', '', 'NSE', 'CM', '1',
     '{"isindtls":[{"prfnumber":"2526_1","pledgorintref":"1","isinreqid":"TRYREQ1","isin":"INE000A01011","quantity":"10"}]}',
     '12000000', 'CD01', '1200000000000001', 'TRY0001', '12000000', 'CD01', '1200000000009999', 'TM01', 'CM01', 'TRYCLIENTSESSION1');
-- the CDSL API key of segment CD (32 characters: AES-256 key of the pledge request and answer)
INSERT INTO admin.sysdata (cdataid, cdata) VALUES ('CDSL_EP_API_KEY_CD', 'TRYCDSLAPIKEY0000000000000000001') ON CONFLICT DO NOTHING;
-- Root: DP account type setting, two DPs, an order-confirmation registration (orgcode TRYORG01, PAN on one DP account)
INSERT INTO sh2526.cconnectsetting (ckey, cvalue) VALUES ('AccType', 'BO') ON CONFLICT (ckey) DO NOTHING;
INSERT INTO angel_demat.demconmast (pa_code, pa_name, distrid) VALUES ('IN300126', 'Try Depository Participant', 'D1'), ('IN300999', 'Other DP', 'D2') ON CONFLICT (pa_code) DO NOTHING;
INSERT INTO mimer.onlinefororderconf (orgcode, subcd, pan) VALUES ('TRYORG01', 'TRYC01', 'ABCDE1234F') ON CONFLICT (orgcode) DO NOTHING;
DELETE FROM sh2526.dpaccount WHERE subcd = 'TRYC01';
INSERT INTO sh2526.dpaccount (subcd, refcd, accstatus) VALUES ('TRYC01', 'abcde1234f', '');
-- Client_MtfRequest.aspx: TRY0001 registered for MTF, today's delivery trades on NSE (SH) and BSE (BS), both
-- securities on group 1, an earlier MTF funding of TRYITEM2 and the client's balance in the MTF company (MT)
UPDATE sh2526.dlagree SET reg_mtf = 1 WHERE subcd = 'TRY0001';
INSERT INTO admin.colist (co, descr, system) VALUES ('BS', 'Try Broking BSE', 'BSE'), ('MT', 'Try Broking MTF', 'MTF') ON CONFLICT (co) DO NOTHING;
UPDATE admin.colist SET complemail = 'mtf.compliance@example.com' WHERE co = 'MT';
INSERT INTO sh2526.itc (itemcd, descr, nse_itemcd, nse_series) VALUES ('TRYITEM2', 'TRY POWER LTD', '', '') ON CONFLICT (itemcd) DO NOTHING;
DELETE FROM sh2526.settsh WHERE subcd = 'TRY0001';
INSERT INTO sh2526.settsh (co, trdt, subcd, itemcd, type, buyqty, buyrate, buycost, saleqty, salerate, salecost) VALUES
    ('SH', current_date, 'TRY0001', 'TRYITEM1', 'Delivery', 10, 101.5, 101.6, 0, 0, 0),
    ('BS', current_date, 'TRY0001', 'TRYITEM2', 'Delivery', 0, 0, 0, 5, 50, 49.9);
DELETE FROM sh2526.group1sec WHERE itemcd IN ('TRYITEM1', 'TRYITEM2');
INSERT INTO sh2526.group1sec (dt, system, itemcd) VALUES ('2025-04-01', 'NSE', 'TRYITEM1'), ('2025-04-01', 'BSE', 'TRYITEM2');
INSERT INTO sh2526.mtfrequest (co, trdt, subcd, itemcd, qty, actrate, netrate, amount, loginby, loginusername, confdtime)
SELECT 'BS', '2025-04-15', 'TRY0001', 'TRYITEM2', -20, 48, 48.1, -962, 'CLIENT', 'TRY0001', '2025-04-15 10:00'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.mtfrequest WHERE subcd = 'TRY0001' AND trdt = '2025-04-15');
INSERT INTO sh2526.ledger (co, subcd, date, vtype, vno, narration, debit, credit)
SELECT 'MT', 'TRY0001', '2025-04-15', 'JV', 'MTF1', 'MTF funding', 962, 0 WHERE NOT EXISTS (SELECT 1 FROM sh2526.ledger WHERE co = 'MT' AND subcd = 'TRY0001');
-- ReKYC eSign: a client (TRYRK02, session TRYREKYCSESS0002) whose re-KYC request changes the income and
-- stands at uploadDocuments (income profile kept, nomination opted out before); where the kit's photo, signature and
-- eSign boxes go (page,w,h,x,y; page-x,y,h,w;)
INSERT INTO admin.wwsession (sessionid, userid, vars)
VALUES ('TRYREKYCSESS0002', 'TRYRK02',
        '<co>SH</co><accyear>2526</accyear><branchid>HO</branchid><userfullname>Try ReKYC Client 2</userfullname>'
     || '<username>TRYRK02</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname><dbname>sh2526</dbname>'
     || '<subcd>TRYRK02</subcd><user_id>0</user_id>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;
INSERT INTO sh2526.dlmast (subcd, nse_alias, pan_no, descr, add1, city, pin, clientcat, birth_date)
SELECT 'TRYRK02', 'TRYRK02', 'AAAPS1234D', 'SUNITA SHARMA', '7 PARK STREET', 'KOLKATA', '700016', '01', '1980-02-10'
WHERE NOT EXISTS (SELECT 1 FROM sh2526.dlmast WHERE subcd = 'TRYRK02');
INSERT INTO sh2526.dlagree (subcd, uid) VALUES ('TRYRK02', '345678901234') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.dlagree2 (subcd, nomoptoutdt) VALUES ('TRYRK02', '2024-04-01') ON CONFLICT DO NOTHING;
INSERT INTO sh2526.mailmast (id, mobileno, email) VALUES ('CTRYRK02', '9876500012', 'sunita.try@example.com') ON CONFLICT DO NOTHING;
DELETE FROM sh2526.rekyc_documents WHERE requestid IN (SELECT requestid FROM sh2526.rekyc_requests WHERE subcd = 'TRYRK02');
DELETE FROM sh2526.rekyc_requests WHERE subcd = 'TRYRK02';
INSERT INTO sh2526.rekyc_requests (subcd, ucc, status, changes, step, annualincome, occupation)
VALUES ('TRYRK02', 'TRYRK02', 0, 'Income', 'uploadDocuments', 700000, 'Service');
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('COORDINATES_REACT_SETUP',
  '{"PDFphoto":"1,90,110,460,60","PDFWetSignature":"1,150,50,60,700","CommonPages":"","DDPI":"","Nomination":"","OptOutNomination":"","LastPage":"400,60,50,150;"}',
  're-KYC / re-activation kit: where photo, signature and eSign boxes go (try data)') ON CONFLICT DO NOTHING;
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('COORDINATES_REACT_KRA',
  '{"PDFphoto":"1,90,110,460,60","PDFWetSignature":"1,150,50,60,700","CommonPages":"","ApplicantEsign":"","LastPage":"400,60,50,150;"}',
  'KRA form of a re-KYC: where photo, signature and eSign boxes go (try data)') ON CONFLICT DO NOTHING;
