#!/usr/bin/env bash
# Starts moto_server (the AWS EC2 and S3 APIs, pip-installed on these machines) on 127.0.0.1:5000
# for the AWS jobs' tests, without moto's sample images, so the account holds only what the tests
# make. Safe to run twice: a server that already answers is left as it is.
set -euo pipefail

answers() { python3 -c "import urllib.request; urllib.request.urlopen('http://127.0.0.1:5000/moto-api/')" >/dev/null 2>&1; }

answers && exit 0
python=
for candidate in python3 "${PYENV_ROOT:-${HOME:-/root}/.pyenv}/shims/python3"; do
    if "$candidate" -c "import moto.server" >/dev/null 2>&1; then
        python=$candidate
        break
    fi
done
if [ -z "$python" ]; then
    echo "moto (moto_server) is not installed" >&2
    exit 1
fi
# EC2 takes DetachVolume's InstanceId as optional and detaches from the volume's own attachment;
# moto needs it given, so it is filled in from the attachment as EC2 does.
# An answer that ends its connection, or a 204 without a length, makes Mono close the connection
# while it may still be finishing the request's write; the SDK then sends the request again and a
# delete meets what it has just deleted. As EC2 and S3 do, the connection stays open here and a
# 204 says its length; werkzeug reads what follows an answer as the rest of the request, so the
# body is read whole first and werkzeug reads on from that copy.
MOTO_EC2_LOAD_DEFAULT_AMIS=false nohup "$python" -c '
import io
from moto.ec2.models.elastic_block_store import EBSBackend
from moto.server import main
from werkzeug.serving import WSGIRequestHandler
detach = EBSBackend.detach_volume
def detach_volume(self, volume_id, instance_id, device_path):
    attachment = self.get_volume(volume_id).attachment
    return detach(self, volume_id, instance_id or (attachment and attachment.instance.id), device_path)
EBSBackend.detach_volume = detach_volume
run_wsgi, send_header = WSGIRequestHandler.run_wsgi, WSGIRequestHandler.send_header
def read_body_first(self):
    rfile, self.rfile = self.rfile, io.BytesIO(self.rfile.read(int(self.headers.get("Content-Length") or 0)))
    try:
        run_wsgi(self)
    finally:
        self.rfile = rfile
def keep_open(self, keyword, value):
    if keyword.lower() != "connection":
        send_header(self, keyword, value)
    elif self._headers_buffer[0].split()[1] == b"204":
        send_header(self, "Content-Length", "0")
WSGIRequestHandler.run_wsgi, WSGIRequestHandler.send_header = read_body_first, keep_open
main(["-H", "127.0.0.1", "-p", "5000"])
' >/tmp/moto_server.log 2>&1 &
for _ in $(seq 1 60); do
    answers && exit 0
    sleep 1
done
echo "moto_server did not answer on 127.0.0.1:5000" >&2
cat /tmp/moto_server.log >&2
exit 1
