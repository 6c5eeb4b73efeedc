#!/usr/bin/env python3
"""Stand-in for the document-generation server that ZalsaLor's RenraLinNucleusServices calls (REST under
/xbi/rest/renralin/). The real server is a renderer and can't be had here: this one serves the templates, data
sets, printers, languages and dynamic fields of a small data file, and renders a document as plain text naming
the template and listing the values it was given. HTTPS on 127.0.0.1 with a self-signed certificate for
localhost made at start (written in DER to --cert), HTTP Basic auth against one user. Standard library only.

    python3 docserver.py --port 8443 --user demo --password demo --cert /tmp/docserver.der
"""
import argparse, base64, json, os, ssl, subprocess, sys, tempfile, threading, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

PREFIX = "/xbi/rest/renralin/"
MIME = {"Pdf": "application/pdf", "Jpeg": "image/jpeg", "Png": "image/png", "Tiff": "image/tiff", "Doc": "application/msword",
        "Docx": "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "Rtf": "application/rtf",
        "Html": "text/html", "Text": "text/plain"}


def one_or_list(items):
    """A single item is written as an object, as the server's JSON writer does; the client reads both forms."""
    return items[0] if len(items) == 1 else items


def element(parent, tag, text=None, **attrs):
    node = ET.SubElement(parent, tag, attrs)
    if text is not None:
        node.text = str(text).lower() if isinstance(text, bool) else str(text)
    return node


def local(tag):
    return tag.rsplit("}", 1)[-1]


def matches(filter_node, template):
    """Evaluates a SimpleQuery Filter (And/Or over Conditions and sub-Filters) against a template's markers."""
    results = [matches(sub, template) for sub in filter_node.findall("Filter")]
    for condition in filter_node.findall("Condition"):
        values = template["Markers"].get(condition.get("field"), [])
        wanted = condition.findtext("Value") or ""
        op = condition.get("operator", "Equal")
        results.append({"Equal": wanted in values, "NotEqual": wanted not in values,
                        "LessThan": any(v < wanted for v in values), "LessEqual": any(v <= wanted for v in values),
                        "GreaterThan": any(v > wanted for v in values),
                        "GreaterEqual": any(v >= wanted for v in values)}[op])
    return all(results) if filter_node.get("operator", "And") == "And" else any(results)


class Server(ThreadingHTTPServer):
    def __init__(self, address, data, user, password):
        super().__init__(address, Handler)
        self.data, self.user, self.password = data, user, password
        self.documents, self.lock = {}, threading.Lock()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("docserver: " + fmt % args + "\n")

    def do_GET(self):
        self.handle_call()

    def do_POST(self):
        self.handle_call()

    def answer(self, status, body=b"", content_type="text/plain", headers=()):
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(body)

    def reply(self, fmt, xml_root, json_value):
        if fmt == "json":
            self.answer(200, json.dumps(json_value, indent=2).encode(), "application/json; charset=utf-8")
        else:
            self.answer(200, ET.tostring(xml_root, encoding="utf-8"), "application/xml; charset=utf-8")

    def handle_call(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        expected = base64.b64encode(f"{self.server.user}:{self.server.password}".encode()).decode()
        if self.headers.get("Authorization", "") != "Basic " + expected:
            return self.answer(401, b"authentication required", headers=[("WWW-Authenticate", 'Basic realm="renralin"')])
        url = urlsplit(self.path)
        if not url.path.startswith(PREFIX):
            return self.answer(404, b"unknown service")
        parts = url.path[len(PREFIX):].split("/")
        query = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        handler = getattr(self, "call_" + parts[0], None)
        if handler is None:
            return self.answer(404, b"unknown service " + parts[0].encode())
        try:
            handler(query.get("replyFormat", "xml"), query, parts[1:], body)
        except LookupError as e:
            self.answer(404, str(e).encode())
        except (ValueError, ET.ParseError) as e:
            self.answer(400, str(e).encode())

    def template(self, name):
        for t in self.server.data["templates"]:
            if name in (t["TemplateName"], t["FullTemplateName"]):
                return t
        raise LookupError("unknown template " + name)

    def call_listTemplates(self, fmt, query, ids, body):
        templates = self.server.data["templates"]
        text = body.decode("utf-8-sig").strip()
        if text:
            found = ET.fromstring(text).find("Filter")
            templates = [t for t in templates if found is None or matches(found, t)]
        previews = query.get("includePreview", "False").lower() == "true"
        root, items = ET.Element("ListTemplatesResponse"), []
        for t in templates:
            fields = {k: t[k] for k in ("TemplateName", "FullTemplateName", "DisplayName", "DocumentDescription",
                                        "FullQueryName", "TemplateItemType", "TemplateType", "Global", "Active")}
            node = element(root, "Templates")
            for k, v in fields.items():
                element(node, k, v)
            markers = element(node, "MarkerList")
            fields["MarkerList"] = []
            for name, values in t["Markers"].items():
                pair = element(markers, "MarkerAndMarkerValues")
                element(pair, "marker", name)
                for value in values:
                    element(pair, "markerValueList", value)
                fields["MarkerList"].append({"marker": name, "markerValueList": values})
            if previews:
                preview_list = element(node, "PreviewList")
                for p in t["Previews"]:
                    element(element(preview_list, "Preview", language=p["language"], variant=p["variant"]), "Object", p["Object"])
                fields["PreviewList"] = t["Previews"]
            items.append(fields)
        self.reply(fmt, root, {"ListTemplatesResponse": {"Templates": one_or_list(items) if items else []}})

    def call_listDatasets(self, fmt, query, ids, body):
        names = sorted({t["FullQueryName"] for t in self.server.data["templates"]})
        root, items = ET.Element("ListDataSetsResponse"), []
        for full in names:
            item = {"FullDataSetName": full, "DataSetName": full.rsplit("/", 1)[-1]}
            node = element(root, "DataSets")
            for k, v in item.items():
                element(node, k, v)
            items.append(item)
        self.reply(fmt, root, {"ListDataSetsResponse": {"DataSets": one_or_list(items)}})

    def create(self, fmt, query, given):
        template = self.template(query.get("template", ""))
        save_format = query.get("saveFormat") or "Pdf"
        lines = ["Document from template " + template["TemplateName"]]
        lines += [f"{k} = {v}" for k, v in query.items() if v and k not in ("template", "replyFormat")]
        lines += [f"{k} = {v}" for k, v in given]
        request_id = uuid.uuid4().hex
        with self.server.lock:
            self.server.documents[request_id] = ("\n".join(lines) + "\n").encode("utf-8")
        path = f"{query.get('saveLocation', '')}/{query.get('saveName', '')}.{save_format.lower()}"
        mime = MIME.get(save_format, "application/octet-stream")
        root = ET.Element("CreateDocumentResponse")
        element(root, "requestId", request_id)
        element(root, "finished", True)
        document = element(root, "document")
        element(document, "path", path)
        element(document, "mimeType", mime)
        self.reply(fmt, root, {"CreateDocumentResponse": {"requestId": request_id, "finished": True,
                                                          "document": {"path": path, "mimeType": mime}}})

    def call_createDocument(self, fmt, query, ids, body):
        self.create(fmt, query, [])

    def call_createDocumentWithData(self, fmt, query, ids, body):
        request = ET.fromstring(body.decode("utf-8-sig"))
        data = next((n for n in request if local(n.tag) == "Data"), None)
        if local(request.tag) != "GenerateDocRequest" or data is None:
            raise ValueError("a GenerateDocRequest with Data is expected")
        given = []

        def walk(node, path):
            children = list(node)
            if not children and (node.text or "").strip():
                given.append((path, node.text.strip()))
            for child in children:
                walk(child, path + "/" + local(child.tag) if path else local(child.tag))
        for section in data:
            walk(section, "")
        self.create(fmt, query, given)

    def stored(self, ids):
        with self.server.lock:
            if not ids or ids[0] not in self.server.documents:
                raise LookupError("unknown request id")
            return self.server.documents[ids[0]]

    def call_retrieveDocument(self, fmt, query, ids, body):
        self.answer(200, self.stored(ids), "application/octet-stream")

    def call_retrieveCreateDocumentWithDataStatus(self, fmt, query, ids, body):
        self.stored(ids)
        root = ET.Element("RetrieveCreateDocumentWithDataStatusResponse")
        element(root, "finished", True)
        self.reply(fmt, root, {"RetrieveCreateDocumentWithDataStatusResponse": {"finished": True}})

    def call_getPrinterNames(self, fmt, query, ids, body):
        root = ET.Element("GetPrinterNamesOut")
        printers = element(root, "AvailablePrinters")
        for name in self.server.data["printers"]:
            element(element(printers, "Printer"), "Name", name)
        items = [{"Name": name} for name in self.server.data["printers"]]
        self.reply(fmt, root, {"GetPrinterNamesOut": {"AvailablePrinters": {"Printer": one_or_list(items)}}})

    def call_listLanguages(self, fmt, query, ids, body):
        root = ET.Element("ListSupportedLanguagesReply")
        for language in self.server.data["languages"]:
            node = element(root, "SupportedLanguage", **({"default": "true"} if language.get("default") else {}))
            element(node, "Code", language["Code"])
            element(node, "Description", language["Description"])
        self.reply(fmt, root, {"ListSupportedLanguagesReply": {"Languages": {
            "SupportedLanguage": one_or_list(self.server.data["languages"])}}})

    def call_listTemplateMetadata(self, fmt, query, ids, body):
        fields = self.template(query.get("templateName", ""))["DynamicFields"]
        root = ET.Element("ListTemplateMetadataResponse")
        items = element(element(root, "metadataList"), "ParameterItems")
        for field in fields:
            node = element(items, "ParameterItem")
            for k, v in field.items():
                for value in (v if isinstance(v, list) else [v]):
                    element(node, k, value)
        self.reply(fmt, root, {"ListTemplateMetadataResponse": {"metadataList": {"ParameterItems": fields}}})


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    parser.add_argument("--port", type=int, default=8443)
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    parser.add_argument("--cert", required=True, help="where to write the server's certificate (DER)")
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "docserver.json"))
    args = parser.parse_args()
    with open(args.data, encoding="utf-8") as f:
        data = json.load(f)
    keys = tempfile.mkdtemp()
    key, pem = os.path.join(keys, "key.pem"), os.path.join(keys, "cert.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", key, "-out", pem, "-days", "30",
                    "-subj", "/CN=localhost", "-addext", "subjectAltName=DNS:localhost"], check=True, capture_output=True)
    subprocess.run(["openssl", "x509", "-in", pem, "-outform", "der", "-out", args.cert], check=True)
    # As a current server: TLS 1.2 or newer.
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.minimum_version = ssl.TLSVersion.TLSv1_2
    context.load_cert_chain(pem, key)
    server = Server(("127.0.0.1", args.port), data, args.user, args.password)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print(f"docserver: https://localhost:{args.port}{PREFIX}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
