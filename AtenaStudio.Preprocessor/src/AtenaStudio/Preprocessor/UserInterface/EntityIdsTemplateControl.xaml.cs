/*
 * Exposes two dependency properties, Label and Entities, so XAML can bind a caption and a set of
 * project entities into this control's layout.
 */
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interakční logika pro EntityIdsTemplateControl.xaml
    /// </summary>
    public partial class EntityIdsTemplateControl : UserControl
    {
        /// <summary>
        /// Defaults to an empty string rather than null when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(EntityIdsTemplateControl), new PropertyMetadata(string.Empty));
        public EntityIdsTemplateControl()
        {
            InitializeComponent();
        }
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// Defaults to null; the converters in this folder turn a null set into 0 or null.
        /// </summary>
        public static readonly DependencyProperty EntitiesProperty =
            DependencyProperty.Register("Entities", typeof(IEnumerable<IProjectEntity>), typeof(EntityIdsTemplateControl), new PropertyMetadata(null));
        public IEnumerable<IProjectEntity> Entities
        {
            get { return (IEnumerable<IProjectEntity>)GetValue(EntitiesProperty); }
            set { SetValue(EntitiesProperty, value); }
        }
    }
}
