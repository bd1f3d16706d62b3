#!/bin/sh
# Stops the local server listening on port $1.
pids=$(lsof -t -i tcp:"$1" -s tcp:LISTEN)
[ -n "$pids" ] && kill $pids
exit 0
