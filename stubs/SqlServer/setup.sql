-- Stand-in for Microsoft SQL Server that hands the work to PostgreSQL.
-- This file: the SQL Server functions and operators that T-SQL queries use and PostgreSQL lacks,
-- given to PostgreSQL in schema public (which is on every connection's search_path). The stand-in
-- rewrites only what cannot be a function or operator (see Rewriter.cs). Run by start-db.sh as the
-- database owner before the program's own schema; safe to run again.
SET client_min_messages = warning;

-- '+' on strings: 'a' + col + 'b'
CREATE OR REPLACE FUNCTION public.tsql_textcat(a text, b text) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT a || b';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_textcat);
    END IF;
END $$;

-- '+' of a string and a number is a number in T-SQL (the string converts, '' to 0): SUBSTRING(code, 3, 8) + 1
CREATE OR REPLACE FUNCTION public.tsql_num(a text) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT coalesce(nullif(trim(a), ''''), ''0'')::numeric';
CREATE OR REPLACE FUNCTION public.tsql_textplusint(a text, b integer) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT (public.tsql_num(a) + b)::integer';
CREATE OR REPLACE FUNCTION public.tsql_intplustext(a integer, b text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT (a + public.tsql_num(b))::integer';
CREATE OR REPLACE FUNCTION public.tsql_textplusnum(a text, b numeric) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT public.tsql_num(a) + b';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'integer'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = integer, FUNCTION = public.tsql_textplusint);
        CREATE OPERATOR public.+ (LEFTARG = integer, RIGHTARG = text, FUNCTION = public.tsql_intplustext);
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = numeric, FUNCTION = public.tsql_textplusnum);
    END IF;
END $$;

-- bit columns: a table column of type tbit (0 or 1) reaches the client as bit (System.Boolean), and
-- T-SQL's flag = 1, ISNULL(flag, 0), SUM(flag) keep working on it. CAST(x AS bit) gives a boolean;
-- booleans compare with 0 and 1 and are stored from 0 and 1 as well.
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'tbit' AND typnamespace = 'public'::regnamespace) THEN
        CREATE DOMAIN public.tbit AS smallint CHECK (VALUE IN (0, 1));
    END IF;
END $$;
CREATE OR REPLACE FUNCTION public.tsql_booleq(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a = (b <> 0)';
CREATE OR REPLACE FUNCTION public.tsql_boolne(a boolean, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a <> (b <> 0)';
CREATE OR REPLACE FUNCTION public.tsql_intbooleq(a integer, b boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT (a <> 0) = b';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'boolean'::regtype AND oprright = 'integer'::regtype) THEN
        CREATE OPERATOR public.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.tsql_booleq);
        CREATE OPERATOR public.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = public.tsql_boolne);
        CREATE OPERATOR public.= (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = public.tsql_intbooleq);
    END IF;
END $$;
UPDATE pg_cast SET castcontext = 'a' WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype;

-- datetime + n / - n: days
CREATE OR REPLACE FUNCTION public.tsql_tsplus(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a + n * interval ''1 day''';
CREATE OR REPLACE FUNCTION public.tsql_tsminus(a timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT a - n * interval ''1 day''';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'timestamp'::regtype AND oprright = 'numeric'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = public.tsql_tsplus);
        CREATE OPERATOR public.- (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = public.tsql_tsminus);
    END IF;
END $$;

-- ISNULL(a, b)
-- ISNULL(a, b)
CREATE OR REPLACE FUNCTION public.isnull(a anycompatible, b anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce(a, b)';
CREATE OR REPLACE FUNCTION public.isnull(a text, b text) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce(a, b)';
CREATE OR REPLACE FUNCTION public.iif(c boolean, a anycompatible, b anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN c THEN a ELSE b END';

-- dates
CREATE OR REPLACE FUNCTION public.getdate() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT clock_timestamp()::timestamp(3)';
CREATE OR REPLACE FUNCTION public.sysdatetime() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT clock_timestamp()::timestamp';
CREATE OR REPLACE FUNCTION public.getutcdate() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT (clock_timestamp() AT TIME ZONE ''UTC'')::timestamp(3)';

-- any date-like value as a timestamp; a number counts days from 1900-01-01 as in T-SQL
CREATE OR REPLACE FUNCTION public.tsql_ts(v anyelement) RETURNS timestamp LANGUAGE plpgsql IMMUTABLE AS $$
BEGIN
    IF v IS NULL THEN RETURN NULL; END IF;
    IF pg_typeof(v) IN ('integer'::regtype, 'bigint'::regtype, 'smallint'::regtype, 'numeric'::regtype, 'double precision'::regtype) THEN
        RETURN timestamp '1900-01-01' + (v::text::numeric) * interval '1 day';
    END IF;
    RETURN v::text::timestamp;
END $$;

CREATE OR REPLACE FUNCTION public.dateadd(part text, n numeric, d anyelement) RETURNS timestamp LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE t timestamp := public.tsql_ts(d);
BEGIN
    RETURN CASE lower(part)
        WHEN 'year' THEN t + trunc(n) * interval '1 year'
        WHEN 'quarter' THEN t + trunc(n) * interval '3 months'
        WHEN 'month' THEN t + trunc(n) * interval '1 month'
        WHEN 'week' THEN t + trunc(n) * interval '7 days'
        WHEN 'hour' THEN t + trunc(n) * interval '1 hour'
        WHEN 'minute' THEN t + trunc(n) * interval '1 minute'
        WHEN 'second' THEN t + trunc(n) * interval '1 second'
        WHEN 'millisecond' THEN t + trunc(n) * interval '1 millisecond'
        WHEN 'microsecond' THEN t + trunc(n) * interval '1 microsecond'
        ELSE t + trunc(n) * interval '1 day' END;
END $$;

CREATE OR REPLACE FUNCTION public.datediff(part text, a anyelement, b anycompatible) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE x timestamp := public.tsql_ts(a); y timestamp := public.tsql_ts(b);
BEGIN
    RETURN CASE lower(part)
        WHEN 'year' THEN extract(year FROM y) - extract(year FROM x)
        WHEN 'quarter' THEN (extract(year FROM y) - extract(year FROM x)) * 4 + extract(quarter FROM y) - extract(quarter FROM x)
        WHEN 'month' THEN (extract(year FROM y) - extract(year FROM x)) * 12 + extract(month FROM y) - extract(month FROM x)
        WHEN 'week' THEN (date_trunc('day', y)::date - date_trunc('day', x)::date + extract(dow FROM x)::int) / 7
        WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', y) - date_trunc('hour', x)) / 3600)
        WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', y) - date_trunc('minute', x)) / 60)
        WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', y) - date_trunc('second', x)))
        WHEN 'millisecond' THEN floor(extract(epoch FROM y - x) * 1000)
        ELSE y::date - x::date END;
END $$;

CREATE OR REPLACE FUNCTION public.datepart(part text, d anyelement) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE t timestamp := public.tsql_ts(d);
BEGIN
    RETURN CASE lower(part)
        WHEN 'year' THEN extract(year FROM t) WHEN 'quarter' THEN extract(quarter FROM t) WHEN 'month' THEN extract(month FROM t)
        WHEN 'dayofyear' THEN extract(doy FROM t) WHEN 'week' THEN extract(week FROM t) WHEN 'weekday' THEN extract(dow FROM t) + 1
        WHEN 'hour' THEN extract(hour FROM t) WHEN 'minute' THEN extract(minute FROM t) WHEN 'second' THEN floor(extract(second FROM t))
        WHEN 'millisecond' THEN floor(extract(milliseconds FROM t))::int % 1000
        ELSE extract(day FROM t) END;
END $$;

CREATE OR REPLACE FUNCTION public.datename(part text, d anyelement) RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE t timestamp := public.tsql_ts(d);
BEGIN
    RETURN CASE lower(part) WHEN 'month' THEN trim(to_char(t, 'FMMonth')) WHEN 'weekday' THEN trim(to_char(t, 'FMDay'))
        ELSE public.datepart(part, t)::text END;
END $$;

CREATE OR REPLACE FUNCTION public.year(d anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM public.tsql_ts(d))::int';
CREATE OR REPLACE FUNCTION public.month(d anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM public.tsql_ts(d))::int';
CREATE OR REPLACE FUNCTION public.day(d anyelement) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM public.tsql_ts(d))::int';
CREATE OR REPLACE FUNCTION public.eomonth(d anyelement) RETURNS date LANGUAGE sql IMMUTABLE AS
    'SELECT (date_trunc(''month'', public.tsql_ts(d)) + interval ''1 month'' - interval ''1 day'')::date';

-- CONVERT(varchar, value, style) and CONVERT(datetime, text, style); the stand-in writes these calls
CREATE OR REPLACE FUNCTION public.tsql_convert_text(v anyelement, style integer) RETURNS text LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE t timestamp;
BEGIN
    IF v IS NULL THEN RETURN NULL; END IF;
    IF pg_typeof(v) NOT IN ('timestamp without time zone'::regtype, 'timestamp with time zone'::regtype, 'date'::regtype) THEN
        RETURN v::text;
    END IF;
    t := v::text::timestamp;
    RETURN CASE style
        WHEN 1 THEN to_char(t, 'MM/DD/YY') WHEN 101 THEN to_char(t, 'MM/DD/YYYY')
        WHEN 2 THEN to_char(t, 'YY.MM.DD') WHEN 102 THEN to_char(t, 'YYYY.MM.DD')
        WHEN 3 THEN to_char(t, 'DD/MM/YY') WHEN 103 THEN to_char(t, 'DD/MM/YYYY')
        WHEN 4 THEN to_char(t, 'DD.MM.YY') WHEN 104 THEN to_char(t, 'DD.MM.YYYY')
        WHEN 5 THEN to_char(t, 'DD-MM-YY') WHEN 105 THEN to_char(t, 'DD-MM-YYYY')
        WHEN 6 THEN to_char(t, 'DD Mon YY') WHEN 106 THEN to_char(t, 'DD Mon YYYY')
        WHEN 7 THEN to_char(t, 'Mon DD, YY') WHEN 107 THEN to_char(t, 'Mon DD, YYYY')
        WHEN 8 THEN to_char(t, 'HH24:MI:SS') WHEN 108 THEN to_char(t, 'HH24:MI:SS')
        WHEN 10 THEN to_char(t, 'MM-DD-YY') WHEN 110 THEN to_char(t, 'MM-DD-YYYY')
        WHEN 11 THEN to_char(t, 'YY/MM/DD') WHEN 111 THEN to_char(t, 'YYYY/MM/DD')
        WHEN 12 THEN to_char(t, 'YYMMDD') WHEN 112 THEN to_char(t, 'YYYYMMDD')
        WHEN 20 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS') WHEN 120 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS')
        WHEN 21 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 121 THEN to_char(t, 'YYYY-MM-DD HH24:MI:SS.MS')
        WHEN 23 THEN to_char(t, 'YYYY-MM-DD')
        WHEN 126 THEN to_char(t, 'YYYY-MM-DD"T"HH24:MI:SS.MS')
        ELSE to_char(t, 'Mon DD YYYY HH12:MIAM') END;
END $$;

CREATE OR REPLACE FUNCTION public.tsql_convert_date(v text, style integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN v IS NULL OR trim(v) = '' THEN NULL
        WHEN style IN (3, 103, 4, 104, 5, 105) THEN to_timestamp(v, 'DD/MM/YYYY HH24:MI:SS')::timestamp
        WHEN style IN (1, 101, 10, 110) THEN to_timestamp(v, 'MM/DD/YYYY HH24:MI:SS')::timestamp
        WHEN style IN (12, 112) THEN to_timestamp(v, 'YYYYMMDD')::timestamp
        WHEN style IN (6, 106) THEN to_timestamp(v, 'DD Mon YYYY')::timestamp
        ELSE v::timestamp END
$$;

-- strings
CREATE OR REPLACE FUNCTION public.len(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim(s))';
CREATE OR REPLACE FUNCTION public.len(n numeric) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(n::text)';
CREATE OR REPLACE FUNCTION public.datalength(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT octet_length(s)';
CREATE OR REPLACE FUNCTION public.datalength(b bytea) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT octet_length(b)';
CREATE OR REPLACE FUNCTION public.charindex(sub text, s text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT strpos(s, sub)';
CREATE OR REPLACE FUNCTION public.charindex(sub text, s text, start integer) RETURNS integer LANGUAGE sql IMMUTABLE AS
    'SELECT CASE WHEN strpos(substr(s, greatest(start, 1)), sub) = 0 THEN 0 ELSE strpos(substr(s, greatest(start, 1)), sub) + greatest(start, 1) - 1 END';
CREATE OR REPLACE FUNCTION public.space(n integer) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat('' '', n)';
CREATE OR REPLACE FUNCTION public.replicate(s text, n integer) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat(s, n)';
CREATE OR REPLACE FUNCTION public.stuff(s text, start integer, n integer, r text) RETURNS text LANGUAGE sql IMMUTABLE AS
    'SELECT overlay(s placing r from start for n)';
CREATE OR REPLACE FUNCTION public.str(n numeric, len integer DEFAULT 10, decimals integer DEFAULT 0) RETURNS text LANGUAGE sql IMMUTABLE AS
    'SELECT lpad(round(n, decimals)::text, len)';
CREATE OR REPLACE FUNCTION public.isnumeric(s text) RETURNS integer LANGUAGE sql IMMUTABLE AS
    'SELECT CASE WHEN s ~ ''^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)([eE][-+]?[0-9]+)?\s*$'' THEN 1 ELSE 0 END';
CREATE OR REPLACE FUNCTION public.round(v double precision, n integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS
    'SELECT round(v::numeric, n)::double precision';

-- identity of the last insert (SELECT @@IDENTITY / SCOPE_IDENTITY())
CREATE OR REPLACE FUNCTION public.scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
BEGIN
    RETURN lastval();
EXCEPTION WHEN object_not_in_prerequisite_state THEN
    RETURN NULL;
END $$;

CREATE OR REPLACE FUNCTION public.newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';

-- datetime = '' / <> '': '' is 1900-01-01 in T-SQL (the rewriter types '' in a condition as text)
CREATE OR REPLACE FUNCTION public.tsql_tstext(b text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS
    'SELECT CASE WHEN trim(b) = '''' THEN timestamp ''1900-01-01'' ELSE b::timestamp END';
CREATE OR REPLACE FUNCTION public.tsql_tseqtext(a timestamp, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a = public.tsql_tstext(b)';
CREATE OR REPLACE FUNCTION public.tsql_tsnetext(a timestamp, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a <> public.tsql_tstext(b)';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'timestamp'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR public.= (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = public.tsql_tseqtext);
        CREATE OPERATOR public.<> (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = public.tsql_tsnetext);
    END IF;
END $$;

-- text compares as under SQL Server's default collation: = and <> without regard to case or trailing
-- spaces, LIKE without regard to case. The stand-in's search_path names pg_catalog after public, so
-- these stand before PostgreSQL's own text operators (their bodies name pg_catalog's).
CREATE OR REPLACE FUNCTION public.tsql_texteq(a text, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
    'SELECT pg_catalog.lower(pg_catalog.rtrim(a)) OPERATOR(pg_catalog.=) pg_catalog.lower(pg_catalog.rtrim(b))';
CREATE OR REPLACE FUNCTION public.tsql_textne(a text, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
    'SELECT pg_catalog.lower(pg_catalog.rtrim(a)) OPERATOR(pg_catalog.<>) pg_catalog.lower(pg_catalog.rtrim(b))';
CREATE OR REPLACE FUNCTION public.tsql_textlike(a text, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a OPERATOR(pg_catalog.~~*) b';
CREATE OR REPLACE FUNCTION public.tsql_textnotlike(a text, b text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a OPERATOR(pg_catalog.!~~*) b';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '~~' AND oprnamespace = 'public'::regnamespace) THEN
        CREATE OPERATOR public.= (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_texteq, NEGATOR = OPERATOR(public.<>));
        CREATE OPERATOR public.<> (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_textne, NEGATOR = OPERATOR(public.=));
        CREATE OPERATOR public.~~ (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_textlike, NEGATOR = OPERATOR(public.!~~));
        CREATE OPERATOR public.!~~ (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_textnotlike, NEGATOR = OPERATOR(public.~~));
    END IF;
END $$;

-- a string compares with an integer as a number, as in T-SQL (the string converts, '' to 0): UserDocId IN (SELECT requestId ...)
CREATE OR REPLACE FUNCTION public.tsql_texteqint(a text, b integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT public.tsql_num(a) = b';
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'text'::regtype AND oprright = 'integer'::regtype) THEN
        CREATE OPERATOR public.= (LEFTARG = text, RIGHTARG = integer, FUNCTION = public.tsql_texteqint);
    END IF;
END $$;

-- FORMAT(datetime, '.NET format'): the usual date/time patterns in to_char's words
CREATE OR REPLACE FUNCTION public.tsql_format(d timestamp, f text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT to_char(d, replace(replace(replace(replace(replace(replace(f, 'mm', 'MI'), 'yyyy', 'YYYY'), 'dd', 'DD'), 'HH', 'HH24'), 'ss', 'SS'), 'tt', 'AM'))
$$;
-- FORMAT(number, 'N[d]'): group separators and d decimals (2 when not given), as the default culture writes it
CREATE OR REPLACE FUNCTION public.tsql_format(n numeric, f text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE WHEN upper(left(f, 1)) = 'N'
        THEN to_char(round(n, coalesce(nullif(substr(f, 2), '')::int, 2)), 'FM999,999,999,999,999,990'
             || rpad('.', coalesce(nullif(substr(f, 2), '')::int, 2) + 1, '0'))
        ELSE n::text END
$$;
CREATE OR REPLACE FUNCTION public.tsql_format(n float8, f text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT public.tsql_format(n::numeric, f)
$$;
