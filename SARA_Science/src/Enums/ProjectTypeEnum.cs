/*
 * Four analysis kinds of a project; each description holds a distinct text name for that kind.
 */
using System.ComponentModel;

namespace SARA_Science.Enums
{
    public enum ProjectTypeEnum {
        [Description("CCStructures")]
        Statics,
        [Description("CCStructuresDynamic")]
        Dynamics,
        [Description("CCStructuresTransport")]
        Transport,
        [Description("CCStructuresCreep")]
        Creep
    }
}
