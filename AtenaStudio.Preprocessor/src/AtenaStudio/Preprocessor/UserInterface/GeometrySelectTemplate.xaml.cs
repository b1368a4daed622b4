/*
 * Provides keyboard stepping across the geometry-type selectors (points, curves, surfaces, solids,
 * 2D and 3D interfaces), limited to those the view model marks visible. The focusable list is
 * rebuilt on every read in a fixed order. The next and previous methods return false at the ends,
 * so a parent control can take focus elsewhere.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class GeometrySelectTemplate : UserControl
    {
        #region Constructors
        public GeometrySelectTemplate()
        {
            InitializeComponent();
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Each visibility property reads through the DataContext on every access; if the
        /// DataContext is not a GeometrySelectTemplateViewModel, the cast yields null and the
        /// access throws NullReferenceException.
        /// </summary>
        public Visibility SelectPointsVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectPointsVisibility; }
        public Visibility SelectCurvesVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectCurvesVisibility; }
        public Visibility SelectSurfacesVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectSurfacesVisibility; }
        public Visibility SelectSolidsVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectSolidsVisibility; }
        public Visibility SelectInterfaces2dVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectInterfaces2dVisibility; }
        public Visibility SelectInterfaces3dVisibility { get => (DataContext as GeometrySelectTemplateViewModel).SelectInterfaces3dVisibility; }

        /// <summary>
        /// The first visible selector with keyboard focus, or null when none has it.
        /// </summary>
        public UIElement FocusedElement => FocusableElements.FirstOrDefault(f => f.IsFocused);

        /// <summary>
        /// Rebuilt on each access, so a change in visibility takes effect at the next navigation
        /// step without any caching.
        /// </summary>
        public List<UIElement> FocusableElements
        {
            get
            {
                var elements = new List<UIElement>();
                if (SelectPointsVisibility == Visibility.Visible)
                {
                    elements.Add(pointsName);
                }
                if (SelectCurvesVisibility == Visibility.Visible)
                {
                    elements.Add(curvesName);
                }
                if (SelectSurfacesVisibility == Visibility.Visible)
                {
                    elements.Add(surfacesName);
                }
                if (SelectSolidsVisibility == Visibility.Visible)
                {
                    elements.Add(solidsName);
                }
                if (SelectInterfaces2dVisibility == Visibility.Visible)
                {
                    elements.Add(interfaces2dName);
                }
                if (SelectInterfaces3dVisibility == Visibility.Visible)
                {
                    elements.Add(interfaces3dName);
                }
                return elements;
            }
        }

        public bool IsFocusedAnyElement => FocusedElement != null;
        #endregion //Properties

        #region Methods
        /// <summary>
        /// Example with three visible selectors: focus on index 1 moves to index 2 and returns
        /// true, while focus on index 2 returns false. With nothing focused, index -1 becomes 0 and
        /// the first selector is focused. With no visible selectors, -1 equals Count - 1, so the
        /// method returns false.
        /// </summary>
        public bool FocusNextElement()
        {
            var focusedElement = FocusedElement;
            var focusableElements = FocusableElements;
            int index = -1;
            if (focusedElement != null)
            {
                index = focusableElements.IndexOf(focusedElement);
            }

            if (index == focusableElements.Count() - 1)
            {
                return false;
            }
            else
            {
                index += 1;
                focusableElements[index].Focus();
                return true;
            }
        }

        /// <summary>
        /// Returns false on the first selector and otherwise focuses the previous one; the
        /// translate panel calls it only while one of these selectors is focused.
        /// </summary>
        public bool FocusPrevElement()
        {
            var focusedElement = FocusedElement;
            var focusableElements = FocusableElements;
            int index = -1;
            if (focusedElement != null)
            {
                index = focusableElements.IndexOf(focusedElement);
            }

            if (index == 0)
            {
                return false;
            }
            else
            {
                index -= 1;
                focusableElements[index].Focus();
                return true;
            }
        }

        /// <summary>
        /// First() throws InvalidOperationException when no selector is visible, and Last() below
        /// does the same.
        /// </summary>
        public void FocusFirstElement()
        {
            FocusableElements.First().Focus();
        }

        public void FocusLastElement()
        {
            FocusableElements.Last().Focus();
        }
        #endregion //Methods
    }
}
