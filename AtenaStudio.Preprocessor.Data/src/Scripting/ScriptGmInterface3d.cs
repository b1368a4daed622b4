/*
 * Wraps a 3D interface between two surfaces for scripts. The constructor and SwapSurfaces both
 * call initializeProperties, which stores new ScriptGmSurface wrappers for the two surfaces and
 * copies their orientation flags. The public properties hold these stored values rather than
 * reading the model, so they match the underlying interface only as of the last of those calls.
 * ToString lists each surface Id with its orientation printed as 1 or 0.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmInterface3d : ScriptGmObject
    {
        public ScriptGmInterface3d(GmInterface3d interface3d)
            : base(interface3d)
        {
            this.initializeProperties();
        }

        #region Properties

        private GmInterface3d Interface3d
        {
            get
            {
                return this.Entity as GmInterface3d;
            }
        }

        public ScriptGmSurface FirstSurface
        {
            get;
            private set;
        }

        public ScriptGmSurface SecondSurface
        {
            get;
            private set;
        }

        public bool FirstSurfaceOrientation
        {
            get;
            private set;
        }

        public bool SecondSurfaceOrientation
        {
            get;
            private set;
        }

        #endregion

        #region Functions

        public void SwapSurfaces()
        {
            // The swap is made on the model object with a null argument, which leaves the stored
            // wrappers and flags out of date; that is why the next line rebuilds them.
            this.Interface3d.SwapSurfaces(null);
            this.initializeProperties();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Must run after every change to the underlying interface, because the four properties are
        /// stored values, not pass-throughs to the model.
        /// </summary>
        private void initializeProperties()
        {
            this.FirstSurface = new ScriptGmSurface(this.Interface3d.FirstSurface);
            this.SecondSurface = new ScriptGmSurface(this.Interface3d.SecondSurface);
            this.FirstSurfaceOrientation = this.Interface3d.FirstSurfaceOrientation;
            this.SecondSurfaceOrientation = this.Interface3d.SecondSurfaceOrientation;
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Interface 3d:");
            builder.Append(base.ToString());
            // Example: a first surface with Id 7 and orientation true prints as "First surface +
            // orient: 7-1".
            builder.FormatAppendLine("First surface + orient: {0}-{1}", this.FirstSurface.Id, this.FirstSurfaceOrientation ? "1" : "0");
            builder.FormatAppendLine("Second surface + orient: {0}-{1}", this.SecondSurface.Id, this.SecondSurfaceOrientation ? "1" : "0");
            return builder.ToString();
        }

        #endregion
    }
}
