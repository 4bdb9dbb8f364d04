#!/usr/bin/env bash
# SQL Server's stand-in for SuperPricesDll: a private MariaDB server (Debian's mariadb-server) on
# 127.0.0.1 with its own data folder and the schema 003_SuperPricesDll/SuperPrices.sql loaded in the
# database SuperPrices. LSQLAdapter reaches it through the System.Data.SqlClient stand-in beside this file.
# Users: the current OS user without a password (integrated security) and superprices/superprices.
# Usage: sqlserver.sh start|stop     Settings: SQL_PORT (default 33061), SQL_DATA (default /tmp/superprices-mariadb)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${SQL_PORT:-33061}
data=${SQL_DATA:-/tmp/superprices-mariadb}
sock=$data/mariadb.sock
me=$(whoami)
ping() { mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1; }
case "${1:-start}" in
start)
  if ! ping; then
    if [ ! -d "$data/mysql" ]; then
      mkdir -p "$data"
      mariadb-install-db --no-defaults --datadir="$data" --user="$me" --auth-root-authentication-method=normal --skip-test-db >"$data/install.log" 2>&1
    fi
    mariadbd --no-defaults --datadir="$data" --socket="$sock" --pid-file="$data/mariadb.pid" --user="$me" \
      --bind-address=127.0.0.1 --port="$port" --lower-case-table-names=1 --skip-name-resolve >"$data/mariadb.log" 2>&1 &
    for i in $(seq 1 120); do ping && break; sleep 0.5; done
    ping || { cat "$data/mariadb.log"; exit 1; }
  fi
  mariadb --no-defaults --socket="$sock" -uroot <<SQL
CREATE DATABASE IF NOT EXISTS SuperPrices;
CREATE USER IF NOT EXISTS '$me'@'%';
CREATE USER IF NOT EXISTS 'superprices'@'%' IDENTIFIED BY 'superprices';
GRANT ALL ON *.* TO '$me'@'%';
GRANT ALL ON *.* TO 'superprices'@'%';
SQL
  mariadb --no-defaults --socket="$sock" -uroot SuperPrices <"$here/../../003_SuperPricesDll/SuperPrices.sql"
  echo "MariaDB for SuperPrices on 127.0.0.1,$port"
  ;;
stop)
  if [ -f "$data/mariadb.pid" ]; then kill "$(cat "$data/mariadb.pid")" || true; fi
  ;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
