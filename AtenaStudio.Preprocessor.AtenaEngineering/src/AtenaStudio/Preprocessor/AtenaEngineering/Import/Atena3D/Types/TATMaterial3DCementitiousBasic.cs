/*
 * Reads the basic cementitious concrete record and turns it into a Concrete material. Read
 * consumes, in a fixed order, the inherited blocks, this level's version, the scalar parameters,
 * five function adapters and a generation record. It then reads optional groups whose presence
 * depends on LVersion and substitutes defaults when a group is absent. AddMaterial creates the
 * material, copies the read values into named template parameters and marks it modified. It then
 * passes the material to the inherited AddMaterial, which adds the elastic constants and stores
 * it.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterial3DCementitiousBasic : TATMaterialBasicParam
    {
        protected uint LVersion = 0;

        private double FFt = 0;
        private double FFc = 0;

        private bool FPlaneStrain = false;


        private double FGf = 0.0;
        private double FWd = 0.0;

        private double FEpsCP = 0.0;
        private double FFc0 = 0.0;
        private double FExc = 0.0;
        private double FBeta = 0.0;
        private double FFixed = 0.0;

        private int FNumRadialCracks = 0;

        private bool FSMaxInput = false;
        private double FSMaxValue = 0.0;

        private bool FCtsInput = false;
        private double FCtsValue = 0.0;

        private bool FUnloadingInput = false;
        private double FUnloadingValue = 0.0;

        private double FCompC = 0.0;

        private double FShearFactor = 0.0;
        private bool FAggregateInterlockMCF = false;
        private double FAggregateSize = 0.0;

        private TATMaterialFunctionAdapter FFunctionE = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FFunctionFt = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FFunctionFc = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FFunctionGf = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FFunctionFc0 = new TATMaterialFunctionAdapter();

        private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();

        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Concrete);
            if (mat == null)
            {
                return;
            }

            // The strengths and the fracture energy are multiplied by 1000000, so an FFt of 3.0
            // becomes 3000000. The values set further down are stored as read.
            TATMaterial.SetValue(mat, "Tension strength Ft", FFt * 1000000);
            TATMaterial.SetValue(mat, "Compression strength Fc", FFc * 1000000);
            TATMaterial.SetValue(mat, "Fracture energy Gf", FGf * 1000000);

            TATMaterial.SetValue(mat, "Activate crack spacing", FSMaxInput);
            // Each value's visibility follows its switch: with FSMaxInput false, the crack spacing
            // is stored but hidden.
            TATMaterial.SetValue(mat, "Crack spacing", FSMaxValue, FSMaxInput);

            TATMaterial.SetValue(mat, "Activate tension stiffening", FCtsInput);
            TATMaterial.SetValue(mat, "Tension stiffening", FCtsValue, FCtsInput);

            //shear factor neni v cementitous material
            TATMaterial.SetValue(mat, "Activate shear factor", true);
            // The shear factor switch above is always set true, so this value is always visible.
            // Records older than version 4 supply the default 20.0.
            TATMaterial.SetValue(mat, "Shear factor", FShearFactor);

            TATMaterial.SetValue(mat, "Activate unloading factor", FUnloadingInput);
            TATMaterial.SetValue(mat, "Unloading factor", FUnloadingValue, FUnloadingInput);

            TATMaterial.SetValue(mat, "Critical comp disp Wd", FWd);

            TATMaterial.SetValue(mat, "Plastic strain EPS CP", FEpsCP);
            TATMaterial.SetValue(mat, "Fc reduction", FCompC);
            TATMaterial.SetValue(mat, "Onset of crushing Fc0", FFc0);
            TATMaterial.SetValue(mat, "Excentricity EXC", FExc);
            TATMaterial.SetValue(mat, "Dir of pl flow BETA", FBeta);
            TATMaterial.SetValue(mat, "Fixed crack", FFixed);

            mat.IsModified = true;
            AddMaterial(ID, type, mat);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                //Prior k 4FV0 zapsano uint
            FFt = ar.ReadDouble();                  //+4FV0 Zmenen zapis na 101
            FFc = ar.ReadDouble();                  //+4FV0 101()          
            FPlaneStrain = ar.ReadBoolean();        //+4FV0Zmeneno TBsBool  

            FGf = ar.ReadDouble();                  //+4FV0 101()                

            FWd = ar.ReadDouble();                  //+4FV0 Zmeneno 101 
            FEpsCP = ar.ReadDouble();
            FFc0 = ar.ReadDouble();                 //+4FV0 Zmeneno 101
            FExc = ar.ReadDouble();                 //+4FV0 Zmeneno 101
            FBeta = ar.ReadDouble();                //+4FV0 Zmeneno 101
            FFixed = ar.ReadDouble();               //+4FV0 Zmeneno 101

            FNumRadialCracks = ar.ReadInt32();

            // The five adapters and the generation record are read in sequence, each consuming its
            // own part of the stream. Their order must match the stream layout, or every later
            // value shifts.
            FFunctionE.Read(ar);
            FFunctionFt.Read(ar);
            FFunctionFc.Read(ar);
            FFunctionGf.Read(ar);
            FFunctionFc0.Read(ar);

            GenerateParam.Read(ar);

            // Optional groups are read in stream order, not version order: crack spacing and
            // tension stiffening (version 2+), unloading (5+), Fc reduction (3+), then shear and
            // aggregate (4+). Each missing group gets fixed defaults. Example: a version 3 record
            // reads the spacing, stiffening and Fc reduction, leaves unloading off at 0.0, and
            // defaults the shear factor to 20.0.
            if (LVersion > 1)
            {
                FSMaxInput = ar.ReadBoolean();
                FSMaxValue = ar.ReadDouble();

                FCtsInput = ar.ReadBoolean();
                FCtsValue = ar.ReadDouble();
            }
            else
            {
                FSMaxInput = false;
                FSMaxValue = 0.05;
                FCtsInput = false;
                FCtsValue = 0.4;
            }

            if (LVersion > 4)
            {
                FUnloadingInput = ar.ReadBoolean();
                FUnloadingValue = ar.ReadDouble();
            }
            else
            {
                FUnloadingInput = false;
                FUnloadingValue = 0.0;
            }

            // Records below version 3 get an Fc reduction of 0.8, which AddMaterial stores
            // unchanged.
            if (LVersion > 2)
            {
                FCompC = ar.ReadDouble();
            }
            else
            {
                FCompC = 0.8;
            }

            if (LVersion > 3)
            {
                FShearFactor = ar.ReadDouble();
                // This flag is read with ReadWordBool, unlike the ReadBoolean flags above,
                // matching how it is stored.
                FAggregateInterlockMCF = ar.ReadWordBool();
                FAggregateSize = ar.ReadDouble();
            }
            else
            {
                FShearFactor = 20.0;
                FAggregateInterlockMCF = true;
                FAggregateSize = 0.02;
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + LVersion + "\n";
        }

    }
}
