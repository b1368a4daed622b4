namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// A value offered in a template cell or list; Name is what the list shows.
    /// </summary>
    public interface ITemplateCellValue<out T>
    {
        string Name { get; }
    }
}
