/*
 * Holds a named tendon size with its cross-section area and perimeter, each stored in default
 * units together with the unit text it was given in. Lists of sizes come either from an XML file,
 * where each Diameter element must carry Name, Area, AreaUnit, Perimeter and PerimeterUnit
 * attributes, or from a fixed built-in table in millimetres. Conversions to user units, the
 * derived diameter and the display text are computed on every read from the stored values.
 */
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using static AtenaStudio.Preprocessor.Common.UnitsConverter;
using static AtenaStudio.Preprocessor.Messaging.RegularMessages;
using static AtenaStudio.Preprocessor.Helpers.ParserHelper;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
    public class RETendonDiameter {

        #region Methods
        /// <summary>
        /// A missing file gives a warning and an empty list, not null, so callers can check Count.
        /// </summary>
        public static List<RETendonDiameter> DeserializeFrom(string path) {
            var diameterList = new List<RETendonDiameter>();
            if (!File.Exists(path)) {
                MessageCenter.Instance.WarningMessage(string.Format("Tendon diameters file: \"{0}\" was not found.\nThey are used default tendon diameters.", path), null);
                return diameterList;
            }
            try {
                using (FileStream s = File.Open(path, FileMode.Open, FileAccess.Read)) {
                    XDocument document = XDocument.Load(s);
                    if (document != null && document.Root != null) {
                        XAttribute attribute = null;
                        // Only direct children of the root named Diameter are read; any other
                        // elements are ignored.
                        foreach (var element in document.Root.Elements("Diameter")) {
                            attribute = element.Attribute("Name");
                            if (attribute == null) {
                                // A missing attribute is reported and the element is skipped;
                                // later elements are still read.
                                ErrorNotFoundSerializeAttribName("Name", element.Name.LocalName, MessageDisplayType.MLCenter);
                                continue;
                            }
                            var name = attribute.Value;
                            attribute = element.Attribute("Area");
                            if (attribute == null) {
                                ErrorNotFoundSerializeAttribName("Area", element.Name.LocalName, MessageDisplayType.MLCenter);
                                continue;
                            }
                            // An Area that does not parse skips the element without any message,
                            // and so does an unparsable Perimeter below.
                            if (attribute.Value.TryParse(out double area)) {
                                attribute = element.Attribute("AreaUnit");
                                if (attribute == null) {
                                    ErrorNotFoundSerializeAttribName("AreaUnit", element.Name.LocalName, MessageDisplayType.MLCenter);
                                    continue;
                                }
                                var areaUnit = attribute.Value;
                                attribute = element.Attribute("Perimeter");
                                if (attribute == null) {
                                    ErrorNotFoundSerializeAttribName("Perimeter", element.Name.LocalName, MessageDisplayType.MLCenter);
                                    continue;
                                }
                                if (attribute.Value.TryParse(out double perimeter)) {
                                    attribute = element.Attribute("PerimeterUnit");
                                    if (attribute == null) {
                                        ErrorNotFoundSerializeAttribName("PerimeterUnit", element.Name.LocalName, MessageDisplayType.MLCenter);
                                        continue;
                                    }
                                    var perimeterUnit = attribute.Value;
                                    // Only an element with every attribute present and both
                                    // numbers parsed reaches this point.
                                    diameterList.Add(new RETendonDiameter(name, area, areaUnit, perimeter, perimeterUnit));
                                }
                            }
                        }
                    }
                }
            } catch (Exception exc) {
                // Any exception, such as malformed XML or a read failure, is reported, and the
                // list built up to that point is still returned, so it may be partial.
                MessageCenter.Instance.ErrorMessage("Error while reading \"" + path + "\"", exc.Message);
            }
            return diameterList;
        }

        public static List<RETendonDiameter> LoadDefaultDiameters() {
            var dict = new Dictionary<string, Tuple<double, double>>();
            // Item1 is the area in mm² and Item2 the perimeter in mm, matching the units passed
            // when the list is built below.
            dict.Add("12.7", new Tuple<double, double>(93.00, 39.27));
            dict.Add("12.9", new Tuple<double, double>(100.00, 40.53));
            dict.Add("15.3", new Tuple<double, double>(140.00, 48.07));
            dict.Add("15.7", new Tuple<double, double>(150.00, 49.32));

            var retList = new List<RETendonDiameter>();
            foreach (var tcPair in dict) {
                // Each key becomes a name prefixed with Ø, so the key "12.7" gives the name "Ø
                // 12.7".
                retList.Add(new RETendonDiameter(string.Format("Ø {0}", tcPair.Key), tcPair.Value.Item1, "mm²", tcPair.Value.Item2, "mm"));
            }
            return retList;
        }

        public RETendonDiameter(string name, double area, string areaUnit, double perimeter, string perimeterUnit) {
            this.Name = name;
            this.AreaUnit = areaUnit;
            this.PerimeterUnit = perimeterUnit;
            // Area and Perimeter keep values converted to default units, while AreaUnit and
            // PerimeterUnit keep the unit text as given, which the Converted properties hand back
            // to the converter.
            Area = ConvertToDefaultUnits(areaUnit, area);
            Perimeter = ConvertToDefaultUnits(perimeterUnit, perimeter);
        }
        #endregion // Methods


        #region Properties

        public string Name { get; private set; }

        public double Area { get; private set; }

        /// <summary>
        /// Unit of area
        /// </summary>
        public string AreaUnit { get; private set; }

        /// <summary>
        /// Converted area to user defined unit.
        /// </summary>
        public double ConvertedArea {
            // Recomputed from Area on every read rather than stored.
            get { return ConvertToUserUnits(AreaUnit, Area); }
        }

        public double Perimeter { get; private set; }

        /// <summary>
        /// Unit of perimeter
        /// </summary>
        public string PerimeterUnit { get; private set; }

        /// <summary>
        /// Converted perimeter to user defined unit.
        /// </summary>
        public double ConvertedPerimeter {
            get { return ConvertToUserUnits(PerimeterUnit, Perimeter); }
        }

        /// <summary>
        /// Diameter in default input unit
        /// </summary>
        public double Diameter {
            // A circle's perimeter is π times its diameter, so a perimeter of 31.4159 gives a
            // diameter of about 10 in the same default unit.
            get { return Perimeter / Math.PI; }
        }

        /// <summary>
        /// Diameter converted to user defined unit.
        /// </summary>
        public double ConvertedDiameter {
            // Uses the perimeter unit because the diameter is a length in that same unit.
            get { return ConvertToUserUnits(PerimeterUnit, this.Diameter); }
        }

        /// <summary>
        /// Text representation
        /// </summary>
        public string Text {
            get {
                // Two spaces follow the name, and a unit written with ^2 is shown with a
                // superscript, so "mm^2" appears as "mm²".
                return string.Format("{0}  area={1} {2}", Name, ConvertedArea, AreaUnit.Replace("^2", "²"));
            }
        }

        #endregion // Properties
    }
}
