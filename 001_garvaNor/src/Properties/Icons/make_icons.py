# Run in this folder (python3 make_icons.py) to remake the icons and images that the .resx files name.
# Draws the six button icons (32x32, downsampled to 16x16) and writes them as .ico files with
# 32-bit BGRA DIB images (plus the AND mask), a form that Mono's and .NET's System.Drawing.Icon read.
import struct, math, sys

def seg_dist(px, py, ax, ay, bx, by):
    dx, dy = bx - ax, by - ay
    t = max(0, min(1, ((px - ax) * dx + (py - ay) * dy) / float(dx * dx + dy * dy)))
    return math.hypot(px - (ax + t * dx), py - (ay + t * dy))

class Canvas:
    def __init__(self, n=32, ss=4):
        self.n, self.ss = n, ss
        self.shapes = []  # (test(x,y)->bool, rgba)
    def add(self, test, rgba):
        self.shapes.append((test, rgba))
    def line(self, pts, w, rgba):
        segs = list(zip(pts, pts[1:]))
        self.add(lambda x, y: any(seg_dist(x, y, a[0], a[1], b[0], b[1]) <= w / 2.0 for a, b in segs), rgba)
    def rect(self, x0, y0, x1, y1, rgba):
        self.add(lambda x, y: x0 <= x <= x1 and y0 <= y <= y1, rgba)
    def poly(self, pts, rgba):
        def inside(x, y):
            c = False
            j = len(pts) - 1
            for i in range(len(pts)):
                xi, yi = pts[i]; xj, yj = pts[j]
                if (yi > y) != (yj > y) and x < (xj - xi) * (y - yi) / float(yj - yi) + xi:
                    c = not c
                j = i
            return c
        self.add(inside, rgba)
    def render(self, size):
        scale = self.n / float(size)
        ss = self.ss
        out = []
        for py in range(size):
            row = []
            for px in range(size):
                acc = [0.0, 0.0, 0.0, 0.0]
                for sy in range(ss):
                    for sx in range(ss):
                        x = (px + (sx + 0.5) / ss) * scale
                        y = (py + (sy + 0.5) / ss) * scale
                        col = (0, 0, 0, 0)
                        for test, rgba in self.shapes:
                            if test(x, y):
                                col = rgba
                        a = col[3] / 255.0
                        acc[0] += col[0] * a; acc[1] += col[1] * a; acc[2] += col[2] * a; acc[3] += a
                k = ss * ss
                a = acc[3] / k
                if a > 0:
                    row.append((int(acc[0] / acc[3]), int(acc[1] / acc[3]), int(acc[2] / acc[3]), int(round(a * 255))))
                else:
                    row.append((0, 0, 0, 0))
            out.append(row)
        return out

def dib(pixels):
    size = len(pixels)
    header = struct.pack('<IiiHHIIiiII', 40, size, size * 2, 1, 32, 0, 0, 0, 0, 0, 0)
    xor = b''.join(struct.pack('BBBB', p[2], p[1], p[0], p[3]) for row in reversed(pixels) for p in row)
    stride = ((size + 31) // 32) * 4
    andmask = b''
    for row in reversed(pixels):
        bits = 0; rowbytes = bytearray(stride)
        for x, p in enumerate(row):
            if p[3] == 0:
                rowbytes[x // 8] |= 0x80 >> (x % 8)
        andmask += bytes(rowbytes)
    return header + xor + andmask

def write_ico(path, canvas):
    images = [(s, dib(canvas.render(s))) for s in (16, 32)]
    out = struct.pack('<HHH', 0, 1, len(images))
    offset = 6 + 16 * len(images)
    for s, data in images:
        out += struct.pack('<BBBBHHII', s, s, 0, 0, 1, 32, len(data), offset)
        offset += len(data)
    for s, data in images:
        out += data
    open(path, 'wb').write(out)

GREEN = (30, 150, 40, 255); RED = (200, 30, 50, 255); BLUE = (40, 90, 180, 255)
GREY = (110, 110, 120, 255); LIGHT = (235, 235, 240, 255); WHITE = (255, 255, 255, 255); DARK = (40, 40, 50, 255)

c = Canvas(); c.line([(5, 17), (13, 25), (27, 7)], 5, GREEN); write_ico('Ok.ico', c)
c = Canvas(); c.line([(7, 7), (25, 25)], 5, RED); c.line([(25, 7), (7, 25)], 5, RED); write_ico('Cancel.ico', c)
c = Canvas(); c.rect(4, 3, 17, 29, GREY); c.rect(6, 5, 15, 27, LIGHT); c.line([(12, 16), (27, 16)], 4, RED)
c.poly([(22, 9), (30, 16), (22, 23)], RED); write_ico('Exit.ico', c)
c = Canvas(); c.poly([(6, 2), (20, 2), (27, 9), (27, 30), (6, 30)], GREY); c.poly([(8, 4), (19, 4), (25, 10), (25, 28), (8, 28)], WHITE)
c.poly([(19, 4), (25, 10), (19, 10)], GREY); write_ico('New.ico', c)
c = Canvas(); c.poly([(3, 3), (25, 3), (29, 7), (29, 29), (3, 29)], BLUE); c.rect(8, 3, 23, 12, LIGHT); c.rect(18, 5, 21, 10, BLUE)
c.rect(7, 17, 25, 29, WHITE); c.line([(10, 21), (22, 21)], 1.5, GREY); c.line([(10, 25), (22, 25)], 1.5, GREY); write_ico('Save.ico', c)
c = Canvas(); c.rect(12, 3, 20, 6, GREY); c.rect(5, 6, 27, 9, GREY); c.poly([(7, 11), (25, 11), (23, 30), (9, 30)], GREY)
c.poly([(9, 13), (23, 13), (21.5, 28), (10.5, 28)], LIGHT)
for x in (12.5, 16, 19.5): c.line([(x, 15), (x, 26)], 1.6, GREY)
write_ico('RecycleBin.ico', c)

import zlib
def write_png(path, pixels):
    size = len(pixels)
    raw = b''.join(b'\x00' + b''.join(struct.pack('BBBB', *p) for p in row) for row in pixels)
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)
    png = b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', size, size, 8, 6, 0, 0, 0))
    png += chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b'')
    open(path, 'wb').write(png)

# 16x16 PNG images for the buttons of ssOkCancel (its resx entries btnOk.Image and btnCancel.Image).
c = Canvas(); c.line([(5, 17), (13, 25), (27, 7)], 5, GREEN); write_png('Ok16.png', c.render(16))
c = Canvas(); c.line([(7, 7), (25, 25)], 5, RED); c.line([(25, 7), (7, 25)], 5, RED); write_png('Cancel16.png', c.render(16))
