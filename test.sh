#!/bin/sh
# Builds the program and runs its tests under Mono and Xvfb, after starting the test IMAP server (tests/dovecot.conf).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all PATH="$PWD/stubs/bin:$PATH"
imap=/tmp/pstconverterwizard-imap
dovecot -c tests/dovecot.conf stop 2>/dev/null && sleep 2 || true
rm -rf $imap && mkdir -p $imap/mail && chmod 777 $imap/mail
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost -keyout $imap/key.pem -out $imap/cert.pem 2>/dev/null
echo 'tester:{PLAIN}secret' > $imap/users
dovecot -c tests/dovecot.conf </dev/null >/dev/null 2>&1
xvfb-run -a dotnet test tests/PSTConverterWizard.Tests
