#!/usr/bin/env python3
"""Stand-in for the touch-sensor test jig (a device, not rebuilt): a pseudo-terminal linked at the path
given on the command line, answering MellaRio's frame protocol ($ CODE DATA #) from its own state."""
import os, pty, select, sys, time, tty

SLOTS = ["0400", "0800", "1000", "2000", "4000", "8000", "0001", "0100", "0200"]  # CH1..CH8, DM


class Jig:
    def __init__(self):
        self.relay = 0x80  # new jig, all relays off
        self.speed, self.addr, self.interval = 400, 0x20, 100
        self.regs = [(i * 29 + 7) & 0xFF for i in range(256)]
        self.streams = set()
        self.start = time.time()

    def touch(self):
        """One channel after another is touched for a second, then none."""
        step = int(time.time() - self.start) % 10
        return 1 << step if step < 8 else 0

    def percent(self, ch, touch):
        """Raw 24-bit value: high on a touched channel, a small negative drift otherwise; DM follows any touch."""
        on = touch != 0 if ch == 8 else touch >> ch & 1
        return (400 + ch * 10 if on else -(ch + 1) - int(time.time() * 10) % 5) & 0xFFFFFF

    def mfm(self, no, ch, touch):
        """MFM number no of channel ch in the jig's packing of sense and reference."""
        on = (touch >> ch & 1) if ch < 8 else int(touch != 0)
        sense, ref = 1000 + 300 * on + no * 10 + ch, (no * 40 - 200 + 100 * on) & 0xFFFF
        b = [ref >> 2 & 0xFF, (ref & 3) << 6 | sense >> 8 & 0x3F, sense & 0xFF, ref >> 10 & 0x3F]
        return "".join("%02X" % x for x in b)

    def answer(self, code, data):
        regs = self.regs
        if code in ("0780", "0790", "0791", "0792"):
            (self.streams.add if data == "01" else self.streams.discard)(code)
        elif code in ("0781", "0782"):
            a, n = (int(data[:2], 16), int(data[2:4], 16)) if code == "0781" else (0, 16)
            if n == 0 or a + n > 256:
                return [code + ("00" if n == 0 else "FF")]
            return [code + "%02X" % n + "".join("%02X%02X" % (i, regs[i]) for i in range(a, a + n))]
        elif code == "0783":
            return [code + data[:2] + "%02X" % regs[int(data[:2], 16)]]
        elif code in ("07A1", "07A2"):
            a, v = int(data[:2], 16), int(data[2:4], 16)
            regs[a] = v
            return [code + ("S" if regs[a] == v else "F") + data[:4] + "%02X" % regs[a] if code == "07A1" else code]
        elif code in ("0801", "0802"):
            if code == "0802":
                self.relay = self.relay & 0x80 | int(data, 16) & 0x0F
            return ["0801%02X" % self.relay]
        elif code == "0803":
            return [code + "V1.05" + "20240315" + "MTS-A8"]
        elif code == "0804":
            return [code + "ADLib 2.3.1"]
        elif code in ("0805", "0806"):
            self.speed = int(data, 16) if code == "0806" else self.speed
            return [code + "%04X" % self.speed]
        elif code in ("0807", "0808"):
            self.addr = int(data, 16) if code == "0808" else self.addr
            return [code + "%02X" % self.addr]
        elif code in ("0901", "0902"):
            self.interval = max(10, int(data, 16)) if code == "0902" else self.interval
            return [code + "%04X" % self.interval]
        return []

    def stream(self):
        touch, out = self.touch(), []
        if "0791" in self.streams:
            out.append("0791%02X" % touch)
        if "0780" in self.streams:
            out += ["0780" + SLOTS[ch] + "%06X" % self.percent(ch, touch) for ch in range(9)]
        if "0792" in self.streams:
            out.append("0792" + SLOTS[0] + "%06X" % self.percent(0, touch))
        if "0790" in self.streams:
            out += ["0790%02X" % no + "".join(self.mfm(no, ch, touch) for ch in range(9)) for no in range(1, 14)]
        return out


def main(link):
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    print("jig stand-in on", link, flush=True)
    jig, buf, due = Jig(), "", time.time()
    while True:
        if select.select([master], [], [], max(0, due - time.time()))[0]:
            buf += os.read(master, 4096).decode("ascii", "replace")
            while "#" in buf:
                frame, buf = buf.split("#", 1)
                frame = frame[frame.rfind("$") + 1:]
                try:
                    replies = jig.answer(frame[:4].upper(), frame[4:])
                except (ValueError, IndexError):
                    replies = []
                os.write(master, "".join("$%s#" % r for r in replies).encode())
        if time.time() >= due:
            os.write(master, "".join("$%s#" % r for r in jig.stream()).encode())
            due = time.time() + jig.interval / 1000.0


if __name__ == "__main__":
    main(sys.argv[1])
