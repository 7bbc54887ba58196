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
