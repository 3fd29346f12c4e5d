#!/usr/bin/env bash
# Starts or stops the Reporting Inbox Monitoring Service under mono-service, after
# `dotnet build iVAT.slnx`. Working folder (inbox, processed, log, RCCL.exe, lock file):
# $MONITORING_DIR, by default run/monitoring in the repository.
#   bash 002_Galmelia/service.sh start | stop
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dir=${MONITORING_DIR:-$root/run/monitoring}
mkdir -p "$dir" && dir=$(cd "$dir" && pwd)
case "${1:-}" in
start)
	mkdir -p "$dir/inbox" "$dir/processed" "$dir/log"
	cp "$root/stubs/RCCL/bin/Debug/net48/RCCL.exe" "$dir/"
	MONO_IOMAP=all nohup mono /usr/lib/mono/4.5/mono-service.exe -l:"$dir/service.lock" -d:"$dir" \
		"$root/002_Galmelia/bin/Debug/net48/Reporting Inbox Monitoring Service.exe" >>"$dir/log/mono-service.out" 2>&1 &
	sleep 5
	if kill -0 $! 2>/dev/null; then
		echo "started, pid $!, working folder $dir"
	else
		echo "the service did not start (mono-service reports why to syslog)" >&2
		exit 1
	fi
	;;
stop)
	pid=$(cat "$dir/service.lock")
	kill -TERM "$pid"
	while kill -0 "$pid" 2>/dev/null; do sleep 1; done
	rm -f "$dir/service.lock"
	echo "stopped"
	;;
*)
	echo "usage: $0 start|stop" >&2
	exit 2
	;;
esac
