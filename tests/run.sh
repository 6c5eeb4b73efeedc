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

# Waits until each server answers on its port.
for port in 8443 8089 8090; do
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done

dotnet test tests/Tests.csproj "$@"

# The example, as the README runs it, from the folder where the stand-in wrote its certificate.
dotnet build example/Example.csproj -v q -nologo
(cd "$TEST_WORK" && mono "$OLDPWD/example/bin/Debug/net48/Example.exe")
