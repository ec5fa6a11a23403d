#!/bin/sh
# Starts the stand-ins for the mail hosts on loopback, in the background:
#  - Debian's dovecot as the POP3/IMAP4 server (users and plain passwords from ./users,
#    one maildir per user under $MAILHOSTS_DIR/mail/<user>);
#  - postfix's smtp-sink as the Exchange SMTP server, keeping each message as a file
#    in $MAILHOSTS_DIR/sink.
# Ports and folders come from ./mailhosts.conf. "start.sh stop" stops both.
set -e
PATH=$PATH:/usr/sbin:/sbin
HERE=$(cd "$(dirname "$0")" && pwd)
. "$HERE/mailhosts.conf"
[ "$(id -u)" = 0 ] && SUDO= || SUDO=sudo
if ! command -v dovecot >/dev/null || ! command -v smtp-sink >/dev/null; then
  $SUDO apt-get update -q && DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q dovecot-pop3d dovecot-imapd postfix
fi
[ -f "$MAILHOSTS_DIR/run/master.pid" ] && dovecot -c "$MAILHOSTS_DIR/dovecot.conf" stop 2>/dev/null || true
[ -f "$MAILHOSTS_DIR/sink.pid" ] && kill "$(cat "$MAILHOSTS_DIR/sink.pid")" 2>/dev/null || true
[ "$1" = stop ] && exit 0
mkdir -p "$MAILHOSTS_DIR/run" "$MAILHOSTS_DIR/state" "$MAILHOSTS_DIR/sink"
for u in $(grep -v '^#' "$HERE/users" | cut -d: -f1); do mkdir -p "$MAILHOSTS_DIR/mail/$u/cur" "$MAILHOSTS_DIR/mail/$u/new" "$MAILHOSTS_DIR/mail/$u/tmp"; done
# dovecot will not read mail as root: as root the mailboxes belong to the user "mail"
MAILUSER=$(id -un); [ "$MAILUSER" = root ] && MAILUSER=mail && chown -R mail:mail "$MAILHOSTS_DIR/mail"
sed -e "s|@DIR@|$MAILHOSTS_DIR|g" -e "s|@CONF@|$HERE|g" -e "s|@UID@|$(id -u $MAILUSER)|g" -e "s|@GID@|$(id -g $MAILUSER)|g" \
    -e "s|@POP3@|$POP3_PORT|g" -e "s|@IMAP@|$IMAP_PORT|g" "$HERE/dovecot.conf" > "$MAILHOSTS_DIR/dovecot.conf"
dovecot -c "$MAILHOSTS_DIR/dovecot.conf"
SINKUSER=$(id -un); [ "$SINKUSER" = root ] && SINKUSER=nobody && chmod 777 "$MAILHOSTS_DIR/sink"
nohup smtp-sink -u "$SINKUSER" -d "$MAILHOSTS_DIR/sink/%Y%m%d%H%M%S." 127.0.0.1:"$SMTP_PORT" 100 >/dev/null 2>&1 &
echo $! > "$MAILHOSTS_DIR/sink.pid"
sleep 1
echo "POP3 127.0.0.1:$POP3_PORT  IMAP4 127.0.0.1:$IMAP_PORT  mailboxes: $MAILHOSTS_DIR/mail/<user>/new"
echo "SMTP sink 127.0.0.1:$SMTP_PORT  mail arrives in: $MAILHOSTS_DIR/sink"
