/*
 * Lets a script drive the element type that is currently being templated
 * (ActiveState.TemplatedObject) through dynamic member calls such as proxy.AddRecord(...). Each
 * call takes two steps: TryGetMember stores the requested operation in _actionToInvoke and returns
 * the proxy itself, then TryInvoke dispatches on that stored value to a private handler. Each
 * handler checks the argument count, parses the arguments from text, and changes the element type,
 * its geometry or its beam raster, returning false on any rejected input. Because the two steps
 * share _actionToInvoke and _subGenerators, a member lookup must be followed by its own invocation
 * before the next lookup.
 */
namespace AtenaStudio.Preprocessor.Data.Scripting {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Dynamic;
  using System.Linq;
  using System.Reflection;

  using AtenaStudio.Preprocessor.Data.ElementTypes;
  using AtenaStudio.Preprocessor.Data.Materials;
  using AtenaStudio.Preprocessor.Data.Templating;
  using AtenaStudio.Preprocessor.Extensions;
  using AtenaStudio.Preprocessor.Helpers;
  using AtenaStudio.Preprocessor.Settings;

  public class ElementTypeProxy : AbstractCommonProxy {

    public static Action NeedToRenderCanvas;

    /// <summary>
    /// Filled only by the SubGeneratorParameters lookup and cleared by every other lookup that
    /// reaches the switch, so getSubGeneratorParameter sees the dictionary of the element type
    /// current at lookup time.
    /// </summary>
    private Dictionary<string, TemplateGenerator<ElementType>> _subGenerators = null;

    /// <summary>
    /// Members the base proxy knows take precedence. For the names below, the result is this proxy,
    /// so the script's following call lands in TryInvoke with the action recorded here; unknown
    /// names return false and leave the action as None.
    /// </summary>
    public override bool TryGetMember(GetMemberBinder binder, out object result) {
      if (base.TryGetMember(binder, out result)) {
        return true;
      }

      result = this;
      // May be null when the templated object is not an ElementType; only the
      // SubGeneratorParameters branch dereferences it here, so that name requires an ElementType.
      ElementType elType = ActiveState.TemplatedObject as ElementType;
      _subGenerators = null;
      _actionToInvoke = ActionToInvokeEnum.None;

      switch (binder.Name) {
        case "SetValueInUnit":
          this._actionToInvoke = ActionToInvokeEnum.SetValueInUnit;
          return true;
        case "RemoveAllRecords":
          _actionToInvoke = ActionToInvokeEnum.RemoveAllRecords;
          return true;
          case "AddRecord":
          _actionToInvoke = ActionToInvokeEnum.AddRecord;
          return true;
          case "SetCanvasSize":
          _actionToInvoke = ActionToInvokeEnum.SetCanvasSize;
          return true;
          case "SetMaterialsInRaster":
          _actionToInvoke = ActionToInvokeEnum.SetMaterialsInRaster;
          return true;
          case "ClearMaterialsInRaster":
          _actionToInvoke = ActionToInvokeEnum.ClearMaterialsInRaster;
          return true;
          case "SetRasterSize":
          _actionToInvoke = ActionToInvokeEnum.SetRasterSize;
          return true;
          case "SetRasterColumnWidth":
          _actionToInvoke = ActionToInvokeEnum.SetRasterColumnWidth;
          return true;
          case "SetRasterRowHeight":
          _actionToInvoke = ActionToInvokeEnum.SetRasterRowHeight;
          return true;
          case "SubGeneratorParameters":
          _subGenerators = elType.SubGenerators;
          _actionToInvoke = ActionToInvokeEnum.SubGeneratorParameters;
          return true;
        default:
          return false;
      }
    }

    public override bool TryInvoke(InvokeBinder binder, object[] args, out object result) {
      if (base.TryInvoke(binder, args, out result)) {
        return true;
      }

      // Only the sub-generator branch produces a value; every other handler reports success or
      // failure through its bool, and result stays null.
      result = null;
      switch (_actionToInvoke) {
        case ActionToInvokeEnum.SetValueInUnit:
          return setValueInUnit(args);
        case ActionToInvokeEnum.RemoveAllRecords:
          return removeAllRecords(args);
        case ActionToInvokeEnum.AddRecord:
          return addRecord(args);
        case ActionToInvokeEnum.SetCanvasSize:
          return setCanvasSize(args);
        case ActionToInvokeEnum.SetMaterialsInRaster:
          return setMaterialsInRaster(args);
        case ActionToInvokeEnum.ClearMaterialsInRaster:
          return clearMaterialsInRaster(args);
        case ActionToInvokeEnum.SetRasterSize:
          return setRasterSize(args);
        case ActionToInvokeEnum.SetRasterRowHeight:
          return setRasterRowHeight(args);
        case ActionToInvokeEnum.SetRasterColumnWidth:
          return setRasterColumnWidth(args);
        case ActionToInvokeEnum.SubGeneratorParameters:
          return getSubGeneratorParameter(args, out result);
        default:
          return false;
      }
    }

    /// <summary>
    /// Expects (propertyName, value, unit). The value is converted from the given unit to the
    /// default unit of that unit's quantity, then stored together with the original unit string in
    /// the pair "Name" and "NameUnit". For example, ("Length", 250, "mm") stores the converted
    /// number in Length and "mm" in LengthUnit. The element type's pair wins over the geometry's
    /// when both exist.
    /// </summary>
    private bool setValueInUnit(object[] args) {
      if (args.Length != 3) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null) {
        return false;
      }

      String valueName = args[0].ToString();
      PropertyInfo elTypeProp = elType.GetType().GetProperty(valueName);
      PropertyInfo elTypeUnitProp = elType.GetType().GetProperty(valueName + "Unit");
      PropertyInfo geomProp = elType.Geometry.GetType().GetProperty(valueName);
      PropertyInfo geomUnitProp = elType.Geometry.GetType().GetProperty(valueName + "Unit");

      // Passing this check is not enough: the matching "Unit" property must also exist on the same
      // object, otherwise the method falls through to false at the end.
      if (elTypeProp == null && geomProp == null) {
        return false;
      }

      double valueNumber;
      if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out valueNumber)) {
        return false;
      }

      string unit = args[2].ToString();
      String defaultUnitName = Preprocessor.Common.UnitsConverter.GetDefaultUnitsFor(Preprocessor.Common.UnitsConverter.GetQuantityFor(unit));
      double valueInDefaultUnits = Preprocessor.Common.UnitsConverter.Convert(Preprocessor.Common.UnitsConverter.GetQuantityFor(unit), unit, defaultUnitName, valueNumber, null);

      if (elTypeProp != null && elTypeUnitProp != null) {
        elTypeProp.SetValue(elType, valueInDefaultUnits);
        elTypeUnitProp.SetValue(elType, unit);
        return true;
      }
      if (geomProp != null && geomUnitProp != null) {
        geomProp.SetValue(elType.Geometry, valueInDefaultUnits);
        geomUnitProp.SetValue(elType.Geometry, unit);
        return true;
      }
      return false;
    }


    /// <summary>
    /// Expects one argument, the name of a records property; the geometry's property is preferred
    /// over the element type's. Only analytic function records and beam cell collections can be
    /// emptied; any other property type returns false.
    /// </summary>
    private bool removeAllRecords(object[] args) {
      if (args.Length != 1) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null) {
        return false;
      }

      String recordsName = args[0].ToString();
      PropertyInfo recordsProp = elType.Geometry.GetType().GetProperty(recordsName);
      PropertyInfo recordsElTypeProp = elType.GetType().GetProperty(recordsName);

      if (recordsElTypeProp == null && recordsProp == null) {
        return false;
      }

      // Never null at this point because of the check above; the branch only guards the reflection
      // call.
      PropertyInfo determinedRecProp = recordsProp ?? recordsElTypeProp;
      if (determinedRecProp != null) {
        // GetValue is called on Geometry when it has the property, otherwise on the element type.
        object recordsPropObject = determinedRecProp.GetValue(recordsProp != null ? elType.Geometry : elType);
        if (recordsPropObject is Data.AnalyticModel.AmFunction) {
          // Analytic function records case
          (recordsPropObject as Data.AnalyticModel.AmFunction).RemoveAllRecords();
          return true;
        } else if (recordsPropObject is ObservableCollection<BeamCell>) {
          // Beam solids case
          (recordsPropObject as ObservableCollection<BeamCell>).Clear();
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Expects the records property name first. An AmFunction takes exactly three arguments (name,
    /// x, y) and gets one point with a single y value. A BeamCell collection takes exactly five
    /// (name, width, height, y, material parameter name); any other combination returns false
    /// without change.
    /// </summary>
    private bool addRecord(object[] args) {
      if (args.Length < 3) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null) {
        return false;
      }

      string recordsName = args[0].ToString();
      PropertyInfo recordsProp = tryGetProperty(elType, recordsName);

      if (recordsProp != null) {
        // The property may come from the element type when Geometry lacks it, so it is read from
        // whichever object declares it.
        object recordsPropObject = recordsProp.GetValue(recordsProp.DeclaringType.IsInstanceOfType(elType.Geometry) ? elType.Geometry : elType);

        if (recordsPropObject is Data.AnalyticModel.AmFunction && args.Length == 3) {
          Data.AnalyticModel.AmFunction amf = recordsPropObject as Data.AnalyticModel.AmFunction;
          double x, y;
          if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out x)) {
            return false;
          }
          if (!ParserHelper.TryParse<double>(args[2].ToInvariantString(), out y)) {
            return false;
          }
          amf.AddRecord(x, new double[] { y });
          return true;

        } else if (recordsPropObject is ObservableCollection<BeamCell> && args.Length == 5) {
          ObservableCollection<BeamCell> beamCells = recordsPropObject as ObservableCollection<BeamCell>;
          string solidUnit;
          // args[0] is the records property name again, so a cell counts as reinforcement only
          // when that property is named "ReinforcementBars".
          if (!ParserHelper.TryParse<string>(args[0].ToString(), out solidUnit)) {
            return false;
          }
          double width, height;
          if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out width)) {
            return false;
          }
          if (!ParserHelper.TryParse<double>(args[2].ToInvariantString(), out height)) {
            return false;
          }
          double y;
          if (!ParserHelper.TryParse<double>(args[3].ToInvariantString(), out y)) {
            return false;
          }
          Material mat = tryGetLinkedMaterial(args[4]);
          if (mat == null) {
            return false;
          }
          bool isReinf = (solidUnit == "ReinforcementBars");
          // The new cell's number is the collection count plus one, e.g. 3 when two cells already
          // exist.
          beamCells.Add(new BeamCell(elType.Geometry as GeometryBeam,
            isReinf, beamCells.Count + 1, mat, y, width, height, true));
          return true;
        }
      }
      return false;
    }



    /// <summary>
    /// Expects (height, width, unit) in that order and works only on beam geometry. Both values are
    /// converted to default units and must come out positive; the converted reference size is
    /// stored with the original unit string, which later row and column edits use as their input
    /// unit.
    /// </summary>
    private bool setCanvasSize(object[] args) {
      if (args.Length != 3) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }

      double valueHeight;
      if (!ParserHelper.TryParse<double>(args[0].ToInvariantString(), out valueHeight)) {
        return false;
      }
      double valueWidth;
      if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out valueWidth)) {
        return false;
      }

      string unit = args[2].ToString();
      double height = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(unit, valueHeight);
      double width = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(unit, valueWidth);

      if (height <= 0 || width <= 0) {
        return false;
      }

      // Valid.

      GeometryBeam geomBeam = elType.Geometry as GeometryBeam;
      geomBeam.ReferenceHeight = height;
      geomBeam.ReferenceWidth = width;
      geomBeam.ReferenceUnit = unit;
      return true;
    }

    /// <summary>
    /// Expects (row1, col1, row2, col2, materialParameterName). The material is resolved through
    /// the active sub-generator's link parameter, and its Id is written into every raster cell of
    /// the rectangle.
    /// </summary>
    private bool setMaterialsInRaster(object[] args) {
      if (args.Length != 5) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }

      int row1;
      if (!ParserHelper.TryParse<int>(args[0].ToInvariantString(), out row1)) {
        return false;
      }

      int col1;
      if (!ParserHelper.TryParse<int>(args[1].ToInvariantString(), out col1)) {
        return false;
      }

      int row2;
      if (!ParserHelper.TryParse<int>(args[2].ToInvariantString(), out row2)) {
        return false;
      }

      int col2;
      if (!ParserHelper.TryParse<int>(args[3].ToInvariantString(), out col2)) {
        return false;
      }

      Material mat = tryGetLinkedMaterial(args[4]);
      if (mat == null) {
        return false;
      }

      GeometryBeam beam = elType.Geometry as GeometryBeam;
      return setMaterialsInRaster(beam, mat.Id, row1, col1, row2, col2);
    }

    /// <summary>
    /// Same rectangle arguments as setMaterialsInRaster without the material; the cells are reset
    /// to material id 0.
    /// </summary>
    private bool clearMaterialsInRaster(object[] args) {
      if (args.Length != 4) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }

      int row1;
      if (!ParserHelper.TryParse<int>(args[0].ToInvariantString(), out row1)) {
        return false;
      }

      int col1;
      if (!ParserHelper.TryParse<int>(args[1].ToInvariantString(), out col1)) {
        return false;
      }

      int row2;
      if (!ParserHelper.TryParse<int>(args[2].ToInvariantString(), out row2)) {
        return false;
      }

      int col2;
      if (!ParserHelper.TryParse<int>(args[3].ToInvariantString(), out col2)) {
        return false;
      }

      GeometryBeam beam = elType.Geometry as GeometryBeam;
      return setMaterialsInRaster(beam, 0, row1, col1, row2, col2);
    }

    /// <summary>
    /// Rows and columns are 1-based and inclusive, and any two opposite corners may be given
    /// because they are swapped into order. Row 1 is the top row while SolidMaterialIds stores the
    /// bottom row first: with 4 rows and 3 columns, row 1 column 2 maps to (4-1-0)*3+1 = 10, and
    /// row 4 column 1 maps to 0. Out-of-range input writes nothing.
    /// </summary>
    private bool setMaterialsInRaster(GeometryBeam beam, int materialId, int row1, int col1, int row2, int col2) {
      int n_cols = beam.SolidWidthsNumber;
      int n_rows = beam.SolidHeightsNumber;

      if (col1 < 1 || col1 > n_cols || col2 < 1 || col2 > n_cols ||  // column numbers out of range
          row1 < 1 || row1 > n_rows || row2 < 1 || row2 > n_rows) { // row numbers out of range
        return false;
      }

      if (col1 > col2) {
        int c = col1; col1 = col2; col2 = c;  // swap(col1, col2)
      }
      if (row1 > row2) {
        int r = row1; row1 = row2; row2 = r;  // swap(row1, row2)
      }

      for (int y = row1 - 1; y < row2; ++y) {
        for (int x = col1 - 1; x < col2; ++x) {
          int idx = (n_rows - 1 - y) * n_cols + x; // from row1-col1 (upper-left) to row2-col2 (bottom-right)
          beam.SolidMaterialIds[idx] = materialId;
        }
      }

      return true;
    }


    /// <summary>
    /// Expects (rows, columns, columnWidth, rowHeight, units). All four numbers must be positive
    /// before conversion; the grid is then rebuilt through SetupEmptySolidGrid with the converted
    /// cell sizes and the unit string.
    /// </summary>
    private bool setRasterSize(object[] args) {
      if (args.Length != 5) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }
      GeometryBeam beam = elType.Geometry as GeometryBeam;

      int nRows;
      if (!ParserHelper.TryParse<int>(args[0].ToString(), out nRows)) {
        return false;
      }
      int nCols;
      if (!ParserHelper.TryParse<int>(args[1].ToString(), out nCols)) {
        return false;
      }

      double cWidth;
      if (!ParserHelper.TryParse<double>(args[2].ToInvariantString(), out cWidth)) {
        return false;
      }
      double rHeight;
      if (!ParserHelper.TryParse<double>(args[3].ToInvariantString(), out rHeight)) {
        return false;
      }

      string units = args[4].ToString();

      if (nRows <= 0 || nCols <= 0 || cWidth <= 0 || rHeight <= 0) {
        return false;
      }

      double width = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(units, cWidth);
      double height = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(units, rHeight);

      beam.SetupEmptySolidGrid(nRows, nCols, width, height, units);

      return true;
    }

    /// <summary>
    /// Expects a 1-based row number and a height given in the beam's ReferenceUnit. The converted
    /// height must stay below ReferenceHeight, so a single row can never fill the whole canvas.
    /// </summary>
    private bool setRasterRowHeight(object[] args) {
      if (args.Length != 2) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }
      GeometryBeam beam = elType.Geometry as GeometryBeam;

      int rowNum;
      if (!ParserHelper.TryParse<int>(args[0].ToString(), out rowNum)) {
        return false;
      }
      double rHeight;
      if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out rHeight)) {
        return false;
      }
      if (rowNum > beam.SolidHeightsNumber || rowNum < 1)
      {
        return false;
      }

      double newRowHeight = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(beam.ReferenceUnit, rHeight);
      if (newRowHeight >= beam.ReferenceHeight)
      {
        return false;
      }
      // Taken before the new height is written so that UpdateRows receives the previous total;
      // reading it afterwards would already include the new row height.
      double oldTotalUserEditedRowHeight = beam.SolidHeights.Sum();

      // Valid.
      beam.SolidHeights[rowNum - 1] = newRowHeight;
      beam.SolidHeightsUserEdited[rowNum - 1] = true;
      beam.UpdateRows(oldTotalUserEditedRowHeight);

      return true;
    }

    /// <summary>
    /// Column counterpart of setRasterRowHeight: 1-based column number, width in ReferenceUnit, and
    /// the converted width must stay below ReferenceWidth.
    /// </summary>
    private bool setRasterColumnWidth(object[] args) {
      if (args.Length != 2) {
        return false;
      }

      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null || !(elType.Geometry is GeometryBeam)) {
        return false;
      }
      GeometryBeam beam = elType.Geometry as GeometryBeam;

      int colNum;
      if (!ParserHelper.TryParse<int>(args[0].ToString(), out colNum)) {
        return false;
      }
      double cWidth;
      if (!ParserHelper.TryParse<double>(args[1].ToInvariantString(), out cWidth)) {
        return false;
      }
      if (colNum > beam.SolidWidthsNumber || colNum < 1)
      {
        return false;
      }

      double newColWidth = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(beam.ReferenceUnit, cWidth);
      if (newColWidth >= beam.ReferenceWidth)
      {
        return false;
      }
      // Captured before the write for the same reason as the row total in setRasterRowHeight.
      double oldTotalUserEditedColWidth = beam.SolidWidths.Sum();

      // Valid.
      beam.SolidWidths[colNum - 1] = newColWidth;
      beam.SolidWidthsUserEdited[colNum - 1] = true;
      beam.UpdateColumns(oldTotalUserEditedColWidth);

      return true;
    }

    /// <summary>
    /// Expects (subGeneratorFullName, parameterName) and reads _subGenerators as captured by the
    /// preceding SubGeneratorParameters lookup. Arguments that are not strings become null through
    /// the as casts.
    /// </summary>
    private bool getSubGeneratorParameter(object[] args, out object result) {
      result = null;
      string subGenFullName = args[0] as string;
      string paramName = args[1] as string;
      ElementType elType = ActiveState.TemplatedObject as ElementType;
      if (elType == null) {
        return false;
      }

      // Sub-generator full name is prefixed with element type name in _subGenerators dictionary, so we need to create it
      string subGenKey = TemplatesManager.GetGenOrSubGenKey(elType.Prototype, subGenFullName);

      // The key built from the prototype must be present in the dictionary; a sub-generator
      // without parameters returns false and leaves result null.
      TemplateGenerator<ElementType> subGen = _subGenerators[subGenKey];
      if (subGen != null && subGen.Parameters.Count > 0) {
        result = subGen.Parameters[paramName];
        return true;
      }
      return false;
    }

    /// <summary>
    /// Searches public instance properties, including inherited ones, on the geometry first and
    /// then on the element type; returns null when neither declares the name.
    /// </summary>
    private PropertyInfo tryGetProperty(ElementType elType, string propertyName) {
      PropertyInfo geomProp = elType.Geometry.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
      PropertyInfo elTypeProp = elType.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
      if (geomProp == null) {
        geomProp = elTypeProp;
      }
      return geomProp;
    }

    /// <summary>
    /// Treats the argument as the name of a link parameter of the active sub-generator and returns
    /// its linked item when that item is a Material. Each missing step (null argument, no
    /// sub-generator, parameter of another kind, item of another type) yields null, which callers
    /// turn into false.
    /// </summary>
    private Material tryGetLinkedMaterial(object parameterNameObject) {
      if (parameterNameObject == null) {
        return null;
      }

      TemplateGenerator<ElementType> subGenerator = ActiveState.TemplatedSubgenerator as TemplateGenerator<ElementType>;
      if (subGenerator == null) {
        return null;
      }

      string materialParameterName = parameterNameObject.ToString();
      LinkTemplateParameter<ElementType> materialParam = subGenerator.Parameters[materialParameterName] as LinkTemplateParameter<ElementType>;
      if (materialParam == null) {
        return null;
      }

      return (materialParam.LinkedItem as Material);
    }

    /// <summary>
    /// Written by TryGetMember and read by TryInvoke; None makes TryInvoke return false.
    /// </summary>
    private ActionToInvokeEnum _actionToInvoke;

    /// <summary>
    /// One value for each script member name handled in TryGetMember, plus None for no pending
    /// action.
    /// </summary>
    private enum ActionToInvokeEnum {
      None, SetValueInUnit, RemoveAllRecords, AddRecord, SetCanvasSize, SetMaterialsInRaster, ClearMaterialsInRaster,
        SetRasterSize, SetRasterRowHeight, SetRasterColumnWidth, SubGeneratorParameters
    }

  }
}
