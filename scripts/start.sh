#!/usr/bin/env bash
# Starts the site at http://127.0.0.1:8080/ (nginx handing every request to fastcgi-mono-server4)
# and the licence server stand-in on 127.0.0.1:8091, after installing and building what is
# missing. SITE_ROOT names another web root to serve (the tests serve a copy of src/).
set -euo pipefail
cd "$(dirname "$0")/.."
repo=$PWD
run=$repo/.run
site=$(cd "${SITE_ROOT:-src}" && pwd)

[ -n "${SKIP_SETUP:-}" ] || bash scripts/setup.sh
bash scripts/stop.sh
mkdir -p "$run/nginx"

setsid mono stubs/LicenseServer/bin/LicenseServer.exe http://127.0.0.1:8091/Registration/register.asmx \
    > "$run/license.log" 2>&1 < /dev/null & echo $! > "$run/license.pid"
setsid fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:9081 \
    > "$run/fastcgi.log" 2>&1 < /dev/null & echo $! > "$run/fastcgi.pid"

cat > "$run/nginx/nginx.conf" <<CONF
pid $run/nginx/nginx.pid;
error_log $run/nginx/error.log;
events {}
http {
    access_log off;
    client_max_body_size 50m;
    client_body_temp_path $run/nginx/body;
    fastcgi_temp_path $run/nginx/fastcgi;
    proxy_temp_path $run/nginx/proxy;
    uwsgi_temp_path $run/nginx/uwsgi;
    scgi_temp_path $run/nginx/scgi;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:9081;
        }
    }
}
CONF
/usr/sbin/nginx -c "$run/nginx/nginx.conf" -p "$run/nginx"

for i in $(seq 1 120); do
    if curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx; then
        echo "The site is at http://127.0.0.1:8080/ (sign in as admin / Admin on a fresh site)"
        exit 0
    fi
    sleep 1
done
echo "The site did not answer; see $run/fastcgi.log" >&2
exit 1
