/*
 * Turns a self-weight load record into an AmWeight condition on the given geometry and load case,
 * and reads the record's own version number after the shared attribute fields.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.CodeDom.Compiler;
using System.Linq;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3LoadAttrSelfWeight : TA3LoadAttr
    {

        protected uint LVersion;

        public bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
        {
            AmWeight newWeight = new AmWeight(subjectType);
            // Last() throws when no load case has ImportedId equal to LoadCaseId.
            AmLoadCase loadCase = DataCenter.Instance.AmLoadCases.Where(p => p.ImportedId == LoadCaseId).Last();
            newWeight.SetLoadCase(loadCase, false, true, null);
            // For example, Name "Surface", geometry Id 17 and load case 3 give "Surface 17 Weight
            // LC3".
            newWeight.Name = Name + " " + Geometry.Id.ToString() + " Weight LC" + LoadCaseId.ToString();
            if (newWeight.Name == null)
                return false;

            if (Geometry != null)
                newWeight.AddGeometrySubject(Geometry, true, null);

            // The condition is registered only after its load case and geometry are set.
            DataCenter.Instance.AmConditions.Add(newWeight, true, null);
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() +
                "TATConstructionState :\n" +
                "LVersion = " + LVersion.ToString() + "\n";
        }
    }
}
