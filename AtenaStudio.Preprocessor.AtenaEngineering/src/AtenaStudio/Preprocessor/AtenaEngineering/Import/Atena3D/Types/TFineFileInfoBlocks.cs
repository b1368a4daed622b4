/*
 * Holds the table of data blocks in a 3D file and looks up blocks by id. Read seeks to the table
 * offset and reads a 16-bit version, a count and then entries of 24 bytes each. On success and on
 * failure it seeks back to where it started, so callers keep their place. Both lookup methods scan
 * the entries in order, take the first entry with a matching ident, and return -1 when none
 * matches.
 */
using System.IO;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	internal class TFineFileInfoBlocks
	{
		private class TFineFileInfoBlock
		{
			public uint Ident;

			public uint Version;

			public long StartPos;

			public long Size;

			public bool Read(FineBinaryReader ar)
			{
				Ident = ar.ReadUInt32();
				Version = ar.ReadUInt32();
				StartPos = ar.ReadInt64();
				Size = ar.ReadInt64();
				return true;
			}
		}

		public enum TBlockID
		{
			dbt_TopoMeshData = 1,
			dbt_ResultSettings,
			dbt_Desktop,
			dbt_ProgramVersion,
			dbt_ScaleSettings,
			dbt_PreprocessingData = 10,
			dbt_PreReferences = 11,
			dbt_CommonData = 12,
			dbt_PreprocessingActivity = 13,
			dbt_CcStream = 14,
			dbt_CrossSections = 16,
			dbt_Modules = 18,
			dbt_PreMainDrawSettings = 35,
			dbt_PreWorldDrawSettings = 36,
			dbt_PreActualWorldDrawSettings = 37,
			dbt_PreVisibleLayers = 38,
			dbt_GroupActivity = 256,
			dbt_GlobalActivity = 257,
			dbt_GraphSettings = 258,
			dbt_RunScalarTable = 769,
			dbt_RunSettings = 770,
			dbt_PostGraphSettings = 1025,
			dbt_InpBase = 10000,
			dbt_OutBase = 1010000,
			dbt_MsgBase = 2010000,
			dbt_ErrBase = 3010000,
			dbt_ResBase = 4010000,
			dbt_RtBase = 5010000,
			dbt_CCStepBase = 6010000,
			dbt_StepActBase = 7010000,
			dbt_TextOutputBase = 8010000,
			dbt_ProgressBase = 9010000,
			dbt_StepResultBase = 10010000
		}

		private short Version;

		private int Count;

		private TFineFileInfoBlock[] Blocks;

		private const int ci_StepMax = 1000000;

		private const int ci_StepBase = 10000;

		public bool Read(FineBinaryReader ar, long offset)
		{
			long position = ar.BaseStream.Position;
			ar.BaseStream.Seek(offset, SeekOrigin.Begin);
			Version = ar.ReadInt16();
			int count = ar.ReadInt32();
			// Each entry is two 32-bit and two 64-bit values, 24 bytes. For example, 240 bytes
			// left allows at most 10 entries.
			if (count < 0 || count > (ar.BaseStream.Length - ar.BaseStream.Position) / 24)
			{
				ar.BaseStream.Seek(position, SeekOrigin.Begin);
				return false;
			}
			Count = count;
			Blocks = new TFineFileInfoBlock[Count];
			for (int i = 0; i < Count; i++)
			{
				Blocks[i] = new TFineFileInfoBlock();
				Blocks[i].Read(ar);
			}
			ar.BaseStream.Seek(position, SeekOrigin.Begin);
			return true;
		}

		public long GetBlockPosition(TBlockID blockID)
		{
			uint ident = (uint)blockID;
			for (int i = 0; i < Count; i++)
			{
				if (Blocks[i].Ident == ident)
				{
					return Blocks[i].StartPos;
				}
			}
			return -1L;
		}

		public int GetBlockLength(TBlockID blockID)
		{
			uint ident = (uint)blockID;
			for (int i = 0; i < Count; i++)
			{
				if (Blocks[i].Ident == ident)
				{
					// The length is the distance to the next entry's start, not the stored Size,
					// so entries must be ordered by start, and the last entry gives -1. For
					// example, starts 100 and 350 give 250.
					int result = -1;
					if (i + 1 < Count)
					{
						result = (int)(Blocks[i + 1].StartPos - Blocks[i].StartPos);
					}
					return result;
				}
			}
			return -1;
		}
	}
}
