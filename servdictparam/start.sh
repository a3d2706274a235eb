#!/usr/bin/env bash
# Starts the server on Mono from its build folder. dictlib reads servdictparam.exe.config beside the
# process image, which under Mono is the runtime binary, so a copy of it is placed beside the program.
set -e
cd "$(dirname "$0")/bin/Debug/net48"
cp -f "$(readlink -f "$(command -v mono)")" mono
MONO_IOMAP=all exec ./mono servdictparam.exe
