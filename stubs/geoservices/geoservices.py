#!/usr/bin/env python3
"""Stand-in for the outside geocoding and routing web services that GeoCoding (GeoCoder.cs) calls:
Google geocoder (maps.google.ru/maps/geo, XML), Yandex geocoder (geocode-maps.yandex.ru/1.x/, XML),
Visicom (api.visicom.ua/.../adr_address.csv, CSV), Nominatim (/search and /reverse, XML),
CloudMade routing (routes.cloudmade.com/<key>/api/0.3/<points>/car/<type>.gpx, GPX) and
MapQuest route optimisation (open.mapquestapi.com/directions/v0/optimizedroute, POST, XML).

Answers are computed from a small place list (places.csv beside this file, ';'-separated:
lat;lon;country;city;street_type;street;house):
  forward  - the words of the query are matched against city, street name and house number;
             best level found is house, street (mean of the street's places) or city (mean of its places);
  reverse  - nearest place: within 100 m house, within 1000 m street, within 10 km city, else not found;
  routes   - start, transit points and end joined by straight legs (no road network), a point every
             500 m at most, distance in metres;
  order    - start and end fixed, transit points ordered for the shortest total length.

It is both a plain web server and an HTTP proxy: requests in absolute-URI form
("GET http://maps.google.ru/maps/geo?... HTTP/1.1") are answered by host, so GeoCoder's fixed hosts are
reached by making 127.0.0.1:PORT the proxy (WebRequest.DefaultWebProxy, app.config <defaultProxy>, or
http_proxy). Nominatim also answers directly under http://127.0.0.1:PORT/nominatim/ (GeoCoder.setOSM): as
on its own host, .../search? serves search (q=) and .../reverse? reverse (lat=, lon=). Hosts it does not
serve get 502; nothing is forwarded.
Listens on 127.0.0.1 only.

Start:  python3 geoservices.py [--port 8090] [--places places.csv] [--key KEY]
  --port 0 picks a free port; the first line printed is "listening on 127.0.0.1:PORT".
  --key: keyed services (Google, Yandex, Visicom, CloudMade) accept only KEY and answer the others with
  their bad-key reply; without it any non-empty key is accepted.
"""
import argparse
import csv
import itertools
import math
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote
from xml.sax.saxutils import escape, quoteattr

PLACES = []
KEY = None

HOUSE, STREET, CITY = 3, 2, 1


def words(text):
    return [w for w in re.split(r"\W+", text.lower().replace("ё", "е")) if w]


def load_places(path):
    with open(path, encoding="utf-8") as f:
        for row in csv.DictReader(f, delimiter=";"):
            row["lat"] = float(row["lat"])
            row["lon"] = float(row["lon"])
            PLACES.append(row)


def dist_m(lat1, lon1, lat2, lon2):
    r = 6371000.0
    p1, p2 = math.radians(lat1), math.radians(lat2)
    dp, dl = p2 - p1, math.radians(lon2 - lon1)
    a = math.sin(dp / 2) ** 2 + math.cos(p1) * math.cos(p2) * math.sin(dl / 2) ** 2
    return 2 * r * math.asin(math.sqrt(a))


def fnum(x):
    return "%.6f" % x


def answer(level, places):
    """One result: level, point (mean of the places), and the address parts of that level."""
    p = places[0]
    lat = sum(q["lat"] for q in places) / len(places)
    lon = sum(q["lon"] for q in places) / len(places)
    street = p["street_type"] + " " + p["street"] if level >= STREET else ""
    house = p["house"] if level == HOUSE else ""
    return {"level": level, "lat": lat, "lon": lon, "country": p["country"], "city": p["city"],
            "street_type": p["street_type"] if street else "", "street_name": p["street"] if street else "",
            "street": street, "house": house}


def forward(query):
    q = set(words(query))
    cities = {p["city"] for p in PLACES if set(words(p["city"])) <= q}
    cand = [p for p in PLACES if not cities or p["city"] in cities]
    best = None
    for p in cand:
        level = 0
        if set(words(p["street"])) <= q:
            level = HOUSE if p["house"].lower() in q else STREET
        elif p["city"] in cities:
            level = CITY
        if level and (best is None or level > best[0]):
            best = (level, p)
    if best is None:
        return None
    level, p = best
    if level == HOUSE:
        group = [p]
    elif level == STREET:
        group = [x for x in PLACES if x["city"] == p["city"] and x["street"] == p["street"]]
    else:
        group = [x for x in PLACES if x["city"] == p["city"]]
    return answer(level, group)


def nearest(lat, lon):
    best = min(PLACES, key=lambda p: dist_m(lat, lon, p["lat"], p["lon"]))
    return best, dist_m(lat, lon, best["lat"], best["lon"])


def reverse(lat, lon):
    p, d = nearest(lat, lon)
    if d <= 100:
        return answer(HOUSE, [p])
    if d <= 1000:
        return answer(STREET, [p])
    if d <= 10000:
        return answer(CITY, [p])
    return None


def parts(a, order):
    return ", ".join(x for x in (a[k] for k in order) if x)


def latlon_pair(text):
    m = re.fullmatch(r"\s*(-?\d+(?:\.\d+)?)\s*,\s*(-?\d+(?:\.\d+)?)\s*", text)
    return (float(m.group(1)), float(m.group(2))) if m else None


# ---- services -------------------------------------------------------------------------------------

def google(qs):
    if not key_ok(qs):
        return "text/xml", kml("", "610", "")
    q = qs.get("q", [""])[0]
    pair = latlon_pair(q)
    a = reverse(*pair) if pair else forward(q)
    if a is None:
        return "text/xml", kml(q, "602", "")
    acc = {HOUSE: 8, STREET: 6, CITY: 4}[a["level"]]
    place = ("<Placemark id=\"p1\"><address>%s</address>"
             "<AddressDetails Accuracy=\"%d\" xmlns=\"urn:oasis:names:tc:ciq:xsdschema:xAL:2.0\">"
             "<Country><CountryName>%s</CountryName><Locality><LocalityName>%s</LocalityName></Locality></Country>"
             "</AddressDetails><Point><coordinates>%s,%s,0</coordinates></Point></Placemark>"
             % (escape(parts(a, ("street", "house", "city", "country"))), acc, escape(a["country"]),
                escape(a["city"]), fnum(a["lon"]), fnum(a["lat"])))
    return "text/xml", kml(q, "200", place)


def kml(q, code, placemark):
    return ("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<kml xmlns=\"http://earth.google.com/kml/2.0\"><Response>"
            "<name>%s</name><Status><code>%s</code><request>geocode</request></Status>%s</Response></kml>\n"
            % (escape(q), code, placemark))


def yandex(qs):
    if not key_ok(qs):
        return "text/xml", ("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<error><status>401</status>"
                            "<message>invalid key</message></error>\n")
    q = qs.get("geocode", [""])[0]
    pair = latlon_pair(q)
    a = reverse(pair[1], pair[0]) if pair else forward(q)  # reverse is "lon,lat"
    members = ""
    if a is not None:
        prec = {HOUSE: "exact", STREET: "street", CITY: "other"}[a["level"]]
        kind = {HOUSE: "house", STREET: "street", CITY: "locality"}[a["level"]]
        members = ("<featureMember><GeoObject><metaDataProperty><GeocoderMetaData><kind>%s</kind>"
                   "<text>%s</text><precision>%s</precision></GeocoderMetaData></metaDataProperty>"
                   "<name>%s</name><Point><pos>%s %s</pos></Point></GeoObject></featureMember>"
                   % (kind, escape(parts(a, ("country", "city", "street", "house"))), prec,
                      escape(parts(a, ("street", "house")) or a["city"]), fnum(a["lon"]), fnum(a["lat"])))
    return "text/xml", ("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ymaps xmlns=\"http://maps.yandex.ru/ymaps/1.x\">"
                        "<GeoObjectCollection><metaDataProperty><GeocoderResponseMetaData>"
                        "<request>%s</request><found>%d</found><results>1</results>"
                        "</GeocoderResponseMetaData></metaDataProperty>%s</GeoObjectCollection></ymaps>\n"
                        % (escape(q), 1 if members else 0, members))


def visicom(qs):
    if not key_ok(qs):
        return 401, "text/plain", "401 Unauthorized\n"
    pair = latlon_pair(qs.get("n", [""])[0])  # "lon,lat"
    head = "id;settlement;street_type;street;name;dist_meters\n"
    if pair is None:
        return 200, "text/csv", head
    p, d = nearest(pair[1], pair[0])
    if d > 10000:
        return 200, "text/csv", head
    row = "%d;%s;%s;%s;%s;%d\n" % (PLACES.index(p) + 1, p["city"], p["street_type"], p["street"], p["house"], round(d))
    return 200, "text/csv", head + row


def nominatim(path, qs):
    if not path.endswith("/reverse"):
        a = forward(qs["q"][0]) if "q" in qs else None
        body = ""
        if a is not None:
            kind = {HOUSE: "house", STREET: "residential", CITY: "city"}[a["level"]]
            body = ("<place place_id='1' osm_type='node' lat='%s' lon='%s' display_name=%s class='place' type='%s'/>"
                    % (fnum(a["lat"]), fnum(a["lon"]), quoteattr(parts(a, ("house", "street", "city", "country"))), kind))
        return "text/xml", ("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<searchresults querystring=%s>%s</searchresults>\n"
                            % (quoteattr(qs.get("q", [""])[0]), body))
    try:
        lat, lon = float(qs["lat"][0]), float(qs["lon"][0])
    except (KeyError, ValueError):
        return "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<reversegeocode><error>Need coordinates</error></reversegeocode>\n"
    a = reverse(lat, lon)
    if a is None:
        return "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<reversegeocode><error>Unable to geocode</error></reversegeocode>\n"
    ap = "".join("<%s>%s</%s>" % (k, escape(v), k) for k, v in
                 (("house_number", a["house"]), ("road", a["street"]), ("city", a["city"]),
                  ("country", a["country"])) if v)
    return "text/xml", ("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<reversegeocode>"
                        "<result lat='%s' lon='%s'>%s</result><addressparts>%s</addressparts></reversegeocode>\n"
                        % (fnum(a["lat"]), fnum(a["lon"]), escape(parts(a, ("house", "street", "city", "country"))), ap))


def cloudmade(path):
    # /<key>/api/0.3/<lat,lon,[lat,lon,...],lat,lon>/car/<fastest|shortest>.gpx
    m = re.fullmatch(r"/([^/]*)/api/0\.3/([^/]+)/car/(fastest|shortest)\.gpx", unquote(path))
    if not m:
        return 404, "text/plain", "Not found\n"
    if not key_ok({"key": [m.group(1)]}):
        return 200, "text/plain", "Wrong apikey\n"
    nums = [float(x) for x in re.findall(r"-?\d+(?:\.\d+)?", m.group(2))]
    if len(nums) < 4 or len(nums) % 2:
        return 400, "text/plain", "Bad points\n"
    pts = list(zip(nums[0::2], nums[1::2]))
    line, total = [pts[0]], 0.0
    for (a1, o1), (a2, o2) in zip(pts, pts[1:]):
        d = dist_m(a1, o1, a2, o2)
        total += d
        steps = max(1, math.ceil(d / 500.0))
        line += [(a1 + (a2 - a1) * i / steps, o1 + (o2 - o1) * i / steps) for i in range(1, steps + 1)]
    speed = 60.0 if m.group(3) == "fastest" else 50.0  # km/h, for the time field only

    def name(p):
        q, d = nearest(*p)
        return parts(answer(HOUSE, [q]), ("street", "house", "city")) if d <= 1000 else ""

    wpts = "".join("<wpt lat=\"%s\" lon=\"%s\"/>\n" % (fnum(a), fnum(o)) for a, o in line)
    rte = "".join("<rtept lat=\"%s\" lon=\"%s\"><desc>%s</desc></rtept>\n" % (fnum(a), fnum(o), escape(name((a, o))))
                  for a, o in pts)
    return 200, "application/gpx+xml", (
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<gpx creator=\"\" version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\">\n"
        "<extensions>\n<distance>%d</distance>\n<time>%d</time>\n<start>%s</start>\n<end>%s</end>\n</extensions>\n"
        "%s<rte>\n%s</rte>\n</gpx>\n"
        % (round(total), round(total / (speed / 3.6)), escape(name(pts[0])), escape(name(pts[-1])), wpts, rte))


def mapquest(body):
    locs = [(float(a), float(o)) for a, o in
            re.findall(r"lat\s*:\s*(-?\d+(?:\.\d+)?)\s*,\s*lng\s*:\s*(-?\d+(?:\.\d+)?)", body)]
    if len(locs) < 2:
        return ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response><info><statusCode>400</statusCode>"
                "<messages><message>At least two locations are needed</message></messages></info></response>\n")
    mids = list(range(1, len(locs) - 1))

    def length(order):
        seq = [0] + list(order) + [len(locs) - 1]
        return sum(dist_m(*locs[i], *locs[j]) for i, j in zip(seq, seq[1:]))

    if len(mids) <= 8:
        best = min(itertools.permutations(mids), key=length)
    else:  # nearest neighbour from the start
        best, cur, left = [], 0, set(mids)
        while left:
            cur = min(left, key=lambda j: dist_m(*locs[cur], *locs[j]))
            best.append(cur)
            left.discard(cur)
    seq = [0] + list(best) + [len(locs) - 1]
    return ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response><info><statusCode>0</statusCode><messages/></info>"
            "<route><distance>%.3f</distance><locationSequence>%s</locationSequence></route></response>\n"
            % (length(best) / 1000.0, ",".join(map(str, seq))))


def key_ok(qs):
    k = qs.get("key", [""])[0]
    return k != "" and (KEY is None or k == KEY)


# ---- HTTP -----------------------------------------------------------------------------------------

class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, status, ctype, text):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Connection", "close")
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)

    def route(self, body):
        u = urlsplit(self.path.encode("latin-1").decode("utf-8", "replace"))  # raw UTF-8 in the request line
        host = (u.hostname or (self.headers.get("Host") or "").split(":")[0]).lower()
        local = host in ("", "127.0.0.1", "localhost") and u.port in (None, self.server.server_address[1])
        path, qs = u.path, parse_qs(u.query)
        if host == "maps.google.ru" or (local and path == "/maps/geo"):
            return (200,) + google(qs)
        if host == "geocode-maps.yandex.ru" or (local and path.startswith("/1.x")):
            return (200,) + yandex(qs)
        if host == "api.visicom.ua" or (local and path.endswith("adr_address.csv")):
            return visicom(qs)
        if host == "routes.cloudmade.com" or (local and "/api/0.3/" in path):
            return cloudmade(path)
        if host == "open.mapquestapi.com" or (local and path.endswith("/optimizedroute")):
            return 200, "text/xml", mapquest(body)
        if host == "nominatim.openstreetmap.org" or local:
            return (200,) + nominatim(path, qs)
        return 502, "text/plain", "Host %s is not served by this stand-in\n" % host

    def handle_one(self):
        n = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(n).decode("utf-8", "replace") if n else ""
        try:
            self.reply(*self.route(body))
        except Exception as e:  # a bad request must not stop the server
            self.reply(500, "text/plain", "Error: %s\n" % e)

    do_GET = do_POST = do_HEAD = handle_one


def main():
    global KEY
    ap = argparse.ArgumentParser(description="Stand-in geocoding/routing web services and proxy")
    ap.add_argument("--port", type=int, default=8090)
    ap.add_argument("--places", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "places.csv"))
    ap.add_argument("--key", default=None)
    args = ap.parse_args()
    KEY = args.key
    load_places(args.places)
    srv = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % srv.server_address[1], flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
