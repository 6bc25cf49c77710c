# Sourced by test.sh and start.sh: starts what the programs and the tests need, and stops it on exit.
pids=()
trap 'for p in "${pids[@]}"; do kill "$p" 2>/dev/null; done' EXIT

start_display() {
    if [ -z "${DISPLAY:-}" ]; then
        local n=$((100 + $$ % 800))
        export DISPLAY=:$n
        Xvfb "$DISPLAY" -screen 0 1920x1080x24 -nolisten tcp >/dev/null 2>&1 &
        pids+=($!)
        for _ in $(seq 100); do [ -e "/tmp/.X11-unix/X$n" ] && break; sleep 0.1; done
    fi
}

# The payment gateway stand-in, accepting the credentials of the program's App.config.
start_gateway() {
    dotnet build stubs/PaymentGateway -v q -nologo >/dev/null
    setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" 002_CardOnFileProcessor/src/App.config; }
    dotnet stubs/PaymentGateway/bin/Debug/net10.0/PaymentGateway.dll --client-id "$(setting ClientId)" \
        --secret "$(setting Secret)" --apk "$(setting APK)" \
        --cert /var/lib/backend-gateway/server.pem --key /var/lib/backend-gateway/server.key &
    pids+=($!)
    wait_port 9467
}

wait_port() {
    for _ in $(seq 100); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "nothing listens on port $1" >&2
    return 1
}

# MariaDB with the database and account of the SQL Server stand-in, then the stand-in on port 14330.
start_sql_server() {
    pgrep -x mariadbd >/dev/null || service mariadb start >/dev/null
    for _ in $(seq 100); do mariadb -e "SELECT 1" >/dev/null 2>&1 && break; sleep 0.2; done
    mariadb -e "CREATE DATABASE IF NOT EXISTS backend;
        CREATE USER IF NOT EXISTS 'backend'@'localhost' IDENTIFIED BY 'backend';
        GRANT ALL ON backend.* TO 'backend'@'localhost';"
    dotnet build stubs/SqlServerTds -v q -nologo >/dev/null
    dotnet stubs/SqlServerTds/bin/Debug/net10.0/SqlServerTds.dll 14330 \
        "Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=backend;Password=backend;Database=backend;AllowUserVariables=true" &
    pids+=($!)
    wait_port 14330
}
