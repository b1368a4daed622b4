/*
 * Hosts a dialog for one sub-generator, chosen from a collection keyed by prototype and
 * sub-generator name. Every lookup builds the key with TemplatesManager.GetGenOrSubGenKey from the
 * view model's Prototype and a sub-generator name, then indexes
 * ParentObjectWithSubGenerators.SubGenerators with it. The constructor attaches the view model's
 * handlers to the selected generator's top-level parameters and grid columns, then shows a
 * TemplateDefinitionView for it. On a selection change, the view model's event passes the previous
 * name so the old generator's handlers can be removed before the view is rebuilt and the new
 * generator wired. OK closes only when the view model accepts, and Dispose removes the handlers
 * from the currently selected generator.
 */
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data.Templating;
using System;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	public class TemplateSubGenerateWindow<T>
        : TemplateSubGenerateWindow
        ,IDisposable
        where T : IProjectEntity, ITemplated<T>
    {
        
        #region Fields

        /// <summary>
        /// Set once in the constructor; its SelectedSubGenerator decides which generator the window
        /// shows and later unwires.
        /// </summary>
        private TemplateSubGenerateViewModel<T> _viewModel;

        #endregion

        #region Constructors

        public TemplateSubGenerateWindow(TemplateSubGenerateViewModel<T> viewModel)
        {
            // InitializeComponent must run first so that contentControl exists when setupView
            // fills it.
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            // Set fields
            this._viewModel = viewModel;

            // Handle events
            _viewModel.SubGeneratorContentChanged += new Action<string>(subGenerateTemplateWindow_ContentChanged);
            
            // BindingContext
            this.DataContext = viewModel;

            // Handle events
            string key = TemplatesManager.GetGenOrSubGenKey(_viewModel.Prototype, _viewModel.SelectedSubGenerator);
            // The key comes from the current selection, and SubGenerators is indexed with it
            // directly, so it must hold an entry for that key.
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values)
            {
                parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    // Grid column parameters use the row-level event, which carries an extra int,
                    // and ReactOnGridRowChanged.
                    parameter.GridRowParameterChanged += new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }

            // Setup the view
            setupView();
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// previousSubGenerator names the selection before the change, so the key for removing
        /// handlers is built from it, while SelectedSubGenerator names the new choice. For example,
        /// switching from A to B removes the handlers under key(Prototype, A) and attaches new ones
        /// under key(Prototype, B).
        /// </summary>
        private void subGenerateTemplateWindow_ContentChanged(string previousSubGenerator)
        {
            // Unhasdle events
            string key = TemplatesManager.GetGenOrSubGenKey(_viewModel.Prototype, previousSubGenerator);
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values)
            {
                // A fresh delegate removes the earlier one because delegates compare equal when
                // their target and method match.
                parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged -= new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
            
            // Setup the view
            setupView();

            // Handle events
            key = TemplatesManager.GetGenOrSubGenKey(_viewModel.Prototype, _viewModel.SelectedSubGenerator);
            // Attaching runs after setupView and uses the key of the sub-generator now selected,
            // which is the one setupView displays.
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values)
            {
                parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged += new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
        }

        /// <summary>
        /// Shows the selected generator, building the view for the generator's own ParentObject
        /// rather than a parent taken from the view model, and lets the generator set the window
        /// size.
        /// </summary>
        private void setupView()
        {
            string key = TemplatesManager.GetGenOrSubGenKey(_viewModel.Prototype, _viewModel.SelectedSubGenerator);
            TemplateGenerator<T> generator = _viewModel.ParentObjectWithSubGenerators.SubGenerators[key];
            
            contentControl.Content = new TemplateDefinitionView<T>(generator.ParentObject, generator, this);
            generator.SetSizeToDialog(this);
        }
        
        #endregion
        
        #region Events
        
        protected override void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false without calling the view model.
            DialogResult = false;
        }
        
        /// <summary>
        /// Focusing the clicked button first takes focus from any TextBox being edited, so its
        /// binding commits before ResponseOnOKClick reads the values.
        /// </summary>
        protected override void OKButton_Click(object sender, RoutedEventArgs e)
		{
            ((Button)sender)?.Focus();

            // Finalize changes
            if(_viewModel.ResponseOnOKClick())
            {
                // A false result from ResponseOnOKClick leaves the dialog open.
                DialogResult = true;
            }
		}
        
        #endregion

        #region IDisposable
        /// <summary>
        /// Uses the current selection, the same generator the last attach targeted, to remove
        /// handlers, then drops the content event and disposes the hosted view.
        /// </summary>
        public void Dispose()
        {
            // Unhandle events
            string key = TemplatesManager.GetGenOrSubGenKey(_viewModel.Prototype, _viewModel.SelectedSubGenerator);
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values)
            {
                parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithSubGenerators.SubGenerators[key].Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged -= new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
            // After this, selection changes no longer rebuild or rewire the window.
            _viewModel.SubGeneratorContentChanged -= new Action<string>(subGenerateTemplateWindow_ContentChanged);

            // Dispose TemplateDefinitionView
            if (contentControl.Content is TemplateDefinitionView<T> view)
            {
                // Disposed only if the content area still holds a TemplateDefinitionView<T>.
                view.Dispose();
            }
        }
        #endregion
    }
    
}
