#!/bin/bash
# Builds and starts the web service on http://127.0.0.1:8080 (./run.sh start, until Ctrl-C),
# or builds it, starts it and runs the tests against it, then stops it (./run.sh test).
# It starts its own PostgreSQL cluster (port 15432, under /tmp/webservice2), the SQL Server stand-in
# (stubs/SqlServer, TDS on 127.0.0.1:1433) with empty databases and db/ loaded,
# fastcgi-mono-server4 with src/ as the application root, and nginx (nginx.conf).
set -e
shopt -s nullglob
cd "$(dirname "$0")"
root=$PWD
work=/tmp/webservice2
pids=()

as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)

stop() {
  for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done
  [ -d $work/pg ] && as_postgres $pgbin/pg_ctl -D $work/pg -m fast stop >/dev/null 2>&1 || true
}
trap stop EXIT

wait_for() { # wait_for PID COMMAND...: until COMMAND succeeds, or fail if PID has died
  local pid=$1; shift
  until "$@" 2>/dev/null; do
    kill -0 "$pid" 2>/dev/null || { echo "failed to start: $*" >&2; exit 1; }
    sleep 1
  done
}

dotnet build src -v q -nologo
dotnet build stubs/SqlServer -v q -nologo

rm -rf $work && mkdir -p $work/nginx && chmod 777 $work
as_postgres $pgbin/initdb -D $work/pg -A trust -U postgres >/dev/null
as_postgres $pgbin/pg_ctl -D $work/pg -l $work/pg.log -o "-p 15432 -k $work -c listen_addresses=127.0.0.1" -w start >/dev/null

dotnet stubs/SqlServer/bin/SqlServer.dll --reset db/*.sql --serve &
pids+=($!)
wait_for $! bash -c 'exec 3<>/dev/tcp/127.0.0.1/1433'

fastcgi-mono-server4 /applications=/:$root/src /socket=tcp:127.0.0.1:9000 > $work/fastcgi.log 2>&1 &
pids+=($!)
nginx -c $root/nginx.conf &
pids+=($!)
wait_for $! curl -sf -o /dev/null http://127.0.0.1:8080/CreateDB.ashx
echo "Web service on http://127.0.0.1:8080 (e.g. curl http://127.0.0.1:8080/CreateDB.ashx)"

if [ "${1:-start}" = test ]; then
  dotnet test tests -nologo
else
  wait
fi
