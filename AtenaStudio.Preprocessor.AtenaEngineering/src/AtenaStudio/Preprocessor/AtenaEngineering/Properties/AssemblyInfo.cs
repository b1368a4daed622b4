using System.Runtime.CompilerServices;

// The pre-processor tests run the import records (internal types) directly.
[assembly: InternalsVisibleTo("AtenaStudio.Preprocessor.UnitTests")]
