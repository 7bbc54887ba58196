#!/usr/bin/env bash
# Back end: build and test, or start the web app on this machine.
#   bash run.sh test    builds every project of BackEnd.sln, starts the SQL Server stand-in and runs the tests
#   bash run.sh start   builds the web app, serves it at http://127.0.0.1:8080/shrdbms/dotnet/ and prints a page's URL (Ctrl-C stops it):
#                       the SQL Server stand-in (stubs/SqlServer/start-db.sh), the outside services'
#                       stand-ins (stubs/Services/services.sh), fastcgi-mono-server4
#                       on the web root 002_ConnectDotNet/src, and nginx (002_ConnectDotNet/nginx.conf), which passes
#                       the back office's paths under /shrdbms/ to their stand-ins
set -e
cd "$(dirname "$0")"
export LANG=en_US.ISO-8859-1 LC_ALL=en_US.ISO-8859-1 MONO_IOMAP=all

case "${1:-test}" in
  test)
    dotnet build BackEnd.sln
    # the database tests run against the SQL Server stand-in (left running afterwards), with the try rows
    bash stubs/SqlServer/start-db.sh start --trydata
    # the stand-ins of the outside services (stubs/Services), left running too
    bash stubs/Services/services.sh start
    dotnet test tests/BackEnd.Tests/BackEnd.Tests.csproj --no-build
    ;;
  start)
    dotnet build 002_ConnectDotNet/ConnectDotNet.csproj
    webroot="$PWD/002_ConnectDotNet/src"
    prefix="$(mktemp -d "${TMPDIR:-/tmp}/backend-nginx.XXXXXX")"
    # the app sits in the back office at /shrdbms/dotnet/, where its code expects it
    mkdir -p "$prefix/webroot/shrdbms"
    ln -s "$webroot" "$prefix/webroot/shrdbms/dotnet"
    pids=""
    db=""
    services=""
    stop() {
      trap - EXIT INT TERM
      for pid in $pids; do kill "$pid" 2>/dev/null || true; done
      wait 2>/dev/null || true
      rm -rf "$prefix"
      [ -z "$db" ] || bash stubs/SqlServer/start-db.sh stop || true
      [ -z "$services" ] || bash stubs/Services/services.sh stop || true
    }
    trap stop EXIT
    trap 'exit 130' INT TERM
    # The server, database names and root URL come from 002_ConnectDotNet/shrdbms_web.ini.
    # TRYDATA=1 also loads the rows for trying the pages (002_ConnectDotNet/db/trydata.sql).
    # A database side that was already running is left running on exit.
    if [ -f stubs/SqlServer/start-db.sh ]; then
      bash stubs/SqlServer/start-db.sh status | grep -q "stand-in: running" || db=1
      bash stubs/SqlServer/start-db.sh start
    fi
    # The outside services' stand-ins on 127.0.0.1 (key data in db/schema.sql points the code at them);
    # left running on exit if they already ran.
    bash stubs/Services/services.sh status | grep -q running || services=1
    bash stubs/Services/services.sh start
    # nginx.conf passes requests to this port. Served below /, the app's assemblies are shadow-copied (seen),
    # so Mono finds the native stand-ins (stubs/Win32) in bin/ by LD_LIBRARY_PATH.
    LD_LIBRARY_PATH="$webroot/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" fastcgi-mono-server4 /applications=/shrdbms/dotnet:"$webroot" /socket=tcp:127.0.0.1:9000 &
    pids="$pids $!"
    # Run as root, nginx would hand its workers to "nobody", who can't write the temp prefix.
    nginx_user=""
    [ "$(id -u)" = 0 ] && nginx_user="user root;"
    nginx -c "$PWD/002_ConnectDotNet/nginx.conf" -p "$prefix/" -e "$prefix/error.log" ${nginx_user:+-g "$nginx_user"} &
    pids="$pids $!"
    # the back office's hand-off of the try session on to its new clients (with the try data), else the re-KYC login: both answer
    page="ReKYC/Login.aspx"
    [ "${TRYDATA:-0}" != 1 ] || page="dotnetConnect.aspx?sesmithuntest=TRYSESSION0000001&redirect=NewClientStatus.aspx"
    echo "Back end: http://127.0.0.1:8080/shrdbms/dotnet/$page  (Ctrl-C stops it)"
    wait
    ;;
  *)
    echo "usage: bash run.sh test|start" >&2; exit 2 ;;
esac
