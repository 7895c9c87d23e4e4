#!/bin/sh
# Stand-in for the CD and DICOM import tools, installed as ImpDcmCD.exe and ImpDicom.exe; not the
# real programs. Prints its name and command line (also to the file $MIV2LIB_LOG names, when set).
echo "$(basename "$0") $*" | tee -a "${MIV2LIB_LOG:-/dev/null}"
