# A layer with a child layer under it, the child moved; for PythonTests.
def make():
    parent = layer.create()
    child = layer.create(parent)
    child.pos(30, 40)
    log("pylayers: %s %s" % (parent.id(), child.id()))
