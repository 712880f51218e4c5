#!/usr/bin/env bash
# Installs and builds what is missing, starts a fresh copy of the site (.run/site, with no
# App_Data) and the licence server stand-in, runs the tests against them and stops them again.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
dotnet build tests/PellaRio.Tests/PellaRio.Tests.csproj -nologo -v q

rm -rf .run/site
mkdir -p .run/site
cp -r src/. .run/site/
rm -rf .run/site/App_Data .run/site/obj
SITE_ROOT=.run/site SKIP_SETUP=1 bash scripts/start.sh

export PELLARIO_SITE=$PWD/.run/site
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
status=0
mono "$runner" tests/PellaRio.Tests/bin/Debug/net48/PellaRio.Tests.dll -parallel none -xml .run/results.xml || status=$?
bash scripts/stop.sh

total=$(grep -o 'total="[0-9]*"' .run/results.xml | head -1 | grep -o '[0-9]*' || echo 0)
failed=$(grep -o 'failed="[0-9]*"' .run/results.xml | head -1 | grep -o '[0-9]*' || echo 0)
echo "$((total - failed)) passed, $failed failed"
exit $status
