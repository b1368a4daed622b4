/*
 * Wraps a macro-element geometric surface and keeps the list of surfaces that lie inside it. The
 * static factory builds the geometry from the outer curves and the internal surfaces, then wraps
 * it and attaches the internal list. The cloning constructor copies that list into a new List, so
 * a clone and its source share the surface objects but not the list.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public sealed class GmMacroElementSurface : GmSurface
    {
        public static GmMacroElementSurface Create(IEnumerable<GmMacroElementCurve> outerCurves, IEnumerable<GmSurface> internalSurfaces)
        {
            var ms = CcMacroElementSurface.Create(outerCurves.Select(c => c.CcMacroElementCurve), internalSurfaces.Select(c => c.CcSurface));
            if (ms is null)
            {
                // When the geometry factory returns null, no wrapper is built and the caller
                // receives null.
                return null;
            }
            var s = new GmMacroElementSurface(ms);
            // Internal surfaces are set here and copied by the cloning constructor; other constructors leave them null.
            s.InternalSurfaces = internalSurfaces.ToList();
            return s;
        }

        public GmMacroElementSurface() { }

        public GmMacroElementSurface(CcMacroElementSurface surface, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(surface, name, stamp, convertBrep) { }

        public GmMacroElementSurface(GmMacroElementSurface surface, CloneTypes cloneType) : base(surface, cloneType)
        {
            // A source whose list is null gives a clone with a null list, not an empty one.
            InternalSurfaces = surface.InternalSurfaces?.ToList();
        }

        public override GmSurface CreateClone(CloneTypes cloneType)
        {
            return new GmMacroElementSurface(this, cloneType);
        }

        public CcMacroElementSurface CcMacroElementSurface => CcGeometry as CcMacroElementSurface;
        public List<GmSurface> InternalSurfaces { get; private set; }

    }
}
