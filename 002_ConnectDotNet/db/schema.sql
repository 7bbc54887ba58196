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

-- area: Root
-- ApiCallsLog: outgoing/incoming API calls (CommonFunctions.SaveApiCallsRequestLog / SaveApiCallsResponseLog / getApiCallsLog)
CREATE TABLE IF NOT EXISTS admin.apicallslog (
    logid             varchar(40)  NOT NULL PRIMARY KEY,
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
    requesttime       timestamp    NOT NULL DEFAULT localtimestamp,
    responsedata      text,
    encryptedresponse text,
    responsetime      timestamp
);
-- other areas make admin.apicallslog in another layout: the columns used here are added to it (and to sh2526.apicallslog, which
-- GetDbTableName may find first)
ALTER TABLE admin.apicallslog ADD COLUMN IF NOT EXISTS logid varchar(40), ADD COLUMN IF NOT EXISTS reference varchar(200),
    ADD COLUMN IF NOT EXISTS apiname varchar(60), ADD COLUMN IF NOT EXISTS direction varchar(10), ADD COLUMN IF NOT EXISTS sourceurl text,
    ADD COLUMN IF NOT EXISTS apiurl text, ADD COLUMN IF NOT EXISTS hostaddress varchar(60), ADD COLUMN IF NOT EXISTS requestheader text,
    ADD COLUMN IF NOT EXISTS requestdata text, ADD COLUMN IF NOT EXISTS reqtype varchar(60), ADD COLUMN IF NOT EXISTS reqid varchar(60),
    ADD COLUMN IF NOT EXISTS requesttime timestamp, ADD COLUMN IF NOT EXISTS responsedata text, ADD COLUMN IF NOT EXISTS encryptedresponse text,
    ADD COLUMN IF NOT EXISTS responsetime timestamp;
ALTER TABLE IF EXISTS sh2526.apicallslog ADD COLUMN IF NOT EXISTS logid varchar(40), ADD COLUMN IF NOT EXISTS reference varchar(200),
    ADD COLUMN IF NOT EXISTS apiname varchar(60), ADD COLUMN IF NOT EXISTS direction varchar(10), ADD COLUMN IF NOT EXISTS sourceurl text,
    ADD COLUMN IF NOT EXISTS apiurl text, ADD COLUMN IF NOT EXISTS hostaddress varchar(60), ADD COLUMN IF NOT EXISTS requestheader text,
    ADD COLUMN IF NOT EXISTS requestdata text, ADD COLUMN IF NOT EXISTS reqtype varchar(60), ADD COLUMN IF NOT EXISTS reqid varchar(60),
    ADD COLUMN IF NOT EXISTS requesttime timestamp, ADD COLUMN IF NOT EXISTS responsedata text, ADD COLUMN IF NOT EXISTS encryptedresponse text,
    ADD COLUMN IF NOT EXISTS responsetime timestamp;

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
-- MTF registration (Client_MtfReg.aspx): the client's flag and the agreement text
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

-- keep this call last: it describes everything created above
SELECT admin.ss_refresh_datadict();
