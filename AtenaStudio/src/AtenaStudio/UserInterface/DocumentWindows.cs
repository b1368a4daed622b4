/*
 * Names the kinds of document window, from input and structure views to several diagrams.
 */
namespace AtenaStudio.UserInterface
{
    public enum DocumentWindows
    {
        Input,
        Structure,
        GeneralDiagram,
        IterationConvergenceDiagram,
        StepConvergenceDiagram,
        ConvergenceSummaryDiagram,
        LDDiagram,
        Start,
    }
}
