/*
 * Builds the state behind the main menu: two commands that show or create windows, and a set of
 * computed Visibility and bool properties that decide which menu items appear or are enabled. Each
 * getter reads the current settings singletons, the material templates, the recent-file
 * collections or the presence of plug-in DLLs each time it is evaluated; nothing is cached.
 * Bindings only re-read a value when a change notification is raised. The constructor subscribes
 * to the shared space-type and analysis-type change events, and the handlers raise notifications
 * for the properties that depend on those types. UpdateMaterialsVisibility can also be called from
 * outside to refresh the material items.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// ViewModel del menú superior. Propiedades expuestas:
    /// -XXVisibility: Visibility del elemento XX en la vista.
    /// </summary>
    public class MainMenuViewModel: ObservableObject
    {
        #region Constructors
        /// <summary>
        /// Both commands are created before any binding can read them. The event subscriptions are
        /// what keep the model and material menu items in step with the project's settings after
        /// the menu is first drawn.
        /// </summary>
        public MainMenuViewModel()
        {
            _showWindowCommand = new RelayCommand(showWindowExecute);
            _createNewWindowCommand = new RelayCommand(createNewWindowExecute);

            // Neither handler uses sender or the event arguments; they only tell bindings to
            // re-read getters that query the singletons again.
            SharedSettingsObject.AnalysisTypeChanged += AnalysisTypeChanged_Execute;
            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
        }
        #endregion //Constructors

        #region Properties

        #region File menu

        /// <summary>
        /// Comando que muestra una ventana.
        /// </summary>
        public ICommand ShowWindowCommand
        {
            get
            {
                return _showWindowCommand;
            }
        }
        /// <summary>
        /// Assigned once in the constructor, so ShowWindowCommand returns the same instance for the
        /// life of the view model.
        /// </summary>
        private RelayCommand _showWindowCommand;


        /// <summary>
        /// Comando que crea una nueva ventana.
        /// </summary>
        public ICommand CreateNewWindowCommand
        {
            get
            {
                return _createNewWindowCommand;
            }
        }
        /// <summary>
        /// Also assigned once in the constructor; its handler only acts on the ModelView window
        /// name.
        /// </summary>
        private RelayCommand _createNewWindowCommand;

        #endregion //File menu

        #region Model menu

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility OnlyIn3dVisibility
        {
            get
            {
                // Reads the space type from PreProject.Instance. It is re-read when
                // SpaceTypeChanged fires, through SpaceTypeChanged_Execute.
                return (PreProject.Instance.SpaceType == SpaceType.Atena3D) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility OnlyInAxisymmetricVisibility
        {
            get
            {
                // Reads the space type from ProjectSettings.Instance rather than PreProject. It is
                // refreshed by the same SpaceTypeChanged handler.
                return (ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion //Model menu

        #region Materials menu

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility ElasticsVisibility
        {
            get
            {
                // The item is visible when at least one template material has type Elastic and
                // lists the current analysis type. For example, if only Steel and Elastic
                // templates include the current type, this and SteelsVisibility are Visible and
                // the other material items are Collapsed. With no templates at all, every material
                // item is Collapsed.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Elastic) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility ConcretesVisibility
        {
            get
            {
                // Same rule as the elastic item, filtered on the Concrete material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Concrete) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility InterfacesVisibility
        {
            get
            {
                // Same rule, filtered on the Interface material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Interface) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility ReinforcementsVisibility
        {
            get
            {
                // Same rule, filtered on the Reinforcement material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Reinforcement) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility SoilRocksVisibility
        {
            get
            {
                // Same rule, filtered on the SoilRock material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.SoilRock) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility SpringsVisibility
        {
            get
            {
                // Same rule, filtered on the Spring material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Spring) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility SteelsVisibility
        {
            get
            {
                // Same rule, filtered on the Steel material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Steel) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility TransportsVisibility
        {
            get
            {
                // Same rule, filtered on the Transport material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Transport) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Indica la visibilidad del elemento de menú.
        /// </summary>
        public Visibility CreepsVisibility
        {
            get
            {
                // Same rule, filtered on the Creep material type.
                return (TemplatesManager.Materials.Count(m => m.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && m.Type == MaterialType.Creep) > 0) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion //Materials menu


        #region Modelling menu

        public Visibility RETypeVisibility
        {
            get
            {
                // Visible for every analysis type except GCode. AnalysisTypeChanged_Execute raises
                // its notification so the item hides as soon as a project switches to GCode.
                return (ProjectSettings.Instance.AnalysisType == AnalysisType.GCode) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion

        #region Tools menu

        public Visibility TestMenuVisibility
        {
            get
            {
                // Returns Collapsed in every case, so whatever menu item binds to it is never
                // shown.
                return Visibility.Collapsed;
            }
        }

        #endregion //Tools menu


        #region Recents project menu

        /// <summary>
        /// Lista de proyectos recientes.
        /// </summary>
        public Collections.RecentFilesCollection RecentProjectsList
        {
            get
            {
                // Returns the shared collection held by DataCenter, so the menu lists whatever
                // entries that collection currently holds.
                return DataCenter.Instance.RecentProjects;
            }
        }

        public bool RecentProjectsEnabled
        {
            get
            {
                // False when the collection is null or empty, so the submenu is disabled rather
                // than opened empty. No notification for this property is raised here.
                return RecentProjectsList != null && RecentProjectsList.Count > 0;
            }
        }

        #endregion //Recents project menu


        #region Recents imports menu

        /// <summary>
        /// Lista de importaciones recientes.
        /// </summary>
        public Collections.RecentFilesCollection RecentImportsList
        {
            get
            {
                // Shared recent-imports collection from DataCenter, read on every access.
                return DataCenter.Instance.RecentImports;
            }
        }

        public bool RecentImportsEnabled
        {
            get
            {
                // Same null-or-empty rule as RecentProjectsEnabled, applied to the imports list.
                return RecentImportsList != null && RecentImportsList.Count > 0;
            }
        }

        #endregion //Recents imports menu


        #region Import

        public Visibility ImportIgesVisibility
        {
            get
            {
                // The IGES import item appears only when its plug-in DLL exists at the path from
                // AppFoldersHelper. The file check runs each time the binding reads the value.
                return File.Exists(AppFoldersHelper.ImportIgesDllPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ImportIfcVisibility
        {
            get
            {
                // Same file-existence rule, using the IFC import DLL path.
                return File.Exists(AppFoldersHelper.ImportIfcDllPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ImportGidVisibility
        {
            get
            {
                // Same file-existence rule, using the GiD import DLL path.
                return File.Exists(AppFoldersHelper.ImportGidDllPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ImportAtenaEngineeringVisibility
        {
            get
            {
                // Same file-existence rule, using the Atena Engineering import DLL path.
                return File.Exists(AppFoldersHelper.ImportAtenaEngineeringDllPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ImportGCodeEnabled
        {
            get
            {
                // All three conditions must hold: the G-code DLL exists, 3D printing is available
                // and the project analysis type is GCode. The null-conditional makes a null
                // ProjectSettings instance compare as not GCode, which gives false. Only an
                // analysis-type change raises its notification here.
                return File.Exists(AppFoldersHelper.ImportGCodeDllPath)
                    && ActiveState.IsAvailable3dPrinting
                    && ProjectSettings.Instance?.AnalysisType == AnalysisType.GCode;
            }
        }

        public Visibility ImportDxfVisibility
        {
            get
            {
                // Same file-existence rule, using the DXF import DLL path.
                return File.Exists(AppFoldersHelper.ImportDxfDllPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion //Import

        #endregion //Properties

        #region Other methods

        /// <summary>
        /// Raises a notification for each of the nine material visibility properties, so any new
        /// material menu property must be added here too or it will not refresh.
        /// </summary>
        public void UpdateMaterialsVisibility()
        {
            RaisePropertyChanged(() => ElasticsVisibility);
            RaisePropertyChanged(() => ConcretesVisibility);
            RaisePropertyChanged(() => InterfacesVisibility);
            RaisePropertyChanged(() => ReinforcementsVisibility);
            RaisePropertyChanged(() => SoilRocksVisibility);
            RaisePropertyChanged(() => SpringsVisibility);
            RaisePropertyChanged(() => SteelsVisibility);
            RaisePropertyChanged(() => CreepsVisibility);
            RaisePropertyChanged(() => TransportsVisibility);
        }


        private void showWindowExecute(object parameter)
        {
            // An int parameter is a model view index that is handed to SwitchModelViewVisibility.
            // No name parsing is attempted for it.
            if (parameter is int)
            {
                var i = (int)parameter;
                PreWindowManager.Instance.SwitchModelViewVisibility(i);
            }
            else if (parameter != null)
            {
                // Any other non-null parameter is turned into text and matched by name against two
                // enums. Enum.TryParse also accepts numeric strings, so a text number can match a
                // member by value.
                var s = parameter.ToString();
                if (Enum.TryParse<AnchorableWindows>(s, out AnchorableWindows a))
                {
                    PreWindowManager.Instance.ShowAnchorableWindow(a);
                }

                // This parse runs whether or not the anchorable-window parse succeeded, so a name
                // that exists in both enums triggers both actions.
                if (Enum.TryParse<DialogTypes>(s, out DialogTypes d))
                {
                    // Of the dialog types, only Messages opens a dialog, and each time it does so
                    // with a new MessagesViewModel.
                    if(d == DialogTypes.Messages)
                        PreWindowManager.Instance.ShowDialog(DialogTypes.Messages, false, new MessagesViewModel());
                }
            }
        }

        private void createNewWindowExecute(object parameter)
        {
            // Only the ModelView name creates a window. Other names, unparsable text and null are
            // ignored.
            if (parameter != null && Enum.TryParse<AnchorableWindows>(parameter.ToString(), out var a) && a == AnchorableWindows.ModelView)
            {
                var vm = PreWindowManager.Instance.CreateModelViewVM();
                // The new model view's view model is focused right after creation so it comes to
                // the front.
                PreWindowManager.Instance.FocusAnchorableWindow(vm);
            }
        }
        #endregion //Other methods

        #region Change translations

        private void SpaceTypeChanged_Execute(object sender, EventArgs e)
        {
            // Space type only affects the two model menu items, so only those two are re-queried.
            RaisePropertyChanged(() => this.OnlyIn3dVisibility);
            RaisePropertyChanged(() => this.OnlyInAxisymmetricVisibility);
        }

        private void AnalysisTypeChanged_Execute(object sender, EventArgs e)
        {
            // The analysis type affects the material items, the RE type item and the G-code import
            // item, so all of them are re-queried here.
            UpdateMaterialsVisibility();
            RaisePropertyChanged(() => this.RETypeVisibility);
            RaisePropertyChanged(() => this.ImportGCodeEnabled);
        }        
        #endregion
    }
}
