#!/bin/sh
# Test data: prints a directory listing laid out as the tests index it, in CRLF lines.
printf '\r\n'
printf 'C:\\test>dir\r\n'
printf ' Volume in drive C has no label.\r\n'
printf ' Volume Serial Number is 0000-0000\r\n'
printf '\r\n'
printf ' Directory of C:\\test\r\n'
