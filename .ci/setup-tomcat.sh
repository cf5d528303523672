#!/usr/bin/env bash
# Tomcat 10 for the tomcat tests: HTTP on 127.0.0.1:18080, the manager text API for the user
# tomcat-script (role manager-script) and a small application /evteno-probe to start and stop.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive

[ -d /usr/share/tomcat10-admin/manager ] || { apt-get update -qq; apt-get install -y -qq tomcat10 tomcat10-admin >/dev/null; }

sed -i 's/<Connector port="8080" /<Connector port="18080" address="127.0.0.1" /' /etc/tomcat10/server.xml
if ! grep -q 'username="tomcat-script"' /etc/tomcat10/tomcat-users.xml; then
    sed -i 's#</tomcat-users>#  <role rolename="manager-script"/>\n  <user username="tomcat-script" password="tomcat-Pass1" roles="manager-script"/>\n</tomcat-users>#' \
        /etc/tomcat10/tomcat-users.xml
fi
mkdir -p /var/lib/tomcat10/webapps/evteno-probe
echo 'evteno probe' > /var/lib/tomcat10/webapps/evteno-probe/index.html
chown -R tomcat:tomcat /var/lib/tomcat10/webapps/evteno-probe

answers() {
    [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:18080/manager/text/list)" = 401 ]
}
if ! answers; then
    mkdir -p /var/log/tomcat10 /var/cache/tomcat10
    chown tomcat:tomcat /var/log/tomcat10 /var/cache/tomcat10
    (cd /var/lib/tomcat10 && runuser -u tomcat -- env CATALINA_HOME=/usr/share/tomcat10 CATALINA_BASE=/var/lib/tomcat10 \
        CATALINA_TMPDIR=/tmp JAVA_OPTS=-Djava.awt.headless=true /usr/share/tomcat10/bin/catalina.sh start >/dev/null)
fi
for _ in $(seq 120); do answers && break; sleep 0.5; done
answers || { echo "Tomcat did not start on port 18080" >&2; exit 1; }
