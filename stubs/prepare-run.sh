#!/usr/bin/env bash
# Stands in for the base software's (Intellect's) installer on this machine: prepares a run of
# videosrv_e as that install would leave it. Into the private Mono registry (stubs/env.sh, or the
# one MONO_REGISTRY_PATH already names) it writes what AppSettings, DbConnector, IntellectSetting
# and the cs.dll stand-in read, all pointing at this machine; it makes the folders those values
# name under the run folder (RUN_ROOT, by default next to the registry), puts videosrv_e's
# resources dll into the localization folder, and creates the two databases afresh with
# update_database and the schema scripts in DRAREREX.videosrv_e/sql/.
set -euo pipefail
REPO="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
[ -n "${MONO_REGISTRY_PATH:-}" ] || source "$REPO/stubs/env.sh"
RUN_ROOT="${RUN_ROOT:-$(dirname "$MONO_REGISTRY_PATH")}"
BIN="$REPO/DRAREREX.videosrv_e/bin/${CONFIGURATION:-Debug}/net48"
UPDATE_DATABASE="$REPO/update_database/bin/${CONFIGURATION:-Debug}/net48/update_database.exe"
INTELLECT="$RUN_ROOT/intellect" LANGUAGE=ru VHOST="$RUN_ROOT/vhost" EXPORT="$RUN_ROOT/export" QUERY="$RUN_ROOT/query"
OLEDB="Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Data Source=127.0.0.1"

mkdir -p "$INTELLECT/Languages/$LANGUAGE" "$VHOST/SYSTEM" "$EXPORT/Loading" "$QUERY/In/Work" "$QUERY/OutSuccess" "$QUERY/OutError" "$QUERY/OutFail"
cp "$BIN/localization/videosrv_e.resources.dll" "$INTELLECT/Languages/$LANGUAGE/"

# Written through Mono's own registry code, so the values merge with what is already there.
csharp -e "
System.Action<string, string, string> Set = (key, name, value) => Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\\" + key, name, value);
Set(@\"DRAREREX\Intellect\", \"InstallPath\", @\"$INTELLECT\");
Set(@\"DRAREREX\Intellect\", \"Language\", \"$LANGUAGE\");
Set(@\"DRAREREX\Intellect\DB\", \"data\", @\"$OLEDB;Initial Catalog=intellect\");
Set(@\"DRAREREX\Intellect\DB\", \"monitorsstv\", @\"$OLEDB;Initial Catalog=MonitorSSTV\");
Set(@\"BraviZa\MonitorSSTV\", \"MONCONNECT\", @\"$OLEDB;Initial Catalog=MonitorSSTV\");
var vhost = @\"BraviZa\VHOST\VHostService\";
Set(vhost, \"FolderLog\", @\"$VHOST\");
Set(vhost, \"ExportPath\", @\"$EXPORT\");
Set(vhost, \"FileQueryEnable\", \"1\");
Set(vhost, \"FileQueryPath\", @\"$QUERY\");
Set(vhost, \"InstallType\", \"Client\");
Set(vhost, \"IPAddress\", \"127.0.0.1\");
Set(vhost, \"IPPort\", \"7755\");
Set(vhost, \"CodePage\", \"1251\");
"

# The databases, created afresh (a missing one makes --delete fail: that is fine).
for db in "monitorsstv MonitorSSTV.sql" "data OBJ_VIDEOSRV_S.sql"; do
  set -- $db
  mono "$UPDATE_DATABASE" "$1" --delete >/dev/null 2>&1 || true
  out=$(mono "$UPDATE_DATABASE" "$1" "$REPO/DRAREREX.videosrv_e/sql/$2" 2>&1) || { echo "$out" >&2; echo "update_database $1 $2 failed" >&2; exit 1; }
done
echo "Prepared: registry $MONO_REGISTRY_PATH, folders under $RUN_ROOT"
