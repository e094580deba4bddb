# A robot program: connects, asks for the robot count (SIMGetRobotCount) and ends on the reply.
import os, socket, struct
s = socket.create_connection((os.environ.get("EYESIM_BIND", "127.0.0.1"), 34721), timeout=20)
s.sendall(struct.pack(">BIc", 1, 1, b"5"))
received = b""
while len(received) < 10 + 9:
    chunk = s.recv(64)
    if not chunk:
        break
    received += chunk
