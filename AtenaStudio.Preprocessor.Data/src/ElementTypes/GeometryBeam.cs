/*
 * Holds the cross-section data of a beam element and writes it into the model text and XML. A
 * section takes one of two forms. In raster form, row heights and column widths form a grid, and
 * each cell carries a material id. In fiber form, explicit solid cells sit in SolidCell.
 * Reinforcement bars are added in both forms. The reference width and height, the row and column
 * counts and the per-entry "user edited" flags are linked. Changing one of them can resize the
 * height and width lists and spread the remaining dimension over entries that were not edited.
 * Serialization, XML loading, copying and link handling all pass through to each BeamCell held in
 * SolidCell and ReinforcementBars.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
	/// <summary>
	/// Abstract base for beam geometries; InpString tells GeometryBeam1D and GeometryBeam3D apart
	/// by type and writes different export lines for each.
	/// </summary>
	[ClassDisplayString("Beam geometry")]
	[SerializeName("GeometryBeam")]
	public abstract class GeometryBeam : ElementGeometry, ILinked
	{
		/// <summary>
		/// Selects raster form (grid from SolidHeights/SolidWidths with SolidMaterialIds) over
		/// fiber form (SolidCell); it also changes what ReferenceWidth and ReferenceHeight return.
		/// </summary>
		private bool _isFiberRaster;
		protected int _numberOfIPsInR;
		/// <summary>
		/// Returned by ReferenceWidth only outside raster form; in raster form the getter sums
		/// SolidWidths instead.
		/// </summary>
		private double _referenceWidth;
		private double _referenceHeight;
		protected CcVector3d _localAxisZ;
		/// <summary>
		/// Target row count; UpdateRows grows or trims SolidHeights and SolidHeightsUserEdited to
		/// this length.
		/// </summary>
		private int _solidHeightsNumber;
		private int _solidWidthsNumber;

		/// <summary>
		/// Row heights and column widths of the raster, stored in default units and converted with
		/// ReferenceUnit on XML read and write.
		/// </summary>
		public List<double> SolidHeights { get; set; } = new List<double>();
		public List<double> SolidWidths { get; set; } = new List<double>();
		/// <summary>
		/// One material id per raster cell, rows times columns entries as built by
		/// SetupEmptySolidGrid and FillRasterByMaterial; 0 marks a cell with no material, and
		/// export and GetAllMaterials skip it.
		/// </summary>
		public List<int> SolidMaterialIds { get; set; } = new List<int>();

		/// <summary>
		/// Fibers used outside raster form, plus bars used in both forms; each cell is created with
		/// this geometry as its owner.
		/// </summary>
		public ObservableCollection<BeamCell> SolidCell { get; set; } = new ObservableCollection<BeamCell>();
		public ObservableCollection<BeamCell> ReinforcementBars { get; set; } = new ObservableCollection<BeamCell>();

		/// <summary>
		/// Parallel to SolidHeights and SolidWidths index by index; a true entry keeps its value
		/// when UpdateRows or UpdateColumns spreads the rest of the reference size.
		/// </summary>
		public List<bool> SolidHeightsUserEdited { get; set; } = new List<bool>();
		public List<bool> SolidWidthsUserEdited { get; set; } = new List<bool>();

		protected GeometryBeam(ElementGeometryType geometryType, ElementType elType) : base(geometryType, elType)
		{ }

		/// <summary>
		/// Copy constructor: it copies the lists into new instances and rebuilds every BeamCell
		/// with this object as owner, so the copy shares no mutable collection with the source.
		/// Fields are set directly, so no setter resizes the raster during the copy.
		/// </summary>
		protected GeometryBeam(GeometryBeam geometry, CloneTypes type) : base(geometry, type)
		{
			_isFiberRaster = geometry.IsFiberRaster;
			_referenceWidth = geometry.ReferenceWidth;
			_referenceHeight = geometry.ReferenceHeight;

			this.SolidWidths = new List<double>(geometry.SolidWidths);
			this.SolidHeights = new List<double>(geometry.SolidHeights);

			this.SolidHeightsUserEdited = new List<bool>(geometry.SolidHeightsUserEdited);
			this.SolidWidthsUserEdited = new List<bool>(geometry.SolidWidthsUserEdited);

			if (geometry.SolidMaterialIds != null)
			{
				this.SolidMaterialIds = new List<int>(geometry.SolidMaterialIds);
			}

			_numberOfIPsInR = geometry.NumberOfIPsInR;

			_localAxisZ = geometry.LocalAxisZ;

			this.ReduceTau_XY = geometry.ReduceTau_XY;
			this.ReduceTau_XZ = geometry.ReduceTau_XZ;

			if (geometry.SolidCell != null)
			{
				this.SolidCell = new ObservableCollection<BeamCell>();
				foreach (var cell in geometry.SolidCell)
				{
					this.SolidCell.Add(new BeamCell(cell, this));
				}
			}

			if (geometry.ReinforcementBars != null)
			{
				this.ReinforcementBars = new ObservableCollection<BeamCell>();
				foreach (var cell in geometry.ReinforcementBars)
				{
					this.ReinforcementBars.Add(new BeamCell(cell, this));
				}
			}

			this.ReferenceUnit = geometry.ReferenceUnit;

			_solidHeightsNumber = geometry.SolidHeightsNumber;
			_solidWidthsNumber = geometry.SolidWidthsNumber;
		}

		/// <summary>
		/// Switching to raster form syncs the row and column counts to the current list lengths;
		/// those setters run UpdateRows or UpdateColumns only when the count actually changes.
		/// </summary>
		public bool IsFiberRaster
		{
			get
			{
				return _isFiberRaster;
			}
			set
			{
				if (_isFiberRaster != value)
				{
					_isFiberRaster = value;
					if (value)
					{
						SolidHeightsNumber = SolidHeights.Count;
						SolidWidthsNumber = SolidWidths.Count;
					}
				}
			}
		}

		public int NumberOfIPsInR
		{
			get { return _numberOfIPsInR; }
			set { SetProperty(ref _numberOfIPsInR, value, "NumberOfIPsInR"); }
		}

		/// <summary>
		/// In raster form the width is the sum of the column widths, rounded to 14 digits to hide
		/// floating-point residue; setting it stores the value and, in raster form, spreads it over
		/// the columns that are not user edited.
		/// </summary>
		public double ReferenceWidth
		{
			get 
			{
				if (IsFiberRaster)
					return Math.Round(SolidWidths.Sum(), 14); 
				else
					return _referenceWidth; 
			}
			set 
			{
				_referenceWidth = value;

				if (IsFiberRaster)
					UpdateColumns(value);
			}
		}

		/// <summary>
		/// Same rule as ReferenceWidth, but for rows: the sum of SolidHeights in raster form, and a
		/// redistribution through UpdateRows on set.
		/// </summary>
		public double ReferenceHeight
		{
			get 
			{
				if (IsFiberRaster)
					return Math.Round(SolidHeights.Sum(), 14); 
				else
					return _referenceHeight; 
			}
			set 
			{
				_referenceHeight = value;

				if (IsFiberRaster)
					UpdateRows(value);
			}
		}

		public CcVector3d LocalAxisZ
		{
			get { return _localAxisZ; }
			set { SetProperty(ref _localAxisZ, value, "LocalAxisZ"); }
		}

		public bool ReduceTau_XY { get; set; }
		public bool ReduceTau_XZ { get; set; }

		/// <summary>
		/// Unit name passed to UnitsConverter when reading and writing the XML dimensions; it is
		/// not applied to the stored values themselves.
		/// </summary>
		public string ReferenceUnit { get; set; }

		/// <summary>
		/// Pocet radku ve fiber raster elementu
		/// </summary>
		public int SolidHeightsNumber
		{
			get { return _solidHeightsNumber; }
			// Changing the count resizes the height list and re-spreads its current total. With no
			// size change, every non-edited row is set to the average of the non-edited rows. For
			// example, with no edits, [0.1, 0.3] becomes [0.2, 0.2].
			set
			{
				if (_solidHeightsNumber != value)
				{
					_solidHeightsNumber = value;
					UpdateRows(SolidHeights.Sum());
				}
			}
		}

		/// <summary>
		/// Pocet sloupcu ve fiber raster elementu
		/// </summary>
		public int SolidWidthsNumber
		{
			get { return _solidWidthsNumber; }
			// Column counterpart of SolidHeightsNumber; it calls UpdateColumns with the current
			// sum of widths.
			set
			{
				if (_solidWidthsNumber != value)
				{
					_solidWidthsNumber = value;
					UpdateColumns(SolidWidths.Sum());
				}
			}
		}

		/// <summary>
		/// Testing and getting distinct domains, using by slabs and walls
		/// </summary>
		public Dictionary<int, List<int>> SolidDomains
		{
			// Maps each material id, 0 included, to the 1-based positions of its cells in
			// SolidMaterialIds. For example, [2,0,2,5] gives {2:[1,3], 0:[2], 5:[4]}, with keys in
			// order of first appearance.
			get
			{
				var domains = new Dictionary<int, List<int>>();

				// Returns values of materials included in element
				var materials = SolidMaterialIds.Distinct().ToList();

				foreach (int material in materials)
				{
					List<int> quds = new List<int>();
					for (int i = 0; i < SolidMaterialIds.Count; i++)
					{
						// Loop: is true when in list is values of material id
						if (SolidMaterialIds[i] == material)
						{
							// Positions are 1-based to match the QUAD_IDS numbering that InpString
							// writes.
							quds.Add(i + 1);
						}
					}

					domains.Add(material, quds);
				}
				return domains;
			}
		}

		/// <summary>
		/// General beam defaults go first, then either the axisymmetric set or the 2D/3D set,
		/// chosen by the project's space type.
		/// </summary>
		protected override void SetDefault()
		{
			this.SetDefaultValues(ElementGeometryConstants.DefaultValuesBeam);

			if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
				this.SetDefaultValues(ElementGeometryConstants.DefaultValuesBeam_Axisymmetric);
			else
				this.SetDefaultValues(ElementGeometryConstants.DefaultValues2D_Space2D3D);
		}

		protected override void SetRules()
		{
			base.SetRules();

			_rules.Append(ElementGeometryConstants.RulesBeam);
		}

		/// <summary>
		/// Fibers are checked only outside raster form, since raster form does not export them;
		/// bars are checked in both forms. Disabled cells are skipped.
		/// </summary>
		public override bool ValidateAll()
		{
			var result = base.ValidateAll();

			if (!this.IsFiberRaster)
			{
				foreach (var cell in this.SolidCell.Where(c => c.Enabled))
				{
					// The &= operator does not short-circuit, so every enabled cell is validated
					// even after an earlier one fails.
					result &= cell.ValidateAll();
				}
			}

			foreach (var bar in this.ReinforcementBars.Where(b => b.Enabled))
			{
				result &= bar.ValidateAll();
			}

			return result;
		}

		protected override void SetLabels()
		{
			base.SetLabels();

			_propertyLabels["LocalAxisZ"] = "Vector V3";
			_propertyLabels["ReferenceWidth"] = "Width of beam";
			_propertyLabels["ReferenceHeight"] = "Height of beam";
			_propertyLabels["SolidWidthsNumber"] = "Columns of beam";
			_propertyLabels["SolidHeightsNumber"] = "Rows of beam";
			_propertyLabels["SolidMaterialIds"] = "Solid materials in raster of beam";
			_propertyLabels["SolidCell"] = "Fiber solids";
			_propertyLabels["ReinforcementBars"] = "Reinforcement bars";
			_propertyLabels["NumberOfIPsInR"] = AtenaStudio.Localization.ElementTypes.NumberOfIPsInR;
		}

		/// <summary>
		/// Writes each scalar property as an element with a Value attribute. Booleans use ToString,
		/// and dimensions are converted to ReferenceUnit with invariant formatting so
		/// DeserializeFrom can read them back. The raster, fiber and bar sections are written by
		/// the separate protected helpers below.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			base.Serialize(writer);

			writer.WriteStartElement("IsFiberRaster");
			writer.WriteAttributeString("Value", IsFiberRaster.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReferenceWidth");
			writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(ReferenceUnit, ReferenceWidth).ToInvariantString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReferenceHeight");
			writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(ReferenceUnit, ReferenceHeight).ToInvariantString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReferenceUnit");
			writer.WriteAttributeString("Value", ReferenceUnit);
			writer.WriteEndElement();

			writer.WriteStartElement("NumberOfIPsInR");
			writer.WriteAttributeString("Value", NumberOfIPsInR.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReduceTau_XY");
			writer.WriteAttributeString("Value", ReduceTau_XY.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("ReduceTau_XZ");
			writer.WriteAttributeString("Value", ReduceTau_XZ.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("LocalAxisZ");
			// The vector is stored as its three components separated by commas; DeserializeFrom
			// accepts it only when exactly three numbers are present.
			writer.WriteAttributeString("Value", new double[] { LocalAxisZ[0], LocalAxisZ[1], LocalAxisZ[2] }.ToStringSeparatedByComma());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes each width and height as "value-flag", for example "0.25-1" for a user-edited
		/// 0.25. Values are converted to ReferenceUnit and formatted with G15 to keep full
		/// precision. The flag and value lists are read together by index, so they must have the
		/// same length.
		/// </summary>
		protected void SerializeFiberRaster(XmlWriter writer)
		{
			writer.WriteStartElement("FiberRaster");

			List<string> temp = new List<string>();

			#region SolidWidths
			writer.WriteStartElement("SolidWidths");
			for (int i = 0; i < SolidWidths.Count(); i++)
			{
				string convertedValue = UnitsConverter.ConvertToUserUnits(ReferenceUnit, SolidWidths[i]).ToInvariantString("G15");
				temp.Add(string.Format("{0}-{1}", convertedValue, SolidWidthsUserEdited[i] ? "1" : "0"));
			}

			// The temp list is reused for heights, so it is cleared after the widths are written.
			writer.WriteAttributeString("Value", temp.ToArray().ToStringSeparatedByComma(encaseByQuotesIfNotArray: false));
			writer.WriteEndElement();
			temp.Clear();
			#endregion SolidWidths

			#region SolidHeights
			writer.WriteStartElement("SolidHeights");
			for (int i = 0; i < SolidHeights.Count(); i++)
			{
				string convertedValue = UnitsConverter.ConvertToUserUnits(ReferenceUnit, SolidHeights[i]).ToInvariantString("G15");
				temp.Add(string.Format("{0}-{1}", convertedValue, SolidHeightsUserEdited[i] ? "1" : "0"));
			}

			writer.WriteAttributeString("Value", temp.ToArray().ToStringSeparatedByComma(encaseByQuotesIfNotArray: false));
			writer.WriteEndElement();
			#endregion SolidHeights

			#region SolidMaterialIds
			writer.WriteStartElement("SolidMaterialIds");
			writer.WriteAttributeString("Value", SolidMaterialIds.ToArray().ToStringSeparatedByComma());
			writer.WriteEndElement();
			#endregion SolidMaterialIds

			writer.WriteEndElement();
		}

		/// <summary>
		/// Wraps every fiber cell, enabled or not, in a FiberCoords element; each BeamCell writes
		/// its own XML.
		/// </summary>
		protected void SerializeFiberCoords(XmlWriter writer)
		{
			writer.WriteStartElement("FiberCoords");

			foreach (var cell in SolidCell)
			{
				cell.Serialize(writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Wraps every reinforcement bar in a ReinforcementBars element;
		/// DeserializeReinforcementBarsFrom reads them back by BeamCell's serialize name.
		/// </summary>
		protected void SerializeREBars(XmlWriter writer)
		{
			writer.WriteStartElement("ReinforcementBars");

			foreach (var bar in ReinforcementBars)
			{
				bar.Serialize(writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// ReferenceUnit is read before the width and height because their conversion to default
		/// units depends on it. IsFiberRaster is read first, so the width and height setters then
		/// act in the loaded form. The raster, fiber and bar sections load last and overwrite the
		/// lists.
		/// </summary>
		public override void DeserializeFrom(XElement element)
		{
			bool tempBool;
			if (SerializeHelper.TryLoadProperty(element, "IsFiberRaster", "Value", out tempBool))
			{
				IsFiberRaster = tempBool;
			}

			int tempInt;
			if (SerializeHelper.TryLoadProperty(element, "NumberOfIPsInR", "Value", out tempInt))
			{
				NumberOfIPsInR = tempInt;
			}

			string tempString;
			if (SerializeHelper.TryLoadProperty(element, "ReferenceUnit", "Value", out tempString))
			{
				ReferenceUnit = tempString;
			}

			double tempDouble;
			if (SerializeHelper.TryLoadProperty(element, "ReferenceWidth", "Value", out tempDouble))
			{
				ReferenceWidth = UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, tempDouble);
			}

			if (SerializeHelper.TryLoadProperty(element, "ReferenceHeight", "Value", out tempDouble))
			{
				ReferenceHeight = UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, tempDouble);
			}

			double[] tempArray1;
			if (SerializeHelper.TryLoadArrayAttribProperty(element, "LocalAxisZ", "Value", out tempArray1) && tempArray1.Length == 3)
			{
				LocalAxisZ = new CcVector3d(tempArray1[0], tempArray1[1], tempArray1[2]);
			}

			if (SerializeHelper.TryLoadProperty(element, "ReduceTau_XY", "Value", out tempBool))
			{
				ReduceTau_XY = tempBool;
			}

			if (SerializeHelper.TryLoadProperty(element, "ReduceTau_XZ", "Value", out tempBool))
			{
				ReduceTau_XZ = tempBool;
			}

			DeserializeFiberRasterFrom(element);
			DeserializeFiberCoordsFrom(element);
			DeserializeReinforcementBarsFrom(element);
		}

		/// <summary>
		/// Reads the FiberRaster element written by SerializeFiberRaster. If the widths or heights
		/// attribute is missing or does not parse, the method returns early and leaves the
		/// remaining sections, including material ids, unread. Entries whose value or flag fails to
		/// parse are dropped.
		/// </summary>
		protected void DeserializeFiberRasterFrom(XElement element)
		{
			double tempDouble;
			bool tempBool;
			XElement fiberRasterEl = element.Element("FiberRaster");

			#region SolidWidths
			var solidWidthElement = fiberRasterEl.Element("SolidWidths");

			XAttribute widthsAttrib = solidWidthElement.Attribute("Value");
			if (widthsAttrib == null || !ParserHelper.TryParseArraySeparatedByComma(widthsAttrib.Value, out string[] data, MessageDisplayType.MLCenter))
				return;

			SolidWidths.Clear();
			SolidWidthsUserEdited.Clear();

			for (int i = 0; i < data.Length; i++)
			{
				// The split relies on the "value-flag" layout: the last character is the flag, and
				// the two before it, the dash and the flag, are cut from the value. For example,
				// "0.25-1" gives "0.25" and "1".
				string subWidth = data[i].Substring(0, data[i].Length - 2);
				string subWidthUserEdited = data[i].Substring(data[i].Length - 1);

				if (ParserHelper.TryParse(subWidth, out tempDouble, MessageDisplayType.MLCenter, true) &&
					ParserHelper.TryParse(subWidthUserEdited, out tempBool, MessageDisplayType.MLCenter, true))
				{
					SolidWidths.Add(UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, tempDouble));
					SolidWidthsUserEdited.Add(tempBool);
				}
			}

			// The count is set after the lists are rebuilt, so UpdateColumns finds no size
			// difference; it runs only if the count changed.
			SolidWidthsNumber = SolidWidths.Count();
			#endregion SolidWidths

			#region SolidHeights
			var solidHeightsElement = fiberRasterEl.Element("SolidHeights");

			XAttribute heightAttrib = solidHeightsElement.Attribute("Value");
			if (heightAttrib == null || !ParserHelper.TryParseArraySeparatedByComma(heightAttrib.Value, out string[] data2, MessageDisplayType.MLCenter))
				return;

			SolidHeights.Clear();
			SolidHeightsUserEdited.Clear();

			foreach (var item in data2)
			{
				// Heights are split on the dash, so subItem[0] is the value and subItem[1] the
				// flag for input such as "0.3-0".
				string[] subItem = item.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

				if (ParserHelper.TryParse(subItem[0], out tempDouble, MessageDisplayType.MLCenter, true) &&
					ParserHelper.TryParse(subItem[1], out tempBool, MessageDisplayType.MLCenter, true))
				{
					SolidHeights.Add(UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, tempDouble));
					SolidHeightsUserEdited.Add(tempBool);
				}
			}

			SolidHeightsNumber = SolidHeights.Count();
			#endregion SolidHeights

			int[] solidMaterials;
			// Material ids are taken as stored, with no check against the rows times columns of
			// the loaded grid.
			if (SerializeHelper.TryLoadArrayAttribProperty(fiberRasterEl, "SolidMaterialIds", "Value", out solidMaterials))
			{
				SolidMaterialIds = new List<int>(solidMaterials);
			}
		}

		/// <summary>
		/// Every child element becomes a new BeamCell owned by this geometry and is appended to
		/// SolidCell, after any cells already in the collection.
		/// </summary>
		protected void DeserializeFiberCoordsFrom(XElement element)
		{
			var fiberCoordsEl = element.Element("FiberCoords");

			foreach (var cellEl in fiberCoordsEl.Elements())
			{
				var cell = new BeamCell(this);
				cell.DeserializeFrom(cellEl);
				SolidCell.Add(cell);
			}
		}

		/// <summary>
		/// Only children named after BeamCell's SerializeName attribute are loaded as bars; a
		/// missing ReinforcementBars element leaves the bars unchanged.
		/// </summary>
		protected void DeserializeReinforcementBarsFrom(XElement element)
		{
			var barsEl = element.Element("ReinforcementBars");

			var attrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(typeof(BeamCell), true);

			var barEls = barsEl?.Elements(attrib.Name);
			if (barEls != null)
			{
				foreach (var barEl in barEls)
				{
					var bar = new BeamCell(this);
					bar.DeserializeFrom(barEl);
					ReinforcementBars.Add(bar);
				}
			}
		}

		/// <summary>
		/// Tvorba objektu jako retezec "string" pro export do modelu.
		/// </summary>
		/// <param name="geometryId">Id geometrie v Inp </param>
		/// <param name="v1">Vektor v1 geometrie (podle smer poradi bodu masteru v uzlech slave)</param>
		/// <param name="v3">Vektor v3 geometrie (vektor smeru masteru)</param>
		/// <param name="paramsSwitch"> switch </param>
		/// <param name="selectionNameRT">Jmeno selekce RT hran v blokovem modelu</param>
		/// <param name="selectionNameRB">Jmeno selekce RB hran v blokovem modelu</param>
		/// <returns></returns>
		public string InpString(int geometryId, ref CcVector3d v1, ref CcVector3d v3, bool paramsSwitch, string selectionNameRT, string selectionNameRB )
		{
			// The base block comes first; every beam-specific line is appended after it, and a ";"
			// ends the block.
			StringBuilder sb = new StringBuilder(base.InpString(geometryId));

			string valuesFormat = ProjectSettings.Instance.InpValuesFormat;

			#region Geometry metadata information

			if (this is GeometryBeam1D)
				sb.AppendLine(" TYPE \"Beam1D\"");
			else
				sb.AppendLine(" TYPE \"Beam3D\"");

			#endregion Geometry metadata information

			// Only enabled fibres and bars are written, as validation and drawing take them.
			var solids = SolidCell.Where(c => c.Enabled).ToList();
			var bars = ReinforcementBars.Where(b => b.Enabled).ToList();

			#region SolidEnum in Fiber Raster
			if (this.IsFiberRaster)
			{
				sb.AppendLine("   SOLID");

				//HEIGHTS NUMBER <rows> VALUES <heights> - POZOR NA SKLADACKU (HEIGHTS(L), WIDTHS(R))
				sb.FormatInvariantAppend($"      HEIGHTS NUMBER {SolidHeightsNumber} VALUES ");
				// Values use the project's InpValuesFormat and are written in list order, so the
				// heights match the row order in which QUAD_IDS are numbered.
				foreach (double height in SolidHeights) sb.FormatInvariantAppend(" {0:" + valuesFormat + "}", height);
				sb.AppendLine("");

				//WIDTHS NUMBER <columns> VALUES <widhts> - POZOR NA SKLADACKU (HEIGHTS(L), WIDTHS(R))
				sb.FormatInvariantAppend($"      WIDTHS  NUMBER {SolidWidthsNumber} VALUES ");
				foreach (double width in SolidWidths) sb.FormatInvariantAppend(" {0:" + valuesFormat + "}", width);
				sb.AppendLine("");

				//DOMAINS NUMBER <pocet nenulovych domen>
				sb.FormatInvariantAppendLine($"      DOMAINS NUMBER {SolidDomains.Where(m => m.Key != 0 && DataCenter.Instance.Materials.Any(x => x.Id == m.Key)).Count()} ");

				//MATERIAL <material> QUAD_IDS LIST <number of quad in raster in consecutive order>
				foreach (int domain in SolidMaterialIds.Where(m => m!=0).Distinct().OrderBy(s => s))
				{
					// If no material has this id, FirstOrDefault returns null, and the domain is
					// skipped.
					var material = DataCenter.Instance.Materials.Where(m => m.Id == domain).FirstOrDefault();
					// Ids in SolidMaterialIds that match no project material are left out here, as
					// they are left out of the DOMAINS count above.
					if (material == null)
						continue;
					// Lists the 1-based raster positions of every cell holding this material. For
					// example, ids [3,3,0,3] give "MATERIAL <id> QUAD_IDS LIST  1 2 4".
					sb.AppendFormat("      MATERIAL {0} QUAD_IDS LIST ", material.GetInpId(this.ElementType.Geometry.Idealisation));
					for (int i = 0; i < SolidMaterialIds.Count; i++)
					{
						if (domain == SolidMaterialIds[i])
							sb.AppendFormat(" {0}", i + 1);
					}
					sb.AppendLine("");
				}
			}
			#endregion SolidEnum in Fiber Raster
			#region SolidFibers
			else
			{
				// In fiber form the BARS count covers both the enabled solid fibers and the
				// enabled reinforcement bars written below.
				sb.FormatInvariantAppendLine($"   BARS NUMBER { bars.Count + solids.Count } ");

				if (solids.Count > 0)
				{
					sb.AppendLine($"      SOLID");

					// The first pass finds the longest G4 string of each column, so the second
					// pass can pad every fiber line to the same column widths.
					int maxAreaStLength = 0;
					int maxSCoordLength = 0;
					int maxTCoordLength = 0;

					foreach (BeamCell cell in solids)
					{
						int areaStLength = UnitsConverter.ConvertToInp("AREA", cell.AreaST).ToInvariantString("G4").Length;
						int sCoordLength = UnitsConverter.ConvertToInp("LENGTH", cell.CoordS).ToInvariantString("G4").Length;
						int tCoordLength = UnitsConverter.ConvertToInp("LENGTH", cell.CoordT).ToInvariantString("G4").Length;

						maxAreaStLength = areaStLength > maxAreaStLength ? areaStLength : maxAreaStLength;
						maxSCoordLength = sCoordLength > maxSCoordLength ? sCoordLength : maxSCoordLength;
						maxTCoordLength = tCoordLength > maxTCoordLength ? tCoordLength : maxTCoordLength;
					}

					foreach (BeamCell cell in solids)
					{
					    string areaStString = UnitsConverter.ConvertToInp("AREA", cell.AreaST).ToInvariantString("G4").PadRight(maxAreaStLength);
						
						string sCoordString = UnitsConverter.ConvertToInp("LENGTH", cell.CoordS).ToInvariantString("G4").PadRight(maxSCoordLength);
					    // A non-negative value gets a leading space and loses its last character,
					    // keeping the width at the maximum while lining it up with negative values
					    // that start with "-".
					    sCoordString = cell.CoordS >= 0 ? " " + sCoordString.Substring(0, sCoordString.Length - 1) : sCoordString;

						string tCoordString = UnitsConverter.ConvertToInp("LENGTH", cell.CoordT).ToInvariantString("G4").PadRight(maxTCoordLength);
						tCoordString = cell.CoordT >= 0 ? " " + tCoordString.Substring(0, tCoordString.Length - 1) : tCoordString;
						
						// Fiber material ids use the idealisation of each cell's own geometry; the
						// raster branch uses the element type's geometry instead.
						sb.FormatInvariantAppendLine("         MATERIAL {0} ST_AREA {1} S_COORD {2} T_COORD {3} IGNORE_REF_HEIGHT IGNORE_REF_WIDTH",
							cell.Material.GetInpId(cell.Geometry.Idealisation),
							areaStString,
							sCoordString,
							tCoordString);
					}
				}
			}
			#endregion SolidFibers

			#region REBars
			// Bars are written only when at least one is enabled. In raster form they carry their
			// own BARS NUMBER line; in fiber form they were already counted in the earlier BARS
			// NUMBER line.
			if (bars.Count > 0)
			{
				if (IsFiberRaster)
				{
					sb.AppendLine($"   REINFORCEMENT");
					sb.FormatInvariantAppendLine($"      BARS    NUMBER {bars.Count} ");

					foreach (BeamCell bar in bars) 
					{
						string sCoordDivisor, tCoordDivisor;
						// A positive coordinate gets one extra space to line up with negative
						// ones; zero and negative values get none.
						sCoordDivisor = (bar.CoordS <= 0) ? "" : " ";
						tCoordDivisor = (bar.CoordT <= 0) ? "" : " ";

						sb.FormatInvariantAppendLine("         MATERIAL {0} ST_AREA {1} S_COORD {2}{3} T_COORD {4}{5} // {6}",
							bar.Material.GetInpId(IdealisationType.ONE_D), bar.AreaST, sCoordDivisor, bar.CoordS, tCoordDivisor, bar.CoordT, bar.Material.Name);
					}
				}
				else
				{
					sb.AppendLine($"      REINFORCEMENT");
					foreach (BeamCell bar in bars)
					{
						string sCoordDivisor, tCoordDivisor;
						sCoordDivisor = (bar.CoordS <= 0) ? "" : " ";
						tCoordDivisor = (bar.CoordT <= 0) ? "" : " ";

						sb.FormatInvariantAppendLine("         MATERIAL {0} ST_AREA {1} S_COORD {2}{3} T_COORD {4}{5} // {6}",
							bar.Material.GetInpId(IdealisationType.ONE_D), bar.AreaST, sCoordDivisor, bar.CoordS, tCoordDivisor, bar.CoordT, bar.Material.Name);
					}

				}
			}
			#endregion REBars
			#region Common

			// A 1D beam writes its section sizes, with the CS_ISO pair only outside raster form,
			// and takes its VT direction from v3 with the F format. REVERSE_R is added when
			// paramsSwitch is set.
			if (this is GeometryBeam1D)
			{
				if (!this.IsFiberRaster)
				{
					sb.FormatInvariantAppendLine("   CS_ISO_WIDTH {0} ", this.ReferenceWidth);
					sb.FormatInvariantAppendLine("   CS_ISO_HEIGHT {0} ", this.ReferenceHeight);
				}
				sb.FormatInvariantAppendLine("   REF_WIDTH {0} ", this.ReferenceWidth);
				sb.FormatInvariantAppendLine("   REF_HEIGHT {0} ", this.ReferenceHeight);
				
				sb.FormatInvariantAppendLine("   CS_WIDTH_EQN \"{0}\"", this.ReferenceWidth);
				sb.FormatInvariantAppendLine("   CS_HEIGHT_EQN \"{0}\"", this.ReferenceHeight);

				sb.FormatInvariantAppendLine("   VT_X_EQN \"{0:F}\"", v3.X);
				sb.FormatInvariantAppendLine("   VT_Y_EQN \"{0:F}\"", v3.Y);
				sb.FormatInvariantAppendLine("   VT_Z_EQN \"{0:F}\"", v3.Z);

				if(paramsSwitch)
					sb.AppendLine($"   REVERSE_R");

			}
			else if (this is GeometryBeam3D)
			{
				sb.FormatInvariantAppendLine("   REF_WIDTH {0} ", this.ReferenceWidth);
				sb.FormatInvariantAppendLine("   REF_HEIGHT {0} ", this.ReferenceHeight);

				// For a 3D beam, paramsSwitch chooses between naming the top and bottom R-edge
				// node selections and giving explicit detection vectors from v1 and v3.
				if (paramsSwitch)
				{
					sb.FormatAppendLine("   R_EDGE_TOP_FRONT_NODES_SELECTION \"{0}\"", selectionNameRT);
					sb.FormatAppendLine("   R_EDGE_BOT_FRONT_NODES_SELECTION \"{0}\"", selectionNameRB);
				}
				else
				{
					sb.FormatInvariantAppendLine("   DETECT_AXIS DETECT_AXIS_VECTOR {0} {1} {2}", v1.X, v1.Y, v1.Z);
					sb.FormatInvariantAppendLine("   DETECT_HEIGHT DETECT_HEIGHT_VECTOR {0} {1} {2}", v3.X, v3.Y, v3.Z);
				}

			}

			// Written for every beam type, just before the terminating ";".
			sb.FormatInvariantAppendLine("   NUMBER_OF_IPS_IN_R {0} ", NumberOfIPsInR);
			sb.AppendLine("   ;");
			#endregion Common

			return sb.ToString();
		}

		/// <summary>
		/// Builds an empty grid in which every material id is 0, with equal rows and columns and no
		/// user-edited flags. For example, rows 4 and height 0.8 give four heights of 0.2. The unit
		/// is set first, and the width and height setters run before the counts change, so in
		/// raster form they may act on the old lists, which are then replaced.
		/// </summary>
		public void SetupEmptySolidGrid(int rows, int columns, double height, double width, string unit)
		{
			this.ReferenceUnit = unit;
			this.ReferenceWidth = width;
			this.ReferenceHeight = height;

			this.SolidHeightsNumber = rows;
			this.SolidWidthsNumber = columns;

			// Material ids are reset before the heights and widths, giving rows times columns zero
			// entries.
			this.SolidMaterialIds.Clear();

			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					this.SolidMaterialIds.Add(0);
				}
			}

			this.SolidHeights.Clear();
			this.SolidHeightsUserEdited.Clear();

			double heightSplitted = height / rows;
			for (int row = 0; row < rows; row++)
			{
				this.SolidHeightsUserEdited.Add(false);
				this.SolidHeights.Add(heightSplitted);
			}

			this.SolidWidths.Clear();
			this.SolidWidthsUserEdited.Clear();

			double widthSplitted = width / columns;
			for (int row = 0; row < columns; row++)
			{
				this.SolidWidthsUserEdited.Add(false);
				this.SolidWidths.Add(widthSplitted);
			}
		}

		/// <summary>
		/// First grows the lists by appending 0 and false, or trims entries from the end. It then
		/// shares what the edited rows leave of the height equally among the non-edited rows. For
		/// example, with heights [0.1 edited, x, x] and a height of 0.5, each x becomes 0.2. If the
		/// share is at most 1e-10, the non-edited values are left as they are, so rows appended
		/// here stay at 0.
		/// </summary>
		public void UpdateRows(double referenceHeight)
		{
			referenceHeight = CcMathHelper.ApplyRoundingErrorTolerance(referenceHeight, false);

			int difference = this.SolidHeightsNumber - this.SolidHeights.Count;

			if (difference > 0)
			{
				for (int i = 0; i < difference; i++)
				{
					this.SolidHeights.Add(0);
					this.SolidHeightsUserEdited.Add(false);
				}
			}
			else if (difference < 0)
			{
				// Removes from the end: with 5 heights and a target of 3, index is 4, and the loop
				// removes index 4 and then index 3.
				int index = this.SolidHeights.Count - 1;
				for (int i = 0; i > difference; i--)
				{
					this.SolidHeights.RemoveAt(index + i);
					this.SolidHeightsUserEdited.RemoveAt(index + i);
				}
			}

			// Despite its name, userEditedCount counts the rows that are not user edited, the ones
			// that receive the shared value; userEditedHeights sums the edited rows.
			int userEditedCount = 0;
			double userEditedHeights = 0;
			for (int i = 0; i < this.SolidHeightsNumber; i++)
			{
				if (this.SolidHeightsUserEdited[i])
					userEditedHeights += this.SolidHeights[i];
				else
					userEditedCount++;
			}

			double autoValue = CcMathHelper.ApplyRoundingErrorTolerance((referenceHeight - userEditedHeights) / userEditedCount, false);
			if (autoValue > 1e-10)
			{
				for (int i = 0; i < this.SolidHeightsNumber; i++)
				{
					if (!this.SolidHeightsUserEdited[i])
						this.SolidHeights[i] = autoValue;
				}
			}

			// Notifies listeners of ReferenceHeight, whose raster value is the new sum of the
			// rows.
			this.RaisePropertyChanged(() => ReferenceHeight);
		}

		/// <summary>
		/// Column counterpart of UpdateRows, with the same resize-from-end and sharing rules. The
		/// running sum of edited widths is also rounded after each addition.
		/// </summary>
		public void UpdateColumns(double referenceWidth)
		{
			referenceWidth = CcMathHelper.ApplyRoundingErrorTolerance(referenceWidth, false);

			int difference = this.SolidWidthsNumber - this.SolidWidths.Count;

			if (difference > 0)
			{
				for (int i = 0; i < difference; i++)
				{
					this.SolidWidths.Add(0);
					this.SolidWidthsUserEdited.Add(false);
				}
			}
			else if (difference < 0)
			{
				int index = this.SolidWidths.Count - 1;
				for (int i = 0; i > difference; i--)
				{
					this.SolidWidths.RemoveAt(index + i);
					this.SolidWidthsUserEdited.RemoveAt(index + i);
				}
			}

			int userEditedCount = 0;
			double userEditedWidths = 0;
			for (int i = 0; i < this.SolidWidthsNumber; i++)
			{
				if (this.SolidWidthsUserEdited[i])
				{
					userEditedWidths += this.SolidWidths[i];
					userEditedWidths = CcMathHelper.ApplyRoundingErrorTolerance(userEditedWidths, false);
				}
				else
				{
					userEditedCount++;
				}
			}

			// For example, a width of 0.6 with one edited column of 0.2 and two others gives each
			// of the two 0.2.
			double autoValue = CcMathHelper.ApplyRoundingErrorTolerance((referenceWidth - userEditedWidths) / userEditedCount, false);
			if (autoValue > 1e-10)
			{
				for (int i = 0; i < this.SolidWidthsNumber; i++)
				{
					if (!this.SolidWidthsUserEdited[i])
						this.SolidWidths[i] = autoValue;
				}
			}

			this.RaisePropertyChanged(() => ReferenceWidth);
		}

		/// <summary>
		/// Replaces the list with a new one giving every raster cell the same material id; its
		/// length is the current row count times the column count.
		/// </summary>
		public void FillRasterByMaterial(Material material)
		{
			SolidMaterialIds = new List<int>();
			for (int i = 0; i < SolidHeightsNumber * SolidWidthsNumber; i++)
			{
				SolidMaterialIds.Add(material.Id);
			}
		}

		/// <summary>
		/// Collects the project materials used by the section: raster cell ids above 0 in raster
		/// form, or fiber materials otherwise, plus the bar materials. Disabled cells and bars are
		/// included, and Distinct removes materials found by more than one lookup.
		/// </summary>
		public List<Material> GetAllMaterials()
		{
			List<Material> materials = new List<Material>();

			if (IsFiberRaster)
			{
				// If a lookup fails, none of its materials are added, and the other lookups still
				// run.
				if (FindHelper.TryFindEntities(
					SolidMaterialIds.Where(id => id > 0).Distinct().ToArray(),
					DataCenter.Instance.Materials,
					out var solidEnumMaterials,
					MessageDisplayType.MLCenter))
				{
					materials.AddRange(solidEnumMaterials);
				}
			}
			else
			{
				if (FindHelper.TryFindEntities(
					SolidCell.Where(c => c.Material != null).Select(c => c.Material.Id).Distinct().ToArray(),
					DataCenter.Instance.Materials,
					out var materialsFibers,
					MessageDisplayType.MLCenter))
				{
					materials.AddRange(materialsFibers);
				}
			}

			if (FindHelper.TryFindEntities(
				ReinforcementBars.Where(r => r.Material != null).Select(r => r.Material.Id).Distinct().ToArray(),
				DataCenter.Instance.Materials,
				out var reinforcementMaterials,
				MessageDisplayType.MLCenter))
			{
				materials.AddRange(reinforcementMaterials);
			}

			return materials.Distinct().ToList();
		}

		/// <summary>
		/// A target that is not a GeometryBeam receives only the base properties.
		/// </summary>
		public override void CopyPropertiesTo(ElementGeometry elGeometry)
		{
			base.CopyPropertiesTo(elGeometry);

			if (elGeometry is GeometryBeam)
			{
				GeometryBeam geometry = elGeometry as GeometryBeam;

				// Fields are copied directly so the target's setters do not resize its raster.
				// Cells and bars replace those already in the target's collections.
				geometry._isFiberRaster = this._isFiberRaster;
				geometry._numberOfIPsInR = this._numberOfIPsInR;
				geometry._referenceWidth = this._referenceWidth;
				geometry._referenceHeight = this._referenceHeight;
				geometry.SolidHeights = new List<double>(this.SolidHeights);
				geometry.SolidWidths = new List<double>(this.SolidWidths);
				geometry._localAxisZ = this._localAxisZ;
				geometry.ReduceTau_XY = this.ReduceTau_XY;
				geometry.ReduceTau_XZ = this.ReduceTau_XZ;
				geometry.SolidCell.Clear();
				geometry.ReinforcementBars.Clear();
				foreach(var cell in this.SolidCell)
				{
					geometry.SolidCell.Add(new BeamCell(cell, geometry));
				}
				foreach (var bar in this.ReinforcementBars)
				{
					geometry.ReinforcementBars.Add(new BeamCell(bar, geometry));
				}
				geometry.SolidMaterialIds = new List<int>(this.SolidMaterialIds);
				geometry.SolidHeightsUserEdited = new List<bool>(this.SolidHeightsUserEdited);
				geometry.SolidWidthsUserEdited = new List<bool>(this.SolidWidthsUserEdited);
				geometry.ReferenceUnit = this.ReferenceUnit;
				geometry._solidHeightsNumber = this._solidHeightsNumber;
				geometry._solidWidthsNumber = this._solidWidthsNumber;
			}
		}

		/// <summary>
		/// Base links are resolved first, then each fiber and bar links its own references.
		/// </summary>
		public override void Link()
		{
			base.Link();

			foreach (var cell in SolidCell)
			{
				cell.Link();
			}

			foreach (var bar in ReinforcementBars)
			{
				bar.Link();
			}
		}

		/// <summary>
		/// Same order as Link: base ids first, then each fiber and bar.
		/// </summary>
		public override void UpdateLinkIds()
		{
			base.UpdateLinkIds();

			foreach (var cell in SolidCell)
			{
				cell.UpdateLinkIds();
			}

			foreach (var bar in ReinforcementBars)
			{
				bar.UpdateLinkIds();
			}
		}
	}
}
