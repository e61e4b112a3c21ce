# A graphic shown red at half blend and one shown then turned off; for VisualTests.
def make():
    shown = graphic.load("ev02")
    shown.on()
    shown.color(1.0, 0.0, 0.0)
    shown.blend(0.5)
    hidden = graphic.load("ev02")
    hidden.on()
    hidden.off()
    log("pygfx: %d %d" % (shown.id(), hidden.id()))
