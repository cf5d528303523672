#!/usr/bin/env bash
# MariaDB on 127.0.0.1:3306 for the database jobs (query, droptables, dropdatabases), with the test
# user evteno (password evtenoPass1) allowed to create and drop databases. Safe to run twice.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive

if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -qq
    apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    nohup mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >/var/log/mariadbd-ci.log 2>&1 </dev/null &
    for _ in $(seq 60); do
        mysqladmin ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mysql -e "CREATE USER IF NOT EXISTS 'evteno'@'127.0.0.1' IDENTIFIED BY 'evtenoPass1';
          GRANT ALL PRIVILEGES ON *.* TO 'evteno'@'127.0.0.1';
          CREATE DATABASE IF NOT EXISTS evteno_try;
          CREATE TABLE IF NOT EXISTS evteno_try.tmp_orders (id INT PRIMARY KEY, item VARCHAR(20));
          CREATE TABLE IF NOT EXISTS evteno_try.customers (id INT PRIMARY KEY, name VARCHAR(20));
          INSERT IGNORE INTO evteno_try.customers VALUES (1, 'Ada'), (2, 'Linus');
          FLUSH PRIVILEGES;"
mysqladmin -h 127.0.0.1 -u evteno -pevtenoPass1 ping
