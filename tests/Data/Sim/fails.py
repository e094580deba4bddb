# A robot program that fails before it connects.
raise SystemExit(3)
