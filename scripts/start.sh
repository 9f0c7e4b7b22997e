#!/bin/sh
# Builds the solution and starts, on 127.0.0.1, what is not running yet: PostgreSQL with the
# database (scripts/db.sh), the stand-ins, the PayLink service in fastcgi-mono-server4 (port
# 9000) and nginx in front of it. The service answers at http://127.0.0.1:8080/PayLink.svc.
# Logs: /tmp/solranex-*.log.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
WEBROOT=$ROOT/SOLRANEX.Services.PayLink
dotnet build "$ROOT/SOLRANEX.sln" -v q -nologo >/tmp/solranex-build.log
"$ROOT/scripts/db.sh"
if ! pgrep -f SOLRANEX.Stubs.exe >/dev/null; then
    nohup mono "$ROOT/stubs/bin/Debug/net48/SOLRANEX.Stubs.exe" >/tmp/solranex-stubs.log 2>&1 &
fi
if ! pgrep -f fastcgi-mono-server4 >/dev/null; then
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:9000 >/tmp/solranex-fastcgi.log 2>&1 &
fi
if ! { [ -f /tmp/solranex-nginx.pid ] && kill -0 "$(cat /tmp/solranex-nginx.pid)" 2>/dev/null; }; then
    sed "s#@WEBROOT@#$WEBROOT#" "$ROOT/scripts/nginx.conf" >/tmp/solranex-nginx.conf
    nginx -c /tmp/solranex-nginx.conf
fi
for i in $(seq 1 60); do
    curl -sf "http://127.0.0.1:8080/PayLink.svc?wsdl" >/dev/null && { echo "PayLink: http://127.0.0.1:8080/PayLink.svc"; exit 0; }
    sleep 2
done
echo "the PayLink service did not answer; see /tmp/solranex-fastcgi.log" >&2
exit 1
