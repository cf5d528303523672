#!/usr/bin/env bash
# SMTP sink for the mail tests: aiosmtpd on 127.0.0.1:2525 keeps every message it receives in the
# Maildir /srv/evteno-mail (new mails in /srv/evteno-mail/new).
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive

/usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || { apt-get update -qq; apt-get install -y -qq python3-aiosmtpd >/dev/null; }

mkdir -p /srv/evteno-mail/tmp /srv/evteno-mail/new /srv/evteno-mail/cur
answers() {
    timeout 2 bash -c 'exec 3<>/dev/tcp/127.0.0.1/2525' 2>/dev/null
}
if ! answers; then
    setsid nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /srv/evteno-mail \
        >/var/log/evteno-smtp.log 2>&1 < /dev/null &
fi
for _ in $(seq 30); do answers && break; sleep 0.5; done
answers || { echo "SMTP sink did not start on port 2525" >&2; exit 1; }
