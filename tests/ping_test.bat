#!/bin/sh
# Test data: prints a ping session in CRLF lines. The echoed command ends in CR CR LF, which a
# line reader splits in two and a split on LF alone keeps as one entry.
printf '\r\n'
printf 'C:\\test>ping 127.0.0.1\r\r\n'
printf '\r\n'
printf 'Pinging 127.0.0.1 with 32 bytes of data:\r\n'
printf 'Reply from 127.0.0.1: bytes=32 time<1ms TTL=128\r\n'
