/*
 * Reads material definitions from a binary project stream and turns several of them into
 * application Material objects. TATBaseMaterial.Read reads a record header and derives the
 * material type from the stored identifier. It then hands the rest of the stream to the one reader
 * object that matches that type. For the elastic, cementitious, user cementitious, interface,
 * reinforcement, bilinear steel and spring types it then calls AddMaterial, which copies selected
 * fields onto a new Material and multiplies several of them by 1e6. Each Read calls base.Read
 * first, then reads its own version number, then its fields in a fixed order; version checks read
 * newer fields or fill defaults for older records. GetTreeItem and ToString build inspection
 * views, TCCIDAdmin reads an integer table, and TATBaseData.Add chains three Add calls.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using System;

namespace WelmeTec
{
    internal partial class Program
    {
        /******* READER STRUCTURES *******/
        private partial class TATMaterial3DCementitiousBasic : TATMaterialBasicParam
        {
            /// <summary>
            /// Five function adapters that Read fills in the order E, Ft, Fc, Gf, Fc0, directly
            /// after the last scalar parameter. Each adapter reads its own layout from the stream.
            /// </summary>
            private TATMaterialFunctionAdapter FFunctionE = new TATMaterialFunctionAdapter();
            private TATMaterialFunctionAdapter FFunctionFt = new TATMaterialFunctionAdapter();
            private TATMaterialFunctionAdapter FFunctionFc = new TATMaterialFunctionAdapter();
            private TATMaterialFunctionAdapter FFunctionGf = new TATMaterialFunctionAdapter();
            private TATMaterialFunctionAdapter FFunctionFc0 = new TATMaterialFunctionAdapter();
            /// <summary>
            /// Read right after the five functions, using the TCCGenerMaterialRecord1 layout; the
            /// Drucker-Prager reader uses TCCGenerMaterialRecord2 instead.
            /// </summary>
            private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();

            /// <summary>
            /// Consumes one cementitious record. Everything up to GenerateParam is read
            /// unconditionally. After that the version blocks follow in stream order &gt;1, &gt;4,
            /// &gt;2, &gt;3, not in ascending order, so a version 5 record reads SMax/Cts, then the
            /// unloading pair, then FCompC, then the shear data. Moving any block shifts every read
            /// after it. The method never returns false.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // This version number decides which of the four optional blocks below are read
                // from the stream and which get defaults.
                LVersion = ar.ReadVLI();
                FFt = ar.ReadDouble();
                FFc = ar.ReadDouble();
                FPlaneStrain = ar.ReadBoolean();
                FGf = ar.ReadDouble();
                FWd = ar.ReadDouble();
                FEpsCP = ar.ReadDouble();
                FFc0 = ar.ReadDouble();
                FExc = ar.ReadDouble();
                FBeta = ar.ReadDouble();
                FFixed = ar.ReadDouble();
                FNumRadialCracks = ar.ReadInt32();
                FFunctionE.Read(ar);
                FFunctionFt.Read(ar);
                FFunctionFc.Read(ar);
                FFunctionGf.Read(ar);
                FFunctionFc0.Read(ar);
                GenerateParam.Read(ar);
                // Records of version 0 or 1 lack these four fields; the else branch supplies SMax
                // 0.05 and Cts 0.4 with both input flags off.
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
                // Tested before the version 3 and 4 blocks because the unloading pair sits ahead
                // of them in the stream. Example: LVersion 3 reads the SMax/Cts block, skips this
                // one (flag false, value 0), reads FCompC and falls back to shear factor 20,
                // interlock on and aggregate size 0.02.
                if (LVersion > 4)
                {
                    FUnloadingInput = ar.ReadBoolean();
                    FUnloadingValue = ar.ReadDouble();
                }
                else
                {
                    FUnloadingInput = false;
                    FUnloadingValue = 0;
                }
                // Records up to version 2 get FCompC 0.8 without reading anything.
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
                    // Read with ReadWordBool, unlike the ReadBoolean flags above, so it follows
                    // that method's encoding in the stream.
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
            /// <summary>
            /// In advanced mode builds a node with a fixed header that holds the base node and the
            /// version. Otherwise it returns the base node itself, so the header and version are
            /// dropped. The method is not an override, so a call through a base-typed reference
            /// runs the base method instead.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterial3DCementitiousBasic"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            /// <summary>
            /// Appends a fixed label line and the version to the base text; the label does not name
            /// this class.
            /// </summary>
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }


        /// <summary>
        /// Reader for a user-defined cementitious record. Its tension, compression and shear
        /// behaviour are each stored as a function adapter plus scalar values.
        /// </summary>
        private class TATMaterial3DNonLinCementitious2User : TATMaterialBasicParam
        {
            protected uint LVersion;        // Параметры версии материала 

            // Исходные параметры 
            private double FFt;
            private double FFc;
            private bool FPlaneStrain;
            // Параметры а части растяжения 
            private TATMaterialFunctionAdapter FTensionFunction = new TATMaterialFunctionAdapter();
            private double FTensionCharSize;
            private double FTensionLocalizedStrain;
            // Параметры а части сжатия 
            private TATMaterialFunctionAdapter FCompressionFunction = new TATMaterialFunctionAdapter();
            private double FCompressionCharSize;
            private double FCompressionLocalizedStrain;
            // Параметры сдвига 
            private TATMaterialFunctionAdapter FShearFunction = new TATMaterialFunctionAdapter();
            private double FShearLocalizedStrain;
            // Укрупняемые параметры 
            private TATMaterialFunctionAdapter FTensionCompressionFunction = new TATMaterialFunctionAdapter();
            private double FExc;
            private double FBeta;
            private double FFixed;
            private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();
            // Параметры, отмечаемые для версии 3
            private TATMaterialFunctionAdapter FFcReductionFunction = new TATMaterialFunctionAdapter();
            private TATMaterialFunctionAdapter FShearStrengthFunction = new TATMaterialFunctionAdapter();

            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.ConcreteCC3DNonLinCementitious, "Cementitious2_User");
                base.AddMaterial(ID, type, null);
            }
            /// <summary>
            /// Reads the strengths and the plane-strain flag first. Then come the tension,
            /// compression and shear groups, each a function followed by its scalars. Last come the
            /// combined tension-compression function, FExc, FBeta, FFixed and GenerateParam. Only
            /// version 2 and above append the two extra functions. Older records have no else
            /// branch, so those two adapters keep whatever they already held.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // Read after the base fields and before every other parameter, like in the other
                // readers.
                LVersion = ar.ReadVLI();
                FFt = ar.ReadDouble();
                FFc = ar.ReadDouble();
                FPlaneStrain = ar.ReadBoolean();
                FTensionFunction.Read(ar);
                FTensionCharSize = ar.ReadDouble();
                FTensionLocalizedStrain = ar.ReadDouble();
                FCompressionFunction.Read(ar);
                FCompressionCharSize = ar.ReadDouble();
                FCompressionLocalizedStrain = ar.ReadDouble();
                FShearFunction.Read(ar);
                FShearLocalizedStrain = ar.ReadDouble();
                FTensionCompressionFunction.Read(ar);
                FExc = ar.ReadDouble();
                FBeta = ar.ReadDouble();
                FFixed = ar.ReadDouble();
                GenerateParam.Read(ar);
                if (LVersion > 1)
                {
                    FFcReductionFunction.Read(ar);
                    FShearStrengthFunction.Read(ar);
                }
                return true;
            }
            /// <summary>
            /// Same structure as the cementitious tree node, but the advanced header is the
            /// material's FName rather than a fixed string.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = FName
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + FName + ":\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }


        /// <summary>
        /// Reader for microplane model parameters: K1 to K5, the plane count, the crack band size,
        /// a model type number and two optional arrays of advanced parameters.
        /// </summary>
        private class TATMaterialMicroplane4 : TATMaterialBasicParam
        {
            protected uint LVersion;        // Параметры версии материала 

            // Исходные параметры микроплоскостной модели M4 
            private double FK1;             // Первый параметр Базантовской модели 
            private double FK2;             // Второй параметр Базантовской модели 
            private double FK3;             // Третий параметр модели 
            private double FK4;             // Четвертый параметр модели 
            /// <summary>
            /// Read as an Int32 and cast without a range check, so a stored value outside 1 to 4
            /// becomes an unnamed enum value.
            /// </summary>
            private TCCMaterialMicroplane4NumOfPlanes FNumOfPlanes; // Число плоскостей
            private double FCrackBandSize;  // Ширина полосы локализации поражений
            // Параметры модели, предназначенные для дополнения модели
            private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();
            private int FTypeNumber;        // Модификация модели одноосных законов
            private enum TCCMaterialMicroplane4NumOfPlanes
            {
                ccmm4np_21 = 1,
                ccmm4np_28 = 2,
                ccmm4np_37 = 3,
                ccmm4np_61 = 4
            }
            private bool FAdvancedInput;    // Признак задания дополнительных параметров
            /// <summary>
            /// These two bounds drive the advanced-parameter loops in Read. Each must not exceed
            /// the length of its array (21 and 20), or Read throws IndexOutOfRangeException.
            /// </summary>
            private int CI_MicroplaneM4_AdvancedParam_Max = 21; // Число дополнительных параметров
            private int CI_MicroplaneM7_AdvancedParam_Max = 20; // without k5
            private double[] FAdvancedParamM4 = new double[21];   // Расширенная информация для модели M4 - до 21 параметра
            private double[] FAdvancedParamM7 = new double[20];   // Расширенная информация для модели M7 - до 20 параметров
            private double FK5;            // Параметр, связанный со сдвигом

            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.ConcreteCC3DNonLinCementitious, "");
                base.AddMaterial(ID, type, null);
            }
            /// <summary>
            /// After GenerateParam the stream holds the type number (v&gt;3), then the advanced
            /// flag plus 21 M4 values (v&gt;1), then 20 M7 values (v&gt;3), then K5 (v&gt;2).
            /// Example: LVersion 3 sets FTypeNumber to 4 without reading, reads the flag and 21
            /// doubles, skips the M7 array and reads FK5. LVersion 1 reads none of these and sets
            /// the flag false, the type to 4 and K5 to 0.0001.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FK1 = ar.ReadDouble();
                FK2 = ar.ReadDouble();
                FK3 = ar.ReadDouble();
                FK4 = ar.ReadDouble();
                FNumOfPlanes = (TCCMaterialMicroplane4NumOfPlanes)ar.ReadInt32();
                FCrackBandSize = ar.ReadDouble();

                GenerateParam.Read(ar);
                // The type number sits ahead of the advanced flag in the stream, so this test
                // cannot be merged with the equal M7 test further down.
                if (LVersion > 3)
                {
                    FTypeNumber = ar.ReadInt32();
                }
                else
                {
                    FTypeNumber = 4;
                }
                if (LVersion > 1)
                {
                    FAdvancedInput = ar.ReadBoolean();
                    for (int i = 0; i < CI_MicroplaneM4_AdvancedParam_Max; i++)
                    {
                        FAdvancedParamM4[i] = ar.ReadDouble();
                    }
                }
                else
                {
                    // Only the flag is reset here; the M4 array keeps its earlier contents, which
                    // are zeros on a fresh object.
                    FAdvancedInput = false;
                }
                if (LVersion > 3)
                {
                    for (int i = 0; i < CI_MicroplaneM7_AdvancedParam_Max; i++)
                    {
                        FAdvancedParamM7[i] = ar.ReadDouble();
                    }
                }
                if (LVersion > 2)
                {
                    FK5 = ar.ReadDouble();
                }
                else
                {
                    FK5 = 0.0001;
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = FName
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + FName + ":\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }


        /// <summary>
        /// Reader for Drucker-Prager plasticity parameters. It has no version-dependent fields, so
        /// every record version is read with the same layout.
        /// </summary>
        private class TATMaterial3DDruckerPragerPlasticity : TATMaterialBasicParam
        {
            protected uint LVersion;        // Параметры версии материала 
            // Исходные параметры 
            private double FAlpha_DP;
            private double FK_DP;
            private bool FPlaneStrain;
            private double FWd;
            private double FBeta;
            /// <summary>
            /// Uses TCCGenerMaterialRecord2, so its Read consumes that record type's layout rather
            /// than the Record1 layout of the cementitious readers.
            /// </summary>
            private TCCGenerMaterialRecord2 GenerateParam = new TCCGenerMaterialRecord2();

            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.ConcreteCC3DNonLinCementitious, "");
                base.AddMaterial(ID, type, null);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FAlpha_DP = ar.ReadDouble();
                FK_DP = ar.ReadDouble();
                FPlaneStrain = ar.ReadBoolean();
                FWd = ar.ReadDouble();
                FBeta = ar.ReadDouble();
                GenerateParam.Read(ar);
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = FName
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + FName + ":\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }


        /// <summary>
        /// Derives from TATMaterial rather than TATMaterialBasicParam, so base.Read consumes only
        /// the TATMaterial part before the interface fields.
        /// </summary>
        private class TATMaterialInterface : TATMaterial
        {
            protected uint LVersion;        // Параметры версии материала 
            // Параметры материала интерфейса
            private double FKnn;            // Нормальная жесткость 
            private double FKtt;
            private double FFt;
            private double FCohesion;       // Степень сцепления 
            private double FFriction;       // Коэффициент трения 
            private double FKnn_min;           // Минимальная нормальная жесткость
            private double FKtt_min;           // Минимальная тангенциальная жесткость
            private bool FUserSoftHardInput;  // Признак пользовательского задания разупрочнения
            private TATMaterialFunctionAdapter FFunctionTensionSoftHard = new TATMaterialFunctionAdapter();  // Функция разупрочнения от параметра разрыва нормальных связей
            private TATMaterialFunctionAdapter FFunctionCohesionSoftHard = new TATMaterialFunctionAdapter();  // Функция разупрочнения от параметра разрыва тангенциальных связей

            /// <summary>
            /// Creates an InterfaceMaterial and copies the read values onto named properties. The
            /// stiffnesses, minimum stiffnesses, cohesion and Ft are multiplied by 1e6, while
            /// friction and the user flag go across unchanged. Example: FKnn 2.0 becomes 2.0e6. If
            /// CreateMaterial returns null, no value is set and the base registration is skipped.
            /// </summary>
            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.InterfaceMaterial, "");
                if (material == null) return;
                SetValue(material, "Material_Prototype", "CC3DInterface", true, true);
                SetValue(material, "Normal stiffness K NN", FKnn * 1e6, true, true);
                SetValue(material, "Tangential stiffness K TT", FKtt * 1e6, true, true);
                SetValue(material, "Cohesion", FCohesion * 1e6, true, true);
                SetValue(material, "Friction coeficient", FFriction, true, true);
                SetValue(material, "Tension strength Ft", FFt * 1e6, true, true);
                SetValue(material, "User defined softening hardening", FUserSoftHardInput, true, true);
                SetValue(material, "Min norm stiff K NN MIN", FKnn_min * 1e6, true, true);
                SetValue(material, "Min tang stiff K TT MIN", FKtt_min * 1e6, true, true);
                material.IsModified = true;
                // The filled Material is handed on together with the ID and the type string, after
                // IsModified is set.
                base.AddMaterial(ID, type, material);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FKnn = ar.ReadDouble();
                FKtt = ar.ReadDouble();
                FFt = ar.ReadDouble();
                FCohesion = ar.ReadDouble();
                FFriction = ar.ReadDouble();
                FKnn_min = ar.ReadDouble();
                FKtt_min = ar.ReadDouble();
                // Version 1 records end after FKtt_min. Newer ones carry the flag and then the
                // tension and cohesion softening functions, in that order. For version 1 only the
                // flag is reset, and the two adapters keep their earlier contents.
                if (LVersion > 1)
                {
                    FUserSoftHardInput = ar.ReadBoolean();
                    FFunctionTensionSoftHard.Read(ar);
                    FFunctionCohesionSoftHard.Read(ar);
                }
                else
                {
                    FUserSoftHardInput = false;
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = FName
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + FName + ":\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }

        /// <summary>
        /// Reinforcement reader; its version number is stored in the field bg and read from the
        /// stream after the base fields.
        /// </summary>
        private class TATMaterialReinforcement : TATMaterialBasicParam
        {
            protected uint bg;
            private TCCMaterialReinforcementType FMaterialReinforcementType;    // Тип используемого материала из перечня указанных шести
            private TATMaterialFunctionAdapter FFunctionEStrain = new TATMaterialFunctionAdapter();        // Функция для диаграммы "напряжения-деформации"
            private double FSigmaY;         // Предел текучести арматуры в двуслойных материалах
            private double FSigmaT;         // Параметр перегиба для двуслойных и параметр горизонтального участка для параболического слоя для
                                            // трехслойных диаграмм.
            private double FEpsLim;         // Предельная деформация для двуслойных и трехслойных материалов
            private bool FActiveInCompression;// Признак активности арматуры при работе в сжатие

            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.Reinforcement, "");
                base.AddMaterial(ID, type, material);
            }
            /// <summary>
            /// When bg is below 2 the record ends after FEpsLim and the bar counts as active in
            /// compression. Otherwise a flag read with ReadWordBool follows. Example: bg 1 gives
            /// true without reading, bg 2 reads the flag.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                bg = ar.ReadVLI();
                // Cast from Int32 without checking against the four enum members.
                FMaterialReinforcementType = (TCCMaterialReinforcementType)ar.ReadInt32();
                FFunctionEStrain.Read(ar);
                FSigmaY = ar.ReadDouble();
                FSigmaT = ar.ReadDouble();
                FEpsLim = ar.ReadDouble();
                if (bg < 2)
                {
                    FActiveInCompression = true;
                }
                else
                {
                    FActiveInCompression = ar.ReadWordBool();
                }
                return true;
            }
            /// <summary>
            /// Shows the bg value under the label "LVersion" in advanced mode.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterialReinforcement"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", bg));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + bg.ToString() + "\n";
                return LStr;
            }
            private enum TCCMaterialReinforcementType
            {
                ccmrt_Linear = 1,
                ccmrt_BiLinear = 2,
                ccmrt_Multilinear = 3,
                ccmrt_BilinearHardening = 4
            }
        }


        /// <summary>
        /// Extends the reinforcement reader. Its record is a complete reinforcement record followed
        /// by its own version and three cyclic parameters.
        /// </summary>
        private class TATMaterialCyclingReinforcement : TATMaterialReinforcement
        {
            protected uint LVersion;        // Параметры версии материала 
            private double FBauschingerR;   // Параметр нелинейности кривой Бауштингера
            private double FMenegottoPintoC1;  // Параметр скорости изменения радиуса кривизны диаграммы МенеготтоПинто
            private double FMenegottoPintoC2;  // Параметр, определяющий сдвиг начала координат диаграммы Менеготто-Пинто при цикле разгрузки
            /// <summary>
            /// base.Read consumes everything the reinforcement reader does, including bg and the
            /// compression flag, so these four values must follow that in the stream.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FBauschingerR = ar.ReadDouble();
                FMenegottoPintoC1 = ar.ReadDouble();
                FMenegottoPintoC2 = ar.ReadDouble();
                return true;
            }

            /// <summary>
            /// Declared new, so it hides the base method; which one runs depends on the static type
            /// of the reference. In advanced mode the child node comes from the reinforcement
            /// GetTreeItem, so the tree shows two versions: bg inside the child and LVersion here.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterialReinforcement"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            /// <summary>
            /// The base text already ends with the reinforcement version line, so the output has
            /// two "LVersion =" lines, with bg first.
            /// </summary>
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }


        /// <summary>
        /// Reader for a slip-stress bond record; like the interface reader it derives from
        /// TATMaterial.
        /// </summary>
        private class TATMaterialReinforcementBond : TATMaterial
        {
            protected uint LVersion;        // Параметры версии материала 
            private TATMaterialFunctionAdapter FFunctionSlipStress = new TATMaterialFunctionAdapter();   // Функция зависимости "смещениенапряжение"
                                                                           // Параметры, предназначенные для дополнения для новой модели 
            private bool FMemoryBondInput;    // Признак задания дополнительных параметров
            private double FFrictionUnloadCoeffValue; // Коэффициент трения при разгрузке
            private TCCGenerMaterialRecord3 GenerateParam = new TCCGenerMaterialRecord3();

            /// <summary>
            /// Reads the slip-stress function and a TCCGenerMaterialRecord3, then, for version 2
            /// and above, the memory-bond flag and the friction unload coefficient. Version 1 gets
            /// false and 0 for those.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FFunctionSlipStress.Read(ar);
                GenerateParam.Read(ar);
                if (LVersion > 1)
                {
                    FMemoryBondInput = ar.ReadBoolean();
                    FFrictionUnloadCoeffValue = ar.ReadDouble();
                }
                else
                {
                    FMemoryBondInput = false;
                    FFrictionUnloadCoeffValue = 0;
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterialReinforcement"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }

        /// <summary>
        /// Reader for a von Mises steel with a bilinear law and optional cyclic parameters.
        /// </summary>
        private class TATMaterial3DBilinearSteelVonMises : TATMaterialBasicParam
        {
            protected uint LVersion;
            private double FYield;              // Предел текучести
            private double FHardening;          // Модуль упрочнения 
            private bool FBauschingerInput;     // Признак учета цикличности при расчете
            private double FBauschingerR;       // Параметры 
            private double FBauschingerK1;
            private double FBauschingerK2;

            /// <summary>
            /// Creates a Steel Material and returns without registering it if CreateMaterial gives
            /// null. Yield, hardening and K1 are multiplied by 1e6, while R and K2 are copied
            /// unchanged. Example: a version 1 record gets K1 74000 from Read, which is stored as
            /// 7.4e10.
            /// </summary>
            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.Steel, "");
                if (material == null) return;
                SetValue(material, "Yield strength Ys", FYield * 1e6, true, true);
                SetValue(material, "Hardening modulus Hm", FHardening * 1e6, true, true);
                SetValue(material, "Activate cyclic params", FBauschingerInput, true, true);
                SetValue(material, "R", FBauschingerR, true, true);
                SetValue(material, "K1", FBauschingerK1 * 1e6, true, true);
                SetValue(material, "K2", FBauschingerK2, true, true);
                base.AddMaterial(ID, type, material);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FYield = ar.ReadDouble();
                FHardening = ar.ReadDouble();
                // Version 1 records stop after FHardening. They get cyclic input off with R 0.7,
                // K1 74000 and K2 1000.
                if (LVersion > 1)
                {
                    FBauschingerInput = ar.ReadBoolean();
                    FBauschingerR = ar.ReadDouble();
                    FBauschingerK1 = ar.ReadDouble();
                    FBauschingerK2 = ar.ReadDouble();
                }
                else
                {
                    FBauschingerInput = false;
                    FBauschingerR = 0.7;
                    FBauschingerK1 = 74000;
                    FBauschingerK2 = 1000;
                }
                return true;
            }

            /// <summary>
            /// Declared new, so it hides the base method: a call through a TATMaterialBasicParam
            /// reference runs the base version.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterialReinforcement"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }

        /// <summary>
        /// Reader for a spring material: a spring type, a force-length function and a linear
        /// stiffness.
        /// </summary>
        private class TATMaterialSpring : TATMaterial
        {
            protected uint LVersion;        // Параметры версии материала 
            private TCCMaterialSpringType FMaterialSpringType;  // Тип пружины
            private TATMaterialFunctionAdapter FFunctionForceLength = new TATMaterialFunctionAdapter();   // Функция зависимости "сила - смещение"  
            private double FK;             // Жесткость линейного участка пружины 

            /// <summary>
            /// Sets Initial stiffness K to FK multiplied by 1e6 (FK 0.5 gives 5e5). It returns
            /// early, without registering anything, when CreateMaterial gives null.
            /// </summary>
            public void AddMaterial(int ID, string type)
            {
                Material material = CreateMaterial(ID, MaterialType.ExtPinSpring, "");
                if (material == null) return;
                SetValue(material, "Initial stiffness K", FK * 1e6, true, true);
                base.AddMaterial(ID, type, material);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                // Cast from Int32 without checking against the two enum members.
                FMaterialSpringType = (TCCMaterialSpringType)ar.ReadInt32();
                FFunctionForceLength.Read(ar);
                FK = ar.ReadDouble();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterialReinforcement"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    treeItem = base.GetTreeItem(advanced);
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
            private enum TCCMaterialSpringType
            {
                ccmst_Elastic = 1,
                ccmst_NonLinear = 2
            }
        }


        /// <summary>
        /// Wrapper for one material record. It holds one reader per material type, and Read fills
        /// only the reader that matches the type derived from MaterialID.
        /// </summary>
        private class TATBaseMaterial : TATBase
        {
            protected uint LVersion;        // Параметры версии материала 
            /// <summary>
            /// Read from the stream; the material type is derived from it rather than stored as its
            /// own field.
            /// </summary>
            private TGUID MaterialID = new TGUID("");      // Идентификатор материала 
            private TATMaterialType Type;                  // Тип материала 

            // Данные по типам материалов
            private TATMaterialBasicParam FElastIsotropic = new TATMaterialBasicParam();    // Изотропный упругий материал 
            private TATMaterial3DCementitiousBasic F3DNonLinCementitious2 = new TATMaterial3DCementitiousBasic();   // Цементоподобный материал - базовая модель
            private TATMaterial3DCementitiousBasic F3DVariableNonLinCementitious = new TATMaterial3DCementitiousBasic();    // Цементоподобный материал - переменная модель
            private TATMaterial3DNonLinCementitious2User F3DNonLinCementitious2User = new TATMaterial3DNonLinCementitious2User();  // Цементоподобный материал - пользовательская модель 2
            private TATMaterialMicroplane4 FMicroplane4 = new TATMaterialMicroplane4();   // Материал микроплоскостной моедли Базанта МЗ,4,7 
            private TATMaterial3DDruckerPragerPlasticity F3DDruckerPragerPlasticity = new TATMaterial3DDruckerPragerPlasticity(); // Материал - модель пластичности Друкера-Прагера
            private TATMaterialInterface FInterface = new TATMaterialInterface(); // Материал интерфейса
            private TATMaterialReinforcement FReinforcement = new TATMaterialReinforcement();   // Материал арматуры
            private TATMaterialCyclingReinforcement FCyclingReinforcement = new TATMaterialCyclingReinforcement();  // Материал циклической арматуры
            private TATMaterialReinforcementBond FReinforcementBond = new TATMaterialReinforcementBond();    // Материал сцепления арматура-бетон
            private TATMaterial3DBilinearSteelVonMises F3DBilinearSteelVonMises = new TATMaterial3DBilinearSteelVonMises(); // Материал пластичности Мизеса с билинейной диаграммой зависимости "напряжения-деформации"
            private TATMaterialSpring FMaterialSpring = new TATMaterialSpring();    // Материал: пружина

            // Индексация библиотеки
            private long pos;   // дополнительные параметры
            private long Size;
            /// <summary>
            /// Reads in this order: base fields, version, material identifier, the 64-bit Size,
            /// then the type-specific record. A type with no case reads nothing past Size and is
            /// not registered. The Microplane4, Drucker-Prager, cycling reinforcement and bond
            /// types are read but not registered. Registration uses the inherited FNumber as the
            /// ID, with a fixed type string for each case.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                MaterialID.Read(ar);
                Type = MaterialID.GetMaterialType();
                // Taken just before Size is read, so it locates Size. It needs
                // fineDataFileHeaderOld and its block table loaded, and the subtraction assumes
                // both positions share one origin.
                pos = ar.BaseStream.Position - fineDataFileHeaderOld.Blocks
                    .GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
                Size = ar.ReadInt64();
                switch (Type) // Чтение материальных параметров
                {
                    // The Material is created here as Concrete3 and passed to the three-argument
                    // AddMaterial of TATMaterialBasicParam.
                    case TATMaterialType.atmt_3DElastIsotropic:
                        FElastIsotropic.Read(ar);
                        Material material = FElastIsotropic.CreateMaterial(FNumber, MaterialType.Concrete3, "");
                        FElastIsotropic.AddMaterial(FNumber, "Elastic", material);
                        break;

                    case TATMaterialType.atmt_3DNonLinCementitious2:
                        F3DNonLinCementitious2.Read(ar);
                        F3DNonLinCementitious2.AddMaterial(FNumber, "CC3DNonLinCementitious2");
                        break;

                    // The variable cementitious type uses its own instance of the basic
                    // cementitious reader and registers with the same type string as the case
                    // above.
                    case TATMaterialType.atmt_3DVariableNonLinCementitious:
                        F3DVariableNonLinCementitious.Read(ar);
                        F3DVariableNonLinCementitious.AddMaterial(FNumber, "CC3DNonLinCementitious2");
                        break;

                    case TATMaterialType.atmt_3DNonLinCementitious2User:
                        F3DNonLinCementitious2User.Read(ar);
                        F3DNonLinCementitious2User.AddMaterial(FNumber, "Cementitious2_User");
                        break;

                    case TATMaterialType.atmt_Microplane4:
                        FMicroplane4.Read(ar);
                        break;

                    case TATMaterialType.atmt_3DDruckerPragerPlasticity:
                        F3DDruckerPragerPlasticity.Read(ar);
                        break;

                    case TATMaterialType.atmt_3DInterface:
                        FInterface.Read(ar);
                        FInterface.AddMaterial(FNumber, "Interface");
                        break;

                    case TATMaterialType.atmt_Reinforcement:
                        FReinforcement.Read(ar);
                        FReinforcement.AddMaterial(FNumber, "Reinforcement");
                        break;

                    case TATMaterialType.atmt_CyclingReinforcement:
                        FCyclingReinforcement.Read(ar);
                        break;

                    case TATMaterialType.atmt_ReinforcementBond:
                        FReinforcementBond.Read(ar);
                        break;

                    case TATMaterialType.atmt_3DBilinearSteelVonMises:
                        F3DBilinearSteelVonMises.Read(ar);
                        F3DBilinearSteelVonMises.AddMaterial(FNumber, "Steel");
                        break;

                    case TATMaterialType.atmt_Spring:
                        FMaterialSpring.Read(ar);
                        FMaterialSpring.AddMaterial(FNumber, "Spring");
                        break;
                    default:
                        break;
                }
                return true;
            }
            /// <summary>
            /// Advanced mode adds the base node, version, identifier, pos and Size. Type is always
            /// added, recomputed from MaterialID. A child node with the parameters is added for
            /// five types only; the other types show none.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TATMaterial"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    treeItem.Items.Add(MaterialID.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("pos", pos));
                    treeItem.Items.Add(GetTreeViewValue("Size", Size));
                }
                treeItem.Items.Add(GetTreeViewValue("Type", MaterialID.GetMaterialType()));
                switch (Type)
                {
                    case TATMaterialType.atmt_3DElastIsotropic:
                        treeItem.Items.Add(FElastIsotropic.GetTreeItem(advanced));
                        break;
                    case TATMaterialType.atmt_3DNonLinCementitious2:
                        treeItem.Items.Add(F3DNonLinCementitious2.GetTreeItem(advanced));
                        break;
                    case TATMaterialType.atmt_3DVariableNonLinCementitious:
                        treeItem.Items.Add(F3DVariableNonLinCementitious.GetTreeItem(advanced));
                        break;
                    case TATMaterialType.atmt_3DNonLinCementitious2User:
                        treeItem.Items.Add(F3DNonLinCementitious2User.GetTreeItem(advanced));
                        break;
                    case TATMaterialType.atmt_Reinforcement:
                        treeItem.Items.Add(FReinforcement.GetTreeItem(advanced));
                        break;
                    default:
                        break;
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATConstructionState :\nLVersion = " + LVersion.ToString() + "\n";
                return LStr;
            }
        }

        /// <summary>
        /// Reads a version number, a count and, for newer records, a fixed-size integer table.
        /// </summary>
        private class TCCIDAdmin : TBsObject
        {
            protected uint Version;
            protected int Count;
            protected int[] FCCIDTable;

            // Чтение
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadVLI();
                Count = ar.ReadInt32();
                if (Version < 2)
                {
                    Count = 26;
                }
                else
                {
                    int d = 0;
                    int d1 = 28;
                    int d2 = d + d1;
                    FCCIDTable = new int[d2 + 1];
                    for (int i = d; i < Count + 1; i++)
                    {
                        FCCIDTable[i] = ar.ReadInt32();
                    }
                    for (int i = Count + 1; i < d2; i++)
                    {
                        FCCIDTable[i] = 0;
                    }
                }
                return true;
            }
            // Дерево-коллекция
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                string LStr = base.ToString();
                LStr = LStr + "TATBase :\nVersion = " + Version.ToString() + "\n";
                return LStr;
            }
        }



        private partial class TATBaseData : TBsObject
        {
            /// <summary>
            /// Version and the next two fields are public; the remaining state is private to this
            /// class.
            /// </summary>
            public uint Version;            // Текущая версия исходных данных
            public TATTaskType FTaskType; // Тип решаемой задачи 
            public TATDataKind DataKind;     // Тип текущих данных (установка, тест, анализ процесса разрушения)
            private TATBaseObjectList BaseObjectList;    // Список объектов
            private int FActualLC;          // Активное состояние
            private TBsFastObjectList FMonitorCollection;         // Коллекция точек мониторинга
            private int FMonitorFocused;    // Текущая точка мониторинга
            private TCCIDAdmin FTCCIDAdmin;  // Администратор идентификаторов
            private bool TmpLoadRecreateCCID;     // Признак загрузки старой версии с необходимостью перегенерации CCID
            private TATSolverType FSolverType;         // Тип решателя
            private bool FGeometricallyNonlinear; // Признак геометрически нелинейного расчета 
            /// <summary>
            /// Stops at the first failing step and returns false, so the later parts are not added.
            /// The order is the base, then the object list, then the monitor collection with
            /// argument 0. BaseObjectList and FMonitorCollection must be assigned before this is
            /// called, since neither is created here.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                {
                    return false;
                }
                if (!BaseObjectList.Add())
                {
                    return false;
                }
                if (!FMonitorCollection.Add(0))
                {
                    return false;
                }
                return true;
            }

        }

    }
}
