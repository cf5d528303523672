#!/usr/bin/env bash
# Web server for the web tests: Python's http.server on 127.0.0.1:18081 serving /srv/evteno-web.
set -euo pipefail

mkdir -p /srv/evteno-web
answers() {
    timeout 2 bash -c 'exec 3<>/dev/tcp/127.0.0.1/18081' 2>/dev/null
}
if ! answers; then
    setsid nohup /usr/bin/python3 -m http.server 18081 --bind 127.0.0.1 --directory /srv/evteno-web \
        >/var/log/evteno-web.log 2>&1 < /dev/null &
fi
for _ in $(seq 30); do answers && break; sleep 0.5; done
answers || { echo "Web server did not start on port 18081" >&2; exit 1; }
