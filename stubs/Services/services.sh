#!/usr/bin/env bash
# Stand-ins for the outside services (see Program.cs): builds and starts (or stops) them on 127.0.0.1.
#   services.sh [start]   SMTP 2525, SMS 8090, NSDL PAN 8091, AMFI 8092, NSE 8093, Cashfree 8094, DND 8095,
#                         mobile circle 8096, WhatsApp 8097, Protean eSign 8105 (ports from SMTP_PORT, SMS_PORT, NSDL_PORT,
#                         AMFI_PORT, NSE_PORT, CASHFREE_PORT, DND_PORT, CIRCLE_PORT, WHATSAPP_PORT, ESIGN_PORT);
#                         mails, SMS and WhatsApp messages kept in $SERVICES_DIR
#                         (default /tmp/backend-services), log and pid file there too
#   services.sh stop | status
set -euo pipefail
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
export SERVICES_DIR="${SERVICES_DIR:-/tmp/backend-services}"
PID="$SERVICES_DIR/services.pid"
running() { [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; }
case "${1:-start}" in
  start)
    running && { echo "services stand-in: running"; exit 0; }
    mkdir -p "$SERVICES_DIR"
    dotnet build -c Release -v q -nologo "$HERE/Services.csproj" >/dev/null
    nohup dotnet "$HERE/bin/Release/ServicesStandIn.dll" >"$SERVICES_DIR/services.log" 2>&1 &
    echo $! >"$PID"
    for _ in $(seq 1 100); do (exec 3<>/dev/tcp/127.0.0.1/"${WHATSAPP_PORT:-8097}") 2>/dev/null && break; sleep 0.1; done
    head -n 1 "$SERVICES_DIR/services.log" ;;
  stop)
    if running; then kill "$(cat "$PID")"; echo "services stand-in stopped"; fi
    rm -f "$PID" ;;
  status) running && echo "services stand-in: running" || echo "services stand-in: stopped" ;;
  *) echo "usage: services.sh start|stop|status" >&2; exit 2 ;;
esac
