# Stand-in for the log service (newsadmin/ws/ on www.logservice.example) that the session-log viewer (004) sends faulty logs to: is_log_uploaded answers YES/NO, log_upload stores the posted file.
"""Usage: python3 log_service.py [port=8089] [folder=./uploads]

GET  /newsadmin/ws/is_log_uploaded/?data=D&user=U&filename=F  -> "YES" when <folder>/D/U/F exists, else "NO"
POST /newsadmin/ws/log_upload/?data=D&user=U  (multipart/form-data) -> stores each file part as <folder>/D/U/<filename>
Every request is printed on standard output.
"""
import os
import sys
from email import policy
from email.parser import BytesParser
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
FOLDER = sys.argv[2] if len(sys.argv) > 2 else "uploads"


def target(query, filename):
    data = os.path.basename(query.get("data", [""])[0]) or "_"
    user = os.path.basename(query.get("user", [""])[0]) or "_"
    return os.path.join(FOLDER, data, user, os.path.basename(filename))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, code, text):
        body = text.encode("ascii")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query, keep_blank_values=True)
        if url.path.rstrip("/").endswith("/is_log_uploaded"):
            found = os.path.isfile(target(query, query.get("filename", [""])[0]))
            print("is_log_uploaded", query, "YES" if found else "NO", flush=True)
            self.answer(200, "YES" if found else "NO")
        else:
            self.answer(404, "not found")

    def do_POST(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query, keep_blank_values=True)
        body = self.rfile.read(int(self.headers.get("Content-Length", "0")))
        if not url.path.rstrip("/").endswith("/log_upload"):
            self.answer(404, "not found")
            return
        message = BytesParser(policy=policy.default).parsebytes(
            b"Content-Type: " + self.headers.get("Content-Type", "").encode("ascii") + b"\r\n\r\n" + body)
        stored = 0
        for part in message.iter_parts():
            if part.get_filename():
                path = target(query, part.get_filename())
                os.makedirs(os.path.dirname(path), exist_ok=True)
                with open(path, "wb") as f:
                    f.write(part.get_payload(decode=True))
                print("log_upload", query, "stored", path, flush=True)
                stored += 1
        self.answer(200 if stored else 400, "OK" if stored else "no file")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
