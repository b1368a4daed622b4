using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model class for <see cref="FEMeshTypeParams"/>
    /// </summary>
    public class FEMeshTypeParamsViewModel : FEMeshParamsViewModel
    {
        /// <summary>
        /// Initialize an instance of a FEMeshTypeParams view model.
        /// </summary>
        /// <param name="targetGmType">Target Gm type.</param>
        public FEMeshTypeParamsViewModel(GmObjectType targetGmType)
        {
            // The target geometry type is fixed for the life of the editor and decides which
            // surface or solid fields are shown.
            _targetGmType = targetGmType;

            // Make suitable name

            var name = NamesHelper.GetSuitableName(FEMeshTypeParams.RootName + EnumToStringConverter.ConvertValue(targetGmType),
                DataCenter.Instance.FEMeshParams
                                    .Where(m => m.Id != _idOld)
                                    .Select(m => m.Name));

            // The helper picks the concrete parameter class for the target type, so the surface or
            // solid casts below match it.
            _model = FEMeshParamsHelper.CreateFEMeshTypeParams(targetGmType, name);
            // An id of 0 marks a new, unsaved definition. CanAssignToGeometry only allows
            // assignment while it is 0.
            _idOld = 0;

            // The option lists are filled before InitializeProperties runs, so they already exist
            // when the properties are set up.
            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Initialize an instance of a FEMeshTypeParams view model.
        /// </summary>
        /// <param name="feMeshTypeParams"></param>
        public FEMeshTypeParamsViewModel(FEMeshTypeParams feMeshTypeParams)
        {
            _targetGmType = feMeshTypeParams.TargetGmType;

            _model = feMeshTypeParams;
            // A non-zero id puts the editor in edit mode, and CanAssignToGeometry then always
            // returns false.
            _idOld = _model.Id;

            // The option lists are filled before InitializeProperties runs, so they already exist
            // when the properties are set up.
            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Gets model object as <see cref="FEMeshTypeParams"/>
        /// </summary>
        public FEMeshTypeParams FEMeshTypeParams => _model as FEMeshTypeParams;

        /// <summary>
        /// Gets model object as <see cref="FEMeshTypeSurfaceParams"/>
        /// </summary>
        public FEMeshTypeSurfaceParams FEMeshTypeSurfaceParams => _model as FEMeshTypeSurfaceParams;

        /// <summary>
        /// Gets model object as <see cref="FEMeshTypeSolidParams"/>
        /// </summary>
        public FEMeshTypeSolidParams FEMeshTypeSolidParams => _model as FEMeshTypeSolidParams;

        /// <summary>
        /// Gets Quad property.
        /// </summary>
        public bool Quad
        {
            get
            {
                // A volume editor has no surface parameters. The getter returns a neutral value so
                // bindings that are shared with the surface layout still resolve.
                if (FEMeshTypeSurfaceParams == null)
                    return false;

                return FEMeshTypeSurfaceParams.Quad;
            }
            set
            {
                // A script command is recorded only when the value really changes, so rebinding
                // the same value adds no history entry.
                if (FEMeshTypeSurfaceParams.Quad != value)
                {
                    FEMeshTypeSurfaceParams.Quad = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(Quad), value));
                    // Every edit is recorded as a replayable script command tagged with the
                    // property name. Replaying the history rebuilds the same parameters.
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => Quad);
                }
            }
        }

        /// <summary>
        /// Gets Hexa property.
        /// </summary>
        public bool Hexa
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return false;

                return FEMeshTypeSolidParams.Hexa;
            }
            set
            {
                if (FEMeshTypeSolidParams.Hexa != value)
                {
                    FEMeshTypeSolidParams.Hexa = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(Hexa), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => Hexa);
                }
            }
        }

        /// <summary>
        /// Gets available geometry types as localized item.
        /// </summary>
        public List<LocalizedEnumItem> AvailableGeometryTypes { get; private set; }

        /// <summary>
        /// Gets or sets selected geometry type.
        /// </summary>
        public ElementGeometryType SelectedGeometryType
        {
            get
            {
                // When the parameters are not solid, Geometry3D (tetrahedra) is reported, which keeps the
                // structured-mesh row visibility based only on the structured-mesh choice.
                if (FEMeshTypeSolidParams == null)
                    return ElementGeometryType.Geometry3D;

                return FEMeshTypeSolidParams.SelectedGeometryType;
            }
            set
            {
                if (FEMeshTypeSolidParams.SelectedGeometryType != value)
                {
                    FEMeshTypeSolidParams.SelectedGeometryType = value;

                    // Choosing hexahedra forces Hexa on and structured mesh off. Turning
                    // structured mesh off also clears IsUsedIso. Each of these setters records its
                    // own command first, so the history holds Hexa, StructuredMesh and IsUsedIso
                    // before this geometry-type command.
                    if (value == ElementGeometryType.Geometry2D)
                    {
                        Hexa = true;
                        SelectedStructuredMesh = FEMeshYesNoNotUsedDefinition.No;
                    }

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(SelectedGeometryType), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => SelectedGeometryType);
                    // These properties all depend on the geometry type and must be refreshed here
                    // because nothing else notifies them. OkCommandLabel is included as well.
                    RaisePropertyChanged(() => IsUsedIsoVisibility);
                    RaisePropertyChanged(() => IsoVisibility);
                    RaisePropertyChanged(() => Beam3DEnabled);
                    RaisePropertyChanged(() => OkCommandLabel);
                }
            }
        }

        /// <summary>
        /// Gets available structured geometry types as localized item.
        /// </summary>
        public List<LocalizedEnumItem> AvailableStructuredMesh { get; private set; }

        /// <summary>
        /// Gets or sets selected structured mesh.
        /// </summary>
        public FEMeshYesNoNotUsedDefinition SelectedStructuredMesh
        {
            get
            {
                return FEMeshTypeParams.StructuredMesh;
            }
            set
            {
                if (FEMeshTypeParams.StructuredMesh != value)
                {
                    FEMeshTypeParams.StructuredMesh = value;

                    // Without a structured mesh the iso option cannot apply, so it is cleared.
                    // This records an IsUsedIso command and refreshes the iso visibilities.
                    if (value == FEMeshYesNoNotUsedDefinition.No)
                    {
                        IsUsedIso = false;
                    }

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(FEMeshTypeParams.StructuredMesh), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => SelectedStructuredMesh);
                    // These visibilities both depend on the structured-mesh choice.
                    RaisePropertyChanged(() => SurfaceIsoYesVisibility);
                    RaisePropertyChanged(() => IsUsedIsoVisibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets Iso Yes-No option.
        /// </summary>
        public FEMeshYesNoDefinition IsoYesNo
        {
            get
            {
                return FEMeshTypeParams.IsoYesNo;
            }
            set
            {
                if (FEMeshTypeParams.IsoYesNo != value)
                {
                    FEMeshTypeParams.IsoYesNo = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(IsoYesNo), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoYesNo);
                    // IsoYes is derived from IsoYesNo, so radio buttons bound to it must be
                    // notified here.
                    RaisePropertyChanged(() => IsoYes);
                }
            }
        }


        /// <summary>
        /// Gets an boolean corresponding to Iso-Yes radio button.
        /// </summary>
        public bool IsoYes
        {
            get
            {
                return FEMeshTypeParams.IsoYesNo == FEMeshYesNoDefinition.Yes;
            }
            set
            {
                // Scripting and change detection happen in IsoYesNo. This setter only maps true to
                // Yes and false to No.
                IsoYesNo = value ? FEMeshYesNoDefinition.Yes : FEMeshYesNoDefinition.No;
                RaisePropertyChanged(() => IsoYes);
            }
        }

        /// <summary>
        /// Gets or sets is-used Iso option.
        /// </summary>
        public bool IsUsedIso
        {
            get
            {
                return FEMeshTypeParams.IsUsedIso;
            }
            set
            {
                if (FEMeshTypeParams.IsUsedIso != value)
                {
                    FEMeshTypeParams.IsUsedIso = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(IsUsedIso), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsUsedIso);
                    // All iso panels depend on IsUsedIso, together with the target type or the
                    // geometry type.
                    RaisePropertyChanged(() => IsoVisibility);
                    RaisePropertyChanged(() => SurfaceIsoVisibility);
                    RaisePropertyChanged(() => SolidIsoVisibility);
                }
            }
        }

        /// <summary>
        /// Gets available Iso settings as localized item.
        /// </summary>
        public List<LocalizedEnumItem> AvailableIso { get; private set; }

        /// <summary>
        /// Gets or sets selected Iso.
        /// </summary>
        public FEMeshYesNoDefinition SelectedIso
        {
            get
            {
                return FEMeshTypeParams.IsoYesNo;
            }
            set
            {
                // This setter writes the same field as IsoYesNo and records it under the same
                // script name, so replay does not depend on which control made the edit.
                if (FEMeshTypeParams.IsoYesNo != value)
                {
                    FEMeshTypeParams.IsoYesNo = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(IsoYesNo), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => SelectedIso);
                }
            }
        }

        /// <summary>
        /// Gets IsUsedDiagonal option.
        /// </summary>
        public bool IsUsedDiagonal
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return false;

                return FEMeshTypeSurfaceParams.IsUsedDiagonal;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.IsUsedDiagonal != value)
                {
                    FEMeshTypeSurfaceParams.IsUsedDiagonal = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(IsUsedDiagonal), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsUsedDiagonal);
                    // Both diagonal panels hide when the diagonal is not used.
                    RaisePropertyChanged(() => DiagonalVisibility);
                    RaisePropertyChanged(() => PointDiagonalDefinitionVisibility);
                }
            }
        }

        /// <summary>
        /// Gets available diagonal definitions as localized item.
        /// </summary>
        public List<LocalizedEnumItem> AvailableDiagonalDefinition { get; private set; }

        /// <summary>
        /// Gets or sets selected diagonal definition.
        /// </summary>
        public FEMeshDiagonalDefinition SelectedDiagonalDefinition
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return FEMeshDiagonalDefinition.None;

                return FEMeshTypeSurfaceParams.DiagonalDefinition;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.DiagonalDefinition != value)
                {
                    FEMeshTypeSurfaceParams.DiagonalDefinition = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(FEMeshTypeSurfaceParams.DiagonalDefinition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => SelectedDiagonalDefinition);
                    // The point fields are shown only for the Points definition.
                    RaisePropertyChanged(() => PointDiagonalDefinitionVisibility);
                }
            }
        }

        /// <summary>
        /// Gets available equilateral element as localized item.
        /// </summary>
        public List<LocalizedEnumItem> AvailableEquilateralElements { get; private set; }

        /// <summary>
        /// Gets or sets selected equilateral element.
        /// </summary>
        public FEMeshTriaQuadDefinition SelectedEquilateralElement
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return FEMeshTriaQuadDefinition.Tria;

                return FEMeshTypeSurfaceParams.IsoTriaQuad;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.IsoTriaQuad != value)
                {
                    FEMeshTypeSurfaceParams.IsoTriaQuad = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(FEMeshTypeSurfaceParams.IsoTriaQuad), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => SelectedEquilateralElement);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsUsedIsoDir option.
        /// </summary>
        public bool IsUsedIsoDir
        {
            get
            {
                return FEMeshTypeParams.IsUsedIsoDir;
            }
            set
            {
                if (FEMeshTypeParams.IsUsedIsoDir != value)
                {
                    FEMeshTypeParams.IsUsedIsoDir = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeParams, nameof(IsUsedIsoDir), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsUsedIsoDir);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDirX options.
        /// </summary>
        public double IsoDirX
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.IsoDirX;
            }
            set
            {
                // The comparison is an exact double match. Only a value that differs bit for bit
                // records a new command.
                if (FEMeshTypeSurfaceParams.IsoDirX != value)
                {
                    FEMeshTypeSurfaceParams.IsoDirX = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(IsoDirX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDirX);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDirY option.
        /// </summary>
        public double IsoDirY
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.IsoDirY;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.IsoDirY != value)
                {
                    FEMeshTypeSurfaceParams.IsoDirY = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(IsoDirY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDirY);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDirZ option.
        /// </summary>
        public double IsoDirZ
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.IsoDirZ;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.IsoDirZ != value)
                {
                    FEMeshTypeSurfaceParams.IsoDirZ = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(IsoDirZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDirZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir1X option.
        /// </summary>
        public double IsoDir1X
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir1X;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir1X != value)
                {
                    FEMeshTypeSolidParams.IsoDir1X = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir1X), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir1X);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir1Y option.
        /// </summary>
        public double IsoDir1Y
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir1Y;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir1Y != value)
                {
                    FEMeshTypeSolidParams.IsoDir1Y = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir1Y), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir1Y);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir1Z option.
        /// </summary>
        public double IsoDir1Z
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir1Z;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir1Z != value)
                {
                    FEMeshTypeSolidParams.IsoDir1Z = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir1Z), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir1Z);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir2X option.
        /// </summary>
        public double IsoDir2X
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir2X;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir2X != value)
                {
                    FEMeshTypeSolidParams.IsoDir2X = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir2X), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir2X);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir2Y option.
        /// </summary>
        public double IsoDir2Y
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir2Y;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir2Y != value)
                {
                    FEMeshTypeSolidParams.IsoDir2Y = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir2Y), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir2Y);
                }
            }
        }

        /// <summary>
        /// Gets or sets IsoDir2Z option.
        /// </summary>
        public double IsoDir2Z
        {
            get
            {
                if (FEMeshTypeSolidParams == null)
                    return 0.0;

                return FEMeshTypeSolidParams.IsoDir2Z;
            }
            set
            {
                if (FEMeshTypeSolidParams.IsoDir2Z != value)
                {
                    FEMeshTypeSolidParams.IsoDir2Z = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSolidParams, nameof(IsoDir2Z), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => IsoDir2Z);
                }
            }
        }

        /// <summary>
        /// Gets or sets DiagonalPointX option.
        /// </summary>
        public double DiagonalPointX
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.DiagonalPointX;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.DiagonalPointX != value)
                {
                    FEMeshTypeSurfaceParams.DiagonalPointX = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(DiagonalPointX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => DiagonalPointX);
                }
            }
        }

        /// <summary>
        /// Gets or sets DiagonalPointY option.
        /// </summary>
        public double DiagonalPointY
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.DiagonalPointY;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.DiagonalPointY != value)
                {
                    FEMeshTypeSurfaceParams.DiagonalPointY = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(DiagonalPointY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => DiagonalPointY);
                }
            }
        }

        /// <summary>
        /// Gets or sets DiagonalPointZ option.
        /// </summary>
        public double DiagonalPointZ
        {
            get
            {
                if (FEMeshTypeSurfaceParams == null)
                    return 0.0;

                return FEMeshTypeSurfaceParams.DiagonalPointZ;
            }
            set
            {
                if (FEMeshTypeSurfaceParams.DiagonalPointZ != value)
                {
                    FEMeshTypeSurfaceParams.DiagonalPointZ = value;

                    // Script

                    var commandScript = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshTypeSurfaceParams, nameof(DiagonalPointZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);

                    // End Script

                    RaisePropertyChanged(() => DiagonalPointZ);
                }
            }
        }

        /// <summary>
        /// Gets an boolean that indicates if the current model can be assigned to geometry.
        /// </summary>
        /// <remarks>When we are acting in edit context, the assign buttons will be unable.</remarks>
        public override bool CanAssignToGeometry
        {
            get
            {
                // Assignment is offered only for a new definition. A solid definition additionally
                // needs at least one element type with the selected geometry. A surface definition
                // needs at least one existing surface.
                if (_idOld == 0)
                {
                    if (FEMeshTypeSolidParams != null)
                    {
                        if ((SelectedGeometryType == ElementGeometryType.Geometry3D &&
                            DataCenter.Instance.ElementTypes.Any(g => g.Geometry.GeometryType == ElementGeometryType.Geometry3D)) ||
                            (SelectedGeometryType == ElementGeometryType.Geometry2D &&
                            DataCenter.Instance.ElementTypes.Any(g => g.Geometry.GeometryType == ElementGeometryType.Geometry2D)) ||
                            (SelectedGeometryType == ElementGeometryType.GeometryBeam3D &&
                            DataCenter.Instance.ElementTypes.Any(g => g.Geometry.GeometryType == ElementGeometryType.GeometryBeam3D)))
                        {
                            return true;
                        }
                    }

                    if (FEMeshTypeSurfaceParams != null &&
                        DataCenter.Instance.GmSurfaces.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets an boolean corresponding to assignment button radio buttons.
        /// </summary>
        public bool GeometryEnabled
        {
            get
            {
                // Once the definition is assigned to geometry, the assignment radio buttons are
                // locked.
                return !_model.IsAssignedToGeometry;
            }
        }

        /// <summary>
        /// Gets an boolean that indicates whether the Beam3D option is enabled; it is disabled for hexahedron geometry.
        /// </summary>
        public bool Beam3DEnabled
        {
            get
            {
                // For hexahedra the Beam3D option is disabled. This agrees with
                // SelectedGeometryType forcing Hexa on.
                return !(SelectedGeometryType == ElementGeometryType.Geometry2D);
            }
        }

        /// <summary>
        /// Gets the Atena project unit to show in tooltips
        /// </summary>
        public string ProjectUnit
        {
            get
            {
                // For example, a project in metres shows "[m]" next to the coordinate fields.
                return $"[{PreProject.Instance.UnitsForDistance}]";
            }
        }

        /// <summary>
        /// Form visibiliy of the diagonal point.
        /// </summary>
        public Visibility DiagonalVisibility
        {
            get
            {
                if (!IsUsedDiagonal)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for surface options.
        /// </summary>
        public Visibility SurfaceVisibility
        {
            get
            {
                if (_targetGmType != GmObjectType.Surface)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for solid options.
        /// </summary>
        public Visibility SolidVisibility
        {
            get
            {
                if (_targetGmType != GmObjectType.Solid)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for surface iso definitions.
        /// </summary>
        public Visibility SurfaceIsoVisibility
        {
            get
            {
                if (_targetGmType != GmObjectType.Surface || !IsUsedIso)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for surface structured mesh options.
        /// </summary>
        public Visibility SurfaceIsoYesVisibility
        {
            get
            {
                // The surface structured-mesh options are hidden both for volumes and when
                // structured mesh is No.
                if (_targetGmType != GmObjectType.Surface || SelectedStructuredMesh == FEMeshYesNoNotUsedDefinition.No)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for solid iso definitions.
        /// </summary>
        public Visibility SolidIsoVisibility
        {
            get
            {
                if (_targetGmType != GmObjectType.Solid || !IsUsedIso)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for DiagonalPointDefinition.
        /// </summary>
        public Visibility PointDiagonalDefinitionVisibility
        {
            get
            {
                // Both conditions are needed. A Points definition left selected while the diagonal
                // is off stays hidden.
                if (!IsUsedDiagonal || SelectedDiagonalDefinition != FEMeshDiagonalDefinition.Point)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for StructuredGrid combo.
        /// </summary>
        public Visibility IsUsedIsoVisibility
        {
            get
            {
                // The structured-grid row applies only to tetrahedra. It is also shown for surface
                // editors, because their geometry type reads as Geometry3D.
                if (SelectedGeometryType != ElementGeometryType.Geometry3D || SelectedStructuredMesh == FEMeshYesNoNotUsedDefinition.No)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets Visibility to collapse for Iso options.
        /// </summary>
        public Visibility IsoVisibility
        {
            get
            {
                // Iso options never apply to hexahedra, even if IsUsedIso was left true.
                if (!IsUsedIso || SelectedGeometryType == ElementGeometryType.Geometry2D)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Prepare enums for editor.
        /// </summary>
        /// <remarks>Added to set all enums for editor, only once when the editor is initializing.</remarks>
        private void PrepareEnums()
        {
            // The geometry choice is limited to the solid geometry types listed in
            // FEMeshParamsConstants, rather than the whole enum.
            AvailableGeometryTypes = typeof(ElementGeometryType).GetLocalized(
                FEMeshParamsConstants.SolidGeometryTypes.Select(t => (int)t)).ToList();

            AvailableStructuredMesh = typeof(FEMeshYesNoNotUsedDefinition).GetLocalized().ToList();
            AvailableIso = typeof(FEMeshYesNoDefinition).GetLocalized().ToList();
            AvailableDiagonalDefinition = typeof(FEMeshDiagonalDefinition).GetLocalized().ToList();
            AvailableEquilateralElements = typeof(FEMeshTriaQuadDefinition).GetLocalized().ToList();
        }

        /// <summary>
        /// Setter of Rules property.
        /// </summary>
        /// <remarks>Override this method to define specific rules for validations.
        /// Default value gets Rules property of the current Model.
        /// </remarks>
        protected override void SetRules()
        {
            _rules = Model.Rules;
        }

        /// <summary>
        /// Setter of Labels property.
        /// </summary>
        /// <remarks>Override this method to define specific labels.
        /// Default value gets Labels property of the current Model.
        /// </remarks>
        protected override void SetLabels()
        {
            _propertyLabels = Model.PropertyLabels;
        }

        /// <summary>
        /// Event handler for PropertyChanged event.
        /// </summary>
        /// <param name="sender">Sender object of the event.</param>
        /// <param name="e">Event arguments of the event.</param>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Without rules there is nothing to validate, so notifications are ignored.
            if (_rules == null)
            {
                return;
            }

            // Do not handle HasErrors, HasErrors will be changed when another property is changed!
            // This will fail with stack-overflow exception.
            if (e.PropertyName == nameof(INotifyDataErrorInfo.HasErrors))
                return;

            Validate(e.PropertyName);
        }

        /// <summary>
        /// Performs data validation for a property.
        /// </summary>
        /// <param name="propertyName">Name of property to be validated.</param>
        /// <param name="propertyValue">Validated property new value.</param>
        /// <returns>A boolean corresponding to validation result.</returns>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // Set active validated object
            ActiveState.ValidatedObject = Model;

            // Validate
            var result = base.Validate(propertyName, propertyValue);

            // Clear active validated object
            ActiveState.ValidatedObject = null;
            return result;
        }

        /// <summary>
        /// Executes the OKCommand
        /// </summary>
        protected override void OKExecute()
        {
            // An empty or whitespace name stops the OK action before the base class stores
            // anything.
            if (string.IsNullOrWhiteSpace(Name))
            {
                MessageBoxExt.Error("Cannot create a new FE mesh type parameters.", "Name must be filled to create a new FE mesh type parameters.");
                return;
            }

            base.OKExecute();
        }

        /// <summary>
        /// Performs data validation for available properties.
        /// </summary>
        /// <returns>A boolean corresponding to validation result.</returns>
        public override bool ValidateAll()
        {
            // Set active validated object
            ActiveState.ValidatedObject = Model;

            // Validate
            var result = base.ValidateAll();

            // Clear active validated object
            ActiveState.ValidatedObject = null;
            return result;
        }
    }
}
