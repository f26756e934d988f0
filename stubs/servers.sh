#!/bin/bash
# Real local servers (Debian redis-server, openssh-server, python3-pyftpdlib) standing in for a TSI's, on 127.0.0.1 only: servers.sh start|stop
set -e
D=${TSI_SERVERS_DIR:-/run/tsi-servers} SSH_PORT=${SSH_PORT:-2222} U=ultritouch
# A server is waited for until it has ended: one still shutting down held its port from the next start's,
# and removed that one's pid file as it went.
stop() { for p in "$D"/*.pid; do [ -f "$p" ] && { i=$(cat "$p"); kill "$i" 2>/dev/null || true; rm -f "$p"
	for _ in $(seq 100); do kill -0 "$i" 2>/dev/null || break; sleep 0.05; done; }; done; true; }
case "$1" in
stop) stop ;;
start)
	for b in /usr/bin/redis-server /usr/sbin/sshd /usr/lib/python3/dist-packages/pyftpdlib; do
		[ -e $b ] || { echo "missing $b: apt-get install redis-server openssh-server python3-pyftpdlib" >&2; exit 1; }
	done
	stop
	# Daemons must not keep a caller's descriptors open (a flock lock would stay held).
	for f in /proc/$$/fd/*; do f=${f##*/}; [ "$f" -gt 2 ] && eval "exec $f>&-"; done 2>/dev/null
	R=$D/root T=$D/root/gardadex/tally
	mkdir -p "$T/home/TSICFG/TC2" "$T/home/TSILOG" "$T/root/TSIRUN" "$T/root/TSISYS" "$R/bin" "$D/ftp/TSIBCKUP" /run/sshd
	chmod 755 "$D" "$R"
	# The console's default BCS-platform login (Constants.cs); an existing account is left as it is.
	id $U >/dev/null 2>&1 || { useradd -M -d / -s /bin/sh $U && echo "$U:password" | chpasswd; }
	# A unit's MAC and hostname, from which the console derives a TSI's credential keys (TsiSSH.GetSystemSecretInfo/GetSystemSerialNumber).
	mkdir -p "$R/sys/class/net/eth0" "$R/etc"
	echo 02:00:00:00:40:00 >"$R/sys/class/net/eth0/address"
	echo TSI4000-12345 >"$R/etc/hostname"
	# The shell that runs the console's commands: busybox-static's, as the chroot has no libraries.
	[ -x /bin/busybox ] && cp /bin/busybox "$R/bin/" && for c in sh cat grep; do ln -sf busybox "$R/bin/$c"; done
	[ -f "$T/home/TSILOG/firmware_properties.txt" ] || printf 'firmware_version=4.0\n' >"$T/home/TSILOG/firmware_properties.txt"
	# The TSI's self-signed certificate for the dashboard (TsiSSH.default_certificate_directory), made once; its key is not kept.
	mkdir -p "$R/opt/app/rosscert"
	[ -f "$R/opt/app/rosscert/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=TSI -keyout /dev/null \
		-out "$R/opt/app/rosscert/cert.pem" 2>/dev/null
	touch "$T/root/TSIRUN/TSI40V1"
	chown -R $U "$T"
	[ -f "$D/host_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$D/host_key"
	cat >"$D/sshd_config" <<-EOF
	Port $SSH_PORT
	ListenAddress 127.0.0.1
	HostKey $D/host_key
	PidFile $D/sshd.pid
	AllowUsers $U
	PasswordAuthentication yes
	UsePAM no
	ChrootDirectory $R
	Subsystem sftp internal-sftp
	EOF
	/usr/sbin/sshd -f "$D/sshd_config"
	redis-server --port 6379 --bind 127.0.0.1 --save '' --appendonly no --daemonize yes --pidfile "$D/redis.pid" \
		--requirepass '<TSI4000_REDIS_PASSWORD>' >/dev/null
	/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d "$D/ftp" >"$D/ftp.log" 2>&1 &
	echo $! >"$D/ftp.pid"
	;;
*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
