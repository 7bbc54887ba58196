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
     || '<user_id>1</user_id><usercode>TRY01</usercode><isheadoffice>Y</isheadoffice>')
ON CONFLICT (sessionid) DO UPDATE SET vars = EXCLUDED.vars, laston = localtimestamp;

-- an option read through GetSysProp
INSERT INTO sh2526.sysprop (idtype, optionkey, cvalue) VALUES ('SYSTEM', 'SYS_ACNOWEB', 'Simple')
ON CONFLICT DO NOTHING;

-- area: EKyc — the broker, the OTP template and an account-opening request whose mobile OTP is
-- validated (reach it through OpenAccount.aspx?qsdata=…, see the README)
INSERT INTO admin.colist (co, descr) VALUES ('01', 'Try Broking Ltd') ON CONFLICT (co) DO NOTHING;
INSERT INTO sh2526.msgtemplates (tempid, html, sms)
VALUES ('EKYC_OTP', 'Dear <%= Name %>, your OTP for <%= BrokerName %> is <%= OTP %>', 'OTP <%= OTP %> - <%= BrokerName %>')
ON CONFLICT (tempid) DO NOTHING;
INSERT INTO sh2526.ekyc_requests (ekycid, mobile, mobilestat, step, status)
VALUES (900001, '9876500001', 'Self', 'Validated Mobile OTP', '0')
ON CONFLICT (ekycid) DO UPDATE SET step = EXCLUDED.step, pan = '', email = '';
INSERT INTO sh2526.dlmast (dlcode, pan_no) VALUES ('TRY001', 'ABCDE1234F') ON CONFLICT DO NOTHING;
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
