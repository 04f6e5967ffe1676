#!/usr/bin/env python3
"""Stand-in for the outside sites DotnetWeather reads, on 127.0.0.1:8765: the IP lookup page
(/ip, answered in gb2312 from the range table iprange.txt) and the update notice pages
(notice.txt, notice2.txt and any other file in this folder, served as they are)."""
import functools, http.server, ipaddress, os, urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))


def lookup(ip):
    """The reply for one address: status, range start and end, country, province, city, link type."""
    addr = ipaddress.ip_address(ip)
    with open(os.path.join(HERE, "iprange.txt"), encoding="utf-8") as f:
        for row in f:
            fields = row.rstrip("\n").split("\t")
            if ipaddress.ip_address(fields[0]) <= addr <= ipaddress.ip_address(fields[1]):
                return "\t".join(["1"] + fields)
    return "-1"


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path != "/ip":
            return super().do_GET()
        ip = urllib.parse.parse_qs(url.query).get("ip", [self.client_address[0]])[0]
        body = lookup(ip).encode("gb2312")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=gb2312")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.ThreadingHTTPServer(("127.0.0.1", 8765), functools.partial(Handler, directory=HERE)).serve_forever()
