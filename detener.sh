#!/usr/bin/env bash
# Detiene lo que arrancó ./iniciar.sh.
raiz=$(cd "$(dirname "$0")" && pwd)
run=$raiz/.run
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
[ -f "$run/nginx.pid" ] && nginx -p "$raiz/" -c conf/nginx.conf -s stop 2>/dev/null
for servicio in fastcgi sqlserver smtp25 smtp587; do
    if [ -f "$run/$servicio.pid" ]; then
        kill "$(cat "$run/$servicio.pid")" 2>/dev/null
        rm -f "$run/$servicio.pid"
    fi
done
pg=$(readlink -f "$run/pg")
if [ -f "$pg/postmaster.pid" ]; then
    (cd / && runuser -u postgres -- "$PG_BIN/pg_ctl" -D "$pg" -m fast -w stop >/dev/null)
fi
exit 0
