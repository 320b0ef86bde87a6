#!/usr/bin/env bash
# Starts MariaDB if needed, creates the database and user that src/App.config names, loads
# src/schema.sql, builds, and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS glupdtjv;
CREATE USER IF NOT EXISTS 'glupdtjv'@'%' IDENTIFIED BY 'glupdtjv';
CREATE USER IF NOT EXISTS 'glupdtjv'@'localhost' IDENTIFIED BY 'glupdtjv';
GRANT ALL ON glupdtjv.* TO 'glupdtjv'@'%';
GRANT ALL ON glupdtjv.* TO 'glupdtjv'@'localhost';
SQL
mysql glupdtjv < src/schema.sql
dotnet build tests/GLUpdtJV.Tests.csproj
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/GLUpdtJV.Tests.dll
