#!/usr/bin/env bash
# Stand-in servers from stubs/ for the Jenkins and Nexus tests: Jenkins on 127.0.0.1:8090 and a
# second one on 8092 (the target of job imports), user jenkins-admin; Nexus 2 on
# 127.0.0.1:8091/nexus/, user nexus-deploy, data in /srv/evteno-nexus with the repositories
# releases, snapshots and nuget.
set -euo pipefail
cd "$(dirname "$0")/.."

export DEBIAN_FRONTEND=noninteractive
[ -x /usr/bin/python3 ] || { apt-get update -qq; apt-get install -y -qq python3 >/dev/null; }
mkdir -p /srv/evteno-nexus/releases /srv/evteno-nexus/snapshots /srv/evteno-nexus/nuget
answers() {
    timeout 2 bash -c "exec 3<>/dev/tcp/127.0.0.1/$1" 2>/dev/null
}
for port in 8090 8092; do
    if ! answers $port; then
        setsid nohup /usr/bin/python3 stubs/jenkins/jenkins.py --port $port --user jenkins-admin --password jenkins-Pass1 \
            >/var/log/evteno-jenkins-$port.log 2>&1 < /dev/null &
    fi
done
if ! answers 8091; then
    setsid nohup /usr/bin/python3 stubs/nexus/nexus.py --port 8091 --data /srv/evteno-nexus --user nexus-deploy --password nexus-Pass1 \
        >/var/log/evteno-nexus.log 2>&1 < /dev/null &
fi
for port in 8090 8091 8092; do
    for _ in $(seq 30); do answers $port && break; sleep 0.5; done
    answers $port || { echo "The stand-in server did not start on port $port" >&2; exit 1; }
done
