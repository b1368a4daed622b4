/*
 * Reads an Atena 3D binary file. Its header holds a block table, and the reader seeks to the
 * preprocessing data block and the topological mesh block and reads each one into its own object.
 * Both blocks are read in full before either is added, and the mesh is added before the load data.
 * Progress is restarted for each block over that block's byte range.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.IO;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D
{
    class jalbera
    {

        /// <summary>
        /// Public and static, so the header stays reachable after Read returns; each call replaces
        /// it.
        /// </summary>
        public static TFineDataFileHeaderOld fineDataFileHeaderOld;
        public static bool Read(FineBinaryReader ar, string inputFilename, bool advanced = false)
        {
            fineDataFileHeaderOld = new TFineDataFileHeaderOld(ar);

            long pos = -1;
            int len = -1;

            pos = fineDataFileHeaderOld.Blocks.GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
            len = fineDataFileHeaderOld.Blocks.GetBlockLength(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
            string s = "Loading PreprocessingData ... ";
            ProgressReporter.StartNumericCustom((int)pos, (int)pos + len, s);
            TA3LoadData LoadData = null;
            // A block position of -1 is treated as absent, so the block is skipped and its object
            // stays null.
            if (pos != -1)
            {
                // Block positions are used as absolute offsets, so the seek starts from the
                // beginning of the stream.
                ar.BaseStream.Seek(pos, SeekOrigin.Begin);
                LoadData = new TA3LoadData();
                LoadData.Read(ar);
            }
            ProgressReporter.Text(ar.BaseStream.Position.ToString());
            ProgressReporter.Value((int)ar.BaseStream.Position);
            ProgressReporter.Update();

            ProgressReporter.Update();

            pos = fineDataFileHeaderOld.Blocks.GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_TopoMeshData);
            len = fineDataFileHeaderOld.Blocks.GetBlockLength(TFineFileInfoBlocks.TBlockID.dbt_TopoMeshData);
            s = "Loading TopoMeshData ... ";
            T3DA3MeshData Mesh = null;
            ProgressReporter.StartNumericCustom((int)pos, (int)pos + len, s);
            if (pos != -1)
            {
                ar.BaseStream.Seek(pos, SeekOrigin.Begin);
                Mesh = new T3DA3MeshData();
                Mesh.Read(ar);
            }
            ProgressReporter.Text(ar.BaseStream.Position.ToString());
            ProgressReporter.Value((int)ar.BaseStream.Position);
            ProgressReporter.Update();

            ProgressReporter.Update();

            if (Mesh != null) Mesh.Add();
            if (LoadData != null) LoadData.Add();

            // Returns true whether or not either block was present.
            return true;
        }

    }
}
