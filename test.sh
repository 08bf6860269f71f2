#!/usr/bin/env bash
# Builds Bramelia and runs all its tests: installs what is missing, starts MariaDB (unless one already
# answers) and the SQL Server stand-in from stubs/, builds the solution, runs the tests under Xvfb and
# Mono, and stops what it started. Exits non-zero when the build or a test fails.
set -eu
cd "$(dirname "$0")"
pkgs="mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth mariadb-server"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs
fi

pids=""
trap 'for p in $pids; do kill $p; wait $p || true; done' EXIT
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  mysqld --user=mysql >/tmp/bramelia-mysqld.log 2>&1 &
  pids="$!"
  for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<'SQL'
create database if not exists bramelia_test;
create user if not exists 'bramelia'@'%' identified by 'bramelia';
grant all on bramelia_test.* to 'bramelia'@'%';
SQL
mysql -uroot bramelia_test < src/ayreport.sql

dotnet build Bramelia.slnx
mono stubs/SqlServerStandIn/bin/Debug/net48/SqlServerStandIn.exe 14330 \
  "Server=127.0.0.1;Database=bramelia_test;Uid=bramelia;Pwd=bramelia;SslMode=Disabled" &
pids="$! $pids"
for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 1; done
xvfb-run -a mono "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
echo "== example (README): prints the tables of bramelia_test"
(cd example/bin/Debug/net48 && mono Example.exe)
