#!/usr/bin/env bash
# FTP server for the ftp* tests: vsftpd on 127.0.0.1, plain FTP on port 21 (root /srv/evteno-ftp) and
# implicit FTPS on port 990 (root /srv/evteno-ftps), both for the user ftptest.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive PATH="$PATH:/usr/sbin:/sbin"

[ -x /usr/sbin/vsftpd ] || { apt-get update -qq; apt-get install -y -qq vsftpd openssl >/dev/null; }

if ! id ftptest >/dev/null 2>&1; then
    useradd -m -s /bin/bash ftptest
fi
echo 'ftptest:ftp-Pass1' | chpasswd
mkdir -p /srv/evteno-ftp /srv/evteno-ftps /var/run/vsftpd/empty /etc/vsftpd-evteno
chown ftptest:ftptest /srv/evteno-ftp /srv/evteno-ftps

if [ ! -f /etc/vsftpd-evteno/ftps.pem ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
        -keyout /etc/vsftpd-evteno/ftps.pem -out /etc/vsftpd-evteno/ftps.pem 2>/dev/null
fi

write_config() { # name port root extra...
    local name=$1 port=$2 root=$3
    shift 3
    {
        echo "listen=YES"
        echo "listen_address=127.0.0.1"
        echo "listen_port=$port"
        echo "background=YES"
        echo "anonymous_enable=NO"
        echo "local_enable=YES"
        echo "write_enable=YES"
        echo "local_umask=022"
        echo "local_root=$root"
        echo "chroot_local_user=YES"
        echo "allow_writeable_chroot=YES"
        echo "pasv_enable=YES"
        echo "pasv_min_port=40000"
        echo "pasv_max_port=40100"
        echo "connect_from_port_20=YES"
        echo "seccomp_sandbox=NO"
        echo "secure_chroot_dir=/var/run/vsftpd/empty"
        echo "pam_service_name=vsftpd"
        echo "xferlog_enable=YES"
        echo "vsftpd_log_file=/var/log/vsftpd-$name.log"
        printf '%s\n' "$@"
    } > "/etc/vsftpd-evteno/$name.conf"
}
write_config ftp 21 /srv/evteno-ftp "ssl_enable=NO"
write_config ftps 990 /srv/evteno-ftps "ssl_enable=YES" "implicit_ssl=YES" "require_ssl_reuse=NO" \
    "force_local_logins_ssl=YES" "force_local_data_ssl=YES" "rsa_cert_file=/etc/vsftpd-evteno/ftps.pem"

answers() { # port
    timeout 2 bash -c "exec 3<>/dev/tcp/127.0.0.1/$1" 2>/dev/null
}
for name in ftp ftps; do
    port=$(sed -n 's/^listen_port=//p' "/etc/vsftpd-evteno/$name.conf")
    answers "$port" || /usr/sbin/vsftpd "/etc/vsftpd-evteno/$name.conf"
    for _ in $(seq 30); do answers "$port" && break; sleep 0.5; done
    answers "$port" || { echo "vsftpd ($name) did not start on port $port" >&2; exit 1; }
done
