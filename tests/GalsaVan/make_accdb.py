# Writes auftrag.accdb (Access 2007 format, ACE12, 4 KB pages) for the GalsaVan ACCDB test:
# tables AUFTRAG_K, AUFTRAG_P, KUNDEN. Only what a reader (mdbtools, the stand-in's back end) needs:
# header page, MSysObjects, one definition and one data page per table, type-0 usage maps.
import struct, datetime, sys

PG = 4096
LONG, INT, DOUBLE, DATETIME, TEXT, OLE = 4, 3, 7, 8, 10, 11
SIZES = {LONG: 4, INT: 2, DOUBLE: 8, DATETIME: 8}

def rc4(key, data):
    s = list(range(256)); j = 0
    for i in range(256):
        j = (j + s[i] + key[i % len(key)]) % 256; s[i], s[j] = s[j], s[i]
    out = bytearray(); i = j = 0
    for b in data:
        i = (i + 1) % 256; j = (j + s[i]) % 256; s[i], s[j] = s[j], s[i]
        out.append(b ^ s[(s[i] + s[j]) % 256])
    return bytes(out)

def header_page():
    p = bytearray(PG)
    p[0:4] = b"\x00\x01\x00\x00"
    p[4:20] = b"Standard ACE DB\x00"
    p[0x14] = 2                                   # ACE12 (Access 2007)
    plain = bytearray(128)
    struct.pack_into("<H", plain, 0x3c - 0x18, 1252)  # code page; db key 0 = not encrypted
    struct.pack_into("<H", plain, 0x6e - 0x18, 0x0409)
    p[0x18:0x98] = rc4(struct.pack("<I", 0x6b39dac7), plain)
    return p

def data_page(owner, rows):
    p = bytearray(PG)
    p[0], p[1] = 1, 1
    struct.pack_into("<IH", p, 4, owner, 0)
    struct.pack_into("<H", p, 12, len(rows))
    end = PG
    for n, row in enumerate(rows):
        end -= len(row)
        p[end:end + len(row)] = row
        struct.pack_into("<H", p, 14 + 2 * n, end)
    struct.pack_into("<H", p, 2, end - (14 + 2 * len(rows)))
    return p

def value_bytes(ctype, v):
    if ctype == LONG: return struct.pack("<i", v)
    if ctype == INT: return struct.pack("<h", v)
    if ctype == DOUBLE: return struct.pack("<d", v)
    if ctype == DATETIME: return struct.pack("<d", (v - datetime.date(1899, 12, 30)).days)
    return v.encode("utf-16-le")

def row_bytes(columns, values):
    fixed = [(c, v) for c, v in zip(columns, values) if c[1] in SIZES]
    var = [(c, v) for c, v in zip(columns, values) if c[1] not in SIZES]
    r = bytearray(struct.pack("<H", len(columns)))
    for c, v in fixed:
        r += value_bytes(c[1], v) if v is not None else bytes(SIZES[c[1]])
    offsets = []
    for c, v in var:
        offsets.append(len(r))
        if v is not None: r += value_bytes(c[1], v)
    r += struct.pack("<H", len(r))                # end of data
    for o in reversed(offsets): r += struct.pack("<H", o)
    r += struct.pack("<H", len(var))
    mask = bytearray((len(columns) + 7) // 8)
    for i, v in enumerate(values):
        if v is not None: mask[i // 8] |= 1 << (i % 8)
    return bytes(r + mask)

def tdef_page(columns, num_rows, used_map, free_map, system):
    p = bytearray(PG)
    p[0], p[1] = 2, 1
    p[2:4] = b"VC"
    struct.pack_into("<I", p, 16, num_rows)
    p[40] = ord("S" if system else "N")
    nvar = sum(1 for c in columns if c[1] not in SIZES)
    struct.pack_into("<HHHII", p, 41, len(columns), nvar, len(columns), 0, 0)
    struct.pack_into("<II", p, 55, used_map, free_map)
    pos, fixed_off, var_no = 63, 0, 0
    for n, (name, ctype, size) in enumerate(columns):
        e = bytearray(25)
        e[0] = ctype
        struct.pack_into("<HHH", e, 5, n, var_no if ctype not in SIZES else 0, n)
        if ctype in SIZES:
            e[15] = 0x03
            struct.pack_into("<HH", e, 21, fixed_off, SIZES[ctype]); fixed_off += SIZES[ctype]
        else:
            e[15] = 0x02
            struct.pack_into("<HH", e, 21, 0, size); var_no += 1
        p[pos:pos + 25] = e; pos += 25
    for name, ctype, size in columns:
        b = name.encode("utf-16-le")
        struct.pack_into("<H", p, pos, len(b)); p[pos + 2:pos + 2 + len(b)] = b; pos += 2 + len(b)
    struct.pack_into("<I", p, 8, pos)
    return p

def usage_map(page):
    return bytes([0]) + struct.pack("<I", page) + bytes([1])

tables = [
    ("AUFTRAG_K", [("Id", LONG, 4), ("KUNDE", TEXT, 100), ("DATUM", DATETIME, 8), ("BETRAG", DOUBLE, 8), ("ORT", TEXT, 100)],
     [[1, "Mueller AG", datetime.date(2024, 1, 15), 1234.5, "Zuerich"], [2, "Meier", datetime.date(2024, 1, 16), -12.0, None]]),
    ("AUFTRAG_P", [("Id", LONG, 4), ("ID_K", LONG, 4), ("ARTIKEL", TEXT, 100), ("MENGE", LONG, 4)],
     [[1, 1, "ART-1", 3]]),
    ("KUNDEN", [("NAME", TEXT, 100), ("PLZ", LONG, 4)],
     [["Meier", 3000]]),
]
msys_columns = [("Id", LONG, 4), ("Name", TEXT, 256), ("Type", INT, 2), ("Flags", LONG, 4), ("LvProp", OLE, 0)]

# page 1: usage maps, pages 2/3: MSysObjects, then definition and data page of each table
maps, pages = [], {}
def add_maps(data_pg):
    maps.append(usage_map(data_pg)); maps.append(bytes([0]) + struct.pack("<I", data_pg) + bytes([0]))
    return (1 << 8) | (len(maps) - 2), (1 << 8) | (len(maps) - 1)
msys_rows = []
for n, (name, columns, rows) in enumerate(tables):
    tdef = 4 + 2 * n
    used, free = add_maps(tdef + 1)
    pages[tdef] = tdef_page(columns, len(rows), used, free, False)
    pages[tdef + 1] = data_page(tdef, [row_bytes(columns, r) for r in rows])
    msys_rows.append([tdef, name, 1, 0, None])
used, free = add_maps(3)
pages[2] = tdef_page(msys_columns, len(msys_rows), used, free, True)
pages[3] = data_page(2, [row_bytes(msys_columns, r) for r in msys_rows])
pages[1] = data_page(0, maps)
pages[0] = header_page()
with open(sys.argv[1], "wb") as f:
    for n in range(len(pages)): f.write(pages[n])
