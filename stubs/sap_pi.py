#!/usr/bin/env python3
"""Stand-in for SAP PI (not to be had here): takes the status callbacks ContractsStatus_Out,
TransactionsStatus_Out and DrawStatus_Out on 127.0.0.1, asks for Basic credentials and appends each
status item it gets to FILE as a JSON line (service, user, RequestID, Status, Text).
Usage: sap_pi.py PORT FILE"""
import base64, json, sys, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        auth = self.headers.get("Authorization", "")
        if not auth.startswith("Basic "):
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="SAP PI"')
        else:
            user = base64.b64decode(auth[6:]).decode().split(":")[0]
            with open(sys.argv[2], "a") as log:
                for item in ET.fromstring(body).iterfind(".//{*}Status_item"):
                    fields = {child.tag.split("}")[-1]: child.text for child in item}
                    log.write(json.dumps(dict(fields, service=self.path.strip("/"), user=user), ensure_ascii=False) + "\n")
            self.send_response(202)
        self.send_header("Content-Length", "0")
        self.end_headers()


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
