/*
 * Tag kinds declared at namespace level. Code inside GidMaterialImporterOld resolves ValueType to
 * its own nested enum, not to this one.
 */
namespace AtenaStudio.Preprocessor.Gid
{
    public enum ValueType
    {
        NumberAndName,
        Question,
        EndMaterial,
        EndProblemData,
        EndIntervalData,
        EndCondition,
        Value,
        Book,
        Help,
        Title,
        Dependencies,
        Image,
        None
    }
}
