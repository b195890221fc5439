#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, for running and testing Back end where SQL Server can't be had.

It speaks the part of TDS 7.4 that the program's System.Data.SqlClient uses, on localhost: PRELOGIN
(encryption not supported), LOGIN7 (only the login and password given here are accepted), SQL
batches, and RPC of sp_executesql or of a stored procedure by name. SQLite does the work: the
project's schema script (src/Solviza.sql unless told another) is loaded at start, its tables in a
database attached as dbo, its procedures kept and run with the call's parameters.

  python3 stubs/sqlserver.py --login USER --password PASSWORD [--port 1433] [--db FILE] [--schema FILE]
"""
import argparse, datetime, os, re, socketserver, sqlite3, struct, sys, threading

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General, case-insensitive
PACKET_SIZE = 4096
CURCMD = {"SELECT": 0xC1, "INSERT": 0xC3, "DELETE": 0xC4, "UPDATE": 0xC5}
DELETE_ALIAS = re.compile(r"^\s*DELETE\s+(\w+)\s+FROM\s+(.*?)\s+WHERE\s+(.*)$", re.S | re.I)
PROCEDURE = re.compile(r"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:dbo\.)?(\w+)\b.*?\bAS\b(.*)$", re.S | re.I)


class Database:
    def __init__(self, path, schema):
        self.conn = sqlite3.connect(":memory:", isolation_level=None, check_same_thread=False)
        self.conn.execute("ATTACH DATABASE ? AS dbo", (path,))
        self.lock = threading.Lock()
        self.procedures = {}
        new = not self.conn.execute("SELECT 1 FROM dbo.sqlite_master").fetchone()
        with open(schema, encoding="utf-8-sig") as f:
            for batch in re.split(r"^\s*GO\s*$", f.read(), flags=re.M | re.I):
                procedure = PROCEDURE.match(batch)
                if procedure:
                    self.procedures[procedure.group(1).lower()] = procedure.group(2).strip()
                elif new and batch.strip():
                    self.conn.executescript(batch)

    def run(self, sql, params):
        """Runs one statement; returns (column names or None, rows, rows affected)."""
        alias = DELETE_ALIAS.match(sql)
        if alias:  # SQLite has no DELETE alias FROM ... JOIN: delete the rows that the join selects
            name, source, where = alias.groups()
            table = re.search(r"([\w.]+)\s+(?:AS\s+)?" + name + r"\b", source, re.I).group(1)
            sql = "DELETE FROM %s WHERE rowid IN (SELECT %s.rowid FROM %s WHERE %s)" % (table, name, source, where)
        with self.lock:
            cursor = self.conn.execute(sql, params)
            if cursor.description is None:
                return None, [], max(cursor.rowcount, 0)
            rows = cursor.fetchall()
            return [d[0] for d in cursor.description], rows, len(rows)


def b_varchar(text):
    data = text.encode("utf-16-le")
    return bytes([len(data) // 2]) + data


def us_varchar(text):
    data = text.encode("utf-16-le")
    return struct.pack("<H", len(data) // 2) + data


def token(kind, body):
    return bytes([kind]) + struct.pack("<H", len(body)) + body


def done(kind, status, curcmd=0, count=0):
    return struct.pack("<BHHQ", kind, status, curcmd, count)


def error(number, message, severity=16):
    return token(0xAA, struct.pack("<iBB", number, 1, severity) + us_varchar(message)
                 + b_varchar("SOLVIZA") + b_varchar("") + struct.pack("<i", 1))


def result_set(columns, rows):
    """COLMETADATA and ROW tokens: integer columns as bigint, all others as nvarchar."""
    kinds = [all(isinstance(row[i], int) for row in rows if row[i] is not None) and
             any(row[i] is not None for row in rows) for i in range(len(columns))]
    out = b"\x81" + struct.pack("<H", len(columns))
    for name, integer in zip(columns, kinds):
        info = b"\x26\x08" if integer else b"\xE7" + struct.pack("<H", 8000) + COLLATION
        out += struct.pack("<IH", 0, 1) + info + b_varchar(name)
    for row in rows:
        out += b"\xD1"
        for value, integer in zip(row, kinds):
            if value is None:
                out += b"\x00" if integer else b"\xFF\xFF"
            elif integer:
                out += b"\x08" + struct.pack("<q", value)
            else:
                data = str(value).encode("utf-16-le")
                out += struct.pack("<H", len(data)) + data
    return out


def read_value(data, pos):
    """Reads one RPC parameter's TYPE_INFO and value: nvarchar, int, bit or datetime."""
    kind = data[pos]
    pos += 1
    if kind in (0x26, 0x68, 0x6F):  # INTN, BITN, DATETIMN
        size = data[pos + 1]
        raw = data[pos + 2:pos + 2 + size]
        pos += 2 + size
        if size == 0:
            return None, pos
        if kind != 0x6F:
            return int.from_bytes(raw, "little", signed=kind == 0x26), pos
        days, ticks = struct.unpack("<iI", raw)  # days since 1900, 1/300 seconds since midnight
        value = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
        return value.strftime("%Y-%m-%d %H:%M:%S.%f")[:23], pos
    if kind == 0xE7 and struct.unpack_from("<H", data, pos)[0] != 0xFFFF:  # NVARCHAR(n): max length, collation, length, text
        size = struct.unpack_from("<H", data, pos + 7)[0]
        if size == 0xFFFF:
            return None, pos + 9
        return data[pos + 9:pos + 9 + size].decode("utf-16-le"), pos + 9 + size
    raise ValueError("parameter type 0x%02X is not supported" % kind)


class Handler(socketserver.BaseRequestHandler):
    def receive(self):
        """Returns (packet type, message) of the next whole message, or (None, None) at the end."""
        message = b""
        while True:
            header = self.exact(8)
            if header is None:
                return None, None
            body = self.exact(struct.unpack(">H", header[2:4])[0] - 8)
            if body is None:
                return None, None
            message += body
            if header[1] & 1:
                return header[0], message

    def exact(self, size):
        data = b""
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def send(self, data):
        step = PACKET_SIZE - 8
        for number, start in enumerate(range(0, max(len(data), 1), step)):
            chunk = data[start:start + step]
            last = start + step >= len(data)
            self.request.sendall(struct.pack(">BBHHBB", 4, 1 if last else 0, len(chunk) + 8, 0, (number + 1) % 256, 0) + chunk)

    def handle(self):
        kind, message = self.receive()
        if kind != 0x12:
            return
        options = [(0, bytes([16, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (4, b"\x00")]
        offset, head, body = 5 * len(options) + 1, b"", b""
        for option, value in options:
            head += struct.pack(">BHH", option, offset + len(body), len(value))
            body += value
        self.send(head + b"\xFF" + body)
        kind, message = self.receive()
        if kind != 0x10 or not self.login(message):
            return
        while True:
            kind, message = self.receive()
            if kind is None:
                return
            if kind == 0x01:
                self.send(self.batch(message))
            elif kind == 0x03:
                self.send(self.rpc(message))
            elif kind == 0x06:
                self.send(done(0xFD, 0x20))

    def login(self, message):
        def field(position, password=False):
            start, length = struct.unpack_from("<HH", message, position)
            raw = message[start:start + 2 * length]
            if password:  # LOGIN7 obfuscation: each byte had its nibbles swapped and was XORed with 0xA5
                raw = bytes((((b ^ 0xA5) & 0x0F) << 4) | ((b ^ 0xA5) >> 4) for b in raw)
            return raw.decode("utf-16-le")
        user, password, database = field(40), field(44, True), field(68) or "Solviza"
        if (user, password) != (self.server.login, self.server.password):
            self.send(error(18456, "Login failed for user '%s'." % user, 14) + done(0xFD, 0x02))
            return False
        size = str(struct.unpack_from("<I", message, 8)[0])
        self.send(token(0xE3, b"\x01" + b_varchar(database) + b_varchar("master"))
                  + token(0xE3, b"\x07" + bytes([5]) + COLLATION + b"\x00")
                  + token(0xE3, b"\x04" + b_varchar(size) + b_varchar(size))
                  + token(0xAD, b"\x01" + struct.pack(">I", 0x74000004) + b_varchar("Microsoft SQL Server") + bytes([16, 0, 0, 0]))
                  + done(0xFD, 0))
        return True

    def execute(self, sql, params, done_kind, more):
        try:
            columns, rows, count = self.server.database.run(sql, params)
        except Exception as e:  # SQLite's error, as SQL Server reports one
            return error(50000, str(e)) + done(done_kind, 0x02 | more), False
        words = sql.split()
        out = result_set(columns, rows) if columns else b""
        return out + done(done_kind, 0x10 | more, CURCMD.get(words[0].upper() if words else "", 0), count), True

    def batch(self, message):
        headers = struct.unpack_from("<I", message, 0)[0]
        return self.execute(message[headers:].decode("utf-16-le"), {}, 0xFD, 0)[0]

    def rpc(self, message):
        pos = struct.unpack_from("<I", message, 0)[0]
        length = struct.unpack_from("<H", message, pos)[0]
        if length == 0xFFFF:
            name = {10: "sp_executesql"}.get(struct.unpack_from("<H", message, pos + 2)[0], "")
            pos += 4
        else:
            name = message[pos + 2:pos + 2 + 2 * length].decode("utf-16-le")
            pos += 2 + 2 * length
        pos += 2  # option flags
        params = []
        try:
            while pos < len(message) and message[pos] not in (0x80, 0xFE, 0xFF):
                size = message[pos]
                key = message[pos + 1:pos + 1 + 2 * size].decode("utf-16-le")
                value, pos = read_value(message, pos + 2 + 2 * size)
                params.append((key.lstrip("@"), value))
        except Exception as e:
            return error(8016, str(e)) + done(0xFE, 0x02)
        procedure = name.split(".")[-1].lower()
        if procedure == "sp_executesql":
            sql, named = params[0][1], dict(params[2:])
        elif procedure in self.server.database.procedures:
            sql, named = self.server.database.procedures[procedure], dict(params)
        else:
            return error(2812, "Could not find stored procedure '%s'." % name) + done(0xFE, 0x02)
        out, ok = self.execute(sql, named, 0xFF, 0x01)
        return out + b"\x79" + struct.pack("<i", 0 if ok else -6) + done(0xFE, 0 if ok else 0x02)


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    parser = argparse.ArgumentParser(description="Stand-in for SQL Server on localhost, backed by SQLite.")
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--login", required=True)
    parser.add_argument("--password", required=True)
    parser.add_argument("--db", default=":memory:", help="SQLite file for the data; in memory unless given")
    parser.add_argument("--schema", default=os.path.join(here, "..", "src", "Solviza.sql"))
    args = parser.parse_args()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.login, server.password = args.login, args.password
    server.database = Database(args.db, args.schema)
    print("SQL Server stand-in listening on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    sys.exit(main())
