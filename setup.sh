#!/bin/bash
# 新机器准备（以root运行，可重复）：安装Mono、Xvfb、PostgreSQL，建用户和库，载入Right.sql
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v pg_ctlcluster >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libmono-system-windows-forms4.0-cil xvfb postgresql
fi
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
su postgres -c "psql -tc \"SELECT 1 FROM pg_roles WHERE rolname = 'dortalio'\" | grep -q 1 || psql -c \"CREATE USER dortalio PASSWORD 'dortalio'\""
su postgres -c "psql -tc \"SELECT 1 FROM pg_database WHERE datname = 'dortalio'\" | grep -q 1 || psql -c 'CREATE DATABASE dortalio OWNER dortalio'"
PGPASSWORD=dortalio PGOPTIONS="-c client_min_messages=warning" psql -h 127.0.0.1 -U dortalio -d dortalio -q -v ON_ERROR_STOP=1 -f src/DORTALIO/Integration/RightManager/Right.sql
