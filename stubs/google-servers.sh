#!/bin/bash
# Runs COMMAND... with stubs/GoogleServers standing in for Google's token and Translation servers.
set -e
if [ -z "$GOOGLE_SERVERS_NS" ]; then GOOGLE_SERVERS_NS=1 exec unshare -mn "$0" "$@"; fi
ip link set lo up
dir=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=googleapis.com -keyout $dir/key.pem -out $dir/cert.pem \
  -addext subjectAltName=DNS:translation.googleapis.com,DNS:oauth2.googleapis.com 2>/dev/null
echo "127.0.0.1 localhost translation.googleapis.com oauth2.googleapis.com" >$dir/hosts
mount --bind $dir/hosts /etc/hosts
export SSL_CERT_FILE=$dir/cert.pem
Kestrel__Certificates__Default__Path=$dir/cert.pem Kestrel__Certificates__Default__KeyPath=$dir/key.pem \
  dotnet "$(dirname "$0")/GoogleServers/bin/Debug/net10.0/GoogleServers.dll" --urls https://127.0.0.1:443 >$dir/log &
pid=$!
until (: >/dev/tcp/127.0.0.1/443) 2>/dev/null; do kill -0 $pid; sleep 0.2; done
set +e
"$@"
rc=$?
kill $pid
rm -rf $dir
exit $rc
