#!/usr/bin/env bash
# The Linux test host for the ssh jobs: sshd on 127.0.0.1:22 with the user evteno (password and
# key), passwordless sudo, and the docker CLI stand-in first on that user's PATH.
set -euo pipefail
cd "$(dirname "$0")/.."

HOME_DIR=/var/lib/evteno-test
export DEBIAN_FRONTEND=noninteractive
need=""
for pkg in openssh-server sudo rsync wget procps tar bzip2 python3 init-system-helpers; do
    dpkg -s "$pkg" >/dev/null 2>&1 || need="$need $pkg"
done
if [ -n "$need" ]; then
    apt-get update -qq
    apt-get install -y -qq $need >/dev/null
fi

id evteno >/dev/null 2>&1 || useradd -m -s /bin/bash evteno
echo 'evteno:evteno-pw' | chpasswd
printf 'Defaults:evteno secure_path=%s/bin:/usr/local/sbin:/usr/local/bin:/usr/sbin:/usr/bin:/sbin:/bin\nevteno ALL=(ALL) NOPASSWD: ALL\n' "$HOME_DIR" > /etc/sudoers.d/evteno
chmod 440 /etc/sudoers.d/evteno

mkdir -p "$HOME_DIR/bin" /home/evteno/.ssh
[ -f "$HOME_DIR/id_rsa" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N '' -f "$HOME_DIR/id_rsa"
cp "$HOME_DIR/id_rsa.pub" /home/evteno/.ssh/authorized_keys
chown -R evteno:evteno /home/evteno/.ssh
chmod 700 /home/evteno/.ssh && chmod 600 /home/evteno/.ssh/authorized_keys
chmod 600 "$HOME_DIR/id_rsa"
install -m 755 stubs/docker "$HOME_DIR/bin/docker"
[ -f "$HOME_DIR/bin/docker-state.json" ] || echo '{"images": {}, "containers": {}}' > "$HOME_DIR/bin/docker-state.json"
chmod 666 "$HOME_DIR/bin/docker-state.json"

# A small init script, so service start/stop/status have a service to act on.
install -d -o evteno "$HOME_DIR/demo"
cat > /etc/init.d/evteno-demo <<'INIT'
#!/bin/sh
# Demo service of the Evteno test host: it runs while its state file exists.
STATE=/var/lib/evteno-test/demo/running
case "$1" in
    start) touch "$STATE" ;;
    stop) rm -f "$STATE" ;;
    restart|reload) rm -f "$STATE" && touch "$STATE" ;;
    status) [ -f "$STATE" ] && echo running || { echo stopped; exit 3; } ;;
    *) echo "Usage: $0 {start|stop|restart|reload|status}"; exit 2 ;;
esac
INIT
chmod 755 /etc/init.d/evteno-demo

ssh-keygen -A >/dev/null
mkdir -p /run/sshd
cat > "$HOME_DIR/sshd_config" <<CONF
ListenAddress 127.0.0.1
Port 22
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication yes
UsePAM no
Subsystem sftp internal-sftp
MaxSessions 50
Match User evteno
    SetEnv PATH=$HOME_DIR/bin:/usr/local/bin:/usr/bin:/bin:/usr/sbin:/sbin
CONF

if ! pgrep -f "sshd -f $HOME_DIR/sshd_config" >/dev/null; then
    /usr/sbin/sshd -f "$HOME_DIR/sshd_config"
fi
for i in $(seq 1 50); do
    (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null && exit 0
    sleep 0.2
done
echo "sshd did not answer on 127.0.0.1:22" >&2
exit 1
