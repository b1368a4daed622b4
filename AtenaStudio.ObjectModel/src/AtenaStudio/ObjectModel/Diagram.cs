using RennoVex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Diagram je trida prezentujici jeden 2D diagram v aplikaci AtenaStudio.
    /// Je serializovatelna.
    /// </summary>
    public class Diagram : INotifyPropertyChanged
    {
        #region properties
        /// <summary>
        /// Verze datovych struktur pouzivanych temito tridami.
        /// </summary>
        public const int VersionId = 3;

        /// <summary>
        /// Vychozi barvy serii diagramu.
        /// </summary>
        public static readonly Color[] DefaultColorsOfSeries = new Color[]
        {
            Colors.Green, Colors.Blue, Colors.Red, Colors.Magenta,
            Colors.Orange, Colors.Brown, Colors.DarkGreen, Colors.Gray
        };

        /// <summary>
        /// Nazev diagramu (zobrazovan v seznamu, serializovan).
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Druh trackingu (sledovani) monitoru, ktery je pouzivan pro
        /// ziskani dat pro diagram (serializovan).
        /// </summary>
        public TrackingOptions MonitorType
        {
            get
            {
                return monitorType;
            }
            set
            {
                if (monitorType != value)
                {
                    monitorType = value;
                    OnPropertyChanged("MonitorType");
                }
            }
        }

        /// <summary>
        /// Jmeno monitoru, kde lze najit horizontalni osu hodnoty pro diagram.
        /// Je pouzito pro pro serializaci/deserializaci.
        /// </summary>
        public string MonitorName
        {
            get
            {
                return monitorName;
            }
            set
            {
                if (monitorName != value)
                {
                    monitorName = value;
                    OnPropertyChanged("MonitorName");
                }
            }
        }

        /// <summary>
        /// Index slozky monitoru, kde lze najit horizontalni osu hodnoty pro diagram.
        /// Je pouzito pro serializaci/deserializaci.
        /// </summary>
        public int ComponentIndex
        {
            get
            {
                return componentIndex;
            }
            set
            {
                if (componentIndex != value)
                {
                    componentIndex = value;
                    OnPropertyChanged("ComponentIndex");
                }
            }
        }

        /// <summary>
        /// Staticka slozka monitoru, ktera obsahuje data, ktera budou vyuzity jako horizontalni osa diagramu
        /// (nespecifikovan v konstruktoru nebo null v pripade, ze data nebudou definovana – napr. pri tvorbe
        /// diagramu v dialogu Object list).
        /// </summary>
        public OutputMonitorComponent HorizontalAxisValue
        {
            get
            {
                return horizontalAxisValue;
            }
            set
            {
                if (horizontalAxisValue != value)
                {
                    horizontalAxisValue = value;
                    if (horizontalAxisValue != null)
                    {
                        if (AutoHorizontalAxisLabel)
                        {
                            HorizontalAxisLabel = GetAutoHorizontalAxisLabel();
                        }
                        MonitorName = horizontalAxisValue.ParentMonitor.Name;
                        ComponentIndex = horizontalAxisValue.Index;
                    }
                    OnPropertyChanged("HorizontalAxisValue");
                }
            }
        }

        /// <summary>
        /// Staticke hodnoty slozek monitoru, jez budou vyuzity jako vertikalni osy diagramu
        /// (nespecifikovany v konstruktoru nebo null v pripade, ze data nebudou definovana –
        /// napr. pri tvorbe diagramu v dialogu Object list).
        /// Diagram serii obsahuje informace o stavajicich nastavenich: barva serie, jmeno serie v legende atp.
        /// </summary>
        public ObservableCollection<DiagramSeries> DiagramSeries
        {
            get
            {
                return diagramSeries;
            }
        }

        /// <summary>
        /// Slozene serie z dat.
        /// </summary>
        public ObservableCollection<DiagramComplexSeries> DiagramComplexSeries
        {
            get
            {
                return diagramComplexSeries;
            }
        }

        /// <summary>
        /// Popisek horizontalni osy (nemusi byt prirovnan k obsahu vlastnosti HorizontalAxisValue – muze byt
        /// manualne zmenen).
        /// </summary>
        public string HorizontalAxisLabel
        {
            get
            {
                return horizontalAxisLabel;
            }
            set
            {
                if (horizontalAxisLabel != value)
                {
                    horizontalAxisLabel = value;
                    OnPropertyChanged("HorizontalAxisLabel");
                }
            }
        }

        /// <summary>
        /// Popisek vertikalni osy.
        /// </summary>
        public string VerticalAxisLabel
        {
            get
            {
                return verticalAxisLabel;
            }
            set
            {
                if (verticalAxisLabel != value)
                {
                    verticalAxisLabel = value;
                    OnPropertyChanged("VerticalAxisLabel");
                }
            }
        }

        /// <summary>
        /// True, pokud nastavit shora dolu orientaci vertikalni osy, false naopak
        /// (normalne orientace os v grafech WPF je od spocdi nalevo nahoru/doprava).
        /// </summary>
        public bool SwitchVerticalAxisOrientation
        {
            get
            {
                return switchVerticalAxisOrientation;
            }
            set
            {
                if (switchVerticalAxisOrientation != value)
                {
                    switchVerticalAxisOrientation = value;
                    OnPropertyChanged("SwitchVerticalAxisOrientation");
                }
            }
        }

        /// <summary>
        /// True, pokud nastavit zprava doleva orientaci horizontalni osy, false naopak
        /// (normalne orientace os v grafech WPF je od spocdi nalevo nahoru/doprava).
        /// </summary>
        public bool SwitchHorizontalAxisOrientation
        {
            get
            {
                return switchHorizontalAxisOrientation;
            }
            set
            {
                if (switchHorizontalAxisOrientation != value)
                {
                    switchHorizontalAxisOrientation = value;
                    OnPropertyChanged("SwitchHorizontalAxisOrientation");
                }
            }
        }

        /// <summary>
        /// Zda obratit orientaci hodnot osy Y.
        /// </summary>
        public bool SwitchYValuesOrientation
        {
            get
            {
                return switchYValuesOrientation;
            }
            set
            {
                if (switchYValuesOrientation != value)
                {
                    switchYValuesOrientation = value;
                    OnPropertyChanged("SwitchYValuesOrientation");
                }
            }
        }

        /// <summary>
        /// Nasobek hodnot horizontalni osy.
        /// </summary>
        public double HorizontalAxisValueMultiplier
        {
            get
            {
                return horizontalAxisValueMultiplier;
            }
            set
            {
                if (horizontalAxisValueMultiplier != value)
                {
                    horizontalAxisValueMultiplier = value;
                    OnPropertyChanged("HorizontalAxisValueMultiplier");
                }
            }
        }

        /// <summary>
        /// Tloustka vykreslovanych linii.
        /// </summary>
        public double LineThickness
        {
            get
            {
                return lineThickness;
            }
            set
            {
                if (lineThickness != value)
                {
                    lineThickness = value;
                    OnPropertyChanged("LineThickness");
                }
            }
        }

        /// <summary>
        /// Tloustka vykreslovanych linii mrizky.
        /// </summary>
        public double GridLineThickness
        {
            get
            {
                return gridLineThickness;
            }
            set
            {
                if (gridLineThickness != value)
                {
                    gridLineThickness = value;
                    OnPropertyChanged("GridLineThickness");
                }
            }
        }

        /// <summary>
        /// Velikost teziste bodu (v pixelech).
        /// </summary>
        public double PointSize
        {
            get
            {
                return pointSize;
            }
            set
            {
                if (pointSize != value)
                {
                    pointSize = value;
                    OnPropertyChanged("PointSize");
                }
            }
        }

        /// <summary>
        /// Velikost fontu textu.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                if (fontSize != value)
                {
                    fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// Tloustka (rez) fontu textu.
        /// </summary>
        public DiagramFontWeights FontWeight
        {
            get
            {
                return fontWeight;
            }
            set
            {
                if (fontWeight != value)
                {
                    fontWeight = value;
                    OnPropertyChanged("FontWeight");
                }
            }
        }

        /// <summary>
        /// Urcuje zda je mozne vykreslit legendu.
        /// </summary>
        public bool ShowLegend
        {
            get
            {
                return showLegend;
            }
            set
            {
                if (showLegend != value)
                {
                    showLegend = value;
                    OnPropertyChanged("ShowLegend");
                }
            }
        }

        /// <summary>
        /// Urcuje, zda pridat do diagramu nulovy bod.
        /// </summary>
        public bool AddZeroPoint
        {
            get
            {
                return addZeroPoint;
            }
            set
            {
                if (addZeroPoint != value)
                {
                    addZeroPoint = value;
                    OnPropertyChanged("AddZeroPoint");
                }
            }
        }

        /// <summary>
        /// True, pokud se ma popisek osy X automaticky generovat podle jejich dat.
        /// </summary>
        public bool AutoHorizontalAxisLabel
        {
            get
            {
                return autoHorizontalAxisLabel;
            }
            set
            {
                if (autoHorizontalAxisLabel != value)
                {
                    autoHorizontalAxisLabel = value;
                    if (value)
                    {
                        HorizontalAxisLabel = GetAutoHorizontalAxisLabel();
                    }
                    OnPropertyChanged("AutoHorizontalAxisLabel");
                }
            }
        }

        /// <summary>
        /// True, pokud se ma popisek osy Y automaticky generovat podle jejich dat.
        /// </summary>
        public bool AutoVerticalAxisLabel
        {
            get
            {
                return autoVerticalAxisLabel;
            }
            set
            {
                if (autoVerticalAxisLabel != value)
                {
                    autoVerticalAxisLabel = value;
                    if (value)
                    {
                        VerticalAxisLabel = GetAutoVerticalAxisLabel();
                    }
                    OnPropertyChanged("AutoVerticalAxisLabel");
                }
            }
        }

        /// <summary>
        /// True, pokud jde o defaultni diagram.
        /// NEserializuje se.
        /// </summary>
        public bool IsDefaultDiagram
        {
            get
            {
                return isDefaultDiagram;
            }
            set
            {
                if (isDefaultDiagram != value)
                {
                    isDefaultDiagram = value;
                    OnPropertyChanged("IsDefaultDiagram");
                }
            }
        }

        /// <summary>
        /// Urcuje, zda vykreslit okraj diagramu.
        /// </summary>
        public bool DrawBorder
        {
            get
            {
                return drawBorder;
            }
            set
            {
                if (drawBorder != value)
                {
                    drawBorder = value;
                    OnPropertyChanged("DrawBorder");
                }
            }
        }

        /// <summary>
        /// Vrati Guid ve formatu retezce bez znaku '-'.
        /// </summary>
        public string GetGuidString()
        {
            return guid.ToString("N");
        }

        /// <summary>
        /// Index bodu diagramu, ktery ma byt zvyraznen.
        /// Hodnota null (vychozi) zvyrazneni vypina.
        /// </summary>
        public int? HighlightedPoint
        {
            get { return highlightedPoint; }
            set
            {
                if (highlightedPoint != value)
                {
                    highlightedPoint = value;
                    OnPropertyChanged("HighlightedPoint");
                }
            }
        }

        /// <summary>
        /// Pokud je 'True', meritko osy X se urcuje automaticky.
        /// </summary>
        public bool UseXAutoUnitDistance
        {
            get
            {
                return useXAutoUnitDistance;
            }
            set
            {
                if (useXAutoUnitDistance != value)
                {
                    useXAutoUnitDistance = value;
                    OnPropertyChanged("UseXAutoUnitDistance");
                }
            }
        }

        /// <summary>
        /// Pokud je 'True', meritko osy Y se urcuje automaticky.
        /// </summary>
        public bool UseYAutoUnitDistance
        {
            get
            {
                return useYAutoUnitDistance;
            }
            set
            {
                if (useYAutoUnitDistance != value)
                {
                    useYAutoUnitDistance = value;
                    OnPropertyChanged("UseYAutoUnitDistance");
                }
            }
        }

        /// <summary>
        /// Meritko osy X, pokud nebude pouzit auto rezim osy.
        /// </summary>
        public double XUnitDistance
        {
            get
            {
                return xUnitDistance;
            }
            set
            {
                if (xUnitDistance != value)
                {
                    xUnitDistance = value;
                    OnPropertyChanged("XUnitDistance");
                }
            }
        }

        /// <summary>
        /// Meritko osy Y, pokud nebude pouzit auto rezim osy.
        /// </summary>
        public double YUnitDistance
        {
            get
            {
                return yUnitDistance;
            }
            set
            {
                if (yUnitDistance != value)
                {
                    yUnitDistance = value;
                    OnPropertyChanged("YUnitDistance");
                }
            }
        }

        /// <summary>
        /// Pokud se tato hodnota nastavi na 'True', pak se minimalni hodnota osy X nastavi automaticky.
        /// </summary>
        public bool UseXAutoMinValue
        {
            get
            {
                return useXAutoMinValue;
            }
            set
            {
                if (useXAutoMinValue != value)
                {
                    useXAutoMinValue = value;
                    OnPropertyChanged("UseXAutoMinValue");
                }
            }
        }

        /// <summary>
        /// Pokud se tato hodnota nastavi na 'True', pak se minimalni hodnota osy Y nastavi automaticky.
        /// </summary>
        public bool UseYAutoMinValue
        {
            get
            {
                return useYAutoMinValue;
            }
            set
            {
                if (useYAutoMinValue != value)
                {
                    useYAutoMinValue = value;
                    OnPropertyChanged("UseYAutoMinValue");
                }
            }
        }

        /// <summary>
        /// Pokud se tato hodnota nastavi na 'True', pak se maximalni hodnota osy X nastavi automaticky.
        /// </summary>
        public bool UseXAutoMaxValue
        {
            get
            {
                return useXAutoMaxValue;
            }
            set
            {
                if (useXAutoMaxValue != value)
                {
                    useXAutoMaxValue = value;
                    OnPropertyChanged("UseXAutoMaxValue");
                }
            }
        }

        /// <summary>
        /// Pokud se tato hodnota nastavi na 'True', pak se maximalni hodnota osy Y nastavi automaticky.
        /// </summary>
        public bool UseYAutoMaxValue
        {
            get
            {
                return useYAutoMaxValue;
            }
            set
            {
                if (useYAutoMaxValue != value)
                {
                    useYAutoMaxValue = value;
                    OnPropertyChanged("UseYAutoMaxValue");
                }
            }
        }

        /// <summary>
        /// Hodnota parametru minimalni hodnota osy X v diagramu, pokud nebude zvolen automaticky rezim.
        /// </summary>
        public double XMinValue
        {
            get
            {
                return xMinValue;
            }
            set
            {
                if (xMinValue != value)
                {
                    xMinValue = value;
                    OnPropertyChanged("XMinValue");
                }
            }
        }

        /// <summary>
        /// Hodnota parametru minimalni hodnota osy Y v diagramu, pokud nebude zvolen automaticky rezim.
        /// </summary>
        public double YMinValue
        {
            get
            {
                return yMinValue;
            }
            set
            {
                if (yMinValue != value)
                {
                    yMinValue = value;
                    OnPropertyChanged("YMinValue");
                }
            }
        }

        /// <summary>
        /// Hodnota parametru maximalni hodnota osy X v diagramu, pokud nebude zvolen automaticky rezim.
        /// </summary>
        public double XMaxValue
        {
            get
            {
                return xMaxValue;
            }
            set
            {
                if (xMaxValue != value)
                {
                    xMaxValue = value;
                    OnPropertyChanged("XMaxValue");
                }
            }
        }

        /// <summary>
        /// Hodnota parametru maximalni hodnota osy Y v diagramu, pokud nebude zvolen automaticky rezim.
        /// </summary>
        public double YMaxValue
        {
            get
            {
                return yMaxValue;
            }
            set
            {
                if (yMaxValue != value)
                {
                    yMaxValue = value;
                    OnPropertyChanged("YMaxValue");
                }
            }
        }
        #endregion

        #region fields

        /// <summary>
        /// Staticka slozka monitoru, ktera obsahuje data, ktera budou vyuzity jako horizontalni osa diagramu
        /// (backing field k HorizontalAxisValue).
        /// </summary>
        private OutputMonitorComponent horizontalAxisValue = null;

        /// <summary>
        /// Staticke hodnoty slozek monitoru, jez budou vyuzity jako vertikalni osy diagramu
        /// (backing field k DiagramSeries).
        /// </summary>
        private ObservableCollection<DiagramSeries> diagramSeries = null;

        /// <summary>
        /// Slozene serie z dat (backing field k DiagramComplexSeries).
        /// </summary>
        private ObservableCollection<DiagramComplexSeries> diagramComplexSeries = null;

        /// <summary>
        /// Popisek horizontalni osy (backing field k HorizontalAxisLabel).
        /// </summary>
        private string horizontalAxisLabel = null;

        /// <summary>
        /// Popisek vertikalni osy (backing field k VerticalAxisLabel).
        /// </summary>
        private string verticalAxisLabel = null;

        /// <summary>
        /// Nazev diagramu (backing field k Title).
        /// </summary>
        private string title = null;

        /// <summary>
        /// (backing field k SwitchVerticalAxisOrientation).
        /// </summary>
        private bool switchVerticalAxisOrientation = false;

        /// <summary>
        /// (backing field k SwitchHorizontalAxisOrientation).
        /// </summary>
        private bool switchHorizontalAxisOrientation = false;

        /// <summary>
        /// Tloustka vykreslovanych linii (backing field k LineThickness).
        /// </summary>
        private double lineThickness = 0d;

        /// <summary>
        /// Tloustka vykreslovanych linii mrizky (backing field k GridLineThickness).
        /// </summary>
        private double gridLineThickness = 0d;

        /// <summary>
        /// Velikost fontu textu (backing field k FontSize).
        /// </summary>
        private double fontSize = 0d;

        /// <summary>
        /// Velikost teziste bodu (v pixelech) (backing field k PointSize).
        /// </summary>
        private double pointSize = 0d;

        /// <summary>
        /// Tloustka (rez) fontu textu (backing field k FontWeight).
        /// </summary>
        private DiagramFontWeights fontWeight = DiagramFontWeights.Normal;

        /// <summary>
        /// Urcuje zda je mozne vykreslit legendu.
        /// (backing field k ShowLegend).
        /// </summary>
        private bool showLegend = false;

        /// <summary>
        /// (backing field k AddZeroPoint)
        /// </summary>
        private bool addZeroPoint = false;

        /// <summary>
        /// Druh trackingu (sledovani) monitoru, ktery je pouzivan pro
        /// ziskani dat pro diagram (backing field k MonitorType).
        /// </summary>
        private TrackingOptions monitorType;

        /// <summary>
        /// Guid naseho diagramu (implicitne je diagram vytvoren s nahodnym guidem; pokud deserializujeme diagram,
        /// na jeho Guid se zmenit).
        /// </summary>
        private Guid guid = Guid.NewGuid();

        /// <summary>
        /// Nastaveno na true pokud se prave deserializuje.
        /// </summary>
        private bool deserializing = false;

        /// <summary>
        /// (backing field k MonitorName).
        /// </summary>
        private string monitorName = null;

        /// <summary>
        /// (backing field k ComponentIndex).
        /// </summary>
        private int componentIndex;

        /// <summary>
        /// (backing field k AutoHorizontalAxisLabel)
        /// </summary>
        private bool autoHorizontalAxisLabel = false;

        /// <summary>
        /// (backing field k AutoVerticalAxisLabel)
        /// </summary>
        private bool autoVerticalAxisLabel = false;

        /// <summary>
        /// (backing field k IsDefaultDiagram).
        /// </summary>
        private bool isDefaultDiagram = false;

        /// <summary>
        /// (backing field k HorizontalAxisValueMultiplier).
        /// </summary>
        private double horizontalAxisValueMultiplier;

        /// <summary>
        /// Backing field k this.XUnitDistance property and for proper serialization.
        /// </summary>
        private double xUnitDistance;

        /// <summary>
        /// Backing field k this.YUnitDistance property and for proper serialization.
        /// </summary>
        private double yUnitDistance;

        /// <summary>
        /// Backing field k this.UseXAutoUnitDistance property and for proper serialization.
        /// </summary>
        private bool useXAutoUnitDistance = false;

        /// <summary>
        /// Backing field k this.UseYAutoUnitDistance property and for proper serialization.
        /// </summary>
        private bool useYAutoUnitDistance = false;

        /// <summary>
        /// Backing field k this.UseXAutoMaxValue property and for proper serialization.
        /// </summary>
        private bool useXAutoMaxValue = false;

        /// <summary>
        /// Backing field k this.UseYAutoMaxValue property and for proper serialization.
        /// </summary>
        private bool useYAutoMaxValue = false;

        /// <summary>
        /// Backing field k this.UseXAutoMinValue property and for proper serialization.
        /// </summary>
        private bool useXAutoMinValue = false;

        /// <summary>
        /// Backing field k this.UseYAutoMinValue property and for proper serialization.
        /// </summary>
        private bool useYAutoMinValue = false;

        /// <summary>
        /// Backing field k this.XMinValue property and for proper serialization.
        /// </summary>
        private double xMinValue = 0;

        /// <summary>
        /// Backing field k this.YMinValue property and for proper serialization.
        /// </summary>
        private double yMinValue = 0;

        /// <summary>
        /// Backing field k this.XMaxValue property and for proper serialization.
        /// </summary>
        private double xMaxValue;

        /// <summary>
        /// Backing field k this.YMaxValue property and for proper serialization.
        /// </summary>
        private double yMaxValue;

        /// <summary>
        /// (backing field k SwitchYValuesOrientation).
        /// </summary>
        private bool switchYValuesOrientation;

        /// <summary>
        /// (backing field k DrawBorder).
        /// </summary>
        private bool drawBorder;

        /// <summary>
        /// Index zvyrazneneho bodu diagramu (backing field k HighlightedPoint).
        /// </summary>
        private int? highlightedPoint = null;

        #endregion

        #region ctors and dtor
        /// <summary>
        /// Bezparametricky konstruktor pouzity pro serializovani.
        /// </summary>
        public Diagram()
            : this(string.Empty, TrackingOptions.EachStep, null, null)
        {
        }

        /// <summary>
        /// Konstruktor pouzity pro vytvoreni noveho diagramu.
        /// </summary>
        /// <param name="title">Nazev diagramu (zobraze se v seznamu diagramu).</param>
        /// <param name="monitorType">Druh trackingu, ktery zaznamenava data.</param>
        /// <param name="horizontalAxisValue">Staticka slozka monitoru, ktera obsahuje hodnoty vylepsene jako
        /// titulky horizontalni osy diagramu</param>
        /// <param name="verticalAxisValues">Staticke slozky monitoru, ktere obsahuji hodnoty vylepsene jako
        /// hodnoty diagramu na vertikalnich osach.</param>
        public Diagram(string title, TrackingOptions monitorType, OutputMonitorComponent horizontalAxisValue,
            IEnumerable<OutputMonitorComponent> verticalAxisValues)
        {
            //setup, co si ukladam
            Title = title;
            // Assigned to the field, not the property, so no MonitorType change is raised during
            // construction.
            this.monitorType = monitorType;

            if (horizontalAxisValue != null)
            {
                // Setting the axis component also fills MonitorName and ComponentIndex;
                // AutoHorizontalAxisLabel is still false here, so the title is applied explicitly
                // on the next line.
                HorizontalAxisValue = horizontalAxisValue;
                HorizontalAxisLabel = horizontalAxisValue.Title;
            }

            //uloz hodnoty pro vertikalni osy (diagramove serie)
            HorizontalAxisValueMultiplier = 1.0;
            // Must run before setupVerticalAxisLabelAndShowLegendOption, which reads both
            // collections and would fail on null.
            CreateDiagramSeriesFrom(verticalAxisValues);
            setupVerticalAxisLabelAndShowLegendOption();

            //nastav defaultni hodnoty pro vlastnosti diagramu
            LineThickness = 2;
            GridLineThickness = 1;
            FontSize = 12;
            FontWeight = DiagramFontWeights.Normal;
            PointSize = 0;
            // Overrides the legend state computed just above from the series count, so a new
            // diagram always starts with the legend on.
            ShowLegend = true;
            AddZeroPoint = true;
            // Turning this on recomputes HorizontalAxisLabel, replacing the component title set
            // earlier with the title minus name separators.
            AutoHorizontalAxisLabel = true;
            // Turning this on recomputes VerticalAxisLabel from the series created above.
            AutoVerticalAxisLabel = true;
            SwitchYValuesOrientation = false;
            DrawBorder = false;

            UseXAutoUnitDistance = true;
            UseYAutoUnitDistance = true;
            XUnitDistance = 0.2;
            YUnitDistance = 0.2;

            UseXAutoMinValue = true;
            UseYAutoMinValue = true;
            UseXAutoMaxValue = true;
            UseYAutoMaxValue = true;
            XMinValue = 0;
            YMinValue = 0;
            XMaxValue = 1;
            YMaxValue = 1;
        }

        #endregion

        #region methods

        #region public methods, function and properties
        /// <summary>
        /// Metoda vytvori diagramove serie z kolekce staticky (viz konstruktor – parametr verticalAxisValues).
        /// </summary>
        /// <param name="verticalAxisValues">Kolekce komponent monitoru – je vytvorena diagramova serie pro kazdou slozku monitoru.</param>
        public void CreateDiagramSeriesFrom(IEnumerable<OutputMonitorComponent> verticalAxisValues)
        {
            // Replaces both collections with fresh ones, so both plain and complex series are
            // discarded even in this overload. Listeners holding the old collection objects stay
            // attached to the old instances, and no "DiagramSeries" change is raised for the swap
            // itself.
            diagramSeries = new ObservableCollection<DiagramSeries>();
            diagramSeries.CollectionChanged += diagramSeries_CollectionChanged;
            diagramComplexSeries = new ObservableCollection<DiagramComplexSeries>();
            diagramComplexSeries.CollectionChanged += diagramComplexSeries_CollectionChanged;

            if (verticalAxisValues != null)
            {
                foreach (OutputMonitorComponent component in verticalAxisValues)
                {
                    // Labels are numbered from 1 by current count, so the first series gets
                    // GetLabel(1), the second GetLabel(2) and so on.
                    var label = AtenaStudio.ObjectModel.DiagramSeries.GetLabel(diagramSeries.Count + 1);
                    diagramSeries.Add(new DiagramSeries(label, component));
                }
            }
        }


        /// <summary>
        /// Metoda vytvori diagramove serie, vytvorenim serie pro kazdy index komponenty monitoru.
        /// </summary>
        /// <param name="monitorName">Nazev monitoru, z ktereho se budou brat data.</param>
        /// <param name="componentIndices">Pole indexu komponent monitoru, pro ktere se budou vytvaret diagramove serie.</param>
        public void CreateDiagramSeriesFrom(string monitorName, params Int32[] componentIndices)
        {
            // Same reset of both collections as the other overload; each index yields one series
            // bound only by monitor name and index, without resolving the component.
            diagramSeries = new ObservableCollection<DiagramSeries>();
            diagramSeries.CollectionChanged += diagramSeries_CollectionChanged;
            diagramComplexSeries = new ObservableCollection<DiagramComplexSeries>();
            diagramComplexSeries.CollectionChanged += diagramComplexSeries_CollectionChanged;

            // A null or empty index array leaves the diagram with no series.
            if (componentIndices != null)
            {
                foreach (Int32 index in componentIndices)
                {
                    var label = AtenaStudio.ObjectModel.DiagramSeries.GetLabel(diagramSeries.Count + 1);
                    diagramSeries.Add(new DiagramSeries(label, monitorName, index));
                }
            }
        }

        /// <summary>
        /// Prevede diagram na string (vraci Title diagramu).
        /// </summary>
        /// <returns>Nazev diagramu.</returns>
        public override string ToString()
        {
            return title;
        }

        /// <summary>
        /// Vrati auto popisek horizontalni osy.
        /// </summary>
        /// <returns>Auto popisek horizontalni osy.</returns>
        public string GetAutoHorizontalAxisLabel()
        {
            if (horizontalAxisValue == null)
            {
                return string.Empty;
            }
            else
            {
                // Separator characters of the monitor name are removed from the title to form the
                // label; the title must not be null.
                return horizontalAxisValue.Title.Replace(OutputMonitor.NodeSeparatorInMonitorName.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// Vrati auto popisek vertikalni osy.
        /// </summary>
        /// <returns>Auto popisek vertikalni osy.</returns>
        public string GetAutoVerticalAxisLabel()
        {
            // Only series with Show set contribute; plain series come first, then complex series,
            // joined by "; ". With titles "A" and "B" the label is "A; B".
            DiagramSeries[] showedSeries = diagramSeries.Where(series => series.Show).ToArray();
            DiagramComplexSeries[] showedComplexSeries = diagramComplexSeries.Where(series => series.Show).ToArray();

            List<string> titles = new List<string>();
            titles.AddRange(showedSeries.Select(series => series.Title));
            titles.AddRange(showedComplexSeries.Select(series => series.Title));

            // No visible series gives an empty label rather than null.
            if (titles.Count == 0)
            {
                return string.Empty;
            }

            // Separator characters are removed from the whole joined text, including from complex
            // series titles.
            return String.Join("; ", titles).Replace(OutputMonitor.NodeSeparatorInMonitorName.ToString(), string.Empty);
        }
        #endregion

        #region private things
        /// <summary>
        /// Zjisti zda je k zobrazeni jedna serie nebo viceserii, v nastavi se v pripade jedne serie, aby se ukazala a v opacnem pripade,
        /// aby se skryla. Nastavi popisek vertikalni osy, pokud je to pozadovano. 
        /// </summary>
        private void setupVerticalAxisLabelAndShowLegendOption()
        {
            DiagramSeries[] showedSeries = diagramSeries.Where(series => series.Show).ToArray();
            DiagramComplexSeries[] showedComplexSeries = diagramComplexSeries.Where(series => series.Show).ToArray();

            // The legend is shown only when more than one plain series or more than one complex
            // series is visible; one of each, or a single series, hides it. This overwrites any
            // manual ShowLegend setting whenever a series title or visibility changes.
            ShowLegend = (showedSeries.Length > 1) || (showedComplexSeries.Length > 1);

            if (AutoVerticalAxisLabel)
            {
                VerticalAxisLabel = GetAutoVerticalAxisLabel();
            }
        }

        void diagramSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.NewItems != null)
            {
                foreach (DiagramSeries series in args.NewItems)
                {
                    //pri kazdem pridani serie se musi zaregistrovat k eventuu o zmenach itemu
                    series.ResetEvents();
                    series.PropertyChanged += 
                        (s, e) =>
                        {
                            if (e.PropertyName == "Title" || e.PropertyName == "Show")
                            {
                                //pokud jsou zmeneny hodnoty serii, pak je treba otestovat a nastavit hodnotu: jsou-li vice jak jedne serie
                                //viditelne, je treba legendu povolit
                                setupVerticalAxisLabelAndShowLegendOption();
                            }

                            //informuj ostatni, ze se nejaka property zmenila
                            OnPropertyChanged("DiagramSeries." + e.PropertyName);
                        };
                    
                }
            }

            if (args.OldItems != null)
            {
                //setreni pameti
                foreach (var item in args.OldItems)
                {
                    ((DiagramSeries)item).ResetEvents();
                }
            }

            OnPropertyChanged("DiagramSeries");
           
            // During DeserializeFrom every Add would recompute ShowLegend and the vertical label
            // from a half-loaded list, overwriting the values just read from XML, so the
            // recomputation is skipped while deserializing is true.
            if (!deserializing)
            {
                //pokud se prekonvertovavat grafy, po zmene kolekci dat evyvola event pokazdeje reset nastaveni legendy,
                //vertikalni osy atp. (diagram znovu vytvori pro kazdy pridany/uebrany datovy prvek)
                setupVerticalAxisLabelAndShowLegendOption();
            }
        }

        void diagramComplexSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.NewItems != null)
            {
                foreach (DiagramComplexSeries series in args.NewItems)
                {
                    //pri kazdem pridani serie se musi zaregistrovat k eventuu o zmenach itemu
                    series.ResetEvents();
                    series.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "Title" || e.PropertyName == "Show")
                        {
                            //pokud jsou zmeneny hodnoty serii, pak je treba otestovat a nastavit hodnotu: jsou-li vice jak jedne serie
                            //viditelne, je treba legendu povolit
                            setupVerticalAxisLabelAndShowLegendOption();
                        }

                        //informuj ostatni, ze se nejaka property zmenila
                        OnPropertyChanged("DiagramComplexSeries." + e.PropertyName);
                    };
                    
                }
            }

            if (args.OldItems != null)
            {
                //setreni pameti
                foreach (var item in args.OldItems)
                {
                    ((DiagramComplexSeries)item).ResetEvents();
                }
            }

            OnPropertyChanged("DiagramComplexSeries");

            // Same guard as for plain series: while loading, each added complex series must not
            // reset ShowLegend or the vertical axis label read from the file.
            if (!deserializing)
            {
                //pokud se prekonvertovavat grafy, po zmene kolekci dat evyvola event pokazdeje reset nastaveni legendy,
                //vertikalni osy atp. (diagram znovu vytvori pro kazdy pridany/uebrany datovy prvek)
                setupVerticalAxisLabelAndShowLegendOption();
            }
        }
        #endregion
        #endregion

        #region implementace INotifyProperyChanged

        /// <summary>
        /// Event pouzity na implementaci INofifyProperyChanged tridy Diagram.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Prosiri publikovani eventu o zmene property i se jmenem aktualni property.
        /// </summary>
        /// <param name="propertyName">Jmeno property, ktera se zmenila.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        /// <summary>
        /// Serialization to given XmlWriter.
        /// </summary>
        /// <param name="writer">XMLWriter to do serialization with.</param>
        public void Serialize(XmlWriter writer)
        {
            //defaultni diagram se nebude serializovat
            if (IsDefaultDiagram)
            {
                return;
            }

            writer.WriteStartElement("Diagram");
            // Readers branch on this number: attributes added in later formats are read only when
            // the stored version is high enough.
            writer.WriteAttributeString("VersionId", VersionId.ToString());
            writer.WriteAttributeString("Title", this.Title);
            writer.WriteAttributeString("Guid", GetGuidString());
            writer.WriteAttributeString("DrawBorder", this.DrawBorder.ToString());
            
            writer.WriteAttributeString("MonitorType", monitorType.ToString());
            writer.WriteAttributeString("AddZeroPoint", AddZeroPoint.ToString());

            // Numbers are written with XmlConvert, as DeserializeFrom reads them (through the
            // XAttribute casts, or invariant TryParse), so files round-trip under every culture.
            writer.WriteAttributeString("FontSize", XmlConvert.ToString(FontSize));            
            writer.WriteAttributeString("FontWeight", FontWeight.ToString());
            writer.WriteAttributeString("PointSize", XmlConvert.ToString(PointSize));
            writer.WriteAttributeString("LineThickness", XmlConvert.ToString(LineThickness));
            writer.WriteAttributeString("GridLineThickness", XmlConvert.ToString(GridLineThickness));
            writer.WriteAttributeString("ShowLegend", ShowLegend.ToString());

            writer.WriteAttributeString("SwitchYValuesOrientation", SwitchYValuesOrientation.ToString());        
            writer.WriteAttributeString("HorizontalAxisValueMultiplier", XmlConvert.ToString(HorizontalAxisValueMultiplier));

            //serializace minimalnich a maximalnich hodnot
            writer.WriteAttributeString("UseXAutoUnitDistance", UseXAutoUnitDistance.ToString());
            writer.WriteAttributeString("UseYAutoUnitDistance", UseYAutoUnitDistance.ToString());
            writer.WriteAttributeString("XUnitDistance", XmlConvert.ToString(XUnitDistance));
            writer.WriteAttributeString("YUnitDistance", XmlConvert.ToString(YUnitDistance));

            writer.WriteAttributeString("UseXAutoMinValue", UseXAutoMinValue.ToString());
            writer.WriteAttributeString("UseYAutoMinValue", UseYAutoMinValue.ToString());
            writer.WriteAttributeString("UseXAutoMaxValue", UseXAutoMaxValue.ToString());
            writer.WriteAttributeString("UseYAutoMaxValue", UseYAutoMaxValue.ToString());

            // Manual limits are written only when the matching auto flag is off, so loading a file
            // with auto on keeps the limit from the constructor defaults (0 for minima, 1 for
            // maxima).
            if (!UseXAutoMinValue)
            {
                writer.WriteAttributeString("XMinValue", XmlConvert.ToString(XMinValue));
            }

            if (!UseYAutoMinValue)
            {
                writer.WriteAttributeString("YMinValue", XmlConvert.ToString(YMinValue));
            }

            if (!UseXAutoMaxValue)
            {
                writer.WriteAttributeString("XMaxValue", XmlConvert.ToString(XMaxValue));
            }

            if (!UseYAutoMaxValue)
            {
                writer.WriteAttributeString("YMaxValue", XmlConvert.ToString(YMaxValue));
            }

            writer.WriteAttributeString("SwitchHorizontalAxisOrientation", SwitchHorizontalAxisOrientation.ToString());
            writer.WriteAttributeString("SwitchVerticalAxisOrientation", SwitchVerticalAxisOrientation.ToString());

            // A null label is passed through to WriteAttributeString, which writes an empty
            // attribute value, so a null label loads back as an empty string.
            writer.WriteAttributeString("HorizontalAxisLabel", HorizontalAxisLabel);
            writer.WriteAttributeString("VerticalAxisLabel", VerticalAxisLabel);
            writer.WriteAttributeString("AutoHorizontalAxisLabel", AutoHorizontalAxisLabel.ToString());
            writer.WriteAttributeString("AutoVerticalAxisLabel", AutoVerticalAxisLabel.ToString());
            
            // The axis source is stored as a name and index, not as the component, so it can be
            // re-resolved against the current analysis on load.
            if (MonitorName != null)
            {
                writer.WriteAttributeString("Monitor", MonitorName);
                writer.WriteAttributeString("ComponentIndex", ComponentIndex.ToString());
            }

            foreach (var series in DiagramSeries)
            {
                writer.WriteStartElement("Series");
                if (series.MonitorName != null)
                {
                    writer.WriteAttributeString("Monitor", series.MonitorName);
                    writer.WriteAttributeString("ComponentIndex", series.ComponentIndex.ToString());
                }
                // Label is written, and on load it overrides the numbered default label generated
                // for the series.
                writer.WriteAttributeString("Label", series.Label.ToString());
                writer.WriteAttributeString("Multiplier", XmlConvert.ToString(series.Multiplier));
                writer.WriteAttributeString("Show", series.Show.ToString());
                writer.WriteAttributeString("Title", series.Title);
                // Colour is written as #AARRGGBB with two hex digits per channel, for example
                // opaque red as #FFFF0000, which ColorConverter reads back on load.
                writer.WriteAttributeString("Color", String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}",
                    series.Color.A, series.Color.R, series.Color.G, series.Color.B));
                writer.WriteEndElement();
            }

            foreach (var series in DiagramComplexSeries)
            {
                writer.WriteStartElement("ComplexSeries");
                // Complex series keep only their expression; the series is rebuilt from it on load
                // against this diagram.
                writer.WriteAttributeString("Expression", series.Expression);
                writer.WriteAttributeString("Show", series.Show.ToString());
                writer.WriteAttributeString("Title", series.Title);
                writer.WriteAttributeString("Color", String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}",
                    series.Color.A, series.Color.R, series.Color.G, series.Color.B));
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializace diagramu ze zadaneho XMLElementu.
        /// </summary>
        /// <param name="diagramElement">Data diagramu v XML ve formatu xelement.</param>
        public void DeserializeFrom(XElement diagramElement)
        {
            if (diagramElement == null)
                return;
            try
            {
                // Set before anything else and cleared in finally, so an exception from a
                // malformed attribute cannot leave the collection handlers permanently skipping
                // their refresh.
                deserializing = true;

                XAttribute attribute = null;
                // A missing VersionId means the oldest format, 0, which takes the legacy attribute
                // names below.
                int versionId = 0;
                attribute = diagramElement.Attribute("VersionId");

                if (attribute != null)
                {
                    // Cast through XAttribute parses with XmlConvert and throws on a non-numeric
                    // value; the diagram is then left partly loaded.
                    versionId = (int)attribute;
                }

                attribute = diagramElement.Attribute("Title");
                if (attribute != null)
                {
                    Title = attribute.Value;
                }

                attribute = diagramElement.Attribute("Guid");
                Guid tempGuid;
                // Only a 32-digit hex Guid without dashes, as GetGuidString writes it, is
                // accepted; otherwise the random Guid from construction stays.
                if (attribute != null && Guid.TryParseExact(attribute.Value, "N", out tempGuid))
                {
                    this.guid = tempGuid;
                }

                attribute = diagramElement.Attribute("MonitorType");
                TrackingOptions tempMonitorType;
                // Unknown enum text leaves the current value; Enum.TryParse is case-sensitive and
                // also accepts numeric text.
                if (attribute != null && Enum.TryParse(attribute.Value, out tempMonitorType))
                {
                    MonitorType = tempMonitorType;
                }

                attribute = diagramElement.Attribute("AddZeroPoint");
                if (attribute != null)
                {
                    AddZeroPoint = (bool)attribute;
                }

                attribute = diagramElement.Attribute("Monitor");
                if (attribute != null)
                {
                    MonitorName = attribute.Value;
                }

                attribute = diagramElement.Attribute("ComponentIndex");
                if (attribute != null)
                {
                    ComponentIndex = (int)attribute;
                }

                // Resolved only after both Monitor and ComponentIndex are read, because each
                // setter alone would leave the pair inconsistent. Setting HorizontalAxisValue to a
                // non-null component writes MonitorName and ComponentIndex back from that
                // component, so the stored pair is replaced by the found monitor's actual name,
                // which may differ when it was matched by name mask. A null result leaves the read
                // name and index untouched, so they are still written out on the next save.
                HorizontalAxisValue = GetMonitorComponent(MonitorName, ComponentIndex);

                attribute = diagramElement.Attribute("FontSize");
                if (attribute != null)
                {
                    FontSize = (double)attribute;
                }

                attribute = diagramElement.Attribute("LineThickness");
                if (attribute != null)
                {
                    LineThickness = (double)attribute;
                }

                attribute = diagramElement.Attribute("ShowLegend");
                if (attribute != null)
                {
                    ShowLegend = (bool)attribute;
                }

                attribute = diagramElement.Attribute("PointSize");
                if (attribute != null)
                {
                    PointSize = (double)attribute;
                }
                
                // in older versions there are no following attributes in the diagram item
                if (versionId > 0)
                {
                    DiagramFontWeights tempFontWeight = DiagramFontWeights.Normal;
                    attribute = diagramElement.Attribute("FontWeight");
                    if (attribute != null && Enum.TryParse(attribute.Value, out tempFontWeight))
                    {
                        FontWeight = tempFontWeight;
                    }

                    attribute = diagramElement.Attribute("GridLineThickness");
                    if (attribute != null)
                    {
                        GridLineThickness = (double)attribute;
                    }

                    attribute = diagramElement.Attribute("DrawBorder");
                    if (attribute != null)
                    {
                        DrawBorder = (bool)attribute;
                    }
                    attribute = diagramElement.Attribute("HorizontalAxisValueMultiplier");
                    if (attribute != null)
                    {
                        HorizontalAxisValueMultiplier = (double)attribute;
                    }

                    // Version 1 uses the older attribute names handled in the else branch;
                    // versions 2 and up use the current names.
                    if (versionId > 1)
                    {
                        attribute = diagramElement.Attribute("SwitchYValuesOrientation");
                        if (attribute != null)
                        {
                            SwitchYValuesOrientation = (bool)attribute;
                        }

                        attribute = diagramElement.Attribute("UseXAutoUnitDistance");
                        if (attribute != null)
                        {
                            UseXAutoUnitDistance = (bool)attribute;
                        }

                        attribute = diagramElement.Attribute("UseYAutoUnitDistance");
                        if (attribute != null)
                        {
                            UseYAutoUnitDistance = (bool)attribute;
                        }

                        // Version 2 stored the manual scales as XManualUnitDistance and
                        // YManualUnitDistance; from version 3 they are XUnitDistance and
                        // YUnitDistance.
                        if (versionId > 2)
                        {
                            attribute = diagramElement.Attribute("XUnitDistance");
                            if (attribute != null)
                            {
                                XUnitDistance = (double)attribute;
                            }

                            attribute = diagramElement.Attribute("YUnitDistance");
                            if (attribute != null)
                            {
                                YUnitDistance = (double)attribute;
                            }
                        }
                        else
                        {
                            attribute = diagramElement.Attribute("XManualUnitDistance");
                            if (attribute != null)
                            {
                                XUnitDistance = (double)attribute;
                            }

                            attribute = diagramElement.Attribute("YManualUnitDistance");
                            if (attribute != null)
                            {
                                YUnitDistance = (double)attribute;
                            }
                        }
                    }
                    else
                    {
                        attribute = diagramElement.Attribute("SwitchOrientationOfVerticalAxisValues");
                        if (attribute != null)
                        {
                            SwitchYValuesOrientation = (bool)attribute;
                        }

                        attribute = diagramElement.Attribute("UseAutoHorizontalAxisUnitDistance");
                        if (attribute != null)
                        {
                            UseXAutoUnitDistance = (bool)attribute;
                        }

                        attribute = diagramElement.Attribute("UseAutoVerticalAxisUnitDistance");
                        if (attribute != null)
                        {
                            UseYAutoUnitDistance = (bool)attribute;
                        }

                        attribute = diagramElement.Attribute("HorizontalAxisUnitDistance");
                        if (attribute != null)
                        {
                            XUnitDistance = (double)attribute;
                        }

                        attribute = diagramElement.Attribute("VerticalAxisUnitDistance");
                        if (attribute != null)
                        {
                            YUnitDistance = (double)attribute;
                        }
                    }
                }
                else
                {
                    // in old versions the multiplier was stored under a different name
                    attribute = diagramElement.Attribute("HorizontalAxisMultiplier");
                    if (attribute != null)
                    {
                        HorizontalAxisValueMultiplier = (double)attribute;
                    }
                }

                // Axis limits exist only from version 3; older files keep the constructor defaults
                // of auto limits with range 0 to 1.
                if (versionId > 2)
                {
                    attribute = diagramElement.Attribute("UseXAutoMinValue");
                    if (attribute != null)
                    {
                        UseXAutoMinValue = (bool)attribute;
                    }

                    attribute = diagramElement.Attribute("UseYAutoMinValue");
                    if (attribute != null)
                    {
                        UseYAutoMinValue = (bool)attribute;
                    }

                    attribute = diagramElement.Attribute("UseXAutoMaxValue");
                    if (attribute != null)
                    {
                        UseXAutoMaxValue = (bool)attribute;
                    }

                    attribute = diagramElement.Attribute("UseYAutoMaxValue");
                    if (attribute != null)
                    {
                        UseYAutoMaxValue = (bool)attribute;
                    }

                    double tempValue;
                    attribute = diagramElement.Attribute("XMinValue");
                    // Uses invariant parsing to match how Serialize wrote the value; unparsable
                    // or NaN text leaves the previous limit.
                    if (attribute != null && double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue) && !double.IsNaN(tempValue))
                    {
                        XMinValue = tempValue;
                    }

                    attribute = diagramElement.Attribute("YMinValue");
                    if (attribute != null && double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue) && !double.IsNaN(tempValue))
                    {
                        YMinValue = tempValue;
                    }

                    attribute = diagramElement.Attribute("XMaxValue");
                    if (attribute != null && double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue) && !double.IsNaN(tempValue))
                    {
                        XMaxValue = tempValue;
                    }

                    attribute = diagramElement.Attribute("YMaxValue");
                    if (attribute != null && double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue) && !double.IsNaN(tempValue))
                    {
                        YMaxValue = tempValue;
                    }
                }

                attribute = diagramElement.Attribute("SwitchHorizontalAxisOrientation");
                if (attribute != null)
                {
                    SwitchHorizontalAxisOrientation = (bool)attribute;
                }

                attribute = diagramElement.Attribute("SwitchVerticalAxisOrientation");
                if (attribute != null)
                {
                    SwitchVerticalAxisOrientation = (bool)attribute;
                }

                attribute = diagramElement.Attribute("HorizontalAxisLabel");
                if (attribute != null)
                {
                    HorizontalAxisLabel = attribute.Value;
                }

                attribute = diagramElement.Attribute("VerticalAxisLabel");
                if (attribute != null)
                {
                    VerticalAxisLabel = attribute.Value;
                }

                // The explicit recompute covers the case where the flag was already true, so the
                // setter would not fire; the auto label then replaces the HorizontalAxisLabel just
                // read from the file. With no resolved axis component it becomes an empty string.
                attribute = diagramElement.Attribute("AutoHorizontalAxisLabel");
                if (attribute != null)
                {
                    AutoHorizontalAxisLabel = (bool)attribute;
                    if (AutoHorizontalAxisLabel)
                    {
                        HorizontalAxisLabel = GetAutoHorizontalAxisLabel();
                    }
                }
                

                // Clearing raises CollectionChanged with Reset, which has no OldItems, so series
                // removed this way keep their handlers.
                DiagramSeries.Clear();
                foreach (var diagramSeriesElement in diagramElement.Elements("Series"))
                {
                    // The default label is numbered by position, so a Series element without a
                    // Label attribute still gets 1, 2, 3 in file order.
                    DiagramSeries diagramSeriesObject = new DiagramSeries(AtenaStudio.ObjectModel.DiagramSeries.GetLabel(this.DiagramSeries.Count + 1));
                    
                    attribute = diagramSeriesElement.Attribute("Monitor");
                    if (attribute != null)
                    {
                        diagramSeriesObject.MonitorName = attribute.Value;
                    }

                    attribute = diagramSeriesElement.Attribute("ComponentIndex");
                    if (attribute != null)
                    {
                        diagramSeriesObject.ComponentIndex = (int)attribute;
                    }

                    // Data is resolved from the current analysis and may be null when the monitor
                    // is absent or ambiguous; name and index are kept either way.
                    diagramSeriesObject.Data = GetMonitorComponent(diagramSeriesObject.MonitorName, diagramSeriesObject.ComponentIndex);

                    attribute = diagramSeriesElement.Attribute("Multiplier");
                    if (attribute != null)
                    {
                        diagramSeriesObject.Multiplier = (double)attribute;
                    }

                    attribute = diagramSeriesElement.Attribute("Show");
                    if (attribute != null)
                    {
                        diagramSeriesObject.Show = (bool)attribute;
                    }

                    attribute = diagramSeriesElement.Attribute("Title");
                    if (attribute != null)
                    {
                        diagramSeriesObject.Title = attribute.Value;
                    }

                    attribute = diagramSeriesElement.Attribute("Color");
                    if (attribute != null)
                    {
                        // An unreadable colour string makes ColorConverter throw, aborting the
                        // rest of the load.
                        diagramSeriesObject.Color = (Color)ColorConverter.ConvertFromString(attribute.Value);
                    }

                    attribute = diagramSeriesElement.Attribute("Label");
                    if (attribute != null)
                    {
                        diagramSeriesObject.Label = attribute.Value;
                    }

                    DiagramSeries.Add(diagramSeriesObject);
                }

                DiagramComplexSeries.Clear();                
                foreach (var diagramSeriesElement in diagramElement.Elements("ComplexSeries"))
                {
                    string expression = null;
                    attribute = diagramSeriesElement.Attribute("Expression");
                    if (attribute != null)
                    {
                        expression = attribute.Value;
                    }

                    string comment;
                    // Create returns null for an expression it cannot build; such a complex series
                    // is dropped silently, so saving afterwards loses it.
                    DiagramComplexSeries diagramSeriesObject = AtenaStudio.ObjectModel.DiagramComplexSeries.Create(expression, this, out comment);
                    if (diagramSeriesObject != null)
                    {
                        attribute = diagramSeriesElement.Attribute("Show");
                        if (attribute != null)
                        {
                            diagramSeriesObject.Show = (bool)attribute;
                        }

                        attribute = diagramSeriesElement.Attribute("Title");
                        if (attribute != null)
                        {
                            diagramSeriesObject.Title = attribute.Value;
                        }

                        attribute = diagramSeriesElement.Attribute("Color");
                        if (attribute != null)
                        {
                            diagramSeriesObject.Color = (Color)ColorConverter.ConvertFromString(attribute.Value);
                        }

                        DiagramComplexSeries.Add(diagramSeriesObject);
                    }
                } 

                // Read only after both series lists are rebuilt, because GetAutoVerticalAxisLabel
                // joins the titles of the shown series; reading it earlier would produce a label
                // from empty or partial lists. The explicit recompute is needed because the setter
                // does nothing when the flag already equals the stored value, as it does after the
                // constructor sets it to true.
                attribute = diagramElement.Attribute("AutoVerticalAxisLabel");
                if (attribute != null)
                {
                    AutoVerticalAxisLabel = (bool)attribute;
                    if (AutoVerticalAxisLabel)
                    {
                        VerticalAxisLabel = GetAutoVerticalAxisLabel();
                    }
                }
            }
            finally
            {
                deserializing = false;
            }
        }

        /// <summary>
        /// Ziska komponentu monitoru ve staticke casti monitoru. 
        /// </summary>
        /// <param name="monitorName">Nazev monitoru, odkud je componenta brana (muze se nazev monitoru lisit o indexy vetvi, jako [0] vetev ...).</param>
        /// <param name="componentIndex">Index slozky (hodnoty) v monitoru.</param>
        /// <returns>
        /// Slozka monitoru, nebo null (pokud nebyla v monitoru nalezena/nebylo mozne ji sizskat).
        /// </returns>
        public static OutputMonitorComponent GetMonitorComponent(string monitorName, int componentIndex)
        {
            // Holds the exact-name match from the dictionary; reused in the mask search only
            // through foundMonitor.
            OutputMonitor component = null;

            //monitor nemusi byt pritomen
            if (Analysis.Current != null && !string.IsNullOrEmpty(monitorName))
            {
                //pokud monitor existuje v analyze a ma validni index komponenty, pak vrat vysledek
                if (Analysis.Current.Monitors.TryGetValue(monitorName, out component)
                    && componentIndex >= 0 && componentIndex < component.Components.Count)
                {
                    return component.Components[componentIndex];
                }

                //monitor muze v analyze existovat s jinak cislovanym udajem, dle konfiguraci trackingu,
                //napr. Mechanism_Barrel_Pressure_PeakLast[0] x Mechanism_Barrel_Pressure_PeakLast[2]
                var monitorNameMask = OutputMonitor.SetupNameMask(monitorName);

                if (!String.IsNullOrEmpty(monitorNameMask))
                {
                    //hledani monitoru v analyze s danou maskou
                    int foundItems = 0;
                    OutputMonitor foundMonitor = null;
                    foreach (var item in Analysis.Current.Monitors.Values)
                    {
                        if (item.NameMask == monitorNameMask)
                        {
                            foundMonitor = item;
                            foundItems++;

                            // A second match makes the result ambiguous; the loop stops and
                            // foundItems ends at 2, so null is returned.
                            if (foundItems > 1)
                            {
                                //nalezen vice monitoru, nebudu hledat, nemuzu rozlisit - nemuzu vratit nic
                                break;
                            }
                        }
                    }

                    // Exactly one monitor with the same mask is accepted, and the component index
                    // must still be within its component list.
                    if (foundItems == 1)
                    {
                        //nalezen jeden monitor
                        if (componentIndex >= 0 && componentIndex < foundMonitor.Components.Count)
                        {
                            return foundMonitor.Components[componentIndex];
                        }
                    }
                }
            }

            // Null covers no current analysis, an empty name, no or several mask matches, and an
            // out-of-range index.
            return null;
        }
    }
}
