using System;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Each member is one bit, so options combine with | and are tested by mask, and None (0) means
    /// no option was given. The next free bit is 1 &lt;&lt; 16.
    /// </summary>
    [Flags]
    public enum CommandLineParameters
    {
        None = 0,

        OpenProject = 1 << 0,
        OpenInputFile = 1 << 1,
        Overwrite = 1 << 2,

        DemoMode = 1 << 3,
        CatchFPInstructs = 1 << 4,
        Silent = 1 << 5,

        /// <summary>
        /// Parametr wskazuj¹cy, ¿e nie ma wyœwietlaæ ¿adnego okna dialogowego. Do u¿ycia z przyciskiem runtime z App'a
        /// </summary>
        BatchExecute = 1 << 6,

        /// <summary>
        /// Parametr wskazuj¹cy, ¿e modu³ ma wykonaæ akcjê Execute, a nastêpnie zamkn¹æ AtenaGUI
        /// </summary>
        Execute = 1 << 7,

        /// <summary>
        /// Parametr wskazuj¹cy, ¿e w AtenaGUI bêdzie wyœwietlony tylko ten modu³. Ma te¿ zostaæ otworzony project
        /// </summary>
        Module = 1 << 8,

        /// <summary>
        /// Parametr wskazuj¹cy, ¿e AtenaGUI nale¿y otworzyæ/zapisaæ okna w domyœlnym folderze z dokumentami u¿ytkownika (Important for Azure FS)
        /// </summary>
        DefaultDirectory = 1 << 9,

        GotoPreprocessor = 1 << 10,
        GotoRuntime = 1 << 11,
        GotoPostprocessor = 1 << 12,
        MultiThread = 1 << 13,

        TurboMode = 1 << 14,

        /// <summary>
        /// This is a bit of its own, not OpenProject | OpenInputFile.
        /// </summary>
        OpenProjectOrOpenInputFile = 1 << 15,
    }
}
