using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class Preprocessor Solid Boundary type <see cref="GmSolidBoundary"/>.
    /// </summary>
    public sealed class GmSolidBoundary : Base.ObservableObject
    {
        /// <summary>
        /// Parent solid link
        /// </summary>
        private GmSolid _parentSolid;
        /// <summary>
        /// Surfaces on boundary link
        /// </summary>
        private List<GmSurface> _faces;

        #region // Constructors

        /// <summary>
        /// Constructor of <see cref="GmSolidBoundary"/>.
        /// </summary>
        /// <param name="boundary">Geometrical solid boundary to create preprocessor solid boundary.</param>
        /// <param name="parentSolid">Preprocessor solid.</param>
        public GmSolidBoundary(CcSolidBoundary boundary, GmSolid parentSolid)
        {
            // The geometric boundary is stored before links are loaded, because
            // LoadLinksFromCcGeometry reads its face ids.
            CcSolidBoundary = boundary;
            _parentSolid = parentSolid;
            // If any face id is not found among the shared surfaces, the face list stays unset and
            // Faces returns null.
            LoadLinksFromCcGeometry();
        }
        #endregion

        #region // Public Methods

        /// <summary>
        /// Replaces the surface in this solid boundary with another surface, updating the underlying geometry and links.
        /// </summary>
        /// <remarks>This method updates the parent solid boundary, faces collection, and orientations to
        /// reflect the replacement. Use this method when you need to swap one surface for another while preserving the
        /// parent-child relationship and updating related collections as needed.</remarks>
        /// <typeparam name="T">The type of the surface to be replaced and the replacement surface. Must inherit from <see cref="GmSurface"/>.</typeparam>
        /// <param name="oldSurface">The surface instance to be replaced. Cannot be null.</param>
        /// <param name="newSurface">The new surface instance that will replace the old surface. Cannot be null.</param>
        /// <param name="stamp">An optional command stamp used to record the replacement operation for undo/redo purposes.</param>
        public void ReplaceSurface<T>(T oldSurface, T newSurface, CommandStamp stamp = null) where T : GmSurface
        {
            // The parent solid is detached from the old surface and attached to the new one before
            // the boundary is rebuilt, and this link change is undone when analysis later
            // fails.
            oldSurface.RemoveParentSolid(_parentSolid, stamp);
            newSurface.AddParentSolid(_parentSolid, stamp);

            // The new surface takes the old surface's slot, so face order is kept. An old surface
            // that is not in the list gives index -1, and RemoveAt then throws.
            var ind = _faces.IndexOf(oldSurface);
            _faces.RemoveAt(ind);
            _faces.Insert(ind, newSurface);

            // The edited face list is checked as a closed boundary before the geometric boundary
            // is touched.
            var boundaryAnalyzer = new CcSolidAnalyzer();
            boundaryAnalyzer.AnalyzeSurfaces(_faces.Select(s => s.CcSurface));
            // On failure the old surface and its parent link are restored, so the face list
            // matches the geometric boundary again.
            if (!boundaryAnalyzer.Succeeded)
            {
                newSurface.RemoveParentSolid(_parentSolid, stamp);
                oldSurface.AddParentSolid(_parentSolid, stamp);
                _faces[ind] = oldSurface;
                return;
            }

            // Faces and orientations are cleared and refilled together, so each orientation stays
            // paired with the face at the same index.
            CcSolidBoundary.Faces.Clear();
            CcSolidBoundary.FacesOrientations.Clear();
            var ccNewBoundary = boundaryAnalyzer.CreateBoundary();
            CcSolidBoundary.Faces.AddRange(ccNewBoundary.Faces);
            CcSolidBoundary.FacesOrientations.AddRange(ccNewBoundary.FacesOrientations);
            // Links are reloaded because the analyzer may reorder faces, so the face list follows
            // the new geometric order.
            LoadLinksFromCcGeometry();
            RaisePropertyChanged(() => Faces);
            RaisePropertyChanged(() => FacesOrientations);
        }

        /// <summary>
        /// Replaces an existing surface in the solid boundary with one or more new surfaces and updates the boundary
        /// accordingly.
        /// </summary>
        /// <remarks>If the new surfaces do not form a valid boundary, the method does not update the
        /// solid boundary. All relevant property change notifications are raised after the update.</remarks>
        /// <typeparam name="T">The type of surface to replace. Must inherit from <see cref="GmSurface"/>.</typeparam>
        /// <param name="oldSurface">The surface instance to be replaced. Cannot be <see langword="null"/>.</param>
        /// <param name="newSurfaces">An enumerable collection of new surfaces to insert in place of the existing surface. Cannot be <see
        /// langword="null"/> or contain <see langword="null"/> elements.</param>
        /// <param name="stamp">An optional command stamp used to record the replacement operation for undo/redo purposes. If <see
        /// langword="null"/>, no stamp is recorded.</param>
        public void ReplaceSurfaceByMore<T>(T oldSurface, IEnumerable<T> newSurfaces, CommandStamp stamp = null) where T : GmSurface
        {
            // The old surface's slot is reused. New surfaces fill it in enumeration order, for
            // example old index 2 with three new faces gives indices 2, 3 and 4.
            oldSurface.RemoveParentSolid(_parentSolid, stamp);
            var ind = _faces.IndexOf(oldSurface);
            _faces.RemoveAt(ind);
            var firstInd = ind;

            // An empty sequence only removes the old face, and the analysis then decides whether
            // the boundary is still closed.
            foreach (var newSurface in newSurfaces)
            {
                newSurface.AddParentSolid(_parentSolid, stamp);
                _faces.Insert(ind, newSurface);
                ind++;
            }

            var boundaryAnalyzer = new CcSolidAnalyzer();
            boundaryAnalyzer.AnalyzeSurfaces(_faces.Select(s => s.CcSurface));
            // On failure the parent links and face list are restored, and the geometric
            // boundary keeps its previous faces.
            if (!boundaryAnalyzer.Succeeded)
            {
                foreach (var addedSurface in _faces.GetRange(firstInd, ind - firstInd))
                    addedSurface.RemoveParentSolid(_parentSolid, stamp);
                _faces.RemoveRange(firstInd, ind - firstInd);
                _faces.Insert(firstInd, oldSurface);
                oldSurface.AddParentSolid(_parentSolid, stamp);
                return;
            }

            CcSolidBoundary.Faces.Clear();
            CcSolidBoundary.FacesOrientations.Clear();
            var ccNewBoundary = boundaryAnalyzer.CreateBoundary();
            CcSolidBoundary.Faces.AddRange(ccNewBoundary.Faces);
            CcSolidBoundary.FacesOrientations.AddRange(ccNewBoundary.FacesOrientations);
            LoadLinksFromCcGeometry();
            RaisePropertyChanged(() => Faces);
            RaisePropertyChanged(() => FacesOrientations);
        }

        /// <summary>
        /// Rebuilds the face list from the geometric boundary's face ids. It is left unchanged when
        /// any id cannot be found.
        /// </summary>
        public void LoadLinksFromCcGeometry()
        {
            if (Helpers.FindHelper.TryFindEntities(CcSolidBoundary.Faces.Select(f => f.Id).ToArray(),
                DataCenter.Instance.GmSurfaces, out var faces))
            {
                _faces = faces;
            }
        }

        #endregion // Public Methods

        #region // Properties and Indexers

        /// <summary>
        /// <see cref="GmSolidBoundary"/> parent preprocessor solid property.
        /// </summary>
        public GmSolid ParentSolid => _parentSolid;

        /// <summary>
        /// <see cref="GmSolidBoundary"/> geometrical boundary property.
        /// </summary>
        public CcSolidBoundary CcSolidBoundary { get; private set; }

        /// <summary>
        /// <see cref="GmSolidBoundary"/> preprocessor surfaces on boundary property.
        /// </summary>
        public List<GmSurface> Faces => _faces;

        /// <summary>
        /// <see cref="GmSolidBoundary"/> surfaces on boundary orientation property.
        /// </summary>
        public ReadOnlyCollection<bool> FacesOrientations => CcSolidBoundary.FacesOrientations.AsReadOnly();

        /// <summary>
        /// <see cref="GmSolidBoundary"/> surfaces ids and orientation string property.
        /// </summary>
        public string FacesOrientationsText
        {
            // Format is "(count): id-orientation, ...". For example, faces 4 and 7 with
            // orientations true and false give "(2): 4-1, 7-0". Faces and FacesOrientations are
            // expected to have equal length.
            get
            {
                List<string> facesOrientationsText = [];
                for (int i = 0; i < _faces.Count; i++)
                {
                    facesOrientationsText.Add(string.Format("{0}-{1}", Faces[i].Id, FacesOrientations[i] ? "1" : "0"));
                }
                return string.Format("({0}): {1}", facesOrientationsText.Count,
                    Helpers.ConvertHelper.ToStringSeparatedByComma(facesOrientationsText.ToArray()));
            }
        }
        #endregion // Properties and Indexers
    }
}
