#!/usr/bin/env python3
"""Stands in for the device's three treatment modules on their serial ports: electrotherapy
(COM1, address 1), ultrasound (COM2, address 2) and laser (COM3, address 3).

Run it in the program's working directory: it links COM1..COM3 there to pseudo-terminals
(Mono opens port "COMn" as the file COMn) and answers each frame
[address][command][n][n data bytes][crc] with one write of [command][len][data][crc], the CRC
being the program's plain CRC-8 (polynomial 0x07). A frame with a wrong address or CRC gets no
answer. Write commands are acknowledged as [command, 0, crc]. Treatments run as the modules
would run them: the electrotherapy board raises the intensity itself and the laser button is
pressed a moment after the program arms it; the time counts down each second. Stops with
Ctrl-C or SIGTERM, or when the process that started it ends, and removes its links.

The ultrasound head on output A and the laser probe are the ones that stubs/attach keeps in the
files head and probe of the working directory (a large head and the mono probe without them).
"""
import os, pty, select, signal, sys, time, tty


def crc8(data, crc=0):
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = ((crc << 1) ^ 0x07) & 0xFF if crc & 0x80 else (crc << 1) & 0xFF
    return crc


def be(value, size):
    return list(value.to_bytes(size, "big"))


START_DELAY = 2   # seconds from "ready" until the board's knob or the laser button starts


class ELT:
    """Electrotherapy board, two channels. States: 0 init, 1 ready, 3 running, 4 pause."""
    port, address = 1, 1

    def __init__(self):
        self.ch = [dict(state=0, time=0, intensity=0, start_at=None, hold=False, seq=0, pulse=0)
                   for _ in range(2)]
        self.pcb = list(b"E001\0" b"00000001\0" b"01012020\0")
        self.synchronous = 0

    def read(self, cmd, d):
        if cmd == 0x80: return [1]
        if cmd == 0x84: return self.pcb
        if cmd == 0x86: return be(0x0100, 2) + be(0x0100, 2)
        if cmd == 0xA1: return [0] * 9
        if cmd == 0xA2: return be(self.ch[d[0]]["pulse"], 4)
        if cmd == 0xA0:
            a, b = self.ch
            return ([a["state"] << 4 | b["state"]] + be(a["time"], 2) + be(b["time"], 2)
                    + be(a["intensity"], 2) + be(b["intensity"], 2)
                    + be(a["intensity"], 2) + be(b["intensity"], 2)
                    + be(250, 2) + [0] + be(0, 2) + [0, 0, 0] + [a["seq"], b["seq"], self.synchronous])
        return None

    def write(self, cmd, d):
        if cmd == 0x0C: self.pcb = d
        if cmd == 0x15: self.synchronous = d[0]
        if cmd not in (0x01, 0x04, 0x07, 0x08, 0x0A, 0x0B, 0x13): return
        c = self.ch[d[0]]
        if cmd == 0x01:
            c["seq"], c["pulse"] = d[3], int.from_bytes(bytes(d[6:10]), "big")
        elif cmd == 0x0B:
            c["seq"] = d[3]
        elif cmd == 0x04:
            c["time"] = d[1] << 8 | d[2]
            if c["state"] in (0, 1):
                c["state"], c["start_at"] = 1, time.monotonic() + START_DELAY
        elif cmd == 0x07:
            if c["state"]:
                c.update(state=1, intensity=0, start_at=None)
        elif cmd == 0x0A:
            c.update(state=0, time=0, intensity=0, start_at=None)
        elif cmd == 0x08:
            c["state"] = {3: 4, 4: 3}.get(c["state"], c["state"])
        elif cmd == 0x13:
            c["hold"] = d[1] == 1

    def tick(self, now):
        for c in self.ch:
            if c["state"] == 1 and c["start_at"] and now >= c["start_at"] and c["time"] > 0:
                c.update(state=3, intensity=10, start_at=None)   # the board's own knob stage
            elif c["state"] == 3 and not c["hold"]:
                c["time"] -= 1
                if c["time"] == 0:
                    c.update(state=1, intensity=0)


class US:
    """Ultrasound module. States: 0 init, 1 stopped, 2 running, 4 pause, 5 stopped by Stop."""
    port, address = 2, 2
    HEADS = {"none": 0, "small": 1, "large": 2}   # of output A

    def __init__(self):
        self.state, self.time, self.timer, self.intensity = 0, 0, 1, 0
        self.hw_code, self.head = list(b"U001"), 0

    def read(self, cmd, d):
        if cmd == 128: return [2]
        if cmd == 97: return [1, 0, 0, 0, 3]
        if cmd == 130: return list(b"00000002\0") + self.hw_code + list(b"\0" b"01012020")
        if cmd == 161: return [0, 0]
        if cmd == 160:
            head = attached("head", self.HEADS, "large")
            if head != self.head:
                self.head, head = head, 0   # a changed head is pulled out first
            power = self.intensity if self.state == 2 else 0
            return [self.state, head << 4, self.timer] + be(self.time, 2) + [0, power]
        return None

    def write(self, cmd, d):
        if cmd == 67: self.hw_code = d[:4]
        elif cmd == 4:
            self.timer, self.time = d[0], d[1] << 8 | d[2]
            if self.state == 0: self.state = 1
        elif cmd == 10: self.intensity = d[0]
        elif cmd == 5: self.state = 1
        elif cmd == 6: self.state = 2
        elif cmd == 7 and self.state in (2, 3): self.state = 4
        elif cmd == 8: self.state, self.intensity = 5, 0
        elif cmd == 9: self.state, self.intensity = 1, 0

    def tick(self, now):
        # The timer flag 0 stops the time only on bad contact; this head always has contact.
        if self.state == 2:
            self.time = max(self.time - 1, 0)
            if self.time == 0:
                self.state, self.intensity = 1, 0


class LAS:
    """Laser module with its probe. States: 0 idle, 1 waiting for the button, 2 running."""
    port, address = 3, 3
    PROBES, POWER, EPULSE = {"mono": 5, "quad": 6}, 100, 50

    def __init__(self):
        self.state, self.time, self.energy, self.total = 0, 0, 0, 0
        self.button, self.enabled, self.press_at, self.owner = 0, 1, None, 0
        self.probe = 10   # none

    def read(self, cmd, d):
        if cmd == 0x80: return [3]
        if cmd == 0x86: return be(0x0100, 2)
        if cmd == 0xA1: return [0, 0]
        if cmd == 0xA0:
            probe = attached("probe", self.PROBES, "mono")
            if probe != self.probe:
                self.probe, probe = probe, 10   # a changed probe is pulled out first
            return ([self.state] + be(self.time, 2) + be(self.POWER, 4) + be(self.total, 4)
                    + be(0, 2) + [probe, self.owner, self.button, 0, self.enabled]
                    + be(self.EPULSE, 2))
        return None

    def write(self, cmd, d):
        if cmd == 1:
            self.energy, self.owner = int.from_bytes(bytes(d[4:8]), "big"), d[10]
            if self.state != 2: self.time = self.energy // self.POWER
        elif cmd == 2: self.state, self.press_at = 1, time.monotonic() + START_DELAY
        elif cmd == 3: self.state, self.button, self.press_at = 0, 0, None
        elif cmd == 4: self.total = 0
        elif cmd in (5, 6): self.enabled = cmd - 5

    def tick(self, now):
        if self.state == 1 and self.press_at and now >= self.press_at and self.time > 0 and self.enabled:
            self.state, self.button, self.press_at = 2, 1, None   # the button is pressed
        elif self.state == 2:
            self.time -= 1
            self.total += self.POWER
            if self.time == 0:
                self.state, self.button = 1, 0


def attached(name, codes, default):
    """The module's code of the head or probe named in the file name (stubs/attach)."""
    try:
        with open(name) as f:
            return codes[f.read().strip()]
    except (OSError, KeyError):
        return codes[default]


def answer(module, frame):
    """Returns the reply to one whole frame, or None for a frame the module ignores."""
    addr, cmd, n = frame[0], frame[1], frame[2]
    data = list(frame[3:3 + n])
    if addr != module.address or crc8(frame[:-1]) != frame[-1]:
        return None
    reply = module.read(cmd, data)
    if reply is None:
        module.write(cmd, data)
        reply = []
    msg = bytes([cmd, len(reply)] + reply)
    return msg + bytes([crc8(msg)])


def main():
    modules, links = {}, []
    for module in (ELT(), US(), LAS()):
        master, slave = pty.openpty()
        tty.setraw(slave)
        link = "COM%d" % module.port
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(slave), link)
        links.append(link)
        modules[master] = [module, b"", slave]
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    parent = os.getppid()
    next_tick = time.monotonic() + 1
    try:
        # Ends with the process that started it.
        while os.getppid() == parent:
            ready, _, _ = select.select(list(modules), [], [], max(next_tick - time.monotonic(), 0))
            for fd in ready:
                entry = modules[fd]
                entry[1] += os.read(fd, 256)
                buf = entry[1]
                while len(buf) >= 4 and len(buf) >= buf[2] + 4:
                    frame, buf = buf[:buf[2] + 4], buf[buf[2] + 4:]
                    reply = answer(entry[0], frame)
                    if reply is None:
                        buf = b""   # drop what is pending, as the program does
                    else:
                        os.write(fd, reply)
                entry[1] = buf
            now = time.monotonic()
            if now >= next_tick:
                next_tick += 1
                for entry in modules.values():
                    entry[0].tick(now)
    finally:
        for link in links:
            if os.path.lexists(link):
                os.remove(link)


if __name__ == "__main__":
    main()
