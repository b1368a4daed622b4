namespace AtenaStudio.Preprocessor.ViewModel
{
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// View model для отображения информации о слое
    /// </summary>
    public class LayerInformationViewModel : PreDialogViewModel
    {
        #region Private fields

        /// <summary>
        /// Слой, о котором отображается информация
        /// </summary>
        private Layer _layer;

        /// <summary>
        /// Вершина визуального дерева
        /// </summary>
        private LayerNode _layerNode;

        #endregion

        #region Constructors

        /// <summary>
        /// Создает объект класса LayerInformationViewModel
        /// </summary>
        /// <param name="layerNode">Вершина визуального дерева</param>
        public LayerInformationViewModel(LayerNode layerNode)
        {
            // The node is kept beside the layer because renaming goes through the node, so the
            // edit is recorded as a script command and not written straight to the layer.
            _layerNode = layerNode;
            _layer = layerNode.Layer;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Получает или задает имя слоя
        /// </summary>
        public string LayerName
        {
            get
            {
                return _layerNode.Name;
            }

            set
            {
                // Only a real change raises notifications; the hierarchy text is raised as well
                // because it ends with this layer's name.
                if (_layerNode.Name != value)
                {
                    _layerNode.Name = value;
                    RaisePropertyChanged("HierarchyText", true);
                    RaisePropertyChanged("LayerName", true);
                }
            }
        }

        /// <summary>
        /// Получает имя родительского слоя или None, если такового нет
        /// </summary>
        public string ParentLayerName => _layer.ParentNode == null ? "None" : _layer.ParentNode.Name;

        /// <summary>
        /// Получает имена дочерних слоев
        /// </summary>
        public string ChildrenLayerNames
        {
            get
            {
                // A layer without children shows "None" and not an empty string, matching the
                // parent name.
                return _layer.HasChildNodes
                    ? ConvertHelper.ToStringSeparatedByComma(
                        _layer.ChildNodes.Select(n => n.Name).ToArray(), null, null, true, -1, null)
                    : "None";
            }
        }

        /// <summary>
        /// Получает название окна
        /// </summary>
        public string Title => "Information about layer \"" + _layer.Name + "\"";

        /// <summary>
        /// Returns layer hierarchy
        /// </summary>
        public string HierarchyText
        {
            get
            {
                // Names are gathered from the direct parent up to the root, so the list runs from
                // nearest to farthest and is read backwards below.
                List<string> parents = new List<string>();
                Layer curLayer = _layer.ParentNode;
                while (curLayer != null)
                {
                    parents.Add(curLayer.Name);
                    curLayer = curLayer.ParentNode;
                }

                // A root layer shows only its own name, with no arrow.
                if (parents.Count == 0)
                {
                    return _layer.Name;
                }

                string result = string.Empty;
                // Walking backwards puts the root first, e.g. parents [B, A] give "A -> B -> C"
                // for layer C.
                for (int i = parents.Count - 1; i >= 0; i--)
                {
                    result += string.Format("{0} {1} ", parents[i], "->");
                }

                result += _layer.Name;

                return result;
            }
        }

        /// <summary>
        /// Returns count of all geometric entities in this layer
        /// </summary>
        public int TotalCount => _layer.TotalCount;

        /// <summary>
        /// Gets the points label text
        /// </summary>
        public string PointsLabel => string.Format("Points ({0}):", _layer.Points.Count);

        /// <summary>
        /// Gets the points identifiers
        /// </summary>
        public string PointsIds
        {
            get
            {
                // Ids are sorted so the list stays stable however the layer stores its entities.
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Points.Select(p => p.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }

        /// <summary>
        /// Gets the curves label text
        /// </summary>
        public string CurvesLabel => string.Format("Curves ({0}):", _layer.Curves.Count);

        /// <summary>
        /// Gets the curves identifiers
        /// </summary>
        public string CurvesIds
        {
            get
            {
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Curves.Select(c => c.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }

        /// <summary>
        /// Gets the surfaces label text
        /// </summary>
        public string SurfacesLabel => string.Format("Surfaces ({0}):", _layer.Surfaces.Count);

        /// <summary>
        /// Gets the surfaces identifiers
        /// </summary>
        public string SurfacesIds
        {
            get
            {
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Surfaces.Select(s => s.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }

        /// <summary>
        /// Gets the solids label text
        /// </summary>
        public string SolidsLabel => string.Format("Solids ({0}):", _layer.Solids.Count);

        /// <summary>
        /// Gets the solids identifiers
        /// </summary>
        public string SolidsIds
        {
            get
            {
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Solids.Select(s => s.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }

        /// <summary>
        /// Gets the interfaces 2D label text
        /// </summary>
        public string Interfaces2dLabel => string.Format("Interfaces 2d ({0}):", _layer.Interfaces2d.Count);

        /// <summary>
        /// Gets the interfaces 2D identifiers
        /// </summary>
        public string Interfaces2dIds
        {
            get
            {
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Interfaces2d.Select(i => i.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }

        /// <summary>
        /// Gets the interfaces 3D label text
        /// </summary>
        public string Interfaces3dLabel => string.Format("Interfaces 3d ({0}):", _layer.Interfaces3d.Count);

        /// <summary>
        /// Gets the interfaces 3D identifiers
        /// </summary>
        public string Interfaces3dIds
        {
            get
            {
                return ConvertHelper.ToStringSeparatedByComma(
                    _layer.Interfaces3d.Select(i => i.Key).OrderBy(id => id).ToArray(), null, null, true, -1, null);
            }
        }
        #endregion
    }
}
