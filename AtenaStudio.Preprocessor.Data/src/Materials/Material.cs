/*
 * Defines the abstract base for project materials: a validated, drawable, linkable entity whose
 * data lives in dictionaries of template parameters, one main generator, optional sub-generators
 * and tab sections. Instances come either from template XML, where DeserializeFromTemplate builds
 * one material per listed prototype through CreateFromType, or from project XML, where
 * DeserializeFromProject asks TemplatesManager for a template instance and then overlays the saved
 * attributes, generators and parameter values. Every script run goes through the shared
 * ScriptingEngine singleton, and the generator and deserialization paths first point
 * ActiveState.TemplatedObject at the material. Errors and warnings merge the object's own rules
 * with the visible, invalid parameters of the material, its generator and each sub-generator.
 * Usage queries such as ElementTypes and IsUsed rescan DataCenter.Instance on every read instead
 * of caching.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio;
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Preprocessor.Data.Materials
{
	/// <summary>
	/// Concrete kinds are made by CreateFromType, by the template and project deserializers, or by
	/// a subclass's CreateClone.
	/// </summary>
	[ClassDisplayString("Material")]
	public abstract class Material : ValidatedObject, IProjectEntity, IDrawable, ISerializableObject, ILinked, ICreateClone<Material>, ITemplated<Material>, IHasTemplateParameters<Material>, IHasTemplateGenerator<Material>, IHasTemplateSubGenerators<Material>, IHasDialogSize
	{
		#region Private static fields
		/// <summary>
		/// One queue shared by every material; SetDefaultColor passes it by reference to
		/// ColorsHelper.GetDefaultColor, and it is emptied each time a project loads.
		/// </summary>
		private static Queue<Color> colorQueue;
		#endregion

		#region Static constructor
		static Material()
		{
			colorQueue = new Queue<Color>();
			// The handler is attached once per process, so each loaded project starts picking
			// default colors from an empty queue.
			PreProject.ProjectLoaded += (s, e) => colorQueue.Clear();
		}
		#endregion

		#region Static events
		/// <summary>
		/// Static events: a listener hears every material, with the changed material as sender and
		/// null event args.
		/// </summary>
		public static event EventHandler IsSelectedChanged;
		public static event EventHandler IsVisibleChanged;
		#endregion

		#region Protected fields
		/// <summary>
		/// Changed only through SetId, which is guarded by IdLock, or copied by the clone
		/// constructor.
		/// </summary>
		protected int _id;
		protected string _name;
		protected int _importedId;

		/// <summary>
		/// Most flags below are written through protected setters and the Set/Freeze/Show style
		/// methods further down, which report whether the value actually changed.
		/// </summary>
		protected bool _isComplete;
		protected bool _isDeleted;
		protected bool _isLocked;
		protected bool _isSelected;
		protected bool _isValid;
		protected string _toolTip;

		protected bool _isFrozen;
		protected bool _isVisible = true;
		protected bool _isFocused;
		/// <summary>
		/// Private, unlike the neighbouring flags, so subclasses reach highlight and label state
		/// only through the properties.
		/// </summary>
		private bool _isHiglighted;
        private bool _isShownLabel;

		protected MaterialType _materialType;

        /// <summary>
        /// Assigned directly by CreateFromType, so all materials built from one template element
        /// share the same array instance; the clone constructor copies it.
        /// </summary>
        protected AnalysisType[] _analysisTypes;
		protected string _prototype;
		protected Color _color;
        protected bool _isModified;
		/// <summary>
		/// The on-change and input scripts come from the prototype in template XML and are only
		/// read afterwards; the getters expose them and nothing in this class replaces them.
		/// </summary>
		protected string _onChangeScript;
        protected string _applyScript;
		protected string _inputScript;

		/// <summary>
		/// Snapshot written by SaveDrawableState and read back by RestoreDrawableState;
		/// _savedDrawableState is true between those two calls.
		/// </summary>
		private bool _savedIsVisible;
		private bool _savedIsFrozen;
		private bool _savedIsFocused;
		private bool _savedIsHighlighted;
        private bool _savedIsShownLabel;
		private bool _savedDrawableState;
		#endregion

		/// <summary>
		/// Raised before the new name is stored, with the new value as argument, so handlers that
		/// read Name still see the old one.
		/// </summary>
		public event Action<Material, string> NameChanged;

		public static event EventHandler ColorChanged;

		/// <summary>
		/// Maps a template element's local name to the concrete material class, then stores the
		/// template-level settings straight into fields, so no change notifications fire while the
		/// object is still being built.
		/// </summary>
		public static Material CreateFromType(string materialType,
			string name,
			string prototype,
			bool isModified,
			string onChangeScript,
			string inputScript,
            AnalysisType[] analysisTypes,
			bool isMine
		)
		{
			Material material;
			switch (materialType)
			{
			case "ElasticMaterial":
				material = new ElasticMaterial(name, isMine);
				break;
			case "ConcreteMaterial":
				material = new ConcreteMaterial(name, isMine);
				break;
			case "SteelMaterial":
				material = new SteelMaterial(name, isMine);
				break;
			case "SoilRockMaterial":
				material = new SoilRockMaterial(name, isMine);
				break;
			case "ReinforcementMaterial":
				material = new ReinforcementMaterial(name, isMine);
				break;
			case "InterfaceMaterial":
				material = new InterfaceMaterial(name, isMine);
				break;
			case "SpringMaterial":
				material = new SpringMaterial(name, isMine);
				break;
			case "CreepMaterial":
				material = new CreepMaterial(name, isMine);
				break;
			case "TransportMaterial":
				material = new TransportMaterial(name, isMine);
				break;
            case "ResourceMaterial":
                material = new ResourceMaterial(name, isMine);
                break;
            default:
				// Any element name not listed above, including a case difference, stops template
				// loading with this exception.
				throw new ArgumentException($"Unknown material type {materialType}");
			}

			// Name may be null here; DeserializeFromTemplate passes null and leaves the name to
			// come from the parameter elements.
			material._prototype = prototype;

			material._isModified = isModified;

			material._onChangeScript = onChangeScript;

			material._inputScript = inputScript;

            material._analysisTypes = analysisTypes;

			return material;
		}

		#region Protected constructors
		/// <summary>
		/// A fresh material starts with empty parameter, sub-generator and tab dictionaries;
		/// SetRules and SetLabels are virtual, so any subclass overrides run here, before the
		/// subclass constructor body.
		/// </summary>
		protected Material(MaterialType materialType, string name, bool isMine)
		{
			_materialType = materialType;
			_name = name;
			IsMine = isMine;

			SubGenerators = new Dictionary<string, TemplateGenerator<Material>>();

			Parameters = new Dictionary<string, TemplateParameter<Material>>();

			TabSections = new Dictionary<string, RichVisibility>();

			SetRules();
			SetLabels();
		}

		/// <summary>
		/// Copy constructor for clones: identity, flags, scripts, color, dialog size and deep
		/// copies of generators, parameters and tabs are taken over, while selection, focus,
		/// highlight, deletion and ImportedId are not copied and so start at their defaults.
		/// </summary>
		protected Material(Material material, CloneTypes cloneType)
			: base(material)
		{
			_id				= material.Id;
			_name			= material.Name;
			_isComplete		= material.IsComplete;
			_isLocked		= material.IsLocked;
			_isVisible		= material.IsVisible;
			_isFrozen		= material.IsFrozen;
			_isShownLabel	= material.IsShownLabel;
			IsMine			= material.IsMine;
			_materialType	= material._materialType;
			_prototype		= material.Prototype;
			_isModified		= material.IsModified;
			_onChangeScript	= material.OnChangeScript;
            _applyScript	= material.ApplyScript;
			_inputScript	= material.InputScript;
			// ToArray gives the clone its own array, so changing an element of one material's
			// AnalysisTypes leaves the other untouched.
			_analysisTypes	= material.AnalysisTypes.ToArray();
			_color			= material.Color;
			DialogWidth = material.DialogWidth;
			DialogHeight = material.DialogHeight;

			SubGenerators = new Dictionary<string, TemplateGenerator<Material>>();
			foreach (var gen in material.SubGenerators)
			{
				// Each sub-generator is cloned with this clone as its owner, so its scripts and
				// parameters refer to the new material instead of the source.
				SubGenerators[gen.Key] = gen.Value.Clone(this);
			}

			// The source must have a Generator; a null one makes this line throw.
			Generator = material.Generator.Clone(this);

			Parameters = new Dictionary<string, TemplateParameter<Material>>();
			foreach (var param in material.Parameters)
			{
				// Parameters keep their names but are re-owned by the clone, so editing a value on
				// one copy does not reach the other.
				Parameters[param.Key] = param.Value.Clone(param.Value.Name, this, null);
			}
            

            TabSections = new Dictionary<string, RichVisibility>();
            foreach (var tab in material.TabSections)
            {
                // RichVisibility is copy-constructed so toggling a tab on the clone does not hide
                // or show it on the source.
                TabSections[tab.Key] = new RichVisibility(tab.Value);
            }
            // Labels and rules are rebuilt for the new instance instead of being shared with the
            // source.
            SetLabels();
			SetRules();
		}
		#endregion

		#region Properties
		/// <summary>
		/// SetId compares this with AccessLocks.EntityIdLock and refuses to change the id unless
		/// they match.
		/// </summary>
		public int IdLock { get; set; }
		public int Id
		{
			get { return _id; }
		}

		public string Name
		{
			get { return _name; }
			set
			{
				// Assigning the current name does nothing, so NameChanged and the property
				// notification fire only on a real change.
				if (_name != value)
				{
					NameChanged?.Invoke(this, value);
					SetProperty(ref _name, value);
				}
			}
		}

		public int ImportedId
		{
			get { return _importedId; }
			set { _importedId = value; }
		}

		public virtual bool IsComplete
		{
			get { return _isComplete; }
			protected set { SetProperty(ref _isComplete, value); }
		}

		public bool IsDeleted
		{
			get { return _isDeleted; }
			protected set { SetProperty(ref _isDeleted, value); }
		}

		public bool IsLocked
		{
			get { return _isLocked; }
			protected set { SetProperty(ref _isLocked, value); }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			protected set
			{
				// SetProperty returns true only on a real change, so the static event is not
				// raised for redundant assignments.
				if (SetProperty(ref _isSelected, value))
				{
					IsSelectedChanged?.Invoke(this, null);
				}
			}
		}

		public virtual bool IsValid
		{
			get
			{
				// Not cached: each read runs the full ValidateAll pass, including the parameter
				// scans and the ActiveState hand-off.
				return ValidateAll();
			}
		}

		public IProjectEntity AsIProjectEntity
		{
			get { return this; }
		}

		public string ToolTip
		{
			get { return _toolTip; }
			set { SetProperty(ref _toolTip, value); }
		}

		public bool IsFrozen
		{
			get { return _isFrozen; }
			protected set { SetProperty(ref _isFrozen, value); }
		}

		public virtual bool IsVisibleInCollection
		{
			// Constant true in this class; subclasses may override it to hide themselves from
			// collections.
			get { return true; }
		}

		/// <summary>
		/// Stay null unless the template element carries DialogWidth or DialogHeight attributes
		/// that parse as integers.
		/// </summary>
		public int? DialogWidth { get; private set; }
		public int? DialogHeight { get; private set; }
		#endregion

		#region IDrawable members
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				// Public setter, unlike most flags; the static IsVisibleChanged event follows only
				// an actual change.
				if (SetProperty(ref _isVisible, value))
				{
					IsVisibleChanged?.Invoke(this, null);
				}
			}
		}
		public bool IsFocused
		{
			get { return _isFocused; }
			protected set { SetProperty(ref _isFocused, value); }
		}

		public bool IsHighlighted
		{
			get { return _isHiglighted; }
			set { SetProperty(ref _isHiglighted, value); }
		}

		public bool IsShownLabel
		{
			get { return _isShownLabel; }
			set { SetProperty(ref _isShownLabel, value); }
		}

		public IDrawable AsIDrawable
		{
			get { return this; }
		}

		public bool IsLayerVisible
		{
			// Constant true: materials report their layer as always visible.
			get { return true; }
		}
		#endregion

		public override bool HasWarnings
		{
			get
			{
				// Each read rebuilds the whole warning list through getAllWarningsOrErrors before
				// counting it.
				return Warnings.Count() > 0;
			}
		}

		public override bool HasTrueErrors
		{
			get
			{
				return Errors.Count() > 0;
			}
		}

		public override IEnumerable<string> Warnings
		{
			// Combines the base object's warnings with messages for visible parameters of the
			// material, its generator and sub-generators that are valid but fail the standard
			// check.
			get { return getAllWarningsOrErrors(ErrorType.Warning); }
		}

		public override IEnumerable<string> Errors
		{
			get { return getAllWarningsOrErrors(ErrorType.Error); }
		}

		public MaterialType Type
		{
			get { return _materialType; }
		}

        public AnalysisType[] AnalysisTypes
		{
			get { return _analysisTypes; }
			set { SetProperty(ref _analysisTypes, value); }
		}

		public string Prototype
		{
			get { return _prototype; }
			set { SetProperty(ref _prototype, value); }
		}

        public bool IsMine { get; private set; }

		public Color Color
		{
			get { return _color; }
			set
			{
				// Raises the static ColorChanged only on a real change; DeserializeFromProject
				// writes _color directly and so raises no event.
				if (SetProperty(ref _color, value))
				{
					ColorChanged?.Invoke(this, null);
				}
			}
		}

		public ObservableCollection<ColorItem> StandardColors
		{
			// Exposes ColorScale's shared standard color list for the color picker.
			get { return ColorScale.StandardColors; }
		}

		public bool IsModified
		{
			get { return _isModified; }
			set
			{
				if (SetProperty(ref _isModified, value))
				{
					// GeneratorNameInTable embeds the modified marker, so a change here must
					// notify that property too.
					RaisePropertyChanged(nameof(GeneratorNameInTable), true);
				}
			}
		}

		public string OnChangeScript
		{
			get { return _onChangeScript; }
		}

        public string ApplyScript
        {
            get { return _applyScript; }
        }

		public string InputScript
		{
			get { return _inputScript; }
		}

		/// <summary>
		/// InpString returns whatever this holds after it has run InputScript; nothing in this
		/// class assigns it.
		/// </summary>
		public string InputResult { get; set; }

		public TemplateGenerator<Material> Generator { get; set; }

		public string GeneratorName
		{
			get
			{
				// With no generator both name properties return an empty string instead of
				// throwing.
				if (Generator == null) return string.Empty;
				return Generator.Name;
			}
		}

		public string GeneratorNameInTable
		{
			get
			{
				if (Generator == null) return string.Empty;
				// Example: a generator named Default with IsModified true shows as "Default -
				// modif."; with IsModified false just "Default".
				return Generator.Name + (IsModified ? " - modif." : string.Empty);
			}
		}

		/// <summary>
		/// Builds a new WPF TextBlock on each read that summarises the key values; the branch is
		/// picked in order creep, transport, spring, interface, generator prototype
		/// CCCombinedMaterial, and otherwise the elastic-style summary; sub- and superscript runs
		/// use 0.75 of the block's font size.
		/// </summary>
		public TextBlock BaseParameters
		{
			get
			{
				var textBlock = new TextBlock();

				textBlock.Inlines.Clear();

				string parametersText = string.Empty;

				if (this is CreepMaterial)
				{
					string thickness = this.GetRealParameterWithUnit("Thickness");
					string humidity = this.GetRealParameterWithUnit("Humidity");
					string rho = ConvertHelper.ReplacePowerOfBySpecialChar(this.GetRealParameterWithUnit("Density"));

					// Each value that is present adds a labelled piece followed by ", ", and a
					// missing one (null) is left out entirely; Trim only strips whitespace around
					// the joined text.
					parametersText = $"{(thickness != null ? "d=" + thickness.Trim() + ", " : string.Empty)}{(humidity != null ? "φ=" + humidity.Trim() + ", " : string.Empty)}{(rho != null ? "ρ=" + rho.Trim() + ", " : string.Empty)}".Trim();

					textBlock.Inlines.Add(new Run(parametersText));
				}
				else if (this is TransportMaterial)
				{
					// The transport summary needs a Material_Prototype parameter; the dictionary
					// indexer throws if it is absent.
					var prototype = Parameters["Material_Prototype"].GetValue().ToString();

					bool activateTemp = this.GetBoolParameter("Activate temperature");
					if (activateTemp)
					{
						string tempK, tempC;
						// The prototype CCTransportMaterialLevel7 selects the LEVEL7 parameter
						// names; any other prototype reads the NORMAL ones.
						if (prototype == "CCTransportMaterialLevel7")
						{
							tempK = this.GetRealParameterWithUnit("K_TEMP_TEMP_LEVEL7");
							tempC = this.GetRealParameterWithUnit("C_TEMP_TEMP_LEVEL7");
						}
						else
						{
							tempK = this.GetRealParameterWithUnit("K_TEMP_TEMP_NORMAL");
							tempC = this.GetRealParameterWithUnit("C_TEMP_TEMP_NORMAL");
						}

						// Runs form K with superscript 0 and subscript TT, an equals sign and the
						// value, then the same pattern for C.
						var run1 = new Run("K");
						var run2 = new Run("0") { BaselineAlignment = BaselineAlignment.Superscript, FontSize = textBlock.FontSize * 0.75 };
						var run3 = new Run("TT") { BaselineAlignment = BaselineAlignment.Subscript, FontSize = textBlock.FontSize * 0.75 };
						var run4 = new Run("=");
						var run5 = new Run(tempK);
						var run6 = new Run(", C");
						var run7 = new Run("0") { BaselineAlignment = BaselineAlignment.Superscript, FontSize = textBlock.FontSize * 0.75 };
						var run8 = new Run("TT") { BaselineAlignment = BaselineAlignment.Subscript, FontSize = textBlock.FontSize * 0.75 };
						var run9 = new Run("=");
						var run10 = new Run(tempC);

						textBlock.Inlines.Add(run1);
						textBlock.Inlines.Add(run2);
						textBlock.Inlines.Add(run3);
						textBlock.Inlines.Add(run4);
						textBlock.Inlines.Add(run5);
						textBlock.Inlines.Add(run6);
						textBlock.Inlines.Add(run7);
						textBlock.Inlines.Add(run8);
						textBlock.Inlines.Add(run9);
						textBlock.Inlines.Add(run10);
					}

					// The moisture block is independent of the temperature block; either, both or
					// neither may appear.
					bool activateMoisture = this.GetBoolParameter("Activate moisture");
					if (activateMoisture)
					{
						string diffenrenceH;
						string capacityH;
						if (prototype == "CCTransportMaterialLevel7")
						{
							diffenrenceH = this.GetRealParameterWithUnit("D_H_H_LEVEL7");
							capacityH = this.GetRealParameterWithUnit("C_H_H_LEVEL7");
						}
						else
						{
							diffenrenceH = this.GetRealParameterWithUnit("D_H_H_NORMAL");
							capacityH = this.GetRealParameterWithUnit("C_H_H_NORMAL");
						}

						// When temperature was written first, the moisture text starts with a
						// comma and a line break so it lands on a second line.
						if (activateTemp)
						{
							var run1 = new Run(",\nD");
							textBlock.Inlines.Add(run1);
						}
						else
						{
							var run1a = new Run("D");
							textBlock.Inlines.Add(run1a);
						}

						var run2 = new Run("0") { BaselineAlignment = BaselineAlignment.Superscript, FontSize = textBlock.FontSize * 0.75 };
						var run3 = new Run("wh") { BaselineAlignment = BaselineAlignment.Subscript, FontSize = textBlock.FontSize * 0.75 };
						var run4 = new Run("=");
						var run5 = new Run(diffenrenceH);
						var run6 = new Run(", C");
						var run7 = new Run("0") { BaselineAlignment = BaselineAlignment.Superscript, FontSize = textBlock.FontSize * 0.75 };
						var run8 = new Run("wh") { BaselineAlignment = BaselineAlignment.Subscript, FontSize = textBlock.FontSize * 0.75 };
						var run9 = new Run("=");
						var run10 = new Run(capacityH);

						textBlock.Inlines.Add(run2);
						textBlock.Inlines.Add(run3);
						textBlock.Inlines.Add(run4);
						textBlock.Inlines.Add(run5);
						textBlock.Inlines.Add(run6);
						textBlock.Inlines.Add(run7);
						textBlock.Inlines.Add(run8);
						textBlock.Inlines.Add(run9);
						textBlock.Inlines.Add(run10);
					}
				}
				else if (this is SpringMaterial)
				{
					// Spring materials show only their initial stiffness, with its unit.
					var run1 = new Run("K=");
					var run2 = new Run(this.GetRealParameterWithUnit("Initial stiffness K"));

					textBlock.Inlines.Add(run1);
					textBlock.Inlines.Add(run2);
				}
				else if (this is InterfaceMaterial)
				{
					// Interface materials show normal and tangential stiffness as K with
					// subscripts nn and tt.
					var run1a = new Run("K");
					var run1b = new Run("nn")
					{
						BaselineAlignment = BaselineAlignment.Subscript,
						FontSize = textBlock.FontSize * 0.75
					};
					var run1c = new Run("=");
					var run2 = new Run(this.GetRealParameterWithUnit("Normal stiffness K NN"));
					var run3 = new Run(", K");
					var run4 = new Run("tt")
					{
						BaselineAlignment = BaselineAlignment.Subscript,
						FontSize = textBlock.FontSize * 0.75
					};
					var run5 = new Run("=");
					var run6 = new Run(this.GetRealParameterWithUnit("Tangential stiffness K TT"));

					textBlock.Inlines.Add(run1a);
					textBlock.Inlines.Add(run1b);
					textBlock.Inlines.Add(run1c);
					textBlock.Inlines.Add(run2);
					textBlock.Inlines.Add(run3);
					textBlock.Inlines.Add(run4);
					textBlock.Inlines.Add(run5);
					textBlock.Inlines.Add(run6);
				}
				else if (Generator.Prototype == "CCCombinedMaterial")
				{
					//Display the solid and reinforcement materials, only if they exist
					var gridSolidsCol = (Parameters["Solids"] as GridTemplateParameter<Material>).Columns[2];
					var gridSolidValues = gridSolidsCol.GridValues;
					if (gridSolidValues.Count > 0)
					{
						var run1a = new Run((gridSolidValues.First().Value as Material).Name);

						textBlock.Inlines.Add(run1a);
					}
					else
					{
						//If the solid material is not defined, write an error message
						var run1a = new Run("Solid undefined!");
						run1a.Foreground = new SolidColorBrush(Colors.Red);

						textBlock.Inlines.Add(run1a);
					}

                    // The separator is always added, so with both parts missing the text reads
                    // "Solid undefined!, Reinf. undefined".
                    var run1b = new Run(", ");

					textBlock.Inlines.Add(run1b);

					// Only the first row of the sixth column of the Reinforcement grid is shown.
					var gridReinfCol = (Parameters["Reinforcement"] as GridTemplateParameter<Material>).Columns[5];
					var gridReinfValues = gridReinfCol.GridValues;
					if (gridReinfValues.Count > 0)
					{
						var matRein = (gridReinfValues.First().Value as Material).Name;

						var run3a = new Run(matRein);

						textBlock.Inlines.Add(run3a);
					}
					else
					{
						//If the reinforcement material is not defined, write an error message
						var run3a = new Run("Reinf. undefined");
						run3a.Foreground = new SolidColorBrush(Colors.Red);

						textBlock.Inlines.Add(run3a);
					}
				}
				else
				{
					//Display the elastic properties of the material, only if they exist
					var equivEforSoilRock = this.GetRealParameterWithUnit("Young's modulus");
					var youngsModulus = this.GetRealParameterWithUnit("Young's modulus E_s");
					var youngsModulusBeam = equivEforSoilRock ?? youngsModulus;

					if (youngsModulusBeam != null)
					{
						var e1 = new Run("E");
						textBlock.Inlines.Add(e1);

						// Concrete gets subscript c and reinforcement subscript s; every other
						// material shows a bare E.
						if (this is ConcreteMaterial)
						{
							var e2 = new Run("c")
							{
								BaselineAlignment = BaselineAlignment.Subscript,
								FontSize = textBlock.FontSize * 0.75
							};
							textBlock.Inlines.Add(e2);
						}
						else if (this is ReinforcementMaterial)
						{
							var e2 = new Run("s")
							{
								BaselineAlignment = BaselineAlignment.Subscript,
								FontSize = textBlock.FontSize * 0.75
							};
							textBlock.Inlines.Add(e2);
						}

						var e3 = new Run("=");
						var e4 = new Run(youngsModulusBeam);
						textBlock.Inlines.Add(e3);
						textBlock.Inlines.Add(e4);
					}

					//Display the Poisson's ratio of the material, only if it exists
					var poissonsRatio = this.GetRealParameter("Poisson's ratio");
					if (poissonsRatio != null)
					{
						var e5 = new Run(", μ=");
						var e6 = new Run(poissonsRatio);
						textBlock.Inlines.Add(e5);
						textBlock.Inlines.Add(e6);
					}

					//Display the density of the material, only if it exists
					var density = this.GetRealParameterWithUnit("Rho density");
					if (density != null)
					{
						var rho1 = new Run(", ρ=");
						var rho2 = new Run(density);
						textBlock.Inlines.Add(rho1);
						textBlock.Inlines.Add(rho2);
					}

					//Display the thermal expansion of the material, only if it exists
					var thermalExpansion = this.GetRealParameterWithUnit("Thermal expansion");
					if (thermalExpansion != null)
					{
						var thermExp1 = new Run(", α=");
						var thermExp2 = new Run(this.GetRealParameterWithUnit("Thermal expansion"));
						textBlock.Inlines.Add(thermExp1);
						textBlock.Inlines.Add(thermExp2);
					}
				}

				return textBlock;
			}
		}

		public Dictionary<string, TemplateGenerator<Material>> SubGenerators { get; private set; }
		public Dictionary<string, TemplateParameter<Material>> Parameters { get; private set; }
		public Dictionary<string, RichVisibility> TabSections { get; private set; }

		/// <summary>
		/// Filled by AddScriptIdealisation and emptied by ClearScriptIdealisations; being a set of
		/// (idealisation, direction) pairs, adding the same pair twice keeps a single entry.
		/// </summary>
		public HashSet<(IdealisationType idealisation, CcVector3d? idealisationDirection)> ScriptIdealisations { get; private set; } = new HashSet<(IdealisationType idealisation, CcVector3d? idealisationDirection)>();

		#region ILinked members
		public IEnumerable<ElementType> ElementTypes
		{
			get
			{
				//note: this should not be stored as a field but calculated every time this property is read (in case a new ET is generated that uses this material)
				var result = new List<ElementType>();
				// Scans every element type in DataCenter on each read and keeps those whose
				// AllMaterials contains this instance, so IsUsed, IsAssignedToGeometry, SetId and
				// SelectElementTypes each trigger a fresh scan.
				foreach (var et in DataCenter.Instance.ElementTypes)
				{
					if (et.AllMaterials.Contains(this))
					{
						result.Add(et);
					}
				}

				return result;
			}
		}

		public IEnumerable<ElementType> DistinctElementTypes
		{
			get
			{
				// Removes repeated element types and sorts the rest by Id.
				return ElementTypes.Distinct().OrderBy(e => e?.Id);
			}
		}

		public bool IsAssignedToGeometry
		{ 
			get
			{
				// True as soon as any element type using this material is assigned to geometry.
				return ElementTypes.Any(et => et.IsAssignedToGeometry);
			}
		}

		/// <summary>
		/// Returns true at the first reference found, checked in order: element types, then for
		/// each other material its link parameters, link columns inside grid parameters, the same
		/// two in its generator, then link parameters and grid link columns in each sub-generator,
		/// then construction-process actions.
		/// </summary>
		public virtual bool IsUsed
		{
			get
			{
				if (ElementTypes.Count() > 0)
				{
					return true;
				}

				var allMaterials = DataCenter.Instance.Materials;
				foreach (Material material in allMaterials)
				{
					// Skips the material itself, so references a material holds to itself do not
					// count as use.
					if (material != this)
					{
						// check if the material is used as a direct parameter of another material
						if (material.Parameters.Values
							.OfType<LinkTemplateParameter<Material>>()
							.Any(p => p.LinkedItem == this)
						)
						{
							return true;
						}

						// check if the material is a value in a grid of a grid parameter of another material (direct linked material in grids)
						if (material.Parameters.Values
							.OfType<GridTemplateParameter<Material>>()
							.Any(p => p.Columns
								.OfType<LinkTemplateParameter<Material>>()
								.Any(c => c.GridValues
											.Select(v => v.Value)
											.Contains(this)
								)
							)
						)
						{
							return true;
						}

						// check if the material is used as a direct parameter of generator
						if (material.Generator.Parameters.Values
							.OfType<LinkTemplateParameter<Material>>()
							.Any(p => p.LinkedItem == this)
						)
						{
							return true;
						}

                        // check if the material is a value in a grid of a grid parameter of generator
                        if (material.Generator.Parameters.Values
                            .OfType<GridTemplateParameter<Material>>()
                            .Any(p => p.Columns
                                .OfType<LinkTemplateParameter<Material>>()
                                .Any(c => c.GridValues
                                            .Select(v => v.Value)
                                            .Contains(this)
                                )
                            )
                        )
                        {
                            return true;
                        }

                        // check if the material is used in the subgenerators of another material
                        foreach (var subGen in material.SubGenerators.Values)
						{
							if (subGen.Parameters.Values
								.OfType<GridTemplateParameter<Material>>()
								.Any(p => p.Columns
									.OfType<LinkTemplateParameter<Material>>()
									.Any(c => c.GridValues
												.Select(v => v.Value)
												.Contains(this)
									)
								)
							)
							{
								return true;
							}

							if (subGen.Parameters.Values
								.OfType<LinkTemplateParameter<Material>>()
								.Any(p => p.LinkedItem == this)
							)
							{
								return true;
							}
						}

						// check if the material is used as a material in a construction process action
						var allAmTasks = DataCenter.Instance.AmTasks;
						foreach (AmTask amTask in allAmTasks)
						{
							var amIntervals = amTask.Intervals;
							foreach (AmInterval amInterval in amIntervals)
							{
								if (amInterval.ConstructionProcess)
								{
									var amIntConstrProcsAll = amInterval.ConstructionProcesses;
									foreach (AmIntervalConstructionProcess amIntConstrProc in amIntConstrProcsAll)
									{
										if (amIntConstrProc.ActivateRow)
										{
											// Only active construction-process rows that switch
											// element type are checked, and the match is by
											// material Id rather than by object reference.
											if (amIntConstrProc.Action == ConstructionProcessType.ChangeElementType
												|| amIntConstrProc.Action == ConstructionProcessType.ChangeElementTypeAndReset)
											{
												if (amIntConstrProc.AnotherElementType.Material != null)
												{
													if (this.Id == amIntConstrProc.AnotherElementType.Material.Id)
													{
														return true;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				return false;
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Returns false without changes unless IdLock holds the entity id lock; otherwise stores
		/// the new id and returns true.
		/// </summary>
		public bool SetId(int newValue)
		{

			if (IdLock != AccessLocks.EntityIdLock)
			{
				return false;
			}

			// On a renumbering (old id nonzero), shell and beam geometries of the element types
			// using this material get matching SolidMaterialIds rewritten; this must run before
			// _id changes because the match uses the old id. Example: id 3 becoming 8 turns a list
			// [3, 5, 3] into [8, 5, 8]. A first assignment from 0 rewrites nothing.
			if (_id != 0)
			{
				var applicableETs = this.ElementTypes.Where(e => (e.Geometry is GeometryShell));
				foreach (ElementType et in applicableETs)
				{
					var shell = et.Geometry as GeometryShell;
					if (shell.SolidMaterialIds != null)
					{
						for (int i = 0; i < shell.SolidMaterialIds.Count; i++)
						{
							if (_id == shell.SolidMaterialIds[i])
							{
								shell.SolidMaterialIds[i] = newValue;
							}
						}
					}
				}

				applicableETs = this.ElementTypes.Where(e => (e.Geometry is GeometryBeam));
				foreach (ElementType et in applicableETs)
				{
					var beam = et.Geometry as GeometryBeam;
					if (beam.SolidMaterialIds != null)
					{
						for (int i = 0; i < beam.SolidMaterialIds.Count; i++)
						{
							if (_id == beam.SolidMaterialIds[i])
							{
								beam.SolidMaterialIds[i] = newValue;
							}
						}
					}
				}
			}

			_id = newValue;

			return true;
		}

		/// <summary>
		/// Returns true only when the flag actually changed; the Lock, Freeze, Show, Focus,
		/// Highlight and ShowLabel families below follow the same contract.
		/// </summary>
		public virtual bool SetDeleted(bool deletionStatus)
		{
			var oldValue = _isDeleted;
			IsDeleted = deletionStatus;
			return !(oldValue == _isDeleted);
		}
		public virtual bool Delete()
		{
			return SetDeleted(true);
		}
		public virtual bool Undelete()
		{
			return SetDeleted(false);
		}

		public virtual bool SetLocked(bool lockStatus)
		{
			var oldValue = _isLocked;
			IsLocked = lockStatus;
			return !(oldValue == _isLocked);
		}
		public virtual bool Lock()
		{
			return SetLocked(true);
		}
		public virtual bool Unlock()
		{
			return SetLocked(false);
		}

		public virtual bool SetSelected(bool selectionStatus)
		{
			// Exits early on an unchanged value, so IsSelectedChanged is not raised and the result
			// is false.
			if (_isSelected == selectionStatus) return false;
			IsSelected = selectionStatus;
			return true;
		}
		public virtual bool Select()
		{
			return SetSelected(true);
		}
		public virtual bool Unselect()
		{
			return SetSelected(false);
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Adds the display label for Name on top of the labels set by the base class.
		/// </summary>
		protected override void SetLabels()
		{
			base.SetLabels();

			// short names
			_propertyLabels[nameof(Name)]		= "Name";
		}
		#endregion


		#region Private methods
		/// <summary>
		/// Collects the base object's messages first, then those for invalid generator parameters,
		/// own parameters and each sub-generator's parameters, in that order.
		/// </summary>
		private IEnumerable<string> getAllWarningsOrErrors(ErrorType errorType)
		{
			// all errors of this object plus all invalid link objects
			var all = new List<string>();
			if (errorType == ErrorType.Warning)
			{
				all.AddRange(base.Warnings);
			}
			else
			{
				all.AddRange(base.Errors);
			}
			var invalidGenParams = getInvalidGeneratorParameters(errorType);
			if (invalidGenParams.Count() > 0)
			{
				all.AddRange(TemplateParameter<Material>.GetErrorResponse(invalidGenParams, ErrorType.Warning));
			}
			var invalidParams = GetInvalidParameters(errorType);
			if (invalidParams.Count() > 0)
			{
				all.AddRange(TemplateParameter<Material>.GetErrorResponse(invalidParams, ErrorType.Warning));
			}
			var invalidSubGeneratorParameters = getInvalidSubGeneratorParameters(errorType);
			if (invalidSubGeneratorParameters.Count > 0)
			{
				foreach (var subGenParamsInfo in invalidSubGeneratorParameters)
				{
					all.AddRange(TemplateParameter<Material>.GetErrorResponse(subGenParamsInfo.Value, ErrorType.Warning));
				}
			}
			return all;
		}

		public IEnumerable<TemplateParameter<Material>> GetInvalidParameters(ErrorType errorType)
		{
			// Only parameters that are visible and whose tab section is visible are considered;
			// every parameter's TabSection must be a key of TabSections or the indexer throws.
			var invalidParams = Parameters.Values.Where(p => p.Visibility == Visibility.Visible && TabSections[p.TabSection].Visibility == Visibility.Visible);

			// A warning means valid but failing the standard check, an error means invalid, so one
			// parameter never shows up as both.
			if (errorType == ErrorType.Warning)
			{
				return invalidParams.Where(p => !p.IsStandardValid && p.IsValid);
			}
			else
			{
				return invalidParams.Where(p => !p.IsValid);
			}
		}

		private IEnumerable<TemplateParameter<Material>> getInvalidGeneratorParameters(ErrorType errorType)
		{
			// Same filter and split as GetInvalidParameters, applied to the generator's parameters
			// and the generator's own tab sections.
			var invalidGenParams = Generator.Parameters.Values.Where(p => p.Visibility == Visibility.Visible && Generator.TabSections[p.TabSection].Visibility == Visibility.Visible);

			if (errorType == ErrorType.Warning)
			{
				return invalidGenParams.Where(p => !p.IsStandardValid && p.IsValid);
			}
			else
			{
				return invalidGenParams.Where(p => !p.IsValid);
			}
		}

		/// <summary>
		/// gets the invalid parameters fo all subgenerators and stores them in a dictionary, where the key is a subgenerator and the value is an enumerable of invalid parameters
		/// </summary>
		/// <param name="errorType"></param>
		/// <returns></returns>
		private Dictionary<TemplateGenerator<Material>, IEnumerable<TemplateParameter<Material>>> getInvalidSubGeneratorParameters(ErrorType errorType)
		{
			var resultDictionary = new Dictionary<TemplateGenerator<Material>, IEnumerable<TemplateParameter<Material>>>();
			foreach (var subGenerator in SubGenerators.Values)
			{
				var invalidParams = subGenerator.Parameters.Values.Where(p => p.Visibility == Visibility.Visible && subGenerator.TabSections[p.TabSection].Visibility == Visibility.Visible);

				IEnumerable<TemplateParameter<Material>> resultParams;
				if (errorType == ErrorType.Warning)
				{
					resultParams = invalidParams.Where(p => !p.IsStandardValid && p.IsValid);
				}
				else
				{
					resultParams = invalidParams.Where(p => !p.IsValid);
				}
				// Sub-generators with nothing invalid are left out, so the dictionary's Count is
				// the number of sub-generators that have problems.
				if (resultParams.Count() > 0)
				{
					resultDictionary[subGenerator] = resultParams;
				}
			}
			return resultDictionary;
		}

		public override bool ValidateAll()
		{
			// ActiveState.ValidatedObject points at this material only while the base rules run
			// and is reset to null afterwards.
			ActiveState.ValidatedObject = this;
			bool isValid = base.ValidateAll();
			ActiveState.ValidatedObject = null;
			// The base rules always run; the result is true only if they pass and none of the
			// three parameter groups has an invalid visible parameter.
			if (GetInvalidParameters(ErrorType.Error).Count() == 0 &&
				getInvalidSubGeneratorParameters(ErrorType.Error).Count == 0 &&
				getInvalidGeneratorParameters(ErrorType.Error).Count() == 0
			)
				return isValid;
			return false;
		}
		#endregion

		/// <summary>
		/// The protected constructor taking a Material and CloneTypes copies the state declared in
		/// this class for such clones.
		/// </summary>
		public abstract Material CreateClone(CloneTypes cloneType);

		#region Protected methods
		protected override void SetRules()
		{
			base.SetRules();

			// The shared project-entity rules are appended after the base rules.
			_rules.Append(IProjectEntityConstants.Rules);
		}
		#endregion

		public virtual bool SetFrozen(bool freezingStatus)
		{
			var oldValue = _isFrozen;
			IsFrozen = freezingStatus;
			return !(oldValue == _isFrozen);
		}
		public virtual bool Freeze()
		{
			return SetFrozen(true);
		}
		public virtual bool Unfreeze()
		{
			return SetFrozen(false);
		}

		public virtual bool SetVisible(bool visibilityStatus)
		{
			var oldValue = _isVisible;
			IsVisible = visibilityStatus;
			return !(oldValue == _isVisible);
		}
		public virtual bool Show()
		{
			return SetVisible(true);
		}
		public virtual bool Hide()
		{
			return SetVisible(false);
		}

		public virtual bool SetFocused(bool focusStatus)
		{
			var oldValue = _isFocused;
			IsFocused = focusStatus;
			return !(oldValue == _isFocused);
		}
		public virtual bool Focus()
		{
			return SetFocused(true);
		}
		public virtual bool Unfocus()
		{
			return SetFocused(false);
		}

		public virtual bool Highlight()
		{
			return SetHighlighted(true);
		}
		public virtual bool Unhighlight()
		{
			return SetHighlighted(false);
		}
		/// <summary>
		/// Highlight state uses the same changed-or-not return as the other Set methods.
		/// </summary>
		public virtual bool SetHighlighted(bool highlightStatus)
		{
			var oldValue = _isHiglighted;
			IsHighlighted = highlightStatus;
			return !(oldValue == _isHiglighted);
		}

        public virtual bool ShowLabel()
        {
            return SetShownLabel(true);
        }
        public virtual bool HideLabel()
        {
            return SetShownLabel(false);
        }
        public virtual bool SetShownLabel(bool showLabelStatus)
        {
            var oldValue = _isShownLabel;
            IsShownLabel = showLabelStatus;
            return !(oldValue == _isShownLabel);
        }

        /// <summary>
        /// Builds the id written for a given idealisation as ten times the material id plus a digit
        /// 1 to 8, or plus 0 for None and any other value. Example: id 12 with SHELL gives 126,
        /// with BEAM_3D 127. Results stay distinct per id and idealisation as long as _id * 10 + 8
        /// fits in an int.
        /// </summary>
        public int GetInpId(IdealisationType idealisation = IdealisationType.None)
		{
			switch (idealisation)
			{
				case IdealisationType.ONE_D:
					return _id * 10 + 1;
				case IdealisationType.PLANE_STRESS:
					return _id * 10 + 2;
				case IdealisationType.PLANE_STRAIN:
					return _id * 10 + 3;
				case IdealisationType.AXISYMMETRIC:
					return _id * 10 + 4;
				case IdealisationType.THREE_D:
					return _id * 10 + 5;
				case IdealisationType.SHELL:
					return _id * 10 + 6;
				case IdealisationType.BEAM_3D:
					return _id * 10 + 7;
				case IdealisationType.MEMBRANE_AXI:
					return _id * 10 + 8;
				default:
					return _id * 10;
			}
		}

		public int GetInpId(string idealisationText)
		{
			// Matches the text against each enum value's GetInpName; text that matches none falls
			// back to the plain id times ten.
			foreach (IdealisationType idealisationType in Enum.GetValues(typeof(IdealisationType)))
			{
				if (idealisationType.GetInpName() == idealisationText)
				{
					return GetInpId(idealisationType);
				}
			}
			return GetInpId();
		}
		#region ITemplate interface

		/// <summary>
		/// Rebuilds only the parameter dictionary from a fresh template instance found by Name and
		/// Prototype, with every copy re-owned by this material; generators and tab sections stay
		/// as they are, and if no template is found nothing changes.
		/// </summary>
		public void LoadParametersFromTemplate()
		{
			//only load parameters
			var material = TemplatesManager.CreateFromTemplate<Material>(Name, Prototype);
			if (material != null)
			{
				Parameters = new Dictionary<string, TemplateParameter<Material>>();
				foreach (var param in material.Parameters)
				{
					Parameters[param.Key] = param.Value.Clone(param.Value.Name, this, null);
				}
			}
		}

		public void SelectElementTypes()
		{
			// Selects every element type that currently uses this material.
			foreach (var et in this.ElementTypes)
			{
				et.Select();
			}
		}

		public void RunGenerator()
		{
			// Scripts act on ActiveState.TemplatedObject, so it must point at this material before
			// the generator script runs.
			ActiveState.TemplatedObject = this;
			object outResult;
			ScriptingEngine.Instance.Execute(Generator.GenerateScript, false, out outResult);
            // After the generator has written its values the material counts as unmodified, and
            // the on-change scripts then recompute dependent values.
            IsModified = false;
			this.ExecuteOnChangeFunctions();

			// update the values of the constraints with actual constants each time a new material (generator) is used
			foreach (var param in Parameters.Values.OfType<RealTemplateParameter<Material>>())
			{
				if (param.RefFunction != null)
				{
					param.UpdateFunctionConstant(this);
				}
			}
		}

		public void RunSubGenerator(TemplateGenerator<Material> subGenerator)
		{
			ActiveState.TemplatedObject = this;
			object outResult;
			ScriptingEngine.Instance.Execute(subGenerator.GenerateScript, false, out outResult);
			// Marking the sub-generator as used is what makes Serialize write it into the project.
			subGenerator.IsUsedSubgenerator = true;
			this.ExecuteOnChangeFunctions();
		}

		public void SetDefaultColor()
		{
			// Goes through the Color setter, so ColorChanged fires when the chosen color differs
			// from the current one.
			Color = ColorsHelper.GetDefaultColor(ref colorQueue);
		}

		public object ExecuteOnChangeFunction(TemplateParameter<Material> parameter, string subGeneratorName = null)
		{
			// Passes -1 for row and column, which selects the call without arguments.
			return ExecuteOnChangeFunction(parameter, -1, -1, subGeneratorName);
		}
		public object ExecuteOnChangeFunction(TemplateParameter<Material> parameter, int row, int col, string subGeneratorName = null)
		{
			var mainScript = OnChangeScript;
			// Runs only if the parameter names a function and the material has an on-change
			// script; the whole script is sent with one call line appended, so the function must
			// be defined in that script.
			if (!string.IsNullOrWhiteSpace(parameter.OnChangeFunction) && !string.IsNullOrEmpty(mainScript))
			{
				// Example: function upd with row 2 and column 3 appends "upd(2, 3)"; row or column
				// 0 or below gives "upd()".
				if (row > 0 && col > 0)
				{
					mainScript += "\n" + parameter.OnChangeFunction + "(" + row + ", " + col + ")\n";
				}
				else
				{
					mainScript += "\n" + parameter.OnChangeFunction + "()\n";
				}
				object result;
				ScriptingEngine.Instance.Execute(mainScript, false, out result);

				// The table's generator text may depend on IsModified, which the script can
				// change, so it is refreshed after every run.
				this.RaisePropertyChanged(nameof(GeneratorNameInTable), true);
				return result;
			}
			else
			{
				return null;
			}
		}

        public void AddScriptIdealisation(string idealisation)
		{
			// Text that matches no idealisation's GetInpName is ignored without any message.
			foreach (IdealisationType idealisationType in Enum.GetValues(typeof(IdealisationType)))
			{
				if (idealisationType.GetInpName() == idealisation)
				{
					ScriptIdealisations.Add((idealisationType, null));
					return;
				}
			}
		}

		/// <summary>
		/// Same matching as the overload above, but keeps the direction with the idealisation, so
		/// one idealisation may appear once per distinct direction.
		/// </summary>
		public void AddScriptIdealisation(string idealisation, CcVector3d direction)
		{
			foreach (IdealisationType idealisationType in Enum.GetValues(typeof(IdealisationType)))
			{
				if (idealisationType.GetInpName() == idealisation)
				{
					ScriptIdealisations.Add((idealisationType, direction));
					return;
				}
			}
		}

		public void ClearScriptIdealisations()
		{
			ScriptIdealisations.Clear();
		}
		#endregion

		/// <summary>
		/// Takes a snapshot of the five drawable flags so a temporary display change can be undone
		/// by RestoreDrawableState.
		/// </summary>
		public void SaveDrawableState()
		{
			_savedIsVisible			= IsVisible;
			_savedIsFrozen			= IsFrozen;
			_savedIsFocused			= IsFocused;
			_savedIsHighlighted		= IsHighlighted;
			_savedIsShownLabel		= IsShownLabel;
			_savedDrawableState		= true;
		}

		/// <summary>
		/// Writes back through the properties, so IsVisibleChanged and property notifications fire
		/// for flags that differ; it does not check _savedDrawableState, so without a prior save it
		/// writes the field defaults, all false.
		/// </summary>
		public void RestoreDrawableState()
		{
			IsVisible			= _savedIsVisible;
			IsFrozen			= _savedIsFrozen;
			IsFocused			= _savedIsFocused;
			IsHighlighted		= _savedIsHighlighted;
			IsShownLabel		= _savedIsShownLabel;
			_savedDrawableState	= false;
		}

		#region ISerializableObject members
		/// <summary>
		/// Writes into an element the caller has already opened: entity attributes, IsMine only
		/// when true, Prototype, IsModified and Color as attributes, then a Generator element, then
		/// SubGenerators, then the parameters.
		/// </summary>
		public virtual void Serialize(XmlWriter writer)
		{
			// general attributes
			AsIProjectEntity.Serialize(writer);
			if (IsMine == true)
				writer.WriteAttributeString("IsMine", IsMine.ToString());
			writer.WriteAttributeString("Prototype" , Prototype);
			writer.WriteAttributeString("IsModified", IsModified.ToString());
			writer.WriteAttributeString("Color"     , Color.ToString());

			// Generator element
			writer.WriteStartElement("Generator");
			Generator.Serialize(writer);
			writer.WriteEndElement();

			// for more readability use elements for subgenerators if they exist
			if (SubGenerators.Count > 0)
			{
				writer.WriteStartElement("SubGenerators");
				// Sub-generators are written in the order of the GeneratorTemplateParameters
				// naming them, each looked up by the key TemplatesManager derives from prototype
				// and name, and only those marked IsUsedSubgenerator.
				var uniqueSubGenerNames = Parameters
					.Values.OfType<GeneratorTemplateParameter<Material>>()
					.Select(p => p.GeneratorName);

				foreach (var subGenName in uniqueSubGenerNames)
				{
					var subGenKey = TemplatesManager.GetGenOrSubGenKey(this.Prototype, subGenName);
					var subGen = SubGenerators[subGenKey];
					if (subGen.IsUsedSubgenerator)
					{
						writer.WriteStartElement("SubGenerator");
						subGen.Serialize(writer);
						writer.WriteEndElement(); // SubGenerator
					}
				}

				writer.WriteEndElement(); // SubGenerators list
			}

			// parameters in other-generated elements
			foreach (var param in Parameters.Values)
			{
				// Only parameters visible both in the analysis and in the current space are
				// written.
				if (param.IsVisibleInAnalysis && param.IsVisibleInSpace)
				{
					param.Serialize(writer);
				}
			} // par
		}

		public virtual void DeserializeFrom(XElement element)
		{
			AsIProjectEntity.DeserializeFrom(element);
		}

		/// <summary>
		/// Returns null unless the element has a Prototype attribute and a Generator child with a
		/// Name attribute, or when TemplatesManager finds no matching template; otherwise the
		/// template instance is overlaid with the saved data.
		/// </summary>
		public static Material DeserializeFromProject(XElement element)
		{
			// read attributes too
			var nameAttr        = element.Attribute(nameof(Material.Name));
			var prototypeAttr   = element.Attribute(nameof(Material.Prototype));
			var generatorEl     = element.Element("Generator");

			if (prototypeAttr == null || generatorEl == null || generatorEl.Attribute("Name") == null)
			{
				return null;
			}

			var materialName = nameAttr.Value;
			var generatorName = generatorEl.Attribute("Name").Value;
			var prototypeName = prototypeAttr.Value;

			var material = TemplatesManager.CreateFromTemplate<Material>(materialName, prototypeName, generatorName);
			if (material == null)
			{
				return null;
			}

			material.DeserializeFrom(element);


			// read the IsModified
			var isGeneratorModifiedAttr = element.Attribute(nameof(Material.IsModified));
			if (isGeneratorModifiedAttr != null)
			{
				// The explicit XAttribute to bool conversion throws FormatException for text that
				// is not a valid boolean.
				material.IsModified = (bool)isGeneratorModifiedAttr;
			}

			// read the color of the material
			var colorAttr = element.Attribute(nameof(Color));
			// A color that fails to parse leaves the template's color in place; writing the field
			// skips ColorChanged.
			if (colorAttr != null &&
				ParserHelper.TryParse<Color>(colorAttr.Value, out Color color))
			{
				material._color = color;
			}

			// read Generator
			if (generatorEl != null)
			{
				// The template's generator is replaced by one rebuilt from the saved element and
				// owned by this material.
				material.Generator = TemplateGenerator<Material>.DeserializeFromProject(generatorEl, material);
			}

			#region Deserialization of SubGenerators
			// read SubGenerators
			var subGeneratorsContainerEl = element.Element("SubGenerators");
			if (subGeneratorsContainerEl != null)
			{
				foreach (var subGeneratorEl in subGeneratorsContainerEl.Elements("SubGenerator"))
				{
					var subGenNameAttr = subGeneratorEl.Attribute(nameof(TemplateGenerator<Material>.Name));
					if (subGenNameAttr != null)
					{
						var subGenName = subGenNameAttr.Value;

						var subGenKey = TemplatesManager.GetGenOrSubGenKey(material.Prototype, subGenName);
						var subGen = TemplateGenerator<Material>.DeserializeFromProject(subGeneratorEl, material);
						if (subGen != null)
						{
							// Restored sub-generators replace the template entries under the same
							// key and are marked used, so a later save writes them again.
							material.SubGenerators[subGenKey] = subGen;
							material.SubGenerators[subGenKey].IsUsedSubgenerator = true;
						}
					}
				}
			}
			#endregion

			#region Deserialization of Parameters
			// read other elements - other tags in material element, representing parameters
			foreach (var paramEl in element.Elements())
			{
				// skip generator - already read and skip SubGenerators - already read
				if (paramEl == generatorEl || paramEl.Name.LocalName == "SubGenerators"
				) continue;

				var paramName = string.Empty;
				var parameterNameAttr = paramEl.Attribute(nameof(TemplateParameter<Material>.Name));
				if (parameterNameAttr != null)
				{
					var paramNameFromFile = parameterNameAttr.Value;

					if (material.Parameters.ContainsKey(paramNameFromFile))
					{
						paramName = paramNameFromFile;
					}
					else if (TemplateParameter<Material>.NamesCompatibilityMap.ContainsKey(paramNameFromFile))
					{
						paramName = TemplateParameter<Material>.NamesCompatibilityMap[paramNameFromFile];
					}

					if (material.Parameters.TryGetValue(paramName, out TemplateParameter<Material> param))
					{
						TemplateParameter<Material>.DeserializeAbstractFromProject(paramEl, param);
					}
					else
					{
						// A name that cannot be resolved is reported to the user and skipped, and
						// loading goes on with the remaining parameters.
						RegularMessages.ErrorNotFoundEntity("Material parameter", parameterNameAttr.Value, MessageDisplayType.MLCenter);
					}
				}
			} // param loop
			#endregion

			// With all values read, every on-change function runs once against this material so
			// derived values match the loaded inputs.
			ActiveState.TemplatedObject = material;
			material.ExecuteAllOnChangeFunctions();

			return material;
		}

		public static Material[] DeserializeFromTemplate(XElement element)
		{
			// the element is the prototype! The name will be read from the subelements - parameters
			var prototypes = element.Attribute(nameof(Prototype)).Value.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (prototypes.Length == 0)
			{
				return null;
			}

			var anTypes = element.Attribute(nameof(AnalysisType)).Value.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var analysisTypes = new List<AnalysisType>();
			for (int j = 0; j < anTypes.Length; j++)
			{
				var type = anTypes[j];
                AnalysisType analysisType;
				// A single unparseable analysis type is reported and makes the whole element
				// return null.
				if (!Enum.TryParse(type, out analysisType))
				{
					RegularMessages.ErrorNotTypeOf(type, nameof(AnalysisType), MessageDisplayType.MLCenter);
					return null;
				}
				analysisTypes.Add(analysisType);
			}
            var anTypesArr = analysisTypes.ToArray();


			// read the python script (if there is one - OnChange or InputScript)
			// it is in the Prototype and not in the Material instance
			string onChangeScript = null;
			var onChangeScriptEl = element.Element("OnChangePython");
			if (onChangeScriptEl != null)
			{
				// The script texts are cleaned by ScriptHelper before being stored on every
				// material built from this element.
				onChangeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(onChangeScriptEl.Value);
			}

			string inputScript = null;
			var inputScriptEl = element.Element("InputPython");
			if (inputScriptEl != null)
			{
				inputScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(inputScriptEl.Value);
			}


			bool isMine = false;
			var isMineAttr = element.Attribute(nameof(IsMine));
			// IsMine stays false unless the attribute is present and parses as a boolean.
			if (isMineAttr != null &&
				ParserHelper.TryParse<bool>(isMineAttr.Value, out bool isMineVal))
			{
				isMine = isMineVal;
			}


			var materials = new Material[prototypes.Length];

			for (int i = 0; i < materials.Length; i++)
			{
				// The element's local name chooses the material class; name is null and isModified
				// false until the parameter elements are read.
				materials[i] = Material.CreateFromType(element.Name.LocalName,
					null, //this will get read from XML elements
					prototypes[i],
					false,
					onChangeScript,
					inputScript,
					anTypesArr,
                    isMine
				);

                var dialogWidthAttr = element.Attribute(nameof(Material.DialogWidth));
                if (dialogWidthAttr != null && ParserHelper.TryParse<int>(dialogWidthAttr.Value, out int diaWidthValue))
                {
                    materials[i].DialogWidth = diaWidthValue;
                }

                var dialogHeightAttr = element.Attribute(nameof(Material.DialogHeight));
                if (dialogHeightAttr != null && ParserHelper.TryParse<int>(dialogHeightAttr.Value, out int diaHeightValue))
                {
                    materials[i].DialogHeight = diaHeightValue;
                }
            }

			// Each remaining child is deserialized once per material, so materials from the same
			// element never share parameter objects.
			foreach (var paramXml in element.Elements())
			{
				if (paramXml.Name.LocalName == "OnChangePython" || paramXml.Name.LocalName == "InputPython") continue;
				foreach (var material in materials)
				{
					var param = TemplateParameter<Material>.DeserializeAbstractFromTemplate(paramXml, material, null);

					// The parameter's tab section is registered as visible, replacing any entry
					// already stored for that section.
					material.TabSections[param.TabSection] = new RichVisibility(param.TabSection, Visibility.Visible, true);

					// A parameter is stored under its Key when it has one and under its Name
					// otherwise.
					if (!string.IsNullOrEmpty(param.Key))
					{
						material.Parameters[param.Key] = param;
					}
					else
					{
						material.Parameters[param.Name] = param;
					}
				}
			}
			return materials;
		}
		#endregion

		#region ILinked members
		public virtual void Link()
		{
			// Bindings on both element-type lists are refreshed first, since they are computed on
			// each read.
			RaisePropertyChanged(nameof(ElementTypes), true);
			RaisePropertyChanged(nameof(DistinctElementTypes), true);

			// the big parameters can't link because they don't have the solids and reinforcements created yet
			foreach (var linkedParam in Parameters.Values.OfType<ILinked>())
			{
				linkedParam.Link();
			}

			foreach (var gridParam in Parameters.Values.OfType<GridTemplateParameter<Material>>())
			{
				foreach (var linkedParam in gridParam.Columns.OfType<LinkTemplateParameter<Material>>())
				{
					linkedParam.Link();
				}
			}

			UpdateLinkIds();
		}

		/// <summary>
		/// Same walk as Link, calling UpdateLinkIds on top-level ILinked parameters and on link
		/// columns of grid parameters.
		/// </summary>
		public virtual void UpdateLinkIds()
		{
			// the big parameters can't link because they don't have the solids and reinforcements created yet
			// use UpdateLinkIds on Big Parameter, when needed - in the CombinedMaterial parameter damping
			foreach (var linkedParam in Parameters.Values.OfType<ILinked>())
			{
				linkedParam.UpdateLinkIds();
			}

			foreach (var gridParam in Parameters.Values.OfType<GridTemplateParameter<Material>>())
			{
				foreach (var linkedParam in gridParam.Columns.OfType<LinkTemplateParameter<Material>>())
				{
					linkedParam.UpdateLinkIds();
				}
			}
		}

		#endregion

		public string InpString()
		{
			// Runs InputScript and returns InputResult as it stands afterwards; a material without
			// an input script contributes an empty string.
			if (!string.IsNullOrWhiteSpace(InputScript))
			{
				ScriptingEngine.Instance.Execute(InputScript, false, out object result);
				return InputResult;
			}
			return string.Empty;
		}

		/// <summary>
		/// Concatenates one script and runs it once: the material's on-change script followed by a
		/// call for each of its parameters' on-change functions, then the same for the generator,
		/// then for each sub-generator. Example: script S with parameters naming a and b starts
		/// "S", "a()", "b()".
		/// </summary>
		public object ExecuteAllOnChangeFunctions()
		{
			var sb = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(OnChangeScript))
			{
				sb.AppendLine(OnChangeScript);
			}

			// update values via UpdateRichValues methods defined in scripts for each parameter and execute material (not common) update script
			var changeScripts = Parameters.Values
				.Where(param => !(param is FunctionTemplateParameter<Material>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
				.Select(param => param.OnChangeFunction);
			foreach (var f in changeScripts)
			{
				sb.AppendLine(f + "()");
			}

			if (!string.IsNullOrWhiteSpace(Generator.OnChangeScript))
			{
				sb.AppendLine(Generator.OnChangeScript);
			}

			changeScripts = Generator.Parameters.Values
				.Where(param => !(param is FunctionTemplateParameter<Material>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
				.Select(param => param.OnChangeFunction);
			foreach (var f in changeScripts)
			{
				sb.AppendLine(f + "()");
			}

            foreach (var subGen in SubGenerators.Values)
            {
                if (!string.IsNullOrWhiteSpace(subGen.OnChangeScript))
                {
                    sb.AppendLine(subGen.OnChangeScript);
                }

                changeScripts = subGen.Parameters.Values
                    .Where(param => !(param is FunctionTemplateParameter<Material>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
                    .Select(param => param.OnChangeFunction);
                foreach (var f in changeScripts)
                {
                    sb.AppendLine(f + "()");
                }
            }

			var allScript = sb.ToString();
			// Returns null without touching ActiveState when nothing was collected; otherwise
			// points TemplatedObject at this material and returns the script's result.
			if (!string.IsNullOrWhiteSpace(allScript))
			{
				ActiveState.TemplatedObject = this;
				ScriptingEngine.Instance.Execute(allScript, false, out object result);
				return result;
			}
			return null;
		}
    }
}
