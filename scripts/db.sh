#!/usr/bin/env bash
# Starts PostgreSQL (as root) and creates Obedar's role and databases when missing.
# `bash scripts/db.sh fresh` drops and recreates the databases, so they start empty.
# The configs' connection strings (Web.config, App.config files) use the same values.
set -euo pipefail
PG_VERSION=${PG_VERSION:-15}
PG_CLUSTER=${PG_CLUSTER:-main}
DB_USER=${DB_USER:-obedar}
DB_PASSWORD=${DB_PASSWORD:-obedar}
DB_NAMES=${DB_NAMES:-"obedar obedar_test"}
# Text sorts by the Slovak alphabet, as under the SQL Server collation the code was written for.
DB_COLLATION="LOCALE_PROVIDER icu ICU_LOCALE 'sk' TEMPLATE template0"

pg_lsclusters -h | grep -q "^$PG_VERSION $PG_CLUSTER " || pg_createcluster "$PG_VERSION" "$PG_CLUSTER"
pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" status >/dev/null 2>&1 || pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" start
sql() { runuser -u postgres -- psql --cluster "$PG_VERSION/$PG_CLUSTER" -v ON_ERROR_STOP=1 -qtAc "$1"; }
for i in $(seq 30); do sql "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done

[ -n "$(sql "SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER'")" ] ||
  sql "CREATE ROLE \"$DB_USER\" LOGIN CREATEDB PASSWORD '$DB_PASSWORD'"
for db in $DB_NAMES; do
  [ "${1:-}" = fresh ] && sql "DROP DATABASE IF EXISTS \"$db\" WITH (FORCE)"
  [ -n "$(sql "SELECT 1 FROM pg_database WHERE datname = '$db'")" ] ||
    sql "CREATE DATABASE \"$db\" OWNER \"$DB_USER\" $DB_COLLATION"
done
echo "PostgreSQL $PG_VERSION/$PG_CLUSTER running; role $DB_USER; databases: $DB_NAMES"
