#!/usr/bin/env bash
# Starts Debian's OpenSSH server on 127.0.0.1:2222 for tests and tries, as root:
#   user velatest, password velatest-pw; key $DIR/client_ed25519 (no passphrase) and
#   $DIR/client_ed25519_pass (passphrase key-pass); an ssh-agent at $DIR/agent.sock holding the first key;
#   a SOCKS5 proxy (ssh -D) on 127.0.0.1:1080 through the same server; an HTTP CONNECT proxy (tinyproxy) on 127.0.0.1:8888.
set -euo pipefail
DIR=${VELASHELL_SSHD_DIR:-/tmp/velashell-sshd}
USER_NAME=velatest
PASSWORD=velatest-pw

if [ ! -x /usr/sbin/sshd ] || [ ! -x /usr/bin/tinyproxy ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssh-server openssh-client tinyproxy >/dev/null
fi
id "$USER_NAME" >/dev/null 2>&1 || useradd -m -s /bin/bash "$USER_NAME"
echo "$USER_NAME:$PASSWORD" | chpasswd

mkdir -p "$DIR" /run/sshd
[ -f "$DIR/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$DIR/host_ed25519"
[ -f "$DIR/client_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$DIR/client_ed25519"
[ -f "$DIR/client_ed25519_pass" ] || ssh-keygen -q -t ed25519 -N 'key-pass' -f "$DIR/client_ed25519_pass"
HOME_DIR=$(getent passwd "$USER_NAME" | cut -d: -f6)
install -d -m 700 -o "$USER_NAME" "$HOME_DIR/.ssh"
cat "$DIR/client_ed25519.pub" "$DIR/client_ed25519_pass.pub" > "$HOME_DIR/.ssh/authorized_keys"
chown "$USER_NAME" "$HOME_DIR/.ssh/authorized_keys"
chmod 600 "$HOME_DIR/.ssh/authorized_keys"

cat > "$DIR/sshd_config" <<CONF
Port 2222
ListenAddress 127.0.0.1
HostKey $DIR/host_ed25519
PidFile $DIR/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication yes
UsePAM no
AllowTcpForwarding yes
Subsystem sftp internal-sftp
CONF

[ -f "$DIR/sshd.pid" ] && kill "$(cat "$DIR/sshd.pid")" 2>/dev/null && sleep 0.5 || true
/usr/sbin/sshd -f "$DIR/sshd_config"

pkill -f "ssh-agent -a $DIR/agent.sock" 2>/dev/null || true
rm -f "$DIR/agent.sock"
ssh-agent -a "$DIR/agent.sock" >/dev/null
SSH_AUTH_SOCK="$DIR/agent.sock" ssh-add -q "$DIR/client_ed25519"

pkill -f "ssh .*-D 127.0.0.1:1080" 2>/dev/null || true
for _ in 1 2 3 4 5 6 7 8 9 10; do
    ssh -i "$DIR/client_ed25519" -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o BatchMode=yes \
        -f -N -D 127.0.0.1:1080 -p 2222 "$USER_NAME@127.0.0.1" 2>/dev/null && break
    sleep 0.5
done
cat > "$DIR/tinyproxy.conf" <<CONF
Port 8888
Listen 127.0.0.1
Allow 127.0.0.1
ConnectPort 2222
PidFile "$DIR/tinyproxy.pid"
CONF
pkill -x tinyproxy 2>/dev/null && sleep 0.5 || true
tinyproxy -c "$DIR/tinyproxy.conf" 2>/dev/null

echo "sshd on 127.0.0.1:2222 (user $USER_NAME), agent $DIR/agent.sock, SOCKS5 on 127.0.0.1:1080, HTTP proxy on 127.0.0.1:8888"
