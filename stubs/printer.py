#!/usr/bin/env python3
"""Stand-in for a receipt printer on a serial line, for trying PrintModule without a device; it
is not a printer and holds no maker's firmware.

    python3 stubs/printer.py PATH MAKE [--paper-out]

Opens a pseudo-terminal in raw mode, links PATH to its far end, prints each chunk that it
receives as one line of hex and, whenever what it has received ends with a query of MAKE (star,
swecoin, custom, citizen or sysfuture), answers it. Runs until it is ended."""
import os
import pty
import signal
import sys
import tty


def answers(make, paper_out):
    """The queries of MAKE and the replies that the stand-in gives them."""
    if make == 'star':
        return {b'\x1b\x06\x01': bytes([0x23, 0, 0, 0, 0, 0x08 if paper_out else 0, 0, 0, 0]),
                b'\x05': b'\x00'}
    if make == 'swecoin':
        name = b'Swecoin stand-in printer'
        return {b'\x1b\x05c': (len(name) + 2).to_bytes(2, 'big') + name,
                b'\x1b\x05\x06': bytes([0, 0x01 if paper_out else 0])}
    if make == 'custom':
        return {b'\x1d\x49\x01': bytes([93]),
                b'\x10\x04\x14': bytes([0, 0, 0x01 if paper_out else 0, 0, 0, 0])}
    if make == 'citizen':
        return {b'\x1d\x72\x01': bytes([0x0C if paper_out else 0])}
    if make == 'sysfuture':
        return {b'\x1b\x76': bytes([0x04 if paper_out else 0])}
    sys.exit(f'unknown make {make}: star, swecoin, custom, citizen or sysfuture')


def main():
    if len(sys.argv) < 3:
        sys.exit(__doc__)
    path, replies = sys.argv[1], answers(sys.argv[2], '--paper-out' in sys.argv[3:])
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(path):
        os.remove(path)
    os.symlink(os.ttyname(slave), path)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    received = b''
    try:
        while True:
            chunk = os.read(master, 4096)
            print(chunk.hex(' '), flush=True)
            received += chunk
            for query, reply in replies.items():
                if received.endswith(query):
                    os.write(master, reply)
                    received = b''
                    break
    finally:
        os.remove(path)


if __name__ == '__main__':
    main()
