# Run by ScriptManager.Initialize at start, in the scope shared by every script: the names the
# material templates' scripts use. The material a template script works on is
# ActiveState.TemplatedObject; UnitsConverter converts its values to the units of the solver input.
from AtenaStudio.Preprocessor.Settings import ActiveState
from AtenaStudio.Preprocessor.Common import UnitsConverter
