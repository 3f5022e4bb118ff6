#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; they start the cloud stand-in themselves and need the
# domain of stubs/samba-ad.sh.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ADAgent.sln -c Release -nologo -v q
export MONO_IOMAP=all
# A copy of the runner whose config keeps an exception on another thread from ending the run: Mono's LDAP
# client can throw one on its reader thread when a finalizer closes a connection.
mkdir -p tests/bin/runner
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
cp -r "$packages/xunit.runner.console/2.9.3/tools/net472/." tests/bin/runner/
sed -i 's|<runtime>|<runtime><legacyUnhandledExceptionPolicy enabled="1" />|' tests/bin/runner/xunit.console.exe.config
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
