/*
 * Value-type pair of texts, one for solids and one for a vector, set only at construction.
 */
namespace AtenaStudio.Preprocessor.ViewModel;

public struct SolidsVectorItem
{
    public SolidsVectorItem(string solidsText, string vectorText)
    {
        SolidsText = solidsText;
        VectorText = vectorText;
    }

    public string SolidsText { get; private set; }

    public string VectorText { get; private set; }
}
