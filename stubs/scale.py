#!/usr/bin/env python3
"""Stand-in for a serial scale (a device, not rebuilt): it sits on one end of a pty pair (made with socat) and, for
each "W" it reads, answers one weight frame: STX, the weight, ETX. The weights are taken from the command line in
turn, starting again after the last. Standard library only.

    python3 scale.py /path/to/device-end 12.50 0.75
"""
import itertools, os, sys, tty

STX, ETX = b"\x02", b"\x03"


def main():
    device, weights = sys.argv[1], itertools.cycle(sys.argv[2:] or ["0"])
    fd = os.open(device, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    while True:
        data = os.read(fd, 64)
        if not data:
            break
        for _ in range(data.count(b"W")):
            os.write(fd, STX + next(weights).encode("ascii") + ETX)


if __name__ == "__main__":
    main()
