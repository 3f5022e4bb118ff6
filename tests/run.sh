#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; they start the cloud stand-in themselves and need the
# domain of stubs/samba-ad.sh.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ADAgent.sln -c Release -nologo -v q
export MONO_IOMAP=all
# Mono's LDAP client can throw on its reader thread when a connection is closed, which ends the process. The
# test run's copy of the runner and the service it starts keep such an exception from ending them.
keep_threads_alive() {
    grep -q legacyUnhandledExceptionPolicy "$1" && return
    if grep -q "<runtime>" "$1"; then
        sed -i 's|<runtime>|<runtime><legacyUnhandledExceptionPolicy enabled="1" />|' "$1"
    else
        sed -i 's|</configuration>|  <runtime><legacyUnhandledExceptionPolicy enabled="1" /></runtime>\n</configuration>|' "$1"
    fi
}
mkdir -p tests/bin/runner
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
cp -r "$packages/xunit.runner.console/2.9.3/tools/net472/." tests/bin/runner/
keep_threads_alive tests/bin/runner/xunit.console.exe.config
keep_threads_alive src/ADAgentService/bin/Release/net48/ADAgentService.exe.config
runner=tests/bin/runner/xunit.console.exe
set +e
mono "$runner" tests/bin/Release/net48/Tests.dll -noappdomain -xml tests/bin/results.xml
status=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print("%s passed, %s failed, %s skipped" % (int(a.get("passed")), int(a.get("failed")) + int(a.get("errors")), a.get("skipped")))
PY
exit $status
