#!/bin/bash
# Starts AutoMeter's database for development and tests: PostgreSQL (Debian's packages) and, in front of it, the
# SQL Server stand-in (stubs/SqlServer, a TDS server) on the port named in src/App.config. Creates the login and the
# database from src/App.config when missing, and loads db/schema.sql into a new database. Safe to run again.
# Usage: stubs/db.sh        (as root; log and pid file in stubs/SqlServer/bin/run/)
set -euo pipefail
cd "$(dirname "$0")/.."
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

fail() { echo "db.sh: $*" >&2; exit 1; }
config() { sed -n "s/.*<add key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" src/App.config | head -n 1; }
SERVER=$(config Server); DB=$(config Catalog); DBUSER=$(config UserName); DBPASS=$(config Password)
PORT=${SERVER##*,}
[[ -n $DB && -n $DBUSER && $PORT =~ ^[0-9]+$ ]] || fail "cannot read Server (host,port), Catalog, UserName, Password from src/App.config"

# (a) PostgreSQL
VER=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
[[ -n $VER ]] || fail "PostgreSQL is not installed (apt-get install postgresql)"
pg_lsclusters -h | awk -v v="$VER" '$1 == v && $2 == "main" { found = 1 } END { exit !found }' || pg_createcluster "$VER" main
pg_ctlcluster "$VER" main status >/dev/null 2>&1 || pg_ctlcluster "$VER" main start
psql_() { runuser -u postgres -- psql -X -q -tA -v ON_ERROR_STOP=1 -v u="$DBUSER" -v p="$DBPASS" -v d="$DB" "$@"; }

# (c) login and database
if [[ $(psql_ <<<"select count(*) from pg_roles where rolname = :'u'") == 0 ]]; then
    psql_ <<<"create role :\"u\" login password :'p'"
fi
NEW=0
if [[ $(psql_ <<<"select count(*) from pg_database where datname = :'d'") == 0 ]]; then
    runuser -u postgres -- createdb -O "$DBUSER" -T template0 -E UTF8 --locale=C "$DB"
    NEW=1
fi

# (d) build the stand-in, stop the one started before, start it
RUN=stubs/SqlServer/bin/run
mkdir -p "$RUN"
PIDFILE=$RUN/sqlserver.pid LOG=$RUN/sqlserver.log
if [[ -f $PIDFILE ]]; then
    OLD=$(cat "$PIDFILE")
    if kill -0 "$OLD" 2>/dev/null && grep -q SqlServer "/proc/$OLD/cmdline" 2>/dev/null; then
        kill "$OLD"
        for _ in $(seq 50); do kill -0 "$OLD" 2>/dev/null || break; sleep 0.1; done
        kill -9 "$OLD" 2>/dev/null || true
    fi
    rm -f "$PIDFILE"
fi
dotnet build stubs/SqlServer -c Release -o "$RUN/app" -nologo -v q >"$RUN/build.log" 2>&1 || { cat "$RUN/build.log" >&2; fail "build of stubs/SqlServer failed"; }
nohup dotnet "$RUN/app/SqlServer.dll" --port "$PORT" >"$LOG" 2>&1 </dev/null &
PID=$!
echo "$PID" >"$PIDFILE"
for _ in $(seq 100); do
    kill -0 "$PID" 2>/dev/null || { cat "$LOG" >&2; fail "the stand-in exited (is port $PORT taken?)"; }
    (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break
    sleep 0.1
done
(exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null || fail "the stand-in does not answer on port $PORT; see $LOG"

# (e) schema for a new database (dropped again if loading fails, so that the next run retries)
if [[ $NEW == 1 ]]; then
    dotnet "$RUN/app/SqlServer.dll" --load db/schema.sql --user "$DBUSER" --password "$DBPASS" --database "$DB" ||
        { runuser -u postgres -- dropdb "$DB"; fail "loading db/schema.sql failed"; }
fi
echo "db.sh: PostgreSQL $VER up; SQL Server stand-in on 127.0.0.1,$PORT (pid $PID, log $LOG); database $DB"
