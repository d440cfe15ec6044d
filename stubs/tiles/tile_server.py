#!/usr/bin/env python3
# Stand-in for the online map tile servers (GIS server, OSM, Google/Yandex-style tile URLs) that
# GM_engine (008) and GMO (009) download tiles from. Every request for a tile gets a generated
# 256x256 PNG: a plain colour per tile, a 32-pixel grid, a dark border and the tile's z/x/y drawn
# on it. Listens on 127.0.0.1 only.
#
# URL forms served:
#   /MapServer/default.aspx?x=X&y=Y&z=Z      (GIS server: settings.GisServerIP = "127.0.0.1:PORT")
#   any path with a query holding x, y and z (or zoom)
#   /.../Z/X/Y.png                           (OSM style)
# GET and HEAD; anything else is 404.
#
# Start: python3 tile_server.py [--port 8088]   (--port 0 takes a free port; the first line printed
# names the address)

import argparse
import struct
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

# 3x5 glyphs, one string of 15 bits per character, rows top to bottom.
GLYPHS = {
    '0': '111101101101111', '1': '010110010010111', '2': '111001111100111',
    '3': '111001111001111', '4': '101101111001001', '5': '111100111001111',
    '6': '111100111101111', '7': '111001001001001', '8': '111101111101111',
    '9': '111101111001111', '/': '001001010100100', '-': '000000111000000',
    'z': '000111010100111', 'x': '000101010101000', 'y': '000101111001110',
    '=': '000111000111000', ' ': '000000000000000',
}

SIZE = 256


def png_bytes(width, height, rows):
    """rows: list of bytes objects, each width*3 RGB bytes."""
    raw = b''.join(b'\x00' + r for r in rows)

    def chunk(tag, data):
        return (struct.pack('>I', len(data)) + tag + data +
                struct.pack('>I', zlib.crc32(tag + data) & 0xffffffff))

    return (b'\x89PNG\r\n\x1a\n' +
            chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0)) +
            chunk(b'IDAT', zlib.compress(raw, 6)) +
            chunk(b'IEND', b''))


def tile_colour(z, x, y):
    h = (x * 73856093) ^ (y * 19349663) ^ (z * 83492791)
    return (160 + h % 80, 160 + (h >> 8) % 80, 160 + (h >> 16) % 80)


def make_tile(z, x, y):
    bg = tile_colour(z, x, y)
    grid = tuple(c - 40 for c in bg)
    px = [[bg] * SIZE for _ in range(SIZE)]
    for i in range(SIZE):
        for j in range(0, SIZE, 32):
            px[i][j] = grid
            px[j][i] = grid
    for i in range(SIZE):
        for edge in (0, SIZE - 1):
            px[i][edge] = (40, 40, 40)
            px[edge][i] = (40, 40, 40)
    # The label, 4 pixels per glyph cell, one line per value.
    scale = 4
    for line_no, text in enumerate(('z=%d' % z, 'x=%d' % x, 'y=%d' % y)):
        top = 40 + line_no * 8 * scale
        for k, ch in enumerate(text):
            bits = GLYPHS.get(ch, GLYPHS[' '])
            left = 40 + k * 4 * scale
            for r in range(5):
                for c in range(3):
                    if bits[r * 3 + c] == '1':
                        for dy in range(scale):
                            for dx in range(scale):
                                yy, xx = top + r * scale + dy, left + c * scale + dx
                                if 0 <= yy < SIZE and 0 <= xx < SIZE:
                                    px[yy][xx] = (0, 0, 0)
    rows = [bytes(v for p in row for v in p) for row in px]
    return png_bytes(SIZE, SIZE, rows)


def tile_of(url):
    """(z, x, y) named by a request URL, or None."""
    parts = urlsplit(url)
    q = {k.lower(): v[0] for k, v in parse_qs(parts.query).items()}
    try:
        if 'x' in q and 'y' in q and ('z' in q or 'zoom' in q):
            return int(q.get('z', q.get('zoom'))), int(q['x']), int(q['y'])
        segs = [s for s in parts.path.split('/') if s]
        if len(segs) >= 3 and segs[-1].lower().endswith('.png'):
            return int(segs[-3]), int(segs[-2]), int(segs[-1][:-4])
    except ValueError:
        return None
    return None


class Handler(BaseHTTPRequestHandler):
    def _answer(self, body):
        t = tile_of(self.path)
        if t is None:
            self.send_error(404, 'not a tile request')
            return
        data = make_tile(*t)
        self.send_response(200)
        self.send_header('Content-Type', 'image/png')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        if body:
            self.wfile.write(data)

    def do_GET(self):
        self._answer(True)

    def do_HEAD(self):
        self._answer(False)

    def log_message(self, fmt, *args):
        print('%s %s' % (self.address_string(), fmt % args), flush=True)


def main():
    ap = argparse.ArgumentParser(description='Local map tile stand-in')
    ap.add_argument('--port', type=int, default=8088)
    a = ap.parse_args()
    srv = ThreadingHTTPServer(('127.0.0.1', a.port), Handler)
    print('tile server on 127.0.0.1:%d' % srv.server_address[1], flush=True)
    srv.serve_forever()


if __name__ == '__main__':
    main()
