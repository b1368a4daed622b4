/*
 * Base for script wrappers of geometric-model objects, giving subclasses the entity typed as
 * GmObject and scripts a Parents list. Parents switches on the geometry type and wraps each object
 * one level up: curves for a point, surfaces for a simple curve, solids for a surface.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;
using Microsoft.Scripting.Utils;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public abstract class ScriptGmObject : ScriptObject
    {
        protected ScriptGmObject(GmObject gmObject)
            : base(gmObject)
        {
        }

        #region Properties

        protected GmObject Geometry
        {
            get
            {
                return this.Entity as GmObject;
            }
        }

        public PythonList Parents
        {
            get
            {
                // A new list of new wrappers is built on every read, so changing the returned list
                // does not affect the model or later reads.
                PythonList parents = new PythonList();
                switch (this.Geometry.GmObjectType)
                {
                    case GmObjectType.Point:
                        parents.AddRange((this.Entity as GmPoint).ParentCurves.Select(c => new ScriptGmCurve(c)));
                        break;
                    case GmObjectType.Curve:
                        // Only simple curves supply parent surfaces here; any other curve yields
                        // an empty list.
                        if (this.Entity is GmSimpleCurve)
                        {
                            parents.AddRange((this.Entity as GmSimpleCurve).ParentSurfaces.Select(s => new ScriptGmSurface(s)));
                        }
                        break;
                    case GmObjectType.Surface:
                        parents.AddRange((this.Entity as GmSurface).ParentSolids.Select(s => new ScriptGmSolid(s)));
                        break;
                    // Solids and both interface kinds get no parents, so the list stays empty for
                    // them.
                    case GmObjectType.Solid:
                        break;
                    case GmObjectType.Interface2d:
                        break;
                    case GmObjectType.Interface3d:
                        break;
                }
                return parents;
            }
        }

        #endregion
    }
}
