#!/usr/bin/env python3
"""Stands in for the device's three treatment modules on their serial ports: electrotherapy
(COM1, address 1), ultrasound (COM2, address 2) and laser (COM3, address 3).

Run it in the program's working directory: it links COM1..COM3 there to pseudo-terminals
(Mono opens port "COMn" as the file COMn) and answers each frame
[address][command][n][n data bytes][crc] with one write of [command][len][data][crc], the CRC
being the program's plain CRC-8 (polynomial 0x07). A frame with a wrong address or CRC gets no
answer. Write commands are acknowledged as [command, 0, crc]. Treatments run as the modules
would run them: the electrotherapy board takes a channel's knob (the files that stubs/knob
writes) and starts when its intensity first rises above 0, the laser button is pressed a moment
after the program arms it; the time counts down each second. Stops with
Ctrl-C or SIGTERM, or when the process that started it ends, and removes its links.

The ultrasound head on output A and the laser probe are the ones that stubs/attach keeps in the
files head and probe of the working directory (a large head and the mono probe without them); the
head loses its contact while the file contact holds 0 (stubs/contact).
"""
import os, pty, select, signal, sys, time, tty
import xml.etree.ElementTree as ET


def crc8(data, crc=0):
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = ((crc << 1) ^ 0x07) & 0xFF if crc & 0x80 else (crc << 1) & 0xFF
    return crc


def be(value, size):
    return list(value.to_bytes(size, "big"))


START_DELAY = 2   # seconds from "armed" until the laser button is pressed
TIME_PARAMETERS = (6, 7, 8, 1028)


def knob_position(channel, position=0):
    """The position that stubs/knob keeps in the file knobA or knobB; the one given while the file
    is missing or being written."""
    try:
        with open("knob" + "AB"[channel]) as f:
            return int(f.read())
    except (OSError, ValueError):
        return position


def program_steps(number):
    """The steps (therapy, time in s) of a factory program, as the board keeps them: read from the
    program's data files in Datafiles/ of the working directory."""
    try:
        programs = ET.parse("Datafiles/Programs.xml").getroot()
        positions = ET.parse("Datafiles/ParameterPositions.xml").getroot()
    except (OSError, ET.ParseError):
        return []
    steps = []
    for row in programs.iter("Sequence"):
        if int(row.findtext("ProgramID")) == number:
            ther = int(row.findtext("Ther"))
            pars = [int(p.findtext("ParNr")) for p in positions.iter("Positions") if int(p.findtext("TherID")) == ther]
            times = [int(row.findtext("P%d" % (k + 1)) or 0) for k, nr in enumerate(pars) if nr in TIME_PARAMETERS]
            steps.append((ther, times[0] if times else 0))
    return steps


def maximum_intensity(ther):
    """The highest set intensity of a therapy, in the program's units (the full intensity bar)."""
    for limit, therapies in ((10000, (36, 37, 48, 59)), (5000, (38, 39, 60)), (400, (27,)),
                             (1200, (6, 7, 8, 9, 10, 13, 14, 34, 42, 43, 44, 45, 46)),
                             (1000, (15, 16, 17, 23, 24, 25, 26, 41, 58))):
        if ther in therapies:
            return limit
    return 800


class ELT:
    """Electrotherapy board, two channels. States: 0 init, 1 ready, 3 running, 4 pause.

    The board takes each channel's knob unless the program turned it off (ELT_ROTARY): each
    step changes the set intensity within the program's maximum, and a ready treatment starts when
    the intensity first rises above 0. The board runs the steps of its factory programs, reports
    the NMES phase (1 ramp up, 2 on, 3 ramp down, 4 off; 0 while not running) from the times it was
    sent, turns the rotation angle from the rotation parameters it was sent, flips bit 3 of its
    data on each pulse (an NMES contraction, else each second), and steps the S-D curve's pulse
    time at each Confirm. With the synchronous flag channel B, and with a program set to
    synchronous or alternating channels its other output, runs on the leading channel's program
    and time; its own knob sets its intensity while the lead runs."""
    port, address = 1, 1
    SD_PULSE_TIMES = [10, 20, 50, 100, 200, 300, 500, 700, 1000, 2000, 5000, 10000, 20000, 50000,
                      100000, 200000, 500000, 1000000]   # microseconds, the S-D curve's 18 points

    def __init__(self):
        self.ch = [dict(state=0, time=0, set=0, intensity=0, hold=False, seq=0, steps=[], rotary=True,
                        knob=knob_position(i), pulse=0, sd=0, nmes=[0] * 4, phase=0, tenths=0, data=0,
                        paired=0)   # 1 alternating, 2 synchronous channels
                   for i in range(2)]
        self.pcb = list(b"E001\0" b"00000001\0" b"01012020\0")
        self.synchronous, self.rotation, self.turned = 0, None, 0.0

    def pair(self):
        """The leading channel and the output that runs on its program, or (None, None)."""
        a, b = self.ch
        return (a, b) if self.synchronous or a["paired"] else (b, a) if b["paired"] else (None, None)

    def unpair(self, c, paired=0):
        """A program that leaves synchronous or alternating channels ends its other output."""
        if c["paired"] and not paired: self.ch[1 - self.ch.index(c)].update(state=0, time=0, intensity=0)
        c["paired"] = paired

    def therapy(self, c):
        return c["steps"][c["seq"] - 1][0] if 0 < c["seq"] <= len(c["steps"]) else 0

    def read(self, cmd, d):
        if cmd == 0x80: return [1]
        if cmd == 0x84: return self.pcb
        if cmd == 0x86: return be(0x0100, 2) + be(0x0100, 2)
        if cmd == 0xA1: return [0] * 9
        if cmd == 0xA2:
            c = self.ch[d[0]]
            return be(self.SD_PULSE_TIMES[c["sd"] % 18] if self.therapy(c) == 30 else c["pulse"], 4)
        if cmd == 0xA0:
            a, b = self.ch
            actual = [c["intensity"] if c["state"] == 3 else 0 for c in self.ch]
            angle = self.rotation[2] + self.turned if self.rotation else 0
            return ([a["state"] << 4 | b["state"]] + be(a["time"], 2) + be(b["time"], 2)
                    + be(a["intensity"], 2) + be(b["intensity"], 2) + be(actual[0], 2) + be(actual[1], 2)
                    + be(250, 2) + [a["data"] << 4 | b["data"]] + be(int(angle) % 360, 2)
                    + [a["phase"], b["phase"], 0] + [a["seq"], b["seq"], self.synchronous])
        return None

    def write(self, cmd, d):
        if cmd == 0x15: self.synchronous = d[0]
        if cmd not in (0x01, 0x02, 0x03, 0x04, 0x07, 0x08, 0x0A, 0x0B, 0x10, 0x11, 0x13): return
        c = self.ch[d[0]]
        if cmd == 0x08 and c is self.pair()[1]: c = self.pair()[0]   # it pauses with its lead
        if cmd == 0x0B:   # a new program: the channel's last one ends
            self.unpair(c)
            c.update(state=0, time=0, intensity=0, seq=d[3], steps=program_steps(d[1] << 8 | d[2]), sd=0)
        elif cmd == 0x01:
            self.unpair(c, 2 if d[48] & 0x20 else 1 if d[48] & 0x08 else 0)
            c["seq"], c["pulse"] = d[3], int.from_bytes(bytes(d[6:10]), "big")
            c["nmes"] = [int.from_bytes(bytes(d[i:i + 2]), "big") for i in (32, 36, 34, 38)]
        elif cmd == 0x03:
            value = int.from_bytes(bytes(d[3:3 + d[2]]), "big")
            if d[1] == 2: c["pulse"] = value
            if d[1] == 22: self.unpair(c, value)   # 0 neither, 1 alternating, 2 synchronous
            # up (12), down (13), on (14) and off (15) time: the NMES phases 1, 3, 2 and 4
            if 12 <= d[1] <= 15: c["nmes"][(0, 2, 1, 3)[d[1] - 12]] = value
        elif cmd == 0x02:
            self.rotation = (d[0], d[1], d[3] << 8 | d[4])   # channel, seconds a turn, start angle
            self.turned = 0.0
        elif cmd == 0x04:
            c["time"] = c["set"] = d[1] << 8 | d[2]
            if c["state"] in (0, 1): c["state"] = 1
        elif cmd == 0x07:
            if c["state"]: c.update(state=1, intensity=0)
        elif cmd == 0x0A:
            self.unpair(c)
            c.update(state=0, time=0, intensity=0)
        elif cmd == 0x08:
            c["state"] = {3: 4, 4: 3}.get(c["state"], c["state"])
        elif cmd == 0x10:
            c["rotary"] = d[1] == 1
        elif cmd == 0x11:
            c["sd"] += 1
        elif cmd == 0x13:
            c["hold"] = d[1] == 1

    def poll(self):
        """Every tenth of a second: the knobs, the NMES phases and the rotation."""
        lead, follower = self.pair()
        for i, c in enumerate(self.ch):
            knob = knob_position(i, c["knob"])
            if c is follower:
                c.update({k: lead[k] for k in ("state", "time", "seq", "steps", "nmes")})
                # alternating: its contraction starts as the lead's rest does
                c["tenths"] = lead["tenths"] + (sum(lead["nmes"][:3]) if lead["paired"] == 1 else 0)
                if c["state"] not in (3, 4): c["intensity"] = 0
            if c["rotary"] and c["state"] in ((3,) if c is follower else (1, 3)):
                limit = maximum_intensity(self.therapy(c))
                c["intensity"] = max(0, min(limit, c["intensity"] + knob - c["knob"]))
                if c["state"] == 1 and c["intensity"] > 0 and c["set"] > 0:
                    if not c["time"]:
                        c.update(time=c["set"], seq=1)   # the program once more, after its end
                    c.update(state=3, tenths=0)
            c["knob"] = knob
            phase = 0
            if c["state"] == 3 and sum(c["nmes"]):
                at = c["tenths"] % sum(c["nmes"])
                phase = next(k + 1 for k in range(4) if at < sum(c["nmes"][:k + 1]))
                c["tenths"] += 1
                if phase == 1 and c["phase"] != 1: c["data"] ^= 8
            c["phase"] = phase
        if self.rotation and self.rotation[1] and self.ch[self.rotation[0]]["state"] == 3:
            self.turned += 36.0 / self.rotation[1]

    def tick(self, now):
        for c in self.ch:
            if c["state"] == 3 and not c["hold"]:
                if not sum(c["nmes"]): c["data"] ^= 8
                if c is self.pair()[1]: continue   # its time is the lead's
                c["time"] -= 1
                if c["time"] <= 0 and c["seq"] < len(c["steps"]):
                    c["seq"] += 1   # the program's next step
                    c["time"] = c["steps"][c["seq"] - 1][1]
                elif c["time"] <= 0:
                    c.update(state=1, time=0, intensity=0)


class US:
    """Ultrasound module. States: 0 init, 1 stopped, 2 running, 4 pause, 5 stopped by Stop. A start
    after the end runs the set time once more."""
    port, address = 2, 2
    HEADS = {"none": 0, "small": 1, "large": 2}   # of output A

    def __init__(self):
        self.state, self.time, self.set, self.timer, self.intensity = 0, 0, 0, 1, 0
        self.head = 0

    def read(self, cmd, d):
        if cmd == 128: return [2]
        if cmd == 97: return [1, 0, 0, 0, 3]
        if cmd == 130: return list(b"00000002\0" b"U001\0" b"01012020")
        if cmd == 161: return [0, 0]
        if cmd == 160:
            head = attached("head", self.HEADS, "large")
            if head != self.head:
                self.head, head = head, 0   # a changed head is pulled out first
            power = self.intensity if self.state == 2 else 0
            return [self.state, head << 4, self.timer] + be(self.time, 2) + [0, power]
        return None

    def write(self, cmd, d):
        if cmd == 4:
            self.timer, self.time = d[0], d[1] << 8 | d[2]
            self.set = self.time
            if self.state == 0: self.state = 1
        elif cmd == 10: self.intensity = d[0]
        elif cmd == 5: self.state = 1
        elif cmd == 6: self.state, self.time = 2, self.time or self.set
        elif cmd == 7 and self.state in (2, 3): self.state = 4
        elif cmd == 8: self.state, self.intensity = 5, 0
        elif cmd == 9: self.state, self.intensity = 1, 0

    def tick(self, now):
        # A running head loses its contact (state 3) while the file contact of the working
        # directory holds 0 (stubs/contact); the timer flag 0 stops the time only then.
        if self.state in (2, 3):
            lost = os.path.exists("contact") and open("contact").read().strip() == "0"
            self.state = 3 if lost else 2
        if self.state == 2 or self.state == 3 and self.timer:
            self.time = max(self.time - 1, 0)
            if self.time == 0:
                self.state, self.intensity = 1, 0


class LAS:
    """Laser module with its probe. States: 0 idle, 1 waiting for the button, 2 running."""
    port, address = 3, 3
    PROBES, POWER, EPULSE = {"mono": 5, "quad": 6}, 100, 50

    def __init__(self):
        self.state, self.time, self.energy, self.total = 0, 0, 0, 0
        self.button, self.press_at, self.owner = 0, None, 0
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
                    + be(0, 2) + [probe, self.owner, self.button, 0, 1]
                    + be(self.EPULSE, 2))
        return None

    def write(self, cmd, d):
        if cmd == 1:
            self.energy, self.owner = int.from_bytes(bytes(d[4:8]), "big"), d[10]
            if self.state != 2: self.time = self.energy // self.POWER
        elif cmd == 2: self.state, self.press_at = 1, time.monotonic() + START_DELAY
        elif cmd == 3: self.state, self.button, self.press_at = 0, 0, None
        elif cmd == 4: self.total = 0

    def tick(self, now):
        if self.state == 1 and self.press_at and now >= self.press_at and self.time > 0:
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
    next_poll, polls = time.monotonic() + 0.1, 0
    try:
        # Ends with the process that started it.
        while os.getppid() == parent:
            ready, _, _ = select.select(list(modules), [], [], max(next_poll - time.monotonic(), 0))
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
            if now >= next_poll:
                next_poll, polls = next_poll + 0.1, polls + 1
                for entry in modules.values():
                    if hasattr(entry[0], "poll"):
                        entry[0].poll()
                    if polls % 10 == 0:
                        entry[0].tick(now)
    finally:
        for link in links:
            if os.path.lexists(link):
                os.remove(link)


if __name__ == "__main__":
    main()
