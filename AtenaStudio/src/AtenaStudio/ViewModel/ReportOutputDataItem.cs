/*
 * One output-data entry in a report. It owns a DataRequestViewModel configured with the CSV format
 * checked and locked and its confirmation dialog turned off. Its getters turn that view model's
 * current selection into report text: the data name, the domain, the location and the aggregation
 * option. IsEnabled changes notify the parent ReportCreatorViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RennoVex;
using CALMENO.GeometryLibrary;
using RLO = RennoVex;
using DRC_Comm = RennoVex;
using AvalonDock;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    public class ReportOutputDataItem : ViewModelBase
    {
        private ReportCreatorViewModel parentViewModel;
        private DataRequestViewModel dataRequestVM;

        private string title;
        private bool enabled;


        public ReportOutputDataItem(IEnumerable<string> alreadyUsedNames, ReportCreatorViewModel parentViewModel)
        {
            this.parentViewModel = parentViewModel;
            this.dataRequestVM = new DataRequestViewModel();
            this.dataRequestVM.IsEnabledCSVFormat = false;
            this.dataRequestVM.IsCheckedCSVFormat = true;
            this.dataRequestVM.ShowConfirmationDialog = false;

            // The prefix "Output data " together with the names already in use gives
            // GetSuitableName what it needs to pick a title for this entry.
            this.Title = HelperFunctions.GetSuitableName("Output data ", alreadyUsedNames);
            // The field starts false, so this assignment goes through the setter and calls the
            // parent's UpdateIsEnabledProperties during construction; parentViewModel is assigned
            // first for that reason.
            this.IsEnabled = true;
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        public bool IsEnabled
        {
            get { return this.enabled; }
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                    if (this.parentViewModel != null)
                    {
                        this.parentViewModel.UpdateIsEnabledProperties();
                    }
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        public DataRequestViewModel DataRequestVM
        {
            get
            {
                return this.dataRequestVM;
            }
        }

        public string OutputCommand
        {
            get
            {
                // Returns null while no data type is selected, so callers can skip entries that
                // request nothing.
                if (DataRequestVM.FilteredDataTypes.FirstOrDefault(d => d.IsSelected) == null)
                {
                    return null;
                }
                return DataRequestVM.OutputCommand;
            }
        }

        public void UpdateDataRequestVM()
        {
            // Re-raises the notification for the same instance so bindings re-read the view
            // model's state.
            OnPropertyChanged("DataRequestVM");
        }

        public string GetOutputName()
        {
            // Uses the first selected data type and converts its name for display. With nothing
            // selected it returns null.
            var d = DataRequestVM.FilteredDataTypes.FirstOrDefault(f => f.IsSelected);
            if (d != null)
            {
                return StringToNicerStringConverter.Instance.Convert(d.Name);
            }
            return null;
        }

        public string GetOutputDomain()
        {
            // A layer or selection domain is quoted by name, so layer L1 gives "L1" in quotes. If
            // the chosen domain has no layer or selection, the text falls back to "whole
            // structure".
            if (DataRequestVM.SelectedOutputDomain == OutputDomainType.PreLayer && 
                DataRequestVM.SelectedLayer != null)
            {
                return "\"" + dataRequestVM.SelectedLayer.Name + "\"";
            }

            if (DataRequestVM.SelectedOutputDomain == OutputDomainType.Selection &&
                DataRequestVM.SelectedSelection != null)
            {
                return "\"" + dataRequestVM.SelectedSelection.Name + "\"";
            }

            return "whole structure";
        }

        public string GetOutputLocation()
        {
            return StringToNicerStringConverter.Instance.Convert(DataRequestVM.SelectedDataLocation);
        }

        public string GetOutputOption()
        {
            // Checked in this order, and the first keyword found anywhere in the command wins,
            // returned in lower case: a command containing MAXIMUM gives "maximum". With no
            // keyword present it returns null. This reads DataRequestVM.OutputCommand directly
            // rather than the guarded OutputCommand property.
            foreach (var item in new string[] { "SUMMATION", "MINIMUM", "MAXIMUM", "AVERAGE" })
            {
                if (DataRequestVM.OutputCommand.Contains(item))
                {
                    return item.ToLower();
                }
            }
            return null;
        }
    }
}
