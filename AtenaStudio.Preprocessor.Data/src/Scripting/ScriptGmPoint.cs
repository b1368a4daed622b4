/*
 * Exposes a geometric point to scripts. It forwards X, Y and Z from the point's Location and
 * prints them together with the Ids of the point's parent curves.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmPoint : ScriptGmObject
    {
        public ScriptGmPoint(GmPoint point)
            : base(point)
        {
        }

        #region Properties

        private GmPoint Point
        {
            get
            {
                return this.Entity as GmPoint;
            }
        }

        public double X
        {
            get
            {
                return this.Point.Location.X;
            }
        }

        public double Y
        {
            get
            {
                return this.Point.Location.Y;
            }
        }

        public double Z
        {
            get
            {
                return this.Point.Location.Z;
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Point:");
            builder.Append(base.ToString());
            // Z is appended only when the project space type is Atena3D; for example, a point at
            // 1, 2, 3 prints "Location: 1, 2, 3" in that space and "Location: 1, 2" otherwise.
            builder.FormatAppendLine("Location: {0}, {1}{2}", this.X, this.Y, ProjectSettings.Instance.SpaceType == SpaceType.Atena3D ? string.Format(", {0}", this.Z) : string.Empty);
            // Parents is computed on each read, so this line builds it twice, once for the count
            // and once for the Ids. OfType turns the untyped PythonList back into wrappers.
            builder.FormatAppendLine("Parents ({0}): {1}", this.Parents.Count, this.Parents.OfType<ScriptGmObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            return builder.ToString();
        }

        #endregion
    }
}
