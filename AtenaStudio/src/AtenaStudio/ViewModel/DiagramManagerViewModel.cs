/*
 * Lets the user show, edit, copy, create and remove the project's result diagrams, doing the
 * window work through WindowManager. DiagramsList holds the same collection object as the
 * project's Diagrams, so removals here change the project. A diagram's document window is named
 * GeneralDiagram plus "_" plus the diagram's guid string; showSelectedDiagram and removeDiagram
 * both build this name. The create and copy commands select the new diagram, then open its
 * property editor with a pre-close action that removes the selected diagram.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using System.Windows.Input;

namespace AtenaStudio.ViewModel
{
    public class DiagramManagerViewModel : DialogViewModel
    {
        private RelayCommand showDiagramCommand;
        private RelayCommand editDiagramCommand;
        private RelayCommand removeDiagramCommand;
        private RelayCommand removeAllDiagramsCommand;
        private RelayCommand createNewDiagramCommand;
        private RelayCommand makeCopyOfDiagramCommand;
        private Diagram selectedDiagram;
        /// <summary>
        /// Taken once from WindowManager.CurrentInstance in the constructor.
        /// </summary>
        private WindowManager windowManager;

        public DiagramManagerViewModel()
        {
            this.windowManager = WindowManager.CurrentInstance;
            this.showDiagramCommand = new RelayCommand(this.showDiagramExecute, this.diagramActionCanExecute);
            this.editDiagramCommand = new RelayCommand(this.editDiagramExecute, this.diagramActionCanExecute);
            this.removeDiagramCommand = new RelayCommand(this.removeDiagramExecute, this.diagramActionCanExecute);
            this.removeAllDiagramsCommand = new RelayCommand(this.removeAllDiagramsExecute, this.removeAllDiagramsCanExecute);
            this.createNewDiagramCommand = new RelayCommand(this.createNewDiagramExecute);
            this.makeCopyOfDiagramCommand = new RelayCommand(this.makeCopyOfDiagramExecute, this.diagramActionCanExecute);

            // Without a current analysis DiagramsList stays null: removeDiagram then does nothing
            // and removeAllDiagramsCanExecute returns false.
            if (Analysis.Current != null)
            {
                // A reference to the project's collection, not a copy.
                this.DiagramsList = Analysis.Current.ParentProject.Diagrams;
            }
        }

        /// <summary>
        /// Gets a collection of all results diagrams.
        /// </summary>
        public ObservableCollection<Diagram> DiagramsList { get; private set; }

        /// <summary>
        /// Gets and sets currently selected diagram.
        /// </summary>
        public Diagram SelectedDiagram
        {
            get
            {
                return this.selectedDiagram;
            }

            set
            {
                if (this.selectedDiagram != value)
                {
                    this.selectedDiagram = value;

                    // Selecting a diagram shows it only when a window for it is already open;
                    // selecting one without a window does not open one.
                    if (this.windowManager.DiagramWindows.Any(dw => dw.Diagram == this.selectedDiagram))
                    {
                        this.showSelectedDiagram();
                    }

                    OnPropertyChanged("SelectedDiagram");
                }
            }
        }

        /// <summary>
        /// Gets a command which should be executed when showing a diagram.
        /// </summary>
        public ICommand ShowDiagramCommand
        {
            get
            {
                return this.showDiagramCommand;
            }
        }

        /// <summary>
        /// Gets a command which should be executed when editing diagram properties.
        /// </summary>
        public ICommand EditDiagramCommand
        {
            get
            {
                return this.editDiagramCommand;
            }
        }

        /// <summary>
        /// Gets a command which should be executed when removing a diagram.
        /// </summary>
        public ICommand RemoveDiagramCommand
        {
            get
            {
                return this.removeDiagramCommand;
            }
        }

        /// <summary>
        /// Gets a command which should be executed when removing all diagrams.
        /// </summary>
        public ICommand RemoveAllDiagramsCommand
        {
            get
            {
                return this.removeAllDiagramsCommand;
            }
        }

        /// <summary>
        /// Gets a command which should be executed when creating a new diagram.
        /// </summary>
        public ICommand CreateNewDiagramCommand
        {
            get
            {
                return this.createNewDiagramCommand;
            }
        }

        /// <summary>
        /// Gets a command which should be executed when making a copy of a diagram.
        /// </summary>
        public ICommand MakeCopyOfDiagramCommand
        {
            get
            {
                return this.makeCopyOfDiagramCommand;
            }
        }

        private void showDiagramExecute(object param)
        {
            this.showSelectedDiagram();
        }

        private void showSelectedDiagram()
        {
            if (this.selectedDiagram == null)
            {
                return;
            }

            // Must match the name built in removeDiagram, or closing would miss the window.
            this.windowManager.ShowWindow(DocumentWindows.GeneralDiagram + "_" + this.selectedDiagram.GetGuidString());
        }

        private void editDiagramExecute(object param)
        {
            if (this.selectedDiagram == null)
            {
                return;
            }

            this.windowManager.EditPropertiesOfDiagram(this.selectedDiagram);
        }

        private void removeDiagramExecute(object param)
        {
            this.removeDiagram(this.selectedDiagram);
        }

        private void removeDiagram(Diagram diagramToRemove)
        {
            if (diagramToRemove == null)
            {
                return;
            }

            if (this.DiagramsList != null)
            {
                // The window is closed first, then the diagram is taken out of the project's list.
                this.windowManager.CloseDocumentWithName(DocumentWindows.GeneralDiagram + "_" + diagramToRemove.GetGuidString());
                this.DiagramsList.Remove(diagramToRemove);
            }
        }

        private void removeAllDiagramsExecute(object param)
        {
            if (this.DiagramsList != null)
            {
                // ToList takes a snapshot because removeDiagram removes items from DiagramsList;
                // enumerating the ObservableCollection itself while it changes would throw
                // InvalidOperationException.
                foreach (Diagram diagram in this.DiagramsList.ToList())
                {
                    this.removeDiagram(diagram);
                }
            }
        }

        private bool removeAllDiagramsCanExecute(object param)
        {
            // Disabled when there is no list or it is empty.
            return (this.DiagramsList != null) && (this.DiagramsList.Count > 0); 
        }

        private bool diagramActionCanExecute(object param)
        {
            // Shared by show, edit, remove and copy: enabled only while a diagram is selected.
            return this.selectedDiagram != null; 
        }

        private void createNewDiagramExecute(object param)
        {
            // A string parameter names an existing window. That window is shown and, if the active
            // document is then a DiagramWindow, its diagram is selected. No property editor is
            // opened on this path.
            var windowName = param as string;

            if (!string.IsNullOrEmpty(windowName))
            {
                this.windowManager.ShowWindow(windowName);
                var dw = this.windowManager.ActiveDocument as DiagramWindow;

                if (dw != null)
                {
                    this.SelectedDiagram = dw.Diagram;
                }

                return;
            }

            // Otherwise a new general diagram window is added, its diagram is selected, and its
            // properties are edited.
            DiagramWindow newDiagramWindow = this.windowManager.AddNewDiagramWindow(DocumentWindows.GeneralDiagram, false);
            this.SelectedDiagram = newDiagramWindow.Diagram;

            // Reads selectedDiagram when it runs, not when it is created, so it removes whatever
            // is selected at that moment.
            Action preclose = () =>
            {
                this.removeDiagram(this.selectedDiagram);
            };

            this.windowManager.EditPropertiesOfDiagram(this.SelectedDiagram, preclose);
        }

        private void makeCopyOfDiagramExecute(object param)
        {
            if (this.selectedDiagram == null)
            {
                return;
            }

            Diagram newDiagram;
            // The out parameter receives the copy; selecting it makes the editor and the pre-close
            // action target the copy rather than the source.
            this.windowManager.AddNewDiagramWindowAsCopyOf(this.selectedDiagram, out newDiagram);
            this.SelectedDiagram = newDiagram;

            Action preclose = () =>
            {
                this.removeDiagram(this.selectedDiagram);
            };

            this.windowManager.EditPropertiesOfDiagram(this.SelectedDiagram, preclose);
        }
    }
}
