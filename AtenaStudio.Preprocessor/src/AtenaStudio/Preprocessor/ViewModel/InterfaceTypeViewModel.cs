/*
 * Backs a dialog that creates a new interface element type or edits an existing one, holding the
 * wrapped ElementType in _elementType. Both constructors set up the wrapped type and _idOld, then
 * run commonInit, which fills the button states, geometry text, material list, name and mesh
 * flags. Most property setters write straight into the wrapped type, add a script line to
 * ScriptManager's history, and then raise change notifications. Switching between surface and
 * solid replaces the wrapped ElementType object itself and then refreshes every binding that
 * depends on its geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class InterfaceTypeViewModel : ElementTypeViewModel
    {
        #region Fields

        /// <summary>
        /// Static, so all instances share it; it is overwritten each time any instance's
        /// SelectedMaterial changes.
        /// </summary>
        private static Material _prevSelectedMaterial;
        /// <summary>
        /// Base passed to NamesHelper.GetSuitableName when an automatic name is generated.
        /// </summary>
        public const string RootName = "Interface";

        /// <summary>
        /// Kept only to be handed to CreateNewInterfaceType when the main type is switched.
        /// </summary>
        private CommandStamp _stamp;

        /// <summary>
        /// Backing state for the surface/solid choice; commonInit sets exactly one of the pair from
        /// the geometry type, and each setter clears the other.
        /// </summary>
        private bool _surfaceButton;
        private bool _solidButton;

        private Material _selectedMaterial;

        #endregion
        
        /// <summary>
        /// Create mode: builds a fresh interface type from the requested main type.
        /// </summary>
        public InterfaceTypeViewModel(InterfaceMainType mainType, CommandStamp stamp)
        {
            _stamp = stamp;
            _elementType = InterfaceTypeHelper.CreateInterfaceType(mainType);
            DialogTitle = "Create new interface";
            // An _idOld of 0 marks create mode, and commonInit and CanAssignToGeometry branch on
            // it.
            _idOld = 0;
            commonInit(mainType);
        }

        /// <summary>
        /// Edit mode wraps an existing type; the "as InterfaceType" cast yields null for any other
        /// ElementType, so the member access below then throws.
        /// </summary>
        public InterfaceTypeViewModel(ElementType elementType, CommandStamp stamp)
        {
            _elementType = elementType;
            _stamp = stamp;
            DialogTitle = "Edit interface";
            _idOld = _elementType.Id;
            commonInit((_elementType as InterfaceType).InterfaceMainType);
        }

        /// <summary>
        /// Order matters: the enabled flags and geometry text come from the wrapped type before
        /// materials and names are set, and base InitializeProperties runs last.
        /// </summary>
        private void commonInit(InterfaceMainType mainType)
        {
            SetEnabledButton();
            SetInterfaceText();

            if (_elementType.Geometry.GeometryType == ElementGeometryType.Geometry2D)
                _surfaceButton = true;
            else
                _solidButton = true;

            AvailableMaterials = GetAvailableMaterials();

            // In create mode the generated name is written directly, without a script, and the
            // creation script is recorded only after the name and material are set, so the tuple
            // carries both.
            if (_idOld == 0)
            {
                setupAutomaticName(false);
                // Index 0 of AvailableMaterials is always the placeholder built in
                // GetAvailableMaterials, so the first real material is taken. If the project has
                // no material of the matching kind, the placeholder is kept.
                SelectedMaterial = AvailableMaterials.Skip(1).FirstOrDefault() ?? AvailableMaterials[0]; //skip macro element material

                // Vytvori se script pro vytvoreni noveho interface typu se zvolenym materialem

                ElementTypeCreateCommand commandElementTypeCreate = ElementTypeCreateCommand.Instance;
                string script = commandElementTypeCreate.ToScript(new Tuple<ElementType, Material>(_elementType, SelectedMaterial));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
                SelectedMaterial = _elementType.Material;

            // Mesh flags are prepared before the base class initialises its property table.
            SetMeshParameters();
            InitializeProperties();
        }

        public Geometry2D Geometry2D => _elementType.Geometry as Geometry2D;

        public string DialogTitle { get; set; }

        /// <summary>
        /// True only in create mode, when something exists for the new type to be assigned to. The
        /// first test uses equality while the others use HasFlag. Example: a target of
        /// Interface3d|Solid with no 3D interfaces but one GmMacroElementSolid skips the first two
        /// tests and returns true from the solid check. In edit mode the result is always false.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                if (_idOld == 0)
                {
                    if (!(_elementType.TargetGmType == GmObjectType.Interface2d && DataCenter.Instance.GmInterfaces2d.Count > 0))
                    {
                        if (!(_elementType.TargetGmType.HasFlag(GmObjectType.Interface3d) && DataCenter.Instance.GmInterfaces3d.Count > 0))
                        {
                            if (_elementType.TargetGmType.HasFlag(GmObjectType.Solid))
                            {
                                // pokud neexistuje zadna makro element solid,tak se nebude prirazovat button
                                return DataCenter.Instance.GmSolids.Count(s => s is GmMacroElementSolid) > 0;
                            }

                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Inverts the base class's HasTrueErrors.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !HasTrueErrors;
            }
        }

        /// <summary>
        /// Only a change to true triggers the type switch to 2D; the solid flag is then cleared
        /// silently, with no notification for SolidButton.
        /// </summary>
        public bool SurfaceButton
        {
            get { return _surfaceButton; }
            set
            {
                if (_surfaceButton != value)
                {
                    _surfaceButton = value;
                    if (value) // if not value, skip setter from check box with unchanged value
                    {
                        changeTypeOfInterfaceType(InterfaceMainType.Interface2D);
                        _solidButton = false;
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of SurfaceButton: becoming true switches to 3D and clears the surface flag.
        /// </summary>
        public bool SolidButton
        {
            get { return _solidButton; }
            set
            {
                if (_solidButton != value)
                {
                    _solidButton = value;
                    if (value) // if not value, skip setter from check box with unchanged value
                    {
                        changeTypeOfInterfaceType(InterfaceMainType.Interface3D);
                        _surfaceButton = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shown only when the project's space type allows solid geometry objects.
        /// </summary>
        public Visibility SolidButtonVisibility
        {
            get
            {
                var available = GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType);
                if (!available.Contains(GmObjectType.Solid))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public string GeometryText { get; set; }

        #region mesh properties

        public bool FEMeshQuadraticEnabled { get; set; }
        public bool FEMeshLinearEnabled { get; set; }

        /// <summary>
        /// Writes through to the element type and records an ElementTypeEditCommand script;
        /// UsedFETypes is re-raised because it depends on this flag.
        /// </summary>
        public bool FEMeshQuadratic
        {
            get
            {
                return _elementType.FEMeshQuadratic;
            }
            set
            {
                if (_elementType.FEMeshQuadratic != value)
                {
                    _elementType.FEMeshQuadratic = value;
                    // script
                    var ts = new Tuple<ElementType, string, object>(_elementType, nameof(FEMeshQuadratic), value);
                    string s = ElementTypeEditCommand.Instance.ToScript(ts);
                    ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

                    RaisePropertyChanged(() => FEMeshQuadratic);
                    RaisePropertyChanged(() => UsedFETypes);
                }
            }
        }

        #endregion

        /// <summary>
        /// Set only by SetEnabledButton, which runs once, from commonInit.
        /// </summary>
        public bool SurfaceButtonEnabled
        {
            get; private set;
        }
        public bool SolidButtonEnabled
        {
            get; private set;
        }

        public Visibility ThicknessVisibility
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Reads 0 when the geometry is not 2D; the setter writes through the Geometry2D cast and
        /// records an ElementGeometryEditCommand script, since it changes geometry rather than type
        /// data.
        /// </summary>
        public double Thickness
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Geometry2D.Thickness;
                return 0;
            }
            set
            {
                if (Geometry2D.Thickness != value)
                {
                    Geometry2D.Thickness = value;

                    // script
                    var ts = new Tuple<ElementType, string, object>(_elementType, nameof(Thickness), value);
                    string s = ElementGeometryEditCommand.Instance.ToScript(ts);
                    ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

                    RaisePropertyChanged(() => Thickness);
                }
            }
        }
        /// <summary>
        /// Returns null for non-2D geometry; a unit change also raises Thickness so bound views
        /// read the value again.
        /// </summary>
        public string ThicknessUnit
        {
            get
            {
                if (_elementType.Geometry is Geometry2D)
                    return Geometry2D.ThicknessUnit;
                return null;
            }
            set
            {
                if (Geometry2D.ThicknessUnit != value)
                {
                    Geometry2D.ThicknessUnit = value;

                    // script
                    var ts = new Tuple<ElementType, string, object>(_elementType, nameof(ThicknessUnit), value);
                    string s = ElementGeometryEditCommand.Instance.ToScript(ts);
                    ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

                    RaisePropertyChanged(() => Thickness);
                    RaisePropertyChanged(() => ThicknessUnit);
                }
            }
        }
        /// <summary>
        /// On any change, in either direction, the name is regenerated through the Name setter, so
        /// it is validated and records its own script after this one.
        /// </summary>
        public bool AutomaticName
        {
            get
            {
                return _elementType.AutomaticName;
            }
            set
            {
                if (_elementType.AutomaticName != value)
                {
                    _elementType.AutomaticName = value;
                    // script
                    var ts = new Tuple<ElementType, string, object>(_elementType, nameof(AutomaticName), value);
                    string s = ElementTypeEditCommand.Instance.ToScript(ts);
                    ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

                    setupAutomaticName(true);
                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// Names that fail ValidateName against all element types are dropped silently, with no
        /// notification. The script is built from the new value before the type is renamed.
        /// </summary>
        public string Name
        {
            get
            {
                return _elementType.Name;
            }
            set
            {
                if (_elementType.Name != value)
                {
                    if (ValidateName(value, DataCenter.Instance.ElementTypes) == false)
                        return;

                    // script
                    var ts = new Tuple<ElementType, string, object>(_elementType, nameof(Name), value);
                    string s = ElementTypeEditCommand.Instance.ToScript(ts);
                    ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

                    _elementType.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public List<Material> AvailableMaterials { get; private set; }
        /// <summary>
        /// Unlike the other setters, no script is recorded here; the choice reaches scripts through
        /// the creation tuple in commonInit.
        /// </summary>
        public Material SelectedMaterial
        {
            get
            {
                return _selectedMaterial;
            }
            set
            {
                if (_selectedMaterial != value)
                {
                    _selectedMaterial = value;
                    _prevSelectedMaterial = value;
                    RaisePropertyChanged(() => SelectedMaterial);
                }
            }
        }


        #region Private methods
        // Tady dochazi ke zmene celeho typu elementu, bud z single do macro a opacne,
        // nebo ze solidu na surface a naopak. Je potreba zachovat id, ale
        // musim vytvorit jiny objekt, protoze na macro elementu se musi definovat interni
        // prvky etc.
        private void changeTypeOfInterfaceType(InterfaceMainType mainType)
        {
            // The old object is kept so the main-type-change script can pair old and new; the new
            // object replaces _elementType for all later reads.
            ElementType oldEType = _elementType;
            _elementType = ElementTypeMainTypeChangeCommand.Instance.CreateNewInterfaceType(oldEType as InterfaceType, mainType, _stamp);

            // script
            string s = ElementTypeMainTypeChangeCommand.Instance.ToScript(new Tuple<ElementType, ElementType>(oldEType, _elementType));
            ScriptManager.Instance.ScriptHistory.AddScript(s, true, true);

            // Je potreba take aktualizovat enabled flagy vsech mate a zobrazit vse chtene
            SetRules();
            SetLabels();
            RaisePropertyChanged(() => UsedFETypes);

            SetInterfaceText();
            // Rozsirit tabulku vlastnosti - ThicknessVisibility//v nasem pripade se stejnym bindingem
            RaisePropertyChanged(() => ElementGeometry);
            RaisePropertyChanged(() => Thickness);
            RaisePropertyChanged(() => ThicknessUnit);
            RaisePropertyChanged(() => ThicknessVisibility);

            RaisePropertyChanged(() => OkCommandLabel);
        }

        /// <summary>
        /// Both linear and quadratic meshing are always enabled for interfaces.
        /// </summary>
        private void SetMeshParameters()
        {
            FEMeshLinearEnabled = true;
            FEMeshQuadraticEnabled = true;
            RaisePropertyChanged(() => FEMeshQuadratic);
            RaisePropertyChanged(() => FEMeshLinearEnabled);
            RaisePropertyChanged(() => FEMeshQuadraticEnabled);
            RaisePropertyChanged(() => UsedFETypes);
        }

        private void SetEnabledButton()
        {
            // A type already assigned to 2D interfaces or surfaces can only stay 2D (surface), and
            // one assigned to 3D interfaces or solids can only stay 3D (solid). An unassigned type
            // may become 3D only in 3D projects.
            if (_elementType.Interfaces2d.Count() > 0 || _elementType.Surfaces.Count() > 0)
            {
                SurfaceButtonEnabled = true;
                SolidButtonEnabled = false;
            }
            else if (_elementType.Interfaces3d.Count() > 0 || _elementType.Solids.Count() > 0)
            {
                SurfaceButtonEnabled = false;
                SolidButtonEnabled = true;
            }
            else
            {
                SurfaceButtonEnabled = true;
                SolidButtonEnabled = PreProject.Instance.SpaceType == SpaceType.Atena3D;
            }
        }

        private void SetInterfaceText()
        {
            // Display text comes from the geometry type enum through EnumToStringConverter.
            GeometryText = EnumToStringConverter.ConvertValue(_elementType.Geometry.GeometryType);
            RaisePropertyChanged(() => GeometryText);
            RaisePropertyChanged(() => UsedFETypes);
        }

        /// <summary>
        /// Names of other interface types form the taken set. Excluding Id == _idOld lets an edited
        /// type keep its own name, and in create mode it leaves out any type with Id 0. With
        /// setProperty true the name goes through the Name setter (validation and script); with
        /// false it is written directly.
        /// </summary>
        private void setupAutomaticName(bool setProperty)
        {
            var name = NamesHelper.GetSuitableName(RootName, DataCenter.Instance.ElementTypes.InterfaceTypes.Where(i => i.Id != _idOld).Select(n => n.Name));

            if (setProperty)
                Name = name;
            else
                _elementType.Name = name;
        }

        /// <summary>
        /// Builds a placeholder material first and then appends the project's materials of the
        /// matching kind: TransportMaterial for Transport analysis, InterfaceMaterial otherwise.
        /// </summary>
        private List<Material> GetAvailableMaterials()
        {
            List<Material> list = new List<Material>();
            if (ProjectSettings.Instance.AnalysisType != AnalysisType.Transport)
            {
                list.Add(new InterfaceMaterial("__/Interface/__", false));
                list.AddRange(DataCenter.Instance.Materials.OfType<InterfaceMaterial>().ToList());
            }
            else
            {
                list.Add(new TransportMaterial("__/Transport/__", false));
                list.AddRange(DataCenter.Instance.Materials.OfType<TransportMaterial>().ToList());
            }

            return list;
        }
        #endregion

        /// <summary>
        /// Adds nothing; acceptance is handled entirely by the base class.
        /// </summary>
        protected override void OKExecute()
        {
            base.OKExecute();
        }
    }
}
