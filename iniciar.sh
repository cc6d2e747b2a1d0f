#!/usr/bin/env bash
# Compila y arranca en segundo plano todo lo que usa el chat: PostgreSQL con una base nueva, el
# stand-in de SQL Server, los servidores de correo y el sitio (mono-fastcgi-server4 tras nginx).
# Se detiene con ./detener.sh.
set -euo pipefail
raiz=$(cd "$(dirname "$0")" && pwd)
cd "$raiz"
export MONO_IOMAP=all
run=$raiz/.run
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)

esperar() {  # esperar <puerto>: hasta que algo escuche en 127.0.0.1:<puerto>
    for _ in $(seq 1 120); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; then return 0; fi
        sleep 0.5
    done
    echo "Nada escucha en 127.0.0.1:$1" >&2
    return 1
}

"$raiz/detener.sh" >/dev/null 2>&1 || true
dotnet build Chat_V2.sln -nologo -v q

mkdir -p "$run"

# PostgreSQL: un clúster propio en .run/pg, en 127.0.0.1:5433, con la base chat recién creada.
# Si el usuario postgres no llega a la carpeta del proyecto, .run/pg apunta a una carpeta de /tmp.
if [ ! -e "$run/pg" ] && ! runuser -u postgres -- test -x "$run"; then
    ln -s "$(mktemp -d /tmp/chat_v2_pg.XXXXXX)" "$run/pg"
fi
pg=$(readlink -f "$run/pg")
if [ ! -f "$pg/PG_VERSION" ]; then
    install -d -o postgres -g postgres -m 700 "$pg"
    (cd / && runuser -u postgres -- "$PG_BIN/initdb" -D "$pg" -A trust -U postgres -E UTF8 >/dev/null)
fi
(cd / && runuser -u postgres -- "$PG_BIN/pg_ctl" -D "$pg" -l "$pg/log.txt" -w \
    -o "-p 5433 -k $pg -c listen_addresses=127.0.0.1" start >/dev/null)
psql -X -q -h 127.0.0.1 -p 5433 -U postgres -d postgres -c "SET client_min_messages = warning" -c "DROP DATABASE IF EXISTS chat" -c "CREATE DATABASE chat"
psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 5433 -U postgres -d chat -f src/ContactosDatos/BaseDatos.sql >/dev/null

# Stand-in de SQL Server en 127.0.0.1:1433.
nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 127.0.0.1:1433 \
    "Host=127.0.0.1;Port=5433;Username=postgres;Database=chat" > "$run/sqlserver.log" 2>&1 &
echo $! > "$run/sqlserver.pid"

# Correo: aiosmtpd guarda cada mensaje en un maildir (.run/correo25 y .run/correo587).
for puerto in 25 587; do
    nohup /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$puerto" -c aiosmtpd.handlers.Mailbox "$run/correo$puerto" \
        > "$run/smtp$puerto.log" 2>&1 &
    echo $! > "$run/smtp$puerto.pid"
done

# Sitio: mono-fastcgi-server4 en 127.0.0.1:9000 y nginx en 127.0.0.1:8080.
nohup fastcgi-mono-server4 /applications=/:"$raiz/src/Chat_V2_Cliente/" /socket=tcp:127.0.0.1:9000 \
    > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -p "$raiz/" -c conf/nginx.conf

for puerto in 1433 25 587 9000 8080; do esperar "$puerto"; done
curl -s -o /dev/null -m 120 http://127.0.0.1:8080/Test.aspx || true
echo "Chat en http://127.0.0.1:8080/Chat.aspx"
