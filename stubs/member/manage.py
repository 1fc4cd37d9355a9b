# Stand-in for the web site's Django manage.py: "manage.py runserver --insecure HOST:PORT" serves
# this folder's files over HTTP on that address until it is killed.
import http.server
import sys

host, port = sys.argv[-1].rsplit(":", 1)
http.server.ThreadingHTTPServer((host, int(port)), http.server.SimpleHTTPRequestHandler).serve_forever()
