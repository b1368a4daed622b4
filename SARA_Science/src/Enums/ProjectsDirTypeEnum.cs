/*
 * Whether a projects directory path is relative or absolute; numbering starts at one, so zero
 * names no member.
 */
namespace SARA_Science.Enums
{
    public enum ProjectsDirTypeEnum {
        PathRelative=1,
        PathAbsolute=2
    }
}
