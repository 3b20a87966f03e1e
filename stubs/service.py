#!/usr/bin/env python3
# Stand-in for the company's web service behind ApiUrlMyObsaLin (the account's lists and the leads saved
# to them) and for the yellow-pages site (static pages in site/), served together on 127.0.0.1.
# It keeps, in memory, what it is sent. Usage: python3 stubs/service.py [port]   (default 5080)
import html, json, os, sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

LISTS = {}  # account code -> [{"id","text","url","type"}]
LEADS = {}  # list id -> {ExtId: lead}


class Handler(SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=os.path.dirname(os.path.abspath(__file__)), **kwargs)

    def reply(self, body, kind="application/json", status=200):
        data = (body if isinstance(body, str) else json.dumps(body)).encode()
        self.send_response(status)
        self.send_header("Content-Type", kind + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def route(self):
        url = urlparse(self.path)
        return url.path.rstrip("/"), {k: v[0] for k, v in parse_qs(url.query).items()}

    def do_GET(self):
        path, query = self.route()
        lists = LISTS.get(query.get("account", ""), [])
        if path == "/api/lists":
            return self.reply(lists)
        if path == "/api/leads":
            return self.reply(list(LEADS.get(query.get("list"), {}).values()))
        parts = path.split("/")
        if len(parts) == 4 and parts[1] == "nbc" and parts[3] in ("list", "detail_news"):
            rows = "".join("<li>%s: %d leads</li>" % (html.escape(l["text"]), len(LEADS.get(l["id"], {})))
                           for l in LISTS.get(parts[2], []))
            return self.reply("<html><body><h1>Lists of %s</h1><ul>%s</ul></body></html>" % (html.escape(parts[2]), rows), "text/html")
        if path.startswith("/site"):
            return super().do_GET()
        self.reply({"error": "not found"}, status=404)

    def do_POST(self):
        path, query = self.route()
        body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        lists = LISTS.setdefault(query.get("account", ""), [])
        if path == "/api/lists" and body.get("text"):
            body["id"] = str(sum(len(v) for v in LISTS.values()) + 1)
            lists.append(body)
            return self.reply(body)
        if path == "/api/leads":
            counts = {"insert": 0, "update": 0, "ignored": 0}
            ids = {l["id"] for l in lists}
            for list_id in body.get("listIds", []):
                saved = LEADS.setdefault(list_id, {}) if list_id in ids else None
                for lead in body.get("leads", []):
                    if saved is None or not lead.get("ExtId"):
                        counts["ignored"] += 1
                        continue
                    counts["update" if lead["ExtId"] in saved else "insert"] += 1
                    saved[lead["ExtId"]] = lead
            return self.reply(counts)
        self.reply({"error": "bad request"}, status=400)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 5080), Handler).serve_forever()
