-- The program's own database objects, in PostgreSQL's dialect, for the SQL Server stand-in
-- (stubs/SqlServer): each SQL Server database the code names is a schema here.
--   admin   the admin database (INI [Shrdbms] AdminDbName=admin): key data, serials, licences, users, sessions
--   sh2526  the current-year database (INI CurrentDbName=sh2526; admin.getlastdbname() returns it)
--   mail    the mail database (admin.getmaildbname(); also what GetSSMailDbname() gives for ADMIN)
-- A bit column is of type tbit (0/1, from setup.sql): the client sees it as bit.
-- T-SQL procedures are functions here: OUTPUT parameters are INOUT parameters, a result set is a
-- set-returning function, and an OUT parameter named rows_affected is what ExecuteNonQuery reports.
-- Names are unquoted and lower-case (SQL Server compares names without case; the stand-in lower-cases
-- [Names]). Applied by stubs/SqlServer/start-db.sh after stubs/SqlServer/setup.sql; safe to run again.
-- Rows for trying a job are in trydata.sql, not here.

CREATE SCHEMA IF NOT EXISTS admin;
CREATE SCHEMA IF NOT EXISTS sh2526;
CREATE SCHEMA IF NOT EXISTS mail;

-- ============================================================== admin: key data
-- GetKeyData/SetKeyData read and write cdata by cdataid; the code also updates rows by cdataid and
-- cdatatype ('Text') directly, and keeps XML (SSDATADICT, SSDATATBL, SSKRAMASTER …) in cdata.
CREATE TABLE IF NOT EXISTS admin.sysdata (
    cdataid     varchar(60)  NOT NULL,
    co          varchar(10)  NOT NULL DEFAULT '',
    user_id     integer      NOT NULL DEFAULT 0,
    cdatatype   varchar(10)  NOT NULL DEFAULT 'Text',
    cdata       text         NOT NULL DEFAULT '',
    descr       varchar(200) NOT NULL DEFAULT '',
    mod_user    varchar(30)  NOT NULL DEFAULT '',
    mod_dttime  timestamp    NOT NULL DEFAULT localtimestamp,
    PRIMARY KEY (cdataid, co, user_id)
);

-- [admin].dbo.GetKeyData(@cDataKey, @cCo, @nUserId): the value for the company and user if there is
-- one, else the company's, else the common one; NULL when the key is not set.
CREATE OR REPLACE FUNCTION admin.getkeydata(cdatakey text, cco text DEFAULT '', nuserid integer DEFAULT 0)
RETURNS text LANGUAGE sql STABLE AS $$
    SELECT s.cdata FROM admin.sysdata s
    WHERE upper(s.cdataid) = upper(trim(cdatakey))
      AND s.co IN (coalesce(trim(cco), ''), '') AND s.user_id IN (coalesce(nuserid, 0), 0)
    ORDER BY (s.co = coalesce(trim(cco), '')) DESC, (s.user_id = coalesce(nuserid, 0)) DESC
    LIMIT 1
$$;

-- [admin].dbo.SetKeyData @cDataKey, @cValue, @cCo, @nUserId: stores the value (row count 1).
CREATE OR REPLACE FUNCTION admin.setkeydata(cdatakey text, cvalue text, cco text DEFAULT '', nuserid integer DEFAULT 0,
                                            OUT rows_affected integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE admin.sysdata s SET cdata = coalesce(cvalue, ''), mod_dttime = localtimestamp
    WHERE upper(s.cdataid) = upper(trim(cdatakey)) AND s.co = coalesce(trim(cco), '') AND s.user_id = coalesce(nuserid, 0);
    GET DIAGNOSTICS rows_affected = ROW_COUNT;
    IF rows_affected = 0 THEN
        INSERT INTO admin.sysdata (cdataid, co, user_id, cdata) VALUES (upper(trim(cdatakey)), coalesce(trim(cco), ''), coalesce(nuserid, 0), coalesce(cvalue, ''));
        rows_affected := 1;
    END IF;
END $$;

-- ============================================================== admin: serials
CREATE TABLE IF NOT EXISTS admin.sysserial (
    cserialkey  varchar(60) NOT NULL PRIMARY KEY,
    nserial     integer     NOT NULL DEFAULT 0,
    mod_dttime  timestamp   NOT NULL DEFAULT localtimestamp
);

-- [admin].dbo.GetNewSerial @cSerialKey, @nAutoIncrement, @nReturnSerial OUTPUT: the next number of the
-- counter (1 for a new counter); with @nAutoIncrement = 0 the current number, unchanged.
CREATE OR REPLACE FUNCTION admin.getnewserial(cserialkey text, nautoincrement integer DEFAULT 1, INOUT nreturnserial integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE k text := upper(trim(getnewserial.cserialkey));
BEGIN
    IF coalesce(nautoincrement, 1) <> 0 THEN
        INSERT INTO admin.sysserial AS s (cserialkey, nserial) VALUES (k, 1)
        ON CONFLICT ON CONSTRAINT sysserial_pkey DO UPDATE SET nserial = s.nserial + 1, mod_dttime = localtimestamp
        RETURNING s.nserial INTO nreturnserial;
    ELSE
        SELECT s.nserial INTO nreturnserial FROM admin.sysserial s WHERE s.cserialkey = k;
        nreturnserial := coalesce(nreturnserial, 0);
    END IF;
END $$;

-- ============================================================== admin: databases
-- One row per year database; [admin].dbo.getlastDBName() gives the latest.
CREATE TABLE IF NOT EXISTS admin.dblist (
    dbname   varchar(30)  NOT NULL PRIMARY KEY,
    fromdt   date         NOT NULL,
    todt     date         NOT NULL,
    descr    varchar(100) NOT NULL DEFAULT ''
);
INSERT INTO admin.dblist (dbname, fromdt, todt, descr)
VALUES ('sh2526', '2025-04-01', '2026-03-31', 'Financial year 2025-26')
ON CONFLICT (dbname) DO NOTHING;

CREATE OR REPLACE FUNCTION admin.getlastdbname() RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT d.dbname FROM admin.dblist d ORDER BY d.fromdt DESC, d.dbname DESC LIMIT 1
$$;

-- [admin].dbo.getMailDbName(): key MAILDBNAME when set, else mail.
CREATE OR REPLACE FUNCTION admin.getmaildbname() RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT coalesce(nullif(trim(admin.getkeydata('MAILDBNAME')), ''), 'mail')::varchar
$$;

-- ============================================================== admin: licences
-- Licensed products with their expiry. Ships EMPTY: no licence row is ever added here, so every
-- licence check (IsLicenseAvailable) answers false.
CREATE TABLE IF NOT EXISTS admin.licproduct (
    productcd  varchar(30)  NOT NULL,
    co         varchar(10)  NOT NULL DEFAULT '',
    startdate  date,
    expdate    date,
    licinfo    text         NOT NULL DEFAULT '',
    PRIMARY KEY (productcd, co)
);

-- SET ARITHABORT ON exec [admin].dbo.Get_LicProduct @ProductName: one row per licence of the product.
CREATE OR REPLACE FUNCTION admin.get_licproduct(productname text)
RETURNS TABLE (productcd varchar, expdate date) LANGUAGE sql STABLE AS $$
    SELECT l.productcd, l.expdate FROM admin.licproduct l WHERE upper(l.productcd) = upper(trim(productname))
$$;

-- ============================================================== admin: users and web sessions
-- ShUser: user_id (session var user_id), manager → ssConnectApplication.IsManager, dcertsrlno for signing mail.
CREATE TABLE IF NOT EXISTS admin.shuser (
    user_id       varchar(15)  NOT NULL PRIMARY KEY,
    user_name     varchar(30)  NOT NULL DEFAULT '',
    userfullname  varchar(100) NOT NULL DEFAULT '',
    usercode      varchar(15)  NOT NULL DEFAULT '',
    manager       tbit         NOT NULL DEFAULT 0,
    dcertsrlno    varchar(100) NOT NULL DEFAULT '',
    email         varchar(100) NOT NULL DEFAULT '',
    mobile        varchar(20)  NOT NULL DEFAULT '',
    active        tbit         NOT NULL DEFAULT 1,
    mod_user      varchar(30)  NOT NULL DEFAULT '',
    mod_dttime    timestamp    NOT NULL DEFAULT localtimestamp
);

-- wwSession (West Wind Web Connection's session table of the back office): vars holds the session's
-- variables as XML elements without a root (<co>…</co><dbname>…</dbname>…), read by cSessionId.
CREATE TABLE IF NOT EXISTS admin.wwsession (
    sessionid  varchar(20)  NOT NULL PRIMARY KEY,
    userid     varchar(15)  NOT NULL DEFAULT '',
    firston    timestamp    NOT NULL DEFAULT localtimestamp,
    laston     timestamp    NOT NULL DEFAULT localtimestamp,
    vars       text         NOT NULL DEFAULT '',
    browser    varchar(250) NOT NULL DEFAULT '',
    ip         varchar(45)  NOT NULL DEFAULT ''
);

-- ============================================================== current year: options
-- GetSysProp(idType, optionKey, co, entityId, date, default): options by module and key, optionally for
-- a company and an entity, in force from a date; the most specific row in force wins.
CREATE TABLE IF NOT EXISTS sh2526.sysprop (
    idtype     varchar(30)  NOT NULL,
    optionkey  varchar(60)  NOT NULL,
    co         varchar(10)  NOT NULL DEFAULT '',
    entityid   varchar(30)  NOT NULL DEFAULT '',
    fromdate   date         NOT NULL DEFAULT '1900-01-01',
    cvalue     text         NOT NULL DEFAULT '',
    PRIMARY KEY (idtype, optionkey, co, entityid, fromdate)
);

CREATE OR REPLACE FUNCTION sh2526.getsysprop(idtype text, optionkey text, co text DEFAULT '', entityid text DEFAULT '',
                                             pdate timestamp DEFAULT NULL, defaultvalue text DEFAULT '')
RETURNS text LANGUAGE sql STABLE AS $$
    SELECT coalesce((
        SELECT p.cvalue FROM sh2526.sysprop p
        WHERE upper(p.idtype) = upper(trim($1)) AND upper(p.optionkey) = upper(trim($2))
          AND p.co IN (coalesce(trim($3), ''), '') AND p.entityid IN (coalesce(trim($4), ''), '')
          AND p.fromdate <= coalesce($5, localtimestamp)::date
        ORDER BY (p.co = coalesce(trim($3), '')) DESC, (p.entityid = coalesce(trim($4), '')) DESC, p.fromdate DESC
        LIMIT 1), $6)
$$;

-- ============================================================== data dictionary
-- SSDATADICT (one row per column, plus one per function) and SSDATATBL (one row per table) in
-- admin.sysdata, as the VFP-style XML that DbEngine reads (Xml2DataTable): GetDbTableName finds a
-- table's database through its Type (SYSTEM → admin, MAIL → mail, anything else → the current year),
-- ssDataFilter takes the column list and primary key from SSDATATBL. Built from the catalog, so every
-- table of these schemas has its entry; run again after adding tables.
CREATE OR REPLACE FUNCTION admin.ss_refresh_datadict() RETURNS void LANGUAGE plpgsql AS $$
DECLARE dict text; tbl text;
BEGIN
    WITH cols AS (
        SELECT c.table_schema, c.table_name, c.column_name, c.ordinal_position,
               CASE c.table_schema WHEN 'admin' THEN 'SYSTEM' WHEN 'mail' THEN 'MAIL' ELSE 'DC' END AS type,
               CASE WHEN c.domain_name = 'tbit' THEN 'bit' ELSE CASE c.data_type
                   WHEN 'character varying' THEN 'varchar' WHEN 'character' THEN 'char' WHEN 'text' THEN 'text'
                   WHEN 'integer' THEN 'int' WHEN 'smallint' THEN 'smallint' WHEN 'bigint' THEN 'bigint'
                   WHEN 'numeric' THEN 'numeric' WHEN 'boolean' THEN 'bit' WHEN 'date' THEN 'date'
                   WHEN 'timestamp without time zone' THEN 'datetime' WHEN 'bytea' THEN 'varbinary'
                   WHEN 'double precision' THEN 'float' WHEN 'real' THEN 'real' WHEN 'uuid' THEN 'uniqueidentifier'
                   ELSE c.data_type END END AS field_type,
               coalesce(c.character_maximum_length, c.numeric_precision, 0) AS field_len,
               CASE WHEN c.data_type = 'numeric' THEN coalesce(c.numeric_scale, 0) ELSE 0 END AS field_dec,
               CASE WHEN c.is_nullable = 'YES' THEN 'true' ELSE 'false' END AS field_null,
               coalesce(c.column_default, '') AS field_defa
        FROM information_schema.columns c
        JOIN information_schema.tables t ON t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE'
        WHERE c.table_schema IN (SELECT nspname FROM pg_namespace WHERE nspname IN ('admin', 'mail') OR nspname ~ '^[a-z]{2}[0-9]{4}$')
    ), funcs AS (
        SELECT DISTINCT n.nspname, p.proname,
               CASE n.nspname WHEN 'admin' THEN 'SYSTEM' WHEN 'mail' THEN 'MAIL' ELSE 'DC' END AS type
        FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
        WHERE (n.nspname IN ('admin', 'mail') OR n.nspname ~ '^[a-z]{2}[0-9]{4}$') AND p.proname NOT LIKE 'ss\_%'
    )
    SELECT '<?xml version="1.0" encoding="utf-8" standalone="yes"?>' || E'\n<VFPData>\n' ||
           coalesce(string_agg(x, E'\n'), '') || E'\n</VFPData>'
    INTO dict
    FROM (
        SELECT format('<datadict><Type>%s</Type><oType>TABLE</oType><oName>%s</oName><oParent></oParent><Field_Name>%s</Field_Name><Field_Type>%s</Field_Type><Field_Len>%s</Field_Len><Field_Dec>%s</Field_Dec><Field_Null>%s</Field_Null><Field_Defa></Field_Defa><Cnst_Ref></Cnst_Ref><Dependency></Dependency></datadict>',
                      type, table_name, column_name, field_type, field_len, field_dec, field_null) AS x,
               table_schema AS s, table_name AS n, ordinal_position AS o
        FROM cols
        UNION ALL
        SELECT format('<datadict><Type>%s</Type><oType>FUNCTION</oType><oName>%s</oName><oParent></oParent><Field_Name></Field_Name><Field_Type></Field_Type><Field_Len>0</Field_Len><Field_Dec>0</Field_Dec><Field_Null>false</Field_Null><Field_Defa></Field_Defa><Cnst_Ref></Cnst_Ref><Dependency></Dependency></datadict>',
                      type, proname), nspname, proname, 0
        FROM funcs
        ORDER BY 2, 3, 4
    ) q;

    WITH t AS (
        SELECT c.table_schema, c.table_name,
               string_agg('[' || c.column_name || ']', ',' ORDER BY c.ordinal_position) AS memo
        FROM information_schema.columns c
        JOIN information_schema.tables tt ON tt.table_schema = c.table_schema AND tt.table_name = c.table_name AND tt.table_type = 'BASE TABLE'
        WHERE c.table_schema IN ('admin', 'mail') OR c.table_schema ~ '^[a-z]{2}[0-9]{4}$'
        GROUP BY c.table_schema, c.table_name
    ), k AS (
        SELECT kcu.table_schema, kcu.table_name, string_agg(kcu.column_name, ',' ORDER BY kcu.ordinal_position) AS pk
        FROM information_schema.table_constraints tc
        JOIN information_schema.key_column_usage kcu ON kcu.constraint_name = tc.constraint_name AND kcu.table_schema = tc.table_schema
        WHERE tc.constraint_type = 'PRIMARY KEY'
        GROUP BY kcu.table_schema, kcu.table_name
    )
    SELECT '<?xml version="1.0" encoding="utf-8" standalone="yes"?>' || E'\n<VFPData>\n' ||
           coalesce(string_agg(format('<datatbl><TableName>%s</TableName><PrimaryKey>%s</PrimaryKey><TMemoField>%s</TMemoField></datatbl>',
                                      t.table_name, coalesce(k.pk, ''), t.memo), E'\n' ORDER BY t.table_schema, t.table_name), '') || E'\n</VFPData>'
    INTO tbl
    FROM t LEFT JOIN k ON k.table_schema = t.table_schema AND k.table_name = t.table_name;

    INSERT INTO admin.sysdata (cdataid, cdatatype, cdata, descr) VALUES ('SSDATADICT', 'XML', dict, 'Data dictionary: one row per column')
    ON CONFLICT (cdataid, co, user_id) DO UPDATE SET cdata = EXCLUDED.cdata, mod_dttime = localtimestamp;
    INSERT INTO admin.sysdata (cdataid, cdatatype, cdata, descr) VALUES ('SSDATATBL', 'XML', tbl, 'Data dictionary: one row per table')
    ON CONFLICT (cdataid, co, user_id) DO UPDATE SET cdata = EXCLUDED.cdata, mod_dttime = localtimestamp;
END $$;

-- TorriRelAPI/ (MetaAPI, IntegratedAPI, GenericRestAPI and PaymentGatewayAPI, WhatsApp)
-- API call log (CommonFunctions.SaveApiCallsRequestLog / SaveApiCallsResponseLog / SaveApiCallsLog): one row
-- per call, its response found again by the log id (same layout as the top folder's below).
-- The classes and pages of the top folder
-- ApiCallsLog: outgoing/incoming API calls (CommonFunctions.SaveApiCallsRequestLog / SaveApiCallsResponseLog / getApiCallsLog)
CREATE TABLE IF NOT EXISTS admin.apicallslog (
    id                serial       PRIMARY KEY,
    hittime           timestamp    NOT NULL DEFAULT localtimestamp,
    reference         varchar(200) NOT NULL DEFAULT '',
    apiname           varchar(60)  NOT NULL DEFAULT '',
    direction         varchar(10)  NOT NULL DEFAULT '',
    sourceurl         text         NOT NULL DEFAULT '',
    apiurl            text         NOT NULL DEFAULT '',
    hostaddress       varchar(60)  NOT NULL DEFAULT '',
    requestheader     text         NOT NULL DEFAULT '',
    requestdata       text         NOT NULL DEFAULT '',
    reqtype           varchar(60)  NOT NULL DEFAULT '',
    reqid             varchar(60)  NOT NULL DEFAULT '',
    responsedata      text,
    encryptedresponse text,
    responsetime      timestamp
);
-- WhatsApp messages received by the chatbot (MetaAPIController): the client (UCC) they are for,
-- the menu step (action) and the previous one (reference), Graph's reply and its status events.
CREATE TABLE IF NOT EXISTS sh2526.whatsappresmessages (
    id             serial       PRIMARY KEY,
    msgdate        timestamp    NOT NULL DEFAULT localtimestamp,
    unixtimestamp  varchar(20)  NOT NULL DEFAULT '',
    wa_id          varchar(20)  NOT NULL DEFAULT '',
    fromname       varchar(100) NOT NULL DEFAULT '',
    fromno         varchar(20)  NOT NULL DEFAULT '',
    wa_msgid       varchar(100) NOT NULL UNIQUE,
    msgtype        varchar(20)  NOT NULL DEFAULT '',
    itemid         varchar(100) NOT NULL DEFAULT '',
    text           text         NOT NULL DEFAULT '',
    action         varchar(50)  NOT NULL DEFAULT '',
    reference      varchar(50)  NOT NULL DEFAULT '',
    sscode         varchar(20)  NOT NULL DEFAULT '',
    ssidtype       varchar(10)  NOT NULL DEFAULT '',
    ssid           varchar(20)  NOT NULL DEFAULT '',
    name           varchar(100) NOT NULL DEFAULT '',
    response       text         NOT NULL DEFAULT '',
    res_msgid      varchar(100) NOT NULL DEFAULT '',
    status         varchar(20)  NOT NULL DEFAULT '',
    statusdate     timestamp,
    errorcode      varchar(20)  NOT NULL DEFAULT '',
    errormsg       text         NOT NULL DEFAULT ''
);
-- companies / exchange segments (co, its exchange segment in system)
CREATE TABLE IF NOT EXISTS admin.colist (
    co      varchar(10)  PRIMARY KEY,
    descr   varchar(100) NOT NULL DEFAULT '',
    system  varchar(10)  NOT NULL DEFAULT ''
);
-- clients (subcd, UCC in nse_alias), their contact rows (id 'C'+subcd), banks and registrations
CREATE TABLE IF NOT EXISTS sh2526.dlmast (
    subcd       varchar(20)  PRIMARY KEY,
    nse_alias   varchar(20)  NOT NULL DEFAULT '',
    descr       varchar(100) NOT NULL DEFAULT '',
    regpending  tbit         NOT NULL DEFAULT 0,
    birth_date  date,
    web_pwd     varchar(100) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.mailmast (
    id         varchar(21) PRIMARY KEY,
    mobileno   varchar(20) NOT NULL DEFAULT '',
    mobileno1  varchar(20) NOT NULL DEFAULT '',
    mobileno2  varchar(20) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.dlmast_reg2 (
    subcd       varchar(20) NOT NULL,
    status      varchar(20) NOT NULL DEFAULT '',
    effectdate  date
);
CREATE TABLE IF NOT EXISTS sh2526.bankmast (
    bankcd  varchar(10)  PRIMARY KEY,
    descr   varchar(100) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.bkmast (
    subcd       varchar(20) NOT NULL,
    bankcd      varchar(10) NOT NULL DEFAULT '',
    acno        varchar(30) NOT NULL,
    type        varchar(10) NOT NULL DEFAULT '',
    closed      tbit        NOT NULL DEFAULT 0,
    regpending  tbit        NOT NULL DEFAULT 0,
    PRIMARY KEY (subcd, acno)
);
-- pay-ins received through gateways and ODIN (PaymentGatewayAPIController odinFT)
CREATE TABLE IF NOT EXISTS sh2526.livedrcr (
    id           serial        PRIMARY KEY,
    co           varchar(10)   NOT NULL DEFAULT '',
    segment      varchar(10)   NOT NULL DEFAULT '',
    date         timestamp,
    subcd        varchar(20)   NOT NULL DEFAULT '',
    clientcode   varchar(20)   NOT NULL DEFAULT '',
    bankcd       varchar(10)   NOT NULL DEFAULT '',
    acno         varchar(30)   NOT NULL DEFAULT '',
    paymode      varchar(30)   NOT NULL DEFAULT '',
    gateway      varchar(20)   NOT NULL DEFAULT '',
    gw_txnid     varchar(50)   NOT NULL DEFAULT '',
    mer_txnid    varchar(50)   NOT NULL DEFAULT '',
    bank_txnid   varchar(50)   NOT NULL DEFAULT '',
    amount       numeric(15,2) NOT NULL DEFAULT 0,
    bank_name    varchar(100)  NOT NULL DEFAULT '',
    bankid       varchar(20)   NOT NULL DEFAULT '',
    lsuccess     tbit          NOT NULL DEFAULT 0,
    successdttm  timestamp,
    apirequest   text          NOT NULL DEFAULT '',
    rsigmatch    tbit          NOT NULL DEFAULT 0
);
-- the bank's receipts (HDFCBankAPIController): why one has no client, posted to the books (odinFT), entered from the front end
ALTER TABLE sh2526.livedrcr ADD COLUMN IF NOT EXISTS response text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS laccounts tbit NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS lfrontend tbit NOT NULL DEFAULT 0;
-- payout (withdrawal) requests (IntegratedAPIController odinFW)
CREATE TABLE IF NOT EXISTS sh2526.chqrequest (
    id                serial        PRIMARY KEY,
    subcd             varchar(20)   NOT NULL DEFAULT '',
    segment           varchar(10)   NOT NULL DEFAULT '',
    date              date,
    loginuser         varchar(30)   NOT NULL DEFAULT '',
    logintype         varchar(10)   NOT NULL DEFAULT '',
    entrydt           timestamp,
    loginentrydt      timestamp,
    amount            numeric(15,2) NOT NULL DEFAULT 0,
    bankcd            varchar(10)   NOT NULL DEFAULT '',
    acno              varchar(30)   NOT NULL DEFAULT '',
    transactionrefno  varchar(50)   NOT NULL DEFAULT '',
    gateway           varchar(20)   NOT NULL DEFAULT '',
    lpayment          tbit          NOT NULL DEFAULT 0,
    action            varchar(20)   NOT NULL DEFAULT ''
);
-- SQL Server trims a date as its text yyyy-mm-dd (the chatbot's LTRIM(RTRIM(DlMast.BIRTH_DATE)))
CREATE OR REPLACE FUNCTION public.rtrim(d date) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT to_char(d, ''YYYY-MM-DD'')';
-- the client's brokerage rates per company from their effect date (the rates of NewClientRegistration:
-- delivery / intraday cash and futures in % of the value, options in Rs per lot)
CREATE TABLE IF NOT EXISTS sh2526.clbrkg (
    subcd        varchar(20)   NOT NULL,
    co           varchar(10)   NOT NULL DEFAULT '',
    effectdate   date          NOT NULL DEFAULT '1900-01-01',
    delcmbrkg    numeric(9,4)  NOT NULL DEFAULT 0,
    sqcmbrkg     numeric(9,4)  NOT NULL DEFAULT 0,
    futbrkg      numeric(9,4)  NOT NULL DEFAULT 0,
    optbrkg      numeric(9,2)  NOT NULL DEFAULT 0,
    PRIMARY KEY (subcd, co, effectdate)
);
-- dbo.GetClientBrkgAndChargesCursor(subcd, co, trade date, instrument, order value, lot size (lots), product, series, B/S):
-- the brokerage of the order at the client's rates in force on the trade date and the statutory charges on it
-- (STT, exchange transaction charges, GST 18% on brokerage + charges, SEBI fee Rs 10 per crore, stamp duty on buys)
CREATE OR REPLACE FUNCTION sh2526.getclientbrkgandchargescursor(csubcd text, cco text, dtrdt text, cinstrument text, norderval text,
    nlotsize text, cproduct text, cseries text, ctran_type text)
RETURNS TABLE (ucc_code varchar, exchange varchar, instrument varchar, orderval numeric, lot_size numeric, product varchar, series varchar,
    tran_type varchar, brokerage numeric, gstonbrkg numeric, ttax numeric, stt numeric, stamp numeric, sebi numeric, tot_charges numeric, tot_value numeric)
LANGUAGE sql STABLE AS $$
    WITH o AS (
        SELECT d.nse_alias AS ucc, c.system AS seg, coalesce(nullif(norderval, '')::numeric, 0) AS val, coalesce(nullif(nlotsize, '')::numeric, 0) AS lots,
               upper(left(ctran_type, 1)) = 'S' AS sell,
               CASE WHEN cinstrument LIKE 'FUT%' OR cinstrument = 'FUT' THEN 'FUT' WHEN cinstrument LIKE 'OPT%' OR cinstrument = 'OPT' THEN 'OPT'
                    WHEN upper(cproduct) IN ('MIS', 'I', 'INTRADAY') THEN 'SQ' ELSE 'DEL' END AS kind,
               b.delcmbrkg, b.sqcmbrkg, b.futbrkg, b.optbrkg
        FROM sh2526.dlmast d JOIN admin.colist c ON c.co = cco
        LEFT JOIN LATERAL (SELECT * FROM sh2526.clbrkg x WHERE x.subcd = csubcd AND x.co IN (cco, '') AND x.effectdate <= dtrdt::date
                           ORDER BY x.co DESC, x.effectdate DESC LIMIT 1) b ON true
        WHERE d.subcd = csubcd),
    r AS (
        SELECT o.*, round(CASE kind WHEN 'OPT' THEN coalesce(optbrkg, 0) * greatest(lots, 1)
                   ELSE val * coalesce(CASE kind WHEN 'DEL' THEN delcmbrkg WHEN 'SQ' THEN sqcmbrkg ELSE futbrkg END, 0) / 100 END, 2) AS brk,
               round(val * CASE kind WHEN 'DEL' THEN 0.1 WHEN 'SQ' THEN CASE WHEN sell THEN 0.025 ELSE 0 END
                                     WHEN 'FUT' THEN CASE WHEN sell THEN 0.02 ELSE 0 END ELSE CASE WHEN sell THEN 0.1 ELSE 0 END END / 100, 2) AS stt,
               round(val * CASE kind WHEN 'OPT' THEN 0.03503 WHEN 'FUT' THEN 0.00173 ELSE 0.00297 END / 100, 2) AS ttax,
               round(val * 0.000001, 2) AS sebi,
               round(CASE WHEN sell THEN 0 ELSE val * CASE kind WHEN 'DEL' THEN 0.015 WHEN 'FUT' THEN 0.002 ELSE 0.003 END / 100 END, 2) AS stamp
        FROM o)
    SELECT ucc, CASE WHEN seg LIKE 'B%' OR seg LIKE 'CB%' THEN 'BSE' WHEN seg LIKE 'MC%' THEN 'MCX' ELSE 'NSE' END::varchar, cinstrument::varchar,
           val, lots, cproduct::varchar, cseries::varchar, ctran_type::varchar, brk, round((brk + ttax + sebi) * 0.18, 2), ttax, stt, stamp, sebi,
           brk + round((brk + ttax + sebi) * 0.18, 2) + ttax + stt + stamp + sebi,
           val + CASE WHEN sell THEN -1 ELSE 1 END * (brk + round((brk + ttax + sebi) * 0.18, 2) + ttax + stt + stamp + sebi)
    FROM r
$$;
-- client cheque / NEFT receipts entered on the web (ChequeEntryAddEdit.aspx)
CREATE TABLE IF NOT EXISTS sh2526.branchq (
    idn integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, co varchar(10) NOT NULL DEFAULT '', vrdt timestamp, branchid varchar(20) NOT NULL DEFAULT '',
    tt varchar(10) NOT NULL DEFAULT '', p_r varchar(1) NOT NULL DEFAULT '', accd varchar(10) NOT NULL DEFAULT '', subcode varchar(20) NOT NULL DEFAULT '',
    narr text NOT NULL DEFAULT '', amtcr numeric(15,2) NOT NULL DEFAULT 0, cheqno varchar(20) NOT NULL DEFAULT '', cheqdt timestamp,
    bankcd varchar(10) NOT NULL DEFAULT '', acno varchar(30) NOT NULL DEFAULT '', weblogin varchar(20) NOT NULL DEFAULT '',
    webuser varchar(30) NOT NULL DEFAULT '', img text, lettref varchar(50) NOT NULL DEFAULT ''
);
-- the chats ChatHub (SignalR) keeps: MCADMIN.dbo.Chats
CREATE SCHEMA IF NOT EXISTS mcadmin;
CREATE TABLE IF NOT EXISTS mcadmin.chats (
    id serial PRIMARY KEY, fromid varchar(20) NOT NULL DEFAULT '', fromname varchar(100) NOT NULL DEFAULT '',
    toid varchar(20) NOT NULL DEFAULT '', toname varchar(100) NOT NULL DEFAULT '', dttm timestamp, msg text NOT NULL DEFAULT ''
);
-- connect settings (key/value) of the company; AddEdit_DP_Account reads cKey 'AccType'
CREATE TABLE IF NOT EXISTS sh2526.cconnectsetting (
    ckey    varchar(30)  PRIMARY KEY,
    cvalue  varchar(100) NOT NULL DEFAULT ''
);
-- DP accounts of clients (NewClientEmailActivation); ssfunpangen gives the PAN a reference code holds
CREATE TABLE IF NOT EXISTS sh2526.dpaccount (
    subcd      varchar(20) NOT NULL DEFAULT '',
    refcd      varchar(20) NOT NULL DEFAULT '',
    accstatus  varchar(2)  NOT NULL DEFAULT ''
);
CREATE OR REPLACE FUNCTION public.ssfunpangen(crefcd varchar) RETURNS varchar LANGUAGE sql IMMUTABLE AS
$$ SELECT upper(trim(crefcd))::varchar $$;
-- KYC cross-verification requests (KycCrossVerification)
CREATE TABLE IF NOT EXISTS sh2526.kyc_cross_verification_mast (
    refno     varchar(20)  PRIMARY KEY,
    name      varchar(100) NOT NULL DEFAULT '',
    mob       varchar(20)  NOT NULL DEFAULT '',
    pan       varchar(10)  NOT NULL DEFAULT '',
    email_id  varchar(100) NOT NULL DEFAULT '',
    refdate   timestamp,
    username  varchar(20)  NOT NULL DEFAULT ''
);
-- the order-confirmation database (mimer): online order-confirmation registrations (NewClientEmailActivation ?ID=orgcode)
CREATE SCHEMA IF NOT EXISTS mimer;
CREATE TABLE IF NOT EXISTS mimer.onlinefororderconf (
    orgcode         varchar(20) PRIMARY KEY,
    subcd           varchar(20) NOT NULL DEFAULT '',
    pan             varchar(10) NOT NULL DEFAULT '',
    newcliemailact  varchar(1)  NOT NULL DEFAULT '',
    consent         tbit        NOT NULL DEFAULT 0
);
-- the company database reaches it by its plain name (its UPDATEs name no database), as through a synonym
CREATE OR REPLACE VIEW sh2526.onlinefororderconf AS SELECT * FROM mimer.onlinefororderconf;
-- the demat database (ANGEL_DEMAT): depository participants (AddEdit_DP_Account's DP list)
CREATE SCHEMA IF NOT EXISTS angel_demat;
CREATE TABLE IF NOT EXISTS angel_demat.demconmast (
    pa_code  varchar(20)  PRIMARY KEY,
    pa_name  varchar(100) NOT NULL DEFAULT '',
    distrid  varchar(20)  NOT NULL DEFAULT ''
);
-- ReKYC/
-- dbo.getClientRegStatus(subcd, company list, date) and dbo.GetLastTradeDate(subcd, date, company list) (ConfirmDetails):
-- the client's status in force on the date and its last trade up to it (1900-01-01 when none)
CREATE OR REPLACE FUNCTION sh2526.getclientregstatus(csubcd text, ccompanylist text, ddate timestamp) RETURNS varchar LANGUAGE plpgsql STABLE AS $$
BEGIN RETURN coalesce((SELECT s.status FROM sh2526.itvfgetclientregstatus(csubcd, ccompanylist, ddate) s), ''); END $$;
CREATE OR REPLACE FUNCTION sh2526.getlasttradedate(csubcd text, ddate timestamp, ccompanylist text) RETURNS timestamp LANGUAGE plpgsql STABLE AS $$
BEGIN RETURN coalesce((SELECT max(t.trdt) FROM sh2526.trfile t WHERE t.subcd = csubcd AND t.trdt <= ddate), '1900-01-01'); END $$;
-- The re-KYC request (one open row per client: status<>2); step names the next page
-- (ReKYCFunctions.getRedirectPage). Status 0 draft, 1 submitted, 2 closed, 3 rejected (RejectStep).
CREATE TABLE IF NOT EXISTS sh2526.rekyc_requests (
    requestid          serial        PRIMARY KEY,
    date               timestamp     NOT NULL DEFAULT localtimestamp,
    subcd              varchar(20)   NOT NULL DEFAULT '',
    ucc                varchar(20)   NOT NULL DEFAULT '',
    status             integer       NOT NULL DEFAULT 0,
    reactivationreq    tbit          NOT NULL DEFAULT 0,
    lasttradeddate     varchar(30)   NOT NULL DEFAULT '',
    inactiveduration   varchar(30)   NOT NULL DEFAULT '',
    changes            varchar(300)  NOT NULL DEFAULT '',
    step               varchar(50)   NOT NULL DEFAULT '',
    rejectstep         varchar(50)   NOT NULL DEFAULT '',
    rejectreason       varchar(500)  NOT NULL DEFAULT '',
    mobile             varchar(20)   NOT NULL DEFAULT '',
    email              varchar(100)  NOT NULL DEFAULT '',
    mobilestat         varchar(10)   NOT NULL DEFAULT '',
    emailstat          varchar(10)   NOT NULL DEFAULT '',
    fetchdatafrom      varchar(20)   NOT NULL DEFAULT '',
    dob                timestamp     NULL,
    aadhaarno          varchar(20)   NOT NULL DEFAULT '',
    annualincome       numeric(18,2) NOT NULL DEFAULT 0,
    maritalstatus      varchar(10)   NOT NULL DEFAULT '',
    tradingexperience  varchar(10)   NOT NULL DEFAULT '',
    occupation         varchar(50)   NOT NULL DEFAULT '',
    poltexposed        tbit          NOT NULL DEFAULT 0,
    ddpi               tbit          NOT NULL DEFAULT 0,
    ddpidpid           varchar(20)   NOT NULL DEFAULT '',
    ddpiclientid       varchar(20)   NOT NULL DEFAULT '',
    latitude           varchar(30)   NOT NULL DEFAULT '',
    longitude          varchar(30)   NOT NULL DEFAULT '',
    timestamp          varchar(30)   NOT NULL DEFAULT '',
    signedpdf          text          NOT NULL DEFAULT '',
    kra_signedpdf      text          NOT NULL DEFAULT ''
);

-- The request's documents (files kept as text through Encoding.Default), new address, segments
-- and IPV video, one row per request.
CREATE TABLE IF NOT EXISTS sh2526.rekyc_documents (
    requestid integer NOT NULL PRIMARY KEY,
    capturephotofilecontent text NOT NULL DEFAULT '',
    capturephotofilename text NOT NULL DEFAULT '',
    photofilecontent text NOT NULL DEFAULT '',
    photofilename text NOT NULL DEFAULT '',
    signaturefilecontent text NOT NULL DEFAULT '',
    signaturefilename text NOT NULL DEFAULT '',
    panfilecontent text NOT NULL DEFAULT '',
    panfilename text NOT NULL DEFAULT '',
    epanfilecontent text NOT NULL DEFAULT '',
    epanfilename text NOT NULL DEFAULT '',
    aadhaarfilecontent text NOT NULL DEFAULT '',
    aadhaarfilename text NOT NULL DEFAULT '',
    eaadhaarfilecontent text NOT NULL DEFAULT '',
    eaadhaarfilename text NOT NULL DEFAULT '',
    incomeprffilecontent text NOT NULL DEFAULT '',
    incomeprffilename text NOT NULL DEFAULT '',
    incomeprffile2content text NOT NULL DEFAULT '',
    incomeprffile2name text NOT NULL DEFAULT ''
);
-- the kind of income proof uploaded (uploadDocuments)
ALTER TABLE sh2526.rekyc_documents ADD COLUMN IF NOT EXISTS incomeprf varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.rekyc_address (
    requestid integer NOT NULL PRIMARY KEY,
    add1 text NOT NULL DEFAULT '',
    add2 text NOT NULL DEFAULT '',
    add3 text NOT NULL DEFAULT '',
    city text NOT NULL DEFAULT '',
    pin text NOT NULL DEFAULT '',
    state text NOT NULL DEFAULT '',
    country text NOT NULL DEFAULT '',
    addprffilecontent text NOT NULL DEFAULT '',
    addprffilename text NOT NULL DEFAULT '',
    cor_add1 text NOT NULL DEFAULT '',
    cor_add2 text NOT NULL DEFAULT '',
    cor_add3 text NOT NULL DEFAULT '',
    cor_city text NOT NULL DEFAULT '',
    cor_pin text NOT NULL DEFAULT '',
    cor_state text NOT NULL DEFAULT '',
    cor_country text NOT NULL DEFAULT '',
    cor_addprffilecontent text NOT NULL DEFAULT '',
    cor_addprffilename text NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.rekyc_segments (
    requestid integer NOT NULL PRIMARY KEY,
    equity tbit NOT NULL DEFAULT 0,
    derivative tbit NOT NULL DEFAULT 0,
    currency tbit NOT NULL DEFAULT 0,
    commodity tbit NOT NULL DEFAULT 0,
    mf tbit NOT NULL DEFAULT 0,
    slb tbit NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS sh2526.rekyc_ipv (
    requestid         integer      NOT NULL PRIMARY KEY,
    date              timestamp    NULL,
    ipvcode           varchar(10)  NOT NULL DEFAULT '',
    videofilecontent  text         NOT NULL DEFAULT '',
    videofilename     varchar(200) NOT NULL DEFAULT '',
    latitude          varchar(30)  NOT NULL DEFAULT '',
    longitude         varchar(30)  NOT NULL DEFAULT '',
    timestamp         varchar(30)  NOT NULL DEFAULT ''
);

-- Client master, web logins, contacts and companies as the re-KYC login reads them (columns
-- added where an earlier block made the table first).
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS nse_alias varchar(20) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS pan_no varchar(10) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS admin.logininfo (
    userid   varchar(30)  NOT NULL,
    type     varchar(10)  NOT NULL DEFAULT 'CLIENT',
    web_pwd  varchar(100) NOT NULL DEFAULT '',
    PRIMARY KEY (userid, type)
);
CREATE TABLE IF NOT EXISTS sh2526.mailmast (
    id        varchar(20)  NOT NULL PRIMARY KEY,
    mobileno  varchar(20)  NOT NULL DEFAULT '',
    email     varchar(100) NOT NULL DEFAULT ''
);
-- The account modification / closure requests that the status page (ReKYC/ReKYCstatus) lists:
-- the columns it reads.
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_requests (
    requestid serial PRIMARY KEY, date timestamp NOT NULL DEFAULT localtimestamp, subcd varchar(20) NOT NULL DEFAULT '',
    status integer NOT NULL DEFAULT 0, checkedon timestamp NOT NULL DEFAULT '1900-01-01', rejectreason varchar(500) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_address (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_authrep (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, name varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_bank (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, operation char(1) NOT NULL DEFAULT '', bank varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_ddpi (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, operation varchar(20) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_dob (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, dob timestamp NULL);
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_dp (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, operation char(1) NOT NULL DEFAULT '', dpid varchar(16) NOT NULL DEFAULT '', clientid varchar(16) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_email (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, newemail varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_income (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_kra (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_mobile (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, newmobile varchar(20) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_nominee (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, operation char(1) NOT NULL DEFAULT '', descr varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekycmod_segment (npk serial PRIMARY KEY, requestid integer NOT NULL DEFAULT 0, newstatus varchar(50) NOT NULL DEFAULT '');
-- STAMPSTOCK: the stamp-paper pages (a PDF each, text as the code keeps files) of which a DDPI addition's form takes
-- one (addStamptoPDF of accountModification and of the eKYC / ReKYC / ReActivation eSign pages): LUsed, UsedFor
-- (REKYCMOD, EKYC, REKYC, REACTIVATION) and UserDocId (the request id) reserve it; corrupted marks one that failed.
CREATE TABLE IF NOT EXISTS sh2526.stampstock (
    serialno varchar(30) NOT NULL PRIMARY KEY, pdf text NOT NULL DEFAULT '', lused tbit NOT NULL DEFAULT 0,
    usedfor varchar(20) NOT NULL DEFAULT '', userdocid varchar(20) NOT NULL DEFAULT '', corrupted tbit NOT NULL DEFAULT 0,
    corruptexmsg text NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.rekyc_closure (
    closureid serial PRIMARY KEY, date timestamp NOT NULL DEFAULT localtimestamp, subcd varchar(20) NOT NULL DEFAULT '',
    status integer NOT NULL DEFAULT 0, checkedon timestamp NOT NULL DEFAULT '1900-01-01', rejectreason varchar(500) NOT NULL DEFAULT '', signedpdf text NULL);
CREATE TABLE IF NOT EXISTS sh2526.rekyc_closuredet (npk serial PRIMARY KEY, closureid integer NOT NULL DEFAULT 0,
    type varchar(20) NOT NULL DEFAULT '', dpid varchar(16) NOT NULL DEFAULT '', clientid varchar(16) NOT NULL DEFAULT '');

-- The client master as ConfirmDetails.getMastData / capturePhoto.getMastData read it (Session dtMast): their
-- columns of DLMAST, DLAGREE and MAILMAST (text trimmed by the query, dates, else numbers and flags).
ALTER TABLE sh2526.dlmast
    ADD COLUMN IF NOT EXISTS subbranchid varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS exchange varchar(200) NOT NULL DEFAULT '', ADD COLUMN
    IF NOT EXISTS membercode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS clienttype varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS res_email varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS contact2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    c_desig2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS contact3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_desig3
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_pan1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_pan2 varchar(200) NOT
    NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_pan3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_add1 varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS c_add2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_add3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS c_phone1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_phone2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    c_phone3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_email1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_email2
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_email3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS email2 varchar(200) NOT
    NULL DEFAULT '', ADD COLUMN IF NOT EXISTS email3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS website varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS marriage_anniv varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS other_occation varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS other_occation_type varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS other_occation_date varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS intro_by varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS itfileno varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS groupcd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS sbrok_per numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF
    NOT EXISTS driskgrp varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS friskgrp varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    mriskgrp varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS margin varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS operationmode
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mindeposit numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS maxdeposit
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cf_charged varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS slabcd varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS extra_cf numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS del_pref numeric(18,4) NOT NULL
    DEFAULT 0, ADD COLUMN IF NOT EXISTS bd_margin numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS obl_limit numeric(18,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS mark varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS sebi_reg varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS notes varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mapin_id varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS photoprf
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS addprf varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pan_verify numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS gir_no varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS trancharge numeric(18,4) NOT NULL
    DEFAULT 0, ADD COLUMN IF NOT EXISTS demcharge numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS bdlcharge numeric(18,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS bncharge numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS staxcharge numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN
    IF NOT EXISTS acc_accd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS acc_subcod varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS holdfundpo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS holddelv numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    holdalways numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS excludeholdbackrelease numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT
    EXISTS del2branch numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS delmargin numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    whichmrgn varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS delalways numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cb_del
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cb_holdr numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cb_fundp numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cb_exp numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ndcf numeric(18,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ge_margin numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cont_group varchar(200) NOT NULL DEFAULT '', ADD COLUMN
    IF NOT EXISTS form_ab varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS reg_recvd numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    print_df varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS print_delv varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dlrcode
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS clientcat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS preflanguage
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS diff_brkg numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS intro_rel varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intro_id varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS wardcircle varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS passport varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pp_place varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pp_date varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pp_edate varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS drvlicense varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dl_place varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    dl_date varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dl_edate varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS voter_id
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS vid_place varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS vid_date varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS rationid varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS rc_place varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS rc_date varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS reg_no varchar(200) NOT NULL DEFAULT '', ADD
    COLUMN IF NOT EXISTS reg_auth varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS reg_place varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS reg_date varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bank varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bankbranch
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bankactype varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bankacnum
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS micrno varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS more_accnt varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS sett_mode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS client_oth varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS contact varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS clientcatd varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ordervalue varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS introdescr varchar(200) NOT NULL DEFAULT '', ADD COLUMN
    IF NOT EXISTS reg_nse numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    reg_bse numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_bfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_cse
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_dse numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_ncdex numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_mcx numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_mf numeric(18,4) NOT NULL DEFAULT
    0, ADD COLUMN IF NOT EXISTS reg_nbfc numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_dgcx numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN
    IF NOT EXISTS reg_nmceil numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_cnfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT
    EXISTS reg_cmfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_cbfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_pms
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_icfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nmfs numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nsfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_kcfo numeric(18,4) NOT NULL
    DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_usfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS sbcode_mf varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fathernm varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS empname varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS guardian varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cntfather varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    designatn varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS state varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS commncedt
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intro_cat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intro_fath
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS tm_relatn varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS tm_relasta
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS tm_dirctnm varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS directcl varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dealmode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS familycd varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS schemecd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cust_nsecd varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cust_nsecd97a numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS cust_bsecd varchar(200) NOT NULL DEFAULT '', ADD
    COLUMN IF NOT EXISTS cbankcd_bse varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cust_nfocd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS cust_bfocd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cust_mcfocd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS cust_ucc varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS shortucc varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS showstt
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS rmcode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS srepcode varchar(200) NOT
    NULL DEFAULT '', ADD COLUMN IF NOT EXISTS collectinststt numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS swapuccmapin numeric(18,4) NOT
    NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS web_login numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS fpwdchange numeric(18,4) NOT NULL
    DEFAULT 0, ADD COLUMN IF NOT EXISTS pwdseton numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS locked numeric(18,4) NOT NULL DEFAULT 0, ADD
    COLUMN IF NOT EXISTS managercd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS stptype varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS funding varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS fundint numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    nointerest numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS econtract numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    rbipermissionno varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS printcode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    nbfc_mrgn numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS nbfc_max numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS nbfc_tt
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cm_tt varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nbfcactivedt varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nbfcsuspdt varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS fobranchid varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS fogroupid varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS annincome varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS verifydone numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS closeoutdt timestamp NULL, ADD COLUMN IF NOT EXISTS
    ispms numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS donotprint numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS dailyexp
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS pmsscheme varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS feescode varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pmsstartdt varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS clriskprofile varchar(200) NOT
    NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ignorezero numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS lshortcntrno varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS occupation varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS gender varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS provstt numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS retcheqflag numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN
    IF NOT EXISTS runningdt varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS code_occupation varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS taxstatus varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS kycstatus varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    paymentmode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS guardiannm varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    guardianpan varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nomineenm varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nomineerel
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nmfs_state varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS csc_dtl varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS figsttax numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS showbnt numeric(18,4) NOT NULL
    DEFAULT 0;
CREATE TABLE IF NOT EXISTS sh2526.dlagree (subcd varchar(20) PRIMARY KEY);
ALTER TABLE sh2526.dlagree
    ADD COLUMN IF NOT EXISTS intadd1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intadd2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS intadd3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intcity varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    intpin varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intph varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intcountry
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intidproof varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intno varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS intexpdt timestamp NULL, ADD COLUMN IF NOT EXISTS othaction varchar(200) NOT NULL DEFAULT '', ADD COLUMN
    IF NOT EXISTS regpending numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS othnotes varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS nbfc_roce numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS orgcode varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS paymode
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS isucctrade numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS disallowbk
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS pmsmodalcd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pmssegtype
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pmscustucc varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS isemail numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS issms numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS uid varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS rbipermissiondt timestamp NULL, ADD COLUMN IF NOT EXISTS nri_nro varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    relationship varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS masterpan varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS applno
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS appldt timestamp NULL, ADD COLUMN IF NOT EXISTS panflg varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS exempt varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS exemptcat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS panexemptprof varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ipvdt timestamp NULL, ADD COLUMN IF NOT EXISTS nation varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nationoth varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS compstatus varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS compstatusoth varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS resindstatus varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS resnindstatus varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS corstate varchar(200) NOT NULL DEFAULT
    '', ADD COLUMN IF NOT EXISTS corcountry varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS coraddrprof varchar(200) NOT NULL DEFAULT '', ADD
    COLUMN IF NOT EXISTS coraddrprofid varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS coraddrprofdt timestamp NULL, ADD COLUMN IF NOT EXISTS
    ispermaddr varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS permstate varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS permcountry
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS permaddrprof varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS permaddrprofid
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS permaddrprofdt timestamp NULL, ADD COLUMN IF NOT EXISTS grossincome varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS occupdtl varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS occupdtloth varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pepconn varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS docsubmdtl varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS interrefno varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS maritalstatus varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS networth varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS networthdt timestamp NULL, ADD COLUMN IF NOT EXISTS incorplace varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS othinfo varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS krarelation varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS kraexpdt timestamp NULL, ADD COLUMN IF NOT EXISTS kraverifdt timestamp NULL, ADD COLUMN IF NOT EXISTS kradescr
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nbfcfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS nbfcfocash numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ipvname varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ipvdesig varchar(200) NOT NULL DEFAULT
    '', ADD COLUMN IF NOT EXISTS ipvorg varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_city1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS c_city2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_city3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    c_pin1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_pin2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_pin3
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_state1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_state2 varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_state3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_country1 varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS c_country2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS c_country3 varchar(200) NOT NULL DEFAULT
    '', ADD COLUMN IF NOT EXISTS idproof varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS idproofoth varchar(200) NOT NULL DEFAULT '', ADD
    COLUMN IF NOT EXISTS partnernos varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS reg_csense numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF
    NOT EXISTS reg_csenfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_mxeq numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    reg_mxfo numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_ucx numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nseds
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_bmfs numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nslb numeric(18,4)
    NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nspt numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_nfocom numeric(18,4) NOT NULL
    DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_bfocom numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS reg_bfoinx numeric(18,4) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS reg_nfoinx numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS incomedt timestamp NULL, ADD COLUMN IF NOT EXISTS
    dincont1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dincont2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dincont3
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS statecity varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nbfcnotes varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mtfnotes varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS spiceexpdt timestamp NULL, ADD
    COLUMN IF NOT EXISTS agreementformno varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS plshareper numeric(18,4) NOT NULL DEFAULT 0, ADD
    COLUMN IF NOT EXISTS f_add1 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_add2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT
    EXISTS f_add3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_city varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_pin
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_state varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_country varchar(200)
    NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_resphone varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_resfax varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS f_offphone varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS f_offfax varchar(200) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS f_mobile varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS modeofac varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS jholdname2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS jholdname3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    jholdpan2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS jholdpan3 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS emailact
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS emailactdt timestamp NULL, ADD COLUMN IF NOT EXISTS nomineeadd1 varchar(200) NOT NULL
    DEFAULT '', ADD COLUMN IF NOT EXISTS nomineeadd2 varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nomineecity varchar(200) NOT NULL DEFAULT
    '', ADD COLUMN IF NOT EXISTS nomineepin varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nomineephone varchar(200) NOT NULL DEFAULT '', ADD
    COLUMN IF NOT EXISTS nomineepan varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nomineeadhar varchar(200) NOT NULL DEFAULT '', ADD COLUMN
    IF NOT EXISTS nomineeemail varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS orderfileformat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS ischrgsms numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS kyccd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS
    guardkyccd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS jhld2kyccd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS jhld3kyccd
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cont1kyccd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cont2kyccd
    varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cont3kyccd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mailverification
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS physicalverification numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS excludep5
    numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS leadcd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS fatkaletdt timestamp
    NULL, ADD COLUMN IF NOT EXISTS gstin varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS gstregdt timestamp NULL, ADD COLUMN IF NOT EXISTS
    ldonotbackcaltaxableval numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS pmsdivtarget numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT
    EXISTS cust_cdscd varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mindeposit_debit numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT
    EXISTS netbrkgrndtype varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nameonpan varchar(200) NOT NULL DEFAULT '';
ALTER TABLE sh2526.mailmast
    ADD COLUMN IF NOT EXISTS iddescr varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cc1stat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF
    NOT EXISTS cc2stat varchar(200) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS automatic numeric(18,4) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS
    regpending numeric(18,4) NOT NULL DEFAULT 0;
-- RTRIM of a date column (DLMAST.BIRTH_DATE is a date here) gives its yyyy-mm-dd text, as T-SQL converts it.
-- The new bank account, nominee, demat account and authorised representative of a request (the step pages
-- BankDetails, Nomination, DematAccount, AuthorizedRepresentative; eSign reads them), and the DPs by DP id.
CREATE TABLE IF NOT EXISTS sh2526.rekyc_banks (
    requestid integer NOT NULL, type varchar(10) NOT NULL DEFAULT 'Primary', bankcd varchar(10) NOT NULL DEFAULT '',
    bank varchar(100) NOT NULL DEFAULT '', rtgs varchar(11) NOT NULL DEFAULT '', micr varchar(9) NOT NULL DEFAULT '',
    acname varchar(100) NOT NULL DEFAULT '', acno varchar(30) NOT NULL DEFAULT '', actype varchar(20) NOT NULL DEFAULT '',
    verification varchar(50) NOT NULL DEFAULT '', verificationfilename varchar(200) NOT NULL DEFAULT '',
    verificationfilecontent text NOT NULL DEFAULT '', PRIMARY KEY (requestid, type));
CREATE TABLE IF NOT EXISTS sh2526.rekyc_nominees (
    requestid integer NOT NULL, nomineeno varchar(2) NOT NULL, optout tbit NOT NULL DEFAULT 0, prefix varchar(10) NOT NULL DEFAULT '',
    descr varchar(100) NOT NULL DEFAULT '', relation varchar(50) NOT NULL DEFAULT '', "percent" numeric(6,2) NOT NULL DEFAULT 0,
    add1 varchar(100) NOT NULL DEFAULT '', add2 varchar(100) NOT NULL DEFAULT '', add3 varchar(100) NOT NULL DEFAULT '',
    city varchar(50) NOT NULL DEFAULT '', pin varchar(10) NOT NULL DEFAULT '', state varchar(50) NOT NULL DEFAULT '',
    country varchar(50) NOT NULL DEFAULT '', mobile varchar(20) NOT NULL DEFAULT '', email varchar(100) NOT NULL DEFAULT '',
    idproof varchar(2) NOT NULL DEFAULT '', idnumber varchar(20) NOT NULL DEFAULT '', idfilename varchar(200) NOT NULL DEFAULT '',
    idfilecontent text NOT NULL DEFAULT '', isminor tbit NOT NULL DEFAULT 0, dob timestamp NOT NULL DEFAULT '1900-01-01',
    gdprefix varchar(10) NOT NULL DEFAULT '', gddescr varchar(100) NOT NULL DEFAULT '', gdrelation varchar(50) NOT NULL DEFAULT '',
    gdadd1 varchar(100) NOT NULL DEFAULT '', gdadd2 varchar(100) NOT NULL DEFAULT '', gdadd3 varchar(100) NOT NULL DEFAULT '',
    gdcity varchar(50) NOT NULL DEFAULT '', gdpin varchar(10) NOT NULL DEFAULT '', gdstate varchar(50) NOT NULL DEFAULT '',
    gdcountry varchar(50) NOT NULL DEFAULT '', gdmobile varchar(20) NOT NULL DEFAULT '', gdemail varchar(100) NOT NULL DEFAULT '',
    gdidproof varchar(2) NOT NULL DEFAULT '', gdidnumber varchar(20) NOT NULL DEFAULT '', gdidfilename varchar(200) NOT NULL DEFAULT '',
    gdidfilecontent text NOT NULL DEFAULT '', PRIMARY KEY (requestid, nomineeno));
CREATE TABLE IF NOT EXISTS sh2526.rekyc_dp (
    requestid integer NOT NULL, type varchar(10) NOT NULL DEFAULT 'Primary', dpid varchar(16) NOT NULL DEFAULT '',
    clientid varchar(16) NOT NULL DEFAULT '', dpname varchar(100) NOT NULL DEFAULT '', dpstatus varchar(20) NOT NULL DEFAULT '',
    freezecode varchar(10) NOT NULL DEFAULT '', unfreezereq tbit NOT NULL DEFAULT 0, clientmasterfilename varchar(200) NOT NULL DEFAULT '',
    clientmasterfilecontent text NOT NULL DEFAULT '', PRIMARY KEY (requestid, type));
CREATE TABLE IF NOT EXISTS sh2526.rekyc_authrep (
    requestid integer NOT NULL PRIMARY KEY, name varchar(100) NOT NULL DEFAULT '', relation varchar(50) NOT NULL DEFAULT '',
    mobile varchar(20) NOT NULL DEFAULT '', email varchar(100) NOT NULL DEFAULT '', address varchar(300) NOT NULL DEFAULT '',
    kycno varchar(20) NOT NULL DEFAULT '', fatherspousename varchar(100) NOT NULL DEFAULT '', mothername varchar(100) NOT NULL DEFAULT '',
    dob timestamp NULL, gender varchar(1) NOT NULL DEFAULT '', nationality varchar(30) NOT NULL DEFAULT '',
    pan varchar(10) NOT NULL DEFAULT '', aadhaar varchar(12) NOT NULL DEFAULT '', photofilename varchar(200) NOT NULL DEFAULT '',
    photofilecontent text NOT NULL DEFAULT '', signaturefilename varchar(200) NOT NULL DEFAULT '', signaturefilecontent text NOT NULL DEFAULT '',
    panfilename varchar(200) NOT NULL DEFAULT '', panfilecontent text NOT NULL DEFAULT '', aadhaarfilename varchar(200) NOT NULL DEFAULT '',
    aadhaarfilecontent text NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.dpmast (dpcode varchar(10) PRIMARY KEY, dpid varchar(8) NOT NULL DEFAULT '', descr varchar(100) NOT NULL DEFAULT '');
-- capturePhoto (REKYCMOD flow): the request's KRA flag, its new photo and e-Aadhaar photo, its new address.
ALTER TABLE sh2526.rekycmod_requests ADD COLUMN IF NOT EXISTS iskra tbit NOT NULL DEFAULT 0;
ALTER TABLE sh2526.rekycmod_kra ADD COLUMN IF NOT EXISTS eaadhaarphotofilecontent text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS latestphotofilecontent text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS latestphotofilename varchar(200) NOT NULL DEFAULT '';
ALTER TABLE sh2526.rekycmod_address ADD COLUMN IF NOT EXISTS add1 text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS add2 text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS add3 text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS city text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pin text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS state text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS country text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cor_add1 text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cor_add2 text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cor_add3 text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cor_city text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cor_pin text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cor_state text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cor_country text NOT NULL DEFAULT '';

-- eKYC/ and ReActivation/
-- colist: the broker (co '01') whose name the eKYC pages show.
CREATE TABLE IF NOT EXISTS admin.colist (
    co     varchar(10)  NOT NULL PRIMARY KEY,
    descr  varchar(100) NOT NULL DEFAULT ''
);
-- … and its address, contacts and registrations, which eSign fills into the opening kit.
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS add1 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS add2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS add3 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS city varchar(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pin varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS statecd varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS phones varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS email varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS telefax varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS sebi_reg varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS corpweb varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS compladd1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS compladd2 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS compladd3 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS complcity varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS complpin varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ccarephone varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ccareemail varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cocin varchar(30) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS gstin varchar(20) NOT NULL DEFAULT '';
-- MsgTemplates: e-mail/HTML and SMS text by TempId (EKYC_OTP, EKYC_TERMS_FRONTPAGE …).
CREATE TABLE IF NOT EXISTS sh2526.msgtemplates (
    tempid  varchar(40) NOT NULL PRIMARY KEY,
    html    text        NOT NULL DEFAULT '',
    sms     text        NOT NULL DEFAULT ''
);
-- EXTERNALFILES: setup files kept in the database (templates, certificates, backups).
CREATE TABLE IF NOT EXISTS sh2526.externalfiles (
    id        varchar(60)  NOT NULL PRIMARY KEY,
    filename  varchar(200) NOT NULL DEFAULT '',
    filepath  varchar(250) NOT NULL DEFAULT '',
    size      integer      NOT NULL DEFAULT 0,
    contents  text         NOT NULL DEFAULT '',
    datetime  timestamp    NOT NULL DEFAULT localtimestamp
);
-- DLMAST: the clients already on the books (PAN_NO checked by PANVerification).
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS pan_no varchar(10) NOT NULL DEFAULT '';
-- BANKMAST: the branch shown beside each bank that an IFSC finds (eKYC/addBank).
ALTER TABLE sh2526.bankmast ADD COLUMN IF NOT EXISTS branch varchar(100) NOT NULL DEFAULT '';
-- SEBI_DEBARRED: the SEBI list of debarred PANs (CommonFunctions.isPanBanned).
CREATE TABLE IF NOT EXISTS sh2526.sebi_debarred (
    pan        varchar(10)  NOT NULL PRIMARY KEY,
    status     varchar(30)  NOT NULL DEFAULT '',
    orderdate  varchar(30)  NOT NULL DEFAULT '',
    period     varchar(60)  NOT NULL DEFAULT '',
    remarks    text         NOT NULL DEFAULT ''
);
-- APICALLSLOG (CommonFunctions.SaveApiCallsLog; same layout as the one above)
-- (Admin/RequestLogs, Mobile/LiveTradesService, CommonFunctions.SaveApiCallsLog)
-- the web request log (Admin/RequestLogs lists it, NSDL_MPI/Success writes to it)
CREATE TABLE IF NOT EXISTS admin.wwrequestlog (
    id serial PRIMARY KEY,
    time timestamp,
    reqid varchar(100) DEFAULT '',
    script varchar(500) DEFAULT '',
    remoteaddr varchar(100) DEFAULT '',
    browser varchar(500) DEFAULT '',
    reqdata text DEFAULT '',
    error varchar(10) DEFAULT '',
    duration numeric(14,3) DEFAULT 0,
    memused numeric(14,0) DEFAULT 0
);
-- leads (LeadManagement/LeadStatus): statuses, their log, the users who log, the dropdown master
CREATE TABLE IF NOT EXISTS admin.bd (descr varchar(60) PRIMARY KEY, status varchar(100) DEFAULT '');
CREATE TABLE IF NOT EXISTS admin.bd_status_lw (id serial PRIMARY KEY, lwdate timestamp, bd_num varchar(20), status varchar(100), remarks text DEFAULT '', user_id varchar(20) DEFAULT '');
CREATE TABLE IF NOT EXISTS admin.users (user_id varchar(20) PRIMARY KEY, name varchar(100) DEFAULT '');
CREATE TABLE IF NOT EXISTS admin.dropdownmaster (name varchar(60), text varchar(100), value varchar(60));
-- EKYC_REQUESTS: one row per account-opening request; step is the wizard's progress.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_requests (
    ekycid                     integer GENERATED BY DEFAULT AS IDENTITY,
    date                       timestamp    NOT NULL DEFAULT localtimestamp,
    mobile                     varchar(100) NOT NULL DEFAULT '',
    mobilestat                 varchar(100) NOT NULL DEFAULT '',
    mobileotp                  varchar(100) NOT NULL DEFAULT '',
    step                       varchar(100) NOT NULL DEFAULT '',
    rejectstep                 varchar(100) NOT NULL DEFAULT '',
    status                     varchar(2)   NOT NULL DEFAULT '0',
    rejectreason               varchar(100) NOT NULL DEFAULT '',
    firstname                  varchar(100) NOT NULL DEFAULT '',
    middlename                 varchar(100) NOT NULL DEFAULT '',
    lastname                   varchar(100) NOT NULL DEFAULT '',
    email                      varchar(100) NOT NULL DEFAULT '',
    emailstat                  varchar(100) NOT NULL DEFAULT '',
    emailotp                   varchar(100) NOT NULL DEFAULT '',
    pan                        varchar(100) NOT NULL DEFAULT '',
    fetchdatafrom              varchar(100) NOT NULL DEFAULT '',
    aadhaar                    varchar(100) NOT NULL DEFAULT '',
    gender                     varchar(100) NOT NULL DEFAULT '',
    maritalstatus              varchar(100) NOT NULL DEFAULT '',
    fatherfirstname            varchar(100) NOT NULL DEFAULT '',
    fathermiddlename           varchar(100) NOT NULL DEFAULT '',
    fatherlastname             varchar(100) NOT NULL DEFAULT '',
    motherfirstname            varchar(100) NOT NULL DEFAULT '',
    mothermiddlename           varchar(100) NOT NULL DEFAULT '',
    motherlastname             varchar(100) NOT NULL DEFAULT '',
    introducertype             varchar(100) NOT NULL DEFAULT '',
    introducercode             varchar(100) NOT NULL DEFAULT '',
    annualincome               varchar(100) NOT NULL DEFAULT '',
    occupation                 varchar(100) NOT NULL DEFAULT '',
    fatcastatus                tbit         NOT NULL DEFAULT 0,
    nationality                varchar(100) NOT NULL DEFAULT '',
    countryofbirth             varchar(100) NOT NULL DEFAULT '',
    placeofbirth               varchar(100) NOT NULL DEFAULT '',
    taxrescountry              varchar(100) NOT NULL DEFAULT '',
    taxresothcountry           tbit         NOT NULL DEFAULT 0,
    taxrestin                  varchar(100) NOT NULL DEFAULT '',
    poltexposed                tbit         NOT NULL DEFAULT 0,
    actiontakenbysebi          varchar(100) NOT NULL DEFAULT '',
    actionbysebiexplain        varchar(100) NOT NULL DEFAULT '',
    relativehavingaccount      varchar(100) NOT NULL DEFAULT '',
    relativename               varchar(100) NOT NULL DEFAULT '',
    relativerelationship       varchar(100) NOT NULL DEFAULT '',
    relativeucc                varchar(100) NOT NULL DEFAULT '',
    borrowedfundssources       varchar(100) NOT NULL DEFAULT '',
    borrowedfundsamount        numeric(18,2) NOT NULL DEFAULT 0,
    investfundsfrom            varchar(100) NOT NULL DEFAULT '',
    tradingexperience          varchar(100) NOT NULL DEFAULT '',
    acntstmntreq               varchar(100) NOT NULL DEFAULT '',
    settlementsrunacnt         varchar(100) NOT NULL DEFAULT '',
    annualreportflag           varchar(100) NOT NULL DEFAULT '',
    ddpi                       tbit         NOT NULL DEFAULT 0,
    dpautomaticcredit          varchar(100) NOT NULL DEFAULT '',
    dpdividendintrstdirect     varchar(100) NOT NULL DEFAULT '',
    dpelectholdstmnt           varchar(100) NOT NULL DEFAULT '',
    dpinstructpledge           varchar(100) NOT NULL DEFAULT '',
    dpshareemailrta            varchar(100) NOT NULL DEFAULT '',
    brokeragescheme            varchar(100) NOT NULL DEFAULT '',
    birthdate                  timestamp    NOT NULL DEFAULT '1900-01-01',
    panverified                tbit         NOT NULL DEFAULT 0,
    PRIMARY KEY (ekycid)
);
-- the applicant's title (Mr / Ms …), filled into the opening kit by eSign
ALTER TABLE sh2526.ekyc_requests ADD COLUMN IF NOT EXISTS title varchar(10) NOT NULL DEFAULT '';
-- where and when the applicant generated the opening kit (the browser's location, eSign)
ALTER TABLE sh2526.ekyc_requests ADD COLUMN IF NOT EXISTS timestamp varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS latitude varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS longitude varchar(100) NOT NULL DEFAULT '';

-- EKYC_SEGMENTS: the segments chosen in selectSegments.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_segments (
    ekycid                     integer      NOT NULL,
    equity                     tbit         NOT NULL DEFAULT 0,
    derivative                 tbit         NOT NULL DEFAULT 0,
    currency                   tbit         NOT NULL DEFAULT 0,
    commodity                  tbit         NOT NULL DEFAULT 0,
    mf                         tbit         NOT NULL DEFAULT 0,
    slb                        tbit         NOT NULL DEFAULT 0,
    PRIMARY KEY (ekycid)
);
-- the day's trades (Mobile/LiveTradesService)
CREATE TABLE IF NOT EXISTS sh2526.itc (
    itemcd varchar(20) PRIMARY KEY, descr varchar(200) DEFAULT '', nse_itemcd varchar(50) DEFAULT '', nse_series varchar(10) DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.liveitc (
    itemcd varchar(20) PRIMARY KEY, descr varchar(200) DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.livetrades (
    id serial PRIMARY KEY, co varchar(10), subcd varchar(20), ordno varchar(50), itemcd varchar(20),
    trdt timestamp, trdtime varchar(20), qty numeric(14,0), act_rate numeric(14,4)
);
CREATE TABLE IF NOT EXISTS sh2526.trfile (
    id serial PRIMARY KEY, co varchar(10), subcd varchar(20), ordno varchar(50), itemcd varchar(20),
    trdt timestamp, qty numeric(14,0), rate numeric(14,4)
);
-- margin pledge (NSDL_MPI, CDSLMPI): depositories, pool accounts, the client's demat, holdings, prices, pledges
CREATE TABLE IF NOT EXISTS sh2526.dpmast (dpcode varchar(10) PRIMARY KEY);
ALTER TABLE sh2526.dpmast ADD COLUMN IF NOT EXISTS dpid varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.dpacmast (
    dpcode varchar(10) NOT NULL, clientid varchar(16) NOT NULL, clientname varchar(100) NOT NULL DEFAULT '',
    type varchar(30) NOT NULL DEFAULT '', inactive tbit NOT NULL DEFAULT 0, code varchar(20) NOT NULL DEFAULT '', PRIMARY KEY (dpcode, clientid)
);
CREATE TABLE IF NOT EXISTS sh2526.cdmast (subcd varchar(20) NOT NULL, clientid varchar(16) NOT NULL, PRIMARY KEY (subcd, clientid));
ALTER TABLE sh2526.cdmast ADD COLUMN IF NOT EXISTS dpcode varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS poa_recvd varchar(10) NOT NULL DEFAULT '';
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS dpcode varchar(10) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.hold (
    co varchar(10) NOT NULL, holddate timestamp NOT NULL, benacnum varchar(16) NOT NULL, isincd varchar(12) NOT NULL,
    balance numeric(18,3) NOT NULL DEFAULT 0, locinbal numeric(18,3) NOT NULL DEFAULT 0, pldgbal numeric(18,3) NOT NULL DEFAULT 0,
    ermbal numeric(18,3) NOT NULL DEFAULT 0, bllock varchar(2) NOT NULL DEFAULT 'F', bentype varchar(4) NOT NULL DEFAULT '11'
);
CREATE TABLE IF NOT EXISTS sh2526.pledgebatch (
    id serial PRIMARY KEY, bo_batch varchar(50) DEFAULT '', typeofpldg varchar(20) DEFAULT '', pldgstatus varchar(20) DEFAULT '',
    type varchar(10) DEFAULT '', slipdt timestamp, code varchar(20) DEFAULT '', subcd varchar(20) DEFAULT '', dpcode varchar(10) DEFAULT '',
    clientid varchar(16) DEFAULT '', itemcd varchar(20) DEFAULT '', isincd varchar(12) DEFAULT '', qty numeric(18,3) DEFAULT 0,
    ref varchar(50) DEFAULT '', remarks varchar(100) DEFAULT '', pledgsegid varchar(10) DEFAULT '', cmid varchar(20) DEFAULT '',
    tmid varchar(20) DEFAULT '', intrefno varchar(50) DEFAULT '', add_user varchar(20) DEFAULT '', add_application varchar(100) DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.dpprice (isincd varchar(12) NOT NULL, actdate timestamp NOT NULL, rate numeric(18,4) NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS sh2526.isinlist (isincd varchar(12) PRIMARY KEY, compname varchar(100) NOT NULL DEFAULT '', isinshort varchar(60) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.isinmast (isincd varchar(12) PRIMARY KEY, itemcd varchar(20) NOT NULL DEFAULT '');
-- the year database's serials (pledge references PLDGINIT_<year>, PLEDGE …: USE [year db] EXEC dbo.GetNewSerial), kept with the admin ones
CREATE OR REPLACE FUNCTION sh2526.getnewserial(cserialkey text, nautoincrement integer DEFAULT 1, INOUT nreturnserial integer DEFAULT NULL)
LANGUAGE sql AS $$ SELECT admin.getnewserial(cserialkey, nautoincrement) $$;
-- payment gateways per segment (RazorPay Order/OrderNew/Charge/webhooks) and the client's Razorpay ids (DLAGREE2)
CREATE TABLE IF NOT EXISTS sh2526.m_atomsetup (co varchar(10) PRIMARY KEY, segment varchar(30) NOT NULL DEFAULT '', productid varchar(30) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.dlagree2 (subcd varchar(20) PRIMARY KEY);
ALTER TABLE sh2526.dlagree2 ADD COLUMN IF NOT EXISTS rpay_virtualacid varchar(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS rpay_virtualacno varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS rpay_customerid varchar(50) NOT NULL DEFAULT '';
-- the broker's own bank accounts (RazorPay/OrderNew shows the collection account; TalmeDex shSegmentBanks, HDFC)
CREATE TABLE IF NOT EXISTS sh2526.mastmsfile (
    tt varchar(10) NOT NULL DEFAULT '', descr varchar(100) NOT NULL DEFAULT '', acno varchar(30) NOT NULL DEFAULT '', vacno varchar(30) NOT NULL DEFAULT '',
    bankcd varchar(10) NOT NULL DEFAULT '', accttype varchar(30) NOT NULL DEFAULT '', exchange varchar(30) NOT NULL DEFAULT '',
    lwebdallow tbit NOT NULL DEFAULT 0, closeddt varchar(10) NOT NULL DEFAULT ''
);
-- Key data pointing the outside services at their stand-ins on 127.0.0.1 (stubs/Services, started by
-- run.sh): the SMTP server of ssMail/ssGenerateMail, the SMS gateway URL template of ssSMS, NSDL PAN
-- verification v4, the AMFI and NSE sites; the accounts are the ones the stand-ins know (stubs/Services/data).
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('SCH_MAIL_MAILHOST', '127.0.0.1', 'SMTP server (stand-in)'),
    ('SCH_MAIL_MAILPORT', '2525', 'SMTP port'),
    ('SCH_MAIL_ENABLESSL', 'false', 'SMTP over TLS'),
    ('SCH_MAIL_USERNAME', 'mailer@example.com', 'SMTP user'),
    ('SCH_MAIL_PASSWORD', 'mail-pass', 'SMTP password'),
    ('SCH_MAIL_SENDERNAME', 'Back end', 'mail sender name'),
    ('SCH_MAIL_SENDEREMAIL', 'mailer@example.com', 'mail sender address'),
    ('SCH_SMS_SMSURL', 'http://127.0.0.1:8090/api/sendmsg?user=<<cUserID>>&pass=<<cPassword>>&to=<<cPhoneNumber>>&msg=<<cMessage>>&dlt=<<cDltContentId>>', 'SMS gateway URL template'),
    ('SCH_SMS_USERID', 'smsuser', 'SMS gateway user'),
    ('SCH_SMS_PASSWORD', 'sms pass&1', 'SMS gateway password'),
    ('NSDL_PAN_URL', 'http://127.0.0.1:8091/TIN/PanInquiryAPIBackEnd', 'NSDL PAN verification v4'),
    ('NSDL_PAN_USERID', 'V0123456', 'NSDL PAN verification user'),
    ('AMFI_URL', 'http://127.0.0.1:8092', 'AMFI site (members page)'),
    ('AMFI_PORTAL_URL', 'http://127.0.0.1:8092', 'AMFI portal (scheme download)'),
    ('NSE_URL', 'http://127.0.0.1:8093', 'NSE site (mutual-fund schemes)'),
    ('TORRIREL_CLOUD_URL', 'http://127.0.0.1:8111/', 'TorriRel cloud (eSign / DigiLocker gateway, stand-in)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- The TorriRel cloud's Aadhaar masking (CommonFunctions.maskingAadhaarNumberWithTorriRelCloud; its Bearer key is
-- TORRIREL_REPORTSERVER_KEY, below).
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('AADHAARMASK_URL', 'http://127.0.0.1:8111/ekyc/api/maskAadhaar', 'TorriRel cloud Aadhaar masking (stand-in)'),
    ('AADHAARMASK_MODE', '1', 'mask uploaded Aadhaar copies through the TorriRel cloud')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- Cashfree bank-account verification, the DND scrub and mobile circle APIs, the WhatsApp Graph API.
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('CASHFBNKVERIF_URL', 'http://127.0.0.1:8094', 'Cashfree bank-account verification (stand-in host)'),
    ('CASHFBNKVERIF_UAT', 'Y', 'Cashfree sandbox'),
    ('CASHFBNKVERIF_CLIENTID', 'CF-TRY-CLIENT', 'Cashfree client id'),
    ('CASHFBNKVERIF_SECRET', 'cf-try-secret', 'Cashfree client secret'),
    ('DND_URL', 'http://127.0.0.1:8095/dnd/api', 'DND scrub API'),
    ('DND_APIKEY', 'dnd-try-key', 'DND scrub API key'),
    ('CIRCLE_URL', 'http://127.0.0.1:8096/v1/Accounts/<<sid>>/Numbers/', 'mobile circle API'),
    ('CIRCLE_SID', 'trysid', 'mobile circle account SID'),
    ('CIRCLE_TOKEN', 'try-circle-token', 'mobile circle token'),
    ('WHATSAPP_GRAPH_URL', 'http://127.0.0.1:8097', 'WhatsApp Graph API host (stand-in)'),
    ('WHATSAPP_PHONE_NUMBER_ID', '100200300400500', 'WhatsApp phone number id'),
    ('WHATSAPP_ACCESSTOKEN', 'wa-try-token', 'WhatsApp access token')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- the password of the test certificate that services.sh makes for the NSDL PAN verification caller
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('NSDL_CERT_PWD', 'nsdl-try-pfx', 'NSDL PAN verification: password of the signing certificate (PFX)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- the CVL KRA stand-in's AES keys of user TRYBROKER01 (stubs/Services/data/cvlkra-users.txt), which CommonRestAPI
-- encrypts CVL KRA calls with (encrDecrCVLKRA / encDecCvlKraNew)
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('CVL_KRA_AESKEY', 'wbVTXwn2jzzPbMjX7yNNw32o37JiETvZekZsm09HmRY=', 'CVL KRA: AES key (base64)'),
    ('CVL_KRA_NEW_AESKEY', 'PkoJz2vVAPHbG41MO0leIknbS7ln1p3J_aAbNKYWK3E', 'CVL KRA new API: AES key (base64url)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- DigiLocker (ssDigiLocker through digiLockerConnect.aspx, DIGLOCKER_MODE not 1): its host and this back end's client
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('DIGILOCKER_URL', 'http://127.0.0.1:8104', 'DigiLocker host (stand-in)'),
    ('DIGLOCKER_CLIENT_ID', 'DLTRYCLIENT01', 'DigiLocker client id'),
    ('DIGLOCKER_SECRET_KEY', 'dl-try-secret', 'DigiLocker client secret')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- the back office's report server (stubs/Services ReportServer; reached at RootUrl/*.api through nginx): its key
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('TORRIREL_REPORTSERVER_KEY', 'rs-try-key', 'report server key (stand-in)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- the exchanges' UCC APIs (stubs/Services Ucc; the back office names the endpoint in the GenericRestAPI relay): MCX's
-- AES-GCM key and BSE's public key for the checksum
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('MCX_UCI_CLIENTUPLOAD_AESGSM', '9Wdanh6VjVvluFdCzNAV9B3Qb6GCC21t', 'MCX UCC API AES-GCM key (stand-in)'),
    ('BSE_UCI_CLIENTUPLOAD_PUBLICKEY', '-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAv2p4FNriANGY0OqQnZUK
2ELx/HATFBJiJFpLAV87jwxbtgqASSF7nZ+1j4thC2MW6hsqzvrk54fzMfWYIIiF
4w04cNIa17QxmbW3NMK5i88quT6AvK07viGM/BCgib/d/P+AgXp6Jmt+vurpnoQM
X5iaUVB1U9fgXJaTcs2mNC8ofI5wM3J92Vlfv5Gupugyp27FBNK3x8LayJpGBP9S
PrrDSaFFd70uFj4vCNwECgD9Gmc0rXlCwVfoN+1iCQvwc76Z7nTVNXLD+fxkLHWf
8JwLGAFP/ERzsgPXe/8raqJgX/HeS+M+D35TBOtAlzJfKUTfNJsG+sxv5LWgO5Z2
0QIDAQAB
-----END PUBLIC KEY-----', 'BSE UCC API public key (stand-in)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- 63 moons ODIN FT (UserCreation SOAP service, silent-login session check) and Symphony's token check (stubs/Services OdinWcf.cs, Symphony.cs);
-- the API key of the back office's silent-session register that both then call (stubs/Services BackOffice.cs reads it here too).
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('API_SILENTSESSION_APIKEY', 'silent-try-key', 'back office silent-session register API key'),
    ('FTODIN_USERCREATIONURL', 'http://127.0.0.1:8113/UserCreation.svc', 'ODIN FT UserCreation service (stand-in)'),
    ('API_FTODINID_USERID', 'FTTRYADMIN', 'ODIN FT user id'),
    ('API_FTODINID_PASSWORD', 'odin-try-pass', 'ODIN FT password'),
    ('API_FT_SILENT_VALIDATION_URL', 'http://127.0.0.1:8113/SilentLoginValidation', '63 moons silent-login session check (stand-in)'),
    ('API_SYMPHONY_SILENT_VERIFY_URL', 'http://127.0.0.1:8114/auth/verifytoken', 'Symphony silent-login token check (stand-in)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- the back office's domain, where ResponseHandler sends the CCAvenue reply (/shrdbms/html/WebFundTransferResponse.swcx,
-- which nginx.conf passes to stubs/Services BackOffice.cs)
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('HDFC_REGISTERED_DOMAIN', 'http://127.0.0.1:8080', 'back office domain (CCAvenue reply)')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- Protean (NSDL) eSign: where ReKYC/pdfEsign posts the request XML, and the ASP id the stand-in knows.
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('NSDL_ESIGN_URL', 'http://127.0.0.1:8105/nsdl-esp/authenticate/esign-doc/', 'Protean eSign (stand-in)'),
    ('NSDL_ESIGN_ASPID', 'TRYASP001', 'Protean eSign ASP id')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- NSE's NMF II mutual-fund services (the dalteLio clients of 001; stubs/Services NmfII.cs, broker of data/nmfii-brokers.txt).
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('NMFII_URL', 'http://127.0.0.1:8106/', 'NMF II services (stand-in)'),
    ('NMFII_BROKERCD', 'ARN-TRY01', 'NMF II broker code'),
    ('NMFII_APPID', 'NMFTRYAPP01', 'NMF II application id'),
    ('NMFII_PWD', 'nmf-try-pass', 'NMF II password')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;

-- ssGenerateMail (GenerateMail / GenerateInstantMail) and ssDigitMail: the mail queue and its attachments.
CREATE TABLE IF NOT EXISTS mail.ssmail2 (
    slno        serial        PRIMARY KEY,
    id          varchar(30)   NOT NULL DEFAULT '',
    idtype      varchar(20)   NOT NULL DEFAULT '',
    idname      varchar(100)  NOT NULL DEFAULT '',
    report      tbit          NOT NULL DEFAULT 0,
    reportcat   varchar(30)   NOT NULL DEFAULT '',
    date        timestamp     NOT NULL DEFAULT localtimestamp,
    "to"        text          NOT NULL DEFAULT '',
    cc          text          NOT NULL DEFAULT '',
    subject     varchar(500)  NOT NULL DEFAULT '',
    bodytext    text          NOT NULL DEFAULT '',
    "user"      varchar(30)   NOT NULL DEFAULT '',
    userrole    integer       NOT NULL DEFAULT 0,
    sentdate    timestamp,
    senttime    timestamp,
    signed      tbit          NOT NULL DEFAULT 0,
    metadata    text          NOT NULL DEFAULT '',
    statuscode  varchar(10)   NOT NULL DEFAULT '',
    sender      varchar(100)  NOT NULL DEFAULT '',
    sendermail  varchar(100)  NOT NULL DEFAULT '',
    priority    integer       NOT NULL DEFAULT 0,
    verifyby    varchar(30)   NOT NULL DEFAULT '',
    message     text          NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS mail.ssmail2_attachment (
    attachid    serial        PRIMARY KEY,
    slno        integer       NOT NULL,
    embedded    tbit          NOT NULL DEFAULT 0,
    signtype    varchar(10)   NOT NULL DEFAULT '',
    filename    varchar(260)  NOT NULL DEFAULT '',
    contents    text          NOT NULL DEFAULT ''
);

-- margin-pledge (MPI) requests sent to NSDL / CDSL and their answers (NSDL_MPI/*, CDSLMPI/*)
CREATE TABLE IF NOT EXISTS sh2526.mpiapiorders (
    id serial PRIMARY KEY,
    requestreference varchar(50) DEFAULT '', subcd varchar(20) DEFAULT '', transactiontype varchar(20) DEFAULT '',
    requestor varchar(100) DEFAULT '', requestorid varchar(50) DEFAULT '', channel varchar(20) DEFAULT '',
    requesttime varchar(50) DEFAULT '', digitalsignature text DEFAULT '', brokerorderno varchar(50) DEFAULT '',
    exchange varchar(20) DEFAULT '', segment varchar(20) DEFAULT '', numofsecurities varchar(10) DEFAULT '', secdtls text DEFAULT '',
    pledgordpid varchar(20) DEFAULT '', pledgordpcode varchar(20) DEFAULT '', pledgorclientid varchar(20) DEFAULT '', pledgorucc varchar(20) DEFAULT '',
    pledgeedpid varchar(20) DEFAULT '', pledgeedpcode varchar(20) DEFAULT '', pledgeeclientid varchar(20) DEFAULT '',
    tmid varchar(20) DEFAULT '', cmid varchar(20) DEFAULT '', execdt varchar(30) DEFAULT '', sessionid varchar(100) DEFAULT '',
    signdata text DEFAULT '', status tbit NOT NULL DEFAULT 0, transactionrefno varchar(50) DEFAULT '', jtransresp text DEFAULT ''
);
-- the pledge pages keep the server time with its milliseconds (23 characters)
ALTER TABLE sh2526.mpiapiorders ALTER COLUMN execdt TYPE varchar(30);

-- the segments' DP ids and inactive flag (CDSLMPI/response, pledgeSetup)
CREATE TABLE IF NOT EXISTS admin.colist (
    co varchar(10) PRIMARY KEY, descr varchar(100) NOT NULL DEFAULT '', system varchar(10) NOT NULL DEFAULT ''
);
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS inactive tbit NOT NULL DEFAULT 0;
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS dpid varchar(20) NOT NULL DEFAULT '';

-- EKYC_Address: permanent and correspondence address (aadhaarKYC, manuallyProcessing).
CREATE TABLE IF NOT EXISTS sh2526.ekyc_address (
    ekycid                     integer      NOT NULL,
    add1                       varchar(200) NOT NULL DEFAULT '',
    add2                       varchar(200) NOT NULL DEFAULT '',
    add3                       varchar(200) NOT NULL DEFAULT '',
    city                       varchar(200) NOT NULL DEFAULT '',
    state                      varchar(200) NOT NULL DEFAULT '',
    country                    varchar(200) NOT NULL DEFAULT '',
    pin                        varchar(200) NOT NULL DEFAULT '',
    cor_add1                   varchar(200) NOT NULL DEFAULT '',
    cor_add2                   varchar(200) NOT NULL DEFAULT '',
    cor_add3                   varchar(200) NOT NULL DEFAULT '',
    cor_city                   varchar(200) NOT NULL DEFAULT '',
    cor_state                  varchar(200) NOT NULL DEFAULT '',
    cor_country                varchar(200) NOT NULL DEFAULT '',
    cor_pin                    varchar(200) NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid)
);

-- EKYC_documents: the files of the request (photo, PAN, Aadhaar, signature, income proof); contents as Encoding.Default strings.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_documents (
    ekycid                     integer      NOT NULL,
    photofilename              varchar(200) NOT NULL DEFAULT '',
    photofilecontent           text         NOT NULL DEFAULT '',
    capturephotofilename       varchar(200) NOT NULL DEFAULT '',
    capturephotofilecontent    text         NOT NULL DEFAULT '',
    panfilename                varchar(200) NOT NULL DEFAULT '',
    panfilecontent             text         NOT NULL DEFAULT '',
    epanfilename               varchar(200) NOT NULL DEFAULT '',
    epanfilecontent            text         NOT NULL DEFAULT '',
    eaadhaarfilename           varchar(200) NOT NULL DEFAULT '',
    eaadhaarfilecontent        text         NOT NULL DEFAULT '',
    aadhaarfilename            varchar(200) NOT NULL DEFAULT '',
    aadhaarfilecontent         text         NOT NULL DEFAULT '',
    signaturefilename          varchar(200) NOT NULL DEFAULT '',
    signaturefilecontent       text         NOT NULL DEFAULT '',
    incomeprffilename          varchar(200) NOT NULL DEFAULT '',
    incomeprffilecontent       text         NOT NULL DEFAULT '',
    incomeprffile2name         varchar(200) NOT NULL DEFAULT '',
    incomeprffile2content      text         NOT NULL DEFAULT '',
    incomeprf                  varchar(100) NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid)
);

-- EKYC_Banks: the bank account and how it was verified.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_banks (
    ekycid                     integer      NOT NULL,
    bankcd                     varchar(100) NOT NULL DEFAULT '',
    bank                       varchar(100) NOT NULL DEFAULT '',
    acno                       varchar(100) NOT NULL DEFAULT '',
    acname                     varchar(100) NOT NULL DEFAULT '',
    micr                       varchar(100) NOT NULL DEFAULT '',
    rtgs                       varchar(100) NOT NULL DEFAULT '',
    verification               varchar(100) NOT NULL DEFAULT '',
    verificationfilename       varchar(100) NOT NULL DEFAULT '',
    apisuccess                 tbit         NOT NULL DEFAULT 0,
    apivalidation              tbit         NOT NULL DEFAULT 0,
    verificationfilecontent    text         NOT NULL DEFAULT '',
    apiresponse                text         NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid)
);

-- EKYC_Nominees: up to three nominees (nomineeNo 1..3), or one opt-out row.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_nominees (
    ekycid                     integer      NOT NULL,
    nomineeno                  integer      NOT NULL DEFAULT 1,
    percent                    numeric(6,2) NOT NULL DEFAULT 0,
    dob                        timestamp    NOT NULL DEFAULT '1900-01-01',
    isminor                    tbit         NOT NULL DEFAULT 0,
    optout                     tbit         NOT NULL DEFAULT 0,
    prefix                     varchar(200) NOT NULL DEFAULT '',
    descr                      varchar(200) NOT NULL DEFAULT '',
    relation                   varchar(200) NOT NULL DEFAULT '',
    add1                       varchar(200) NOT NULL DEFAULT '',
    add2                       varchar(200) NOT NULL DEFAULT '',
    add3                       varchar(200) NOT NULL DEFAULT '',
    city                       varchar(200) NOT NULL DEFAULT '',
    state                      varchar(200) NOT NULL DEFAULT '',
    country                    varchar(200) NOT NULL DEFAULT '',
    pin                        varchar(200) NOT NULL DEFAULT '',
    mobile                     varchar(200) NOT NULL DEFAULT '',
    email                      varchar(200) NOT NULL DEFAULT '',
    idproof                    varchar(200) NOT NULL DEFAULT '',
    idnumber                   varchar(200) NOT NULL DEFAULT '',
    idfilename                 varchar(200) NOT NULL DEFAULT '',
    gdprefix                   varchar(200) NOT NULL DEFAULT '',
    gddescr                    varchar(200) NOT NULL DEFAULT '',
    gdrelation                 varchar(200) NOT NULL DEFAULT '',
    gdadd1                     varchar(200) NOT NULL DEFAULT '',
    gdadd2                     varchar(200) NOT NULL DEFAULT '',
    gdadd3                     varchar(200) NOT NULL DEFAULT '',
    gdcity                     varchar(200) NOT NULL DEFAULT '',
    gdstate                    varchar(200) NOT NULL DEFAULT '',
    gdcountry                  varchar(200) NOT NULL DEFAULT '',
    gdpin                      varchar(200) NOT NULL DEFAULT '',
    gdmobile                   varchar(200) NOT NULL DEFAULT '',
    gdemail                    varchar(200) NOT NULL DEFAULT '',
    gdidproof                  varchar(200) NOT NULL DEFAULT '',
    gdidnumber                 varchar(200) NOT NULL DEFAULT '',
    gdidfilename               varchar(200) NOT NULL DEFAULT '',
    idfilecontent              text         NOT NULL DEFAULT '',
    gdidfilecontent            text         NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid, nomineeno)
);

-- EKYC_DP: the demat account to open (type Open) or the existing one (type Existing).
CREATE TABLE IF NOT EXISTS sh2526.ekyc_dp (
    ekycid                     integer      NOT NULL,
    type                       varchar(20)  NOT NULL DEFAULT '',
    depository                 varchar(100) NOT NULL DEFAULT '',
    dpid                       varchar(100) NOT NULL DEFAULT '',
    dpname                     varchar(100) NOT NULL DEFAULT '',
    clientid                   varchar(100) NOT NULL DEFAULT '',
    dptariffscheme             varchar(100) NOT NULL DEFAULT '',
    clientmasterfilename       varchar(100) NOT NULL DEFAULT '',
    clientmasterfilecontent    text         NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid, type)
);

-- EKYC_IPV: the in-person-verification code and video.
CREATE TABLE IF NOT EXISTS sh2526.ekyc_ipv (
    ekycid                     integer      NOT NULL,
    date                       timestamp    NOT NULL DEFAULT localtimestamp,
    ipvcode                    varchar(100) NOT NULL DEFAULT '',
    latitude                   varchar(100) NOT NULL DEFAULT '',
    longitude                  varchar(100) NOT NULL DEFAULT '',
    timestamp                  varchar(100) NOT NULL DEFAULT '',
    videofilename              varchar(100) NOT NULL DEFAULT '',
    videofilecontent           text         NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid)
);

-- EKYC_AUTHREP: the authorised representative (NAME 'Skip' when none).
CREATE TABLE IF NOT EXISTS sh2526.ekyc_authrep (
    ekycid                     integer      NOT NULL,
    name                       varchar(200) NOT NULL DEFAULT '',
    kycno                      varchar(200) NOT NULL DEFAULT '',
    relation                   varchar(200) NOT NULL DEFAULT '',
    fatherspousename           varchar(200) NOT NULL DEFAULT '',
    mothername                 varchar(200) NOT NULL DEFAULT '',
    gender                     varchar(200) NOT NULL DEFAULT '',
    nationality                varchar(200) NOT NULL DEFAULT '',
    address                    varchar(200) NOT NULL DEFAULT '',
    pan                        varchar(200) NOT NULL DEFAULT '',
    aadhaar                    varchar(200) NOT NULL DEFAULT '',
    mobile                     varchar(200) NOT NULL DEFAULT '',
    email                      varchar(200) NOT NULL DEFAULT '',
    photofilename              varchar(200) NOT NULL DEFAULT '',
    signaturefilename          varchar(200) NOT NULL DEFAULT '',
    panfilename                varchar(200) NOT NULL DEFAULT '',
    aadhaarfilename            varchar(200) NOT NULL DEFAULT '',
    dob                        timestamp    NOT NULL DEFAULT '1900-01-01',
    photofilecontent           text         NOT NULL DEFAULT '',
    signaturefilecontent       text         NOT NULL DEFAULT '',
    panfilecontent             text         NOT NULL DEFAULT '',
    aadhaarfilecontent         text         NOT NULL DEFAULT '',
    PRIMARY KEY (ekycid)
);

-- EKYCBRKG: the brokerage schemes (baskets) offered at account opening, with their HTML description.
CREATE TABLE IF NOT EXISTS admin.ekycbrkg (
    basketcd  varchar(30) NOT NULL PRIMARY KEY,
    html      text        NOT NULL DEFAULT ''
);
-- KRAMASTER: KRA / CKYC code lists (states, countries …); Code2 holds the country of a state.
CREATE TABLE IF NOT EXISTS sh2526.kramaster (
    system  varchar(20)  NOT NULL DEFAULT '',
    type    varchar(30)  NOT NULL DEFAULT '',
    code    varchar(20)  NOT NULL DEFAULT '',
    descr   varchar(200) NOT NULL DEFAULT '',
    code2   varchar(20)  NOT NULL DEFAULT ''
);
ALTER TABLE sh2526.kramaster ADD COLUMN IF NOT EXISTS code2 varchar(20) NOT NULL DEFAULT '';
-- GetRealExchangeCursor(co): the real exchange behind each system and segment of the companies.
CREATE TABLE IF NOT EXISTS sh2526.realexchanges (
    system        varchar(20) NOT NULL,
    co            varchar(10) NOT NULL DEFAULT '',
    segment       varchar(20) NOT NULL DEFAULT '',
    realexchange  varchar(20) NOT NULL DEFAULT '',
    PRIMARY KEY (system, co)
);
CREATE OR REPLACE FUNCTION sh2526.getrealexchangecursor(pco text)
RETURNS TABLE (system varchar, co varchar, segment varchar, realexchange varchar) LANGUAGE sql STABLE AS $$
    SELECT r.system, r.co, r.segment, r.realexchange FROM sh2526.realexchanges r WHERE coalesce(pco, '') = '' OR r.co = pco
$$;
-- earlier blocks make admin.apicallslog in another layout: the columns used here are added to it (and to sh2526.apicallslog, which
-- GetDbTableName may find first); a database made before the log was keyed by its hit time loses its LogId / RequestTime
ALTER TABLE admin.apicallslog ADD COLUMN IF NOT EXISTS hittime timestamp, ADD COLUMN IF NOT EXISTS reference varchar(200),
    ADD COLUMN IF NOT EXISTS apiname varchar(60), ADD COLUMN IF NOT EXISTS direction varchar(10), ADD COLUMN IF NOT EXISTS sourceurl text,
    ADD COLUMN IF NOT EXISTS apiurl text, ADD COLUMN IF NOT EXISTS hostaddress varchar(60), ADD COLUMN IF NOT EXISTS requestheader text,
    ADD COLUMN IF NOT EXISTS requestdata text, ADD COLUMN IF NOT EXISTS reqtype varchar(60), ADD COLUMN IF NOT EXISTS reqid varchar(60),
    ADD COLUMN IF NOT EXISTS responsedata text, ADD COLUMN IF NOT EXISTS encryptedresponse text,
    ADD COLUMN IF NOT EXISTS responsetime timestamp, DROP COLUMN IF EXISTS logid, DROP COLUMN IF EXISTS requesttime;
ALTER TABLE IF EXISTS sh2526.apicallslog ADD COLUMN IF NOT EXISTS hittime timestamp, ADD COLUMN IF NOT EXISTS reference varchar(200),
    ADD COLUMN IF NOT EXISTS apiname varchar(60), ADD COLUMN IF NOT EXISTS direction varchar(10), ADD COLUMN IF NOT EXISTS sourceurl text,
    ADD COLUMN IF NOT EXISTS apiurl text, ADD COLUMN IF NOT EXISTS hostaddress varchar(60), ADD COLUMN IF NOT EXISTS requestheader text,
    ADD COLUMN IF NOT EXISTS requestdata text, ADD COLUMN IF NOT EXISTS reqtype varchar(60), ADD COLUMN IF NOT EXISTS reqid varchar(60),
    ADD COLUMN IF NOT EXISTS responsedata text, ADD COLUMN IF NOT EXISTS encryptedresponse text,
    ADD COLUMN IF NOT EXISTS responsetime timestamp, DROP COLUMN IF EXISTS logid, DROP COLUMN IF EXISTS requesttime;

-- Client status log (updatestatus.aspx): statuses, the staff tree, clients and the log rows
CREATE TABLE IF NOT EXISTS sh2526.stfstatus (
    statuscd varchar(10) NOT NULL PRIMARY KEY,
    status   varchar(60) NOT NULL DEFAULT '',
    type     varchar(20) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.orgtree (
    orgcode varchar(20)  NOT NULL PRIMARY KEY,
    descr   varchar(100) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.dlmast (subcd varchar(20) NOT NULL DEFAULT '');
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '';
-- the client master's MTF flag (the ReKYC pages' master data) and the MTF agreement text (Client_MtfReg.aspx)
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS reg_mtf tbit NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS sh2526.msgtemplates (
    tempid varchar(40) NOT NULL PRIMARY KEY,
    html   text        NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.stfinactivelog (
    logcd            varchar(20)  NOT NULL PRIMARY KEY,
    orgcode          varchar(20)  NOT NULL DEFAULT '',
    entitytype       varchar(20)  NOT NULL DEFAULT '',
    entitycd         varchar(20)  NOT NULL DEFAULT '',
    logdate          varchar(30)  NOT NULL DEFAULT '',
    statuscd         varchar(10)  NOT NULL DEFAULT '',
    booked           tbit         NOT NULL DEFAULT 0,
    remarks          text         NOT NULL DEFAULT '',
    escalatedatetime varchar(20)  NOT NULL DEFAULT ''
);

-- Inventory stock (InventoryStockAddEdit.aspx): products, suppliers and HO stock entries
CREATE TABLE IF NOT EXISTS sh2526.invproduct (
    productcd varchar(20)  NOT NULL PRIMARY KEY,
    descr     varchar(100) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.invsupplier (
    suppliercd varchar(20)  NOT NULL PRIMARY KEY,
    descr      varchar(100) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.invproductstock (
    npk        integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
    productcd  varchar(20)    NOT NULL DEFAULT '',
    suppliercd varchar(20)    NOT NULL DEFAULT '',
    stockdate  timestamp,
    qty        numeric(12, 2) NOT NULL DEFAULT 0
);

-- Click-to-call report (CallStatusReport.aspx): the calls and the names of sub-brokers and leads called
CREATE TABLE IF NOT EXISTS sh2526.clickcalllogs (
    sourceid   varchar(20) NOT NULL DEFAULT '',
    targetid   varchar(20) NOT NULL DEFAULT '',
    targettype varchar(10) NOT NULL DEFAULT '',
    type       varchar(10) NOT NULL DEFAULT '',
    success    tbit        NOT NULL DEFAULT 0,
    calltime   timestamp   NOT NULL DEFAULT now()
);
CREATE TABLE IF NOT EXISTS sh2526.sbmast (sbcode varchar(20) NOT NULL PRIMARY KEY, descr varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.stfleadmast (leadcd varchar(20) NOT NULL PRIMARY KEY, descr varchar(100) NOT NULL DEFAULT '');
-- Inventory holdings (InventoryStockHoldings.aspx): inventory heads, stock issued from/to HO, branch, staff and AP
ALTER TABLE sh2526.invproduct ADD COLUMN IF NOT EXISTS parent varchar(20) NOT NULL DEFAULT '';
ALTER TABLE sh2526.orgtree ADD COLUMN IF NOT EXISTS mapid varchar(20) NOT NULL DEFAULT '';
ALTER TABLE sh2526.orgtree ADD COLUMN IF NOT EXISTS maptype varchar(10) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.invtrfile (
    productcd varchar(20)    NOT NULL DEFAULT '',
    qty       numeric(12, 2) NOT NULL DEFAULT 0,
    fromtype  varchar(10)    NOT NULL DEFAULT '',
    "from"    varchar(20)    NOT NULL DEFAULT '',
    totype    varchar(10)    NOT NULL DEFAULT '',
    "to"      varchar(20)    NOT NULL DEFAULT ''
);
-- InventoryTransfer.aspx saves an issue with its key npk and date
ALTER TABLE sh2526.invtrfile ADD COLUMN IF NOT EXISTS npk integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY, ADD COLUMN IF NOT EXISTS trdate timestamp;
-- MTF funding request and registration (Client_MtfRequest.aspx, Client_MtfReg.aspx): the client's MTF registration flag
CREATE TABLE IF NOT EXISTS sh2526.dlagree (subcd varchar(20) PRIMARY KEY);
ALTER TABLE sh2526.dlagree ADD COLUMN IF NOT EXISTS reg_mtf tbit NOT NULL DEFAULT 0;
-- keep this call last: it describes everything created above
-- Cazaayan eKYC (CazaayanEKycController): the vendor's client-data, documents, file download and status URLs (stubs/Services Cazaayan.cs)
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES
    ('CAZAAYAN_EKYC_DATA_URL', 'http://127.0.0.1:8109/ekyc/GetClientData', 'Cazaayan eKYC client data'),
    ('CAZAAYAN_EKYC_DOC_URL', 'http://127.0.0.1:8109/ekyc/GetClientDocuments', 'Cazaayan eKYC client documents'),
    ('CAZAAYAN_EKYC_DOWNLOAD_URL', 'http://127.0.0.1:8109/ekyc/files/', 'Cazaayan eKYC file download'),
    ('CAZAAYAN_EKYC_STSTUS_URL', 'http://127.0.0.1:8109/ekyc/UpdateStatus', 'Cazaayan eKYC import status')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;

-- TorriRelAPIController (api/torrirel/{prog}). The program's API objects <db>.api.X stand here as
-- <db>.api_x (the stand-in maps db.api.X to db.api_x). Columns are added one by one so that the
-- tables earlier blocks create first get what these queries read.
CREATE TABLE IF NOT EXISTS sh2526.dlmast (subcd varchar(20) NOT NULL DEFAULT '');
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS nse_alias varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pan_no varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS regpending tbit NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS web_pwd varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.states (
    statecd     varchar(5)  PRIMARY KEY,
    descr       varchar(60) NOT NULL DEFAULT '',
    gststatecd  varchar(5)  NOT NULL DEFAULT '',
    gststateno  varchar(5)  NOT NULL DEFAULT ''
);
-- the KRA code lists (type IDPROOF, ADDRPROOF, STATE, CITY, COUNTRY) per depository system
CREATE TABLE IF NOT EXISTS sh2526.kramaster (
    system  varchar(10)  NOT NULL,
    type    varchar(20)  NOT NULL,
    code    varchar(20)  NOT NULL,
    descr   varchar(100) NOT NULL DEFAULT '',
    PRIMARY KEY (system, type, code)
);
CREATE TABLE IF NOT EXISTS sh2526.branches (
    branchid    varchar(10)  PRIMARY KEY,
    branchname  varchar(100) NOT NULL DEFAULT '',
    status      varchar(10)  NOT NULL DEFAULT '',
    address1    varchar(100) NOT NULL DEFAULT '',
    address2    varchar(100) NOT NULL DEFAULT '',
    address3    varchar(100) NOT NULL DEFAULT '',
    city        varchar(50)  NOT NULL DEFAULT '',
    pin         varchar(10)  NOT NULL DEFAULT ''
);
-- api.ClientPANCheck / ClientUCCCheck / ClientCredentialCheck: 1 when the client is on the books
CREATE OR REPLACE FUNCTION sh2526.api_clientpancheck(cpanno text) RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM sh2526.dlmast d WHERE upper(trim(d.pan_no)) = upper(trim(cpanno))) THEN 1 ELSE 0 END
$$;
CREATE OR REPLACE FUNCTION sh2526.api_clientucccheck(cucc text) RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM sh2526.dlmast d WHERE upper(trim(d.nse_alias)) = upper(trim(cucc))) THEN 1 ELSE 0 END
$$;
CREATE OR REPLACE FUNCTION sh2526.api_clientcredentialcheck(cucc text, cpassword text) RETURNS integer LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM sh2526.dlmast d WHERE upper(trim(d.nse_alias)) = upper(trim(cucc))
                             AND d.web_pwd <> '' AND d.web_pwd = cpassword) THEN 1 ELSE 0 END
$$;
-- api.ClientUpdatePwd: the new password when the old one matches
CREATE OR REPLACE FUNCTION sh2526.api_clientupdatepwd(cucc text, coldpwd text, cnewpwd text, INOUT lsuccess boolean DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE sh2526.dlmast d SET web_pwd = cnewpwd
    WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) AND d.web_pwd <> '' AND d.web_pwd = coldpwd AND coalesce(cnewpwd, '') <> '';
    lsuccess := FOUND;
END $$;

CREATE TABLE IF NOT EXISTS admin.colist (co varchar(10) PRIMARY KEY);
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS system varchar(10) NOT NULL DEFAULT '';
-- the client's contact row (id 'C' + subcd)
CREATE TABLE IF NOT EXISTS sh2526.mailmast (id varchar(21) PRIMARY KEY);
ALTER TABLE sh2526.mailmast ADD COLUMN IF NOT EXISTS mobileno varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS mobileno1 varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mobileno2 varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS email varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS emailstat varchar(30) NOT NULL DEFAULT '';
-- the client's registration status changes (ACTIVE, INACTIVE, CLOSED …) from their effective date
CREATE TABLE IF NOT EXISTS sh2526.dlmast_reg2 (subcd varchar(20) NOT NULL, status varchar(20) NOT NULL DEFAULT '', effectdate date);
-- dbo.itvfGetClientRegStatus(subcd, company list, date): the status in force on that date
CREATE OR REPLACE FUNCTION sh2526.itvfgetclientregstatus(csubcd text, ccompanylist text, ddate timestamp)
RETURNS TABLE (status varchar) LANGUAGE sql STABLE AS $$
    SELECT r.status FROM sh2526.dlmast_reg2 r
    WHERE r.subcd = csubcd AND coalesce(r.effectdate, '1900-01-01') <= ddate::date
    ORDER BY r.effectdate DESC NULLS LAST LIMIT 1
$$;
ALTER TABLE sh2526.kramaster ADD COLUMN IF NOT EXISTS ss_stacity varchar(20) NOT NULL DEFAULT '';

-- client images (api.sp_InsertClientImage; getDocument KYC): a row belongs to the client by id = DLMAST.SUBCD
DO $$ BEGIN -- an older shape keyed by a serial id
    IF (SELECT data_type FROM information_schema.columns WHERE table_schema = 'mail' AND table_name = 'scanimage' AND column_name = 'id') = 'integer' THEN
        DROP TABLE mail.scanimage;
    END IF;
END $$;
CREATE TABLE IF NOT EXISTS mail.scanimage (
    srlno        serial       PRIMARY KEY,
    id           varchar(20)  NOT NULL DEFAULT '',
    idtype       varchar(10)  NOT NULL DEFAULT '',
    imagetype    varchar(20)  NOT NULL DEFAULT '',
    date         timestamp    NOT NULL DEFAULT localtimestamp,
    ucc          varchar(20)  NOT NULL DEFAULT '',
    segment      varchar(10)  NOT NULL DEFAULT '',
    category     varchar(20)  NOT NULL DEFAULT '',
    filetype     varchar(20)  NOT NULL DEFAULT '',
    descr        varchar(200) NOT NULL DEFAULT '',
    notes        text         NOT NULL DEFAULT '',
    filename     varchar(200) NOT NULL DEFAULT '',
    img          text         NOT NULL DEFAULT '',
    mod_dttime   timestamp    NOT NULL DEFAULT localtimestamp
);
CREATE OR REPLACE FUNCTION sh2526.api_sp_insertclientimage(cucc text, csegment text, ccategory text, cdescr text, cnotes text,
    cimgfilename text, cimg text, filetype text DEFAULT '', INOUT lsuccess boolean DEFAULT NULL, INOUT cerrormsg text DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE vsubcd text;
BEGIN
    lsuccess := false;
    SELECT d.subcd INTO vsubcd FROM sh2526.dlmast d WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) LIMIT 1;
    IF vsubcd IS NULL THEN cerrormsg := 'UCC ' || coalesce(cucc, '') || ' does not exist!'; RETURN; END IF;
    IF coalesce(cimg, '') = '' THEN cerrormsg := 'Image is not provided!'; RETURN; END IF;
    INSERT INTO mail.scanimage (id, idtype, ucc, segment, category, filetype, descr, notes, filename, img)
    VALUES (vsubcd, 'CLIENT', cucc, coalesce(csegment, ''), coalesce(ccategory, ''), coalesce(filetype, ''), coalesce(cdescr, ''), coalesce(cnotes, ''), coalesce(cimgfilename, ''), cimg);
    lsuccess := true; cerrormsg := '';
END $$;
-- pay-ins received (api.sp_addOnlineReceipt)
CREATE TABLE IF NOT EXISTS sh2526.livedrcr (id serial PRIMARY KEY);
ALTER TABLE sh2526.livedrcr ADD COLUMN IF NOT EXISTS co varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS date timestamp,
    ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS clientcode varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS acno varchar(30) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS gateway varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS amount numeric(15,2) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS narrcr text NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS narrdr text NOT NULL DEFAULT '';
CREATE OR REPLACE FUNCTION sh2526.api_sp_addonlinereceipt(gateway text, ucc text, system text, bankacno text, amount numeric,
    narrcr text, narrdr text, INOUT lsuccess boolean DEFAULT NULL, INOUT cerrormsg text DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE vsubcd text; vco text;
BEGIN
    lsuccess := false;
    SELECT d.subcd INTO vsubcd FROM sh2526.dlmast d WHERE upper(trim(d.nse_alias)) = upper(trim(api_sp_addonlinereceipt.ucc)) LIMIT 1;
    IF vsubcd IS NULL THEN cerrormsg := 'UCC ' || coalesce(ucc, '') || ' does not exist!'; RETURN; END IF;
    SELECT c.co INTO vco FROM admin.colist c WHERE upper(trim(c.system)) = upper(trim(api_sp_addonlinereceipt.system)) LIMIT 1;
    IF vco IS NULL THEN cerrormsg := 'System ' || coalesce(api_sp_addonlinereceipt.system, '') || ' does not exist!'; RETURN; END IF;
    IF coalesce(amount, 0) <= 0 THEN cerrormsg := 'Amount must be more than zero!'; RETURN; END IF;
    INSERT INTO sh2526.livedrcr (co, date, subcd, clientcode, acno, gateway, amount, narrcr, narrdr)
    VALUES (vco, localtimestamp, vsubcd, ucc, coalesce(bankacno, ''), coalesce(gateway, ''), amount, coalesce(narrcr, ''), coalesce(narrdr, ''));
    lsuccess := true; cerrormsg := '';
END $$;
-- api.GetClientDetails(@cUCC | default, @dRegDateFrom | default), api.GetClientBankDetails(@cUCC)
CREATE TABLE IF NOT EXISTS sh2526.bankmast (bankcd varchar(10) PRIMARY KEY);
ALTER TABLE sh2526.bankmast ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.bkmast (subcd varchar(20) NOT NULL, acno varchar(30) NOT NULL, PRIMARY KEY (subcd, acno));
ALTER TABLE sh2526.bkmast ADD COLUMN IF NOT EXISTS bankcd varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS type varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS closed tbit NOT NULL DEFAULT 0;
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS regdate date;
CREATE OR REPLACE FUNCTION sh2526.api_getclientdetails(cucc text DEFAULT NULL, dregdatefrom timestamp DEFAULT NULL)
RETURNS TABLE (ucc varchar, subcd varchar, clientname varchar, pan varchar, mobile varchar, email varchar, regdate date, offlineclient tbit)
LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, trim(d.subcd)::varchar, trim(d.descr)::varchar, trim(d.pan_no)::varchar,
           trim(coalesce(m.mobileno, ''))::varchar, trim(coalesce(m.email, ''))::varchar, d.regdate, d.regpending
    FROM sh2526.dlmast d LEFT JOIN sh2526.mailmast m ON m.id = 'C' || d.subcd
    WHERE (cucc IS NULL OR upper(trim(d.nse_alias)) = upper(trim(cucc))) AND (dregdatefrom IS NULL OR d.regdate >= dregdatefrom::date)
$$;
CREATE OR REPLACE FUNCTION sh2526.api_getclientbankdetails(cucc text)
RETURNS TABLE (ucc varchar, subcd varchar, bankcd varchar, bankname varchar, acno varchar, type varchar)
LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, trim(d.subcd)::varchar, trim(b.bankcd)::varchar, trim(coalesce(m.descr, ''))::varchar, trim(b.acno)::varchar, trim(b.type)::varchar
    FROM sh2526.dlmast d JOIN sh2526.bkmast b ON b.subcd = d.subcd AND b.closed = 0 LEFT JOIN sh2526.bankmast m ON m.bankcd = b.bankcd
    WHERE upper(trim(d.nse_alias)) = upper(trim(cucc))
$$;

-- the columns updateMobile / updateEmail / AddBankAccount write
ALTER TABLE sh2526.mailmast ADD COLUMN IF NOT EXISTS mobstat varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS mob1stat varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mob2stat varchar(20) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS mobile varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS email1 varchar(100) NOT NULL DEFAULT '';
ALTER TABLE sh2526.bankmast ADD COLUMN IF NOT EXISTS rtgs varchar(11) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS micrno varchar(9) NOT NULL DEFAULT '';
ALTER TABLE sh2526.bkmast ADD COLUMN IF NOT EXISTS clientname varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS actype varchar(20) NOT NULL DEFAULT '';

-- the client ledger (api.GetLedgerData(@Co, @SubCd): all companies when @Co is empty)
CREATE TABLE IF NOT EXISTS sh2526.ledger (
    id         serial        PRIMARY KEY,
    co         varchar(10)   NOT NULL DEFAULT '',
    subcd      varchar(20)   NOT NULL DEFAULT '',
    date       date          NOT NULL,
    vtype      varchar(10)   NOT NULL DEFAULT '',
    vno        varchar(20)   NOT NULL DEFAULT '',
    narration  varchar(250)  NOT NULL DEFAULT '',
    debit      numeric(15,2) NOT NULL DEFAULT 0,
    credit     numeric(15,2) NOT NULL DEFAULT 0
);
CREATE OR REPLACE FUNCTION sh2526.api_getledgerdata(cco text, csubcd text)
RETURNS TABLE (co varchar, subcd varchar, date date, vtype varchar, vno varchar, narration varchar, debit numeric, credit numeric, balance numeric)
LANGUAGE sql STABLE AS $$
    SELECT l.co, l.subcd, l.date, l.vtype, l.vno, l.narration, l.debit, l.credit,
           sum(l.debit - l.credit) OVER (PARTITION BY l.subcd ORDER BY l.date, l.id)
    FROM sh2526.ledger l
    WHERE (coalesce(cco, '') = '' OR l.co = cco) AND (coalesce(csubcd, '') = '' OR l.subcd = csubcd)
    ORDER BY l.subcd, l.date, l.id
$$;

-- payout requests of clients (AddPaymentRequest; lPayment = 1 once paid)
CREATE TABLE IF NOT EXISTS sh2526.chqrequest (
    id            serial        PRIMARY KEY,
    subcd         varchar(20)   NOT NULL DEFAULT '',
    segment       varchar(10)   NOT NULL DEFAULT '',
    date          timestamp,
    loginuser     varchar(30)   NOT NULL DEFAULT '',
    logintype     varchar(10)   NOT NULL DEFAULT '',
    entrydt       timestamp,
    loginentrydt  timestamp,
    amount        numeric(15,2) NOT NULL DEFAULT 0,
    bankcd        varchar(10)   NOT NULL DEFAULT '',
    acno          varchar(30)   NOT NULL DEFAULT '',
    lpayment      tbit          NOT NULL DEFAULT 0
);

-- the client's addresses (updateClientAddress) and its agreement row (residential state / country)
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS add1 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS add2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS add3 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS city varchar(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pin varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS statecd varchar(5) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS country varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS phones varchar(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fax varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS res_add1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS res_add2 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS res_add3 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS res_city varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS res_pin varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS res_phones varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS res_fax varchar(50) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.dlagree (subcd varchar(20) PRIMARY KEY);
ALTER TABLE sh2526.dlagree ADD COLUMN IF NOT EXISTS resstatecd varchar(5) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS res_count varchar(50) NOT NULL DEFAULT '';

-- the client's DP accounts: CDMAST (Primary / Secondary, SetPrimaryDP) and CLLIST (UCC → beneficiary account)
ALTER TABLE sh2526.cdmast ADD COLUMN IF NOT EXISTS dpid varchar(8) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS type varchar(10) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.cllist (benacnum varchar(16) PRIMARY KEY);
ALTER TABLE sh2526.cllist ADD COLUMN IF NOT EXISTS co varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS nse_alias varchar(20) NOT NULL DEFAULT '';
-- depository transactions (api.GetNsdlDpTxn / api.GetCdslDpTxn(@cCo, @cBenAcNum, @dDateFrom, @dDateTo))
CREATE TABLE IF NOT EXISTS sh2526.dptxn (
    id        serial        PRIMARY KEY,
    co        varchar(10)   NOT NULL DEFAULT '',
    benacnum  varchar(16)   NOT NULL DEFAULT '',
    date      date          NOT NULL,
    isin      varchar(12)   NOT NULL DEFAULT '',
    descr     varchar(100)  NOT NULL DEFAULT '',
    txntype   varchar(20)   NOT NULL DEFAULT '',
    qty       numeric(18,3) NOT NULL DEFAULT 0
);
CREATE OR REPLACE FUNCTION sh2526.api_getnsdldptxn(cco text, cbenacnum text, ddatefrom timestamp, ddateto timestamp)
RETURNS TABLE (benacnum varchar, date date, isin varchar, descr varchar, txntype varchar, qty numeric) LANGUAGE sql STABLE AS $$
    SELECT t.benacnum, t.date, t.isin, t.descr, t.txntype, t.qty FROM sh2526.dptxn t
    WHERE t.co = cco AND t.benacnum = cbenacnum AND t.date BETWEEN ddatefrom::date AND ddateto::date ORDER BY t.date, t.id
$$;
CREATE OR REPLACE FUNCTION sh2526.api_getcdsldptxn(cco text, cbenacnum text, ddatefrom timestamp, ddateto timestamp)
RETURNS TABLE (benacnum varchar, date date, isin varchar, descr varchar, txntype varchar, qty numeric) LANGUAGE sql STABLE AS $$
    SELECT * FROM sh2526.api_getnsdldptxn(cco, cbenacnum, ddatefrom, ddateto)
$$;

-- CDSL beneficiary owners (updateEmailCDSL, updateMobileCDSL; BoCode found by BoCode, UCC + company, PAN or BenAcNum)
CREATE TABLE IF NOT EXISTS sh2526.bomast (bocode varchar(16) PRIMARY KEY);
ALTER TABLE sh2526.bomast ADD COLUMN IF NOT EXISTS co varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS benacnum varchar(16) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ucc varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS pan varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ph1 varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ph2 varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS email varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS semail varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pemail varchar(100) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS ucc varchar(20) NOT NULL DEFAULT '';

-- the client's nominees 1..3 (getClientNomineeCM, updateClientNomineeCM) and the nomination opt-out date (DLAGREE2)
CREATE TABLE IF NOT EXISTS sh2526.dlmast_nominee (
    subcd      varchar(20)  NOT NULL,
    nomineeno  varchar(2)   NOT NULL,
    date       timestamp,
    "percent"  numeric(6,2) NOT NULL DEFAULT 0,
    isminor    tbit         NOT NULL DEFAULT 0,
    minordob   timestamp    NOT NULL DEFAULT '1900-01-01',
    add1       varchar(100) NOT NULL DEFAULT '',
    add2       varchar(100) NOT NULL DEFAULT '',
    add3       varchar(100) NOT NULL DEFAULT '',
    city       varchar(100) NOT NULL DEFAULT '',
    country    varchar(100) NOT NULL DEFAULT '',
    descr      varchar(100) NOT NULL DEFAULT '',
    email      varchar(100) NOT NULL DEFAULT '',
    gdadd1     varchar(100) NOT NULL DEFAULT '',
    gdadd2     varchar(100) NOT NULL DEFAULT '',
    gdadd3     varchar(100) NOT NULL DEFAULT '',
    gdcity     varchar(100) NOT NULL DEFAULT '',
    gdcountry  varchar(100) NOT NULL DEFAULT '',
    gddescr    varchar(100) NOT NULL DEFAULT '',
    gdemail    varchar(100) NOT NULL DEFAULT '',
    gdidnumber varchar(100) NOT NULL DEFAULT '',
    gdidtype   varchar(100) NOT NULL DEFAULT '',
    gdmobile   varchar(100) NOT NULL DEFAULT '',
    gdphone    varchar(100) NOT NULL DEFAULT '',
    gdpincode  varchar(100) NOT NULL DEFAULT '',
    gdprefix   varchar(100) NOT NULL DEFAULT '',
    gdrelation varchar(100) NOT NULL DEFAULT '',
    gdstate    varchar(100) NOT NULL DEFAULT '',
    idnumber   varchar(100) NOT NULL DEFAULT '',
    idtype     varchar(100) NOT NULL DEFAULT '',
    mobile     varchar(100) NOT NULL DEFAULT '',
    phone      varchar(100) NOT NULL DEFAULT '',
    pincode    varchar(100) NOT NULL DEFAULT '',
    prefix     varchar(100) NOT NULL DEFAULT '',
    relation   varchar(100) NOT NULL DEFAULT '',
    state      varchar(100) NOT NULL DEFAULT '',
    PRIMARY KEY (subcd, nomineeno)
);
DO $$ BEGIN -- an older shape kept IsMinor (a bit: updateClientNomineeCM writes a bool) as text
    IF (SELECT data_type FROM information_schema.columns WHERE table_schema = 'sh2526' AND table_name = 'dlmast_nominee' AND column_name = 'isminor') = 'character varying' THEN
        ALTER TABLE sh2526.dlmast_nominee ALTER COLUMN isminor DROP DEFAULT, ALTER COLUMN isminor TYPE tbit USING (CASE WHEN isminor = '1' THEN 1 ELSE 0 END), ALTER COLUMN isminor SET DEFAULT 0;
    END IF;
END $$;
-- LTRIM(RTRIM(IsMinor)) of getClientNomineeDT: SQL Server turns the bit into text
CREATE OR REPLACE FUNCTION public.rtrim(b tbit) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT b::text';
ALTER TABLE sh2526.dlagree2 ADD COLUMN IF NOT EXISTS nomoptoutdt timestamp;

-- api.GetClientDPDetails / GetClientLedgerBalances / GetClientLast10Deposits / GetClientLast10Withdrawals(@cUCC)
CREATE OR REPLACE FUNCTION sh2526.api_getclientdpdetails(cucc text)
RETURNS TABLE (ucc varchar, subcd varchar, dpid varchar, clientid varchar, type varchar) LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, trim(d.subcd)::varchar, c.dpid, c.clientid, c.type
    FROM sh2526.dlmast d JOIN sh2526.cdmast c ON c.subcd = d.subcd WHERE upper(trim(d.nse_alias)) = upper(trim(cucc))
$$;
CREATE OR REPLACE FUNCTION sh2526.api_getclientledgerbalances(cucc text)
RETURNS TABLE (ucc varchar, co varchar, balance numeric) LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, l.co, sum(l.debit - l.credit)
    FROM sh2526.dlmast d JOIN sh2526.ledger l ON l.subcd = d.subcd WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) GROUP BY d.nse_alias, l.co
$$;
CREATE OR REPLACE FUNCTION sh2526.api_getclientlast10deposits(cucc text)
RETURNS TABLE (ucc varchar, date timestamp, co varchar, gateway varchar, acno varchar, amount numeric) LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, l.date, l.co, l.gateway, l.acno, l.amount
    FROM sh2526.dlmast d JOIN sh2526.livedrcr l ON l.subcd = d.subcd WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) ORDER BY l.date DESC LIMIT 10
$$;
CREATE OR REPLACE FUNCTION sh2526.api_getclientlast10withdrawals(cucc text)
RETURNS TABLE (ucc varchar, date timestamp, segment varchar, bankcd varchar, acno varchar, amount numeric, paid tbit) LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, r.date, r.segment, r.bankcd, r.acno, r.amount, r.lpayment
    FROM sh2526.dlmast d JOIN sh2526.chqrequest r ON r.subcd = d.subcd WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) ORDER BY r.date DESC LIMIT 10
$$;

-- trades of the year and of the last year (GetFirstLastTradedDateSegmentWise)
CREATE TABLE IF NOT EXISTS sh2526.settsummary (id serial PRIMARY KEY);
ALTER TABLE sh2526.settsummary ADD COLUMN IF NOT EXISTS segment varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS trdt timestamp;
CREATE TABLE IF NOT EXISTS sh2526.ly_trades (id serial PRIMARY KEY);
ALTER TABLE sh2526.ly_trades ADD COLUMN IF NOT EXISTS segment varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS trdt timestamp;
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS branchid varchar(10) NOT NULL DEFAULT '';

-- CDSL BO names and the other holders / nominees / guardians (BoOthAc, PpCode 6/62/63 nominees, 8/82/83 guardians)
ALTER TABLE sh2526.bomast ADD COLUMN IF NOT EXISTS branchid varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS boname varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bomidname varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cusrchnm varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.boothac (
    id          serial       PRIMARY KEY,
    co          varchar(10)  NOT NULL DEFAULT '',
    bocode      varchar(16)  NOT NULL DEFAULT '',
    ppcode      integer      NOT NULL DEFAULT 0,
    slno        integer      NOT NULL DEFAULT 0,
    nomslno     varchar(100) NOT NULL DEFAULT '',
    name        varchar(100) NOT NULL DEFAULT '',
    midname     varchar(100) NOT NULL DEFAULT '',
    srchname    varchar(100) NOT NULL DEFAULT '',
    title       varchar(100) NOT NULL DEFAULT '',
    suffix      varchar(100) NOT NULL DEFAULT '',
    fathernm    varchar(100) NOT NULL DEFAULT '',
    addrs1      varchar(100) NOT NULL DEFAULT '',
    addrs2      varchar(100) NOT NULL DEFAULT '',
    addrs3      varchar(100) NOT NULL DEFAULT '',
    citys       varchar(100) NOT NULL DEFAULT '',
    states      varchar(100) NOT NULL DEFAULT '',
    cntrys      varchar(100) NOT NULL DEFAULT '',
    pcntrycd    varchar(100) NOT NULL DEFAULT '',
    pstatecd    varchar(100) NOT NULL DEFAULT '',
    zipcodes    varchar(100) NOT NULL DEFAULT '',
    ph1s        varchar(100) NOT NULL DEFAULT '',
    faxs        varchar(100) NOT NULL DEFAULT '',
    pans        varchar(100) NOT NULL DEFAULT '',
    itcirs      varchar(100) NOT NULL DEFAULT '',
    emails      varchar(100) NOT NULL DEFAULT '',
    minor_flag  varchar(100) NOT NULL DEFAULT '',
    minor_dob   varchar(100) NOT NULL DEFAULT '',
    relship     varchar(100) NOT NULL DEFAULT '',
    sharepr     varchar(100) NOT NULL DEFAULT '',
    secresiflag varchar(100) NOT NULL DEFAULT ''
);

-- new clients (api.sp_NewClientRegistration, sp_NewCDSLClientRegistration, sp_NewNSDLClientRegistration):
-- the client goes into the tables the other operations read; the fields a function does not list
-- come in its jsonb "moreargs" (a PostgreSQL function takes at most 100 parameters)
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS birth_date date;
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS add_user varchar(30) NOT NULL DEFAULT '';
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS dpid varchar(8) NOT NULL DEFAULT '';
ALTER TABLE sh2526.cllist ADD COLUMN IF NOT EXISTS branchid varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS name varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pan varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS mobile varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS email varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bentype varchar(2) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bensubtype varchar(2) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS benaccat varchar(2) NOT NULL DEFAULT '';
ALTER TABLE sh2526.bomast ADD COLUMN IF NOT EXISTS dob varchar(10) NOT NULL DEFAULT '';
CREATE OR REPLACE FUNCTION sh2526.api_sp_newclientregistration(cucc text DEFAULT NULL, cclientname text DEFAULT NULL, dbirth_date text DEFAULT NULL,
    cbranchid text DEFAULT NULL, cpan_no text DEFAULT NULL, cadd1 text DEFAULT NULL, cadd2 text DEFAULT NULL, cadd3 text DEFAULT NULL,
    ccity text DEFAULT NULL, cpin text DEFAULT NULL, cstatecd text DEFAULT NULL, ccountry text DEFAULT NULL, cphone text DEFAULT NULL,
    cfax text DEFAULT NULL, cresadd1 text DEFAULT NULL, cresadd2 text DEFAULT NULL, cresadd3 text DEFAULT NULL, crescity text DEFAULT NULL,
    crespin text DEFAULT NULL, crestatecd text DEFAULT NULL, crescountry text DEFAULT NULL, cresphone text DEFAULT NULL, cresfax text DEFAULT NULL,
    cemail text DEFAULT NULL, cmobile text DEFAULT NULL, cifsc text DEFAULT NULL, cactype text DEFAULT NULL, cacno text DEFAULT NULL,
    cdpid text DEFAULT NULL, cbenacnum text DEFAULT NULL, moreargs jsonb DEFAULT NULL,
    INOUT lsuccess boolean DEFAULT NULL, INOUT cerrormsg text DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE vucc text := upper(trim(coalesce(cucc, '')));
BEGIN
    lsuccess := false; cerrormsg := '';
    IF vucc = '' THEN -- an import without a code (Cazaayan eKYC) gets the next CLnnnnn
        SELECT 'CL' || lpad((coalesce(max(substr(d.subcd, 3)::int), 0) + 1)::text, 5, '0') INTO vucc FROM sh2526.dlmast d WHERE d.subcd ~ '^CL[0-9]{1,9}$';
    END IF;
    IF trim(coalesce(cclientname, '')) = '' THEN cerrormsg := cerrormsg || 'Client Name is required!' || chr(13); END IF;
    IF trim(coalesce(cpan_no, '')) = '' THEN cerrormsg := cerrormsg || 'PAN is required!' || chr(13); END IF;
    IF EXISTS (SELECT 1 FROM sh2526.dlmast d WHERE upper(trim(d.subcd)) = vucc OR upper(trim(d.nse_alias)) = vucc) THEN
        cerrormsg := cerrormsg || 'UCC ' || vucc || ' already exists!' || chr(13);
    END IF;
    IF cerrormsg <> '' THEN RETURN; END IF;
    INSERT INTO sh2526.dlmast (subcd, nse_alias, ucc, descr, pan_no, birth_date, branchid, regdate, mobile, email1, add1, add2, add3, city, pin,
        statecd, country, phones, fax, res_add1, res_add2, res_add3, res_city, res_pin, res_phones, res_fax, add_user)
    VALUES (vucc, vucc, vucc, trim(cclientname), upper(trim(cpan_no)), nullif(trim(coalesce(dbirth_date, '')), '')::date, coalesce(cbranchid, ''),
        current_date, coalesce(cmobile, ''), coalesce(cemail, ''), coalesce(cadd1, ''), coalesce(cadd2, ''), coalesce(cadd3, ''), coalesce(ccity, ''),
        coalesce(cpin, ''), coalesce(cstatecd, ''), coalesce(ccountry, ''), coalesce(cphone, ''), coalesce(cfax, ''), coalesce(cresadd1, ''),
        coalesce(cresadd2, ''), coalesce(cresadd3, ''), coalesce(crescity, ''), coalesce(crespin, ''), coalesce(cresphone, ''), coalesce(cresfax, ''),
        coalesce(moreargs->>'adduser', ''));
    INSERT INTO sh2526.dlagree (subcd, resstatecd, res_count) VALUES (vucc, coalesce(crestatecd, ''), coalesce(crescountry, ''))
    ON CONFLICT (subcd) DO UPDATE SET resstatecd = EXCLUDED.resstatecd, res_count = EXCLUDED.res_count;
    INSERT INTO sh2526.mailmast (id, mobileno, email) VALUES ('C' || vucc, coalesce(cmobile, ''), coalesce(cemail, ''))
    ON CONFLICT (id) DO UPDATE SET mobileno = EXCLUDED.mobileno, email = EXCLUDED.email;
    IF trim(coalesce(cacno, '')) <> '' THEN
        INSERT INTO sh2526.bkmast (subcd, acno, bankcd, type, clientname, actype)
        VALUES (vucc, trim(cacno), coalesce((SELECT b.bankcd FROM sh2526.bankmast b WHERE upper(b.rtgs) = upper(trim(cifsc)) LIMIT 1), ''),
            'Primary', trim(cclientname), coalesce(cactype, ''));
    END IF;
    IF trim(coalesce(cbenacnum, '')) <> '' THEN
        INSERT INTO sh2526.cdmast (subcd, clientid, dpid, type) VALUES (vucc, trim(cbenacnum), coalesce(cdpid, ''), 'Primary');
    END IF;
    lsuccess := true;
END $$;
CREATE OR REPLACE FUNCTION sh2526.api_sp_newcdslclientregistration(companyid text DEFAULT NULL, branchid text DEFAULT NULL,
    fhfirstname text DEFAULT NULL, fhmiddlename text DEFAULT NULL, fhlastname text DEFAULT NULL, fhdob text DEFAULT NULL, fhpan text DEFAULT NULL,
    fhphone1 text DEFAULT NULL, fhemail text DEFAULT NULL, mobile text DEFAULT NULL, email2 text DEFAULT NULL, moreargs jsonb DEFAULT NULL,
    INOUT lsuccess boolean DEFAULT NULL, INOUT cerrormsg text DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE vdpid text; vbocode text;
BEGIN
    lsuccess := false; cerrormsg := '';
    SELECT c.dpid INTO vdpid FROM admin.colist c WHERE c.co = companyid AND upper(trim(c.system)) = 'CDSL';
    IF NOT FOUND THEN cerrormsg := cerrormsg || 'Company ' || coalesce(companyid, '') || ' is not a CDSL company!' || chr(13); END IF;
    IF trim(coalesce(fhfirstname, '')) = '' THEN cerrormsg := cerrormsg || 'First Holder Name is required!' || chr(13); END IF;
    IF trim(coalesce(fhpan, '')) = '' THEN cerrormsg := cerrormsg || 'First Holder PAN is required!' || chr(13);
    ELSIF EXISTS (SELECT 1 FROM sh2526.bomast b WHERE b.co = companyid AND upper(b.pan) = upper(trim(fhpan))) THEN
        cerrormsg := cerrormsg || 'PAN ' || upper(trim(fhpan)) || ' already holds a BO account!' || chr(13);
    END IF;
    IF cerrormsg <> '' THEN RETURN; END IF;
    -- the next client id of the company: the last 8 digits of its 16-digit BO ids (DP id + client id)
    SELECT lpad((coalesce(max(right(b.benacnum, 8)::bigint), 0) + 1)::text, 8, '0') INTO vbocode FROM sh2526.bomast b WHERE b.co = companyid AND b.benacnum ~ '^[0-9]{16}$';
    INSERT INTO sh2526.bomast (bocode, co, benacnum, pan, dob, ph1, ph2, email, semail, branchid, boname, bomidname, cusrchnm)
    VALUES (vbocode, companyid, coalesce(vdpid, '') || vbocode, upper(trim(fhpan)), trim(coalesce(fhdob, '')),
        coalesce(mobile, ''), coalesce(fhphone1, ''), coalesce(fhemail, ''), coalesce(email2, ''), coalesce(branchid, ''), trim(fhfirstname),
        trim(coalesce(fhmiddlename, '')), upper(trim(concat_ws(' ', fhfirstname, fhmiddlename, fhlastname))));
    lsuccess := true;
END $$;
CREATE OR REPLACE FUNCTION sh2526.api_sp_newnsdlclientregistration(companyid text DEFAULT NULL, branchid text DEFAULT NULL, fhname text DEFAULT NULL,
    fhpan text DEFAULT NULL, fhmobile text DEFAULT NULL, fhemail text DEFAULT NULL, bentype text DEFAULT NULL, bensubtype text DEFAULT NULL,
    bencategory text DEFAULT NULL, moreargs jsonb DEFAULT NULL, INOUT lsuccess boolean DEFAULT NULL, INOUT cerrormsg text DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE vbenacnum text;
BEGIN
    lsuccess := false; cerrormsg := '';
    IF NOT EXISTS (SELECT 1 FROM admin.colist c WHERE c.co = companyid AND upper(trim(c.system)) = 'NSDL') THEN
        cerrormsg := cerrormsg || 'Company ' || coalesce(companyid, '') || ' is not an NSDL company!' || chr(13);
    END IF;
    IF trim(coalesce(fhname, '')) = '' THEN cerrormsg := cerrormsg || 'First Holder Name is required!' || chr(13); END IF;
    IF trim(coalesce(fhpan, '')) = '' THEN cerrormsg := cerrormsg || 'First Holder PAN is required!' || chr(13);
    ELSIF EXISTS (SELECT 1 FROM sh2526.cllist l WHERE l.co = companyid AND upper(l.pan) = upper(trim(fhpan))) THEN
        cerrormsg := cerrormsg || 'PAN ' || upper(trim(fhpan)) || ' already holds a beneficiary account!' || chr(13);
    END IF;
    IF cerrormsg <> '' THEN RETURN; END IF;
    SELECT lpad((coalesce(max(l.benacnum::bigint), 0) + 1)::text, greatest(8, length((coalesce(max(l.benacnum::bigint), 0) + 1)::text)), '0') INTO vbenacnum FROM sh2526.cllist l
    WHERE l.benacnum ~ '^[0-9]{1,16}$';
    INSERT INTO sh2526.cllist (benacnum, co, branchid, name, pan, mobile, email, bentype, bensubtype, benaccat)
    VALUES (vbenacnum, companyid, coalesce(branchid, ''), trim(fhname), upper(trim(fhpan)), coalesce(fhmobile, ''), coalesce(fhemail, ''),
        coalesce(bentype, ''), coalesce(bensubtype, ''), coalesce(bencategory, ''));
    lsuccess := true;
END $$;
-- the CKYC state code of a state (getKRAMASTERCode: the GST state code of STATES)
ALTER TABLE sh2526.kramaster ADD COLUMN IF NOT EXISTS sharepro_v varchar(20) NOT NULL DEFAULT '';
-- the BO columns getClientDetailsCDSL reads
ALTER TABLE sh2526.bomast ADD COLUMN IF NOT EXISTS addr1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS addr2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS addr3 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS adduser varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS allow varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS anualrpt varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS basketcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bentaxded varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bocat varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bosettpl varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bostatcyc varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bosubstat varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bosuffix varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS botitle varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS bsda varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS casmode varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cdslstatecd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS chid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS city varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cityseqno varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS clmemid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cntry varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS confwaive varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS declarec varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS depoflag varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS dpintno varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ecs varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS education varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS emailrta varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS emflag varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS exid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fax varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fhmother varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fhuid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fhuidflag varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fmlyaccflg varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS fromdt varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS geocd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS gpabpa varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS groupcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS gstin varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS gstregdt varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS incomecd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS instra_id varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS itcir varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS langcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS mentdis varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS nationcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS occupation varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS operate varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS padd1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS padd2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS padd3 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS panflag varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pcdslstatecd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pcity varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pcntry varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pldgind varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS poaid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS poapurpcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS poaregno varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS poatype varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pph1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pph2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ppin varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS productno varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pstate varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS relation varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS remarks varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS rgess varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS rmcode varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sebi varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS setupdt varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS sex varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS shmother varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS staff_rel varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS staffcd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS state varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS statecd varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS thmother varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS todt varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS tradid varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS zipcode varchar(100) NOT NULL DEFAULT '';
-- api.GetClientSegmentStatus(@cUCC): the client's registration status in force today, per company / segment
CREATE OR REPLACE FUNCTION sh2526.api_getclientsegmentstatus(cucc text)
RETURNS TABLE (ucc varchar, co varchar, segment varchar, status varchar) LANGUAGE sql STABLE AS $$
    SELECT trim(d.nse_alias)::varchar, c.co, c.system,
           coalesce((SELECT s.status FROM sh2526.itvfgetclientregstatus(d.subcd, c.co, localtimestamp) s), '')::varchar
    FROM sh2526.dlmast d CROSS JOIN admin.colist c WHERE upper(trim(d.nse_alias)) = upper(trim(cucc)) AND c.system <> '' ORDER BY c.co
$$;
-- sub-brokers / authorised persons (ap_getClientsList, ap_getStatus, ap_registerClients): dates as text, '' when not yet
CREATE TABLE IF NOT EXISTS sh2526.sbmast (sbcode varchar(10) PRIMARY KEY);
ALTER TABLE sh2526.sbmast ADD COLUMN IF NOT EXISTS shortcode varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS descr varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS dt_active varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS dt_close varchar(10) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS sbcode varchar(10) NOT NULL DEFAULT '';
ALTER TABLE sh2526.mailmast ADD COLUMN IF NOT EXISTS cc1 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cc2 varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.dlgroup (id serial PRIMARY KEY);
ALTER TABLE sh2526.dlgroup ADD COLUMN IF NOT EXISTS effectdate timestamp, ADD COLUMN IF NOT EXISTS type varchar(5) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS code varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS subcd varchar(20) NOT NULL DEFAULT '';
-- getDocument (CONTRACT): the application a mail comes from and the signed copy of an attachment
ALTER TABLE mail.ssmail2 ADD COLUMN IF NOT EXISTS appname varchar(20) NOT NULL DEFAULT '';
ALTER TABLE mail.ssmail2_attachment ADD COLUMN IF NOT EXISTS signed text NOT NULL DEFAULT '';

-- DailyExposure: each client's fund position per segment and day (FUNDPOSHIST), the clients' org codes
-- over time (ORGCLIENT; tree type MFA for the MF agents of MfAgentDashboard) and their dealer / RM codes
CREATE TABLE IF NOT EXISTS sh2526.fundposhist (
    id          serial        PRIMARY KEY,
    date        timestamp     NOT NULL,
    subcd       varchar(20)   NOT NULL DEFAULT '',
    branchid    varchar(10)   NOT NULL DEFAULT '',
    segment     varchar(10)   NOT NULL DEFAULT '',
    todatebal   numeric(15,2) NOT NULL DEFAULT 0,
    unclcr      numeric(15,2) NOT NULL DEFAULT 0,
    cashmrgn    numeric(15,2) NOT NULL DEFAULT 0,
    unclmrgn    numeric(15,2) NOT NULL DEFAULT 0,
    sharecash   numeric(15,2) NOT NULL DEFAULT 0,
    buydebit    numeric(15,2) NOT NULL DEFAULT 0,
    cashcomp    numeric(15,2) NOT NULL DEFAULT 0,
    sharemrgn   numeric(15,2) NOT NULL DEFAULT 0,
    initmargin  numeric(15,2) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS sh2526.orgclient (
    id          serial      PRIMARY KEY,
    subcd       varchar(20) NOT NULL DEFAULT '',
    orgcode     varchar(20) NOT NULL DEFAULT '',
    treetype    varchar(10) NOT NULL DEFAULT '',
    effectdate  timestamp   NOT NULL DEFAULT localtimestamp
);
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS dlrcode varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS rmcode varchar(10) NOT NULL DEFAULT '';
-- mutual funds (MfAgentDashboard, MfClientDashboard): MF clients (MFCLLIST: group, category A/B/C…), their
-- folios, folio balances per plan and transactions (TrType P purchase, Q switch in, T switch out, S redemption);
-- schemes (MFSCHEMEMAST), their AMFI codes (MFSCHEMES) and plans (MFSCHPLANS), as AmfiData merges them
CREATE TABLE IF NOT EXISTS sh2526.mfcllist (
    mfsubcd  varchar(20)  PRIMARY KEY,
    descr    varchar(100) NOT NULL DEFAULT '',
    groupcd  varchar(20)  NOT NULL DEFAULT '',
    cat      varchar(10)  NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.mffoliomast (
    foliocd     varchar(20) PRIMARY KEY,
    mfsubcd     varchar(20) NOT NULL DEFAULT '',
    mfsubcd1    varchar(20) NOT NULL DEFAULT '',
    mfsubcd2    varchar(20) NOT NULL DEFAULT '',
    holdnature  varchar(10) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.mffol_bal (
    foliocd    varchar(20)   NOT NULL,
    mfsplancd  varchar(20)   NOT NULL,
    units      numeric(18,4) NOT NULL DEFAULT 0,
    PRIMARY KEY (foliocd, mfsplancd)
);
CREATE TABLE IF NOT EXISTS sh2526.mftran (
    id          serial        PRIMARY KEY,
    foliocd     varchar(20)   NOT NULL DEFAULT '',
    mfsplancd   varchar(20)   NOT NULL DEFAULT '',
    amfschcode  varchar(20)   NOT NULL DEFAULT '',
    trtype      varchar(2)    NOT NULL DEFAULT '',
    trdt        timestamp     NOT NULL,
    qty         numeric(18,4) NOT NULL DEFAULT 0,
    amount      numeric(15,2) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS sh2526.mfschememast (
    mfschmstcd     varchar(20)  PRIMARY KEY,
    descr          varchar(200) NOT NULL DEFAULT '',
    customcat      varchar(50)  NOT NULL DEFAULT '',
    amfcat         varchar(100) NOT NULL DEFAULT '',
    amccode        varchar(20)  NOT NULL DEFAULT '',
    amftype        varchar(100) NOT NULL DEFAULT '',
    closedflag     varchar(10)  NOT NULL DEFAULT '',
    launch_date    timestamp,
    maturity_date  timestamp,
    tmp_loaddtl    text         NOT NULL DEFAULT '',
    tmp_mindtl     text         NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.mfschemes (
    amfschcode  varchar(20)  PRIMARY KEY,
    mfschmstcd  varchar(20)  NOT NULL DEFAULT '',
    descr_nav   varchar(200) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS sh2526.mfschplans (
    mfsplancd   varchar(20) PRIMARY KEY,
    amfschcode  varchar(20) NOT NULL DEFAULT '',
    plantype    varchar(20) NOT NULL DEFAULT '',
    isincode    varchar(20) NOT NULL DEFAULT '',
    rtaschcode  varchar(20) NOT NULL DEFAULT ''
);
-- the AMCs by AMFI's name for them (AmfiData gives a new scheme its amccode from here)
CREATE TABLE IF NOT EXISTS sh2526.mfamcmast (
    amfamccode  varchar(100) PRIMARY KEY,
    amccode     varchar(20)  NOT NULL DEFAULT ''
);
-- the NAV database GB_MF: daily closing NAVs per AMFI scheme code; GetMfNavCloseRate(code, date) is the
-- last NAV on or before the date (default today), GetPrevMfNavCloseRate the one before that; the current
-- database has GetMfNavCloseRate too (MfAgentDashboard calls it there)
CREATE SCHEMA IF NOT EXISTS gb_mf;
CREATE TABLE IF NOT EXISTS gb_mf.mfnav (
    amfschcode  varchar(20)   NOT NULL,
    navdate     date          NOT NULL,
    nav         numeric(18,4) NOT NULL,
    PRIMARY KEY (amfschcode, navdate)
);
CREATE OR REPLACE FUNCTION gb_mf.getmfnavcloserate(camfschcode text, dt timestamp DEFAULT localtimestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT n.nav FROM gb_mf.mfnav n WHERE n.amfschcode = camfschcode AND n.navdate <= dt ORDER BY n.navdate DESC LIMIT 1), 0)
$$;
CREATE OR REPLACE FUNCTION gb_mf.getprevmfnavcloserate(camfschcode text, dt timestamp DEFAULT localtimestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT n.nav FROM gb_mf.mfnav n WHERE n.amfschcode = camfschcode AND n.navdate <= dt ORDER BY n.navdate DESC LIMIT 1 OFFSET 1), 0)
$$;
CREATE OR REPLACE FUNCTION sh2526.getmfnavcloserate(camfschcode text, dt timestamp DEFAULT localtimestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$ SELECT gb_mf.getmfnavcloserate(camfschcode, dt) $$;
-- NewClientStatus: a client's registrations per company (dt_active / dt_close as yyyyMMdd text, '' when not
-- yet), the lead it came from (DLAGREE.leadcd), the staff history of the leads, and the client's ledger
-- balance over a comma-separated list of companies up to a date (debit - credit of the client ledger, account 62)
CREATE TABLE IF NOT EXISTS sh2526.dlmast_reg (
    subcd      varchar(20) NOT NULL,
    co         varchar(10) NOT NULL,
    dt_active  varchar(10) NOT NULL DEFAULT '',
    dt_close   varchar(10) NOT NULL DEFAULT '',
    PRIMARY KEY (subcd, co)
);
ALTER TABLE sh2526.dlagree ADD COLUMN IF NOT EXISTS leadcd varchar(20) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.stfleadhistory (
    id       serial       PRIMARY KEY,
    leadcd   varchar(20)  NOT NULL DEFAULT '',
    staffcd  varchar(20)  NOT NULL DEFAULT '',
    entrydt  timestamp    NOT NULL DEFAULT localtimestamp,
    booked   tbit         NOT NULL DEFAULT 0,
    remarks  varchar(250) NOT NULL DEFAULT ''
);
CREATE OR REPLACE FUNCTION sh2526.getledgerbalance(ccos text, caccd text, csubcd text, dt timestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce(sum(l.debit - l.credit), 0) FROM sh2526.ledger l
    WHERE l.subcd = csubcd AND l.co = ANY (string_to_array(replace(ccos, ' ', ''), ',')) AND l.date <= dt
$$;

-- updateIncomeRange: the DP master (DPCODE → DPID), the client's BO / beneficiary modification requests (BOMODMST for CDSL,
-- BENACMOD for NSDL), the income fields of DLMAST / DLAGREE and the yearly net worth (PMLGI_DMST)
ALTER TABLE sh2526.cdmast ADD COLUMN IF NOT EXISTS dpcode varchar(10) NOT NULL DEFAULT '';
ALTER TABLE sh2526.cllist ADD COLUMN IF NOT EXISTS benacccat varchar(2) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.bomodmst (id serial PRIMARY KEY, co varchar(10) NOT NULL DEFAULT '', benacnum varchar(16) NOT NULL DEFAULT '',
    branchid varchar(10) NOT NULL DEFAULT '', bocat varchar(2) NOT NULL DEFAULT '', incomecd varchar(2) NOT NULL DEFAULT '', entrydt timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE IF NOT EXISTS sh2526.benacmod (id serial PRIMARY KEY, co varchar(10) NOT NULL DEFAULT '', bencode varchar(16) NOT NULL DEFAULT '',
    branchid varchar(10) NOT NULL DEFAULT '', bencat varchar(2) NOT NULL DEFAULT '', bentype varchar(2) NOT NULL DEFAULT '',
    bensubtype varchar(2) NOT NULL DEFAULT '', grossincome varchar(2) NOT NULL DEFAULT '', entrydt timestamp NOT NULL DEFAULT localtimestamp);
ALTER TABLE sh2526.dlmast ADD COLUMN IF NOT EXISTS annincome varchar(50) NOT NULL DEFAULT '';
ALTER TABLE sh2526.dlagree ADD COLUMN IF NOT EXISTS grossincome varchar(2) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS incomedt timestamp;
CREATE TABLE IF NOT EXISTS sh2526.pmlgi_dmst (id serial PRIMARY KEY, subcd varchar(20) NOT NULL DEFAULT '', acc_descr varchar(20) NOT NULL DEFAULT '',
    networth varchar(20) NOT NULL DEFAULT '', networthdt varchar(10) NOT NULL DEFAULT '', annincome varchar(50) NOT NULL DEFAULT '');
-- ap_getCommission: brokerage per trade of the clients an AP (commcode) brings, and the AP's commission per unit
CREATE TABLE IF NOT EXISTS sh2526.trcommission (id serial PRIMARY KEY, trdt timestamp NOT NULL, subcd varchar(20) NOT NULL DEFAULT '',
    commcode varchar(10) NOT NULL DEFAULT '', qty numeric(18,3) NOT NULL DEFAULT 0, brkg_to numeric(15,4) NOT NULL DEFAULT 0,
    commission numeric(15,4) NOT NULL DEFAULT 0);
-- dbo.genLedgerData(companies, account group, account, from, to): the account's opening balance before the period (type 'A')
-- and its vouchers in the period (type 'V'), over the companies listed; the ledger keeps an AP's account under its SBCODE
ALTER TABLE sh2526.ledger ADD COLUMN IF NOT EXISTS cheqno varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS cheqdt date;
CREATE OR REPLACE FUNCTION sh2526.genledgerdata(ccolist text, cgroup text, caccd text, ddatefrom timestamp, ddateto timestamp)
RETURNS TABLE (type varchar, vrdt date, vrno varchar, narr varchar, cheqno varchar, cheqdt date, amtdr numeric, amtcr numeric) LANGUAGE sql STABLE AS $$
    SELECT 'A'::varchar, ddatefrom::date, ''::varchar, 'Opening Balance'::varchar, ''::varchar, NULL::date,
           greatest(sum(l.debit - l.credit), 0), greatest(sum(l.credit - l.debit), 0)
    FROM sh2526.ledger l WHERE l.co = ANY (string_to_array(ccolist, ',')) AND l.subcd = caccd AND l.date < ddatefrom::date
    UNION ALL
    SELECT 'V', l.date, l.vno, l.narration, l.cheqno, l.cheqdt, l.debit, l.credit
    FROM sh2526.ledger l WHERE l.co = ANY (string_to_array(ccolist, ',')) AND l.subcd = caccd AND l.date BETWEEN ddatefrom::date AND ddateto::date
$$;
-- dbo.genDpHoldingData(companies | NULL, subcd | NULL, date): holdings per beneficiary account and ISIN as of the date, from the DP transactions
CREATE OR REPLACE FUNCTION sh2526.gendpholdingdata(cco text, csubcd text, ddate timestamp)
RETURNS TABLE (co varchar, subcd varchar, benacnum varchar, isin varchar, descr varchar, qty numeric) LANGUAGE sql STABLE AS $$
    SELECT t.co, coalesce(c.subcd, '')::varchar, t.benacnum, t.isin, max(t.descr)::varchar, sum(CASE WHEN t.txntype = 'DEBIT' THEN -t.qty ELSE t.qty END)
    FROM sh2526.dptxn t LEFT JOIN sh2526.cdmast c ON c.clientid = t.benacnum
    WHERE (cco IS NULL OR t.co = ANY (string_to_array(replace(cco, ' ', ''), ','))) AND (csubcd IS NULL OR c.subcd = csubcd) AND t.date <= ddate::date
    GROUP BY t.co, c.subcd, t.benacnum, t.isin HAVING sum(CASE WHEN t.txntype = 'DEBIT' THEN -t.qty ELSE t.qty END) <> 0
    ORDER BY t.benacnum, t.isin
$$;

-- cash / bank vouchers (BCFILE): GenerateCashBankVoucher refuses a bank reference already entered; the back office's
-- GenerateEntry.ssnp (its stand-in) writes them
CREATE TABLE IF NOT EXISTS sh2526.bcfile (id serial PRIMARY KEY, vrno varchar(20) NOT NULL DEFAULT '', vrdt date, co varchar(10) NOT NULL DEFAULT '',
    subcd varchar(20) NOT NULL DEFAULT '', p_r varchar(1) NOT NULL DEFAULT '', amount numeric(15,2) NOT NULL DEFAULT 0, acno varchar(30) NOT NULL DEFAULT '',
    cheqno varchar(20) NOT NULL DEFAULT '', cheqdt varchar(10) NOT NULL DEFAULT '', bankref varchar(50) NOT NULL DEFAULT '', narr varchar(250) NOT NULL DEFAULT '',
    gateway varchar(20) NOT NULL DEFAULT '');
-- The REKYCMOD_* columns that accountModification's save (saveRequestsAndGeneratePDF, saveBank/DP/DDPI/Segment)
-- writes and its form PDF reads, the REKYC_CLOSURE(DET) ones of accountClosure's save, and the DLMAST / DLAGREE /
-- MAILMAST ones of its client master data (getMastData): text, or tbit (:b), numeric (:n), timestamp (:d).
-- Uploads are text (Encoding.Default), as the code keeps them.
DO $$
DECLARE r record; c text;
BEGIN
    FOR r IN SELECT * FROM (VALUES
        ('rekycmod_requests', 'ucc fetchdatafrom latitude longitude timestamp iskra:b'),
        ('rekycmod_kra', 'subcd ucc panfilename panfilecontent epanfilename epanfilecontent aadhaarfilename aadhaarfilecontent eaadhaarfilename eaadhaarfilecontent eaadhaarphotofilename eaadhaarphotofilecontent'),
        ('rekycmod_mobile', 'subcd ucc'),
        ('rekycmod_email', 'subcd ucc'),
        ('rekycmod_address', 'subcd ucc addprf add1 add2 add3 city pin state country addprffilename addprffilecontent cor_addprf cor_add1 cor_add2 cor_add3 cor_city cor_pin cor_state cor_country cor_addprffilename cor_addprffilecontent'),
        ('rekycmod_dob', 'subcd ucc dobprf dobprffilename dobprffilecontent'),
        ('rekycmod_income', 'subcd ucc incomeprf incomerange incomeprffilename incomeprffilecontent incomeprffile2name incomeprffile2content'),
        ('rekycmod_authrep', 'subcd ucc kycno relation fatherspousename mothername dob gender nationality address pan aadhaar mobile email photofilename photofilecontent signaturefilename signaturefilecontent panfilename panfilecontent aadhaarfilename aadhaarfilecontent'),
        ('rekycmod_bank', 'subcd ucc type bankcd rtgs micr acno acname validation apivalidation apisuccess apiresponse bankvalidationfilename bankvalidationfilecontent'),
        ('rekycmod_dp', 'subcd ucc type dpname clientmasterfilename clientmasterfilecontent'),
        ('rekycmod_ddpi', 'subcd ucc'),
        ('rekycmod_nominee', 'subcd ucc nomineeno prefix relation percent add1 add2 add3 city pincode state country mobile phone email idtype idnumber idfilename idfilecontent dob isminor:b gdprefix gddescr gdrelation gdadd1 gdadd2 gdadd3 gdcity gdpincode gdstate gdcountry gdmobile gdphone gdemail gdidtype gdidnumber gdidfilename gdidfilecontent'),
        ('rekycmod_segment', 'subcd ucc system co currentstatus documenttype documentfilename documentfilecontent documentfile2name documentfile2content'),
        ('rekyc_closure', 'latitude longitude timestamp'),
        ('rekyc_closuredet', 'reason targetdpid targetclientid attachedfilename attachedfilecontent'),
        ('dlmast', 'subbranchid exchange membercode clienttype res_email contact2 c_desig2 contact3 c_desig3 c_pan1 c_pan2 c_pan3 c_add1 c_add2 c_add3 c_phone1 c_phone2
            c_phone3 c_email1 c_email2 c_email3 email2 email3 website marriage_anniv other_occation other_occation_type other_occation_date intro_by itfileno
            groupcd sbrok_per:n driskgrp friskgrp mriskgrp margin operationmode mindeposit:n maxdeposit:n cf_charged slabcd extra_cf:n del_pref bd_margin:n
            obl_limit:n mark sebi_reg notes mapin_id photoprf addprf pan_verify:b gir_no trancharge:n demcharge:n bdlcharge:n bncharge:n staxcharge:n acc_accd
            acc_subcod holdfundpo:b holddelv:b holdalways:b excludeholdbackrelease:b del2branch:b delmargin:n whichmrgn delalways:b cb_del:b cb_holdr:b cb_fundp:b
            cb_exp:b ndcf:n ge_margin:n cont_group form_ab reg_recvd:b print_df print_delv dlrcode clientcat preflanguage diff_brkg:b intro_rel intro_id
            wardcircle passport pp_place pp_date pp_edate drvlicense dl_place dl_date dl_edate voter_id vid_place vid_date rationid rc_place rc_date reg_no
            reg_auth reg_place reg_date bank bankbranch bankactype bankacnum micrno more_accnt sett_mode client_oth contact clientcatd ordervalue introdescr
            reg_nse:b reg_nfo:b reg_bse:b reg_bfo:b reg_cse:b reg_dse:b reg_ncdex:b reg_mcx:b reg_mf:b reg_nbfc:b reg_dgcx:b reg_nmceil:b reg_cnfo:b reg_cmfo:b
            reg_cbfo:b reg_pms:b reg_icfo:b reg_nmfs:b reg_nsfo:b reg_kcfo:b reg_usfo:b sbcode_mf fathernm empname guardian cntfather designatn state commncedt
            intro_cat intro_fath tm_relatn tm_relasta tm_dirctnm directcl dealmode familycd schemecd cust_nsecd cust_nsecd97a cust_bsecd cbankcd_bse cust_nfocd
            cust_bfocd cust_mcfocd cust_ucc shortucc showstt:b rmcode srepcode collectinststt:b swapuccmapin:b web_login:b fpwdchange:b pwdseton:d locked:b
            managercd stptype funding fundint:b nointerest:b econtract:b rbipermissionno printcode nbfc_mrgn:n nbfc_max:n nbfc_tt cm_tt nbfcactivedt nbfcsuspdt
            fobranchid fogroupid annincome verifydone:b closeoutdt:d ispms:b donotprint:b dailyexp:b pmsscheme feescode pmsstartdt clriskprofile ignorezero:b
            lshortcntrno occupation gender provstt:b retcheqflag:b runningdt code_occupation taxstatus kycstatus paymentmode guardiannm guardianpan nomineenm
            nomineerel nmfs_state csc_dtl figsttax:b showbnt:b'),
        ('dlagree', 'intadd1 intadd2 intadd3 intcity intpin intph intcountry intidproof intno intexpdt:d othaction regpending othnotes nbfc_roce:n orgcode paymode
            isucctrade:b disallowbk:b pmsmodalcd pmssegtype pmscustucc isemail:b issms:b uid rbipermissiondt:d nri_nro relationship masterpan applno appldt:d
            panflg exempt exemptcat panexemptprof ipvdt:d nation nationoth compstatus compstatusoth resindstatus resnindstatus corstate corcountry coraddrprof
            coraddrprofid coraddrprofdt:d ispermaddr permstate permcountry permaddrprof permaddrprofid permaddrprofdt:d grossincome occupdtl occupdtloth pepconn
            docsubmdtl interrefno maritalstatus networth networthdt:d incorplace othinfo krarelation kraexpdt:d kraverifdt:d kradescr nbfcfo:b nbfcfocash:b
            ipvname ipvdesig ipvorg c_city1 c_city2 c_city3 c_pin1 c_pin2 c_pin3 c_state1 c_state2 c_state3 c_country1 c_country2 c_country3 idproof idproofoth
            partnernos reg_csense:b reg_csenfo:b reg_mxeq:b reg_mxfo:b reg_ucx:b reg_nseds:b reg_bmfs:b reg_nslb:b reg_nspt:b reg_nfocom:b reg_bfocom:b
            reg_bfoinx:b reg_nfoinx:b incomedt:d dincont1 dincont2 dincont3 statecity nbfcnotes mtfnotes spiceexpdt:d agreementformno plshareper:n f_add1 f_add2
            f_add3 f_city f_pin f_state f_country f_resphone f_resfax f_offphone f_offfax f_mobile modeofac jholdname2 jholdname3 jholdpan2 jholdpan3 emailact:b
            emailactdt:d nomineeadd1 nomineeadd2 nomineecity nomineepin nomineephone nomineepan nomineeadhar nomineeemail orderfileformat ischrgsms:b kyccd
            guardkyccd jhld2kyccd jhld3kyccd cont1kyccd cont2kyccd cont3kyccd mailverification:b physicalverification:b excludep5:b leadcd fatkaletdt:d gstin
            gstregdt:d ldonotbackcaltaxableval:b pmsdivtarget:n cust_cdscd mindeposit_debit:n netbrkgrndtype nameonpan'),
        ('mailmast', 'iddescr cc1stat cc2stat automatic:b regpending')
    ) v(t, cols) LOOP
        FOREACH c IN ARRAY regexp_split_to_array(trim(r.cols), '\s+') LOOP
            EXECUTE format('ALTER TABLE sh2526.%I ADD COLUMN IF NOT EXISTS %I %s', r.t, split_part(c, ':', 1), CASE split_part(c, ':', 2)
                WHEN 'b' THEN 'tbit NOT NULL DEFAULT 0' WHEN 'n' THEN 'numeric(18,4) NOT NULL DEFAULT 0' WHEN 'd' THEN 'timestamp NULL' ELSE 'text NOT NULL DEFAULT ''''' END);
        END LOOP;
    END LOOP;
END $$;
-- the broker's address, contacts and registrations, which the modification form prints (the eKYC opening kit reads them too)
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS add1 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS add2 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS add3 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS city varchar(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS pin varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS statecd varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS phones varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS email varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS telefax varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS sebi_reg varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS corpweb varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS compladd1 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS compladd2 varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS compladd3 varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS complcity varchar(50) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS complpin varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ccarephone varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ccareemail varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS cocin varchar(30) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS gstin varchar(20) NOT NULL DEFAULT '';
-- the client's open, registered demat accounts that the page lists (getDPTable)
ALTER TABLE sh2526.cdmast ADD COLUMN IF NOT EXISTS closed tbit NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS regpending tbit NOT NULL DEFAULT 0;
-- where the client signs the modification form (page-x,y,height,width; of the plain db/REKYC_MODIFICATION_KIT_TEMPLATE.docx)
INSERT INTO admin.sysdata (cdataid, cdata, descr) VALUES ('REKYC_MOD_COORDINATES_KYC_SETUP',
    '{"CommonPages":"1-20,30,60,103;","Nomination":"","OptOutNomination":"","DDPIAddition":""}', 'modification form: e-sign places')
ON CONFLICT (cdataid, co, user_id) DO NOTHING;
-- RTRIM of a date (getMastData trims DLMAST.BIRTH_DATE): public.rtrim(date), in the TorriRelAPI/ block

-- Client_MtfRequest: the MTF company's compliance mail (COLIST), the day's settlement trades (SETTSH), the exchanges'
-- group-1 security lists by date (GROUP1SEC) and the client's MTF funding requests (MTFREQUEST: Qty < 0 funds a purchase)
ALTER TABLE admin.colist ADD COLUMN IF NOT EXISTS complemail varchar(100) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.settsh (id serial PRIMARY KEY, co varchar(10) NOT NULL DEFAULT '', trdt timestamp NOT NULL,
    subcd varchar(20) NOT NULL DEFAULT '', itemcd varchar(20) NOT NULL DEFAULT '', type varchar(20) NOT NULL DEFAULT '',
    buyqty numeric(14,0) NOT NULL DEFAULT 0, buyrate numeric(14,4) NOT NULL DEFAULT 0, buycost numeric(14,4) NOT NULL DEFAULT 0,
    saleqty numeric(14,0) NOT NULL DEFAULT 0, salerate numeric(14,4) NOT NULL DEFAULT 0, salecost numeric(14,4) NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS sh2526.group1sec (id serial PRIMARY KEY, dt date NOT NULL, system varchar(10) NOT NULL DEFAULT '',
    itemcd varchar(20) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS sh2526.mtfrequest (npk serial PRIMARY KEY, co varchar(10) NOT NULL DEFAULT '', trdt timestamp NOT NULL,
    subcd varchar(20) NOT NULL DEFAULT '', itemcd varchar(20) NOT NULL DEFAULT '', qty numeric(14,0) NOT NULL DEFAULT 0,
    actrate numeric(14,4) NOT NULL DEFAULT 0, netrate numeric(14,4) NOT NULL DEFAULT 0, amount numeric(15,2) NOT NULL DEFAULT 0,
    loginby varchar(20) NOT NULL DEFAULT '', loginusername varchar(50) NOT NULL DEFAULT '', confdtime timestamp,
    ipaddress varchar(50) NOT NULL DEFAULT '');
-- dbo.getMTFStock(subcd, itemcd, date): the client's MTF-funded quantity of the item up to the date
CREATE OR REPLACE FUNCTION sh2526.getmtfstock(csubcd text, citemcd text, dt timestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce(sum(r.qty), 0) FROM sh2526.mtfrequest r WHERE r.subcd = csubcd AND r.itemcd = citemcd AND r.trdt <= dt
$$;
-- dbo.IsGroup1Sec(itemcd, date, system): 1 when the item is on the exchange's latest group-1 list of or before the date
CREATE OR REPLACE FUNCTION sh2526.isgroup1sec(citemcd text, ddate timestamp, csystem text)
RETURNS int LANGUAGE sql STABLE AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM sh2526.group1sec g WHERE g.itemcd = citemcd AND g.system = csystem
        AND g.dt = (SELECT max(l.dt) FROM sh2526.group1sec l WHERE l.system = csystem AND l.dt <= ddate::date)) THEN 1 ELSE 0 END
$$;
-- dbo.getSingleLedgerBalance(co, account group, subcd, date): the account's balance (debit - credit) in one company up to the date
CREATE OR REPLACE FUNCTION sh2526.getsingleledgerbalance(cco text, caccd text, csubcd text, dt timestamp)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce(sum(l.debit - l.credit), 0) FROM sh2526.ledger l WHERE l.co = cco AND l.subcd = csubcd AND l.date <= dt
$$;
-- ReKYC/eSign: the client's DP accounts as ReKYC/eSign reads them for the kit (getDPDetailsDataTable)
ALTER TABLE sh2526.cdmast ADD COLUMN IF NOT EXISTS dpcode varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS poa_recvd tbit NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS nbfc_poa tbit NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS regpending tbit NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS closed tbit NOT NULL DEFAULT 0;
ALTER TABLE sh2526.cllist ADD COLUMN IF NOT EXISTS branchid varchar(10) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bentype varchar(10) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ben1holder varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS ben2holder varchar(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS ben3holder varchar(100) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS bosuspdt varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS benclosedt varchar(20) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS activedt varchar(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS benstat varchar(20) NOT NULL DEFAULT '';

-- Jobs of the libraries 001 and 003
-- ssGenerateSMS.GenerateSms queues and ssDigitSMS.SendSMS sends: the SMS queue of the year's database (<db>.dbo.SMS), one row per message
CREATE TABLE IF NOT EXISTS sh2526.sms (
    slno        serial        PRIMARY KEY,
    id          varchar(30)   NOT NULL DEFAULT '',
    idtype      varchar(20)   NOT NULL DEFAULT '',
    idname      varchar(100)  NOT NULL DEFAULT '',
    date        timestamp,
    mobileno    varchar(20)   NOT NULL DEFAULT '',
    contents    text          NOT NULL DEFAULT '',
    status      integer       NOT NULL DEFAULT 0,
    sentdate    timestamp,
    senttime    timestamp,
    statuscode  varchar(50)   NOT NULL DEFAULT '',
    message     varchar(250)  NOT NULL DEFAULT '',
    priority    integer       NOT NULL DEFAULT 0,
    dltcontid   varchar(30)   NOT NULL DEFAULT ''
);
-- shEntityBanks of a DP segment (NSDL / CDSL): the beneficiary's bank account and its MICR / branch number in CLLIST,
-- named by the DP's bank master (DPBANKMAST: MICR + MICR id → bank code and name)
ALTER TABLE sh2526.cllist ADD COLUMN IF NOT EXISTS benbnkac varchar(30) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS micrcode varchar(9) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS divbrnum varchar(10) NOT NULL DEFAULT '';
CREATE TABLE IF NOT EXISTS sh2526.dpbankmast (
    micr      varchar(9)   NOT NULL,
    micridnt  varchar(10)  NOT NULL DEFAULT '',
    bankcd    varchar(10)  NOT NULL DEFAULT '',
    name      varchar(100) NOT NULL DEFAULT '',
    PRIMARY KEY (micr, micridnt)
);
-- dbo.GetMFSubcdLinkedWithSubcd(subcd) (shFunctions): the mutual-fund client code of a trading client, '' when it has
-- none; an MF client is linked to the trading client of the same code (as MfAgentDashboard joins MFCLLIST to it)
CREATE OR REPLACE FUNCTION sh2526.getmfsubcdlinkedwithsubcd(csubcd text) RETURNS varchar LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT m.mfsubcd FROM sh2526.mfcllist m WHERE upper(trim(m.mfsubcd)) = upper(trim(csubcd)) LIMIT 1), '')::varchar
$$;

SELECT admin.ss_refresh_datadict();
