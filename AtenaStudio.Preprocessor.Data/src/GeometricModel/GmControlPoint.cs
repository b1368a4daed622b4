/*
 * Wraps a control point with an id and U, V indices and tracks its focused and selected flags for
 * interactive editing. The flag setters report whether a flag actually changed, and Translate
 * moves the point by a drag vector.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	public sealed class GmControlPoint : IInteractivePart
	{
		public GmControlPoint(CcControlPoint point, int id, int u, int v)
		{
			ControlPoint = point;
			Id = id;

			IsFocused = false;
			IsSelected = false;

			U = u;
			V = v;
		}

		public int Id { get; private set; }

		public bool IsFocused { get; set; }

		public bool IsSelected { get; set; }

		public int U { get; private set; }

		public int V { get; private set; }

		public CcControlPoint ControlPoint { get; private set; }

		public void Translate(CcPoint3d startPoint, CcPoint3d endPoint)
		{
			// The displacement is end minus start, so dragging from (1,0,0) to (3,2,0) moves the
			// point by (2,2,0).
			CcVector3d translation = endPoint - startPoint;
			CcControlPoint point = ControlPoint;
			point.Translate(translation);
			ControlPoint = point;
		}

		public bool SetFocusedStatus(bool status)
		{
			bool oldStatus = IsFocused;
			IsFocused = status;
			// Returns true only on a real change, so calling Focus on an already focused point
			// returns false.
			return oldStatus != IsFocused;
		}

		public bool Focus()
		{
			return SetFocusedStatus(true);
		}

		public bool Unfocus()
		{
			return SetFocusedStatus(false);
		}

		public bool SetSelectedStatus(bool status)
		{
			bool oldStatus = IsSelected;
			IsSelected = status;
			return oldStatus != IsSelected;
		}

		public bool Select()
		{
			return SetSelectedStatus(true);
		}

		public bool Unselect()
		{
			return SetSelectedStatus(false);
		}

		public void UnselectUnfocus()
		{
			// Clears both flags directly and does not report whether either one changed.
			IsFocused = false;
			IsSelected = false;
		}
	}
}
