# Run by ScriptManager.Initialize at start, in the scope shared by every script. A material is
# written to the solver input by its template's InputPython (Material.InpString), which sets the
# material's InputResult; the materials shipped in Templates/Materials need no shared helper here.
