#!/usr/bin/env bash
# Builds both parts and runs every test, with what the tests need started first and stopped after.
set -euo pipefail
cd "$(dirname "$0")/.."
export TEST_WORK=$(mktemp -d)
pids=()
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  wait 2>/dev/null || true
  rm -rf "$TEST_WORK"
}
trap cleanup EXIT

# The host's time zone, that of the seeded calendar: the calendar client writes times with its offset.
export TZ=Europe/Brussels

# RichTextBox (RTF) needs an X display under Mono.
Xvfb :97 -nolisten tcp >"$TEST_WORK/xvfb.log" 2>&1 & pids+=($!)
export DISPLAY=:97

# Stand-in document server (stubs/docserver.py): HTTPS on 8443, its certificate written to $TEST_WORK/docserver.der.
/usr/bin/python3 stubs/docserver.py --port 8443 --user demo --password demo --cert "$TEST_WORK/docserver.der" \
  >"$TEST_WORK/docserver.log" 2>&1 & pids+=($!)

# Stand-in VAT service (stubs/vatservice.py) on 8089; the tests reach it as their HTTP proxy.
/usr/bin/python3 stubs/vatservice.py --port 8089 >"$TEST_WORK/vatservice.log" 2>&1 & pids+=($!)

# Stand-in calendar API (stubs/calendarapi.py) on 8090.
/usr/bin/python3 stubs/calendarapi.py --port 8090 --key test-key --token test-token >"$TEST_WORK/calendarapi.log" 2>&1 & pids+=($!)

# Stand-in shop web service (stubs/shopservice.py) on 8091, storing images under $TEST_WORK/shop.
/usr/bin/python3 stubs/shopservice.py --port 8091 --key SHOPKEY123 --store "$TEST_WORK/shop" \
  >"$TEST_WORK/shopservice.log" 2>&1 & pids+=($!)

# Real servers from Debian's packages: FTP (pyftpdlib) on 2121, SMTP (aiosmtpd, into a Maildir) on 2525,
# IMAP (dovecot, from a config of its own) on 1143 with user alice and the folders INBOX, Invoices and Archive.
chmod 755 "$TEST_WORK"
mkdir -p "$TEST_WORK/ftp" "$TEST_WORK/dovecot" "$TEST_WORK/imapmail/alice"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$TEST_WORK/ftp" -u ftpuser -P ftppass -r 30000-30010 \
  >"$TEST_WORK/ftp.log" 2>&1 & pids+=($!)
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$TEST_WORK/maildir" \
  >"$TEST_WORK/smtp.log" 2>&1 & pids+=($!)
cat >"$TEST_WORK/dovecot/dovecot.conf" <<CONF
protocols = imap
listen = 127.0.0.1
base_dir = $TEST_WORK/dovecot/run
log_path = $TEST_WORK/dovecot/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_failure_delay = 0
mail_location = maildir:~/Maildir
mail_uid = mail
mail_gid = mail
first_valid_uid = 8
passdb {
  driver = passwd-file
  args = $TEST_WORK/dovecot/passwd
}
userdb {
  driver = static
  args = uid=mail gid=mail home=$TEST_WORK/imapmail/%u
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = 1143
  }
  inet_listener imaps {
    port = 0
  }
}
CONF
echo "alice:{PLAIN}secret:8:8::$TEST_WORK/imapmail/alice::" >"$TEST_WORK/dovecot/passwd"
chown -R mail:mail "$TEST_WORK/imapmail"
dovecot -F -c "$TEST_WORK/dovecot/dovecot.conf" & pids+=($!)

# The eID card stands in as a SoftHSM2 token with one public data object per field; a module without a card is
# OpenSC's, with no reader.
export SOFTHSM2_CONF="$TEST_WORK/eid/softhsm2.conf"
mkdir -p "$TEST_WORK/eid/tokens"
echo "directories.tokendir = $TEST_WORK/eid/tokens" >"$SOFTHSM2_CONF"
softhsm2-util --init-token --free --label card --pin 1234 --so-pin 5678 >/dev/null
write_card_object() {  # label, file
  pkcs11-tool --module /usr/lib/softhsm/libsofthsm2.so --login --pin 1234 --type data --label "$1" \
    --write-object "$2" >/dev/null 2>&1
}
printf '\xff\xd8\xff\xe0 blank photo \xff\xd9' >"$TEST_WORK/eid/photo.jpg"
write_card_object PHOTO_FILE "$TEST_WORK/eid/photo.jpg"
while IFS='=' read -r label value; do
  printf '%s' "$value" >"$TEST_WORK/eid/$label"
  write_card_object "$label" "$TEST_WORK/eid/$label"
done <<CARD
surname=Peeters
firstnames=Alice Marie
first_letter_of_third_given_name=J
card_number=592123456789
national_number=85073003328
date_of_birth=30.07.1985
location_of_birth=Gent
gender=F
nationality=Belg
validity_begin_date=01.01.2024
validity_end_date=01.01.2034
address_street_and_number=Kerkstraat 1
address_municipality=Gent
address_zip=9000
CARD
export EID_MODULE_WITHOUT_CARD=$(dpkg -L opensc-pkcs11 | grep '/opensc-pkcs11.so$' | head -n 1)

# The serial scale: a pty pair, ScaleClass on $TEST_WORK/scale, the stand-in scale on the other end; the pty's
# missing modem lines stand in through stubs/ptymodem.c, preloaded into the test run.
gcc -shared -fPIC -o "$TEST_WORK/ptymodem.so" stubs/ptymodem.c -ldl
socat pty,raw,echo=0,link="$TEST_WORK/scale" pty,raw,echo=0,link="$TEST_WORK/scale-device" & pids+=($!)
for _ in $(seq 100); do [ -e "$TEST_WORK/scale-device" ] && break; sleep 0.1; done
/usr/bin/python3 stubs/scale.py "$TEST_WORK/scale-device" 12.50 0.75 >"$TEST_WORK/scale.log" 2>&1 & pids+=($!)

# Waits until each server answers on its port.
for port in 8443 8089 8090 8091 2121 2525 1143; do
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done

for folder in Invoices Archive; do doveadm -c "$TEST_WORK/dovecot/dovecot.conf" mailbox create -u alice $folder; done

LD_PRELOAD="$TEST_WORK/ptymodem.so" dotnet test tests/Tests.csproj "$@"

# The example, as the README runs it, from the folder where the stand-in wrote its certificate.
dotnet build example/Example.csproj -v q -nologo
(cd "$TEST_WORK" && mono "$OLDPWD/example/bin/Debug/net48/Example.exe")
