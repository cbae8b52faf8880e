#!/usr/bin/env bash
# Starts the stand-ins of stubs/ on 127.0.0.1 for tests and tries: the update feed on port 8790 serving
# $VELASHELL_FEED_DIR (default /tmp/velashell-feed), and the gist server on port 8791.
set -euo pipefail
cd "$(dirname "$0")/.."
FEED_DIR=${VELASHELL_FEED_DIR:-/tmp/velashell-feed}
pkill -f "stubs/update_feed.py serve" 2>/dev/null && sleep 0.5 || true
pkill -f "stubs/gist_server.py" 2>/dev/null && sleep 0.5 || true
mkdir -p "$FEED_DIR"
nohup python3 stubs/update_feed.py serve "$FEED_DIR" 8790 >/dev/null 2>&1 &
nohup python3 stubs/gist_server.py 8791 >/dev/null 2>&1 &
for port in 8790 8791; do
    for _ in $(seq 1 50); do
        (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break
        sleep 0.1
    done
done
echo "update feed on http://127.0.0.1:8790/manifest.json serving $FEED_DIR; gist server on http://127.0.0.1:8791"
