#!/usr/bin/env bash
# Stand-ins for the outside services (see Program.cs): builds and starts (or stops) them on 127.0.0.1.
#   services.sh [start]   SMTP 2525, SMS 8090, NSDL PAN 8091, AMFI 8092, NSE 8093, Cashfree 8094, DND 8095,
#                         mobile circle 8096, WhatsApp 8097 and the others of Program.cs (ports from SMTP_PORT,
#                         SMS_PORT, NSDL_PORT, … as Program.cs names them);
#                         mails, SMS and WhatsApp messages kept in $SERVICES_DIR
#                         (default /tmp/backend-services), log and pid file there too; makes the test
#                         certificate that the NSDL PAN verification caller signs with and CERSAI's test key
#                         (CKYC search) when they are missing, and
#                         puts eKYC eSign's not-applicable mark (db/NotApplicable.png) under [KYC] BASE_FOLDER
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
    # the self-signed test certificate that the NSDL PAN verification caller (eKYC/PANVerification) signs
    # with: <[KYC] BASE_FOLDER of the INI>/eSignRequiredFiles/nsdlPANCert.pfx, password key data NSDL_CERT_PWD
    kyc="$(sed -n 's/^BASE_FOLDER=//p' "$HERE/../../002_ConnectDotNet/shrdbms_web.ini" | tr -d '\r')"
    pfx="${kyc:-/tmp/shrdbms-kyc}/eSignRequiredFiles/nsdlPANCert.pfx"
    if [ ! -f "$pfx" ]; then
      mkdir -p "$(dirname "$pfx")"
      openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=nsdl-pan-try -days 3650 -keyout "$SERVICES_DIR/pan.key" -out "$SERVICES_DIR/pan.crt" 2>/dev/null
      openssl pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey "$SERVICES_DIR/pan.key" -in "$SERVICES_DIR/pan.crt" -passout pass:nsdl-try-pfx -out "$pfx"
    fi
    # CERSAI's test key for the CKYC search stand-in (Ckyc.cs); callers verify its replies with cersai.crt
    if [ ! -f "$SERVICES_DIR/cersai.pfx" ]; then
      openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=cersai-ckyc-try -days 3650 -keyout "$SERVICES_DIR/cersai.key" -out "$SERVICES_DIR/cersai.crt" 2>/dev/null
      openssl pkcs12 -export -inkey "$SERVICES_DIR/cersai.key" -in "$SERVICES_DIR/cersai.crt" -passout pass:cersai-try-pfx -out "$SERVICES_DIR/cersai.pfx"
    fi
    # eKYC eSign's not-applicable mark, which the broker's setup keeps at <[KYC] BASE_FOLDER>/eKYC/Templates/NotApplicable.png
    mkdir -p "${kyc:-/tmp/shrdbms-kyc}/eKYC/Templates"
    cp "$HERE/../../002_ConnectDotNet/db/NotApplicable.png" "${kyc:-/tmp/shrdbms-kyc}/eKYC/Templates/NotApplicable.png"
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
