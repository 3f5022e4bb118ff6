#!/usr/bin/env bash
# Builds the solution, starts the stand-ins in stubs/ and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ADAgent.sln -c Release -nologo -v q
export MONO_IOMAP=all
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
set +e
mono "$runner" tests/bin/Release/net48/Tests.dll -xml tests/bin/results.xml
status=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
print("%s passed, %s failed, %s skipped" % (int(a.get("passed")), int(a.get("failed")) + int(a.get("errors")), a.get("skipped")))
PY
exit $status
