#!/usr/bin/env bash
# Runs each test of SelvoNix.Tests in a test host process of its own (the README's test command
# calls it after the build). A test runs whole programs, and a closed program leaves threads and
# native drawing state in its process, so no test shares a process with another one. A test that
# has not ended after 10 minutes is stopped and counts as failed.
set -u
cd "$(dirname "$0")/.."
project=tests/SelvoNix.Tests
tests=$(dotnet test "$project" --no-build --list-tests | sed -n '/The following Tests are available:/,$p' | tail -n +2)
if [ -z "$tests" ]; then
	echo "No tests found." >&2
	exit 1
fi

failed=()
for test in $tests; do
	MONO_DEBUG=no-gdb-backtrace timeout -k 30 600 dotnet test "$project" --no-build --nologo --filter "FullyQualifiedName=$test" || failed+=("$test")
done

echo "$(echo "$tests" | wc -w) tests, ${#failed[@]} failed"
for test in "${failed[@]}"; do
	echo "  failed: $test"
done
[ ${#failed[@]} -eq 0 ]
