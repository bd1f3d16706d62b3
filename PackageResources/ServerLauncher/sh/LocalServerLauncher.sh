#!/bin/sh
# Local server (macOS): serves the release folder ($1) over HTTP on loopback port $3 and opens the
# world's page ($2) in the browser.
cd "$1" || exit 1
open "$2" 2>/dev/null
exec python3 -m http.server "$3" --bind 127.0.0.1
