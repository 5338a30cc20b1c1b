#!/usr/bin/env bash
# Starts MariaDB (standing in for SQL Server) on 127.0.0.1:${FM_DB_PORT:-3307} in SQL Server mode and loads the schema.
# Safe to run twice: a running server is reused and the schema only adds what is missing.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
port="${FM_DB_PORT:-3307}"
data="${FM_DB_DATA:-/tmp/filemanager/mariadb}"
sock="$data/mariadb.sock"
mkdir -p /tmp/filemanager/vault1 /tmp/filemanager/vault2
if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"
    mariadb-install-db --user=root --datadir="$data" --auth-root-authentication-method=socket >/dev/null
  fi
  mariadbd --user=root --datadir="$data" --socket="$sock" --port="$port" --bind-address=127.0.0.1 \
    --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES --lower-case-table-names=1 --log-error="$data/error.log" --pid-file="$data/mariadb.pid" &
  for i in $(seq 1 60); do mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$sock" -uroot <<SQL
CREATE DATABASE IF NOT EXISTS filemanager;
CREATE USER IF NOT EXISTS 'filemanager'@'localhost' IDENTIFIED BY 'filemanager';
GRANT ALL ON filemanager.* TO 'filemanager'@'localhost';
SQL
mariadb --socket="$sock" -uroot filemanager < "$here/schema.sql"
echo "MariaDB ready on 127.0.0.1:$port"
