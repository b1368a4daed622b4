/*
 * Models a combined heat and moisture boundary condition holding ambient temperature, humidity,
 * transfer coefficients, air data, three time functions and a list of insulating layers. The
 * convection heat transfer coefficient can be derived from the layers plus one surface resistance,
 * and collection and layer property events recompute it whenever layer data changes. InpString
 * turns the flags and values into one solver input block per assigned geometry. Serialize and
 * DeserializeFrom write and read the same data as XML attributes in user units, plus child
 * elements for the layers and the generator. Function references are stored as ids and resolved in
 * Link, which builds a fresh default function when no match is found, and UpdateLinkIds writes
 * them back. A static library of material conductivities, reloaded from a JSON file by the public
 * constructor, supplies the defaults for new layers.
 */
using Newtonsoft.Json;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Helpers;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Specialized;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Serialize reads the SerializeName value through AttributeHelper and uses it as the XML
    /// element name, so this string must match the element name that saved projects carry.
    /// </summary>
    [SerializeName("AmMoistureTemperatureBoundary")]
    [ClassDisplayString("Moisture temperature boundary condition")]
    public sealed class AmMoistureTemperatureBoundary : AmCondition
    {
        /// <summary>
        /// Maps material names to thermal conductivity values. Being static, it is shared by all
        /// instances and replaced wholesale each time the public constructor runs, including the
        /// construction done by DeserializeFromProject. The copy constructor leaves it as last
        /// loaded. AddLayer takes its defaults from the first entry.
        /// </summary>
        public static Dictionary<string, double> MaterialLibrary { get; set; }

        /// <summary>
        /// Reads the library file under the roaming templates folder and returns
        /// name-to-conductivity pairs. Null entries are skipped, and so are entries without a
        /// properties object and entries whose conductivity text does not parse as a double, so the
        /// result may be empty. A file that cannot be opened, or JSON that does not deserialize,
        /// makes the method throw. Because the public constructor calls it, construction then fails
        /// too.
        /// </summary>
        public static Dictionary<string, double> LoadMaterialsFromJson()
        {
            // Načíta knižnicu materiálov a ich hodnoty tepelnej vodivosti
            string filePath = AppFoldersHelper.PreprocessorTemplatesRoamingFolder + @"Materials\Libraries\materialLibrary.json";

            // The using block closes the reader on every exit path, including an exception thrown
            // while parsing.
            using (StreamReader r = new StreamReader(filePath))
            {
                string json = r.ReadToEnd();
                // Values are deserialized as dynamic, so the ContainsKey and indexer calls below
                // are bound at run time and expect each non-null value to be a JSON object.
                var data = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(json);
                Dictionary<string, double> result = new Dictionary<string, double>();

                foreach (var item in data)
                {
                    // Example: an entry "A": {"properties": {"thermal conductivity": "1.5"}}
                    // passes this check, while "B": null or "C": {"name": "x"} is skipped without
                    // error.
                    if (item.Value != null && item.Value.ContainsKey("properties"))
                    {
                        var properties = item.Value["properties"];
                        double thermalConductivity;

                        // The value is converted to text and handed to ParserHelper.TryParse; for
                        // entry A above the result gains A mapped to 1.5. If a properties object
                        // has no thermal conductivity key, the indexer gives null, and calling
                        // ToString on it through dynamic binding throws.
                        if (ParserHelper.TryParse<double>(properties["thermal conductivity"].ToString(), out thermalConductivity))
                        {
                            // Keys come from a deserialized dictionary and are therefore distinct,
                            // so Add cannot meet a duplicate here.
                            result.Add(item.Key, thermalConductivity);
                        }
                    }
                }

                return result;
            }
        }
        #region Properties
        /// <summary>
        /// Boundary function ID for Ambience Temperature
        /// </summary>
        private int _function1LinkId;
        /// <summary>
        /// Boundary function ID for Humidity
        /// </summary>
        private int _function2LinkId;
        /// <summary>
        /// Boundary function ID for Air Velocity
        /// </summary>
        private int _function3LinkId;

        /// <summary>
        /// The collection is created at field initialization, so it exists before either
        /// constructor body subscribes to it. Its order is the order in which layers are
        /// serialized. Every change to it recomputes ConvectionHeatTransferCoefficient through
        /// InsulatingLayers_CollectionChanged.
        /// </summary>
        public ObservableCollection<InsulatingLayer> InsulatingLayers { get; set; } = new ObservableCollection<InsulatingLayer>();
        #endregion
        #region Constructors
        
        /// <summary>
        /// Builds a new condition with defaults for the given subject. It reloads the material
        /// library, creates the three default functions, clones matching sub-generator templates
        /// and then creates the generator parameter. setupGenerateParameters must follow
        /// setupSubGenerators because it takes its generator name from the first sub-generator
        /// already stored.
        /// </summary>
        public AmMoistureTemperatureBoundary(ConditionSubject subjectType)
            : base(subjectType, ConditionType.MoistureTemperatureBoundary)
        {
            SymbolType = GraphicsSymbolType.MoistureTemperatureBoundary;
            // Every new instance rereads the JSON file and replaces the static library that all
            // instances share.
            MaterialLibrary = LoadMaterialsFromJson();
            // Each call creates a new function object. Link later either swaps in a stored
            // function found by id or creates yet another default one.
            SetupFunction1();
            SetupFunction2();
            SetupFunction3();
            setupSubGenerators();
            setupGenerateParameters();

            // The handler is subscribed last, while the collection is still empty, so construction
            // itself triggers no recompute of the heat transfer coefficient.
            InsulatingLayers.CollectionChanged += InsulatingLayers_CollectionChanged;
        }

        /// <summary>
        /// Copies every setting of moistureBoundary into a new condition. Layers become new objects
        /// owned by the copy, plain values go straight into fields, and the generator parameter is
        /// cloned with the copy as owner. cloneType decides how the three functions are carried
        /// over. Unlike the public constructor, this one neither reloads the material library nor
        /// builds default functions.
        /// </summary>
        public AmMoistureTemperatureBoundary(AmMoistureTemperatureBoundary moistureBoundary, CloneTypes cloneType)
            : base(moistureBoundary, cloneType)
        {
            // Layers are copied first: their additions recompute the coefficient, which the copied
            // value below then replaces.
            InsulatingLayers.CollectionChanged += InsulatingLayers_CollectionChanged;
            foreach (InsulatingLayer layer in moistureBoundary.InsulatingLayers)
            {
                // Each layer is rebuilt with this condition as its owner and with the source's id,
                // material, conductivity, thickness and enabled flag. Editing a copied layer
                // therefore leaves the source's layer unchanged.
                InsulatingLayers.Add(new InsulatingLayer(this, layer.Id, layer.Material, layer.Conductivity, layer.Thickness, layer.Enabled));
            }
            // Backing fields are assigned directly, so no property-change notification fires and
            // the resistance values do not trigger another recompute of the coefficient.
            _activateHeat = moistureBoundary.ActivateHeat;
            _ambienceTemperature = moistureBoundary.AmbienceTemperature;
            // Unit properties are assigned through their setters. The ones built on SetProperty
            // still raise notifications here, while the plain auto-properties simply store the
            // text.
            AmbienceTemperatureUnit = moistureBoundary.AmbienceTemperatureUnit;
            _convectionHeatTransferCoefficient = moistureBoundary.ConvectionHeatTransferCoefficient;
            ConvectionHeatTransferCoefficientUnit = moistureBoundary.ConvectionHeatTransferCoefficientUnit;
            _isCalculator = moistureBoundary.IsCalculator;
            _isResistanceInside = moistureBoundary.IsResistanceInside;
            _resistanceInside = moistureBoundary.ResistanceInside;
            _resistanceOutside = moistureBoundary.ResistanceOutside;
            _activateMoistureAdvancedParameters = moistureBoundary.ActivateMoistureAdvancedParameters;
            _activateHeatConvectionRadiation = moistureBoundary.ActivateHeatConvectionRadiation;
            _activateHeatAdvancedParameters = moistureBoundary.ActivateHeatAdvancedParameters;
            _emissivity = moistureBoundary.Emissivity;
            _heatEvaporation = moistureBoundary.HeatEvaporation;
            HeatEvaporationUnit = moistureBoundary.HeatEvaporationUnit;
            _activateMoisture = moistureBoundary.ActivateMoisture;
            _humidity = moistureBoundary.Humidity;
            HumidityUnit = moistureBoundary.HumidityUnit;
            _activateMoistureConvection = moistureBoundary.ActivateMoistureConvection;
            _activateMoistureEvaporation = moistureBoundary.ActivateMoistureEvaporation;
            _activateMoistureCemstoneCalc = moistureBoundary.ActivateMoistureCemstoneCalc;
            _convectionMoistureTransferCoefficient = moistureBoundary.ConvectionMoistureTransferCoefficient;
            _evaporationMoistureTransferCoefficient = moistureBoundary.EvaporationMoistureTransferCoefficient;
            ConvectionMoistureTransferCoefficientUnit = moistureBoundary.ConvectionMoistureTransferCoefficientUnit;
            EvaporationMoistureTransferCoefficientUnit = moistureBoundary.EvaporationMoistureTransferCoefficientUnit;
            _airPressure = moistureBoundary.AirPressure;
            AirPressureUnit = moistureBoundary.AirPressureUnit;
            _airVelocity = moistureBoundary.AirVelocity;
            AirVelocityUnit = moistureBoundary.AirVelocityUnit;
            _activateFunction1 = moistureBoundary.ActivateFunction1;
            _activateFunction2 = moistureBoundary.ActivateFunction2;
            _activateFunction3 = moistureBoundary.ActivateFunction3;

            // The clone is made from the source's parameter under its own name, with this
            // condition as owner; the as cast yields null if Clone returns some other type.
            GenerateMoistureTemperatureParameter = moistureBoundary.GenerateMoistureTemperatureParameter.Clone(moistureBoundary.GenerateMoistureTemperatureParameter.Name, this, null) as GeneratorTemplateParameter<AmCondition>;

            // WithLinks and WithoutLinks make the copy share the same function instances as the source.
            // DbFlat stores only their ids, with 0 for null, and the references stay unset until
            // Link resolves them.
            switch (cloneType)
            {
                // Both modes copy the references, so edits made to a function through either
                // condition are seen by both.
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    Function1 = moistureBoundary.Function1;
                    Function2 = moistureBoundary.Function2;
                    Function3 = moistureBoundary.Function3;
                    break;
                // Example: a source whose Function1 has id 7 and whose Function2 is null gives
                // link ids 7, 0 and Function3's id here, and the copy's function properties stay
                // null.
                case CloneTypes.WithLinkIds:
                    _function1LinkId = (moistureBoundary.Function1 != null) ? moistureBoundary.Function1.Id : 0;
                    _function2LinkId = (moistureBoundary.Function2 != null) ? moistureBoundary.Function2.Id : 0;
                    _function3LinkId = (moistureBoundary.Function3 != null) ? moistureBoundary.Function3.Id : 0;
                    break;
                // Any other clone type leaves the functions null and the link ids 0.
                default:
                    break;
            }
        }

        #endregion

        #region Methods



        /// <summary>
        /// Indicates, whether proportions of condition front view are not changed, when drawn
        /// </summary>
        public override bool KeepFrontViewOfSymbol
        {
            // Always true for this condition type, so the front view of its symbol keeps its
            // proportions when drawn.
            get { return true; }
        }

        private bool _activateHeat;
        /// <summary>
        /// Activates the heat boundary condition
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateHeat
        {
            get { return _activateHeat; }
            set
            {
                // BaseParameters is announced as changed only when the flag actually changes,
                // since its text includes the temperature part only while heat is active.
                if (SetProperty(ref _activateHeat, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Temperature of ambience
        /// </summary>
        private double _ambienceTemperature;
        /// <summary>
        /// Temperature of ambience
        /// </summary>
        public double AmbienceTemperature
        {
            get { return _ambienceTemperature; }
            set
            {
                // The temperature and its unit both feed the T= part of BaseParameters, so a
                // change to either refreshes that summary.
                if (SetProperty(ref _ambienceTemperature, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private string _ambienceTemperatureUnit;
        /// <summary>
        /// Unit of the ambience temperature
        /// </summary>
        public string AmbienceTemperatureUnit
        {
            get { return _ambienceTemperatureUnit; }
            set
            {
                // The unit is also the key for converting the stored temperature to user units
                // when saving, and back to default units when loading.
                if (SetProperty(ref _ambienceTemperatureUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private double _convectionHeatTransferCoefficient;
        /// <summary>
        /// Heat transfer coefficient
        /// </summary>
        public double ConvectionHeatTransferCoefficient
        {
            get { return _convectionHeatTransferCoefficient; }
            set
            {
                // Set by UpdateHeatTransferCoefficient, by DeserializeFrom and by the layer
                // loader. It is not part of BaseParameters, so no summary refresh is raised.
                SetProperty(ref _convectionHeatTransferCoefficient, value);
            }
        }

        private bool _isCalculator;
        /// <summary>
        /// Is calculator
        /// </summary>
        public bool IsCalculator
        {
            get { return _isCalculator; }
            set
            {
                // In the shown code this flag only decides, after layers are loaded, whether the
                // recomputed coefficient is kept. Setting it does not recompute anything itself.
                SetProperty(ref _isCalculator, value);
            }
        }
        private bool _isResistanceInside;
        /// <summary>
        /// Is resistance inside
        /// </summary>
        public bool IsResistanceInside
        {
            get { return _isResistanceInside; }
            set
            {
                // Switching sides recomputes the coefficient, because
                // UpdateHeatTransferCoefficient adds either the inner or the outer resistance
                // depending on this flag.
                if (SetProperty(ref _isResistanceInside, value))
                {
                    UpdateHeatTransferCoefficient();
                }
            }
        }
        private double _resistanceInside;
        /// <summary>
        /// Inner surface resistance
        /// </summary>
        public double ResistanceInside
        {
            get { return _resistanceInside; }
            set
            {
                // The setter recomputes even while IsResistanceInside is false. In that case the
                // inner value does not enter the result, so the coefficient comes out unchanged.
                if (SetProperty(ref _resistanceInside, value))
                {
                    UpdateHeatTransferCoefficient();
                }
            }
        }

        private double _resistanceOutside;
        /// <summary>
        /// Outer surface resistance
        /// </summary>
        public double ResistanceOutside
        {
            get { return _resistanceOutside; }
            set
            {
                // This value enters the coefficient only while IsResistanceInside is false. The
                // setter recomputes whatever the value of IsCalculator.
                if (SetProperty(ref _resistanceOutside, value))
                {
                    UpdateHeatTransferCoefficient();
                }
            }
        }
        /// <summary>
        /// A plain auto-property, so changing the unit raises no notification. The unit converts
        /// the coefficient to user units when saving and back to default units when loading.
        /// </summary>
        public string ConvectionHeatTransferCoefficientUnit { get; set; }
        private bool _activateHeatConvectionRadiation;
        /// <summary>
        /// Activates the heat convection and radiation properties
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateHeatConvectionRadiation
        {
            get { return _activateHeatConvectionRadiation; }
            set
            {
                // In InpString this chooses between writing CONVECTION_T and EMISSIVITY_T under an
                // ACCOUNT line and writing a single NEGLECT line for the temperature gradient.
                SetProperty(ref _activateHeatConvectionRadiation, value);
            }
        }

        /// <summary>
        /// Emissivity
        /// </summary>
        private double _emissivity;
        /// <summary>
        /// Emissivity
        /// </summary>
        public double Emissivity
        {
            get { return _emissivity; }
            set
            {
                // Saved to XML as is, without unit conversion, and passed through the PERCENT
                // conversion only when written to the solver input.
                SetProperty(ref _emissivity, value);
            }
        }
        #region Heat data
        /// <summary>
        /// Activate advanced parameters for the heat boundary condition
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateHeatAdvancedParameters;
        /// <summary>
        /// Activate advanced parameters for the heat boundary condition
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateHeatAdvancedParameters
        {
            get { return _activateHeatAdvancedParameters; }
            set
            {
                // Chooses in InpString between EVAPORATION_HEAT under its ACCOUNT line and a
                // NEGLECT line for evaporated moisture. It has an effect only while ActivateHeat
                // is on.
                SetProperty(ref _activateHeatAdvancedParameters, value);

            }
        }

        private double _heatEvaporation;
        /// <summary>
        /// Heat evaporation
        /// </summary>
        public double HeatEvaporation
        {
            get { return _heatEvaporation; }
            set
            {
                // Written to the solver input only when both ActivateHeat and
                // ActivateHeatAdvancedParameters are on, after conversion as a specific energy.
                SetProperty(ref _heatEvaporation, value);

            }
        }
        /// <summary>
        /// Unit text used to convert HeatEvaporation between default and user units on save and
        /// load. It raises no notification.
        /// </summary>
        public string HeatEvaporationUnit { get; set; }
        #endregion
        #region Moisture data
        /// <summary>
        /// Activates the moisture boundary condition
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateMoisture;
        /// <summary>
        /// Activates the moisture boundary condition
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateMoisture
        {
            get { return _activateMoisture; }
            set
            {
                // Like ActivateHeat, this flag changes BaseParameters: the h= part is included
                // only while moisture is active.
                if (SetProperty(ref _activateMoisture, value))
                {
                    RaisePropertyChanged(() => BaseParameters);

                }

            }
        }

        /// <summary>
        /// Humidity of ambience
        /// </summary>
        private double _humidity;
        /// <summary>
        /// Humidity of ambience
        /// </summary>
        public double Humidity
        {
            get { return _humidity; }
            set
            {
                // Saved in user units of HumidityUnit, read back with ConvertToDefaultUnits, and
                // written to the solver input with the PERCENT conversion.
                if (SetProperty(ref _humidity, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        private string _humidityUnit;
        /// <summary>
        /// Unit of the ambience humidity
        /// </summary>
        public string HumidityUnit
        {
            get { return _humidityUnit; }
            set
            {
                if (SetProperty(ref _humidityUnit, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }
        /// <summary>
        /// Unit for EvaporationMoistureTransferCoefficient on save and load; a plain auto-property
        /// without notification.
        /// </summary>
        public string EvaporationMoistureTransferCoefficientUnit { get; set; }
        private double _convectionMoistureTransferCoefficient;
        /// <summary>
        /// Convection moisture
        /// </summary>
        public double ConvectionMoistureTransferCoefficient
        {
            get { return _convectionMoistureTransferCoefficient; }
            set
            {
                // Written as CONVECTION_W only while both ActivateMoisture and
                // ActivateMoistureConvection are on.
                SetProperty(ref _convectionMoistureTransferCoefficient, value);
            }
        }
        public string ConvectionMoistureTransferCoefficientUnit { get; set; }
        private double _evaporationMoistureTransferCoefficient;
        /// <summary>
        /// Evaporation moisture
        /// </summary>
        public double EvaporationMoistureTransferCoefficient
        {
            get { return _evaporationMoistureTransferCoefficient; }
            set
            {
                // Written as EVAPORATION_MOISTURE only when moisture, its advanced parameters and
                // evaporation are all switched on. Like the convection value, it uses the
                // CONVECTION_MOISTURE conversion.
                SetProperty(ref _evaporationMoistureTransferCoefficient, value);
            }
        }
        /// <summary>
        /// Activate advanced parameters for the moisture boundary condition
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateMoistureAdvancedParameters;
        /// <summary>
        /// Activate advanced parameters for the moisture boundary condition
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateMoistureAdvancedParameters
        {
            get { return _activateMoistureAdvancedParameters; }
            set
            {
                // Gates ActivateMoistureEvaporation in InpString: while this flag is off, the
                // evaporation flag has no effect and a NEGLECT line for the humidity ratio is
                // written.
                SetProperty(ref _activateMoistureAdvancedParameters, value);

            }
        }

        /// <summary>
        /// Activate moisture convection
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateMoistureConvection;
        /// <summary>
        /// Activate moisture convection
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateMoistureConvection
        {
            get { return _activateMoistureConvection; }
            set
            {
                // Chooses between CONVECTION_W under an ACCOUNT line and a NEGLECT line for
                // relative humidity, inside the moisture block only.
                SetProperty(ref _activateMoistureConvection, value);
            }
        }

        /// <summary>
        /// Activate moisture evaporation
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateMoistureEvaporation;
        /// <summary>
        /// Activate moisture evaporation
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateMoistureEvaporation
        {
            get { return _activateMoistureEvaporation; }
            set
            {
                // Only consulted while ActivateMoistureAdvancedParameters is on. It then adds the
                // humidity ratio lines together with air pressure and air velocity.
                SetProperty(ref _activateMoistureEvaporation, value);

            }
        }

        /// <summary>
        /// Activate moisture cemstone calculation
        /// 
        /// Default value: false
        /// </summary>
        private bool _activateMoistureCemstoneCalc;
        /// <summary>
        /// Activate moisture cemstone calculation
        /// 
        /// Default value: false
        /// </summary>
        public bool ActivateMoistureCemstoneCalc
        {
            get { return _activateMoistureCemstoneCalc; }
            set
            {
                // Independent of the advanced moisture flags. When on, InpString writes the
                // cemstone ACCOUNT line with AIR_VELOCITY, plus AIR_FUNCTION if ActivateFunction3
                // is set.
                SetProperty(ref _activateMoistureCemstoneCalc, value);

            }
        }

        /// <summary>
        /// Air pressure
        /// </summary>
        private double _airPressure;
        /// <summary>
        /// Air pressure
        /// </summary>
        public double AirPressure
        {
            get { return _airPressure; }
            set
            {
                // Written as AIR_PRESSURE, converted as a stress, only in the evaporation branch.
                SetProperty(ref _airPressure, value);
            }
        }
        public string AirPressureUnit { get; set; }

        /// <summary>
        /// Air velocity
        /// </summary>
        private double _airVelocity;
        /// <summary>
        /// Air velocity
        /// </summary>
        public double AirVelocity
        {
            get { return _airVelocity; }
            set
            {
                // Shared by the evaporation and cemstone branches of InpString, both of which
                // write it as AIR_VELOCITY.
                SetProperty(ref _airVelocity, value);
            }
        }
        /// <summary>
        /// Unit text used to convert AirVelocity between user and default units when saving and
        /// loading.
        /// </summary>
        public string AirVelocityUnit { get; set; }
        #endregion
        /// <summary>
        /// Adds a default layer when parameter names the InsulatingLayers collection, and does
        /// nothing for any other value. The layer takes the first material of the static library
        /// with its conductivity, a thickness of 0.05 and the enabled flag. Adding it fires
        /// CollectionChanged, which subscribes to the layer and recomputes the coefficient.
        /// </summary>
        public override void AddLayer(string parameter)
        {
            if (parameter == "InsulatingLayers")
            {
                // The id is the count before adding plus one, so with two layers present the new
                // one gets id 3.
                int id = InsulatingLayers.Count;
                // First throws when MaterialLibrary has no entries, so this method needs a library
                // with at least one material. Which entry comes first follows the dictionary's
                // enumeration order.
                string firstMateriaLKey = MaterialLibrary.Keys.First();
                double firstConductivity = MaterialLibrary[firstMateriaLKey];
                InsulatingLayers.Add(new InsulatingLayer(this, id + 1, firstMateriaLKey, firstConductivity, 0.05, true));
            }
        }

        /// <summary>
        /// Derives the coefficient as the reciprocal of a total resistance: the sum of thickness
        /// divided by conductivity over the layers, plus exactly one surface resistance. The result
        /// goes through the property setter, so listeners are notified only when the value changes.
        /// It runs whenever a layer is added, removed or changes thickness or conductivity, and
        /// whenever a resistance setting changes.
        /// </summary>
        public void UpdateHeatTransferCoefficient()
        {
            double result = 0;

            // Every layer in the collection contributes, whatever its Enabled flag.
            foreach (InsulatingLayer layer in InsulatingLayers)
            {
                // With a positive thickness and zero conductivity the term is positive infinity
                // and the coefficient becomes 0. Zero over zero gives NaN, which fails the check
                // below and leads to the fallback value.
                result += layer.Thickness/layer.Conductivity;
            }

            // Example: layers of 0.05/0.04 and 0.1/2.0 give 1.25 + 0.05 = 1.3. With
            // IsResistanceInside true and ResistanceInside 0.13, the total is 1.43.
            if (IsResistanceInside)
            {
                result += ResistanceInside;
            } else
            {
                result += ResistanceOutside;
            }

            // Continuing the example, 1 / 1.43 is about 0.699. With no layers and a zero
            // resistance the total is 0, and the branch below is taken.
            if(result > 0)
            {
                ConvectionHeatTransferCoefficient = 1 / result;
            } else
            {
                // A total that is zero, negative or NaN is replaced by this fixed large
                // coefficient instead of being divided.
                ConvectionHeatTransferCoefficient = 1000000000;
            }
        }

        /// <summary> 
        /// Gets all functions of the boundary condition
        /// </summary>
        public override IEnumerable<AmFunction> AllFunctions
        {
            get
            {
                // Yields the three functions in a fixed order, including any that are still null
                // before Link or the constructor has assigned them.
                yield return Function1;
                yield return Function2;
                yield return Function3;
            }
        }

        /// <summary>
        /// Activates boundary function for Ambience Temperature
        /// </summary>
        private bool _activateFunction1;
        /// <summary>
        /// Activates boundary function for Ambience Temperature
        /// </summary>
        public bool ActivateFunction1
        {
            get { return _activateFunction1; }
            set
            {
                // When this is set, InpString reads Function1.Id, so Function1 must be assigned by
                // then. Link assigns one in both of its branches.
                SetProperty(ref _activateFunction1, value);
            }
        }
        /// <summary>
        /// Activates boundary function for Humidity
        /// </summary>
        private bool _activateFunction2;
        /// <summary>
        /// Activates boundary function for Humidity
        /// </summary>
        public bool ActivateFunction2
        {
            get { return _activateFunction2; }
            set
            {
                SetProperty(ref _activateFunction2, value);
            }
        }
        /// <summary>
        /// Activates boundary function for Air Velocity
        /// </summary>
        private bool _activateFunction3;
        /// <summary>
        /// Activates boundary function for Air Velocity
        /// </summary>
        public bool ActivateFunction3
        {
            get { return _activateFunction3; }
            set
            {
                SetProperty(ref _activateFunction3, value);
            }
        }
        private AmFunction _function1;
        /// <summary>
        /// Boundary function for Ambience Temperature
        /// </summary>
        public AmFunction Function1
        {
            get { return _function1; }
            // Changing which function object is held raises a change notification. The id written
            // on save comes from the object itself.
            set { SetProperty(ref _function1, value); }
        }
        private AmFunction _function2;
        /// <summary>
        /// Boundary function for Humidity
        /// </summary>
        public AmFunction Function2
        {
            get { return _function2; }
            set { SetProperty(ref _function2, value); }
        }
        private AmFunction _function3;
        /// <summary>
        /// Boundary function for Air Velocity
        /// </summary>
        public AmFunction Function3
        {
            get { return _function3; }
            set { SetProperty(ref _function3, value); }
        }
        /// <summary>
        /// Name of generator used for generating the MoistureTemperature parameter subtype
        /// </summary>
        public string GenerateMoistureTemperatureSubName
        {
            // Used both to pick the sub-generator templates whose SubName matches and as the
            // subtype given to the generator parameter, so both depend on this one string.
            get { return "MoistureTemperature"; }
        }

        /// <summary>
        /// Gets the boundary condition's base parameter information.
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // Builds a short summary from the active parts. Example: with heat on at a
                // displayed temperature of 20 and moisture on at 60, the text is T=20 <unit>, h=60
                // <unit>. With heat only, the trailing comma and space are trimmed, and with
                // neither flag on the text is empty.
                string result = string.Empty;
                if (ActivateHeat)
                {
                    string formattedAmbienceTemperature = UnitsConverter.ConvertToUserUnits(AmbienceTemperatureUnit, AmbienceTemperature).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + AmbienceTemperatureUnit.ReplacePowerOfBySpecialChar();
                    result = "T=" + formattedAmbienceTemperature + ", ";
                }
                if (ActivateMoisture)
                {
                    string formattedHumidity = UnitsConverter.ConvertToUserUnits(HumidityUnit, Humidity).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + HumidityUnit.ReplacePowerOfBySpecialChar();
                    result = result + "h=" + formattedHumidity;
                }
                // TrimEnd removes every trailing comma and space, which matters only when the
                // moisture part was not appended.
                return result.TrimEnd(',', ' ');
            }
        }

        /// <summary>
        /// Generator parameter for generating the MoistureTemperature property.
        /// </summary>
        public GeneratorTemplateParameter<AmCondition> GenerateMoistureTemperatureParameter { get; private set; }

        /// <summary>
        /// Gets an enumerable collection of all boundary parameters used for template generating.
        /// </summary>
        public override IEnumerable<GeneratorTemplateParameter<AmCondition>> GeneratorParameters
        {
            get
            {
                // Yields a single parameter, which the public or copy constructor sets.
                yield return GenerateMoistureTemperatureParameter;
            }
        }

        /// <summary>
        /// Indicates type of condition data prototype used for dummy or original control data header generation.
        /// </summary>
        public override string Prototype
        {
            // Also the first part of every sub-generator key built with GetGenOrSubGenKey, so
            // setup, save and load all address SubGenerators through the same key scheme.
            get { return "MoistureTemperatureCond"; }
        }

        protected override void SetRules()
        {
            base.SetRules();

            // Appends this type's rules after those set by the base class.
            _rules.Append(AmConditionConstants.RulesMoistureTemperatureBoundary);
        }

        protected override void SetLabels()
        {
            // No labels beyond those of the base class.
            base.SetLabels();
        }

        /// <summary>
        /// Sets up boundary condition's generators
        /// </summary>
        private void setupSubGenerators()
        {
            // Selects every sub-generator template whose SubName is MoistureTemperature. A clone
            // owned by this condition is stored under its prototype key, overwriting any entry
            // with the same key.
            var gens = TemplatesManager.AmConditionSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateMoistureTemperatureSubName);

            foreach (var gen in gens)
            {
                string key = TemplatesManager.GetGenOrSubGenKey(Prototype, gen.Name);
                SubGenerators[key] = gen.Clone(this);

            }
        }
 
        /// <summary>
        /// Sets up boundary generate parameters
        /// </summary>
        private void setupGenerateParameters()
        {
            // Creates the single generator parameter with this condition as owner, then names its
            // generator after the first stored sub-generator. When SubGenerators is empty, the
            // generator name stays as the parameter's constructor left it. Serialize then writes
            // no generator element if that name is null or empty.
            GenerateMoistureTemperatureParameter = new GeneratorTemplateParameter<AmCondition>("MoistureTemperature",
                "MoistureTemperature",
                this,
                null,
                GenerateMoistureTemperatureSubName);

            var generator = SubGenerators.Values.FirstOrDefault();
            if (generator != null)
            {
                GenerateMoistureTemperatureParameter.GeneratorName = generator.Name;
            }
        }

        /// <summary>
        /// Sets default values of boundary condition properties
        /// </summary>
        protected override void SetDefault()
        {
            // Values come from the DefaultValuesMoistureTemperatureBoundary constant through the
            // SetDefaultValues extension.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesMoistureTemperatureBoundary);
        }

        /// <summary>
        /// Clones the specific condition type by calling its copy constructor 
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Delegates to the copy constructor, so cloneType controls how the three functions are
            // carried over.
            return new AmMoistureTemperatureBoundary(this, cloneType);
        }

        /// <summary>
        /// Gets the inp string of the object for the solver input
        /// </summary>
        /// <returns>Inp string</returns>
        public override string InpString()
        {
            // Writes the solver input for this condition: the header, then one block per assigned
            // geometry in ascending id order. Each block starts with the LOAD line naming the
            // selections and the node set, followed by heat lines, moisture lines and a closing
            // NO_ELEM_OUTPUT line. With no assigned geometry, only the header is written.
            StringBuilder result = new StringBuilder();

            InpStringHeader(ConditionType, result);

            string format = ProjectSettings.Instance.InpValuesFormat;
            // Null when nothing is assigned, in which case the loop below does not run.
            GmObject lastGeom = AssignedGeometry.OrderBy(g => g.Id).LastOrDefault();

            foreach (GmObject geom in AssignedGeometry.OrderBy(g => g.Id))
            {
                GmObject attachedSolid = null;

                // In 3D a surface needs a parent solid with an element type, and a curve needs a
                // parent surface with one, unless CanAssignOnlyToSelection allows assigning to the
                // selection alone. The first such parent found supplies the selection name, and
                // without one the geometry's own selection is named.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D && geom is GmSurface)
                {
                    GmSurface attachedSurface = geom as GmSurface;

                    if (!CanAssignOnlyToSelection && !attachedSurface.ParentSolids.Any(s => s.ElementType != null))
                    {
                        InpStringMissingElType(geom, result, ConditionType.MoistureTemperatureBoundary);
                    }
                    else
                    {
                        // The first parent solid that has an element type becomes the name source.
                        // When CanAssignOnlyToSelection is set and no parent has one, this stays
                        // null.
                        attachedSolid = attachedSurface.ParentSolids.FirstOrDefault(s => s.ElementType != null);
                    }
                }
                else if (geom is GmSimpleCurve)
                {
                    GmSimpleCurve attachedCurve = geom as GmSimpleCurve;

                    if (!CanAssignOnlyToSelection && !attachedCurve.ParentSurfaces.Any(s => s.ElementType != null))
                    {
                        InpStringMissingElType(geom, result, ConditionType.MoistureTemperatureBoundary);
                    }
                    else
                    {
                        attachedSolid = attachedCurve.ParentSurfaces.FirstOrDefault(s => s.ElementType != null);
                    }
                }

                // A surface outside 3D, or any other kind of geometry, leaves attachedSolid null,
                // so its block is written only when CanAssignOnlyToSelection is set.
                if (CanAssignOnlyToSelection || attachedSolid != null)
                {
                    // Node sets are addressed as SURFACE in 3D and as EDGE otherwise.
                    var nodeType = PreProject.Instance.SpaceType == SpaceType.Atena3D ? "SURFACE" : "EDGE";

                    // Placeholder 0 is the selection name of the attached parent, or of the
                    // geometry itself when there is none. Placeholder 1 is the geometry's prefix
                    // with id, and placeholder 2 is the node type. A name S and prefix P give
                    // group S_&G, element S and nodes $N$P_&T.
                    result.FormatInvariantAppendLine("   LOAD MOIST_TEMP_BOUNDARY GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\" NODES \"$N${1}_&T\" {2} ", (attachedSolid ?? geom).T3dSelectionName(), geom.T3dPrefixWithId, nodeType);

                    if (ActivateHeat)
                    {
                        // Values are converted to solver units with ConvertToInp and formatted
                        // with the project's input format string.
                        result.FormatInvariantAppendLine("      AMBIENT_TEMPERATURE {0:" + format + "} ", UnitsConverter.ConvertToInp("UNIT_TEMPERATURE", AmbienceTemperature));

                        if (ActivateFunction1)
                        {
                            // Function ids are written only when the matching function flag is on,
                            // and the function must then be non-null.
                            result.FormatInvariantAppendLine("      TEMP_FUNCTION {0} ", Function1.Id);
                        }
                        if (ActivateHeatConvectionRadiation)
                        {
                            result.FormatInvariantAppendLine("      ACCOUNT GRADIENT OF TEMPERATURE ");
                            result.FormatInvariantAppendLine("      CONVECTION_T {0:" + format + "} ", UnitsConverter.ConvertToInp("CONVECTION", ConvectionHeatTransferCoefficient));
                            result.FormatInvariantAppendLine("      EMISSIVITY_T {0:" + format + "} ", UnitsConverter.ConvertToInp("PERCENT", Emissivity));
                        } else
                        {
                            result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF TEMPERATURE ");
                        }
                        if (ActivateHeatAdvancedParameters)
                        {
                            result.FormatInvariantAppendLine("      ACCOUNT GRADIENT OF EVAPORATED_MOISTURE ");
                            result.FormatInvariantAppendLine("      EVAPORATION_HEAT {0:" + format + "} ", UnitsConverter.ConvertToInp("SPECIFIC_ENERGY", HeatEvaporation));
                        } else
                        {
                            result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF EVAPORATED_MOISTURE ");
                        }
                    
                    } else
                    {
                        // With heat off, both temperature-related gradients are explicitly
                        // neglected, so the block always states them.
                        result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF TEMPERATURE ");
                        result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF EVAPORATED_MOISTURE ");
                    }

                    // The moisture part mirrors the heat part: humidity with an optional function,
                    // convection, the advanced evaporation data and the cemstone calculation.
                    if (ActivateMoisture)
                    {
                        result.FormatInvariantAppendLine("      HUMIDITY {0:" + format + "} ", UnitsConverter.ConvertToInp("PERCENT", Humidity));
                        if (ActivateFunction2)
                        {
                            result.FormatInvariantAppendLine("      MOIST_FUNCTION {0} ", Function2.Id);
                        }
                        if (ActivateMoistureConvection)
                        {
                            result.FormatInvariantAppendLine("      ACCOUNT GRADIENT OF RELATIVE_HUMIDITY ");
                            result.FormatInvariantAppendLine("      CONVECTION_W {0:" + format + "} ", UnitsConverter.ConvertToInp("CONVECTION_MOISTURE", ConvectionMoistureTransferCoefficient));
                        }
                        else
                        {
                            result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF RELATIVE_HUMIDITY ");
                        }
                        // Evaporation data, including air pressure and velocity, is written only
                        // while the advanced moisture flag is on.
                        if (ActivateMoistureAdvancedParameters)
                        {
                            if (ActivateMoistureEvaporation)
                            {
                                result.FormatInvariantAppendLine("      ACCOUNT GRADIENT OF HUMIDITY_RATIO ");
                                result.FormatInvariantAppendLine("      EVAPORATION_MOISTURE {0:" + format + "} ", UnitsConverter.ConvertToInp("CONVECTION_MOISTURE", EvaporationMoistureTransferCoefficient));
                                result.FormatInvariantAppendLine("      AIR_PRESSURE {0:" + format + "} ", UnitsConverter.ConvertToInp("STRESS", AirPressure));
                                result.FormatInvariantAppendLine("      AIR_VELOCITY {0:" + format + "} ", UnitsConverter.ConvertToInp("VELOCITY", AirVelocity));

                                if (ActivateFunction3)
                                {
                                    result.FormatInvariantAppendLine("      AIR_FUNCTION {0} ", Function3.Id);
                                }
                            }
                        } else
                        {
                            result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF HUMIDITY_RATIO ");
                        }
                        if (ActivateMoistureCemstoneCalc)
                        {
                            result.FormatInvariantAppendLine("      ACCOUNT GRADIENT OF HUMIDITY_CEMSTONE_CALC ");
                            result.FormatInvariantAppendLine("      AIR_VELOCITY {0:" + format + "} ", UnitsConverter.ConvertToInp("VELOCITY", AirVelocity));
                            if (ActivateFunction3)
                            {
                                result.FormatInvariantAppendLine("      AIR_FUNCTION {0} ", Function3.Id);
                            }
                        } else
                        {
                            result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF HUMIDITY_CEMSTONE_CALC ");
                        }
                    }
                    else
                    {
                        // With moisture off, all three humidity-related gradients are neglected.
                        result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF RELATIVE_HUMIDITY ");
                        result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF HUMIDITY_RATIO ");
                        result.FormatInvariantAppendLine("      NEGLECT GRADIENT OF HUMIDITY_CEMSTONE_CALC ");
                    }
                    // No line break is written here, so the separator below decides whether the
                    // next block starts on a new line.
                    result.FormatInvariantAppend("      NO_ELEM_OUTPUT MULTIPLE YES");
                }

                // lastGeom is the last geometry in the id order the loop runs in.
                if (geom != lastGeom)
                {
                    result.AppendLine();
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Keeps layer subscriptions in step with the collection: added layers get
        /// Layer_PropertyChanged attached, and removed ones have it detached. The coefficient is
        /// then recomputed on every change, even when the event carries no item lists.
        /// </summary>
        private void InsulatingLayers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    if (item is InsulatingLayer)
                    {
                        (item as InsulatingLayer).PropertyChanged += Layer_PropertyChanged;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    if (item is InsulatingLayer)
                    {
                        (item as InsulatingLayer).PropertyChanged -= Layer_PropertyChanged;
                    }
                }
            }

            UpdateHeatTransferCoefficient();
        }

        /// <summary>
        /// Only thickness and conductivity enter the coefficient, so changes to other layer
        /// properties are ignored.
        /// </summary>
        private void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Thickness" || e.PropertyName == "Conductivity")
            {
                UpdateHeatTransferCoefficient();
            }
        }

        /// <summary>
        /// Sets up the boundary function for ambience temperature
        /// </summary>
        private void SetupFunction1()
        {
            // The id in the function name is the active boundary condition's id when one is set,
            // otherwise the next free condition id. Example: with no active condition and next id
            // 5, the candidate name is 5_Function_for_Ambience_Temperature.
            int mtId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            // GetSuitableName receives the candidate together with the names of all functions
            // already in DataCenter.
            string funcName = NamesHelper.GetSuitableName(mtId + "_Function_for_Ambience_Temperature", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function1 = new AmFunction(funcName);

            // The function is created here and assigned to Function1; nothing in this method adds
            // it to DataCenter's function list.
            Function1.FunctionType = AmFunctionType.Incremental;
            Function1.CanChangeFunctionType = true;
            Function1.IsMultipliedByConstant = false;

            // The time axis uses the project's time units and is marked both as required to be
            // monotone and as currently monotone.
            Function1.HorizontalSeries.Name = "Time";
            Function1.HorizontalSeries.Quantity = "TIME";
            Function1.HorizontalSeries.Unit = PreProject.Instance.UnitsForTime;
            Function1.HorizontalSeries.MustBeMonotone = true;
            Function1.HorizontalSeries.IsMonotone = true;

            // Clearing first leaves exactly two points, (0, 0) and (1, 1): a ramp of the
            // multiplier from 0 to 1 over one time unit.
            Function1.HorizontalSeries.Values.Clear();
            Function1.HorizontalSeries.Values.Add(0);
            Function1.HorizontalSeries.Values.Add(1);

            // VerticalSeries[0] must already exist on a new AmFunction, since this code indexes it
            // without adding one.
            Function1.VerticalSeries[0].Name = "Multiplier";
            Function1.VerticalSeries[0].Quantity = "PERCENT";
            Function1.VerticalSeries[0].Unit = "-";
            Function1.VerticalSeries[0].Values.Clear();
            Function1.VerticalSeries[0].Values.Add(0);
            Function1.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Sets up the boundary function for humidity
        /// </summary>
        private void SetupFunction2()
        {
            // Same construction as SetupFunction1, applied to Function2 with the humidity suffix
            // in the name.
            int mtId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string funcName = NamesHelper.GetSuitableName(mtId + "_Function_for_Humidity", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function2 = new AmFunction(funcName);

            Function2.FunctionType = AmFunctionType.Incremental;
            Function2.CanChangeFunctionType = true;
            Function2.IsMultipliedByConstant = false;

            Function2.HorizontalSeries.Name = "Time";
            Function2.HorizontalSeries.Quantity = "TIME";
            Function2.HorizontalSeries.Unit = PreProject.Instance.UnitsForTime;
            Function2.HorizontalSeries.MustBeMonotone = true;
            Function2.HorizontalSeries.IsMonotone = true;

            Function2.HorizontalSeries.Values.Clear();
            Function2.HorizontalSeries.Values.Add(0);
            Function2.HorizontalSeries.Values.Add(1);

            Function2.VerticalSeries[0].Name = "Multiplier";
            Function2.VerticalSeries[0].Quantity = "PERCENT";
            Function2.VerticalSeries[0].Unit = "-";
            Function2.VerticalSeries[0].Values.Clear();
            Function2.VerticalSeries[0].Values.Add(0);
            Function2.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Sets up the boundary function for air velocity
        /// </summary>
        private void SetupFunction3()
        {
            // Same construction as SetupFunction1, applied to Function3 with the air velocity
            // suffix in the name.
            int mtId = ActiveState.BoundaryCondition != null ? (ActiveState.BoundaryCondition as AmCondition).Id : DataCenter.Instance.AmConditions.NextId;
            string funcName = NamesHelper.GetSuitableName(mtId + "_Function_for_Air_Velocity", DataCenter.Instance.AmFunctions.Select(c => c.Name));
            Function3 = new AmFunction(funcName);

            Function3.FunctionType = AmFunctionType.Incremental;
            Function3.CanChangeFunctionType = true;
            Function3.IsMultipliedByConstant = false;

            Function3.HorizontalSeries.Name = "Time";
            Function3.HorizontalSeries.Quantity = "TIME";
            Function3.HorizontalSeries.Unit = PreProject.Instance.UnitsForTime;
            Function3.HorizontalSeries.MustBeMonotone = true;
            Function3.HorizontalSeries.IsMonotone = true;

            Function3.HorizontalSeries.Values.Clear();
            Function3.HorizontalSeries.Values.Add(0);
            Function3.HorizontalSeries.Values.Add(1);

            Function3.VerticalSeries[0].Name = "Multiplier";
            Function3.VerticalSeries[0].Quantity = "PERCENT";
            Function3.VerticalSeries[0].Unit = "-";
            Function3.VerticalSeries[0].Values.Clear();
            Function3.VerticalSeries[0].Values.Add(0);
            Function3.VerticalSeries[0].Values.Add(1);
        }

        /// <summary>
        /// Writes one element named by the SerializeName attribute. It holds the base attributes,
        /// this type's attributes, an InsulatingLayers child and, when a generator is named, a
        /// generator child. Physical values are written in user units next to their unit text,
        /// which DeserializeFrom needs to convert them back.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(base.GetType(), true);
            writer.WriteStartElement(serializeNameAttribute.Name);

            // This type's attributes come after the base call and before any child element,
            // because XmlWriter accepts attributes only before an element's content.
            base.Serialize(writer);

            writer.WriteAttributeString("ActivateHeat", ActivateHeat.ToString());
            // Example of the round trip: the stored value is converted here to user units of
            // AmbienceTemperatureUnit. DeserializeFrom reads the unit first and converts the
            // number back with ConvertToDefaultUnits.
            writer.WriteAttributeString("AmbienceTemperature", UnitsConverter.ConvertToUserUnits(AmbienceTemperatureUnit, AmbienceTemperature).ToInvariantString());
            writer.WriteAttributeString("AmbienceTemperatureUnit", AmbienceTemperatureUnit);
            writer.WriteAttributeString("ActivateFunctionForAmbienceTemperature", ActivateFunction1.ToString());
            // A null function writes no id attribute. On load the link id then stays 0, and Link
            // creates a fresh default function.
            if (Function1 != null)
            {
                writer.WriteAttributeString("FunctionForAmbienceTemperature", Function1.Id.ToString());
            }
            writer.WriteAttributeString("ActivateHeatConvectionRadiation", ActivateHeatConvectionRadiation.ToString());
            writer.WriteAttributeString("HeatTransferCoefficient", UnitsConverter.ConvertToUserUnits(ConvectionHeatTransferCoefficientUnit, ConvectionHeatTransferCoefficient).ToInvariantString());
            writer.WriteAttributeString("HeatTransferCoefficientUnit", ConvectionHeatTransferCoefficientUnit);
            // Emissivity has no unit and is written as a raw invariant number.
            writer.WriteAttributeString("Emissivity", Emissivity.ToInvariantString());
            writer.WriteAttributeString("ActivateHeatAdvancedParameters", ActivateHeatAdvancedParameters.ToString());
            writer.WriteAttributeString("HeatEvaporation", UnitsConverter.ConvertToUserUnits(HeatEvaporationUnit, HeatEvaporation).ToInvariantString());
            writer.WriteAttributeString("HeatEvaporationUnit", HeatEvaporationUnit);
            writer.WriteAttributeString("ActivateMoisture", ActivateMoisture.ToString());
            writer.WriteAttributeString("Humidity", UnitsConverter.ConvertToUserUnits(HumidityUnit, Humidity).ToInvariantString());
            writer.WriteAttributeString("HumidityUnit", HumidityUnit);
            writer.WriteAttributeString("ActivateFunctionForHumidity", ActivateFunction2.ToString());
            if (Function2 != null)
            {
                writer.WriteAttributeString("FunctionForHumidity", Function2.Id.ToString());
            }
            writer.WriteAttributeString("ActivateMoistureConvection", ActivateMoistureConvection.ToString());
            writer.WriteAttributeString("ConvectionMoistureTransferCoefficient", UnitsConverter.ConvertToUserUnits(ConvectionMoistureTransferCoefficientUnit, ConvectionMoistureTransferCoefficient).ToInvariantString());
            writer.WriteAttributeString("ConvectionMoistureTransferCoefficientUnit", ConvectionMoistureTransferCoefficientUnit);
            writer.WriteAttributeString("ActivateMoistureAdvancedParameters", ActivateMoistureAdvancedParameters.ToString());
            writer.WriteAttributeString("ActivateMoistureEvaporation", ActivateMoistureEvaporation.ToString());
            writer.WriteAttributeString("MoistureEvaporation", UnitsConverter.ConvertToUserUnits(EvaporationMoistureTransferCoefficientUnit, EvaporationMoistureTransferCoefficient).ToInvariantString());
            writer.WriteAttributeString("EvaporationMoistureTransferCoefficientUnit", EvaporationMoistureTransferCoefficientUnit);
            writer.WriteAttributeString("AirPressure", UnitsConverter.ConvertToUserUnits(AirPressureUnit, AirPressure).ToInvariantString());
            writer.WriteAttributeString("AirPressureUnit", AirPressureUnit);
            writer.WriteAttributeString("AirVelocity", UnitsConverter.ConvertToUserUnits(AirVelocityUnit, AirVelocity).ToInvariantString());
            writer.WriteAttributeString("AirVelocityUnit", AirVelocityUnit);
            writer.WriteAttributeString("ActivateFunctionForAirVelocity", ActivateFunction3.ToString());
            if (Function3 != null)
            {
                writer.WriteAttributeString("FunctionForAirVelocity", Function3.Id.ToString());
            }
            writer.WriteAttributeString("ActivateMoistureCemstoneCalc", ActivateMoistureCemstoneCalc.ToString());

            // The layer element is written only after all attributes of this element.
            SerializeInsulatingLayers(writer);

            // Pairs each generator parameter with the child element name it is saved under;
            // DeserializeFrom uses the same pairing to read it back.
            Tuple<GeneratorTemplateParameter<AmCondition>, string>[] templateGens = new[] {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateMoistureTemperatureParameter, "MoistureTemperatureGenerator"),
            };

            foreach (var tmpGen in templateGens)
            {
                if (!string.IsNullOrEmpty(tmpGen.Item1.GeneratorName))
                {
                    writer.WriteStartElement(tmpGen.Item2);

                    string key = TemplatesManager.GetGenOrSubGenKey(Prototype, tmpGen.Item1.GeneratorName);
                    // The indexer needs an entry under the key built from Prototype and the
                    // generator name.
                    SubGenerators[key].Serialize(writer);

                    writer.WriteEndElement();
                }
            }


            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the calculator and resistance settings as attributes of an InsulatingLayers
        /// element, then one child per layer in collection order.
        /// </summary>
        private void SerializeInsulatingLayers(XmlWriter writer)
        {
            writer.WriteStartElement("InsulatingLayers");
            writer.WriteAttributeString("IsCalculator", IsCalculator.ToString());
            writer.WriteAttributeString("IsResistanceInside", IsResistanceInside.ToString());
            // Resistances are written as raw invariant numbers, and the reader parses them without
            // unit conversion.
            writer.WriteAttributeString("ResistanceInside", ResistanceInside.ToInvariantString());
            writer.WriteAttributeString("ResistanceOutside", ResistanceOutside.ToInvariantString());

            foreach (InsulatingLayer layer in InsulatingLayers)
            {
                layer.Serialize(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a condition from a saved element. The constructor arguments are read first, the
        /// public constructor sets up defaults, and DeserializeFrom then overwrites them. Returns
        /// null when the constructor arguments cannot be read. Function references are held only as
        /// ids until Link runs.
        /// </summary>
        public static AmMoistureTemperatureBoundary DeserializeFromProject(XElement element)
        {
            ConditionSubject attachedObjectType;

            if (TryDeserializeConstructorParameters(element, out attachedObjectType))
            {
                AmMoistureTemperatureBoundary result = new AmMoistureTemperatureBoundary(attachedObjectType);
                result.DeserializeFrom(element);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Loads the calculator flag, the resistances and the layers from the InsulatingLayers
        /// child, and changes nothing when that child is absent. Missing or unparsable attributes
        /// keep their current values.
        /// </summary>
        private void DeserializeInsulatingLayerFrom(XElement element)
        {
            var insulatingLayerElement = element.Element("InsulatingLayers");
            if (insulatingLayerElement == null)
            {
                return;
            }
            // Holds the coefficient loaded from the HeatTransferCoefficient attribute; the final
            // step needs it after the setters and layer additions below have recomputed the
            // property.
            double loadedCoefficient = ConvectionHeatTransferCoefficient;
            var attribute = insulatingLayerElement.Attribute("IsCalculator");
            bool _isCalculator;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _isCalculator))
            {
                // IsCalculator is read first but used only at the end, once the layers exist.
                IsCalculator = _isCalculator;
            }

            attribute = insulatingLayerElement.Attribute("IsResistanceInside");
            bool _isResistanceInside;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _isResistanceInside))
            {
                // Setting the resistance flags and values here runs UpdateHeatTransferCoefficient
                // through their setters. Every layer added below runs it again through
                // CollectionChanged; with the calculator off, the coefficient loaded earlier from
                // HeatTransferCoefficient is restored afterwards.
                IsResistanceInside = _isResistanceInside;
            }

            attribute = insulatingLayerElement.Attribute("ResistanceInside");
            double _resistanceInside;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _resistanceInside))
            {
                ResistanceInside = _resistanceInside;
            }

            attribute = insulatingLayerElement.Attribute("ResistanceOutside");
            double _resistanceOutside;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _resistanceOutside))
            {
                ResistanceOutside = _resistanceOutside;
            }

            // Every child element becomes a layer, whatever its name, and layers keep the saved
            // order. Attributes are not elements, so they are not iterated here.
            foreach (XElement layerElement in insulatingLayerElement.Elements())
            {
                InsulatingLayer layer = new InsulatingLayer(this);
                layer.DeserializeFrom(layerElement);
                // The layer is filled before it is added, so the recompute triggered by the add
                // already sees its saved thickness and conductivity.
                InsulatingLayers.Add(layer);
            }

            // With the calculator on, the value recomputed from the loaded layers and resistance
            // is kept; with the example layers above it would be about 0.699.
            if (!IsCalculator)
            {
                ConvectionHeatTransferCoefficient = loadedCoefficient;
            }
        }

        /// <summary>
        /// Reads this type's attributes after the base ones. Each value is applied only when its
        /// attribute exists and parses; otherwise the constructor's value stays. Unit attributes
        /// are read before their values, so the conversion to default units uses the saved unit.
        /// Function ids go only to the link-id fields, for Link to resolve.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attribute = element.Attribute("ActivateHeat");
            bool _activateHeat;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateHeat))
            {
                ActivateHeat = _activateHeat;
            }

            attribute = element.Attribute("AmbienceTemperatureUnit");
            if (attribute != null)
            {
                AmbienceTemperatureUnit = attribute.Value;
            }

            attribute = element.Attribute("AmbienceTemperature");
            double _ambienceTemperature;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _ambienceTemperature))
            {
                // Example: a temperature saved as 20 is converted back to default units with the
                // saved unit. If the unit were read after the value, the conversion would use the
                // unit set at construction.
                AmbienceTemperature = UnitsConverter.ConvertToDefaultUnits(AmbienceTemperatureUnit, _ambienceTemperature);
            }

            attribute = element.Attribute("ActivateFunctionForAmbienceTemperature");
            bool _activateFunction1;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateFunction1))
            {
                ActivateFunction1 = _activateFunction1;
            }

            attribute = element.Attribute("FunctionForAmbienceTemperature");
            int _function1;

            // Only the id is stored; Function1 keeps the object created by the constructor until
            // Link replaces it.
            if (attribute != null && ParserHelper.TryParse<int>(attribute.Value, out _function1))
            {
                _function1LinkId = _function1;
            }

            attribute = element.Attribute("ActivateHeatConvectionRadiation");
            bool _activateHeatConvectionRadiation;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateHeatConvectionRadiation))
            {
                ActivateHeatConvectionRadiation = _activateHeatConvectionRadiation;
            }

            attribute = element.Attribute("HeatTransferCoefficientUnit");
            if (attribute != null)
            {
                ConvectionHeatTransferCoefficientUnit = attribute.Value;
            }

            attribute = element.Attribute("HeatTransferCoefficient");
            double _convectionHeatTransferCoefficient;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _convectionHeatTransferCoefficient))
            {
                // DeserializeInsulatingLayerFrom may later overwrite this coefficient when the
                // calculator is on.
                ConvectionHeatTransferCoefficient = UnitsConverter.ConvertToDefaultUnits(ConvectionHeatTransferCoefficientUnit, _convectionHeatTransferCoefficient);
            }

            attribute = element.Attribute("Emissivity");
            double _emissivity;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _emissivity))
            {
                // Read without unit conversion, matching how Serialize writes it.
                Emissivity = _emissivity;
            }

            attribute = element.Attribute("ActivateHeatAdvancedParameters");
            bool _activateHeatAdvancedParameters;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateHeatAdvancedParameters))
            {
                ActivateHeatAdvancedParameters = _activateHeatAdvancedParameters;
            }

            attribute = element.Attribute("HeatEvaporationUnit");
            if (attribute != null)
            {
                HeatEvaporationUnit = attribute.Value;
            }

            attribute = element.Attribute("HeatEvaporation");
            double _heatEvaporation;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _heatEvaporation))
            {
                HeatEvaporation = UnitsConverter.ConvertToDefaultUnits(HeatEvaporationUnit, _heatEvaporation);
            }

            attribute = element.Attribute("ActivateMoisture");
            bool _activateMoisture;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateMoisture))
            {
                ActivateMoisture = _activateMoisture;
            }

            attribute = element.Attribute("HumidityUnit");
            if (attribute != null)
            {
                HumidityUnit = attribute.Value;
            }

            attribute = element.Attribute("Humidity");
            double _humidity;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _humidity))
            {
                Humidity = UnitsConverter.ConvertToDefaultUnits(HumidityUnit, _humidity);
            }

            attribute = element.Attribute("ActivateFunctionForHumidity");
            bool _activateFunction2;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateFunction2))
            {
                ActivateFunction2 = _activateFunction2;
            }

            attribute = element.Attribute("FunctionForHumidity");
            int _function2;

            if (attribute != null && ParserHelper.TryParse<int>(attribute.Value, out _function2))
            {
                _function2LinkId = _function2;
            }

            attribute = element.Attribute("ActivateMoistureConvection");
            bool _ActivateMoistureConvection;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _ActivateMoistureConvection))
            {
                ActivateMoistureConvection = _ActivateMoistureConvection;
            }

            attribute = element.Attribute("ConvectionMoistureTransferCoefficientUnit");
            if (attribute != null)
            {
                ConvectionMoistureTransferCoefficientUnit = attribute.Value;
            }

            attribute = element.Attribute("ConvectionMoistureTransferCoefficient");
            double _convectionMoistureTransferCoefficient;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _convectionMoistureTransferCoefficient))
            {
                ConvectionMoistureTransferCoefficient = UnitsConverter.ConvertToDefaultUnits(ConvectionMoistureTransferCoefficientUnit, _convectionMoistureTransferCoefficient);
            }

            attribute = element.Attribute("ActivateMoistureEvaporation");
            bool _ActivateMoistureEvaporation;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _ActivateMoistureEvaporation))
            {
                ActivateMoistureEvaporation = _ActivateMoistureEvaporation;
            }

            attribute = element.Attribute("ActivateMoistureAdvancedParameters");
            bool _ActivateMoistureAdvancedParameters;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _ActivateMoistureAdvancedParameters))
            {
                ActivateMoistureAdvancedParameters = _ActivateMoistureAdvancedParameters;
            }

            attribute = element.Attribute("EvaporationMoistureTransferCoefficientUnit");
            if (attribute != null)
            {
                EvaporationMoistureTransferCoefficientUnit = attribute.Value;
            }

            attribute = element.Attribute("MoistureEvaporation");
            double _evaporationMoistureTransferCoefficient;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _evaporationMoistureTransferCoefficient))
            {
                // The value is saved under the MoistureEvaporation attribute name, which differs
                // from the property name.
                EvaporationMoistureTransferCoefficient = UnitsConverter.ConvertToDefaultUnits(EvaporationMoistureTransferCoefficientUnit, _evaporationMoistureTransferCoefficient);
            }

            attribute = element.Attribute("AirPressureUnit");
            if (attribute != null)
            {
                AirPressureUnit = attribute.Value;
            }

            attribute = element.Attribute("AirPressure");
            double _airPressure;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _airPressure))
            {
                AirPressure = UnitsConverter.ConvertToDefaultUnits(AirPressureUnit, _airPressure);
            }

            attribute = element.Attribute("AirVelocityUnit");
            if (attribute != null)
            {
                AirVelocityUnit = attribute.Value;
            }

            attribute = element.Attribute("AirVelocity");
            double _airVelocity;

            if (attribute != null && ParserHelper.TryParse<double>(attribute.Value, out _airVelocity))
            {
                AirVelocity = UnitsConverter.ConvertToDefaultUnits(AirVelocityUnit, _airVelocity);
            }

            attribute = element.Attribute("ActivateFunctionForAirVelocity");
            bool _activateFunction3;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateFunction3))
            {
                ActivateFunction3 = _activateFunction3;
            }

            attribute = element.Attribute("FunctionForAirVelocity");
            int _function3;

            if (attribute != null && ParserHelper.TryParse<int>(attribute.Value, out _function3))
            {
                _function3LinkId = _function3;
            }

            attribute = element.Attribute("ActivateMoistureCemstoneCalc");
            bool _activateMoistureCemstoneCalc;

            if (attribute != null && ParserHelper.TryParse<bool>(attribute.Value, out _activateMoistureCemstoneCalc))
            {
                ActivateMoistureCemstoneCalc = _activateMoistureCemstoneCalc;
            }

            attribute = element.Attribute("AirVelocityUnit");
            if (attribute != null)
            {
                AirVelocityUnit = attribute.Value;
            }

            // Layers are loaded after all the plain attributes, so with the calculator on the
            // coefficient is recomputed from the layers last.
            DeserializeInsulatingLayerFrom(element);

            // Same pairing of parameter and element name as in Serialize.
            Tuple<GeneratorTemplateParameter<AmCondition>, string>[] templateGens = new[] {
                new Tuple<GeneratorTemplateParameter<AmCondition>, string>(GenerateMoistureTemperatureParameter, "MoistureTemperatureGenerator"),
            };

            foreach (var tmpGen in templateGens)
            {
                // A missing generator element or Name attribute keeps the sub-generators and
                // generator name set up by the constructor.
                XElement mtElement = element.Element(tmpGen.Item2);
                if (mtElement != null)
                {
                    XAttribute nameAttribute = mtElement.Attribute("Name");

                    if (nameAttribute != null)
                    {
                        string subGenName = nameAttribute.Value;
                        string key = TemplatesManager.GetGenOrSubGenKey(Prototype, subGenName);
                        // The generator name is set only when an entry exists under its key, so
                        // the name may refer to the template sub-generator.
                        TemplateGenerator<AmCondition> subGenerator = TemplateGenerator<AmCondition>.DeserializeFromProject(mtElement, this);
                        if (subGenerator != null)
                        {
                            // A generator read from the element replaces the template clone stored
                            // under the same key.
                            SubGenerators[key] = subGenerator;
                        }
                        if (SubGenerators.ContainsKey(key))
                            tmpGen.Item1.GeneratorName = subGenName;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the stored function ids against DataCenter's functions after loading or after a
        /// WithLinkIds copy. Each of the three is handled separately: a found function is assigned,
        /// and otherwise a new default one is built, so every function reference is set afterwards.
        /// </summary>
        public override void Link()
        {
            base.Link();

            AmFunction function1Local;
            // Example: with _function1LinkId 7 and a function of id 7 in DataCenter, that same
            // instance becomes Function1 and is shared with any other condition linked to it.
            if (FindHelper.TryFindEntity(_function1LinkId, DataCenter.Instance.AmFunctions, out function1Local))
            {
                Function1 = function1Local;
            }
            else
            {
                // The fallback builds a newly named default function instead of leaving the
                // reference null, so InpString can read its id when the function flag is on.
                SetupFunction1();
            }

            AmFunction function2Local;
            if (FindHelper.TryFindEntity(_function2LinkId, DataCenter.Instance.AmFunctions, out function2Local))
            {
                Function2 = function2Local;
            }
            else
            {
                SetupFunction2();
            }

            AmFunction function3Local;
            if (FindHelper.TryFindEntity(_function3LinkId, DataCenter.Instance.AmFunctions, out function3Local))
            {
                Function3 = function3Local;
            }
            else
            {
                SetupFunction3();
            }
        }

        /// <summary>
        /// Updates the stored link ids of the boundary functions
        /// </summary>
        public override void UpdateLinkIds()
        {
            // Stores the current function ids so that a later Link can resolve them, using 0 for a
            // null function as the WithLinkIds copy does.
            base.UpdateLinkIds();

            _function1LinkId = Function1 != null ? Function1.Id : 0;
            _function2LinkId = Function2 != null ? Function2.Id : 0;
            _function3LinkId = Function3 != null ? Function3.Id : 0;
        }
        #endregion
    }

}
