/*
 * Holds one data series for the diagram together with its display metadata, and raises
 * PropertyChanged whenever a property actually changes. A series may be bound to a monitor
 * component through Data. Each time that binding is set, the monitor name and component index are
 * refreshed from it, and so are the title and colour when AutoUpdateLabels is on. Colours come
 * from a static cache shared by every instance, so series that point at the same monitor component
 * get the same colour.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Media;

using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Rapresenta una serie di dati e i rispettivi metadati.
    /// Viene utilizzato per la rappresentazione dei dati all'interno del componente del Diagram
    /// </summary>
    public class DiagramSeries : INotifyPropertyChanged
    {
        #region STATIC

        /// <summary>
        /// Shared by all instances, it maps a key built from monitor name plus component index to
        /// the colour handed out the first time that key was seen, so a recreated series gets the
        /// same colour again.
        /// </summary>
        static Dictionary<string, Color> colorCache = new Dictionary<string, Color>();

        /// <summary>
        /// Dato il numero di serie calcolalo sulla stringa di identificazione che verrai visualizzata
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetLabel(int index)
        {
            // For example, index 3 gives "m3", and GetNumberFromLabel turns it back into 3.
            return string.Format("m{0}", index);
        }

        public static int GetNumberFromLabel(string label)
        {
            // Drops the first character and parses the rest, so "m3" gives 3. A label without
            // digits after its first character makes int.Parse throw, and a null or empty label
            // also throws.
            return int.Parse(label.Substring(1));
        }

        #endregion //STATIC

        #region CONSTRUCTORS

        /// <summary>
        /// With no component, setup leaves the title empty and assigns no colour, since MonitorName
        /// stays null.
        /// </summary>
        public DiagramSeries()
            : this(null, (OutputMonitorComponent)null)
        {

        }

        public DiagramSeries(string label)
            : this(label, (OutputMonitorComponent)null)
        {

        }

        /// <summary>
        /// Identifies the component by name and index without holding it; because MonitorName is
        /// set, a colour is still taken from the shared cache.
        /// </summary>
        public DiagramSeries(string label, string monitorName, int componentIndex)
        {
            this.label = label;
            this.data = null;
            this.monitorName = monitorName;
            this.componentIndex = componentIndex;

            // The defaults must come first, because setupPropertiesDependingOnMonitorData reads
            // AutoUpdateLabels, which stays false until initDefaultValues sets it.
            initDefaultValues();
            setupPropertiesDependingOnMonitorData();
        }

        public DiagramSeries(string label, OutputMonitorComponent monitorComponent)
        {
            this.label = label;
            this.data = monitorComponent;

            initDefaultValues();
            setupPropertiesDependingOnMonitorData();
        }

        #endregion //CONSTRUCTORS

        #region PROPERTY

        private OutputMonitorComponent data;
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                if(label != value)
                {
                    this.label = value;
                    this.OnPropertyChanged("Label");
                }
            }
        }

        private bool show;
        /// <summary>
        /// Indica se mostrare la serie sul diagramma
        /// </summary>
        public bool Show
        {
            get
            {
                return this.show;
            }
            set
            {
                if (this.show != value)
                {
                    this.show = value;
                    this.OnPropertyChanged("Show");
                }
            }
        }

        public OutputMonitorComponent Data
        {
            get
            {
                return this.data;
            }
            set
            {
                if(this.data != value)
                {
                    this.data = value;
                    // The derived properties are refreshed, raising their own change events,
                    // before "Data" itself is announced.
                    this.setupPropertiesDependingOnMonitorData();
                    this.OnPropertyChanged("Data");
                }
            }
        }

        private string monitorName;
        /// <summary>
        /// Il nome del monitor, necessario 
        /// </summary>
        public string MonitorName
        {
            get
            {
                return this.monitorName;
            }
            set
            {
                if(this.monitorName != value)
                {
                    this.monitorName = value;
                    this.OnPropertyChanged("MonitorName");
                }
            }
        }

        private int componentIndex;
        /// <summary>
        /// Indice del componente all'interno del monitor
        /// </summary>
        public int ComponentIndex
        {
            get
            {
                return this.componentIndex;
            }
            set
            {
                if(this.componentIndex != value)
                {
                    this.componentIndex = value;
                    this.OnPropertyChanged("ComponentIndex");
                }
            }
        }

        string title;
        /// <summary>
        /// Il titolo descrittivo della serie
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        Color color;
        /// <summary>
        /// Il colore della serie
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                if(this.color != value)
                {
                    this.color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        double multiplier;
        /// <summary>
        /// Ogni valore della serie viene moltiplicato per questo numero. Default 1
        /// </summary>
        public double Multiplier
        {
            get { return multiplier; }
            set
            {
                if(this.multiplier != value)
                {
                    this.multiplier = value;
                    this.OnPropertyChanged("Multiplier");
                }
            }
        }

        string label;
        bool autoUpdateLabels;
        /// <summary>
        /// Indica se la serie ha il titolo o il colore automaticamente aggiornati in base alle proprietà del componente del atena
        /// </summary>
        public bool AutoUpdateLabels
        {
            get
            {
                return this.autoUpdateLabels;
            }
            set
            {
                if(this.autoUpdateLabels != value)
                {
                    this.autoUpdateLabels = value;
                    this.OnPropertyChanged("AutoUpdateLabels");
                }
            }
        }

        #endregion //PROPERTY

        #region EVENTS

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Removes every subscriber at once; later changes notify nobody until handlers are
        /// attached again.
        /// </summary>
        public void ResetEvents()
        {
            this.PropertyChanged = null;
        }

        #endregion //EVENTS

        #region METHODS

        void initDefaultValues()
        {
            // A series starts visible, unscaled and with automatic title and colour.
            this.show = true;
            this.multiplier = 1;
            this.AutoUpdateLabels = true;
        }

        void setupPropertiesDependingOnMonitorData()
        {
            if (this.Data != null)
            {
                // Setting these through the properties raises change events only when the values
                // differ.
                this.MonitorName = this.Data.ParentMonitor.Name;
                this.ComponentIndex = this.Data.Index;
                if (this.AutoUpdateLabels)
                    this.Title = this.Data.Title;
            }
            else
            {
                // When the component is removed, MonitorName and ComponentIndex keep their
                // previous values and only the title is cleared.
                if(this.AutoUpdateLabels)
                    this.Title = string.Empty;
            }
            if(this.AutoUpdateLabels && this.MonitorName != null)
            {
                // The key is a plain concatenation, so monitor "Mon" with index 2 gives "Mon2".
                string index = this.MonitorName + this.ComponentIndex.ToString();
                Color color;
                // A new key takes the next default colour in order of first appearance.
                // colorCache.Count is read before the new entry is added, so the first key gets
                // colour 0 and the second colour 1, and with five default colours the sixth
                // distinct key wraps back to colour 0.
                if (!colorCache.TryGetValue(index, out color))
                    color = colorCache[index] = Diagram.DefaultColorsOfSeries[colorCache.Count % Diagram.DefaultColorsOfSeries.Length];
                this.Color = color;
            }
        }

        #endregion //METHODS
    }
}
