#!/usr/bin/env bash
# Builds the program and runs its tests: installs what a clean Debian machine lacks,
# starts MariaDB and CUPS (with cups-pdf as the default printer PDF), makes the database user.
set -euo pipefail
cd "$(dirname "$0")/.."
need=""
for p in mono-devel libmono-system-windows-forms4.0-cil libmono-system-data4.0-cil xvfb xauth mariadb-server cups printer-driver-cups-pdf; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
service mariadb start >/dev/null 2>&1 || service mysql start >/dev/null
service cups start >/dev/null 2>&1 || true
for i in $(seq 30); do lpstat -r >/dev/null 2>&1 && break; sleep 1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
# the user of config.cfg; the tests make their own database childcare_test from src/db/schema.sql
mysql -e "CREATE USER IF NOT EXISTS 'childcare'@'localhost' IDENTIFIED BY 'childcare';
  GRANT ALL PRIVILEGES ON \`childcare%\`.* TO 'childcare'@'localhost';"
xvfb-run -a dotnet test tests/ChildCare.Tests.csproj "$@"
