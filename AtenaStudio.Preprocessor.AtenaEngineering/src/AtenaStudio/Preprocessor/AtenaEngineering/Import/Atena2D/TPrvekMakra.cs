/*
 * Reads one macro-element record. Four per-node arrays are read in separate passes: indices, code
 * sets, angles and polygon points. A centre point, a counted list of integration points and, for
 * version 1 or higher, a bounding rectangle follow. Counts are checked against the remaining
 * stream length before anything is allocated. The version is passed to the constructor and decides
 * only whether the rectangle is read.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TPrvekMakra
	{
		private class TKodyPrvku
		{
			private enum TKodPrvku
			{
				kpKreslitHranu = 0,
				kpHranaNaLinii = 1,
				kpUzelPodUhlem = 2,
				kpUzelDoBodu = 3
			}

			private byte[] Set;

			/// <summary>
			/// Reads a count and then that many code bytes; a count above 4 returns 0 without
			/// reading any bytes, and the caller does not use the return value.
			/// </summary>
			public uint Read(FineBinaryReader ar)
			{
				uint codeCount = ar.ReadUInt32();
				uint maxCodeCount = 4u;
				if (codeCount > maxCodeCount)
				{
					return 0u;
				}
				if (codeCount > 0)
				{
					Set = new byte[codeCount];
					for (int i = 0; i < codeCount; i++)
					{
						Set[i] = ar.ReadByte();
					}
				}
				return codeCount;
			}
		}

		private int[] uzel;

		private int Version;

		private TKodyPrvku[] kod;

		private float[] uhel;

		private TXYPt[] polygon;

		private TXYPt teziste;

		private TXYPt[] integbody;

		private TXYRect rect;

		public TPrvekMakra(int _Version)
		{
			Version = _Version;
		}

		public bool Read(FineBinaryReader ar)
		{
			int nodeCount = ar.ReadInt32();
			if (nodeCount > 0)
			{
				// 28 bytes is the smallest size of one node: 4 for the index, 4 for the code
				// count, 4 for the angle and 16 for the point, with no code bytes. For example,
				// 280 bytes left allows at most 10 nodes.
				if (nodeCount > (ar.BaseStream.Length - ar.BaseStream.Position) / 28)
				{
					return false;
				}
				uzel = new int[nodeCount];
				for (int i = 0; i < nodeCount; i++)
				{
					uzel[i] = ar.ReadInt32();
				}
				kod = new TKodyPrvku[nodeCount];
				for (int j = 0; j < nodeCount; j++)
				{
					kod[j] = new TKodyPrvku();
					kod[j].Read(ar);
				}
				uhel = new float[nodeCount];
				for (int k = 0; k < nodeCount; k++)
				{
					uhel[k] = ar.ReadSingle();
				}
				polygon = new TXYPt[nodeCount];
				for (int l = 0; l < nodeCount; l++)
				{
					polygon[l] = new TXYPt(0.0, 0.0, 0.0);
					polygon[l].Read(ar);
				}
			}
			teziste = new TXYPt(0.0, 0.0, 0.0);
			teziste.Read(ar);
			int integrationPointCount = ar.ReadInt32();
			// Each integration point is two doubles, 16 bytes. A negative count fails here, while
			// a negative node count above only skips the node arrays.
			if (integrationPointCount < 0 || integrationPointCount > (ar.BaseStream.Length - ar.BaseStream.Position) / 16)
			{
				return false;
			}
			integbody = new TXYPt[integrationPointCount];
			for (int m = 0; m < integrationPointCount; m++)
			{
				integbody[m] = new TXYPt(0.0, 0.0, 0.0);
				integbody[m].Read(ar);
			}
			// Version 0 records end after the integration points.
			if (Version >= 1)
			{
				rect = new TXYRect();
				rect.Read(ar);
			}
			return true;
		}
	}
}
