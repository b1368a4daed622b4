/*
 * Reads a 2D monitor record and, at the end of Read, turns it into an AmMonitor registered in
 * DataCenter. Read takes the fields in stream order and fills defaults for fields that older
 * versions lack. Add then builds a point monitor from the name, the ch_zad_velicina string, the
 * component string and the location ch_misto. The location is matched to an existing GmPoint or a
 * new one is created, and both strings are mapped by exact comparison. The result location,
 * identification, index, points and values are read but do not reach the monitor.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATMonitor2D : TATBase2D
{
    // Nested Types

    private enum CCCoIdentification
    {
        CCCO_UNKNOWN_IDENTIF,

        CCCO_DEFORMATIONS,

        CCCO_COORDINATES,

        CCCO_CRACK_ATTR,

        CCCO_APPLIED_FORCES,

        CCCO_STRESS,

        CCCO_STRAIN,

        CCCO_REACTIONS,

        CCCO_INTERFACE_STRESS,

        CCCO_INTERFACE_REL_DISP,

        CCCO_INTERFACE_PLAST_DISP,

        CCCO_SPRING_FORCE,

        CCCO_SPRING_DISP,

        CCCO_RESIDUALS,

        CCCO_COMPACT_REACTIONS,

        CCCO_COMPACT_RESIDUALS,

        CCCO_COMPACT_APPLIED_FORCES,

        CCCO_STEP_NUMBER = 101,

        CCCO_ITERATION_NUMBER,

        CCCO_GLOBAL_ERRORS
    }

    private enum CCCoLocationType
    {
        CCCO_UNKNOWN_LOCATION,

        CCCO_NODES,

        CCCO_ELEMENTS,

        CCCO_ELEMENT_INTERNAL_POINTS,

        CCCO_ELEMENT_NODES,

        CCCO_GLOBAL,

        CCCO_LOAD_CASES,

        CCCO_OUTPUT_DATA,

        CCCO_MATERIALS,

        CCCO_GEOMETRIES,

        CCCO_ELEMENT_TYPES,

        CCCO_MACRO_NODES
    }

    private enum TUmisteniMonitoru
    {
        umUzel,

        umUzelPrvku,

        umPrvek,

        umIntegracniBod
    }

    // Fields

    public uint Version;

    private TXYPt ch_misto;

    private TUmisteniMonitoru ch_location;

    private string ch_zad_velicina;

    private string ch_zad_polozka;

    private string ch_vys_velicina;

    private string ch_vys_polozka;

    private string ch_jednotka;

    private CCCoLocationType vys_location;

    private CCCoIdentification vys_identification;

    private int vys_index;

    private TXYPt vys_misto;

    private int vys_um1;

    private int vys_um2;

    private int vys_um3;

    private TFineObjectStream vys_hodnoty;

    private string ch_nazev;

    private double ch_koeficient;

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        // The point is created first and then filled by its own Read; vys_misto is read the same
        // way.
        ch_misto = new TXYPt(0.0, 0.0, 0.0);
        ch_misto.Read(ar);
        ch_location = (TUmisteniMonitoru)ar.ReadInt32();
        ch_zad_velicina = ar.ReadLongString();
        ch_zad_polozka = ar.ReadLongString();
        ch_vys_velicina = ar.ReadLongString();
        ch_vys_polozka = ar.ReadLongString();
        // Version 0 files have no unit string, so an empty string is stored.
        if (Version > 0u)
        {
            ch_jednotka = ar.ReadLongString();
        }
        else
        {
            ch_jednotka = "";
        }

        vys_location = (CCCoLocationType)ar.ReadInt32();
        vys_identification = (CCCoIdentification)ar.ReadInt32();
        vys_index = ar.ReadInt32();
        vys_misto = new TXYPt(0.0, 0.0, 0.0);
        vys_misto.Read(ar);
        vys_um1 = ar.ReadInt32();
        vys_um2 = ar.ReadInt32();
        vys_um3 = ar.ReadInt32();
        vys_hodnoty = new TFineObjectStream();
        vys_hodnoty.Read(ar, true);
        // Before version 2 no name or coefficient is stored. The name is built from the two
        // strings, e.g. "Displacements" and "Component 1" give "Displacements Component 1", and
        // the coefficient is 1.0.
        if (Version > 1u)
        {
            ch_nazev = ar.ReadLongString();
            ch_koeficient = ar.ReadDouble();
        }
        else
        {
            ch_nazev = ch_zad_velicina + " " + ch_zad_polozka;
            ch_koeficient = 1.0;
        }

        // Every Read adds one monitor to DataCenter, so reading the same record twice registers
        // two monitors.
        Add();
        return true;
    }

    /// <summary>
    /// Maps the string by exact, case-sensitive comparison; any other value, including null, falls
    /// back to Displacements.
    /// </summary>
    private OutputDataType GetOutputDataType()
    {
        if (ch_zad_velicina == "Displacements")
        {
            return OutputDataType.Displacements;
        }

        if (ch_zad_velicina == "External_Forces")
        {
            return OutputDataType.ExternalForces;
        }

        if (ch_zad_velicina == "Reactions")
        {
            return OutputDataType.Reactions;
        }

        return OutputDataType.Displacements;
    }

    /// <summary>
    /// Sets at most one component flag by exact match of the item string. Returns true when a flag
    /// was set, false otherwise; Add does not use the result.
    /// </summary>
    private bool SetComponent(AmMonitor monitor)
    {
        if (ch_zad_polozka == "Component 1")
        {
            return monitor.Component1 = true;
        }

        if (ch_zad_polozka == "Component 2")
        {
            return monitor.Component2 = true;
        }

        if (ch_zad_polozka == "Component 3")
        {
            return monitor.Component3 = true;
        }

        return false;
    }

    private GmPoint GetPoint(AmMonitor monitor)
    {
        // Matching uses exact equality on X and Y only, so a coordinate that differs by rounding
        // produces a new point instead of reusing one.
        foreach (GmPoint point in DataCenter.Instance.GmPoints)
        {
            if (point.X == ch_misto.X && point.Y == ch_misto.Y)
            {
                return point;
            }
        }

        // New points lie at Z = 0 and are added to DataCenter before being returned, so later
        // monitors at the same X and Y reuse them.
        var result = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(ch_misto.X, ch_misto.Y, 0.0));
        DataCenter.Instance.GmPoints.Add(result, true);
        return result;
    }

    public bool Add()
    {
        var monitor = new AmMonitor(MonitorSubject.Point);
        monitor.Name = ch_nazev;
        monitor.OutputDataType = GetOutputDataType();
        monitor.NearestElement = NearestElement.Node;
        monitor.NearestElementType = NearestElementType.Solid;
        var point = GetPoint(monitor);
        if (point == null)
        {
            return false;
        }

        monitor.AddGeometrySubject(point, true);
        // The component is set after the point is attached; when no item string matches, no
        // component flag is set.
        SetComponent(monitor);
        DataCenter.Instance.AmMonitors.Add(monitor, true);
        return true;
    }
}
