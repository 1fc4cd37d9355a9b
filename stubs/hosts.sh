#!/bin/sh
# Puts this machine's stand-ins for the launcher's Windows hosts in place, and can be run again:
# Debian's python3 copied as python26/python.exe (a copy, so that its process is named python) and
# MariaDB's server copied as mysql/mysqld, started on 127.0.0.1:3308 with its data in mysql/data.
set -e
cd "$(dirname "$0")"
mkdir -p python26 mysql
[ -e python26/python.exe ] || cp /usr/bin/python3 python26/python.exe
[ -e mysql/mysqld ] || cp /usr/sbin/mariadbd mysql/mysqld
if [ ! -d mysql/data ]; then
	mariadb-install-db --no-defaults --datadir="$PWD/mysql/data" --user=root >mysql/install.log 2>&1
fi
listening() { python26/python.exe -c 'import socket; socket.create_connection(("127.0.0.1", 3308))' 2>/dev/null; }
listening && exit 0
mysql/mysqld --no-defaults --user=root --datadir="$PWD/mysql/data" --socket="$PWD/mysql/mysqld.sock" \
	--pid-file="$PWD/mysql/mysqld.pid" --bind-address=127.0.0.1 --port=3308 >mysql/mysqld.log 2>&1 &
for i in $(seq 30); do
	listening && exit 0
	sleep 1
done
echo "mysqld did not start on 127.0.0.1:3308, see stubs/mysql/mysqld.log" >&2
exit 1
