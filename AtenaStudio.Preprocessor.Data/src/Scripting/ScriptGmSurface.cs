/*
 * Exposes a surface to scripts. The constructor copies the outer boundary's edges into
 * ScriptGmCurve wrappers, their orientation flags into a parallel PythonList, and the edge count,
 * so these three stay as they were at creation. Area, HasHoleSurfaces and GetHoleSurface read the
 * model on each call. GetHoleSurface logs an error and returns null for a surface without holes or
 * an index outside 0 to count minus one. ToString adds edge orientations, parent solids and area
 * to the base Id and Name lines.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmSurface : ScriptGmObject
    {
        public ScriptGmSurface(GmSurface surface)
            : base(surface)
        {
            this.Edges = new PythonList();
            // The foreach casts each boundary edge to GmSimpleCurve, so the boundary is expected
            // to hold only simple curves.
            foreach (GmSimpleCurve edge in surface.OuterBoundary.Edges)
            {
                this.Edges.Add(new ScriptGmCurve(edge));
            }
            // Filled in the same boundary order as Edges, so index i of both lists describes the
            // same edge.
            this.EdgesOrientations = new PythonList();
            foreach (bool eo in surface.OuterBoundary.EdgesOrientations)
            {
                this.EdgesOrientations.Add(eo);
            }
            // Stored once, like the two lists above, so it reflects the boundary when this wrapper
            // was created.
            this.EdgesCount = surface.OuterBoundary.Edges.Count;
        }

        #region Properties

        private GmSurface Surface
        {
            get
            {
                return this.Entity as GmSurface;
            }
        }

        /// <summary>
        /// Read from the model on every access, so it follows later geometry changes, unlike Edges.
        /// </summary>
        public double Area
        {
            get
            {
                return this.Surface.Area;
            }
        }

        public bool HasHoleSurfaces
        {
            get
            {
                return this.Surface.HasHoleSurfaces;
            }
        }

        public PythonList Edges
        {
            get;
            private set;
        }

        public int EdgesCount
        {
            get;
            private set;
        }

        public PythonList EdgesOrientations
        {
            get;
            private set;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Example: with 2 hole surfaces, index -1 or 2 logs the range message with upper bound 1
        /// and returns null, while index 1 returns a new wrapper of the second hole surface.
        /// </summary>
        public ScriptGmSurface GetHoleSurface(int index)
        {
            if (!this.HasHoleSurfaces)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} doesn't have hole surfaces.", this.Surface.Id));
                return null;
            }
            else if (index < 0 || index >= this.Surface.HoleSurfaces.Count())
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Index of a hole surface: {0} is out of range (0; {1}>", index, this.Surface.HoleSurfaces.Count() - 1));
                return null;
            }
            else
            {
                return new ScriptGmSurface(this.Surface.HoleSurfaces.ElementAt(index));
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Surface:");
            builder.Append(base.ToString());
            builder.FormatAppendLine("Edges + orient {0}", this.Surface.OuterBoundary.EdgesOrientationsText);
            // For a surface the base class fills Parents with the solids that contain it, so this
            // line prints their count and Ids.
            builder.FormatAppendLine("Parents ({0}): {1}", this.Parents.Count, this.Parents.OfType<ScriptGmObject>().Select(s => s.Id).ToArray().ToStringSeparatedByComma());
            builder.FormatAppendLine("Area: {0}", this.Area);
            return builder.ToString();
        }

        #endregion
    }
}
