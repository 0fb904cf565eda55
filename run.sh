#!/usr/bin/env bash
# Builds the site and serves it at http://127.0.0.1:<port>/ (default 8080):
# fastcgi-mono-server4 on a unix socket behind nginx, both with files in a temp folder.
# Stops both on exit. Usage: ./run.sh [port]
set -euo pipefail

PORT="${1:-8080}"
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
SITE="$ROOT/site"
TMP="$(mktemp -d "${TMPDIR:-/tmp}/welririx-run.XXXXXX")"
export MONO_IOMAP=all
# Mono keeps per-user files under $HOME; give it a writable one if needed.
if [ -z "${HOME:-}" ] || [ ! -w "${HOME}" ]; then export HOME="$TMP"; fi

FCGI_PID=""
NGINX_PID=""
cleanup() {
  trap - EXIT INT TERM
  for pid in $NGINX_PID $FCGI_PID; do kill "$pid" 2>/dev/null || true; done
  for pid in $NGINX_PID $FCGI_PID; do wait "$pid" 2>/dev/null || true; done
  rm -rf "$TMP"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

if ! dotnet build "$ROOT/src" -c Debug -v q -nologo --disable-build-servers >"$TMP/build.log" 2>&1; then
  cat "$TMP/build.log" >&2
  echo "run.sh: build failed" >&2
  exit 1
fi

mkdir -p "$TMP/nginx"
SOCK="$TMP/fastcgi.sock"
USER_LINE=""
if [ "$(id -u)" = 0 ]; then USER_LINE="user root;"; fi  # workers must reach root's socket

cat >"$TMP/nginx.conf" <<EOF
daemon off;
$USER_LINE
worker_processes 1;
pid $TMP/nginx.pid;
error_log $TMP/nginx-error.log;
events { worker_connections 256; }
http {
  access_log off;
  client_body_temp_path $TMP/nginx/body;
  proxy_temp_path $TMP/nginx/proxy;
  fastcgi_temp_path $TMP/nginx/fastcgi;
  uwsgi_temp_path $TMP/nginx/uwsgi;
  scgi_temp_path $TMP/nginx/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass unix:$SOCK;
      fastcgi_index Default.aspx;
      fastcgi_param QUERY_STRING \$query_string;
      fastcgi_param REQUEST_METHOD \$request_method;
      fastcgi_param CONTENT_TYPE \$content_type;
      fastcgi_param CONTENT_LENGTH \$content_length;
      fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_param REQUEST_URI \$request_uri;
      fastcgi_param DOCUMENT_URI \$document_uri;
      fastcgi_param DOCUMENT_ROOT \$document_root;
      fastcgi_param SERVER_PROTOCOL \$server_protocol;
      fastcgi_param GATEWAY_INTERFACE CGI/1.1;
      fastcgi_param SERVER_SOFTWARE nginx;
      fastcgi_param REMOTE_ADDR \$remote_addr;
      fastcgi_param REMOTE_PORT \$remote_port;
      fastcgi_param SERVER_ADDR \$server_addr;
      fastcgi_param SERVER_PORT \$server_port;
      fastcgi_param SERVER_NAME \$server_name;
      fastcgi_param HTTP_HOST \$http_host;
    }
  }
}
EOF

fastcgi-mono-server4 --applications="/:$SITE" --socket="unix:$SOCK" \
  --logfile="$TMP/fastcgi.log" --loglevels=Standard >"$TMP/fastcgi.out" 2>&1 &
FCGI_PID=$!
nginx -e "$TMP/nginx-error.log" -p "$TMP" -c "$TMP/nginx.conf" &
NGINX_PID=$!

# Wait (up to 180 s) until "/" answers with something other than nginx's gateway errors.
ready=""
for _ in $(seq 1 360); do
  for pid in $FCGI_PID $NGINX_PID; do
    if ! kill -0 "$pid" 2>/dev/null; then
      cat "$TMP/fastcgi.out" "$TMP/nginx-error.log" >&2 2>/dev/null || true
      echo "run.sh: server exited" >&2
      exit 1
    fi
  done
  code="$(curl -s -o /dev/null -m 60 -w '%{http_code}' "http://127.0.0.1:$PORT/" || true)"
  case "$code" in 000|502|503|504) sleep 0.5 ;; *) ready=1; break ;; esac
done
if [ -z "$ready" ]; then echo "run.sh: site did not answer" >&2; exit 1; fi
echo "Serving http://127.0.0.1:$PORT/"

# Run until either server stops or we are told to stop.
wait -n "$FCGI_PID" "$NGINX_PID" || true
echo "run.sh: a server stopped" >&2
exit 1
