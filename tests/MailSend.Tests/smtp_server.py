# Test helper: Debian's aiosmtpd on 127.0.0.1:PORT; each message is written to OUTDIR/<n>.eml, led by
# an "X-Rcpt-To:" line with the envelope recipients. With USER and PASSWORD, AUTH PLAIN and LOGIN
# are offered without TLS and must match; with CERT and KEY, STARTTLS is offered, or with "smtps"
# after them TLS starts at connect.
# Usage: python3 smtp_server.py PORT OUTDIR [USER PASSWORD [CERT KEY [smtps]]]   (runs until stdin closes)
import asyncio, os, ssl, sys
from aiosmtpd.smtp import SMTP, AuthResult

port, outdir, rest = int(sys.argv[1]), sys.argv[2], sys.argv[3:]

class Handler:
    async def handle_DATA(self, server, session, envelope):
        name = os.path.join(outdir, "%d.eml" % len(os.listdir(outdir)))
        with open(name + ".tmp", "wb") as f:
            f.write(("X-Rcpt-To: %s\r\n" % " ".join(envelope.rcpt_tos)).encode() + envelope.original_content)
        os.rename(name + ".tmp", name)
        return "250 OK"

def auth(server, session, envelope, mechanism, data):
    return AuthResult(success=(data.login, data.password) == (rest[0].encode(), rest[1].encode()), handled=False)

kw, smtps = {}, None
if rest:
    kw.update(authenticator=auth, auth_require_tls=False)
if len(rest) > 2:
    ctx = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
    ctx.load_cert_chain(rest[2], rest[3])
    if len(rest) > 4:
        smtps = ctx
    else:
        kw.update(tls_context=ctx)

async def main():
    loop = asyncio.get_running_loop()
    await loop.create_server(lambda: SMTP(Handler(), **kw), "127.0.0.1", port, ssl=smtps)
    print("ready", flush=True)
    await loop.run_in_executor(None, sys.stdin.read)

asyncio.run(main())
