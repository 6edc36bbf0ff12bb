#!/usr/bin/env bash
# Runs the scheduler (supplier mail of today's orders) against the site's database, with a local
# SMTP stand-in that prints each mail to run/smtp.log, and shows the mail it received.
set -euo pipefail
cd "$(dirname "$0")/.."
SRC=002_ObedarScheduler/src
EXE=$SRC/bin/Debug/net48/ObedarScheduler.exe
LOG=run/smtp.log
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$SRC/App.config"; }
HOST=$(setting SMTPServerAddress)
PORT=$(setting SMTPServerPort)

if [ ! -f "$EXE" ] || [ -n "$(find 001_Obedar/src "$SRC" stubs \( -name '*.cs' -o -name '*.csproj' \
    -o -name App.config \) -newer "$EXE" -not -path '*/obj/*' | head -n 1)" ]; then
  dotnet build "$SRC/ObedarScheduler.csproj"
fi
mkdir -p run
touch "$LOG"
if ! (exec 3<>"/dev/tcp/$HOST/$PORT") 2>/dev/null; then
  nohup python3 -u -m smtpd -n -c DebuggingServer "$HOST:$PORT" >>"$LOG" 2>&1 &
  echo $! > run/smtp.pid
  for _ in $(seq 20); do (exec 3<>"/dev/tcp/$HOST/$PORT") 2>/dev/null && break; sleep 0.5; done
  echo "SMTP stand-in on $HOST:$PORT (pid $(cat run/smtp.pid)), log $LOG"
fi
seen=$(wc -l < "$LOG")
MONO_IOMAP=all mono "$EXE"
echo "scheduler exit code 0; mail received by $HOST:$PORT (raw in $LOG):"
sleep 1
python3 - "$LOG" "$seen" <<'PY'  # the stand-in prints each line as bytes; show the mail decoded
import ast, email, email.policy, sys
msg = None
for l in open(sys.argv[1], errors='replace').read().splitlines()[int(sys.argv[2]):]:
    if l.startswith('---------- MESSAGE FOLLOWS'): msg = []
    elif l.startswith('------------ END MESSAGE') and msg is not None:
        m = email.message_from_bytes(b'\r\n'.join(msg), policy=email.policy.default)
        print(f"From: {m['From']}\nTo: {m['To']}\nSubject: {m['Subject']}\n\n{m.get_content()}")
        msg = None
    elif msg is not None and l.startswith("b"): msg.append(ast.literal_eval(l))
PY
