/*
 * Static helpers for native-style code in a managed module. They cover reinterpret casts and
 * identity pass-throughs between std allocator and container types, count-checked raw allocation,
 * and pairs of methods that either register an exit function through _atexit_m or call ice.
 * Placement-new overloads return the given address unchanged. The rest supports geometry and
 * drawing: OpenGL immediate-mode routines that read point pairs from nj lists and colour each
 * primitive by the sign of an ni entry, vector and range math, identity checks on RM matrices,
 * classifiers for integer element shape codes, and recursive NURBS basis evaluation on float knot
 * lists. Accessors such as pnq, poq, ppb and qaf are indexed from 1 in every loop here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using _003CPrivateImplementationDetails_003E;
using ATL;
using Microsoft.VisualC;
using Microsoft.VisualC.StlClr;
using std;

internal partial class Module1
{
	/// <summary>
	/// Reinterpret cast only: the address comes back unchanged with no check, so the object behind
	/// _Val must already have the std.mr layout.
	/// </summary>
	internal static unsafe std.mr* ToMrPointer(std.alj *_Val)
	{
		return (std.mr*)_Val;
	}

	/// <summary>
	/// The allocator argument is ignored. 576460752303423487 is floor((2^64 − 1) / 32), the largest
	/// count whose 32-byte product still fits in a ulong.
	/// </summary>
	internal static unsafe ulong MaxCountOf32ByteItemsAkr(std.akr *allocator)
	{
		return 576460752303423487L;
	}

	internal static unsafe std.alc* ToAlcPointer(std.aks* source)
	{
		return (std.alc*)source;
	}

	internal static unsafe std.alg *ToAlgPointer(std.aks *source)
	{
		return (std.alg *)source;
	}

	/// <summary>
	/// Fixed ceiling with the allocator ignored: 384307168202282325 × 24 = 9223372036854775800, the
	/// largest multiple of 24 not above 2^63 − 1.
	/// </summary>
	internal static unsafe ulong MaxCountOf24ByteItemsAks(std.aks *allocator)
	{
		return 384307168202282325L;
	}

	internal static unsafe std.als* PassThroughAls(std.als *_Val)
	{
		return _Val;
	}

	internal static unsafe std.alu* ToAluPointer(std.alv* source)
	{
		return (std.alu*)source;
	}

	/// <summary>
	/// 2305843009213693951 is 2^61 − 1, so a count times 8 cannot pass 2^64 − 1; ReserveCapacity
	/// and AllocateDoubles use the same ceiling.
	/// </summary>
	internal static unsafe ulong MaxCountOf8ByteItemsMr(std.mr *allocator)
	{
		return 2305843009213693951L;
	}

	internal static unsafe std.alu *PassThroughAlu(std.alu *source)
	{
		return source;
	}

	/// <summary>
	/// Releases through lxf after viewing the cde as a cdb; only the pointer type changes.
	/// </summary>
	internal static unsafe void ReleaseCde(std.cde *source)
	{
		lxf((std.cdb*)source);
	}

	internal static unsafe std.mr* ToMrPointerFromAlt(std.alt* _Val)
	{
		return (std.mr*)_Val;
	}

	internal static unsafe std.ali** PassThroughAliPointer(std.ali** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The allocator is unused; building the element at _Ptr from source is left entirely to lxx.
	/// </summary>
	internal static unsafe void CopyConstructElement(std.alf* allocator, std.alt* _Ptr, std.alj* source)
	{
		lxx(_Ptr, source);
	}

	/// <summary>
	/// Copies one 8-byte word, which assumes 64-bit pointers; the ali object pointed to is not
	/// touched.
	/// </summary>
	internal static unsafe void CopyPointerValue(std.ali **_Obj, std.ali **source)
	{
		*(long*)_Obj = *(long*)source;
	}

	internal static unsafe std.ali** ForwardAliPointer(std.ali** _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.alj* PassThroughAljPointer(std.alj *_Arg)
	{
		return _Arg;
	}

	internal static unsafe double* PassThroughDoublePointer(double* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Works as an exchange: the old 8-byte value is read, then overwritten, then returned, so
	/// swapping the first two steps would return the new value. Example: *_Val = A and *_New_val =
	/// B leave *_Val = B and return A.
	/// </summary>
	internal static unsafe std.ali* ExchangePointerValue(std.ali **_Val, void **_New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (std.ali*)previous;
	}

	internal static unsafe std.alc* PassThroughAlc(std.alc* _Val)
	{
		return _Val;
	}

	internal static unsafe ulong MaxCountOf32ByteItemsAlb(std.alb* allocator)
	{
		return 576460752303423487L;
	}

	internal static unsafe std.alb* ToAlbPointer(std.akr* source)
	{
		return (std.alb*)source;
	}

	internal static unsafe std.alj* AllocateObjects32(std.alb *allocator, ulong _Count)
	{
		if (_Count > 576460752303423487L)
		{
			idj();
		}
		ulong byteCount = _Count * 32L;
		void* result;
		if (byteCount == 0L)
		{
			result = null;
		}
		else if (byteCount >= 4096L)
		{
			result = iid(byteCount);
		}
		else
		{
			result = @new(byteCount);
		}
		return (std.alj*)result;
	}

	internal static unsafe std.alg *ToAlgFromAlk(std.alk *source)
	{
		return (std.alg *)source;
	}

	internal static unsafe ulong MaxCountOf24ByteItemsAld(std.ald* allocator)
	{
		return 384307168202282325L;
	}

	internal static unsafe std.ald* ToAldPointer(std.aks* source)
	{
		return (std.ald*)source;
	}

	internal static unsafe aei* ToAeiPointer(std.akt *source)
	{
		return (aei *)source;
	}

	/// <summary>
	/// 288230376151711743 is 2^58 − 1; multiplied by 16 it gives 2^62 − 16, so the byte count stays
	/// far inside a ulong.
	/// </summary>
	internal static unsafe ulong MaxCountOf16ByteItemsAkt(std.akt *allocator)
	{
		return 288230376151711743L;
	}

	internal static unsafe ulong MaxCountOf8ByteItemsAlu(std.alu* allocator)
	{
		return 2305843009213693951L;
	}

	internal static unsafe double* AllocateDoubles(std.alu *allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			idj();
		}
		ulong byteCount = _Count * 8L;
		void* result;
		if (byteCount == 0L)
		{
			result = null;
		}
		else if (byteCount >= 4096L)
		{
			result = iid(byteCount);
		}
		else
		{
			result = @new(byteCount);
		}
		return (double*)result;
	}

	internal static unsafe std.alj* PassThroughAlj(std.alj* _Arg)
	{
		return _Arg;
	}

	internal static unsafe double *PassThroughDouble(double *_Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the raw 64-bit pattern instead of assigning a double, so the bits, including any NaN
	/// payload, arrive unchanged; the allocator is unused.
	/// </summary>
	internal static unsafe void AssignDoubleValue(std.alu* allocator, double* _Ptr, double *source)
	{
		*(long*)_Ptr = *(long*)source;
	}

	internal static unsafe double* PassThroughDoubleAlt(double *_Arg)
	{
		return _Arg;
	}

	internal static unsafe void AssignDoubleValueAlt(std.alu* allocator, double* _Ptr, double *source)
	{
		*(long*)_Ptr = *(long*)source;
	}

	/// <summary>
	/// Empty body: neither pointer is read or written.
	/// </summary>
	internal static unsafe void DiscardPointerPair(double **_Val, long *_Off)
	{
	}

	/// <summary>
	/// Computes only the byte count of the 32-byte path: the same ceiling check, then count × 32,
	/// for example 3 → 96.
	/// </summary>
	internal static ulong ByteSizeForCount32(ulong _Count)
	{
		if (_Count > 576460752303423487L)
		{
			idj();
		}
		return _Count * 32L;
	}

	internal static unsafe std.alb* ToAlbFromAla(std.ala* source)
	{
		return (std.alb*)source;
	}

	internal static unsafe std.ald* ToAldFromAln(std.aln* source)
	{
		return (std.ald*)source;
	}

	internal static unsafe aei* ToAeiFromAll(std.all *source)
	{
		return (aei *)source;
	}

	internal static unsafe ulong MaxCountOf16ByteItemsAlf(std.alf* allocator)
	{
		return 288230376151711743L;
	}

	internal static unsafe std.alf* ToAlfPointer(std.akt* source)
	{
		return (std.alf*)source;
	}

	internal static unsafe std.alf *ToAlfFromAlo(std.alo *source)
	{
		return (std.alf *)source;
	}

	internal static unsafe std.alu* PassThroughAluAlt(std.alu *_Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The same exchange as ExchangePointerValue, typed for a double pointer: it stores the new
	/// 8-byte value and returns the one it replaced.
	/// </summary>
	internal static unsafe double* ExchangeDoublePointer(double **_Val, void **_New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (double*)previous;
	}

	internal static unsafe std.alu* PassThroughAluPair(std.alu* source, std.alu* _Al)
	{
		return source;
	}

	/// <summary>
	/// Marked SpecialName, it returns source without reading other, so the call changes neither
	/// object.
	/// </summary>
	[SpecialName]
	internal static unsafe std.alu* AddAssignAlu(std.alu* source, std.alu* other)
	{
		return source;
	}

	internal static unsafe std.alu* PassThroughAluThird(std.alu* _Arg)
	{
		return _Arg;
	}

	internal static unsafe double** PassThroughDoublePointerPointer(double** _Arg)
	{
		return _Arg;
	}

	internal static unsafe double** PassThroughDoublePointerPointerAlt(double** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads the first 8 bytes of holder as an address and calls ixr only when it is non-zero, so
	/// an empty holder is a no-op.
	/// </summary>
	internal static unsafe void FreeIfNotNull(std.cdh* holder)
	{
		if (*(long*)holder != 0L)
		{
			ixr(*(long*)holder);
		}
	}

	/// <summary>
	/// Capacities above 2^61 − 1 call lwf before lxu is reached, because that many 8-byte items
	/// would overflow a 64-bit byte count.
	/// </summary>
	internal static unsafe void ReserveCapacity(std.mr* vector, ulong _Newcapacity)
	{
		if (_Newcapacity > 2305843009213693951L)
		{
			lwf();
		}
		lxu(vector, _Newcapacity);
	}

	/// <summary>
	/// Counterpart of the placement form below: nothing was allocated, so there is nothing to free
	/// and the body is empty.
	/// </summary>
	internal static unsafe void delete(void* pointer, void* where, at.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Placement form: no memory is allocated and the caller's address is returned, so construction
	/// happens in place. size and tag only select this overload.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, at.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Hands the static function man to _atexit_m for exit-time cleanup. Every Register…Exit method
	/// below follows this pattern with its own function.
	/// </summary>
	internal static unsafe void RegisterManExit()
	{
		_atexit_m((delegate*<void>)(&man));
	}

	/// <summary>
	/// Only calls ice; every Run…Cleanup method below has this same body.
	/// </summary>
	internal unsafe static void RunManCleanup()
	{
		ice();
	}

	/// <summary>
	/// Writes components 1 to 3 as (1, 0, 0); the vector must already hold at least three slots.
	/// </summary>
	internal unsafe static void SetUnitXAxis(RCV* displ_axis)
	{
		*poq(displ_axis, 1) = 1.0;
		*poq(displ_axis, 2) = 0.0;
		*poq(displ_axis, 3) = 0.0;
	}

	/// <summary>
	/// Values whose magnitude is at most 2.2250738585072014E-303 count as zero and take the
	/// neighbour's sign instead, so the result is never 0. Examples: (0, −4) → −1, (0, 2) → 1, (−5,
	/// 3) → −1.
	/// </summary>
	internal static int SignWithNeighbour(double value, double neighbour_value)
	{
		if (Math.Abs(value) <= 2.2250738585072014E-303)
		{
			if (neighbour_value >= 0.0)
			{
				return 1;
			}
			return -1;
		}
		if (value >= 0.0)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Passes each coordinate to pyd with its own list, so position k in the three lists belongs to
	/// the same point.
	/// </summary>
	internal unsafe static void AppendPoint3(double x, double y, double z, nj* x_coords, nj* y_coords, nj* z_coords)
	{
		pyd(x_coords, x);
		pyd(y_coords, y);
		pyd(z_coords, z);
	}

	/// <summary>
	/// A positive index takes color_above; zero or negative takes color_under. Components 1, 2 and
	/// 3 of the chosen vector go to glColor3d as red, green and blue.
	/// </summary>
	internal unsafe static void SetColorByIndex(int index, RCV* color_above, RCV* color_under)
	{
		if (index > 0)
		{
			double blue = *poq(color_above, 3);
			double green = *poq(color_above, 2);
			glColor3d(*poq(color_above, 1), green, blue);
		}
		else
		{
			double blue = *poq(color_under, 3);
			double green = *poq(color_under, 2);
			glColor3d(*poq(color_under, 1), green, blue);
		}
	}

	/// <summary>
	/// Point k of the running sequence occupies slots 2k−1 and 2k of the x, y and z pair lists, and
	/// offset counts the points in earlier elements. For each consecutive pair of points inside one
	/// element, the band between them is drawn as two triangles (mode 4, GL_TRIANGLES), six
	/// vertices in all, coloured by the later point's index. An element with a single point emits
	/// nothing.
	/// </summary>
	internal unsafe static void DrawColoredQuads(nj* x_pairs, nj* y_pairs, nj* z_pairs, ni* colorIndices, ni* pairs_count_for_elements, RCV* color_above, RCV* color_under)
	{
		glBegin(4u);
		int offset = 0;
		int elementCount = pnp(pairs_count_for_elements);
		for (int i = 1; i <= elementCount; i++)
		{
			int pairCount = *ppb(pairs_count_for_elements, i);
			for (int j = 2; j <= pairCount; j++)
			{
				// Example: offset 0 and j 2 give previous 1 and current 3, so the triangles use
				// slots (3, 2, 1) and (3, 4, 2).
				int index = j + offset;
				SetColorByIndex(*ppb(colorIndices, index), color_above, color_under);
				int previous = (j + offset) * 2 - 3;
				int current = (j + offset) * 2 - 1;
				double z = *pnq(z_pairs, current);
				double y = *pnq(y_pairs, current);
				glVertex3d(*pnq(x_pairs, current), y, z);
				z = *pnq(z_pairs, previous + 1);
				y = *pnq(y_pairs, previous + 1);
				glVertex3d(*pnq(x_pairs, previous + 1), y, z);
				z = *pnq(z_pairs, previous);
				y = *pnq(y_pairs, previous);
				glVertex3d(*pnq(x_pairs, previous), y, z);
				z = *pnq(z_pairs, current);
				y = *pnq(y_pairs, current);
				glVertex3d(*pnq(x_pairs, current), y, z);
				z = *pnq(z_pairs, current + 1);
				y = *pnq(y_pairs, current + 1);
				glVertex3d(*pnq(x_pairs, current + 1), y, z);
				z = *pnq(z_pairs, previous + 1);
				y = *pnq(y_pairs, previous + 1);
				glVertex3d(*pnq(x_pairs, previous + 1), y, z);
			}
			// Advancing offset after the inner loop lets index and the slot numbers in the next
			// element continue from where this one ended.
			offset += pairCount;
		}
		glEnd();
	}

	/// <summary>
	/// Draws independent lines (mode 1, GL_LINES): segment i joins slots 2i−1 and 2i. The length of
	/// colorIndices sets the count, so the pair lists need twice as many entries.
	/// </summary>
	internal unsafe static void DrawColoredLineSegments(nj* x_pairs, nj* y_pairs, nj* z_pairs, ni* colorIndices, RCV* color_above, RCV* color_under)
	{
		glBegin(1u);
		int count = pnp(colorIndices);
		for (int i = 1; i <= count; i++)
		{
			SetColorByIndex(*ppb(colorIndices, i), color_above, color_under);
			int first = i * 2 - 1;
			double z = *pnq(z_pairs, first);
			double y = *pnq(y_pairs, first);
			glVertex3d(*pnq(x_pairs, first), y, z);
			z = *pnq(z_pairs, first + 1);
			y = *pnq(y_pairs, first + 1);
			glVertex3d(*pnq(x_pairs, first + 1), y, z);
		}
		glEnd();
	}

	/// <summary>
	/// Draws the same segments as DrawColoredLineSegments with stippling on (2852,
	/// GL_LINE_STIPPLE). Pattern 3855 = 0x0F0F gives four pixels on and four off. When draw_areas
	/// is nonzero, the colour index goes to max instead of SetColorByIndex.
	/// </summary>
	internal unsafe static void DrawStippledLineSegments(nj* x_pairs, nj* y_pairs, nj* z_pairs, ni* colorIndices, RCV* color_above, RCV* color_under, int draw_areas)
	{
		glEnable(2852u);
		glLineStipple(1, 3855);
		glBegin(1u);
		int count = pnp(colorIndices);
		for (int i = 1; i <= count; i++)
		{
			int index = *ppb(colorIndices, i);
			if (draw_areas != 0)
			{
				max(index, color_above, color_under);
			}
			else
			{
				SetColorByIndex(index, color_above, color_under);
			}
			int first = i * 2 - 1;
			double z = *pnq(z_pairs, first);
			double y = *pnq(y_pairs, first);
			glVertex3d(*pnq(x_pairs, first), y, z);
			double z2 = *pnq(z_pairs, first + 1);
			double y2 = *pnq(y_pairs, first + 1);
			glVertex3d(*pnq(x_pairs, first + 1), y2, z2);
		}
		glEnd();
		// 65535 = 0xFFFF is a solid pattern. Restoring it and disabling stipple keeps later line
		// drawing solid.
		glLineStipple(1, 65535);
		glDisable(2852u);
	}

	/// <summary>
	/// Copies, through pyg, whichever coordinate list has the widest spread over the first
	/// num_of_points values. Ties go to X, then Y: ranges (5, 5, 2) pick X and (1, 4, 4) pick Y.
	/// postProcess is not used.
	/// </summary>
	internal unsafe static void CopyLongestAxisCoords(CCPostProcess *postProcess, int num_of_points, nj *x_coords, nj *y_coords, nj *z_coords, nj *coords)
	{
		double rangeX = RangeOfValues(num_of_points, x_coords);
		double rangeY = RangeOfValues(num_of_points, y_coords);
		double rangeZ = RangeOfValues(num_of_points, z_coords);
		if (rangeX >= rangeY && rangeX >= rangeZ)
		{
			pyg(coords, x_coords);
		}
		else if (rangeY >= rangeX && rangeY >= rangeZ)
		{
			pyg(coords, y_coords);
		}
		else
		{
			pyg(coords, z_coords);
		}
	}

	internal static unsafe void delete(void* pointer, void* where, dh.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Same placement behaviour for the dh tag; each tag type has its own identical overload.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, dh.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterPostProcessExit()
	{
		_atexit_m((delegate*<void>)(&mcx));
	}

	internal unsafe static void RunPostProcessCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, bh.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Codes 0 and 80 pass silently, 12 raises AfxThrowMemoryException, and anything else raises
	/// AfxThrowInvalidArgException. The code is returned unchanged when nothing is thrown.
	/// </summary>
	internal static int AfxCrtErrorCheck(int error)
	{
		switch (error)
		{
		case 0:
		case 80:
			break;
		case 12:
			AfxThrowMemoryException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		}
		return error;
	}

	/// <summary>
	/// Maps the result of mdc with the same table as AfxCrtErrorCheck, then discards the code.
	/// </summary>
	internal unsafe static void CopyStringOrThrow(void* _S1, ulong _S1max, void* _S2, ulong _N)
	{
		int error = mdc(_S1, _S1max, _S2, _N);
		switch (error)
		{
		case 0:
		case 80:
			break;
		case 12:
			AfxThrowMemoryException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		}
	}

	internal static unsafe void RegisterEmitterExit()
	{
		_atexit_m((delegate*<void>)(&mep));
	}

	internal unsafe static void RunEmitterCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, ag.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterGridExit()
	{
		_atexit_m((delegate*<void>)(&mgn));
	}

	internal unsafe static void RunGridCleanup()
	{
		ice();
	}

	/// <summary>
	/// Starts from 0.0 rather than the first element, so an empty list returns 0.0, and so does a
	/// list of only negative values.
	/// </summary>
	internal unsafe static double MaxOfValues(nj* values)
	{
		int count = pns(values);
		double result = 0.0;
		for (int i = 1; i <= count; i++)
		{
			double* value = pnq(values, i);
			if (result < *value)
			{
				result = *pnq(values, i);
			}
		}
		return result;
	}

	/// <summary>
	/// Starts from 1E+20, so an empty list returns 1E+20 and values above 1E+20 are never chosen.
	/// </summary>
	internal unsafe static double MinOfValues(nj* values)
	{
		int count = pns(values);
		double result = 1E+20;
		for (int i = 1; i <= count; i++)
		{
			double* value = pnq(values, i);
			if (result > *value)
			{
				result = *pnq(values, i);
			}
		}
		return result;
	}

	/// <summary>
	/// Comparer in qsort style: −1, 1 or 0 for less, greater or neither. With a NaN on either side
	/// both tests fail and 0 comes back.
	/// </summary>
	internal unsafe static int CompareDoubles(void* arg1, void* arg2)
	{
		if (*(double*)arg1 < *(double*)arg2)
		{
			return -1;
		}
		if (*(double*)arg1 > *(double*)arg2)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Euclidean length of (x, y, z); for example (3, 4, 0) → 5.
	/// </summary>
	internal static double VectorLength(double x, double y, double z)
	{
		return Math.Sqrt(x * x + y * y + z * z);
	}

	/// <summary>
	/// Euclidean distance. The terms are summed in y, x, z order, so rounding can differ from
	/// VectorLength of the same difference in the last bit.
	/// </summary>
	internal static double DistanceBetweenPoints(double startX, double startY, double startZ, double endX, double endY, double endZ)
	{
		double dx = endX - startX;
		double dy = endY - startY;
		double dz = endZ - startZ;
		return Math.Sqrt(dy * dy + dx * dx + dz * dz);
	}

	/// <summary>
	/// Min and max start at ±1E+20 and scan only the first num_of_values entries. With no values
	/// the result is |−1E+20 − 1E+20| = 2E+20, not 0, and values beyond ±1E+20 are never picked up.
	/// </summary>
	internal unsafe static double RangeOfValues(int num_of_values, nj* values)
	{
		double minimum = 1E+20;
		double maximum = -1E+20;
		for (int i = 1; i <= num_of_values; i++)
		{
			if (*pnq(values, i) < minimum)
			{
				minimum = *pnq(values, i);
			}
			if (*pnq(values, i) > maximum)
			{
				maximum = *pnq(values, i);
			}
		}
		return Math.Abs(maximum - minimum);
	}

	/// <summary>
	/// Returns 1 only when every component's magnitude is at most 2.2250738585072014E-303; an empty
	/// vector returns 1. pyl is re-evaluated on each pass.
	/// </summary>
	internal unsafe static int IsZeroVector(RCV* vector)
	{
		for (int i = 1; i <= pyl(vector); i++)
		{
			double value = *poq(vector, i);
			if (!(Math.Abs(value) <= 2.2250738585072014E-303))
			{
				return 0;
			}
		}
		return 1;
	}

	/// <summary>
	/// Stores end minus start in result slots 1 to 3, then divides by the Euclidean length. A
	/// length within 2.2250738585072014E-303 of zero leaves the raw difference undivided instead of
	/// producing NaN. Example: (0,0,0) to (3,4,0) gives length 5 and (0.6, 0.8, 0).
	/// </summary>
	internal unsafe static void ComputeNormalizedDirection(double x_start, double y_start, double z_start, double x_end, double y_end, double z_end, RCV* result)
	{
		*poq(result, 1) = x_end - x_start;
		*poq(result, 2) = y_end - y_start;
		*poq(result, 3) = z_end - z_start;
		double* first = poq(result, 2);
		double* second = poq(result, 2);
		double squareSum = *first * *second;
		first = poq(result, 1);
		second = poq(result, 1);
		squareSum = squareSum + *first * *second;
		first = poq(result, 3);
		second = poq(result, 3);
		double length = Math.Sqrt(squareSum + *first * *second);
		if (!(Math.Abs(length) <= 2.2250738585072014E-303))
		{
			double* x = poq(result, 1);
			*x /= length;
			double* y = poq(result, 2);
			*y /= length;
			double* z = poq(result, 3);
			*z /= length;
		}
	}

	/// <summary>
	/// Returns 1 only for one strictly positive and one strictly negative value; a zero on either
	/// side gives 0.
	/// </summary>
	internal static int HasOppositeSigns(double value1, double value2)
	{
		if (value1 > 0.0 && value2 < 0.0 || value1 < 0.0 && value2 > 0.0)
		{
			return 1;
		}
		return 0;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, al.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterIndexExit()
	{
		_atexit_m((delegate*<void>)(&mir));
	}

	internal unsafe static void RunIndexCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, ad.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterKernelExit()
	{
		_atexit_m((delegate*<void>)(&mko));
	}

	internal unsafe static void RunKernelCleanup()
	{
		ice();
	}

	/// <summary>
	/// Views the pyramid as a CCSimpleRenderVBO and hands it to miw; RenderPyramidOutline does the
	/// same with mix.
	/// </summary>
	internal unsafe static void RenderPyramidFaces(CCPyramidVBO *pyramid)
	{
		miw((CCSimpleRenderVBO *)pyramid);
	}

	internal unsafe static void RenderPyramidOutline(CCPyramidVBO *pyramid)
	{
		mix((CCSimpleRenderVBO *)pyramid);
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, bl.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, aa.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterMeshExit()
	{
		_atexit_m((delegate*<void>)(&mmg));
	}

	internal unsafe static void RunMeshCleanup()
	{
		ice();
	}

	internal static unsafe void RegisterNodeExit()
	{
		_atexit_m((delegate*<void>)(&mnv));
	}

	internal unsafe static void RunNodeCleanup()
	{
		ice();
	}

	/// <summary>
	/// These name-stack methods accept their arguments and do nothing.
	/// </summary>
	internal static void glLoadNameDebug(uint id)
	{
	}

	internal static void glPushNameDebug(uint id, int final_level)
	{
	}

	internal static void glPopNameDebug(int final_level)
	{
	}

	/// <summary>
	/// Enables capability 2884 only when cullingIsEnabled is zero, then always enables 3042.
	/// DisableRenderState undoes them in reverse order under the same condition, so both calls must
	/// get the same flag.
	/// </summary>
	internal unsafe static void EnableRenderState(CCPostProcess* postProcess, int cullingIsEnabled)
	{
		if (cullingIsEnabled == 0)
		{
			glEnable(2884u);
		}
		glEnable(3042u);
	}

	internal unsafe static void DisableRenderState(CCPostProcess* postProcess, int cullingIsEnabled)
	{
		glDisable(3042u);
		if (cullingIsEnabled == 0)
		{
			glDisable(2884u);
		}
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, bo.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterPatchExit()
	{
		_atexit_m((delegate*<void>)(&mpr));
	}

	internal unsafe static void RunPatchCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, cx.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterRenderExit()
	{
		_atexit_m((delegate*<void>)(&mrg));
	}

	internal unsafe static void RunRenderCleanup()
	{
		ice();
	}

	/// <summary>
	/// Accepts only 3 × 3 matrices. Diagonal entries are checked against 1.0 with is_equal, passing
	/// 2.2250738585072014E-303 and 2.220446049250313E-13 as its extra arguments. Off-diagonal
	/// entries must be within 2.2250738585072014E-303 of zero. The first failing entry returns 0.
	/// </summary>
	internal unsafe static int IsIdentityMatrix(RM* matrix)
	{
		if (pvp(matrix) != 3 || pso(matrix) != 3)
		{
			return 0;
		}
		int row = 1;
		while (true)
		{
			int column = 1;
			do
			{
				if (row == column)
				{
					if (!is_equal(*pop(matrix, row, column), 1.0, 2.2250738585072014E-303, 2.220446049250313E-13))
					{
						return 0;
					}
				}
				else
				{
					double value = *pop(matrix, row, column);
					if (!(Math.Abs(value) <= 2.2250738585072014E-303))
					{
						return 0;
					}
				}
			}
			while (++column <= 3);
			if (++row <= 3)
			{
				continue;
			}
			break;
		}
		return 1;
	}

	/// <summary>
	/// Dot product of a and b; it equals the length of a projected onto b only when b has unit
	/// length.
	/// </summary>
	internal static double getVectorProjection(double ax, double ay, double az, double bx, double by, double bz)
	{
		return ax * bx + ay * by + az * bz;
	}

	/// <summary>
	/// Codes 8 to 11 return 1. Codes 10 and 11 are also accepted by IsTriangleShape, so one code
	/// can fall in both groups. postProcess is unused here and in the two classifiers below.
	/// </summary>
	internal unsafe static int IsQuadraticShape(CCPostProcess* postProcess, int elementShape)
	{
		switch (elementShape)
		{
		case 8:
		case 9:
		case 10:
		case 11:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only codes 1 and 7 return 1.
	/// </summary>
	internal unsafe static int IsLinearShape(CCPostProcess* postProcess, int elementShape)
	{
		switch (elementShape)
		{
		case 1:
		case 7:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Codes 2, 3, 10 and 11 return 1.
	/// </summary>
	internal unsafe static int IsTriangleShape(CCPostProcess* postProcess, int elementShape)
	{
		switch (elementShape)
		{
		case 2:
		case 3:
		case 10:
		case 11:
			return 1;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Any square size is accepted, and each entry may differ from the identity by at most 0.001
	/// either way. Example: 0.9995 on the diagonal passes, 0.998 fails, and a 2 × 3 matrix returns
	/// 0 at once.
	/// </summary>
	internal unsafe static int IsSquareIdentity(CCPostProcess *postProcess, RM *l2GMatrix)
	{
		if (pvp(l2GMatrix) != pso(l2GMatrix))
		{
			return 0;
		}
		for (int row = 1; row <= pvp(l2GMatrix); row++)
		{
			for (int column = 1; column <= pso(l2GMatrix); column++)
			{
				double value = *pop(l2GMatrix, row, column);
				if (row == column)
				{
					if (value + 0.001 < 1.0 || value - 0.001 > 1.0)
					{
						return 0;
					}
				}
				else if (value + 0.001 < 0.0 || value - 0.001 > 0.0)
				{
					return 0;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// str2 is viewed as an ATL.pt and converted by pqo before pyf compares it; a result of 0 means
	/// equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringsEqual(ATL.iw *str1, ATL.iw *str2)
	{
		return pyf(str1, pqo((ATL.pt *)str2)) == 0;
	}

	internal static unsafe void delete(void* pointer, void* where, af.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, af.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, o.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterTextureExit()
	{
		_atexit_m((delegate*<void>)(&mtq));
	}

	internal unsafe static void RunTextureCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, eb.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterViewExit()
	{
		_atexit_m((delegate*<void>)(&mvf));
	}

	internal unsafe static void RunViewCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, dp.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterWindowExit()
	{
		_atexit_m((delegate*<void>)(&mwu));
	}

	internal unsafe static void RunWindowCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, db.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterPolygonExit()
	{
		_atexit_m((delegate*<void>)(&myq));
	}

	internal unsafe static void RunPolygonCleanup()
	{
		ice();
	}

	/// <summary>
	/// Callback shape: polygon_data is accepted but never read. type goes straight to glBegin, and
	/// EndPolygon closes the primitive with glEnd.
	/// </summary>
	internal unsafe static void BeginPolygon(uint type, void* polygon_data)
	{
		glBegin(type);
	}

	/// <summary>
	/// vertex_data must point to three consecutive doubles, x, y and z, which glVertex3dv reads.
	/// </summary>
	internal unsafe static void AddPolygonVertex(void* vertex_data, void* polygon_data)
	{
		glVertex3dv((double*)vertex_data);
	}

	internal unsafe static void EndPolygon(void* polygon_data)
	{
		glEnd();
	}

	/// <summary>
	/// The temporary holds the left value while it is overwritten.
	/// </summary>
	internal unsafe static void SwapInts(int* _Left, int* _Right)
	{
		int temp = *_Left;
		*_Left = *_Right;
		*_Right = temp;
	}

	internal unsafe static void SwapPointers(void** _Left, void** _Right)
	{
		void* value = *_Left;
		*_Left = *_Right;
		*_Right = value;
	}

	/// <summary>
	/// The lower bound is tested first, so when min_val exceeds max_val a low value still ends at
	/// min_val: (5, 10, 0) → 10. A NaN val fails both tests and is returned unchanged.
	/// </summary>
	internal static double ClampDouble(double val, double min_val, double max_val)
	{
		if (val < min_val)
		{
			val = min_val;
		}
		else if (val > max_val)
		{
			val = max_val;
		}
		return val;
	}

	internal unsafe static int* PassThroughIntPointer(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void** PassThroughVoidPointerPointer(void** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, ct.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Widens to double, takes the absolute value and narrows back; the result equals the float
	/// absolute value.
	/// </summary>
	internal static float fabsf(float _X)
	{
		return (float)Math.Abs((double)_X);
	}

	internal static unsafe void RegisterAnnotationExit()
	{
		_atexit_m((delegate*<void>)(&nar));
	}

	internal unsafe static void RunAnnotationCleanup()
	{
		ice();
	}

	/// <summary>
	/// Calls the float overload of Math.Abs directly.
	/// </summary>
	internal static float AbsoluteFloat(float _Xx)
	{
		return (float)Math.Abs(_Xx);
	}

	/// <summary>
	/// Cox–de Boor recursion for the B-spline basis N(cpoint_id, degree_) at u, over a float knot
	/// list indexed from 1. u is first clamped to the first and last knots. Degree 0 gives 1 when
	/// the parameter lies within 1E-10 of the span [knot i, knot i+1], else 0. Higher degrees add
	/// two weighted lower-degree terms. A term is skipped when its denominator is near zero or tiny
	/// next to its numerator, treating 0/0 as 0 for repeated knots. surface is only passed along.
	/// </summary>
	internal unsafe static float EvaluateBasisFunction(CCSurfaceNURBS *surface, ng *knots, float u, int cpoint_id, int degree_)
	{
		int knotCount = pxg(knots);
		float lastKnot = *qac(knots, knotCount);
		float firstKnot = *qac(knots, 1);
		float param = u;
		if (u < firstKnot)
		{
			param = firstKnot;
		}
		else if (u > lastKnot)
		{
			param = lastKnot;
		}
		if (degree_ == 0)
		{
			float* knot = qaf(knots, cpoint_id);
			if (param > *knot - 1E-10)
			{
				knot = qaf(knots, cpoint_id + 1);
				if (param < *knot + 1E-10)
				{
					return 1f;
				}
			}
			return 0f;
		}
		// Example: knots (0, 0, 1, 1), degree 1, cpoint_id 2, u 0.5. The first term is (0.5 −
		// 0)/(1 − 0) × N(2,0) = 0.5 × 1. The second has denominator 1 − 1 = 0 and is skipped, so
		// the result is 0.5.
		float result = 0f;
		float* startKnot = qaf(knots, cpoint_id);
		float numerator = param - *startKnot;
		float* endKnot = qaf(knots, cpoint_id + degree_);
		startKnot = qaf(knots, cpoint_id);
		float denominator = *endKnot - *startKnot;
		double absDenominator = Math.Abs((double)denominator);
		if (!(absDenominator <= 2.2250738585072014E-303) && !(absDenominator <= Math.Abs((double)numerator) * 2.220446049250313E-13))
		{
			result = numerator / denominator * EvaluateBasisFunction(surface, knots, param, cpoint_id, degree_ - 1) + 0f;
		}
		numerator = *qaf(knots, cpoint_id + degree_ + 1) - param;
		endKnot = qaf(knots, cpoint_id + degree_ + 1);
		startKnot = qaf(knots, cpoint_id + 1);
		denominator = *endKnot - *startKnot;
		absDenominator = Math.Abs((double)denominator);
		if (!(absDenominator <= 2.2250738585072014E-303) && !(absDenominator <= Math.Abs((double)numerator) * 2.220446049250313E-13))
		{
			result = numerator / denominator * EvaluateBasisFunction(surface, knots, param, cpoint_id + 1, degree_ - 1) + result;
		}
		return result;
	}

	/// <summary>
	/// First derivative of the same basis by the product rule. Each term adds the lower-degree
	/// basis times ±1/denominator to the lower-degree derivative times numerator/denominator, and
	/// the recursion ends with 0 at degree 0. The skip test scales by max(numerator, 1) for the
	/// left term and min(numerator, −1) for the right, so the threshold scale is never below 1.
	/// </summary>
	internal unsafe static float EvaluateBasisDerivative(CCSurfaceNURBS *surface, ng *knots, float u, int cpoint_id, int degree_)
	{
		int knotCount = pxg(knots);
		float lastKnot = *qac(knots, knotCount);
		float firstKnot = *qac(knots, 1);
		float param = u;
		if (u < firstKnot)
		{
			param = firstKnot;
		}
		else if (u > lastKnot)
		{
			param = lastKnot;
		}
		if (degree_ == 0)
		{
			return 0f;
		}
		float result = 0f;
		float* startKnot = qaf(knots, cpoint_id);
		float numerator = param - *startKnot;
		float* endKnot = qaf(knots, cpoint_id + degree_);
		startKnot = qaf(knots, cpoint_id);
		float denominator = *endKnot - *startKnot;
		float reference = ((numerator > 1f) ? numerator : 1f);
		double absDenominator = Math.Abs((double)denominator);
		if (!(absDenominator <= 2.2250738585072014E-303) && !(absDenominator <= Math.Abs((double)reference) * 2.220446049250313E-13))
		{
			float ratio = numerator / denominator;
			float inverse = 1f / denominator;
			float basisTerm = EvaluateBasisFunction(surface, knots, param, cpoint_id, degree_ - 1) * inverse;
			result = basisTerm + EvaluateBasisDerivative(surface, knots, param, cpoint_id, degree_ - 1) * ratio + 0f;
		}
		numerator = *qaf(knots, cpoint_id + degree_ + 1) - param;
		endKnot = qaf(knots, cpoint_id + degree_ + 1);
		startKnot = qaf(knots, cpoint_id + 1);
		denominator = *endKnot - *startKnot;
		reference = ((!(numerator > -1f)) ? (-1f) : numerator);
		absDenominator = Math.Abs((double)denominator);
		if (!(absDenominator <= 2.2250738585072014E-303) && !(absDenominator <= Math.Abs((double)reference) * 2.220446049250313E-13))
		{
			float ratio = numerator / denominator;
			// The minus sign comes from differentiating (knot i+p+1 − u), whose slope is −1.
			float inverse = -1f / denominator;
			float basisTerm = EvaluateBasisFunction(surface, knots, param, cpoint_id + 1, degree_ - 1) * inverse;
			result = basisTerm + EvaluateBasisDerivative(surface, knots, param, cpoint_id + 1, degree_ - 1) * ratio + result;
		}
		return result;
	}

	/// <summary>
	/// Tries nbk first. Only if it returns 0 are u and v reset to 1E+20 and nbd tried, and nbd's
	/// result is returned instead, so whatever nbk left in u and v is discarded before the
	/// fallback.
	/// </summary>
	internal unsafe static int FindNearestSurfacePoint(CCSurfaceNURBS *surface, float *u, float *v, float x, float y, float z, float w)
	{
		int found = nbk(surface, u, v, x, y, z, w);
		if (found == 0)
		{
			*v = 1E+20f;
			*u = 1E+20f;
			found = nbd(surface, u, v, x, y, z, w);
		}
		return found;
	}

	/// <summary>
	/// Float version of ClampDouble with the same test order, so a reversed range still yields
	/// min_val for low inputs.
	/// </summary>
	internal static float ClampSingle(float val, float min_val, float max_val)
	{
		if (val < min_val)
		{
			val = min_val;
		}
		else if (val > max_val)
		{
			val = max_val;
		}
		return val;
	}

	/// <summary>
	/// Exponent 2 is squared directly in double; any other exponent goes through Math.Pow.
	/// Examples: (3, 2) → 9, (2, −1) → 0.5.
	/// </summary>
	internal static double PowerDouble(float _Left, int _Right)
	{
		if (_Right == 2)
		{
			double value = _Left;
			return value * value;
		}
		return Math.Pow(_Left, _Right);
	}

	/// <summary>
	/// Same registration pattern, here for ncy.
	/// </summary>
	internal static unsafe void RegisterCurveExit()
	{
		_atexit_m((delegate*<void>)(&ncy));
	}

	internal unsafe static void RunCurveCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, ds.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterFrameExit()
	{
		_atexit_m((delegate*<void>)(&nfj));
	}

	internal unsafe static void RunFrameCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, ck.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterGizmoExit()
	{
		_atexit_m((delegate*<void>)(&nha));
	}

	internal unsafe static void RunGizmoCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, dw.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterInputExit()
	{
		_atexit_m((delegate*<void>)(&nis));
	}

	internal unsafe static void RunInputCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, dx.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, dk.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterKnotExit()
	{
		_atexit_m((delegate*<void>)(&nkh));
	}

	internal unsafe static void RunKnotCleanup()
	{
		ice();
	}

	internal static unsafe void* PlacementNew(ulong size, void* _Where, cw.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void RegisterLayerExit()
	{
		_atexit_m((delegate*<void>)(&nlw));
	}

	internal unsafe static void RunLayerCleanup()
	{
		ice();
	}

	internal static unsafe void RegisterNormalExit()
	{
		_atexit_m((delegate*<void>)(&nnk));
	}

	internal unsafe static void RunNormalCleanup()
	{
		ice();
	}

	/// <summary>
	/// Returns _Where like the other placement overloads; only the dz tag type distinguishes it.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, dz.__clr_placement_new_t tag)
	{
		return _Where;
	}
}
