/*
 * Imports presentation layers, repairs the names of imported entities, and converts IFC local
 * placements into world placements. FixNames works on layers, 3D building element types and
 * reinforcing bar types. It first gives every blank name a generated one, then adds key suffixes
 * once any duplicates exist. GenerateGlobalPlacements starts from placements that have no parent
 * and walks down through ReferencedByPlacements. Each child is resolved against its parent's entry
 * in GlobalPlacements, so a parent is always stored before its children are visited.
 * REBarProperties holds the attributes of one bar, compares them field by field and renders them
 * as multi-line text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using Xbim.Common.Federation;

using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.SharedComponentElements;
using Xbim.Ifc4.SharedFacilitiesElements;
using Xbim.Ifc4.StructuralElementsDomain;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
	public sealed partial class IfcSharedImporter : IfcMainImporter
	{
		#region Layers

		private void ImportLayers()
		{
			var ifcLayers = Store.Instances.OfType<IIfcPresentationLayerAssignment>();
			// The check only decides whether to show the progress text; the loop below does
			// nothing on an empty sequence.
			if (ifcLayers.Any())
			{
				ProgressReporter.Text("Importing IFC layers ...");
			}
			foreach (var item in ifcLayers)
			{
				ImportIfcLayer(item);
			}
		}

		#endregion

		private void FixNames()
		{
			ProgressReporter.Text("Fixing IFC names ...");

			// Blank names are fixed first, so a null or whitespace name cannot be counted as a
			// distinct name in the duplicate test below.
			var preObjects = PreLayers.Values.Where(v => v.Name == null || v.Name.Trim() == "").Cast<IProjectEntity>().ToList();
			if (preObjects.Any())
			{
				FixEmptyNames(preObjects);
			}
			var distinctNames = PreLayers.Values.Select(v => v.Name).Distinct().ToList();
			// If even one name repeats, every layer gets a suffix, not only the duplicates. For
			// example, names A, A, B under keys 3, 4, 5 give two distinct names for three layers
			// and become A_IFC_3, A_IFC_4, B_IFC_5.
			if (distinctNames.Count != PreLayers.Count)
			{
				FixLayersNames(distinctNames);
			}

			preObjects = PreBuildingElementTypes3d.Values.Where(v => v.Name == null || v.Name.Trim() == "").Cast<IProjectEntity>().ToList();
			if (preObjects.Any())
			{
				FixEmptyNames(preObjects);
			}
			distinctNames = PreBuildingElementTypes3d.Values.Select(v => v.Name).Distinct().ToList();
			// The test counts only 3D types, but a collision also renames 2D types that share a
			// name with a 3D one.
			if (distinctNames.Count() != PreBuildingElementTypes3d.Count)
			{
				FixBuildingElementTypesNames(distinctNames);
			}

			// The entries are gathered into a Dictionary<int, REType> with the same keys, which is
			// the form FixReinforcingElementTypesNames takes.
			var prereinforcingBarTypes = new Dictionary<int, REType>();
			foreach (var element in PreReinforcingBarTypes)
			{
				prereinforcingBarTypes.Add(element.Key, element.Value);
			}

			preObjects = prereinforcingBarTypes.Values.Where(v => v.Name == null || v.Name.Trim() == "").Cast<IProjectEntity>().ToList();
			if (preObjects.Any())
			{
				FixEmptyNames(preObjects);
			}
			distinctNames = prereinforcingBarTypes.Values.Select(v => v.Name).Distinct().ToList();
			if (distinctNames.Count() != prereinforcingBarTypes.Count)
			{
				FixReinforcingElementTypesNames(distinctNames, prereinforcingBarTypes);
			}
		}

		private void FixEmptyNames(IEnumerable<IProjectEntity> preObjects)
		{
			foreach (var preElement in preObjects)
			{
				// A blank name becomes "IFC_" followed by the imported id, so an entity with id 12
				// is named IFC_12.
				preElement.Name = "IFC_" + preElement.ImportedId.ToString();
			}
		}

		private void FixLayersNames(List<string> distinctNames)
		{
			foreach (var name in distinctNames)
			{
				// The name is matched exactly, and the dictionary key, not the imported id,
				// becomes the suffix.
				var preElements = PreLayers.Where(p => p.Value.Name == name);
				if (preElements.Any())
				{
					foreach (var preElement in preElements)
					{
						preElement.Value.Name = preElement.Value.Name + "_IFC_" + preElement.Key.ToString();
					}
				}
			}
		}

		private void FixProfilesNames(List<string> distinctNames)
		{
			foreach (var name in distinctNames)
			{
				// Profiles are renamed the same way as layers, with the PreProfiles key as the
				// suffix.
				var preProfileDefs = PreProfiles.Where(p => p.Value.Name == name);
				if (preProfileDefs.Any())
				{
					foreach (var preProfileDef in preProfileDefs)
					{
						preProfileDef.Value.Name = preProfileDef.Value.Name + "_IFC_" + preProfileDef.Key.ToString();
					}
				}
			}
		}

		private void FixBuildingElementTypesNames(List<string> distinctNames)
		{
			foreach (var name in distinctNames)
			{
				var preElementTypes = PreBuildingElementTypes3d.Where(p => p.Value.Name == name);
				if (preElementTypes.Any())
				{
					foreach (var preElementType in preElementTypes)
					{
						preElementType.Value.Name = preElementType.Value.Name + "_IFC_" + preElementType.Key.ToString();
					}
				}
				preElementTypes = PreBuildingElementTypes2d.Where(p => p.Value.Name == name);
				if (preElementTypes.Any())
				{
					foreach (var preElementType in preElementTypes)
					{
						// The extra "_2D" suffix keeps a 2D type apart from a 3D type that has the
						// same key.
						preElementType.Value.Name = preElementType.Value.Name + "_IFC_" + preElementType.Key.ToString() + "_2D";
					}
				}
			}
		}

		private void FixReinforcingElementTypesNames(List<string> distinctNames, Dictionary<int, REType> preReinforcingElementTypes)
		{
			foreach (var name in distinctNames)
			{
				var preElementTypes = preReinforcingElementTypes.Where(p => p.Value.Name == name);
				if (preElementTypes.Any())
				{
					foreach (var preElementType in preElementTypes)
					{
						preElementType.Value.Name = preElementType.Value.Name + "_IFC_" + preElementType.Key.ToString();
					}
				}
			}
		}

		private void GenerateGlobalPlacements()
		{
			// With no placements, GlobalPlacements is left as it was.
			if (IfcLocalPlacements != null && IfcLocalPlacements.Any())
			{
				GlobalPlacements = new Dictionary<int, CcLocalPlacement>();
				// A placement whose PlacementRelTo is null is a root: its own axes are already
				// world coordinates, so it is stored unchanged and serves as the start of a
				// recursive walk.
				var globalPlacements = IfcLocalPlacements.Where(p => p.Value.PlacementRelTo == null);
				if (globalPlacements.Any())
				{
					foreach (var globalPlacement in globalPlacements)
					{
						// The explicit cast means a root with a 2D relative placement throws
						// instead of being stored.
						GlobalPlacements.Add(globalPlacement.Key, ((IIfcAxis2Placement3D)globalPlacement.Value.RelativePlacement).ToCcLocalPlacement());
						if (globalPlacement.Value.ReferencedByPlacements != null && globalPlacement.Value.ReferencedByPlacements.Count() > 0)
						{
							GenerateRelativePlacements(globalPlacement.Key);
						}
					}
				}
				else if (IfcLocalPlacements.Count == 1)
				{
					// With exactly one placement, it is used as global even though it has a
					// parent. It is keyed by its EntityLabel.
					var singlePlacement = IfcLocalPlacements.Values.First();
					GlobalPlacements.Add(singlePlacement.EntityLabel, ((IIfcAxis2Placement3D)singlePlacement.RelativePlacement).ToCcLocalPlacement());
				}
				else
				{
					Debugger.Break();
				}
			}
		}

		private void GenerateRelativePlacements(int id)
		{
			// The parent must already be in GlobalPlacements; the callers add it before recursing.
			var globalPlacement = GlobalPlacements[id];
			foreach (var localPlacement in IfcLocalPlacements[id].ReferencedByPlacements)
			{
				// A 2D placement is skipped, and so are all the placements below it, because the
				// recursion never reaches them.
				if (localPlacement.RelativePlacement is IIfcAxis2Placement2D)
				{
					continue;
				}
				var ifcAxis2Placement3D = localPlacement.RelativePlacement as IIfcAxis2Placement3D;
				if (ifcAxis2Placement3D == null)
				{
					Debugger.Break();
				}
				var localPlacementChild = ifcAxis2Placement3D.ToCcLocalPlacement();
				// The child's origin is given relative to its parent, so it is moved into world
				// coordinates through the parent's world placement.
				var origin = globalPlacement.ToWorld(localPlacementChild.Origin);
				localPlacementChild.Origin = origin;
				// A world-oriented child has no rotation of its own relative to its parent, so it
				// takes the parent's world axes unchanged.
				if (localPlacementChild.IsWorldOriented)
				{
					localPlacementChild.XAxis = globalPlacement.XAxis;
					localPlacementChild.YAxis = globalPlacement.YAxis;
					localPlacementChild.ZAxis = globalPlacement.ZAxis;
				}
				else
				{
					// The parent's axes form a rotation about the zero point; applying it to
					// each child axis gives the composed world orientation, and the results are
					// rescaled to unit length.
					var matrix = CcTMatrix.Create(CcPoint3d.Zero, globalPlacement.XAxis, globalPlacement.YAxis, globalPlacement.ZAxis);
					localPlacementChild.XAxis = matrix.Transform(localPlacementChild.XAxis).ToUnitVector();
					localPlacementChild.YAxis = matrix.Transform(localPlacementChild.YAxis).ToUnitVector();
					localPlacementChild.ZAxis = matrix.Transform(localPlacementChild.ZAxis).ToUnitVector();
				}
				// Add throws if the same label is reached twice. The entry is stored before the
				// recursion so that the child's children can look it up.
				GlobalPlacements.Add(localPlacement.EntityLabel, localPlacementChild);
				if (localPlacement.ReferencedByPlacements != null && localPlacement.ReferencedByPlacements.Count() > 0)
				{
					GenerateRelativePlacements(localPlacement.EntityLabel);
				}
			}
		}

		#region Helpers

		internal class REBarProperties : IEquatable<REBarProperties>
		{
			internal string? Description;
			internal string? Tag;
			internal string? SteelGrade;
			internal double CrossSectionArea;
			internal double BarLength;
			internal string? BarSurface;
			internal string? BendingShapeCode;
			/// <summary>
			/// Each key is written directly in front of its string value in the description.
			/// </summary>
			internal Dictionary<double, string>? BendingParameters;

			internal REBarProperties()
			{
			}

			public bool Equals(REBarProperties? other)
			{
				// The comparison covers only the seven named fields, compared by exact value,
				// including exact equality for the two doubles; BendingParameters is not compared.
				if (Description != other.Description)
				{
					return false;
				}
				if (Tag != other.Tag)
				{
					return false;
				}
				if (SteelGrade != other.SteelGrade)
				{
					return false;
				}
				if (CrossSectionArea != other.CrossSectionArea)
				{
					return false;
				}
				if (BarLength != other.BarLength)
				{
					return false;
				}
				if (BarSurface != other.BarSurface)
				{
					return false;
				}
				if (BendingShapeCode != other.BendingShapeCode)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Lines are written in a fixed order. Null strings and zero numbers are left out, so
			/// an instance with nothing set returns an empty string.
			/// </summary>
			internal string CreateDescription()
			{
				var description = new StringBuilder();
				if (Description != null)
				{
					description.AppendLine("DESCRIPTION = " + Description);
				}
				if (Tag != null)
				{
					description.AppendLine("TAG = " + Tag);
				}
				if (SteelGrade != null)
				{
					description.AppendLine("STEEL GRADE = " + SteelGrade);
				}
				if (CrossSectionArea != 0)
				{
					// The number is formatted with the invariant culture, and the unit symbol
					// follows it with no space. For example, a symbol "m" and a bar length of 2.5
					// give "BAR LENGTH = 2.5m"; with no unit the symbol is empty.
					description.FormatInvariantAppendLine("CROSS SECTION AREA = {0}{1}",
						CrossSectionArea, IfcImportParams.AreaUnit != null ? IfcImportParams.AreaUnit.Symbol : "");
				}
				if (BarLength != 0)
				{
					description.FormatInvariantAppendLine("BAR LENGTH = {0}{1}",
						BarLength, IfcImportParams.LengthUnit != null ? IfcImportParams.LengthUnit.Symbol : "");
				}
				if (BarSurface != null)
				{
					description.AppendLine("BAR SURFACE = " + BarSurface);
				}
				if (BendingShapeCode != null)
				{
					description.AppendLine("BENDING SHAPE CODE = " + BendingShapeCode);
				}
				if (BendingParameters != null)
				{
					string param = "";
					// The separator is added after every entry except the one whose key equals the
					// last key. For example, entries 1→"a" and 2→"b" give "1a, 2b".
					var lastKey = BendingParameters.Last().Key;
					foreach (var item in BendingParameters)
					{
						param += item.Key.ToString() + item.Value;
						if (item.Key != lastKey)
						{
							param += ", ";
						}
					}
					description.AppendLine("BENDING PARAMETERS = " + param);
				}
				return description.ToString();
			}
		}

		#endregion
	}
}
