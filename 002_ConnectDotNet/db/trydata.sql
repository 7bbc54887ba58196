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
