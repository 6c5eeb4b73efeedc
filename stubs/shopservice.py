#!/usr/bin/env python3
"""Stand-in for the shop's web service (a whole host program, not rebuilt) that
NorlaLio.PrestaShopClass.PrestaShopToolsClass.ExecuteImage uploads product images to. It takes POST and PUT under
/api/images/, checks HTTP Basic auth whose user name is the web-service key, reads the image from the multipart
body, stores it under --store/<resource path>/<id>.jpg and answers an XML document naming the image's new id and
its size. Plain HTTP on 127.0.0.1. Standard library only.

    python3 shopservice.py --port 8091 --key KEY --store /tmp/shop
"""
import argparse, base64, itertools, os, re, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

PREFIX = "/api/images/"


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        pass

    def answer(self, status, body, headers=()):
        data = body.encode("utf-8")
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, message):
        headers = [("WWW-Authenticate", 'Basic realm="Webservice"')] if status == 401 else []
        self.answer(status, f'<?xml version="1.0" encoding="UTF-8"?><prestashop><errors><error><message>{message}'
                            f'</message></error></errors></prestashop>', headers)

    def do_PUT(self):
        self.do_POST()

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        key = base64.b64encode(f"{self.server.key}:".encode()).decode()
        if self.headers.get("Authorization") != "Basic " + key:
            return self.error(401, "Authentication required")
        path = urlsplit(self.path).path
        boundary = re.search(r"boundary=(\S+)", self.headers.get("Content-Type", ""))
        if not path.startswith(PREFIX) or not boundary:
            return self.error(400, "An image is expected")
        # First part: headers up to a blank line; the image runs up to the next boundary line.
        start = body.find(b"\r\n\r\n")
        end = body.rfind(b"\r\n--" + boundary.group(1).encode())
        if start < 0 or end < start:
            return self.error(400, "Bad multipart body")
        image = body[start + 4:end]
        with self.server.lock:
            image_id = next(self.server.ids)
        folder = os.path.join(self.server.store, *[p for p in path[len(PREFIX):].split("/") if p not in ("", ".", "..")])
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, f"{image_id}.jpg"), "wb") as f:
            f.write(image)
        self.answer(200, f'<?xml version="1.0" encoding="UTF-8"?><prestashop><image><id>{image_id}</id>'
                         f'<size>{len(image)}</size></image></prestashop>')


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    parser.add_argument("--port", type=int, default=8091)
    parser.add_argument("--key", required=True)
    parser.add_argument("--store", required=True)
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.key, server.store, server.ids, server.lock = args.key, args.store, itertools.count(1), threading.Lock()
    server.serve_forever()


if __name__ == "__main__":
    main()
