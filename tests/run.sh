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

dotnet test tests/Tests.csproj "$@"
