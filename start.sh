#!/bin/bash
# Serves the site on http://127.0.0.1:8080/ with fastcgi-mono-server4 behind nginx; Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
WEB=$PWD/PlanEvalWeb
[ -f "$WEB/bin/PlanEvalWeb.dll" ] || dotnet build "$WEB/PlanEvalWeb.csproj"
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    server {
        listen 127.0.0.1:8080;
        root $WEB;
        location ~ ^/(bin|obj|App_Data)/|\.(cshtml|cs|csproj)$ { return 403; }
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
export MONO_IOMAP=all
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 &
nginx -c "$RUN/nginx.conf" &
# A sign-in attempt is the first use of PlanEvalDbContext, which creates the database; the sample data
# (stubs/sample-data.sql) is loaded when it holds no users.
until curl -sf -o /dev/null -d "userName=none&password=none" http://127.0.0.1:8080/Account/Login; do sleep 1; done
if [ "$(sqlite3 "$WEB/App_Data/PlanEval.db" 'SELECT COUNT(*) FROM AspNetUsers')" = 0 ]; then
    sqlite3 "$WEB/App_Data/PlanEval.db" < stubs/sample-data.sql
fi
echo "Serving http://127.0.0.1:8080/ (Ctrl-C stops)"
wait
