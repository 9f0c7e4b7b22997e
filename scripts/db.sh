#!/bin/sh
# Starts PostgreSQL 15 on 127.0.0.1:${PGPORT:-5433} unless it is running, and creates the
# database "solranex" from Common/Database (schema, then seed) unless it exists.
# "scripts/db.sh reset" drops the database first.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
PGBIN=/usr/lib/postgresql/15/bin
PGDATA=${PGDATA:-/var/tmp/solranex-pgdata}
PGPORT=${PGPORT:-5433}
PSQL="psql -h 127.0.0.1 -p $PGPORT -U postgres -v ON_ERROR_STOP=1 -q"
if ! $PGBIN/pg_isready -q -h 127.0.0.1 -p "$PGPORT"; then
    if [ ! -f "$PGDATA/PG_VERSION" ]; then
        mkdir -p "$PGDATA" && chown postgres "$PGDATA"
        su postgres -c "$PGBIN/initdb -D $PGDATA -A trust -U postgres" >/dev/null
    fi
    su postgres -c "$PGBIN/pg_ctl -D $PGDATA -l $PGDATA/server.log -w -o '-c listen_addresses=127.0.0.1 -p $PGPORT -k /tmp' start" >/dev/null
fi
if [ "$1" = reset ]; then
    $PSQL -d postgres -c 'DROP DATABASE IF EXISTS solranex WITH (FORCE)'
fi
if [ -z "$($PSQL -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'solranex'")" ]; then
    $PSQL -d postgres -c 'CREATE DATABASE solranex'
    $PSQL -d solranex -f "$ROOT/Common/Database/schema.sql" -f "$ROOT/Common/Database/seed.sql"
fi
