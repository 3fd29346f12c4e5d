#!/usr/bin/env bash
# Deploys the engine web service (site/ and the built assemblies in bin/) into a site folder and
# serves it with fastcgi-mono-server4 behind nginx on loopback.
#   start: bash 001_iVATEngineService/start-engine-service.sh        (after dotnet build iVAT.slnx)
#   stop:  bash 001_iVATEngineService/start-engine-service.sh stop
# Settings (environment, with defaults): ENGINE_HTTP_PORT=8180, ENGINE_FASTCGI_PORT=9180,
# ENGINE_SITE_DIR=/tmp/ivat-engine-site, ENGINE_BIN_DIR=<this folder>/bin/Debug/net48,
# ENGINE_DB_CONNECTION_STRING (empty: no warehouse database) for Web.config's DbConnectionString.
set -euo pipefail
export PATH="$PATH:/usr/sbin:/sbin"
here="$(cd "$(dirname "$0")" && pwd)"
http_port="${ENGINE_HTTP_PORT:-8180}"
fastcgi_port="${ENGINE_FASTCGI_PORT:-9180}"
site="${ENGINE_SITE_DIR:-/tmp/ivat-engine-site}"
bin="${ENGINE_BIN_DIR:-$here/bin/Debug/net48}"
run="$site/run"

stop() {
    for name in nginx fastcgi; do
        if [ -f "$run/$name.pid" ]; then
            kill "$(cat "$run/$name.pid")" 2>/dev/null || true
            rm -f "$run/$name.pid"
        fi
    done
}

if [ "${1:-}" = "stop" ]; then
    stop
    echo "engine service in $site stopped"
    exit 0
fi

if [ ! -f "$bin/iVATEngineService.dll" ]; then
    echo "no iVATEngineService.dll in $bin: run 'dotnet build iVAT.slnx' first" >&2
    exit 1
fi

stop
mkdir -p "$site/bin" "$site/App_Data/Inbox" "$site/App_Data/SoapLog" "$run" "$site/logs"
cp -r "$here/site/." "$site/"
cp "$bin"/*.dll "$site/bin/"
if [ -n "${ENGINE_DB_CONNECTION_STRING:-}" ]; then
    sed -i "s|\"DbConnectionString\" value=\"\"|\"DbConnectionString\" value=\"$ENGINE_DB_CONNECTION_STRING\"|" "$site/Web.config"
fi

cat > "$run/nginx.conf" <<EOF
user $(id -un) $(id -gn);
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $site/logs/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $site/logs/nginx-access.log;
    client_body_temp_path $run/client_body;
    fastcgi_temp_path $run/fastcgi_temp;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$http_port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
EOF

# The host runs in the site folder, so the relative folders in Web.config point into it.
(cd "$site" && exec fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$fastcgi_port" \
    > "$site/logs/fastcgi.log" 2>&1 < /dev/null) &
echo $! > "$run/fastcgi.pid"
nginx -e "$site/logs/nginx-error.log" -c "$run/nginx.conf" > "$site/logs/nginx.log" 2>&1 < /dev/null &

# The WSDL answers once the host has loaded the service (bash's /dev/tcp, so curl is not needed).
wsdl_answers() {
    ( exec 3<>"/dev/tcp/127.0.0.1/$http_port" && printf 'GET /EngineService.asmx?WSDL HTTP/1.0\r\n\r\n' >&3 \
        && read -r -t 60 status <&3 && [[ "$status" == *" 200 "* ]] ) 2>/dev/null
}
url="http://127.0.0.1:$http_port/EngineService.asmx"
for _ in $(seq 1 120); do
    if wsdl_answers; then
        echo "engine service answers at $url (WSDL: $url?WSDL); logs in $site/logs"
        exit 0
    fi
    sleep 1
done
echo "engine service did not answer at $url within 120 s; see $site/logs" >&2
stop
exit 1
