#!/usr/bin/env python3
"""Stand-in for the calendar API (v3) that NorlaLio.GoogleClass calls; the real one can't be had here. Sign-in is
not rebuilt: requests must carry the API key (?key=) and the bearer token given on the command line, or get 401.
Calendars and events live in memory, seeded from calendar.json. JSON is written one key per line, in UTF-8. An
all-day event has a date where others have a dateTime. Plain HTTP on 127.0.0.1 under /calendar/v3/. Standard
library only.

    python3 calendarapi.py --port 8090 --key KEY --token TOKEN
"""
import argparse, datetime, json, os, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

PREFIX = "/calendar/v3/"


def moment(text):
    return datetime.datetime.fromisoformat(text)


def edge(value):
    """An event's start or end: its dateTime, or an all-day event's date from midnight UTC."""
    return moment(value["dateTime"] if "dateTime" in value else value["date"] + "T00:00:00+00:00")


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        pass

    def answer(self, status, value=None):
        body = b"" if value is None else json.dumps(value, indent=2, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        if body:
            self.send_header("Content-Type", "application/json; charset=UTF-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.handle_call(None)

    def do_POST(self):
        self.handle_call(self.rfile.read(int(self.headers.get("Content-Length") or 0)))

    def handle_call(self, body):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if query.get("key") != self.server.key or self.headers.get("Authorization") != "Bearer " + self.server.token:
            return self.answer(401, {"error": {"code": 401, "message": "Invalid Credentials"}})
        if not url.path.startswith(PREFIX):
            return self.answer(404, {"error": {"code": 404, "message": "Not Found"}})
        parts = [unquote(p) for p in url.path[len(PREFIX):].split("/")]
        method = self.headers.get("X-HTTP-Method-Override", self.command).upper()
        with self.server.lock:
            status, value = self.route(method, parts, query, body)
        self.answer(status, value)

    def route(self, method, parts, query, body):
        calendars = self.server.calendars
        if parts == ["users", "me", "calendarList"] and method == "GET":
            items = [{"kind": "calendar#calendarListEntry", "id": c["id"], "summary": c["summary"], "timeZone": c["timeZone"]}
                     for c in calendars.values()]
            return 200, {"kind": "calendar#calendarList", "etag": '"list"', "nextSyncToken": "sync", "items": items}
        if len(parts) < 2 or parts[0] != "calendars" or parts[1] not in calendars:
            return 404, {"error": {"code": 404, "message": "Not Found"}}
        calendar = calendars[parts[1]]
        if len(parts) == 2 and method == "GET":
            return 200, {"kind": "calendar#calendar", "etag": '"cal"', "id": calendar["id"], "summary": calendar["summary"],
                         "timeZone": calendar["timeZone"]}
        if len(parts) == 3 and parts[2] == "events" and method == "GET":
            low, high = moment(query["timeMin"]), moment(query["timeMax"])
            items = [e for e in calendar["events"].values()
                     if edge(e["start"]) < high and edge(e["end"]) > low]
            return 200, {"kind": "calendar#events", "summary": calendar["summary"], "items": items}
        if len(parts) == 3 and parts[2] == "events" and method == "POST":
            event = json.loads(body.decode("utf-8"))
            event.update(kind="calendar#event", id=uuid.uuid4().hex)
            calendar["events"][event["id"]] = event
            return 200, event
        if len(parts) == 4 and parts[2] == "events" and parts[3] in calendar["events"]:
            if method == "GET":
                return 200, calendar["events"][parts[3]]
            if method == "DELETE":
                del calendar["events"][parts[3]]
                return 204, None
        return 404, {"error": {"code": 404, "message": "Not Found"}}


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    parser.add_argument("--port", type=int, default=8090)
    parser.add_argument("--key", required=True)
    parser.add_argument("--token", required=True)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "calendar.json"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.key, server.token, server.lock = args.key, args.token, threading.Lock()
    with open(args.data, encoding="utf-8") as f:
        server.calendars = {c["id"]: dict(c, events={e["id"]: e for e in c["events"]}) for c in json.load(f)["calendars"]}
    server.serve_forever()


if __name__ == "__main__":
    main()
