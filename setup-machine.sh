#!/usr/bin/env bash
# Machine settings the program reads under Mono (run as root once; .ci/run calls it):
# the Windows time-zone names the code asks for, as links to their IANA zones.
set -eu
cd /usr/share/zoneinfo
ln -sf America/Sao_Paulo "E. South America Standard Time"
ln -sf America/Manaus "SA Western Standard Time"
ln -sf America/Rio_Branco "SA Pacific Standard Time"
# The kitchen printer: a CUPS queue whose cups-pdf backend writes each printed job as a PDF in ~/PDF.
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for i in $(seq 1 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.2; done
lpstat -p CyraRel-Cozinha >/dev/null 2>&1 || lpadmin -p CyraRel-Cozinha -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d CyraRel-Cozinha
