#!/usr/bin/env bash
# Starts the stand-ins (REST API, lab service, the DSN over SQLite) and then the engine, which serves
# the admin site. The run's files live in $PRIBETIA_RUN (default /tmp/pribetia); the sample
# database is made there when it is missing. Stop with Ctrl+C.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
run=${PRIBETIA_RUN:-/tmp/pribetia}
export MONO_IOMAP=all ODBCSYSINI=$run ODBCINI=$run/odbc.ini ADS_DATABASE_FILE=$run/practice.sqlite
engine=$root/PribeTia/bin/Debug/net48

dotnet build PribeTia.slnx -v q -nologo
mkdir -p "$run"
odbc=/usr/lib/$(gcc -print-multiarch)/odbc
gcc -shared -fPIC -O2 -o "$run/libodbcshim.so" -DDRIVER="\"$odbc/libsqlite3odbc.so\"" stubs/odbc-shim/odbcshim.c \
  -Wl,--no-as-needed "$odbc/libsqlite3odbc.so" -Wl,-rpath,"$odbc" -ldl
printf '[PribeTiaSQLite]\nDriver=%s\n' "$run/libodbcshim.so" > "$run/odbcinst.ini"
dsn=$(sed -n 's:.*<TorrivelDsnName>\(.*\)</TorrivelDsnName>.*:\1:p' "$engine/EngineConfiguration.xml")
printf '[%s]\nDriver=PribeTiaSQLite\nDatabase=%s\n' "$dsn" "$ADS_DATABASE_FILE" > "$run/odbc.ini"
if [ ! -f "$ADS_DATABASE_FILE" ]; then
  data=$(sed -n 's:.*<DataDirectory>\(.*\)</DataDirectory>.*:\1:p' "$engine/EngineConfiguration.xml")
  rm -rf "$data" && mkdir -p "$data"
  sed "s#@DATA@#$data#g" stubs/sample-data.sql | sqlite3 "$ADS_DATABASE_FILE"
fi

key=$(sed -n 's:.*<ApiKey>\(.*\)</ApiKey>.*:\1:p' "$engine/EngineConfiguration.xml")
mono stubs/AdsRestApi/bin/Debug/net48/AdsRestApi.exe http://127.0.0.1:8092/ads/ "$ADS_DATABASE_FILE" adsuser adspass &
mono stubs/LabService/bin/Debug/net48/LabService.exe http://127.0.0.1:8091/api/ stubs/LabService/seed.json "$key" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
cd "$engine"
mono PribeTia.exe "$root/PribeTia.Admin/src"
