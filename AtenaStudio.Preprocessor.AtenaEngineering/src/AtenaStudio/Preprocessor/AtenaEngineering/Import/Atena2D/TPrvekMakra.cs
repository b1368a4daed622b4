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

			public uint Read(FineBinaryReader ar)
			{
				uint num = ar.ReadUInt32();
				uint num2 = 4u;
				// More than 4 codes yields 0 without reading them. The stream is then out of step
				// with the record.
				if (num > num2)
				{
					return 0u;
				}
				if (num > 0)
				{
					Set = new byte[num];
					for (int i = 0; i < num; i++)
					{
						Set[i] = ar.ReadByte();
					}
				}
				return num;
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
			// Per node, the record holds an int, a code set, a float and a point. 28 bytes per
			// node bounds the count against the bytes left.
			int num = ar.ReadInt32();
			if (num > 0)
			{
				if (num > (ar.BaseStream.Length - ar.BaseStream.Position) / 28)
				{
					return false;
				}
				uzel = new int[num];
				for (int i = 0; i < num; i++)
				{
					uzel[i] = ar.ReadInt32();
				}
				kod = new TKodyPrvku[num];
				for (int j = 0; j < num; j++)
				{
					kod[j] = new TKodyPrvku();
					kod[j].Read(ar);
				}
				uhel = new float[num];
				for (int k = 0; k < num; k++)
				{
					uhel[k] = ar.ReadSingle();
				}
				polygon = new TXYPt[num];
				for (int l = 0; l < num; l++)
				{
					polygon[l] = new TXYPt(0.0, 0.0, 0.0);
					polygon[l].Read(ar);
				}
			}
			teziste = new TXYPt(0.0, 0.0, 0.0);
			teziste.Read(ar);
			num = ar.ReadInt32();
			// Each integration point is two doubles, which is 16 bytes.
			if (num < 0 || num > (ar.BaseStream.Length - ar.BaseStream.Position) / 16)
			{
				return false;
			}
			integbody = new TXYPt[num];
			for (int m = 0; m < num; m++)
			{
				integbody[m] = new TXYPt(0.0, 0.0, 0.0);
				integbody[m].Read(ar);
			}
			// The bounding rectangle is stored only from element version 1 on.
			if (Version >= 1)
			{
				rect = new TXYRect();
				rect.Read(ar);
			}
			return true;
		}
	}
}
