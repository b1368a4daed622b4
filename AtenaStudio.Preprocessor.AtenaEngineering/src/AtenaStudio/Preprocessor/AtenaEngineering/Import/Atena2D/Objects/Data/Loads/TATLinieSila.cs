/*
 * Reads an Atena 2D line load record and turns it into a force condition on a curve. Read takes
 * the base load header, then the element index, load type, direction code, four doubles and a
 * rotation point in stream order. Add maps the direction code to the active force component and
 * coordinate system, and attaches the force to the curve with Id prvek + 1. For a trapezoid over
 * the whole line, Add also switches on the linear calculator using the curve's end points and the
 * first two values. The force is then registered in AmConditions and in the load case.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using System.Linq;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    class TATLinieSila : TATZatizeni
    {
        public uint Version;
        int prvek;

        enum TTypZatLinie
        {
            tzlSpojiteNaCelou = 0,
            tzlOsamelaSila = 1,
            tzlLichobeznikNaCast = 2,
            tzlLichobeznikNaCelou = 3,
            tzlRuzne = 4
        }

        TTypZatLinie FTyp;
        /// <summary>
        /// Kept as a raw integer. Add handles 0 to 4, 6 and 7; any other value leaves the force
        /// components and coordinate system as the AmLoadForce constructor set them.
        /// </summary>
        int ch_smer;

        double ch_V1;
        double ch_V2;
        double ch_A;
        double ch_D;

        TXYPt ch_natoceni;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            FTyp = (TTypZatLinie)ar.ReadInt32();
            ch_smer = ar.ReadInt32();
            ch_V1 = ar.ReadDouble();
            ch_V2 = ar.ReadDouble();
            ch_A = ar.ReadDouble();
            ch_D = ar.ReadDouble();
            ch_natoceni = new TXYPt();
            ch_natoceni.Read(ar);
            return true;
        }

        public virtual bool Add(int LoadCaseId)
        {
            Settings.ConditionSubject subject = Settings.ConditionSubject.Curve;

            AmLoadCase loadcase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

            AmLoadForce Sila = new AmLoadForce(subject);
            Sila.SetLoadCase(loadcase, false, true);

            // Set only by direction 3. It later picks GlobalLinear instead of LocalLinear for the
            // whole-line trapezoid.
            bool getLineY = false;

            switch (ch_smer)
            {
                // Codes 0 and 1 put ch_V1 on global X or global Y; code 2 puts it on X of the
                // NormalOfLine system.
                case 0:
                    Sila.CoordinateSystem = Settings.BcCoordinateSystem.Global;
                    Sila.ActivateForceX = true;
                    Sila.ActivateForceY = false;
                    Sila.ForceX = ch_V1;
                    break;
                case 1:
                    Sila.CoordinateSystem = Settings.BcCoordinateSystem.Global;
                    Sila.ActivateForceX = false;
                    Sila.ActivateForceY = true;
                    Sila.ForceY = ch_V1;
                    break;
                case 2:
                    Sila.CoordinateSystem = Settings.BcCoordinateSystem.NormalOfLine;
                    Sila.ActivateForceX = true;
                    Sila.ActivateForceY = false;
                    Sila.ForceX = ch_V1;
                    break;
                // Codes 3, 4, 6 and 7 activate only Y with ch_V1 and leave CoordinateSystem unset
                // here. ForceX also receives ch_V1 but stays inactive.
                case 3:
                    getLineY = true;
                    Sila.ActivateForceX = false;
                    Sila.ForceX = ch_V1;
                    Sila.ActivateForceY = true;
                    Sila.ForceY = ch_V1;
                    break;
                case 4:
                case 6:
                case 7:
                    Sila.ActivateForceX = false;
                    Sila.ForceX = ch_V1;
                    Sila.ActivateForceY = true;
                    Sila.ForceY = ch_V1;
                    break;
            }

            // This check runs after the force is configured, so returning false leaves the force
            // out of AmConditions and out of the load case.
            if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count()==0) return false;

            GmCurve item = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();

            Sila.Name = "Line " + item.Id + " Force LC" + LoadCaseId.ToString();
            if (Sila.Name == null) return false;

            if (item != null)
                Sila.AddGeometrySubject(item, true);

            // Only tzlLichobeznikNaCelou gets the linear calculator and uses ch_V2. Every other
            // load type keeps just the settings chosen by the switch.
            if (FTyp == TTypZatLinie.tzlLichobeznikNaCelou)
            {
                if (getLineY)
                {
                    Sila.CoordinateSystem = Settings.BcCoordinateSystem.GlobalLinear;
                }
                else
                {
                    Sila.CoordinateSystem = Settings.BcCoordinateSystem.LocalLinear;
                }

                Sila.ActivateCalculator = true;

                // Point A is the curve's start and point B its end, with Z fixed at 0 for both.
                Sila.AXPoint = item.StartPoint.X;
                Sila.AYPoint = item.StartPoint.Y;
                Sila.AZPoint = 0;

                Sila.BXPoint = item.EndPoint.X;
                Sila.BYPoint = item.EndPoint.Y;
                Sila.BZPoint = 0;

                // ch_V1 goes to A and ch_V2 to B. For example, V1 = 10 and V2 = 20 give 10 at the
                // start point and 20 at the end point.
                Sila.AYValue = ch_V1;
                Sila.BYValue = ch_V2;

            }

            DataCenter.Instance.AmConditions.Add(Sila);

            loadcase.RemoveCondition(Sila, false);
            loadcase.AddCondition(Sila, false);

            return true;
        }
    }
}
