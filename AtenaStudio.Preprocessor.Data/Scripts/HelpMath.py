# Run by ScriptManager.Initialize at start, in the scope shared by every script: the math functions
# that global-parameter expressions call by their bare names (ExpressionObject does not take "cos"
# and "sin" for parameter names).
from math import cos, sin
