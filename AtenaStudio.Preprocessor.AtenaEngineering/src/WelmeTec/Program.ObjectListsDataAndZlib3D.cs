/*
 * Reads the 3D model sections of a binary project file into nested reader objects, shows them as
 * tree nodes, and turns the loaded calculation steps into one static analysis task. Each typed
 * object list is filled by a single Read call that sends every stored item to the array matching a
 * data-kind value. Add then calls Add on the parsed items and groups consecutive identical steps
 * into intervals. The mesh data classes chain Read through their base classes, each appending a
 * version-gated block in a fixed order. A zlib helper inflates a length-prefixed block and exposes
 * the result through a new reader, which later reads must use instead of the original one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Owner;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Geometry;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Algorithms;
using AtenaStudio.Preprocessor.Data.AtenaEngineering;

namespace WelmeTec
{
    partial class Program
    {
        private partial class TA3MeshBase : TATBase
        {
            /// <summary>
            /// Builds the display node for a mesh base. The base-class node and the LVersion value
            /// are attached only when advanced is true; otherwise the node holds just its header.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TA3MeshBase"
                };
                if (advanced)
                {
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", LVersion));
                }
                return parent;
            }

            /// <summary>
            /// Appends this class's version line to the text produced by the base class.
            /// </summary>
            public override string ToString()
            {
                string s = base.ToString();
                s += "TATConstructionState :\n";
                s += "LVersion = " + LVersion.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// List that holds one typed array per data kind. Each Read call fills only the array
        /// matching its DataKind, and the Count fields set there bound the loops in Add.
        /// </summary>
        private class TATBaseObjectList : TBsFastObjectList
        {
            /// <summary>
            /// Each Count field takes the list Count from the last Read of that kind and stays 0
            /// for kinds never read, so the matching loop in Add then runs zero times.
            /// </summary>
            public uint ATCalculationParameterCount;
            public TATCalculationParameter[] ATCalculationParameter;

            public uint A3LoadCaseCount;
            public TA3LoadCase[] A3LoadCase;

            public uint ATConstructionStateCount;
            public TATConstructionState[] ATConstructionState;

            public uint ATCalculationStepCount;
            public TATCalculationStep[] ATCalculationStep;

            public TATBaseMaterial[] ATMaterial;

            public uint A3MacroelementCount;
            public TA3Macroelement[] A3Macroelement;
            /// <summary>
            /// Holds IDs that are read instead of full objects when Read runs with ReferencesFrom
            /// set; the object arrays are not touched in that mode.
            /// </summary>
            int[] A3MacroelementID;
            public TA3Contact[] A3Contact;
            int[] A3ContactID;
            public uint A3BarReinforcementCount;
            public TA3BarReinforcement[] A3BarReinforcement;
            public TA3Cable[] A3Cable;
            public TA3PlaneReinforcement[] A3PlaneReinforcement;
            public TA3JointSpring[] A3JointSpring;
            public TA3LineSpring[] A3LineSpring;
            public TA3SurfaceSpring[] A3SurfaceSpring;
            public TA3ReinfJoint[] A3ReinfJoint;
            public TA3ReinfLine[] A3ReinfLine;

            public TA3MeshBase[] A3MeshBase;

            /// <summary>
            /// Registers every parsed item, then builds one static task from the calculation steps.
            /// base.Add must succeed first. The interval loop looks load cases and parameters up by
            /// position in DataCenter, so those collections must already hold entries in the order
            /// the stored IDs expect. Macroelements and bar reinforcements receive their array
            /// index as the argument.
            /// </summary>
            public override bool Add()
            {
                // A failed base registration stops here, with no items added and no task created.
                if (!base.Add()) return false;

                for (int i = 0; i < ATCalculationParameterCount; i++)
                {
                    ATCalculationParameter[i].Add();
                }

                for (int i = 0; i < A3LoadCaseCount; i++)
                {
                    A3LoadCase[i].Add();
                }

                for (int i = 0; i < ATConstructionStateCount; i++)
                {
                    ATConstructionState[i].Add();
                }

                for (int i = 0; i < ATCalculationStepCount; i++)
                {
                    ATCalculationStep[i].Add();
                }

                for (int i = 0; i < A3MacroelementCount; i++)
                {
                    A3Macroelement[i].Add(i);
                }

                for (int i = 0; i < A3BarReinforcementCount; i++)
                {
                    A3BarReinforcement[i].Add(i);
                }

                var amTask = new AmTaskStatic();
                amTask.Description = "Static task";

                // Loop state: isDifferentStep marks the last step of a run of identical steps,
                // choosenID counts the steps in the current run, intervalId numbers intervals from
                // 1, and actualMultiplier sums the run's coefficients.
                bool isDifferentStep = false;
                int choosenID = 1;
                int intervalId = 1;
                double actualMultiplier = 0.0;
                // Consecutive steps with the same load-case set, construction state, parameter
                // index and coefficient merge into one interval. Example: three steps where steps
                // 0 and 1 match and step 2 differs. At i=0 the loop adds c0 and keeps the run
                // open, with choosenID at 2. At i=1 it closes interval 1 with NumberOfSteps 2 and
                // multiplier c0+c1. At i=2, the last step, it closes interval 2 with NumberOfSteps
                // 1 and multiplier c2.
                for (int i = 0; i < ATCalculationStepCount; i++)
                {
                    TATCalculationStep next1 = ATCalculationStep[i];
                    TBsFastObjectList next1LoadCasesList = next1.FLoadCases;
                    // The final step has no successor and takes the else branch, so the last run
                    // is always emitted as an interval.
                    if (i + 1 < ATCalculationStepCount)
                    {
                        //next on recognize if change or not - we can create so interval
                        TATCalculationStep next = ATCalculationStep[i + 1];
                        // CompareA3Load compares this step's load-case set with the next step's
                        // set; a mismatch ends the current run.
                        isDifferentStep = !next1LoadCasesList.CompareA3Load(next.FLoadCases.GetA3Load());
                        isDifferentStep |= (next1.FConstructionState != next.FConstructionState);
                        isDifferentStep |= (next1.FCalculationParameter != next.FCalculationParameter);
                        isDifferentStep |= (next1.FCoefficient != next.FCoefficient);
                    }
                    else
                        isDifferentStep = true;

                    // Coefficients accumulate before the check, so the closing step's own
                    // coefficient is included in its interval's multiplier.
                    actualMultiplier += next1.FCoefficient;
                    if (isDifferentStep)
                    {
                        int csId = next1.FConstructionState;
                        TATConstructionState cs = ATConstructionState[csId];
                        
                        // Interval numbers follow the order of emission, starting at 1.
                        var interval = new AmInterval(amTask, intervalId++);
                        // choosenID holds the number of merged steps in the run being closed.
                        interval.NumberOfSteps = choosenID;
                        interval.SavingMode = SavingMode.Last;

                        var load = next1LoadCasesList.GetA3Load();

                        //set loadcases for interval
                        for (int j = 0; j < load.count; j++)
                        {
                            // The stored IDs are used as zero-based positions in DataCenter's
                            // load-case collection; ElementAt throws if an ID is past its end.
                            var loadCase = (DataCenter.Instance.AmLoadCases.ElementAt(load.IDs[j]));
                            var iLoadCase = new AmIntervalLoadCase(interval, loadCase);
                            interval.IntervalLoadCases.Add(iLoadCase);
                        }

                        //inject gravity load as all static calculation need it
                        foreach (var item2 in DataCenter.Instance.AmLoadCases.Where(p => p.LoadType == LoadType.TheGravityLoad))
                        {
                            // Runs for each emitted interval, so every gravity-type load case
                            // appears in all intervals, alongside the step's own cases.
                            var iLoadCase = new AmIntervalLoadCase(interval, item2);
                            interval.IntervalLoadCases.Add(iLoadCase);
                        }

                        //set calculation and settings
                        var parameters = (DataCenter.Instance.AmParameters.ElementAt(next1.FCalculationParameter));
                        interval.SetParameters(parameters);

                        // The summed coefficients become the interval multiplier, and the
                        // accumulator resets for the next run.
                        interval.IntervalMultiplier = actualMultiplier;
                        actualMultiplier = 0.0;

                        amTask.Intervals.Add(interval);
                        // Set to 0 because the increment below runs right after, so the next run
                        // starts counting at 1.
                        choosenID = 0;
                    }
                    //how much calculation steps we summarize together?
                    choosenID++;
                }

                // The task is added even when there are no steps; in that case it has no
                // intervals.
                DataCenter.Instance.AmTasks.Add(amTask);

                return true;
            }

            /// <summary>
            /// Reads the base list first; its Count then bounds the item loop, and DataKind chooses
            /// which array each item fills. A trailing VLI and an int32 are consumed after the
            /// items. MeshBaseDataKind is only passed through to mesh base items.
            /// </summary>
            public virtual bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind, bool ReferencesFrom = false, TBsObject.TATDataKind MeshBaseDataKind = TBsObject.TATDataKind.dk_None)
            {
                Read(ar);
                for (int i = 0; i < this.Count; i++)
                {
                    if (!ReferencesFrom)
                    {
                        // Only full-object lists carry this leading byte per item, which is read
                        // and dropped; reference lists go straight to the ID.
                        ar.ReadByte();
                    }
                    switch (DataKind)
                    {
                        // dk_None still consumes the per-item byte but stores nothing.
                        case TBsObject.TATDataKind.dk_None:
                            {
                                break;
                            }
                        case TBsObject.TATDataKind.dk_CalculationParameter:
                            {
                                ATCalculationParameterCount = Count;
                                // The array is created on the first item; ??= leaves an existing
                                // array in place. Each element is then replaced by a fresh object.
                                ATCalculationParameter ??= new TATCalculationParameter[ATCalculationParameterCount];
                                ATCalculationParameter[i] = new TATCalculationParameter();
                                ATCalculationParameter[i].Read(ar,DataKind);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_LoadCase:
                            {
                                A3LoadCaseCount = Count;
                                A3LoadCase ??= new TA3LoadCase[A3LoadCaseCount];
                                A3LoadCase[i] = new TA3LoadCase();
                                A3LoadCase[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_ConstructionState:
                            {
                                ATConstructionStateCount = Count;
                                ATConstructionState ??= new TATConstructionState[ATConstructionStateCount];
                                ATConstructionState[i] = new TATConstructionState();
                                ATConstructionState[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_CalculationStep:
                            {
                                ATCalculationStepCount = Count;
                                ATCalculationStep ??= new TATCalculationStep[ATCalculationStepCount];
                                ATCalculationStep[i] = new TATCalculationStep();
                                ATCalculationStep[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_Material:
                            {
                                ATMaterial ??= new TATBaseMaterial[Count];
                                ATMaterial[i] = new TATBaseMaterial();
                                ATMaterial[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_Macroelement:
                            {
                                if (ReferencesFrom)
                                {
                                    // In reference mode only an int32 ID per item is read into the
                                    // private ID array.
                                    A3MacroelementID ??= new int[Count];
                                    A3MacroelementCount = Count;
                                    A3MacroelementID[i] = ar.ReadInt32();
                                }
                                else
                                {
                                    A3MacroelementCount = Count;
                                    A3Macroelement ??= new TA3Macroelement[Count];
                                    // Here ??= reuses an object already in this slot from an
                                    // earlier read instead of replacing it. The first five kinds
                                    // do not do this.
                                    A3Macroelement[i] ??= new TA3Macroelement();
                                    A3Macroelement[i].Read(ar);
                                }
                                break;
                            }
                        // Follows the macroelement pattern, but no contact count is kept, so Add
                        // does not iterate contacts.
                        case TBsObject.TATDataKind.dk_Contact:
                            {
                                if (ReferencesFrom)
                                {
                                    A3ContactID ??= new int[Count];
                                    A3ContactID[i] = ar.ReadInt32();
                                }
                                else
                                {
                                    A3Contact ??= new TA3Contact[Count];
                                    A3Contact[i] ??= new TA3Contact();
                                    A3Contact[i].Read(ar);
                                }
                                break;
                            }
                        case TBsObject.TATDataKind.dk_BarReinforcement:
                            {
                                // Bar reinforcements and macroelements are the only member kinds
                                // whose count feeds a loop in Add.
                                A3BarReinforcement ??= new TA3BarReinforcement[Count];
                                A3BarReinforcement[i] ??= new TA3BarReinforcement();
                                A3BarReinforcementCount = Count;
                                A3BarReinforcement[i].Read(ar);
                                break;
                            }
                        // Cables and the kinds below are stored without a count field, so Add
                        // never registers them.
                        case TBsObject.TATDataKind.dk_Cable:
                            {
                                A3Cable ??= new TA3Cable[Count];
                                A3Cable[i] ??= new TA3Cable();
                                A3Cable[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_PlaneReinforcement:
                            {
                                A3PlaneReinforcement ??= new TA3PlaneReinforcement[Count];
                                A3PlaneReinforcement[i] ??= new TA3PlaneReinforcement();
                                A3PlaneReinforcement[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_JointSpring:
                            {
                                A3JointSpring ??= new TA3JointSpring[Count];
                                A3JointSpring[i] ??= new TA3JointSpring();
                                A3JointSpring[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_LineSpring:
                            {
                                A3LineSpring ??= new TA3LineSpring[Count];
                                A3LineSpring[i] ??= new TA3LineSpring();
                                A3LineSpring[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_SurfaceSpring:
                            {
                                A3SurfaceSpring ??= new TA3SurfaceSpring[Count];
                                A3SurfaceSpring[i] ??= new TA3SurfaceSpring();
                                A3SurfaceSpring[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_ReinfJoint:
                            {
                                A3ReinfJoint ??= new TA3ReinfJoint[Count];
                                A3ReinfJoint[i] ??= new TA3ReinfJoint();
                                A3ReinfJoint[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_ReinfLine:
                            {
                                A3ReinfLine  ??= new TA3ReinfLine[Count];
                                A3ReinfLine[i] ??= new TA3ReinfLine();
                                A3ReinfLine[i].Read(ar);
                                break;
                            }
                        case TBsObject.TATDataKind.dk_MeshBase:
                            {
                                // Mesh base items are the only ones that receive MeshBaseDataKind.
                                A3MeshBase ??= new TA3MeshBase[Count];
                                A3MeshBase[i] ??= new TA3MeshBase();
                                A3MeshBase[i].Read(ar, MeshBaseDataKind);
                                break;
                            }
                    }
                }
                // Trailer after the items: a VLI and an int32, both discarded. They must still be
                // consumed so the next reader starts at the right offset.
                ar.ReadVLI();
                ar.ReadInt32();
                return true;
            }
            /// <summary>
            /// Only parameters, load cases, construction states and materials get child nodes. Each
            /// group is added only when its array exists, so kinds never read produce no node.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TATBaseObjectList"
                };
                if (advanced)
                    parent.Items.Add(base.GetTreeItem(advanced));
                if (ATCalculationParameter != null)
                {
                    TreeItem child = new TreeItem() {
                        Header = "CalculationParameters"
                    };
                    for (int i = 0; i < ATCalculationParameter.Length; i++)
                    {
                        child.Items.Add(ATCalculationParameter[i].GetTreeItem(advanced));
                    }
                    parent.Items.Add(child);
                }
                if (A3LoadCase != null)
                {
                    TreeItem child = new TreeItem() {
                        Header = "LoadCase"
                    };
                    for (int i = 0; i < A3LoadCase.Length; i++)
                    {
                        child.Items.Add(A3LoadCase[i].GetTreeItem(advanced));
                    }
                    parent.Items.Add(child);
                }
                if (ATConstructionState != null)
                {
                    TreeItem child = new TreeItem() {
                        Header = "ConstructionStates"
                    };
                    for (int i = 0; i < ATConstructionState.Length; i++)
                    {
                        child.Items.Add(ATConstructionState[i].GetTreeItem(advanced));
                    }
                    parent.Items.Add(child);
                }
                if (ATMaterial != null)
                {
                    TreeItem child = new TreeItem() {
                        Header = "Materials"
                    };
                    for (int i = 0; i < ATMaterial.Length; i++)
                    {
                        child.Items.Add(ATMaterial[i].GetTreeItem(advanced));
                    }
                    parent.Items.Add(child);
                }
                return parent;
            }
            /// <summary>
            /// Appends the list's Version and Count to the base text.
            /// </summary>
            public override string ToString()
            {
                string s = base.ToString();
                s += "TBsFastObjectList :\n";
                s += "Version = " + Version.ToString() + "\n";
                s += "Count = " + Count.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Object list followed by a version number; the VLI is stored after the list data, not
        /// before it.
        /// </summary>
        private class TATOwnedBaseObjectList : TATBaseObjectList
        {
            protected uint LVersion;
            TXYZPt FXYZPt = new TXYZPt(0, 0, 0);

            /// <summary>
            /// Calls the base list read without MeshBaseDataKind, so any mesh base items here read
            /// with dk_None. It then reads the trailing version.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind, bool ReferencesFrom = false)
            {
                base.Read(ar, DataKind, ReferencesFrom);
                LVersion = ar.ReadVLI();
                return true;
            }
            /// <summary>
            /// Uses the same layout as the mesh base node: the base node and LVersion appear only
            /// in advanced mode.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TA3Base"
                };
                if (advanced)
                {
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", LVersion));
                }
                return parent;
            }
            public override string ToString()
            {
                string s = base.ToString();
                s += "TATConstructionState :\n";
                s += "LVersion = " + LVersion.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Holds the user activity collection plus two int32 indices that are read after it.
        /// </summary>
        private class TUserActivities
        {
            TBsFastObjectList FUserActivityCollection;
            int FUserActivityFocused;
            int FUserActivityActual;
            public TUserActivities()
            {
                FUserActivityCollection = new TBsFastObjectList();
            }

            /// <summary>
            /// Stream order: the activity list, then the focused index, then the actual index.
            /// </summary>
            public bool Read(FineBinaryReader ar)
            {
                FUserActivityCollection.Read(ar);
                FUserActivityFocused = ar.ReadInt32();
                FUserActivityActual = ar.ReadInt32();
                return true;
            }

            /// <summary>
            /// Returns only a header node; none of the read fields are shown.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TUserActivities"
                };
                return parent;
            }

        }

        /// <summary>
        /// Base of the 3D mesh data chain. It reads a TBsObject header, a version, the property
        /// geometry objects, the contact faces and a bounding box, in that order.
        /// </summary>
        private class T3DData : TBsObject
        {
            protected uint ce;
            TBsFastObjectList FObjects;
            TBsFastObjectList FContactFaces;
            TXYZBox FBoundingBox;

            public T3DData()
            {
                FObjects = new TBsFastObjectList();
                FContactFaces = new TBsFastObjectList();
                FBoundingBox = new TXYZBox();
            }

            /// <summary>
            /// The base Add result is ignored; only a failed contact-face registration makes this
            /// return false.
            /// </summary>
            public override bool Add()
            {
                base.Add();
                if (!FContactFaces.Add(2))
                    return false;
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                // ce is read right after the base header; the tree and the text show it as
                // LVersion.
                ce = ar.ReadVLI();
                FObjects.Read(ar, TATDataAttrKind.dk_A3PropertyGeomObject);
                FContactFaces.Read(ar, TATDataAttrKind.dk_3DMeshContactFace);
                // The bounding box ends this block: six doubles forming two corners.
                FBoundingBox.Read(ar);
                return true;
            }

            /// <summary>
            /// Contact faces and the bounding box are not shown; the object list node is added in
            /// both modes.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "T3DData"
                };
                if (advanced)
                {
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", ce));
                }

                parent.Items.Add(FObjects.GetTreeItem(advanced));
                return parent;
            }
            public override string ToString()
            {
                string s = base.ToString();
                s += "T3DMeshData :\n";
                s += "LVersion = " + ce.ToString() + "\n";
                return s;
            }

        }

        /// <summary>
        /// Extends the 3D data block with a version-gated set of legacy fields and a gap face list.
        /// </summary>
        private class T3DMeshData : T3DData
        {
            protected uint cf;
            TBsFastObjectList FGapFaces = new TBsFastObjectList();

            public override bool Add()
            {
                base.Add();
                return true;
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                cf = ar.ReadVLI();
                // Older versions carry fields that are read and dropped. cf 0 or 1 skips eight
                // int32 values (32 bytes), cf 2 skips two (8 bytes), and cf 3 or higher skips
                // none. The two checks are separate so that low versions pass both.
                if (cf <= 1)
                {
                    ar.ReadInt32();
                    ar.ReadInt32();
                    ar.ReadInt32();
                    ar.ReadInt32();
                    ar.ReadInt32();
                    ar.ReadInt32();
                }
                if (cf < 3)
                {
                    ar.ReadInt32();
                    ar.ReadInt32();
                }
                FGapFaces.Read(ar, TATDataAttrKind.dk_GapFaces);
                return true;
            }
            /// <summary>
            /// Without advanced mode the base node is returned as is, so it carries the T3DData
            /// header rather than one of its own.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent;
                if (advanced)
                {
                    parent = new TreeItem() {
                        Header = "T3DMeshData"
                    };
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", cf));
                }
                else
                {
                    parent = base.GetTreeItem(advanced);
                }
                return parent;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "T3DMeshData :\n";
                s += "LVersion = " + cf.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Last link of the chain: it reads everything T3DMeshData reads, followed by one more VLI
        /// version.
        /// </summary>
        private class T3DA3MeshData : T3DMeshData
        {
            protected uint LVersion;
            public override bool Add()
            {
                base.Add();
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }

            /// <summary>
            /// In advanced mode this wraps the T3DMeshData node in another node with the same
            /// header, plus this class's LVersion.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent;
                if (advanced)
                {
                    parent = new TreeItem() {
                        Header = "T3DMeshData"
                    };
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    parent = base.GetTreeItem(advanced);
                }
                return parent;
            }
            public override string ToString()
            {
                string s = base.ToString();
                s += "T3DMeshData :\n";
                s += "LVersion = " + LVersion.ToString() + "\n";
                return s;
            }

        }

        /// <summary>
        /// zlib helpers plus a reader for one compressed block. After DecompressStream, the
        /// decompressed bytes are read through the public ar field rather than through the original
        /// reader.
        /// </summary>
        private class TZlib
        {
            protected uint LVersion;
            int InputSize;
            public FineBinaryReader ar;

            /// <summary>
            /// Copies in chunks of up to 100 bytes until Read returns 0, then flushes the output.
            /// </summary>
            public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
            {
                int bufferSize = 100;
                byte[] buffer = new byte[bufferSize];
                int read;
                while ((read = input.Read(buffer, 0, bufferSize)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
                output.Flush();
            }

            /// <summary>
            /// The level argument -1 selects zlib's default compression level. finish writes the
            /// remaining compressed bytes before the buffer is copied out.
            /// </summary>
            public static void CompressData(byte[] inData,
            out byte[] outData)
            {
                using System.IO.MemoryStream outMemoryStream = new System.IO.MemoryStream();
                using (zlib.ZOutputStream outZStream = new zlib.ZOutputStream(outMemoryStream, -1))
                {
                    using System.IO.Stream inMemoryStream = new System.IO.MemoryStream(inData);
                    CopyStream(inMemoryStream, outZStream);
                    outZStream.finish();
                    outData = outMemoryStream.ToArray();
                }
            }

            /// <summary>
            /// The ZOutputStream constructor without a level inflates the data written to it, so
            /// copying compressed bytes in yields the decompressed bytes.
            /// </summary>
            public static void DecompressData(byte[] inData,
            out byte[] outData)
            {
                using System.IO.MemoryStream outMemoryStream = new System.IO.MemoryStream();
                using (zlib.ZOutputStream outZStream = new zlib.ZOutputStream(outMemoryStream))
                {
                    using System.IO.Stream inMemoryStream = new System.IO.MemoryStream(inData);
                    CopyStream(inMemoryStream, outZStream);
                    outZStream.finish();
                    outData = outMemoryStream.ToArray();
                }
            }

            /// <summary>
            /// Block layout: a VLI version, an int32 compressed length, then that many compressed
            /// bytes. The outer reader ends up positioned just past them.
            /// </summary>
            public bool DecompressStream(FineBinaryReader _ar)
            {
                LVersion = _ar.ReadVLI();
                InputSize = _ar.ReadInt32();
                // Rejects negative lengths, and lengths beyond the bytes left in a seekable
                // stream, before ReadBytes allocates a buffer of that size.
                if (!IsCountWithinStream(_ar, InputSize))
                    throw new InvalidDataException("Compressed section size is out of range.");
                byte[] data = _ar.ReadBytes(InputSize);
                // This output stream stays open because the reader built on it below is how
                // callers get the inflated data.
                var outMemoryStream = new System.IO.MemoryStream();
                var outZStream = new zlib.ZOutputStream(outMemoryStream);
                var inMemoryStream = new System.IO.MemoryStream(data);
                CopyStream(inMemoryStream, outZStream);
                outZStream.finish();
                // Rewinds to the start so reads through ar begin at the first decompressed byte.
                outMemoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                ar = new FineBinaryReader(outMemoryStream);
                return true;
            }

            /// <summary>
            /// Returns false for a negative count; on a seekable stream it also returns false when
            /// the count exceeds Length minus Position. Non-seekable streams pass any non-negative
            /// count. Example: with 10 bytes left, a count of 12 gives false.
            /// </summary>
            private static bool IsCountWithinStream(FineBinaryReader reader, int count)
            {
                if (count < 0)
                    return false;
                System.IO.Stream stream = reader.BaseStream;
                return !stream.CanSeek || count <= stream.Length - stream.Position;
            }

        }

        /// <summary>
        /// Reads the calculation step table and the monitor table that follows it.
        /// </summary>
        private class TA3CalculationStepList : TBsObject
        {
            protected uint LVersion;
            public TA3CalculationStepRecord[] FSteps;
            TA3MonitorTableRecord[] FMonitorTable;

            /// <summary>
            /// Copies whatever remains in the reader's base stream, from its current position to
            /// the end, into the named file.
            /// </summary>
            private bool SaveFileFile(string fileName, FineBinaryReader ar)
            {
                using (System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate))
                {
                    ar.BaseStream.CopyTo(file);
                    file.Flush();
                }
                return true;
            }

            /// <summary>
            /// Layout: base header, VLI version, an int32 step count and that many step records,
            /// then an int32 monitor count and those records. The version is passed to every step
            /// record because it changes what each record reads.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                int iCount = ar.ReadInt32();
                // Each step record reads at least a status int32, so more records than remaining
                // bytes cannot be read. Checking first avoids allocating an array sized by such a
                // count.
                if (!IsCountWithinStream(ar, iCount))
                    throw new InvalidDataException("Calculation step count is out of range.");
                FSteps = new TA3CalculationStepRecord[iCount];
                for (int i = 0; i < iCount; i++)
                {
                    FSteps[i] = new TA3CalculationStepRecord(LVersion);
                    FSteps[i].Read(ar);
                }
                iCount = ar.ReadInt32();
                if (!IsCountWithinStream(ar, iCount))
                    throw new InvalidDataException("Monitor table count is out of range.");
                FMonitorTable = new TA3MonitorTableRecord[iCount];
                for (int i = 0; i < iCount; i++)
                {
                    FMonitorTable[i] = new TA3MonitorTableRecord();
                    FMonitorTable[i].Read(ar);
                }

                return true;
            }

            /// <summary>
            /// Same range check as in TZlib: negative counts fail, and on a seekable stream so does
            /// any count larger than the bytes left.
            /// </summary>
            private static bool IsCountWithinStream(FineBinaryReader reader, int count)
            {
                if (count < 0)
                    return false;
                System.IO.Stream stream = reader.BaseStream;
                return !stream.CanSeek || count <= stream.Length - stream.Position;
            }
            /// <summary>
            /// Shows only the version, and only in advanced mode; steps and monitor records are not
            /// listed.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TA3CalculationStepList"
                };
                if (advanced)
                {
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", LVersion));
                }
                return parent;
            }

            public override string ToString()
            {
                string s = "TA3CalculationStepList :\n";
                s += "LVersion = " + LVersion.ToString() + "\n";
                return s;
            }

            /// <summary>
            /// One calculation step record; the list version decides whether a file name and mesh
            /// counts are stored.
            /// </summary>
            public class TA3CalculationStepRecord
            {
                uint LVersion;
                public TATStepStatus Status;
                bool Calculate;
                bool SaveResults;
                int IterationCount;
                string FileName;
                int NodesCount = 0;
                int ElementsCount = 0;
                int GroupsCount = 0;
                public TA3CalculationStepRecord(uint _LVersion)
                {
                    LVersion = _LVersion;
                }
                /// <summary>
                /// Version 1 or lower stops after the iteration count, leaving FileName null and
                /// the three counts at 0.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    // The stored int32 maps onto TATStepStatus by value, so the enum order below
                    // defines its meaning.
                    Status = (TATStepStatus)ar.ReadInt32();
                    Calculate = ar.ReadBoolean();
                    SaveResults = ar.ReadBoolean();
                    IterationCount = ar.ReadInt32();
                    if (LVersion > 1)
                    {
                        FileName = ar.ReadString();
                        NodesCount = ar.ReadInt32();
                        ElementsCount = ar.ReadInt32();
                        GroupsCount = ar.ReadInt32();
                    }
                    return true;
                }

                /// <summary>
                /// Implicit values 0 to 4 in declaration order; reordering members changes how
                /// stored status numbers are read.
                /// </summary>
                public enum TATStepStatus
                {
                    sst_NotCalculatedNoInp,
                    sst_NotCalculatedWithInp,
                    sst_CalculatedSaved,
                    sst_CalculatedNotSaved,
                    sst_Calculating
                }
            }

            /// <summary>
            /// Record layout: an int32 number, then two strings.
            /// </summary>
            class TA3MonitorTableRecord
            {
                int Number;
                string CCUID;
                string Name;
                public bool Read(FineBinaryReader ar)
                {
                    Number = ar.ReadInt32();
                    CCUID = ar.ReadString();
                    Name = ar.ReadString();
                    return true;
                }
            }

        }

        /// <summary>
        /// Reads only the base header and a VLI version.
        /// </summary>
        private class TA3StepResults : TBsObject
        {
            protected uint LVersion;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem parent = new TreeItem() {
                    Header = "TA3StepResults"
                };
                if (advanced)
                {
                    parent.Items.Add(base.GetTreeItem(advanced));
                    parent.Items.Add(Program.GetTreeViewValue("LVersion", LVersion));
                }

                return parent;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "TA3StepResults :\n";
                s += "LVersion = " + LVersion.ToString() + "\n";
                return s;
            }

        }

        /// <summary>
        /// Implicit values 0, 1 and 2 in declaration order.
        /// </summary>
        private enum TA3CoordinateSystemType
        {
            cst_Global,
            cst_Local,
            cst_User
        }

        public interface IBsFastObject
        {
            bool Add(int LoadCaseId);
            bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None);
        }

        /// <summary>
        /// Members without explicit values are numbered from 0 in order,
        /// atmt_PlaneStressElastIsotropic = 0 through atmt_Spring = 19, while atmt_None is fixed at
        /// -1. Inserting or reordering members renumbers every later one.
        /// </summary>
        public enum TATMaterialType
        {
            atmt_PlaneStressElastIsotropic,
            atmt_PlaneStrainElastIsotropic,
            atmt_AsymElastIsotropic,
            atmt_3DElastIsotropic,
            atmt_1DElastIsotropic,
            atmt_3DCementitious,
            atmt_3DNonLinCementitious,
            atmt_3DNonLinCementitious2,
            atmt_3DVariableNonLinCementitious,
            atmt_3DNonLinCementitious2User,
            atmt_Microplane4,
            atmt_Microplane7,
            atmt_3DDruckerPragerPlasticity,
            atmt_2DInterface,
            atmt_3DInterface,
            atmt_Reinforcement,
            atmt_CyclingReinforcement,
            atmt_ReinforcementBond,
            atmt_3DBilinearSteelVonMises,
            atmt_Spring,
            atmt_None = -1
        }


        /// <summary>
        /// Implicit values 0 and 1 in declaration order.
        /// </summary>
        enum TATTypTeplotaSmrsteni
        {
            tts_Konstantni,
            tts_LinearniPole
        };

    }
}
