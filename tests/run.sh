#!/bin/bash
# 构建 ZBTools 与测试，在 Mono（Xvfb）下用 xunit.runner.console 运行，最后打印 “N passed, N failed”。
set -e
cd "$(dirname "$0")/.."
dotnet build tests/ZBTools.Tests/ZBTools.Tests.csproj -nologo -v q -clp:ErrorsOnly
cd tests/ZBTools.Tests/bin/Debug/net48
set +e
MONO_IOMAP=all xvfb-run -a mono xunit.console.exe ZBTools.Tests.dll -noshadow -parallel none "$@" 2>&1 | tee xunit.log
status=${PIPESTATUS[0]}
total=$(grep -oE 'Total: [0-9]+' xunit.log | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' xunit.log | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' xunit.log | tail -1 | grep -oE '[0-9]+')
skipped=$(grep -oE 'Skipped: [0-9]+' xunit.log | tail -1 | grep -oE '[0-9]+')
failed=$(( ${failed:-0} + ${errors:-0} ))
echo "$(( ${total:-0} - failed - ${skipped:-0} )) passed, ${failed} failed"
[ -n "$total" ] || exit 1
exit $status
