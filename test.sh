#!/usr/bin/env bash
# Builds SchoolApp and runs its tests under Mono, installing Mono first where it is missing.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
  apt-get update -qq && apt-get install -y -qq mono-runtime mono-devel >/dev/null
fi
MONO_IOMAP=all dotnet build SchoolApp.sln
# The tests run in a home folder of their own (desktop shortcut, error.txt).
DOTNET_CLI_HOME=${DOTNET_CLI_HOME:-$HOME} HOME=$(mktemp -d) MONO_IOMAP=all dotnet test SchoolApp.sln --no-build
