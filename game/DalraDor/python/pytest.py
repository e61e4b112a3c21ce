# Shows ev01 as cg 1, moves it from -200 0 to 0 0 and fades it in over 1000 ms,
# then logs. A scene runs it through PythonManager.Run("pytest", "test").

def test():
    cg.load(1, "ev01")
    cg.position(1, -200, 0)
    cg.motion(1, "move 1000 0 0")
    cg.motion(1, "fade 1000 0 255")
    log("pytest: cg 1 ev01 moves to 0 0 and fades in")
