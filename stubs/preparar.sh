#!/usr/bin/env bash
# Starts MariaDB if it is not running, creates the database dalririo_rep and the user rep/rep,
# loads the schema shipped with 005, and builds the APOINREP stand-in (stubs/apoinrep).
set -euo pipefail
cd "$(dirname "$0")/.."
if ! mysqladmin ping --silent >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for _ in $(seq 1 30); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS dalririo_rep;
  CREATE USER IF NOT EXISTS 'rep'@'localhost' IDENTIFIED BY 'rep';
  CREATE USER IF NOT EXISTS 'rep'@'127.0.0.1' IDENTIFIED BY 'rep';
  GRANT ALL ON dalririo_rep.* TO 'rep'@'localhost';
  GRANT ALL ON dalririo_rep.* TO 'rep'@'127.0.0.1';"
mysql dalririo_rep < Dalririo.Ponto.Rep.Repository/schema.sql
gcc -shared -fPIC -o stubs/apoinrep/libAPOINREP.so stubs/apoinrep/apoinrep.c
