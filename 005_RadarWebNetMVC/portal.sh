#!/bin/bash
# Starts (start) or stops (stop) the portal on http://127.0.0.1:8905/: fastcgi-mono-server4 on
# 127.0.0.1:9007 behind nginx, on the sample installation (stubs/ambiente.sh). Build first:
#   dotnet build 005_RadarWebNetMVC/RadarWebNetMVC.csproj
set -e
RAIZ="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
. "$RAIZ/stubs/ambiente.sh"
RUN="$RAIZ/.radar/portal"
case "$1" in
start)
    mkdir -p "$RUN/logs"
    sed -e "s|@RAIZ@|$RAIZ|g" -e "s|@RUN@|$RUN|g" "$RAIZ/005_RadarWebNetMVC/nginx.conf" > "$RUN/nginx.conf"
    fastcgi-mono-server4 /applications=/:"$RAIZ/005_RadarWebNetMVC/src/" /socket=tcp:127.0.0.1:9007 > "$RUN/logs/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -p "$RUN" -c "$RUN/nginx.conf" -e "$RUN/logs/error.log"
    echo "Portal: http://127.0.0.1:8905/  (kiosk: http://127.0.0.1:8905/QuiosqueMarcacao)"
    ;;
stop)
    nginx -p "$RUN" -c "$RUN/nginx.conf" -e "$RUN/logs/error.log" -s stop || true
    kill "$(cat "$RUN/fastcgi.pid")" && rm -f "$RUN/fastcgi.pid"
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
