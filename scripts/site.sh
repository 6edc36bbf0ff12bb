#!/usr/bin/env bash
# Serves 001_Obedar/src with fastcgi-mono-server4 behind nginx: site.sh start | stop
set -eu
cd "$(dirname "$0")/.."
ROOT=$PWD
SITE=$ROOT/001_Obedar/src
RUN=$ROOT/run
. scripts/site.env

stop() {
    for p in nginx fastcgi; do
        if [ -f "$RUN/$p.pid" ]; then
            pid=$(cat "$RUN/$p.pid")
            kill "$pid" 2>/dev/null || true
            while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
            rm -f "$RUN/$p.pid"
        fi
    done
}

start() {
    stop
    dotnet build 001_Obedar/src/Obedar.csproj
    if [ -f scripts/db.sh ]; then bash scripts/db.sh; fi
    mkdir -p "$RUN"
    sed -e "s|@RUN@|$RUN|g" -e "s|@SITE@|$SITE|g" -e "s|@SITE_PORT@|$SITE_PORT|g" \
        -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" scripts/nginx.conf > "$RUN/nginx.conf"
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE"/ \
        /socket=tcp:127.0.0.1:"$FASTCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nohup nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
    NGINX=$!
    URL=http://127.0.0.1:$SITE_PORT/
    # The first request compiles the pages and may migrate and seed the database.
    for _ in $(seq 1 60); do
        if curl -sf -m 300 -o /dev/null "${URL}Default.aspx"; then
            echo "Obedar: $URL"
            return 0
        fi
        kill -0 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null && kill -0 "$NGINX" 2>/dev/null || break
        sleep 2
    done
    echo "the site did not answer at ${URL}Default.aspx; see $RUN/*.log" >&2
    stop
    exit 1
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
