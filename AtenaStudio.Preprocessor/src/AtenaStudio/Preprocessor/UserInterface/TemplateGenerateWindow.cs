/*
 * Hosts a dialog for running a template generator, whose parameters come from the Generator of the
 * view model's parent object. The constructor attaches the view model's handlers to the
 * generator's top-level parameters and grid columns, then shows a TemplateDefinitionView for the
 * parent and the generator. When the view model raises GeneratorContentChanged, the handlers are
 * removed, the view is rebuilt and the handlers are attached again. OK first records the generator
 * name, and the GenerateFor value when present, in ActiveState, then asks the view model to
 * finalize. Dispose undoes the subscriptions and disposes the hosted view.
 */
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data.Templating;
using System;
using AtenaStudio.Preprocessor.Settings;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class TemplateGenerateWindow<T>
        : TemplateGenerateWindow
        ,IDisposable
        where T : IProjectEntity, ITemplated<T>
    {
        
        #region Fields
        
        /// <summary>
        /// Set once in the constructor and never replaced; every handler reaches the generator
        /// through it.
        /// </summary>
        private TemplateGenerateViewModel<T> _viewModel;
        
        #endregion

        #region Constructors
        
        public TemplateGenerateWindow(TemplateGenerateViewModel<T> viewModel)
        {
            // InitializeComponent runs first so that contentControl exists when setupView fills
            // it.
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            // Set fields
            this._viewModel = viewModel;

            // BindingContext
            this.DataContext = viewModel;

            // Handle events
            _viewModel.GeneratorContentChanged += new Action(templateGeneratorWindow_GeneratorContentChanged);
            // Handlers go only on top-level parameters here and on grid columns below, and all are
            // attached before setupView builds the view.
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values)
            {
                parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    // Column parameters report row edits through GridRowParameterChanged, which
                    // carries an extra int, and go to ReactOnGridRowChanged.
                    parameter.GridRowParameterChanged += new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }

            // Setup the view
            setupView();
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Puts a new TemplateDefinitionView for the parent and its current generator into the
        /// content area, then lets that generator size the window.
        /// </summary>
        private void setupView()
        {
            contentControl.Content = new TemplateDefinitionView<T>(_viewModel.ParentObject, _viewModel.ParentObjectWithGenerator.Generator, this);
            _viewModel.ParentObjectWithGenerator.Generator.SetSizeToDialog(this);
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Runs when the view model reports new generator content. The handlers are removed, the
        /// view is rebuilt, and the handlers are attached again. Each loop reads Generator afresh,
        /// so the last loops attach to whatever generator the view model exposes once the view is
        /// rebuilt.
        /// </summary>
        private void templateGeneratorWindow_GeneratorContentChanged()
        {
            // Unhasdle events
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values)
            {
                // Unsubscribing with a new delegate instance removes the earlier one because
                // delegate equality compares target and method.
                parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged -= new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
            
            // Setup the view
            setupView();

            // Handle events
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values)
            {
                // The same two loops as in the constructor, now over the parameters of the current
                // generator.
                parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged += new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
        }

        protected override void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false; nothing is written to ActiveState on cancel.
            DialogResult = false;
        }
        
        /// <summary>
        /// Focusing the sender first takes focus from any TextBox being edited, so its binding
        /// commits before the values below are read.
        /// </summary>
        protected override void OKButton_Click(object sender, RoutedEventArgs e)
		{
            ((Button)sender)?.Focus();

            // Update last used generator in the user profile
            ActiveState.LastCode = _viewModel.ParentObjectWithGenerator.Generator.Name;
            // GenerateFor is optional: without that key, only LastCode is updated. Both values are
            // stored before ResponseOnOKClick runs, so they stay recorded even if it returns false
            // and the dialog remains open.
            if (_viewModel.ParentObjectWithGenerator.Generator.Parameters.ContainsKey("GenerateFor"))
            {
                // The parameter's value is stored in its string form.
                ActiveState.LastGenerateFor = _viewModel.ParentObjectWithGenerator.Generator.Parameters["GenerateFor"].GetValue().ToString();
            }
            
            // Finalize changes
            if(_viewModel.ResponseOnOKClick())
            {
                // Closes the dialog with true only after the view model accepts the changes.
                DialogResult = true;
            }
		}
        
        #endregion
        
        #region IDisposable
        /// <summary>
        /// Removes the handlers from the generator that is current when Dispose runs, then from the
        /// view model's content event, then disposes the hosted view.
        /// </summary>
        public void Dispose()
        {
            // Unhandle events
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values)
            {
                parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithGenerator.Generator.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged -= new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
            // After this, later GeneratorContentChanged raises no longer rebuild this window's
            // view.
            _viewModel.GeneratorContentChanged -= new Action(templateGeneratorWindow_GeneratorContentChanged);
            
            // Dispose TemplateDefinitionView
            if (contentControl.Content is TemplateDefinitionView<T> view)
            {
                view.Dispose();
            }
        }
        #endregion
    }
}
