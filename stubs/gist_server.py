#!/usr/bin/env python3
"""Stand-in for the GitHub Gist API that VelaShell's settings sync uses, for tests and tries.

  gist_server.py [PORT]    serves on 127.0.0.1 (default port 8791); point the sync API base address at http://127.0.0.1:8791

It keeps what it is sent, in memory: POST /gists creates a gist, PATCH /gists/ID updates its files, GET /gists/ID reads it,
GET /gists/ID/commits lists its revisions (newest first, with the lines added and deleted), GET /gists/ID/SHA reads a
revision. Every request needs an "Authorization: Bearer TOKEN" header; a gist answers only the token that created it.
"""
import difflib
import hashlib
import http.server
import json
import sys
import threading
import time
import uuid

GISTS = {}
LOCK = threading.Lock()


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime())


def snapshot(gist, files):
    """The gist's files after applying `files` (content replaces, None deletes), as a new revision."""
    current = dict(gist["revisions"][0]["files"]) if gist["revisions"] else {}
    for name, value in files.items():
        if value is None or value.get("content") is None:
            current.pop(name, None)
        else:
            current[name] = value["content"]
    previous = gist["revisions"][0]["files"] if gist["revisions"] else {}
    added = deleted = 0
    for name in set(current) | set(previous):
        for line in difflib.ndiff(previous.get(name, "").splitlines(), current.get(name, "").splitlines()):
            added += line.startswith("+ ")
            deleted += line.startswith("- ")
    version = hashlib.sha1(json.dumps([current, time.time(), uuid.uuid4().hex]).encode()).hexdigest()
    gist["revisions"].insert(0, {"version": version, "committed_at": now(), "files": current,
                                 "change_status": {"additions": added, "deletions": deleted, "total": added + deleted}})


def render(gist, revision):
    return {"id": gist["id"], "description": gist["description"], "public": gist["public"],
            "updated_at": revision["committed_at"],
            "files": {name: {"filename": name, "content": content, "size": len(content)} for name, content in revision["files"].items()},
            "history": [commit(r) for r in gist["revisions"]]}


def commit(revision):
    return {"version": revision["version"], "committed_at": revision["committed_at"], "change_status": revision["change_status"]}


class Handler(http.server.BaseHTTPRequestHandler):
    def reply(self, status, body=None):
        data = json.dumps(body).encode() if body is not None else b""
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def token(self):
        auth = self.headers.get("Authorization", "")
        return auth.split(" ", 1)[1] if " " in auth else None

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        return json.loads(self.rfile.read(length) or b"{}")

    def gist(self, gist_id):
        gist = GISTS.get(gist_id)
        return gist if gist and gist["owner"] == self.token() else None

    def do_POST(self):
        if self.token() is None:
            return self.reply(401, {"message": "Requires authentication"})
        if self.path.rstrip("/") != "/gists":
            return self.reply(404, {"message": "Not Found"})
        request = self.body()
        with LOCK:
            gist = {"id": uuid.uuid4().hex, "owner": self.token(), "description": request.get("description", ""),
                    "public": bool(request.get("public", False)), "revisions": []}
            snapshot(gist, request.get("files", {}))
            GISTS[gist["id"]] = gist
            self.reply(201, render(gist, gist["revisions"][0]))

    def do_PATCH(self):
        parts = self.path.strip("/").split("/")
        with LOCK:
            gist = self.gist(parts[1]) if len(parts) == 2 and parts[0] == "gists" else None
            if gist is None:
                return self.reply(404, {"message": "Not Found"})
            snapshot(gist, self.body().get("files", {}))
            self.reply(200, render(gist, gist["revisions"][0]))

    def do_GET(self):
        parts = self.path.split("?")[0].strip("/").split("/")
        with LOCK:
            gist = self.gist(parts[1]) if len(parts) >= 2 and parts[0] == "gists" else None
            if gist is None:
                return self.reply(404, {"message": "Not Found"})
            if len(parts) == 2:
                return self.reply(200, render(gist, gist["revisions"][0]))
            if parts[2] == "commits":
                return self.reply(200, [commit(r) for r in gist["revisions"]])
            revision = next((r for r in gist["revisions"] if r["version"] == parts[2]), None)
            self.reply(200, render(gist, revision)) if revision else self.reply(404, {"message": "Not Found"})

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8791
    http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
