#!/bin/sh
# Stand-in for a help viewer, for MONO_HELP_VIEWER: appends the address it is given to help-viewer.sh.log beside it.
echo "$1" >> "$0.log"
