/*
 * Exposes a solid to scripts. The constructor copies the outer boundary's faces into
 * ScriptGmSurface wrappers, their orientation flags into a parallel list, and the face count, so
 * these three are fixed at creation. HasHoleSolids and GetHoleSolid read the model on each call.
 * GetHoleSolid reports a bad request through the message logging center and returns null instead
 * of throwing.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmSolid : ScriptGmObject
    {
        public ScriptGmSolid(GmSolid solid)
            : base(solid)
        {
            // Faces and FaceOrientations are filled in boundary order, so the orientation at index
            // i belongs to the face at index i.
            this.Faces = new PythonList();
            foreach (GmSurface face in solid.OuterBoundary.Faces)
            {
                this.Faces.Add(new ScriptGmSurface(face));
            }
            this.FaceOrientations = new PythonList();
            foreach (bool fo in solid.OuterBoundary.FacesOrientations)
            {
                this.FaceOrientations.Add(fo);
            }
            // Stored once, so it describes the boundary as it was when this wrapper was created.
            this.FacesCount = solid.OuterBoundary.Faces.Count;
        }

        #region Properties

        private GmSolid Solid
        {
            get
            {
                return this.Entity as GmSolid;
            }
        }

        public bool HasHoleSolids
        {
            get
            {
                return this.Solid.HasHoleSolids;
            }
        }

        public PythonList Faces
        {
            get;
            private set;
        }

        public int FacesCount
        {
            get;
            private set;
        }

        public PythonList FaceOrientations
        {
            get;
            private set;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Example: with 3 hole solids, index 3 logs "out of range &lt;0; 2&gt;" and returns null,
        /// while index 0 returns a new wrapper of the first hole solid; a solid with no holes logs
        /// a different message for any index.
        /// </summary>
        public ScriptGmSolid GetHoleSolid(int index)
        {
            if (!this.HasHoleSolids)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Solid {0} doesn't have hole solids.", this.Solid.Id));
                return null;
            }
            else if (index < 0 || index >= this.Solid.HoleSolids.Count())
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Index of a hole solid: {0} is out of range <0; {1}>", index, this.Solid.HoleSolids.Count() - 1));
                return null;
            }
            else
            {
                return new ScriptGmSolid(this.Solid.HoleSolids.ElementAt(index));
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Solid:");
            builder.Append(base.ToString());
            // Uses the boundary's own orientation text from the model, not the FaceOrientations
            // list copied in the constructor.
            builder.FormatAppendLine("Faces + orient {0}", this.Solid.OuterBoundary.FacesOrientationsText);
            return builder.ToString();
        }

        #endregion
    }
}
