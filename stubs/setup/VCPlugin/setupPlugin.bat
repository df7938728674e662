#!/bin/sh
# Stand-in for the plug-in's installer batch file: it installs nothing and says how it was called.
echo "setupPlugin stand-in: $0 $*"
