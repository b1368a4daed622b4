/*
 * Gives scripts read-only access to the current project's analysis type and space type as the
 * names of their values; any other member name fails the lookup.
 */
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Dynamic;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ProjectProxy : DynamicObject
    {
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;

            switch (binder.Name)
            {
                case "Analysis":
                    result = PreProject.Instance.AnalysisType.ToString();

                    return true;

                case "Space":
                    result = PreProject.Instance.SpaceType.ToString();

                    return true;

                default:
                    // Returning false lets the dynamic binder report the unknown member.
                    return false;
            }
        }
    }
}
