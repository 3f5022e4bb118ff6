#!/usr/bin/env bash
# STAND-IN for the customer's Active Directory: provisions a test domain with Debian's Samba AD DC,
# bound to 127.0.0.1 only, fills it with OUs, groups and users, and starts samba in the background.
# Run as root:  bash stubs/samba-ad.sh   (again: the domain is made anew). Stop: pkill -x samba
#   domain CORP.TEST, DC=corp,DC=test; Administrator / Adm1nPass!word (LDAP on 127.0.0.1:389)
#   OU=Sales > OU=East (nested), OU=Engineering; group "Sales Team" in OU=Sales (alice, bob),
#   group "Developers" in OU=Engineering (dave); users alice, bob (OU=Sales,OU=East), carol (no mail
#   address, CN=Users), dave (OU=Engineering), erin (CN=Users, must change her password, so it counts as
#   expired); every user's password is Us3rPass!word
set -euo pipefail
dir="${SAMBA_AD_DIR:-/var/lib/adagent-samba}"
conf="$dir/etc/smb.conf"
pkill -x samba 2>/dev/null && sleep 1 || true
rm -rf "$dir"
mkdir -p "$dir"
samba-tool domain provision --targetdir="$dir" --realm=CORP.TEST --domain=CORP --adminpass='Adm1nPass!word' \
    --server-role=dc --dns-backend=NONE --option="interfaces = lo" --option="bind interfaces only = yes" > "$dir/provision.log" 2>&1
sed -i 's/^\[global\]/[global]\n\tldap server require strong auth = no\n\tserver services = ldap, kdc/' "$conf"
tool() { samba-tool "$@" -s "$conf" > /dev/null; }
tool domain passwordsettings set --complexity=off --min-pwd-age=0 --history-length=0
tool ou create "OU=Sales,DC=corp,DC=test"
tool ou create "OU=East,OU=Sales,DC=corp,DC=test"
tool ou create "OU=Engineering,DC=corp,DC=test"
tool user create alice 'Us3rPass!word' --given-name=Alice --surname=Smith --mail-address=alice@corp.test --userou="OU=Sales"
tool user create bob 'Us3rPass!word' --given-name=Bob --surname=Jones --mail-address=bob@corp.test --userou="OU=East,OU=Sales"
tool user create carol 'Us3rPass!word' --given-name=Carol --surname=White
tool user create dave 'Us3rPass!word' --given-name=Dave --surname=Brown --mail-address=dave@corp.test --userou="OU=Engineering"
tool user create erin 'Us3rPass!word' --given-name=Erin --surname=Green --must-change-at-next-login
tool group add "Sales Team" --groupou="OU=Sales"
tool group addmembers "Sales Team" alice,bob
tool group add Developers --groupou="OU=Engineering"
tool group addmembers Developers dave
nohup samba -s "$conf" -i -M single > "$dir/samba.log" 2>&1 &
for i in $(seq 1 60); do
    ldapsearch -x -H ldap://127.0.0.1 -D 'Administrator@corp.test' -w 'Adm1nPass!word' -b DC=corp,DC=test -s base dn > /dev/null 2>&1 && exit 0
    sleep 1
done
echo "samba did not answer on 127.0.0.1:389" >&2
exit 1
