#!/usr/bin/env python3
"""Stand-in for the EU VAT number service that NorlaLio.CheckVat calls; the real one can't be had here. It answers
from its own registry (vatregistry.json): the SOAP checkVat operation (document/literal) and the web page that
CheckVat.CheckUri posts to. Plain HTTP on 127.0.0.1; it also takes requests in proxy form (an absolute URI in the
request line), so a client whose address is fixed can reach it through a proxy setting. Standard library only.

    python3 vatservice.py --port 8089
"""
import argparse, datetime, json, os, re
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from xml.sax.saxutils import escape

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
TYPES = "urn:ec.europa.eu:taxud:vies:services:checkVat:types"
SERVICE_PATH = "/taxation_customs/vies/services/checkVatService"
PAGE_PATH = "/taxation_customs/vies/viesquer.do"


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        pass

    def answer(self, status, body, content_type):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def holder(self, country, number):
        return self.server.registry.get(country, {}).get(re.sub(r"[\s.]", "", number))

    def do_GET(self):
        self.do_POST()

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        url = urlsplit(self.path)
        if url.path == SERVICE_PATH and self.command == "POST":
            self.check_vat(body)
        elif url.path == PAGE_PATH:
            query = {k: v[0] for k, v in parse_qs(url.query).items()}
            found = self.holder(query.get("ms", ""), query.get("vat", ""))
            verdict = "Yes, valid VAT number" if found else "No, invalid VAT number"
            self.answer(200, f"<html><body><h1>VAT number check</h1><p>{verdict}</p></body></html>", "text/html; charset=utf-8")
        else:
            self.answer(404, "not found", "text/plain")

    def check_vat(self, body):
        try:
            request = ET.fromstring(body).find(f"{{{SOAP}}}Body/{{{TYPES}}}checkVat")
            country = request.findtext(f"{{{TYPES}}}countryCode") or ""
            number = request.findtext(f"{{{TYPES}}}vatNumber") or ""
        except (ET.ParseError, AttributeError):
            return self.fault("soap:Client", "INVALID_REQUEST")
        if not re.fullmatch(r"[A-Z]{2}", country):
            return self.fault("soap:Server", "INVALID_INPUT")
        found = self.holder(country, number)
        fields = [("countryCode", country), ("vatNumber", number), ("requestDate", datetime.date.today().isoformat()),
                  ("valid", "true" if found else "false")]
        if found:
            fields += [("name", found["name"]), ("address", found["address"])]
        inner = "".join(f"<{k}>{escape(v)}</{k}>" for k, v in fields)
        self.answer(200, f'<?xml version="1.0" encoding="UTF-8"?><soap:Envelope xmlns:soap="{SOAP}"><soap:Body>'
                         f'<checkVatResponse xmlns="{TYPES}">{inner}</checkVatResponse></soap:Body></soap:Envelope>',
                    "text/xml; charset=utf-8")

    def fault(self, code, text):
        self.answer(500, f'<?xml version="1.0" encoding="UTF-8"?><soap:Envelope xmlns:soap="{SOAP}"><soap:Body><soap:Fault>'
                         f'<faultcode>{code}</faultcode><faultstring>{text}</faultstring></soap:Fault></soap:Body></soap:Envelope>',
                    "text/xml; charset=utf-8")


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    parser.add_argument("--port", type=int, default=8089)
    parser.add_argument("--registry", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "vatregistry.json"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    with open(args.registry, encoding="utf-8") as f:
        server.registry = json.load(f)
    server.serve_forever()


if __name__ == "__main__":
    main()
