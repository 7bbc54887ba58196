#!/usr/bin/env bash
# Back end: build and test, or start the web app on this machine.
#   bash run.sh test    builds every project of BackEnd.sln and runs the tests
set -e
cd "$(dirname "$0")"
export LANG=en_US.ISO-8859-1 LC_ALL=en_US.ISO-8859-1 MONO_IOMAP=all

case "${1:-test}" in
  test)
    dotnet build BackEnd.sln
    dotnet test tests/BackEnd.Tests/BackEnd.Tests.csproj --no-build
    ;;
  *)
    echo "usage: bash run.sh test" >&2; exit 2 ;;
esac
