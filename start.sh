#!/bin/bash
# Starts the program: builds it if needed and serves src/ on http://127.0.0.1:8080/ with
# fastcgi-mono-server4 behind nginx. The database (src/App_Data/cdr.db) is created from
# schema.sql and sample.sql on the first request when it is missing. "./start.sh stop" stops it.
set -e
cd "$(dirname "$0")"
ROOT="$(pwd)"
RUN="$ROOT/.run"

stop() {
	for f in nginx fastcgi; do
		[ -f "$RUN/$f.pid" ] || continue
		pid="$(cat "$RUN/$f.pid")"
		kill "$pid" 2>/dev/null || true
		for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
		rm -f "$RUN/$f.pid"
	done
}

if [ "$1" = "stop" ]; then stop; exit 0; fi
stop
mkdir -p "$RUN/tmp"
[ -f src/bin/Welririx.CDR.CodeEnforcement.dll ] || dotnet build src/Welririx.CDR.CodeEnforcement.csproj

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location = / { return 302 /start.axd; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF

export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"

# The first request compiles the pages and creates the database.
for i in $(seq 1 60); do
	if curl -s -o /dev/null -w "%{http_code}" http://127.0.0.1:8080/start.axd | grep -q 200; then
		echo "Serving on http://127.0.0.1:8080/"
		exit 0
	fi
	sleep 1
done
echo "The program did not answer; see $RUN/fastcgi.log" >&2
exit 1
