#!/bin/sh
# Stops the local server listening on port $1, and returns once nothing listens there.
pids=$(lsof -t -i tcp:"$1" -s tcp:LISTEN)
[ -n "$pids" ] && kill $pids
while [ -n "$pids" ] && lsof -t -i tcp:"$1" -s tcp:LISTEN >/dev/null; do sleep 0.1; done
exit 0
