namespace AtenaStudio.Preprocessor.ViewModel
{
    using AtenaStudio.Graphics.ColorScale;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using ICSharpCode.TreeView;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Вершина и представление слоя в дереве слоев
    /// </summary>
    public sealed class LayerNode : SharpTreeNode
    {
        #region Private fields

        /// <summary>
        /// Слои
        /// </summary>
        private Layer _layer;

        #endregion

        #region Public static methods

        /// <summary>
        /// Загружает иконку слоя из встроенных ресурсов по указанному имени
        /// </summary>
        /// <param name="name">Имя файла с иконкой в ресурсах</param>
        /// <returns>Загруженная иконка</returns>
        public static Image LoadIcon(string name)
        {
            string uriString = "pack://application:,,,/Resources/SmallIcons/" + name;
            var resource = BitmapFrame.Create(new Uri(uriString, UriKind.Absolute));

            return new Image { Source = resource };
        }
        #endregion

        #region Events

        /// <summary>
        /// Происходит, когда сменяется статус Expanded
        /// </summary>
        public static event Action IsExpandedChanged;

        /// <summary>
        /// Происходит, при изменении признака заморозки слоя
        /// </summary>
        public static event EventHandler IsFrozenChanged;

        /// <summary>
        /// Происходит, при изменении пометки видимости слоя
        /// </summary>
        public static event EventHandler IsShownChanged;

        /// <summary>
        /// Происходит, при изменении признака прозрачности слоя
        /// </summary>
        public static event EventHandler IsTransparentChanged;

        /// <summary>
        /// Происходит, при изменении признака активности слоя
        /// </summary>
        public static event Action IsActiveChanged;

        /// <summary>
        /// Происходит, при изменении цвета слоя
        /// </summary>
        public static event EventHandler ColorChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Создает объект класса
        /// </summary>
        /// <param name="layer">Слой</param>
        public LayerNode(Layer layer)
        {
            _layer = layer;
            // Children are built at once and not on first expand, so the expander and the tree are
            // correct from the start.
            LazyLoading = false;
            LoadChildren();
        }

        /// <summary>
        /// Создает объект класса
        /// </summary>
        /// <param name="node">Объект, на основе которого создается новый</param>
        public LayerNode(LayerNode node)
        {
            _layer = node.Layer;
            // The copy reads the layer and lazy-loading flag from the source node, then builds
            // fresh child nodes and does not share them.
            LazyLoading = node.LazyLoading;
            LoadChildren();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Получает слой, данные которого отображаются в этой вершине
        /// </summary>
        public Layer Layer
        {
            get { return _layer; }
        }

        /// <summary>
        /// Получает или задает признак развернутости
        /// </summary>
        public override bool IsExpanded
        {
            get
            {
                // The expanded state is stored on the layer, not the node, so it outlives this
                // node and any node rebuilt for the same layer.
                return _layer.IsExpanded;
            }

            set
            {
                // A value equal to the stored one does nothing, so the expand and collapse hooks
                // and the static event fire only on a real change.
                if (_layer.IsExpanded != value)
                {
                    _layer.IsExpanded = value;

                    if (_layer.IsExpanded)
                    {
                        // Children must exist before the expanding hook runs and before child
                        // visibility is updated.
                        EnsureLazyChildren();
                        OnExpanding();
                    }
                    else
                    {
                        OnCollapsing();
                    }

                    // Runs after the layer flag changes so that the children's visibility follows
                    // the new state.
                    UpdateChildIsVisible(true);
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Получает или задает объект для отображения и редактирования в списке слоев
        /// </summary>
        public override object Text
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Получает или задает имя слоя
        /// </summary>
        public string Name
        {
            get
            {
                return _layer.Name;
            }

            set
            {
                // While the first edit of a new layer is in progress, the name goes straight to
                // the layer and the layer's creation is recorded as a script, not a rename.
                if (IsInitEditing)
                {
                    _layer.Name = value;
                    // Level 1 is treated as a top-level layer and recorded as a root-layer add;
                    // any deeper level is recorded as a sublayer add under its parent.
                    if (Level == 1)
                    {
                        // This only applies when more than one layer exists; with a single layer
                        // no root-layer add is recorded here.
                        if (DataCenter.Instance.Layers.Count > 1)
                        {
                            string tempString = RootLayerAddCommand.Instance.ToScript(_layer);
                            ScriptManager.Instance.ScriptHistory.AddScript(tempString, true, true);
                        }
                    }
                    else
                    {
                        string script = SubLayersAddCommand.Instance.ToScript(
                            Tuple.Create((IEnumerable<string>)new[] { _layer.Name }, (IEnumerable<Layer>)new[] { _layer.ParentNode }));
                        ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    }
                }
                else
                {
                    // Later renames go through the edit command so that they are recorded and the
                    // layer is changed in one place.
                    LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "Name", value));
                }

                RaisePropertyChanged("Text");
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Получает или задает объект ToolTip для отображения в списке слоев
        /// </summary>
        public override object ToolTip
        {
            get
            {
                string result = string.Format("Total entities count: {0}", _layer.TotalCount);

                if (_layer.TotalCount > 0)
                {
                    result += "\n----------------------------\n";

                    if (_layer.Points.Count > 0)
                    {
                        result += string.Format("Points ({0})\n", _layer.Points.Count);
                    }

                    if (_layer.Curves.Count > 0)
                    {
                        result += string.Format("Curves ({0})\n", _layer.Curves.Count);
                    }

                    if (_layer.Surfaces.Count > 0)
                    {
                        result += string.Format("Surfaces ({0})\n", _layer.Surfaces.Count);
                    }

                    if (_layer.Solids.Count > 0)
                    {
                        result += string.Format("Solids ({0})\n", _layer.Solids.Count);
                    }

                    if (_layer.Interfaces2d.Count > 0)
                    {
                        result += string.Format("Interfaces 2d ({0})\n", _layer.Interfaces2d.Count);
                    }

                    if (_layer.Interfaces3d.Count > 0)
                    {
                        result += string.Format("Interfaces3d ({0})\n", _layer.Interfaces3d.Count);
                    }

                    // Drops the final newline, which is either the last "\n" of the separator or
                    // the last entity line.
                    result = result.Remove(result.Length - 1);
                }

                return result;
            }
        }

        /// <summary>
        /// Возвращает текст для редактирования имени слоя
        /// </summary>
        /// <returns>Имя слоя</returns>
        public override string LoadEditText()
        {
            return _layer.Name;
        }

        /// <summary>
        /// Устанавливает имя слоя
        /// </summary>
        /// <param name="value">Новое имя слоя</param>
        /// <returns>Признак успешного изменения имени</returns>
        public override bool SaveEditText(string value)
        {
            // The check excludes this layer's own id, so keeping the current name passes.
            bool isValid = ValidateName(value, DataCenter.Instance.Layers);

            if (isValid)
            {
                Name = value;
                IsInitEditing = false;
            }
            else
            {
                // A rejected first name still records the layer's creation under its current name,
                // so a new layer is never left unrecorded.
                if (IsInitEditing)
                {
                    if (Level == 1)
                    {
                        string tempString = RootLayerAddCommand.Instance.ToScript(_layer);
                        ScriptManager.Instance.ScriptHistory.AddScript(tempString, true, true);
                    }
                    else
                    {
                        string script = SubLayersAddCommand.Instance.ToScript(
                            Tuple.Create((IEnumerable<string>)new[] { _layer.Name }, (IEnumerable<Layer>)new[] { _layer.ParentNode }));
                        ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Получает признак редактируемости
        /// </summary>
        public override bool IsEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Показывать экспандер или нет
        /// </summary>
        public override bool ShowExpander
        {
            // The expander depends on the layer's child collection, not on the node's loaded
            // children.
            get { return _layer.ChildNodes.Count > 0; }
        }

        /// <summary>
        /// Получает или задает признак активности слоя
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _layer.IsActive;
            }

            set
            {
                // Only true is handled; unchecking does nothing, so a layer stops being active
                // only when another one is activated.
                if (value)
                {
                    LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "IsActive", value));
                    if (IsActiveChanged != null)
                    {
                        IsActiveChanged();
                    }

                    RaisePropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Получает или задает признак видимости слоя
        /// </summary>
        public bool IsShown
        {
            get
            {
                return _layer.IsVisible;
            }

            set
            {
                // The command is sent even when the value is unchanged, so each set is recorded
                // and raises the event.
                LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "IsVisible", value));
                if (IsShownChanged != null)
                {
                    IsShownChanged(this, null);
                }

                RaisePropertyChanged("IsShown");
            }
        }

        /// <summary>
        /// Получает или задает цвет слоя
        /// </summary>
        public Color Color
        {
            get
            {
                return _layer.Color;
            }

            set
            {
                LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "Color", value));
                if (ColorChanged != null)
                {
                    ColorChanged(this, null);
                }

                RaisePropertyChanged("Color");
            }
        }

        /// <summary>
        /// Получает или задает признак заморозки слоя
        /// </summary>
        public bool IsFrozen
        {
            get
            {
                return _layer.IsFrozen;
            }

            set
            {
                LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "IsFrozen", value));
                if (IsFrozenChanged != null)
                {
                    IsFrozenChanged(this, null);
                }

                RaisePropertyChanged("IsFrozen");
            }
        }

        /// <summary>
        /// Получает или задает признак прозрачности слоя
        /// </summary>
        public bool IsTransparent
        {
            get
            {
                return _layer.IsTransparent;
            }

            set
            {
                LayerEditCommand.Instance.ProcessEditParams(new Tuple<Layer, string, object>(Layer, "IsTransparent", value));
                if (IsTransparentChanged != null)
                {
                    IsTransparentChanged(this, null);
                }

                RaisePropertyChanged("IsTransparent");
            }
        }

        /// <summary>
        /// Возвращает стандартные цвета для ColorCanvas
        /// </summary>
        public ObservableCollection<ColorItem> StandardColors
        {
            get
            {
                return ColorScale.StandardColors;
            }
        }

        /// <summary>
        /// Проверяет правильность имени
        /// </summary>
        /// <typeparam name="T">Тип сохраняемых объектов</typeparam>
        /// <param name="value">Проверяемое имя</param>
        /// <param name="collection">Список объектов с уникальными идентификаторами и именами</param>
        /// <returns>Признак правильности проверки</returns>
        private bool ValidateName<T>(
            string value, PreprocessorCollection<T> collection)
            where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            if (string.IsNullOrEmpty(value))
            {
                RegularMessages.ErrorNameCannotBeEmpty(_layer.Name);
                RaisePropertyChanged("Name");
                return false;
            }

            IProjectEntity existEntity;
            // The layer's own id is excluded so it does not clash with itself.
            if (collection.ExistsSameNameAs(value, out existEntity, new[] { _layer.Id }))
            {
                RegularMessages.ErrorNameAlreadyExists(value, existEntity.Id);
                RaisePropertyChanged("Name");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a string representation of the current object
        /// </summary>
        /// <returns>A string representation of the current object</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Загружает дочерние вершины
        /// </summary>
        protected override void LoadChildren()
        {
            // A layer with no child layers keeps whatever children the node already has, because
            // clearing happens only inside this branch.
            if (_layer.HasChildNodes)
            {
                Children.Clear();
                // Children are shown in OrderIndex order, not in storage order.
                foreach (Layer item in _layer.ChildNodes.OrderBy(n => n.OrderIndex))
                {
                    Children.Add(new LayerNode(item));
                }
            }
        }

        /// <summary>
        /// Метод проверяет должен или нет в комбинированном меню отображаться пункт копировать
        /// </summary>
        /// <param name="nodes">Коллекция нод, которые нужно проверить</param>
        /// <returns>Should or not menu item displayed</returns>
        public override bool CanCopy(SharpTreeNode[] nodes)
        {
            return false;
        }

        /// <summary>
        /// Метод проверяет должен или нет в комбинированном меню отображаться пункт паст
        /// </summary>
        /// <param name="data">Добавляемый объект</param>
        /// <returns>Should or not menu item displayed</returns>
        public override bool CanPaste(IDataObject data)
        {
            // Dragged nodes travel as an array under the FileDrop format, so this reports whether
            // a layer drag is present.
            return data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// Вызывается при сворачивании узла
        /// </summary>
        protected override void OnCollapsing()
        {
            if (IsExpandedChanged != null)
            {
                IsExpandedChanged();
            }
        }

        /// <summary>
        /// Вызывается при разворачивании узла
        /// </summary>
        protected override void OnExpanding()
        {
            if (IsExpandedChanged != null)
            {
                IsExpandedChanged();
            }
        }

        /// <summary>
        /// Метод реагирует на сделанный двойной щелчок в визуальном дереве и делает данный слой активным
        /// </summary>
        /// <param name="e">RoutedEventArgs args</param>
        public override void ActivateItem(RoutedEventArgs e)
        {
            IsActive = true;
        }

        /// <summary>
        /// Метод реагирует на добавление объекта в визуальном дереве
        /// </summary>
        /// <param name="data">Добавляемый объект</param>
        public override void Paste(IDataObject data)
        {
        }

        /// <summary>
        /// Метод реагирует на вставление объекта и выполняет перемещение
        /// </summary>
        /// <param name="e">Drag event args</param>
        /// <param name="index">Index of drop</param>
        public override void Drop(DragEventArgs e, int index)
        {
            // The cast yields null if the data is not a node array; only LayerNode items are
            // moved, and they go into this node's layer.
            var nodes = e.Data.GetData(DataFormats.FileDrop) as SharpTreeNode[];
            if (nodes == null)
            {
                return;
            }

            LayersMoveInCommand.Instance.Execute(new Tuple<IEnumerable<Layer>, Layer>(
                from n in nodes.OfType<LayerNode>() select n.Layer, Layer));
        }

        /// <summary>
        /// Возвращает объект с данными для переноса в визуальном строении
        /// </summary>
        /// <param name="nodes">Перетаскиваемые объекты</param>
        /// <returns>Объект с данными для переноса</returns>
        protected override IDataObject GetDataObject(SharpTreeNode[] nodes)
        {
            var data = new DataObject();
            // Stores the node array itself under FileDrop; Drop reads it back from there.
            data.SetData(DataFormats.FileDrop, nodes);
            return data;
        }

        /// <summary>
        /// Метод проверяет должен или нет в комбинированном меню отображаться пункт удалить
        /// </summary>
        /// <param name="nodes">Список вершин</param>
        /// <returns>Should or not menu item displayed</returns>
        public override bool CanDelete(SharpTreeNode[] nodes)
        {
            // At least one top-level layer must stay: with 3 top-level layers, a selection holding
            // 3 of them cannot be deleted, one holding 2 can.
            return DataCenter.Instance.Layers.Count(l => l.TreeLevel == 0) > nodes.Count(n => (n as LayerNode).Layer.TreeLevel == 0);
        }

        /// <summary>
        /// Метод реагирует на удаление объекта в визуальном строении без подверждения
        /// </summary>
        /// <param name="nodes">Список вершин</param>
        public override void Delete(SharpTreeNode[] nodes)
        {
            DeleteWithConfirmation(nodes);
        }

        /// <summary>
        /// Запускает перемещение путем активации перетаскивания
        /// </summary>
        /// <param name="dragSource">DependencyObject, содержащий нод</param>
        /// <param name="nodes">Переносимые вершины</param>
        public override void StartDrag(DependencyObject dragSource, SharpTreeNode[] nodes)
        {
            IDataObject data = GetDataObject(nodes);
            if (data == null)
            {
                return;
            }

            DragDropEffects ui = DragDropEffects.None;
            // Dragging is allowed only when deleting would be allowed, so a move can never take
            // away the last top-level layer.
            if (CanDelete(nodes))
            {
                ui |= DragDropEffects.Move;
            }

            if (ui != DragDropEffects.None)
            {
                DragDrop.DoDragDrop(dragSource, data, ui);
            }
        }

        /// <summary>
        /// Метод реагирует на удаление объекта в визуальном строении
        /// </summary>
        /// <param name="nodes">Список удаляемых объектов</param>
        public override void DeleteWithConfirmation(SharpTreeNode[] nodes)
        {
            LayersDeleteCommand.Instance.Execute((from n in nodes select (n as LayerNode).Layer));
        }
        #endregion
    }
}
