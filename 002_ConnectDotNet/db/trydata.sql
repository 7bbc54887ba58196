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
