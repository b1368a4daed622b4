namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
	/// <summary>
	/// Names of the length units in unitsTable.xml used as defaults of element geometries.
	/// </summary>
	public static class DimensionUnit
	{
		public const string MeterUnitName = "m";
		public const string MilliMeterName = "mm";
	}

	/// <summary>
	/// Names of the pressure units in unitsTable.xml used as defaults of element geometries.
	/// </summary>
	public static class PressureUnit
	{
		public const string MegaPascalName = "MPa";
	}

	/// <summary>
	/// Names of the area units in unitsTable.xml used as defaults of element geometries.
	/// </summary>
	public static class AreaUnit
	{
		public const string MilliMeterSquaredName = "mm^2";
		public const string MeterSquaredName = "m^2";
	}

	/// <summary>
	/// Names of the bond slip stiffness units in unitsTable.xml used as defaults of element geometries.
	/// </summary>
	public static class BondSlipStiffnessUnit
	{
		public const string MPa_mm_Name = "MPa/mm";
	}
}
