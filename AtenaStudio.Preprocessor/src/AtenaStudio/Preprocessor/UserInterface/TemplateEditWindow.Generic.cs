/*
 * Hosts the edit dialog for one templated entity, whose parent object and parameters come from a
 * view model. SetupView installs the view model, attaches its handlers to every parameter's change
 * events and fills the content area with a TemplateDefinitionView. SetupView can be called again
 * to swap view models, disposing the previous one first. OK closes the dialog only when the view
 * model accepts the changes, and Cancel closes it with false. Dispose removes the handlers
 * SetupView attached and disposes the hosted view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// T is both a project entity and templated over itself, so the parameter, group, grid and
	/// generator types here all close over the same T.
	/// </summary>
	public class TemplateEditWindow<T>
        : TemplateEditWindow
        ,IDisposable
		where T : IProjectEntity, ITemplated<T>
    {
        
        #region Fields

        /// <summary>
        /// Current view model; SetupView disposes it before installing a replacement.
        /// </summary>
        private TemplateEditViewModel<T> _viewModel;

        #endregion

        #region Constructors

        public TemplateEditWindow(TemplateEditViewModel<T> viewModel)
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            // When the edited parent is a Plugin, the confirm button is relabelled "Save".
            if(viewModel.ParentObject is Plugin)
            {
                okButton.Content = "Save";
            }

            // Runs after InitializeComponent because it writes to named controls and to the
            // content area.
            SetupView(viewModel);
        }
        
        #endregion

        #region Public Properties

        public TemplateEditViewModel<T> ViewModel
        {
            get => _viewModel;
        }

        #endregion
        
        #region Public Methods

        public void SetupView(TemplateEditViewModel<T> inputViewModel)
        {
            // Dispose original
            if (_viewModel != null)
            {
                // On the first call the field is still null, so nothing is disposed.
                _viewModel.Dispose();
            }

            // Set new
            _viewModel = inputViewModel;
            this.DataContext = inputViewModel;

            // Enable / Disable buttons
            if (typeof(T).GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHasTemplateGenerator<>)))
            {
                // Reached only when T implements some form of IHasTemplateGenerator<>. The parent
                // is cast to IHasTemplateGenerator<T>, and the generator button is enabled only if
                // its generator has at least one parameter; a generator with zero parameters
                // leaves it disabled.
                TemplateGenerator<T> generator = (_viewModel.ParentObject as IHasTemplateGenerator<T>).Generator;
                generatorButtonName.IsEnabled = generator.Parameters.Count > 0;
            }

            // Handle events
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithParameters.Parameters.Values)
            {
                // Every top-level parameter sends its changes to the view model's
                // ReactOnParameterChanged.
                parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GroupTemplateParameter<T> group in _viewModel.ParentObjectWithParameters.Parameters.Values.OfType<GroupTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in group.Parameters.Values)
                {
                    // Parameters inside a group are reached through the group's own collection,
                    // one level deep.
                    parameter.ParameterChanged += new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
                }
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithParameters.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    // Grid columns raise GridRowParameterChanged, which carries an extra int, and
                    // feed ReactOnGridRowChanged instead.
                    parameter.GridRowParameterChanged += new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }
            
            // Setup
            contentControl.Content = new TemplateDefinitionView<T>(_viewModel.ParentObject, null, this);
            // The definition view is built for the parent with no generator; parents that
            // implement IHasDialogSize then size the window.
            if (_viewModel.ParentObject is IHasDialogSize entityWithSize) entityWithSize.SetSizeToDialog(this);
        }

        #endregion

        #region Events

        protected override void GeneratorButton_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when a Material can be assigned to T; the window is then handed to the
            // material command as a TemplateEditWindow<Material>.
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                MaterialDialogCommand.Instance.GenerateMaterial(this as TemplateEditWindow<Material>);
            }
        }
        protected override void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult closes it and makes that
            // call return false.
            DialogResult = false;
        }
        
        /// <summary>
        /// Focusing the clicked button first takes focus from any TextBox being edited, whose Text
        /// binding by default updates on lost focus. This way typed values reach the view model
        /// before ResponseOnOKClick reads them.
        /// </summary>
        protected override void OKButton_Click(object sender, RoutedEventArgs e)
		{
            ((Button)sender)?.Focus();

            // Finalize changes
            if(_viewModel.ResponseOnOKClick())
            {
                // If ResponseOnOKClick returns false, the dialog stays open for more edits.
                DialogResult = true;
            }
		}
        
        /// <summary>
        /// On every activation the name box takes focus with its whole text selected, so typing
        /// replaces the name.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Select focus
            textBoxMaterialName.Focus();                        // Simulate user focus
            textBoxMaterialName.SelectAll();                    // Select all text in a Textbox
        }

        #endregion
        
        #region IDisposable
        ///<inheritdoc/>
        public void Dispose()
        {
            // Unhandle events
            foreach (TemplateParameter<T> parameter in _viewModel.ParentObjectWithParameters.Parameters.Values)
            {
                // A fresh delegate removes the earlier one because delegates compare equal when
                // their target and method match. These loops mirror the subscriptions SetupView
                // made for the current view model.
                parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
            }
            foreach (GroupTemplateParameter<T> group in _viewModel.ParentObjectWithParameters.Parameters.Values.OfType<GroupTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in group.Parameters.Values)
                {
                    parameter.ParameterChanged -= new Action<TemplateParameter<T>, object, string>(_viewModel.ReactOnParameterChanged);
                }
            }
            foreach (GridTemplateParameter<T> grid in _viewModel.ParentObjectWithParameters.Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (TemplateParameter<T> parameter in grid.Columns)
                {
                    parameter.GridRowParameterChanged -= new Action<TemplateParameter<T>, int, object, string>(_viewModel.ReactOnGridRowChanged);
                }
            }

            // Dispose TemplateDefinitionView
            if (contentControl.Content is TemplateDefinitionView<T> view)
            {
                view.Dispose();
            }
        }
        #endregion
    }
}
