#!/bin/sh
# Test data: prints each argument on its own line, one line to stderr, and exits with code 3.
for a in "$@"; do printf '%s\r\n' "$a"; done
printf 'error line\r\n' >&2
exit 3
