#!/usr/bin/env python3
"""Stand-in for VelaShell's update feed (the releases server), for tests and tries.

  update_feed.py publish DIR VERSION FILE...   copies the files into DIR/VERSION/ and writes DIR/manifest.json
                                               (the version, and each file's name, SHA-256 and size)
  update_feed.py serve DIR [PORT]              serves DIR over HTTP on 127.0.0.1 (default port 8790)

The program reads DIR/manifest.json and downloads DIR/VERSION/NAME; point Settings.UpdateFeedUrl at
http://127.0.0.1:8790/manifest.json.
"""
import functools
import hashlib
import http.server
import json
import os
import shutil
import sys


def publish(root, version, files):
    folder = os.path.join(root, version)
    os.makedirs(folder, exist_ok=True)
    assets = []
    for path in files:
        name = os.path.basename(path)
        shutil.copyfile(path, os.path.join(folder, name))
        with open(path, "rb") as f:
            data = f.read()
        assets.append({"name": name, "sha256": hashlib.sha256(data).hexdigest(), "size": len(data)})
    with open(os.path.join(root, "manifest.json"), "w") as f:
        json.dump({"version": version, "assets": assets}, f, indent=2)


def serve(root, port):
    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=root)
    http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()


if __name__ == "__main__":
    if len(sys.argv) >= 4 and sys.argv[1] == "publish":
        publish(sys.argv[2], sys.argv[3], sys.argv[4:])
    elif len(sys.argv) >= 3 and sys.argv[1] == "serve":
        os.makedirs(sys.argv[2], exist_ok=True)
        serve(sys.argv[2], int(sys.argv[3]) if len(sys.argv) > 3 else 8790)
    else:
        sys.exit(__doc__)
