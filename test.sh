#!/usr/bin/env bash
# Starts the site as start.sh does, runs the tests against it, and stops it.
set -e
cd "$(dirname "$0")"
bash start.sh & site=$!
trap 'kill $site; wait $site || true' EXIT
for port in 8080 9000; do
	until (: >/dev/tcp/127.0.0.1/$port) 2>/dev/null; do kill -0 $site; sleep 1; done
done
dotnet test tests
