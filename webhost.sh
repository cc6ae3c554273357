#!/usr/bin/env bash
# Starts the web parts in Mono's fastcgi-mono-server4 behind nginx on 127.0.0.1:PORT (8080 by
# default, or the first argument) and stops both when it ends.
cd "$(dirname "$0")"
PORT=${1:-${PORT:-8080}}
RUN=$(mktemp -d)
sed -e "s|@PORT@|$PORT|" -e "s|@RUN@|$RUN|g" -e "s|@ROOT@|$PWD|" webhost.nginx.conf > "$RUN/nginx.conf"
MONO_IOMAP=all fastcgi-mono-server4 /socket=unix:"$RUN/fcgi.sock" \
  /applications=/:014_part,/online:013_comaspnet,/comdemo:008_comdemo,/demo:010_demo,/zip:014_part &
FCGI=$!
nginx -p "$RUN" -c "$RUN/nginx.conf" &
NGINX=$!
trap 'kill $FCGI $NGINX 2>/dev/null; wait; rm -rf "$RUN"; exit' EXIT INT TERM
echo "Serving on http://127.0.0.1:$PORT/ (014 at / and zip, online, comdemo, demo)"
wait
