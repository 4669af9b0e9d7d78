#!/bin/bash
# Starts the visitor log: the SQL Server stand-in (stubs/), fastcgi-mono-server4 and nginx; stops all three when it ends.
# DB names the SQLite file (made from src/schema.sql when missing). Build src first (README).
cd "$(dirname "$0")"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
mcs -r:Mono.Data.Sqlite -r:System.Data -out:stubs/TdsServer.exe stubs/TdsServer.cs || exit 1
mono stubs/TdsServer.exe "${DB:-smallhouse.db}" src/schema.sql &
fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 &
nginx -c "$PWD/nginx.conf" &
echo "The visitor log: http://127.0.0.1:8080/AQGL.aspx"
wait
