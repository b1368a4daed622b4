/*
 * Reads a macro-element region record and, when asked, builds geometry for it. The outline line
 * ids are resolved against curves already in DataCenter, joined into a surface, and the surface is
 * wrapped into a solid. Curves must therefore be present before regions are read. All five streams
 * are read before any lookup, so the reader is positioned past the record even when it returns
 * false.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Oblast
{
	internal class TATOblast : TATBase2D
	{
		#region Variables
		public uint Version;
		TFineObjectStream tp_obvodovelinie;
		TFineObjectStream tr_obvodovestycniky;
		TFineObjectStream tr_vnitrnistycniky;
		TFineObjectStream tr_vnitrnilinie;
		TFineObjectStream tr_vnitrnioblasti;
		#endregion

		public override bool Read(FineBinaryReader ar)
		{
			return Read(ar, true);
		}

		/// <summary>
		/// When active is false, only the streams are consumed and no geometry is created.
		/// </summary>
		public bool Read(FineBinaryReader ar, bool active)
		{
			base.Read(ar);

			Version = ar.ReadUInt32();

			tp_obvodovelinie = new TFineObjectStream();
			tp_obvodovelinie.Read(ar, true);

			tr_obvodovestycniky = new TFineObjectStream();
			tr_obvodovestycniky.Read(ar, true);
			tr_vnitrnistycniky = new TFineObjectStream();
			tr_vnitrnistycniky.Read(ar, true);
			tr_vnitrnilinie = new TFineObjectStream();
			tr_vnitrnilinie.Read(ar, true);
			tr_vnitrnioblasti = new TFineObjectStream();
			tr_vnitrnioblasti.Read(ar, true);

			if (active)
			{
				// surface is created from outside lines
				if (!DataCenter.Instance.GmCurves.IsEmpty && tp_obvodovelinie.LongintList.FItems != null)
				{
					List<GmPolygonalSurface> surfacesInSolid = new List<GmPolygonalSurface>();
					
					List<GmLineCurve> lineSegments = new List<GmLineCurve>();

					foreach (int lineId in tp_obvodovelinie.LongintList.FItems)
					{
						// Stored ids are matched with an offset of one, so line id 4 matches the
						// curve with Id 5. If several curves match, the last one is used, and it
						// must be a GmLineCurve for the cast to succeed.
						var findedLineSegments = DataCenter.Instance.GmCurves.Where(c => c.Id == lineId + 1);
						if (findedLineSegments.Count() > 0)
						{
							var lineSegment = (GmLineCurve)findedLineSegments.Last();
							lineSegments.Add(lineSegment);
						}
						else
						{
							// A single unresolved line aborts the build and returns false, before
							// any surface or solid is added.
							return false;
						}
					}

					if (lineSegments.Count() > 0)
					{
						GmSurface surface = GmSurface.Create(lineSegments, this.ch_cislo.ToString(), null, false);
						// Only polygonal surfaces are stored. Otherwise surfacesInSolid stays
						// empty and GmSolid.Create receives an empty list.
						if (surface != null && surface is GmPolygonalSurface)
						{
							surface.ImportedId = this.ch_cislo;							
							DataCenter.Instance.GmSurfaces.Add(surface, true, null);

							surfacesInSolid.Add(surface as GmPolygonalSurface);
						}

						// solid is created from the created surface
						GmSolid solid = GmSolid.Create(surfacesInSolid, "Macroelement " + this.ch_cislo.ToString(), null);
						if (solid != null)
						{

							solid.ImportedId = this.ch_cislo;
							DataCenter.Instance.GmSolids.Add(solid, true, null);
						}
					}
				}
			}
			return true;
		}
	}
}
