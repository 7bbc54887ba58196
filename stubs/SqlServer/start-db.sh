#!/usr/bin/env bash
# Stand-in for Microsoft SQL Server that hands the work to PostgreSQL: this script starts (or stops)
# the whole database side on this machine.
#
#   start-db.sh [start] [--trydata]   PostgreSQL cluster on 127.0.0.1:$PG_PORT (created on first use),
#                                     database $PG_DB with stubs/SqlServer/setup.sql and
#                                     002_ConnectDotNet/db/schema.sql applied (and db/trydata.sql with
#                                     --trydata or TRYDATA=1), then the stand-in on 127.0.0.1:$SQL_PORT
#   start-db.sh stop                  stops both
#   start-db.sh status                tells what runs
#
# Settings (environment): DB_DIR (default /tmp/shrdbms-db: cluster, sockets, logs, pid files),
# PG_PORT (54329), SQL_PORT (14330), PG_DB (shrdbms), PG_BIN (newest /usr/lib/postgresql/*/bin),
# SQL_USER / SQL_PASSWORD (the SQL login the stand-in accepts: sh_users / sh_pass, as DbEngine uses).
# Run as root, the cluster is run as the postgres user.
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
DB_DIR="${DB_DIR:-/tmp/shrdbms-db}"
PG_PORT="${PG_PORT:-54329}"
SQL_PORT="${SQL_PORT:-14330}"
PG_DB="${PG_DB:-shrdbms}"
SQL_USER="${SQL_USER:-sh_users}"
SQL_PASSWORD="${SQL_PASSWORD:-sh_pass}"
PG_BIN="${PG_BIN:-$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1)}"
DATA="$DB_DIR/data"
PGLOG="$DB_DIR/postgres.log"
SSLOG="$DB_DIR/standin.log"
SSPID="$DB_DIR/standin.pid"
DLL="$HERE/bin/Release/SqlServerStandIn.dll"
TRYDATA="${TRYDATA:-0}"

as_pg() {
    if [ "$(id -u)" = "0" ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

psql_db() {
    PGOPTIONS="-c client_min_messages=warning" psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PG_PORT" -U postgres "$@"
}

port_open() {
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

standin_running() {
    [ -f "$SSPID" ] && kill -0 "$(cat "$SSPID")" 2>/dev/null
}

pg_running() {
    [ -f "$DATA/postmaster.pid" ] && as_pg "$PG_BIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1
}

do_stop() {
    if standin_running; then
        kill "$(cat "$SSPID")" 2>/dev/null || true
        for _ in $(seq 1 50); do standin_running || break; sleep 0.1; done
        echo "SQL Server stand-in stopped"
    fi
    rm -f "$SSPID"
    if pg_running; then
        as_pg "$PG_BIN/pg_ctl" -D "$DATA" -m fast -w stop >/dev/null
        echo "PostgreSQL stopped"
    fi
}

do_status() {
    if pg_running; then echo "PostgreSQL: running on 127.0.0.1:$PG_PORT (data $DATA)"; else echo "PostgreSQL: stopped"; fi
    if standin_running; then echo "SQL Server stand-in: running, pid $(cat "$SSPID"), 127.0.0.1:$SQL_PORT"; else echo "SQL Server stand-in: stopped"; fi
}

do_start() {
    [ -x "$PG_BIN/postgres" ] || { echo "PostgreSQL server binaries not found (PG_BIN=$PG_BIN); install the postgresql package" >&2; exit 1; }
    command -v psql >/dev/null || { echo "psql not found; install postgresql-client" >&2; exit 1; }
    command -v dotnet >/dev/null || { echo "dotnet not found" >&2; exit 1; }

    mkdir -p "$DB_DIR"
    if [ "$(id -u)" = "0" ]; then chown postgres:postgres "$DB_DIR"; fi

    # 1. the cluster
    if [ ! -f "$DATA/PG_VERSION" ]; then
        as_pg "$PG_BIN/initdb" -D "$DATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$DB_DIR/initdb.log" 2>&1 \
            || { cat "$DB_DIR/initdb.log" >&2; exit 1; }
    fi
    if ! pg_running; then
        as_pg "$PG_BIN/pg_ctl" -D "$DATA" -l "$PGLOG" -w -t 60 \
            -o "-p $PG_PORT -k $DB_DIR -c listen_addresses=127.0.0.1 -c fsync=off" start >/dev/null \
            || { tail -n 20 "$PGLOG" >&2; exit 1; }
    fi

    # 2. the database, the stand-in's functions, the program's schema (all safe to apply again)
    if [ "$(psql_db -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$PG_DB'")" != "1" ]; then
        psql_db -d postgres -c "CREATE DATABASE $PG_DB"
    fi
    psql_db -d "$PG_DB" -f "$HERE/setup.sql"
    psql_db -d "$PG_DB" -f "$ROOT/002_ConnectDotNet/db/schema.sql" >/dev/null
    if [ "$TRYDATA" = "1" ] && [ -f "$ROOT/002_ConnectDotNet/db/trydata.sql" ]; then
        psql_db -d "$PG_DB" -v root="$ROOT" -f "$ROOT/002_ConnectDotNet/db/trydata.sql" >/dev/null
    fi

    # 3. the stand-in: built when missing or older than its sources
    if [ ! -f "$DLL" ] || [ -n "$(find "$HERE" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$DLL" -print -quit)" ]; then
        dotnet build "$HERE/SqlServer.csproj" -c Release -nologo -v q >"$DB_DIR/build.log" 2>&1 \
            || { tail -n 30 "$DB_DIR/build.log" >&2; exit 1; }
    fi
    if standin_running && port_open "$SQL_PORT"; then
        echo "SQL Server stand-in already running"
    else
        if port_open "$SQL_PORT"; then echo "port $SQL_PORT is taken by another program" >&2; exit 1; fi
        nohup dotnet "$DLL" "$SQL_PORT" "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=$PG_DB;Include Error Detail=true" \
            --user "$SQL_USER" --password "$SQL_PASSWORD" ${STANDIN_VERBOSE:+--verbose} >"$SSLOG" 2>&1 </dev/null &
        echo $! >"$SSPID"
        for _ in $(seq 1 150); do
            port_open "$SQL_PORT" && break
            standin_running || { cat "$SSLOG" >&2; exit 1; }
            sleep 0.2
        done
        port_open "$SQL_PORT" || { echo "the stand-in did not open port $SQL_PORT" >&2; cat "$SSLOG" >&2; exit 1; }
    fi

    local pgpid
    pgpid="$(head -n 1 "$DATA/postmaster.pid")"
    echo "PostgreSQL $(basename "$(dirname "$PG_BIN")"): pid $pgpid, 127.0.0.1:$PG_PORT, database $PG_DB (log $PGLOG)"
    echo "SQL Server stand-in: pid $(cat "$SSPID"), 127.0.0.1:$SQL_PORT, login $SQL_USER (log $SSLOG)"
    echo "Connection: Data Source=127.0.0.1,$SQL_PORT;User ID=$SQL_USER;Password=$SQL_PASSWORD;MultipleActiveResultSets=True"
}

cmd="start"
for a in "$@"; do
    case "$a" in
        start|stop|status|restart) cmd="$a" ;;
        --trydata) TRYDATA=1 ;;
        *) echo "usage: $0 [start|stop|status|restart] [--trydata]" >&2; exit 2 ;;
    esac
done
case "$cmd" in
    start) do_start ;;
    stop) do_stop ;;
    status) do_status ;;
    restart) do_stop; do_start ;;
esac
