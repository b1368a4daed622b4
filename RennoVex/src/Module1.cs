/*
 * Static helpers that sit between this program's native-style structures and the runtime libraries
 * it calls into. Most of them read or write the first 8-byte field of a raw pointer, pass an
 * argument straight back, or do nothing. Several groups carry the logic. Checked add and multiply
 * helpers return a status code rather than wrapping, and byte requests are routed to null, iid or
 * @new by size. Archive, critical-section and BSTR calls are turned into status codes or thrown
 * exceptions. OpenGL state toggles and tolerance comparisons round it out, and GetDisplayScale
 * caches its result in the static pair fea and feb.
 */
#pragma warning disable CS0618

using System;

internal partial class Module1
{
    /// <summary>
    /// Placement form: no memory is allocated, and the caller's _Where is handed back so
    /// construction happens in storage the caller already owns. Every PlacementNew overload below
    /// has the same body and differs only in the tag type of its third parameter.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, em.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Maps a Win32 error number into the 32-bit status layout used by the other helpers. Zero, and
    /// any value that is negative when read as int, passes through unchanged.
    /// </summary>
    internal static unsafe int HRESULT_FROM_WIN32(uint x)
    {
        uint result;
        // Positive input keeps only its low 16 bits and gets the high bits 0x8007 set, so 5
        // becomes 0x80070005, a negative int. Zero stays 0, which callers read as success.
        uint num = ((int)x <= 0) ? x : ((x & 0xFFFFu) | 0x80070000u);
        result = num;
        return (int)result;
    }

    /// <summary>
    /// Multiplies in 64 bits first, so the product itself can never wrap before it is compared
    /// against the 32-bit limit.
    /// </summary>
    internal static unsafe int TryMultiplyUInt32(uint* piResult, uint iLeft, uint iRight)
    {
        ulong num = (ulong)iLeft * (ulong)iRight;
        int result;
        // For example, 70000 * 70000 = 4,900,000,000 is above uint.MaxValue (4,294,967,295), so
        // the failure code comes back and *piResult is left untouched. Callers must not read the
        // output unless the result is 0.
        if (num > (ulong)uint.MaxValue)
        {
            result = -2147024362;
        }
        else
        {
            *piResult = (uint)num;
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Callers are expected to call this only with a failing code, as MultiplyCount and the buffer
    /// allocators do. Nothing here returns early for success.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        // This one code is the value the buffer allocators below pass when malloc returns null. It
        // selects the memory exception; every other code goes to AfxThrowOleException.
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe void ConstructCriticalSection(ATL.CComCriticalSection* a)
    {
    }

    /// <summary>
    /// Turns pnj's integer result into a status: 0 from pnj means failure, and the thread's last
    /// error is converted through HRESULT_FROM_WIN32. Any nonzero result leaves the status at 0.
    /// </summary>
    internal static unsafe int InitializeCriticalSectionHr(ATL.CComCriticalSection* a)
    {
        int num = 0;
        if (pnj((_RTL_CRITICAL_SECTION*)a, 0u, 0u) == 0)
        {
            num = HRESULT_FROM_WIN32(GetLastError());
        }
        return num;
    }

    internal static unsafe int DeleteCriticalSectionHr(ATL.CComCriticalSection* a)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)a);
        return 0;
    }

    /// <summary>
    /// Returns a fresh copy of the string held in the ComBstr's first field, or null when that
    /// field is zero.
    /// </summary>
    internal static unsafe char* CopyBstr(ComBstr* a)
    {
        if (*(long*)a == 0)
        {
            return null;
        }
        if (*(long*)a != 0)
        {
            // The copy is made by byte length, not by character count, so the exact byte size of
            // the source is kept, including any embedded zero characters.
            return SysAllocStringByteLen(*(long*)a, SysStringByteLen(*(long*)a));
        }
        return SysAllocStringByteLen(null, 0u);
    }

    /// <summary>
    /// Reads only the pointer field. An allocated but empty string counts as not null.
    /// </summary>
    internal static unsafe bool IsBstrNull(ComBstr* a)
    {
        return *(long*)a == 0;
    }

    internal static unsafe int CopyVariant(ATL.CComVariant* a, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)a, pSrc);
    }

    /// <summary>
    /// Stores the manager pointer in the first 8 bytes of the nil-string data. Nothing else in the
    /// structure is touched.
    /// </summary>
    internal static unsafe void SetNilStringManager(ATL.CNilStringData* a, ATL.IAtlStringMgr* pMgr)
    {
        *(long*)a = (long)pMgr;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* a, ATL.CFileTimeSpan* span)
    {
        *(long*)a = *(long*)span;
        return a;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    internal static unsafe void SerializeObject(CObject* a, CArchive* ar)
    {
    }

    internal static unsafe void DeleteMemory(void* p)
    {
        delete(p);
    }

    internal static unsafe void* AllocateMemory(ulong nSize)
    {
        return @new(nSize);
    }

    internal static unsafe void AssertObjectValid(CObject* a)
    {
    }

    internal static unsafe void DumpObject(CObject* a, CDumpContext* dc)
    {
    }

    /// <summary>
    /// Returns the destination unchanged. No field of dcSrc is copied.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* a, CDumpContext* dcSrc)
    {
        return a;
    }

    /// <summary>
    /// Move assignment: ownership of the handle value passes from h to a, and h is left holding
    /// zero.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* TransferHandle(ATL.CHandle* a, ATL.CHandle* h)
    {
        // The value is read into a local before h is cleared. That order keeps the move correct
        // even when a and h point at the same object, because the value is written back
        // afterwards.
        void* ptr = (void*)*(long*)h;
        *(long*)h = 0;
        *(long*)a = (long)ptr;
        return a;
    }

    internal static unsafe void SetHandle(ATL.CHandle* a, void* h)
    {
        *(long*)a = (long)h;
    }

    /// <summary>
    /// Gives up ownership: the stored handle value is returned to the caller and the field is set
    /// to zero.
    /// </summary>
    internal static unsafe void* DetachHandle(ATL.CHandle* a)
    {
        long result = *(long*)a;
        *(long*)a = 0;
        return (void*)result;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* a)
    {
        return a;
    }

    /// <summary>
    /// Registers ibw to run at process exit through _atexit_m. The numbered
    /// RegisterStringManagerExit variants further down do the same with a different function
    /// pointer each.
    /// </summary>
    internal static unsafe void RegisterStringManagerExit()
    {
        _atexit_m((delegate*<void>)(&ibw));
    }

    internal static unsafe ATL.IAtlStringMgr* AsStringManagerInterface(ATL.CAtlStringMgr* a)
    {
        return (ATL.IAtlStringMgr*)a;
    }

    /// <summary>
    /// Runs ice() and then returns the initializer object itself. The RunStringManagerInitializer
    /// variants call ice() without returning anything.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitializeStringManagerStatics(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* a)
    {
        ice();
        return a;
    }

    internal static unsafe void* GetStringManagerInitializerPointer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* a)
    {
        return a;
    }

    internal static unsafe void RunStringManagerInitializer()
    {
        ice();
    }

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* a)
    {
        __ExceptionPtrDestroy(a);
    }

    internal static unsafe void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    internal static unsafe void ConstructContainerBase(std._Container_base0* a)
    {
    }

    internal static unsafe void CopyContainerBase(std._Container_base0* a, std._Container_base0* A_0)
    {
    }

    internal static unsafe void ConstructContainerBaseFromAllocator(std._Container_base0* a, std._Fake_allocator* A_0)
    {
    }

    internal static unsafe std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* a, std._Iterator_base12* _Right)
    {
        *(long*)a = *(long*)_Right;
        return a;
    }

    internal static unsafe std._Fake_proxy_ptr_impl* ConstructFakeProxy(std._Fake_proxy_ptr_impl* a, std._Fake_allocator* A_0, std._Container_base0* A_1)
    {
        return a;
    }

    internal static unsafe void DestroyFakeProxy(std._Fake_proxy_ptr_impl* a)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.lo* AssignEmptyState(std.lo* a, std.lo* A_0)
    {
        return a;
    }

    /// <summary>
    /// Packs four colour channels in the range 0 to 1 into one int, one byte each: a in the top
    /// byte, then b, then g, with r in the lowest byte. The d parameter is not read.
    /// </summary>
    internal static unsafe int PackColorArgb(CCGLVertexSave* d, float r, float g, float b, float a)
    {
        // Each channel is scaled by 255 and truncated toward zero. With r = 1, g = 0, b = 0, a = 1
        // the steps give 0xFF00, then 0xFF0000, then 0xFF0000FF.
        return ((((int)(a * 255f) << 8) | (int)(b * 255f)) << 8 | (int)(g * 255f)) << 8 | (int)(r * 255f);
    }

    /// <summary>
    /// Detects wraparound before adding: the sum fits only when tRight is at most the headroom left
    /// above tLeft.
    /// </summary>
    internal static unsafe int TryAddUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        int result;
        // With tLeft = ulong.MaxValue - 2 the headroom is 2, so tRight = 3 fails and the output is
        // not written.
        if (ulong.MaxValue - tLeft < tRight)
        {
            result = -2147024362;
        }
        else
        {
            *(long*)ptResult = (long)(tLeft + tRight);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Checks that a 64-bit product fits by dividing the limit by tLeft rather than multiplying
    /// first.
    /// </summary>
    internal static unsafe int TryMultiplyUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        int result;
        // The zero case is handled first because the division test below would divide by zero. A
        // zero factor always gives 0 with success.
        if (tLeft == 0)
        {
            *(long*)ptResult = 0;
            result = 0;
        }
        else if (ulong.MaxValue / tLeft < tRight)
        {
            // For example, tLeft = 2^32 gives a quotient of 2^32 - 1, so any tRight of 2^32 or
            // more fails.
            result = -2147024362;
        }
        else
        {
            *(long*)ptResult = (long)(tLeft * tRight);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Signed add using the same headroom test as the unsigned helpers, written as int.MaxValue -
    /// tLeft &lt; tRight.
    /// </summary>
    internal static unsafe int TryAddInt32(int* ptResult, int tLeft, int tRight)
    {
        int result;
        if (int.MaxValue - tLeft < tRight)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Rounds n up to the next multiple of nAlign. The mask trick is only correct when nAlign is a
    /// power of two.
    /// </summary>
    internal static int AlignUp(int n, uint nAlign)
    {
        // With n = 13 and nAlign = 8, 13 + 7 = 20 and 20 & ~7 = 16. A value already aligned, such
        // as 16, stays 16.
        return n + (int)nAlign - 1 & ~((int)nAlign - 1);
    }

    /// <summary>
    /// Unsigned 32-bit counterpart of TryAddUInt64: it fails and leaves *ptResult alone when tRight
    /// is larger than uint.MaxValue - tLeft.
    /// </summary>
    internal static unsafe int TryAddUInt32(uint* ptResult, uint tLeft, uint tRight)
    {
        int result;
        if (uint.MaxValue - tLeft < tRight)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }

    internal static unsafe void DestroyStringStorage(std.qk* a)
    {
    }

    internal static unsafe void DestroyStringValue(std.qo* a)
    {
    }

    /// <summary>
    /// Returns a pointer to the smaller of the two pointed-to values. When they are equal, _Left is
    /// returned.
    /// </summary>
    internal static unsafe ulong* SelectMin(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if (*(long*)_Right >= *(long*)_Left)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal static unsafe std.qq* ForwardAllocator(std.qq* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Allocation size equals the count read through _Count. The size bands used here are the same
    /// ones AllocateChars and AllocateBlock use.
    /// </summary>
    internal static unsafe sbyte* AllocateForCount(std.qq* _Al, ulong* _Count)
    {
        ulong num = (ulong)(*(long*)_Count);
        void* result;
        // A zero request gets null without calling any allocator, so callers must accept a null
        // result for an empty buffer.
        if (num == 0)
        {
            result = null;
        }
        else if (num >= 4096u)
        {
            // Requests of 4096 bytes or more go through iid. Smaller requests go through @new.
            result = iid(num);
        }
        else
        {
            result = @new(num);
        }
        return (sbyte*)result;
    }

    internal static unsafe sbyte* PassThroughPointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void DestroyStringBuffer(std.qo._Bxty* a)
    {
    }

    internal static unsafe std.qq* CopyAllocator(std.qq* a, std.qq* _Al)
    {
        return a;
    }

    internal static unsafe std.qq* GetAllocator(std.kw* a)
    {
        return (std.qq*)a;
    }

    internal static unsafe std.qq* GetAllocatorAlias(std.kw* a)
    {
        return (std.qq*)a;
    }

    internal static unsafe ulong* SelectMax(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if (*(long*)_Left >= *(long*)_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.qr* AssignStringHelper(std.qr* a, std.qr* A_0)
    {
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.qq* AssignAllocator(std.qq* a, std.qq* A_0)
    {
        return a;
    }

    internal static unsafe std.qq* ForwardAllocatorArg(std.qq* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Allocates one byte more than the stored capacity. The capacity is raised in place before the
    /// size is read and lowered again afterwards.
    /// </summary>
    internal static unsafe sbyte* AllocateForCapacity(std.qq* _Al, ulong* _Capacity)
    {
        *(long*)_Capacity = *(long*)_Capacity + 1;
        ulong num = (ulong)(*(long*)_Capacity);
        void* result;
        if (num == 0)
        {
            result = null;
        }
        else if (num >= 4096u)
        {
            result = iid(num);
        }
        else
        {
            result = @new(num);
        }
        *(long*)_Capacity = *(long*)_Capacity + (-1);
        // By this point the stored capacity is back to its value on entry. For a capacity of 15,
        // 16 bytes were requested from @new, and the caller still reads 15.
        return (sbyte*)result;
    }

    internal static unsafe void ConstructPointerCopy(sbyte** _Obj, sbyte** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static unsafe std.qo* ForwardStringValue(std.qo* _Val)
    {
        return _Val;
    }

    internal static unsafe void AssignPointerCopy(sbyte** _Obj, sbyte** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static unsafe std.qq* GetStringAllocator(std.qk* a)
    {
        return (std.qq*)a;
    }

    internal static unsafe std.qq* GetStringAllocatorAlias(std.qk* a)
    {
        return (std.qq*)a;
    }

    internal static unsafe void ConstructStringBuffer(std.qo._Bxty* a)
    {
    }

    internal static unsafe void ConstructStringValue(std.qo* a)
    {
    }

    internal static unsafe void SwapEmpty(std.kw* a, std.kw* _Right)
    {
    }

    /// <summary>
    /// The largest size the container reports, long.MaxValue, returned as ulong.
    /// </summary>
    internal static unsafe ulong GetMaxSize(std.kw* a)
    {
        return 9223372036854775807uL;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe sbyte* AllocateChars(std.qq* a, ulong _Count)
    {
        void* result;
        if (_Count == 0)
        {
            result = null;
        }
        else if (_Count >= 4096u)
        {
            result = iid(_Count);
        }
        else
        {
            result = @new(_Count);
        }
        return (sbyte*)result;
    }

    internal static unsafe sbyte** ForwardPointerValue(sbyte** _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte** ForwardPointerArg(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe sbyte** ForwardPointerArgAlias(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyPointer(sbyte** _Obj)
    {
    }

    internal static long GetMaxInt64()
    {
        return long.MaxValue;
    }

    internal static ulong IdentityCount(ulong _Count)
    {
        return _Count;
    }

    /// <summary>
    /// Byte-count allocation with the zero, small and large bands shared by the allocators above.
    /// </summary>
    internal static unsafe void* AllocateBlock(ulong _Bytes)
    {
        void* result;
        if (_Bytes == 0)
        {
            result = null;
        }
        else if (_Bytes >= 4096u)
        {
            result = iid(_Bytes);
        }
        else
        {
            result = @new(_Bytes);
        }
        return result;
    }

    internal static unsafe ulong GetMaxAllocatorSize(std.qq* A_0)
    {
        return ulong.MaxValue;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, ai.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit1()
    {
        _atexit_m((delegate*<void>)(&ijp));
    }

    internal static unsafe void RunStringManagerInitializer1()
    {
        ice();
    }

    /// <summary>
    /// Makes the drawing area cover the whole window, starting at the origin with the new width and
    /// height.
    /// </summary>
    internal static void GLResize(int w, int h)
    {
        glViewport(0, 0, w, h);
    }

    /// <summary>
    /// Calls glEnable only when the capability is currently off, so a call for a capability that is
    /// already on makes no state change.
    /// </summary>
    internal static void soft_gl_enable(uint cap)
    {
        if (glIsEnabled(cap) == 0)
        {
            glEnable(cap);
        }
    }

    /// <summary>
    /// Mirror of soft_gl_enable: glDisable is reached only when glIsEnabled reports the capability
    /// as on.
    /// </summary>
    internal static void soft_gl_disable(uint cap)
    {
        if (glIsEnabled(cap) != 0)
        {
            glDisable(cap);
        }
    }

    /// <summary>
    /// Reads the unsigned byte text as signed chars and passes it to ijs, returning whatever stream
    /// pointer ijs returns.
    /// </summary>
    internal static unsafe std.lv* AppendNarrowString(std.lv* _Ostr, byte* _Val)
    {
        return ijs(_Ostr, (sbyte*)_Val);
    }

    internal static unsafe std.lv* IdentityString(std.lv* _Val)
    {
        return _Val;
    }

    internal static int ReturnNegativeOne()
    {
        return -1;
    }

    internal static bool AreEqualInt32(int _Left, int _Right)
    {
        return _Left == _Right;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, dl.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit2()
    {
        _atexit_m((delegate*<void>)(&ilo));
    }

    internal static unsafe void RunStringManagerInitializer2()
    {
        ice();
    }

    /// <summary>
    /// Treats a value as zero when its magnitude is within the tolerance. The tolerance is never
    /// allowed below a fixed small floor.
    /// </summary>
    internal static bool is_zero(double value, double abs_max_error)
    {
        // A zero or negative abs_max_error is replaced by the floor. So is_zero(0, 0) is true,
        // while is_zero(1e-6, 0) is false.
        return Math.Abs(value) <= ((abs_max_error > 2.2250738585072014E-303) ? abs_max_error : 2.2250738585072014E-303);
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, da.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit3()
    {
        _atexit_m((delegate*<void>)(&ine));
    }

    internal static unsafe void RunStringManagerInitializer3()
    {
        ice();
    }

    /// <summary>
    /// Returns 1 when val lies inside the closed interval. Each endpoint is matched with the
    /// is_equal tolerance, and values strictly between the ends are matched by plain comparison.
    /// </summary>
    internal static int is_within_range(double val, double min_val, double max_val, double abs_max_error, double rel_max_error)
    {
        int result;
        if (!is_equal(val, min_val, abs_max_error, rel_max_error))
        {
            // Endpoint tests come before the strict comparison. That way a value just outside
            // min_val or max_val, but within tolerance, still counts as inside.
            result = (is_equal(val, max_val, abs_max_error, rel_max_error) ? 1 : ((val > min_val && val < max_val) ? 1 : 0));
        }
        else
        {
            result = 1;
        }
        return result;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, bw.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit4()
    {
        _atexit_m((delegate*<void>)(&iou));
    }

    internal static unsafe void RunStringManagerInitializer4()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, bq.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit5()
    {
        _atexit_m((delegate*<void>)(&iqj));
    }

    internal static unsafe void RunStringManagerInitializer5()
    {
        ice();
    }

    internal static unsafe AFX_CLASSINIT* RegisterClassInit(AFX_CLASSINIT* a, CRuntimeClass* pNewClass)
    {
        AfxClassInit(pNewClass);
        return a;
    }

    internal static unsafe void* AllocateRawMemory(ulong nBytes)
    {
        return malloc(nBytes);
    }

    internal static unsafe void FreeMemory(void* p)
    {
        free(p);
    }

    internal static unsafe CObject* ConstructObject(CObject* a)
    {
        return a;
    }

    internal static unsafe void DestroyObject(CObject* a)
    {
    }

    internal static unsafe CArchive* WriteInt32Value(CArchive* a, int i)
    {
        return wfh(a, i);
    }

    internal static unsafe CArchive* WriteUInt32Value(CArchive* a, uint u)
    {
        return wfh(a, (int)u);
    }

    internal static unsafe CArchive* ReadInt32Value(CArchive* a, int* i)
    {
        return wfi(a, i);
    }

    internal static unsafe CArchive* ReadUInt32Value(CArchive* a, uint* u)
    {
        return wfi(a, (int*)u);
    }

    internal static unsafe void ReadExactBytes(CArchive* a, void* lpBuf, uint nCount)
    {
        if (psi(a, lpBuf, nCount) != nCount)
        {
            AfxThrowArchiveException(3, null);
        }
    }

    internal static unsafe void RegisterStringManagerExit6()
    {
        _atexit_m((delegate*<void>)(&isj));
    }

    internal static unsafe void RunStringManagerInitializer6()
    {
        ice();
    }

    /// <summary>
    /// Integer version with both bounds inclusive: is_within_range(5, 5, 9) returns 1. If min_val
    /// is greater than max_val, every value returns 0.
    /// </summary>
    internal static int is_within_range(int val, int min_val, int max_val)
    {
        return (val >= min_val && val <= max_val) ? 1 : 0;
    }

    internal static unsafe void DestroyContainer(std.akn* a)
    {
        iuf((std.alc*)a, (std.ald*)a);
    }

    /// <summary>
    /// Runs isu on the object first. Only then, if bit 0 of A_0 is set, is the 448-byte block
    /// freed. The same pointer is returned whether or not it was freed.
    /// </summary>
    internal static unsafe void* DeleteColorScale(CCColorScale* a, uint A_0)
    {
        isu(a);
        if ((A_0 & 1u) != 0)
        {
            delete((void*)a, 448ul);
        }
        return a;
    }

    /// <summary>
    /// Computes a scale factor from two device capability readings. The result is cached in fea,
    /// and feb marks it as computed, so the device is queried only on the first call.
    /// </summary>
    internal static unsafe double GetDisplayScale(CCPostProcess* a)
    {
        if (feb == 0)
        {
            HDC__* dC = GetDC(null);
            int deviceCaps = GetDeviceCaps(dC, 88);
            int deviceCaps2 = GetDeviceCaps(dC, 90);
            // The larger of the two readings is used, so one axis reporting a higher value decides
            // the scale for both.
            int num = (deviceCaps > deviceCaps2) ? deviceCaps : deviceCaps2;
            int num2 = num;
            // A reading of 0 falls back to a scale of 1.0, which avoids a zero factor.
            if (num2 == 0)
            {
                fea = 1.0;
            }
            else
            {
                // The factor is the reading divided by 96: a reading of 96 gives 1.0, and 144
                // gives 1.5.
                fea = (double)num2 * 0.010416666666666666;
            }
            feb = 1;
        }
        return fea;
    }

    /// <summary>
    /// Allocates 5248 bytes and constructs the object in them through isn. If construction throws,
    /// the memory is released before the exception leaves this method.
    /// </summary>
    internal static unsafe CObject* CreatePostProcess()
    {
        CCPostProcess* ptr = (CCPostProcess*)@new(5248uL);
        bool item2 = false;
        CCPostProcess* result;
        try
        {
            // When @new returned null, isn is skipped and null is returned as the object.
            if (ptr != null)
            {
                result = isn(ptr, null);
                item2 = true;
            }
            else
            {
                result = null;
                item2 = true;
            }
        }
        finally
        {
            // item2 becomes true only after isn returns or the null branch runs. Reaching here
            // with it false means construction threw, so the raw block is freed with DeleteMemory.
            if (!item2)
            {
                ___CxxCallUnwindDelDtor(&DeleteMemory, ptr);
            }
        }
        return (CObject*)result;
    }

    internal static unsafe CRuntimeClass* GetRuntimeClass()
    {
        return pqu();
    }

    /// <summary>
    /// Writes the string as a length prefix followed by its data, so a matching read must take the
    /// length first.
    /// </summary>
    internal static unsafe CArchive* WriteStringToArchive(CArchive* a, ATL.iw* str)
    {
        // pqn supplies the length used both for the prefix and for the byte count that psg writes.
        // The two always agree.
        AfxWriteStringLength(a, (ulong)pqn((ATL.pt*)str), 0);
        psg(a, pqo((ATL.pt*)str), (uint)pqn((ATL.pt*)str));
        return a;
    }

    internal static unsafe void DestroyList(std.akr* a)
    {
        iul(a);
    }

    internal static unsafe void DestroyContainerStorage(std.aks* a)
    {
        iuf((std.alc*)a, (std.ald*)a);
    }

    internal static unsafe char* GetWideBuffer(ATL.qb* a)
    {
        return (char*)*(long*)a;
    }

    internal static unsafe sbyte* GetNarrowBuffer(ATL.qc* a)
    {
        return (sbyte*)*(long*)a;
    }

    /// <summary>
    /// Checked 64-bit multiply that returns the product directly. On overflow it calls
    /// ThrowIfFailed instead of returning a status.
    /// </summary>
    internal static ulong MultiplyCount(ulong tLeft, ulong tRight)
    {
        int num;
        ulong ptResult = 0;
        if (tLeft == 0)
        {
            ptResult = 0;
            num = 0;
        }
        else if (ulong.MaxValue / tLeft < tRight)
        {
            num = -2147024362;
        }
        else
        {
            ptResult = tLeft * tRight;
            num = 0;
        }
        // The overflow code is not the memory code, so ThrowIfFailed passes it on to
        // AfxThrowOleException.
        if (num < 0)
        {
            ThrowIfFailed(num);
        }
        return ptResult;
    }

    /// <summary>
    /// ivj locates the entry for key in the map, then pqq stores newValue into it.
    /// </summary>
    internal static unsafe void SetMapValue(mp* a, int key, qs* newValue)
    {
        pqq(ivj(a, key), newValue);
    }

    internal static unsafe std.alb* GetListAllocator(std.akr* a)
    {
        return (std.alb*)a;
    }

    internal static unsafe std.alc* GetTreeComparator(std.aks* a)
    {
        return (std.alc*)a;
    }

    internal static unsafe std.ald* GetTreeAllocator(std.aks* a)
    {
        return (std.ald*)a;
    }

    internal static unsafe std.ale* GetSecondTreeComparator(std.akt* a)
    {
        return (std.ale*)a;
    }

    internal static unsafe std.alf* GetSecondTreeAllocator(std.akt* a)
    {
        return (std.alf*)a;
    }

    internal static unsafe void FreeWideBuffer(ATL.qb* a)
    {
        free((void*)*(long*)a);
    }

    internal static unsafe void FreeNarrowBuffer(ATL.qc* a)
    {
        free((void*)*(long*)a);
    }

    internal static unsafe void DeallocateNode(std.ald* _Al, std.alh* _Ptr)
    {
        delete((void*)_Ptr, 48ul);
    }

    internal static unsafe void DeallocateLargeNode(std.alf* _Al, std.ali* _Ptr)
    {
        delete((void*)_Ptr, 64ul);
    }

    internal static unsafe std.alc* ForwardTreeComparator(std.alc* _Val)
    {
        return _Val;
    }

    internal static unsafe std.ale* ForwardSecondTreeComparator(std.ale* _Val)
    {
        return _Val;
    }

    internal static unsafe std.alb* GetListAllocatorFromBase(std.ala* a)
    {
        return (std.alb*)a;
    }

    internal static unsafe std.alb* IdentityListAllocator(std.alb* a)
    {
        return a;
    }

    internal static unsafe std.ald* GetTreeAllocatorFromBase(std.aln* a)
    {
        return (std.ald*)a;
    }

    internal static unsafe void InitializeTreeHead(std.aks* a)
    {
        *(long*)a = (long)iwi((std.ald*)a);
    }

    internal static unsafe std.alf* GetSecondTreeAllocatorFromBase(std.alo* a)
    {
        return (std.alf*)a;
    }

    internal static unsafe void InitializeSecondTreeHead(std.akt* a)
    {
        *(long*)a = (long)iwk((std.alf*)a);
    }

    /// <summary>
    /// Allocates the buffer with malloc and stores the pointer in the first field of a.
    /// FreeWideBuffer releases it with the matching free.
    /// </summary>
    internal static unsafe void AllocateWideBuffer(ATL.qb* a, ulong nBytes)
    {
        char* ptr = (char*)malloc(nBytes);
        // A null from malloc is passed to ThrowIfFailed with the code it maps to
        // AfxThrowMemoryException.
        if (ptr == null)
        {
            ThrowIfFailed(-2147024882);
        }
        *(long*)a = (long)ptr;
    }

    internal static unsafe void AllocateNarrowBuffer(ATL.qc* a, ulong nBytes)
    {
        sbyte* ptr = (sbyte*)malloc(nBytes);
        if (ptr == null)
        {
            ThrowIfFailed(-2147024882);
        }
        *(long*)a = (long)ptr;
    }

    /// <summary>
    /// Swaps in a new node pointer and returns the one it replaced. It reads the old value before
    /// writing the new one.
    /// </summary>
    internal static unsafe std.alh* ExchangeNodePointer(std.alh** _Val, std.alh** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.alh*)result;
    }

    internal static unsafe void DeallocateNodeForward(std.ald* _Al, std.alh* _Ptr)
    {
        DeallocateNode(_Al, _Ptr);
    }

    internal static unsafe void DestroyNodePointer(std.alh** _Obj)
    {
    }

    internal static unsafe std.ali* ExchangeLargeNodePointer(std.ali** _Val, std.ali** _New_val)
    {
        long result = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (std.ali*)result;
    }

    internal static unsafe void DestroyLargeNodePointer(std.ali** _Obj)
    {
    }

    internal static unsafe std.alj* ForwardListNode(std.alj* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void DestroyListNode(std.alb* __unnamed000, std.alj* _Ptr)
    {
        ixr((std.mr*)_Ptr);
    }

    internal static unsafe std.alg* ForwardListValue(std.alg* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std._Zero_then_variadic_args_t* ForwardZeroArgsTag(std._Zero_then_variadic_args_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe aei* ForwardArgument(aei* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same pattern as DeleteColorScale: ixr runs first, then the 32-byte block is freed only when
    /// bit 0 of A_0 is set.
    /// </summary>
    internal static unsafe void* DeleteListNode(std.alj* a, uint A_0)
    {
        ixr((std.mr*)a);
        if ((A_0 & 1u) != 0)
        {
            delete((void*)a, 32ul);
        }
        return a;
    }

    internal static unsafe void DestructListNode(std.alj* a)
    {
        ixr((std.mr*)a);
    }

    internal static unsafe std.als* ForwardTreeValue(std.als* _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroyTreeValue(std.ald* __unnamed000, std.als* _Ptr)
    {
    }

    internal static unsafe std.alt* ForwardSecondTreeValue(std.alt* _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroySecondTreeValue(std.alf* __unnamed000, std.alt* _Ptr)
    {
        ixr((std.mr*)_Ptr);
    }

    internal static unsafe void ConstructNodePointer(std.alh** _Obj, std.alh** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    internal static unsafe void ConstructLargeNodePointer(std.ali** _Obj, std.ali** a)
    {
        *(long*)_Obj = *(long*)a;
    }

    /// <summary>
    /// Reports equality, not ordering: 1 when the two values match and 0 otherwise. Either pointer
    /// being null leads to AfxThrowInvalidArgException.
    /// </summary>
    internal static unsafe int CompareElements(int* pElement1, int* pElement2)
    {
        if (pElement1 == null || pElement2 == null)
        {
            AfxThrowInvalidArgException();
        }
        return (*pElement1 == *pElement2) ? 1 : 0;
    }

    /// <summary>
    /// Allocates storage for _Count nodes of 48 bytes each, using the same zero, small and large
    /// bands as the other allocators.
    /// </summary>
    internal static unsafe std.alh* AllocateNodes(std.ald* a, ulong _Count)
    {
        // 384307168202282325 is the largest count whose product with 48 still fits in a ulong, so
        // counts above it go to idj before the multiply could wrap.
        if (_Count > 384307168202282325uL)
        {
            idj();
        }
        // For example, 100 nodes come to 4800 bytes, which is at least 4096, so iid is used. Two
        // nodes come to 96 bytes, so @new is used.
        ulong num = _Count * 48;
        void* result;
        if (num == 0)
        {
            result = null;
        }
        else if (num >= 4096u)
        {
            result = iid(num);
        }
        else
        {
            result = @new(num);
        }
        return (std.alh*)result;
    }

    internal static unsafe std.ald* IdentityTreeAllocator(std.ald* a)
    {
        return a;
    }

    /// <summary>
    /// 64-byte counterpart of AllocateNodes. Its limit, 288230376151711743, equals 2^58 - 1, the
    /// largest count whose product with 64 still fits in a ulong.
    /// </summary>
    internal static unsafe std.ali* AllocateLargeNodes(std.alf* a, ulong _Count)
    {
        if (_Count > 288230376151711743uL)
        {
            idj();
        }
        ulong num = _Count * 64;
        void* result;
        if (num == 0)
        {
            result = null;
        }
        else if (num >= 4096u)
        {
            result = iid(num);
        }
        else
        {
            result = @new(num);
        }
        return (std.ali*)result;
    }

    internal static unsafe std.alf* IdentitySecondTreeAllocator(std.alf* a)
    {
        return a;
    }

    internal static unsafe void DestroyStorage(std.mr* a)
    {
        ixr(a);
    }

    internal static unsafe void* DeleteSecondTreeValue(std.alt* a, uint A_0)
    {
        ixr((std.mr*)a);
        if ((A_0 & 1u) != 0)
        {
            delete((void*)a, 32ul);
        }
        return a;
    }

    internal static unsafe void DestructSecondTreeValue(std.alt* a)
    {
        ixr((std.mr*)a);
    }

    internal static unsafe std.alh** ForwardNodePointerValue(std.alh** _Val)
    {
        return _Val;
    }

    internal static unsafe std.alh** ForwardNodePointerArg(std.alh** _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ali** ForwardLargeNodePointerValue(std.ali** _Val)
    {
        return _Val;
    }

    internal static unsafe std.ali** ForwardLargeNodePointerArg(std.ali** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Applies the same 48-byte limit and idj call as AllocateNodes, but returns only the byte
    /// total without allocating.
    /// </summary>
    internal static ulong GetNodeBytes(ulong _Count)
    {
        if (_Count > 384307168202282325uL)
        {
            idj();
        }
        return _Count * 48;
    }

    /// <summary>
    /// Byte total for 64-byte nodes, with the same overflow guard as AllocateLargeNodes.
    /// </summary>
    internal static ulong GetLargeNodeBytes(ulong _Count)
    {
        if (_Count > 288230376151711743uL)
        {
            idj();
        }
        return _Count * 64;
    }

    internal static unsafe void DestroyDoubleRange(double* _First, double* _Last, std.alu* _Al)
    {
    }

    internal static unsafe std.alu* GetDoubleAllocator(std.mr* a)
    {
        return (std.alu*)a;
    }

    internal static unsafe std.alu* GetDoubleAllocatorFromBase(std.alv* a)
    {
        return (std.alu*)a;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, de.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit7()
    {
        _atexit_m((delegate*<void>)(&izh));
    }

    internal static unsafe void RunStringManagerInitializer7()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cz.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, ec.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit8()
    {
        _atexit_m((delegate*<void>)(&jaw));
    }

    internal static unsafe void RunStringManagerInitializer8()
    {
        ice();
    }

    internal static unsafe void RegisterStringManagerExit9()
    {
        _atexit_m((delegate*<void>)(&jcl));
    }

    internal static unsafe void RunStringManagerInitializer9()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cq.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, au.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit10()
    {
        _atexit_m((delegate*<void>)(&jeb));
    }

    internal static unsafe void RunStringManagerInitializer10()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cn.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit11()
    {
        _atexit_m((delegate*<void>)(&jfr));
    }

    internal static unsafe void RunStringManagerInitializer11()
    {
        ice();
    }

    internal static unsafe void RegisterStringManagerExit12()
    {
        _atexit_m((delegate*<void>)(&jhg));
    }

    internal static unsafe void RunStringManagerInitializer12()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, bk.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit13()
    {
        _atexit_m((delegate*<void>)(&jiv));
    }

    internal static unsafe void RunStringManagerInitializer13()
    {
        ice();
    }

    /// <summary>
    /// Uses a fixed tolerance of 1e-10 on the magnitude, with no caller-supplied bound as is_zero
    /// has.
    /// </summary>
    internal static bool is_nearly_zero(double value)
    {
        return Math.Abs(value) <= 1E-10;
    }

    /// <summary>
    /// Squares through a double multiply when the exponent is 2. Any other exponent goes to
    /// Math.Pow, which returns a fraction for negative exponents.
    /// </summary>
    internal static double PowerInt32(int _Left, int _Right)
    {
        if (_Right == 2)
        {
            double num = _Left;
            return num * num;
        }
        return Math.Pow(_Left, _Right);
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, j.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, bj.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit14()
    {
        _atexit_m((delegate*<void>)(&jkp));
    }

    internal static unsafe void RunStringManagerInitializer14()
    {
        ice();
    }

    internal static unsafe void RegisterStringManagerExit15()
    {
        _atexit_m((delegate*<void>)(&jmf));
    }

    internal static unsafe void RunStringManagerInitializer15()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, dd.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit16()
    {
        _atexit_m((delegate*<void>)(&jnu));
    }

    internal static unsafe void RunStringManagerInitializer16()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cb.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit17()
    {
        _atexit_m((delegate*<void>)(&jpj));
    }

    internal static unsafe void RunStringManagerInitializer17()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, bb.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit18()
    {
        _atexit_m((delegate*<void>)(&jqy));
    }

    internal static unsafe void RunStringManagerInitializer18()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, dm.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit19()
    {
        _atexit_m((delegate*<void>)(&jsn));
    }

    internal static unsafe void RunStringManagerInitializer19()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, dt.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit20()
    {
        _atexit_m((delegate*<void>)(&juc));
    }

    internal static unsafe void RunStringManagerInitializer20()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cr.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit21()
    {
        _atexit_m((delegate*<void>)(&jvr));
    }

    internal static unsafe void RunStringManagerInitializer21()
    {
        ice();
    }

    /// <summary>
    /// Keeps only the low 32 bits of i, so 4294967297 becomes 1 and values outside the int range
    /// change.
    /// </summary>
    internal static int cclongint_to_ccint(long i)
    {
        return (int)i;
    }

    /// <summary>
    /// Releases a block of 256 display lists starting at the stored id. The id is then reset so a
    /// second call does nothing.
    /// </summary>
    internal static unsafe void DeleteFontDisplayLists(CCPostProcess* a, uint* nFontDisplayListsId)
    {
        CheckOpenGLErrors(0);
        // An id of 0 means nothing was allocated, so glDeleteLists is skipped.
        if (*(int*)nFontDisplayListsId != 0)
        {
            glDeleteLists((uint)(*(int*)nFontDisplayListsId), 256);
        }
        *(int*)nFontDisplayListsId = 0;
        // The id is cleared before this check. OpenGL errors are checked both before and after the
        // deletion.
        CheckOpenGLErrors(0);
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, dr.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void RegisterStringManagerExit22()
    {
        _atexit_m((delegate*<void>)(&jxi));
    }

    internal static unsafe void RunStringManagerInitializer22()
    {
        ice();
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, cg.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static unsafe void* PlacementNew(ulong __unnamed000, void* _Where, aw.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }
}
