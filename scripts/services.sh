# Sourced by test.sh and start.sh: starts what the programs and the tests need, and stops it on exit.
pids=()
trap 'for p in "${pids[@]}"; do kill "$p" 2>/dev/null; done' EXIT

start_display() {
    if [ -z "${DISPLAY:-}" ]; then
        export DISPLAY=:77
        Xvfb "$DISPLAY" -screen 0 1920x1080x24 >/dev/null 2>&1 &
        pids+=($!)
        sleep 1
    fi
}
