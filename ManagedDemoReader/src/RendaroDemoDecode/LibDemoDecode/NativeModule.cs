/*
 * Connects managed code with the LibDemoDecode native library and carries the low-level helpers a
 * demo reader needs. Most members work on raw native memory at fixed byte offsets and store
 * addresses in 4-byte ints, so the layout assumes 4-byte pointers. Module lifetime works as a
 * counted pair: InitializeNativeModule takes a usage count with a failure message parked in a
 * GCHandle slot, and OnDomainUnload or ReleaseAfterFailure give the count back, with the last user
 * cleaning up. The remaining code falls into four groups. The first drives native containers by
 * offset: a vector of 28-byte strings, linked lists with head sentinels, and a player tree with a
 * head sentinel. The second reads and writes message bit streams through raw or Huffman coding.
 * The third converts player states to entity states and evaluates trajectories. The fourth edits a
 * small XML node tree whose entries are singly linked.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using NativeLayout;

internal partial class NativeModule
{
	/// <summary>
	/// FixedAddressValueType, used on every static here, keeps the field at one address that native
	/// code can point at. The field works as a one-shot latch: the first OnDomainUnload call swaps
	/// in 1 and goes on to clean up, and any later call reads 1 and returns. ResetExitGuard sets it
	/// back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitGuard;

	/// <summary>
	/// Shutdown progress. ResetShutdownState returns it to NotStarted, and InitState, StartupState
	/// and LoadState each have a matching reset method that does the same.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State ShutdownState;

	[FixedAddressValueType]
	internal static bool ShutdownRequested;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State StartupState;

	/// <summary>
	/// OnDomainUnload does nothing while this is 0, and ResetExitHandlerArmed sets it to 0, so the
	/// unload path stays off until other code sets a nonzero value.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitHandlerArmed;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State InitState;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State LoadState;

	/// <summary>
	/// Capacity, in entries, of the app-domain exit list. _initatexit_app_domain sets it to 32 for
	/// a 128-byte block, which is 4 bytes per function pointer.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Storage of the kind that StoreThreadValue and LoadThreadValue work on: its first 4 bytes
	/// hold a GCHandle value, and 0 means no value is stored.
	/// </summary>
	[FixedAddressValueType]
	internal static ThreadSlot ThreadLocalSlot;

	/// <summary>
	/// Begin and end of the app-domain exit list. The list is empty when both point at the start of
	/// the block, which is how _initatexit_app_domain leaves them.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Every DllImport below binds to LibDemoDecode with SetLastError on. The ThisCall entries take
	/// the object address as their first argument, the way C++ member functions receive their
	/// receiver, so target must point at an already laid-out native object.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int code);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint dwMilliseconds);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string message, Exception innerException);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string message);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RaiseModuleLoadError();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUnloadHandler(EventHandler handler);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

	/// <summary>
	/// Copy-constructs the native string at target from source and returns target. The
	/// ConstructString overloads further down build it with no argument or from a C string.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* ConstructString(NativeString* target, NativeString* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyString(NativeString* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* GetStringChars(NativeString* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeBufferB* CopyBufferB(NativeBufferB* target, NativeBufferB* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeBufferG* CopyBufferG(NativeBufferG* target, NativeBufferG* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* block);

	/// <summary>
	/// The XML helpers release names, keys, values and list entries with FreeBlock. SetXMLNodeName
	/// allocates names with AllocateBlock.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void FreeBlock(void* block);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern exception* ConstructException(exception* target, exception* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyException(exception* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* GetExceptionWhat(exception* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void exit(int code);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern _iobuf* __iob_func();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* ConstructString(NativeString* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* ConstructString(NativeString* target, sbyte* text);

	/// <summary>
	/// Allocating form that takes a byte count. The two-argument overload further down allocates
	/// nothing and only returns the address it is given.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint size);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* exceptionPointers);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* exceptionStorage, int rethrow);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buffer);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* exceptionStorage);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern exception* ConstructException(exception* target, sbyte** message);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern exception* ConstructException(exception* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* malloc(uint size);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint fwrite(void* _Str, uint _Size, uint _Count, _iobuf* _File);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern _iobuf* fopen(sbyte* filename, sbyte* mode);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void free(void* block);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* AssignString(NativeString* target, NativeString* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* AssignString(NativeString* target, sbyte* text);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* AppendString(NativeString* target, NativeString* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* AppendString(NativeString* target, sbyte* text);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* InsertString(NativeString* target, uint position, NativeString* source);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* EraseString(NativeString* target, uint position, uint count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint GetStringSize(NativeString* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint FindString(NativeString* target, NativeString* pattern, uint offset);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint FindLastString(NativeString* target, NativeString* pattern, uint offset);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint FindFirstOfString(NativeString* target, NativeString* pattern, uint offset);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* SubstringOf(NativeString* target, NativeString* result, uint offset, uint count);

	/// <summary>
	/// Exchanges the contents of two native strings. MoveStringsBackward and the other backward
	/// helpers relocate elements with this swap instead of assigning them.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SwapStrings(NativeString* target, NativeString* other);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int fclose(_iobuf* _File);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern double atof(sbyte* _Str);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int vfprintf(_iobuf* _File, sbyte* _Format, sbyte* _ArgList);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint fread(void* _DstBuf, uint _ElementSize, uint _Count, _iobuf* _File);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int atoi(sbyte* _Str);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int vsprintf(sbyte* _DstBuf, sbyte* _Format, sbyte* _ArgList);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double sin(double _X);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* ConcatChars(NativeString* target, sbyte* text);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int stricmp(sbyte* _Str1, sbyte* _Str2);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strncpy(sbyte* _Dest, sbyte* _Source, uint _Count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int tolower(int _C);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* strchr(sbyte* _Str, int _Val);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int strncmp(sbyte* _Str1, sbyte* _Str2, uint _MaxCount);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* AllocateBlock(uint size);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void TidyString(NativeString* target);

	/// <summary>
	/// uint.MaxValue in __native_dllmain_reason marks that no DLL entry reason has been recorded
	/// yet.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDllMainReasonSet()
	{
		return __native_dllmain_reason != uint.MaxValue;
	}

	/// <summary>
	/// 1 is the process-attach reason code of the Windows DLL entry point.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttach()
	{
		return __native_dllmain_reason == 1u;
	}

	/// <summary>
	/// 0 is the process-detach reason code of the Windows DLL entry point.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetach()
	{
		return __native_dllmain_reason == 0u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsVcclritReasonSet()
	{
		return __native_vcclrit_reason != uint.MaxValue;
	}

	/// <summary>
	/// Returns true unless the module is plainly attaching or detaching. The three cases that give
	/// true are: no DLL reason recorded, any vcclrit reason recorded (whatever the DLL reason is),
	/// or a DLL reason other than 1 or 0. For example, reason 2 with no vcclrit reason gives true,
	/// while reason 1 with no vcclrit reason gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeUninitialized()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	/// <summary>
	/// Exit callback that returns 0 without touching any module state. The cookie is ignored.
	/// </summary>
	internal unsafe static int NoOpExitCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True in two cases: a process exit is pending and not yet under way, or a domain exit is
	/// pending, not under way, and native startup is back to uninitialized. A set in-progress flag
	/// makes its half false, so a run that has already started does not qualify again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunExitCleanup()
	{
		return IsProcessExitPending() && !ExitInProgress
			|| IsDomainExitPending() && !DomainExitInProgress && __native_startup_state == __enative_startup_state.__uninitialized;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsRuntimeReady()
	{
		return RuntimeReady;
	}

	internal static void ResetExitHandlerArmed()
	{
		ExitHandlerArmed = 0;
	}

	internal static void ResetExitGuard()
	{
		ExitGuard = 0;
	}

	internal static void ClearShutdownRequested()
	{
		ShutdownRequested = false;
	}

	internal static void ResetInitState()
	{
		InitState = CrtImplementationDetails.Progress.State.NotStarted;
	}

	internal static void ResetStartupState()
	{
		StartupState = CrtImplementationDetails.Progress.State.NotStarted;
	}

	internal static void ResetLoadState()
	{
		LoadState = CrtImplementationDetails.Progress.State.NotStarted;
	}

	internal static void ResetShutdownState()
	{
		ShutdownState = CrtImplementationDetails.Progress.State.NotStarted;
	}

	/// <summary>
	/// The text goes into the support block's handle before the abort. A catch that calls
	/// GetHandleMessage then reports the default-appdomain failure instead of an older message.
	/// </summary>
	internal unsafe static void ReportModuleLoadFailure(CrtImplementationDetails.LanguageSupport* support)
	{
		SetHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		AbortModuleLoad();
	}

	/// <summary>
	/// Same message-first order: if registering OnDomainUnload throws, the handle already describes
	/// the registration step.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* support)
	{
		SetHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUnloadHandler(new EventHandler(OnDomainUnload));
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// The managed exit callback runs first. _cexit runs only if the native runtime was started,
	/// and afterwards the startup state and RuntimeStarted are reset, so a repeat call skips
	/// _cexit. Both in-progress flags end up false, and the result is always 0.
	/// </summary>
	internal unsafe static int RunExitCleanup(void* cookie)
	{
		_exit_callback();
		ExitInProgress = false;
		if (RuntimeStarted)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			RuntimeStarted = false;
		}
		DomainExitInProgress = false;
		return 0;
	}

	/// <summary>
	/// Unload handler registered through RegisterUnloadEvents. The exchange on ExitGuard lets
	/// exactly one call through even if several arrive together. The usage count is decremented
	/// before the app exit callback runs, and only the caller that brings it to 0 calls
	/// CleanupNativeModule; while other users remain the count stays above 0 and the native module
	/// is kept.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		if (ExitHandlerArmed != 0 && Interlocked.Exchange(ref ExitGuard, 1) == 0)
		{
			bool lastUser = Interlocked.Decrement(ref ModuleUsageCount) == 0;
			_app_exit_callback();
			if (lastUser)
			{
				CleanupNativeModule();
			}
		}
	}

	/// <summary>
	/// Returns the usage count taken by InitializeNativeModule after a failed load, running the
	/// same exit callback and last-user cleanup as OnDomainUnload. If that cleanup throws,
	/// ThrowNestedModuleLoadException reports the new exception together with the original load
	/// exception. The catch with no type covers throws that are not Exception objects and passes
	/// null as the nested exception.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void ReleaseAfterFailure(CrtImplementationDetails.LanguageSupport* support, Exception innerException)
	{
		try
		{
			bool lastUser = Interlocked.Decrement(ref ModuleUsageCount) == 0;
			RunAppExitCallback();
			if (lastUser)
			{
				CleanupNativeModule();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Loads the module under a usage count. The generic failure message goes into the handle
	/// first, so any early failure has text to report. The increment sits in the finally of an
	/// empty try inside a constrained region, so it cannot be cut off halfway, and usageCounted
	/// always matches whether the count was taken.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void InitializeNativeModule(CrtImplementationDetails.LanguageSupport* support)
	{
		bool usageCounted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((NativeHandleBlock*)support, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref ModuleUsageCount);
				usageCounted = true;
			}
			// If anything here throws, the catches below release the count before rethrowing. The
			// message they report is whatever the handle holds at that moment, which
			// SetHandleMessage calls made during loading may have replaced.
			LoadModuleParts(support);
		}
		catch (Exception ex)
		{
			if (usageCounted)
			{
				ReleaseAfterFailure(support, ex);
			}
			ThrowModuleLoadException(GetHandleMessage((NativeHandleBlock*)support), ex);
		}
		catch
		{
			if (usageCounted)
			{
				ReleaseAfterFailure(support, null);
			}
			ThrowModuleLoadException(GetHandleMessage((NativeHandleBlock*)support), null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle whose slot is the first 4 bytes of support, and ReleaseNativeHandle
	/// frees it. Every SetHandleMessage or GetHandleMessage call on the same block has to fall
	/// between the two.
	/// </summary>
	internal unsafe static CrtImplementationDetails.LanguageSupport* CreateNativeHandle(CrtImplementationDetails.LanguageSupport* support)
	{
		AllocGCHandle((NativeHandleBlock*)support);
		return support;
	}

	internal unsafe static void ReleaseNativeHandle(CrtImplementationDetails.LanguageSupport* support)
	{
		FreeGCHandle((NativeHandleBlock*)support);
	}

	/// <summary>
	/// GCHandle.Alloc(null) makes a normal handle with no target yet. Its value is narrowed to 4
	/// bytes and written to the start of the block, so the handle value has to fit in an int.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static NativeHandleBlock* AllocGCHandle(NativeHandleBlock* block)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)block = (int)handle.ToPointer();
		return block;
	}

	/// <summary>
	/// Rebuilds the handle from the 4-byte slot, frees it and zeroes the slot, so a later read of
	/// the slot sees 0 instead of a freed handle value.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeGCHandle(NativeHandleBlock* block)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)block);
		handle.Free();
		*(int*)block = 0;
	}

	/// <summary>
	/// Replaces the handle's target with message. The previous message is no longer referenced by
	/// the handle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static NativeHandleBlock* SetHandleMessage(NativeHandleBlock* block, string message)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)block);
		handle.Target = message;
		return block;
	}

	/// <summary>
	/// Reads the handle's target back as a string. A handle whose target was never set yields null.
	/// </summary>
	internal unsafe static string GetHandleMessage(NativeHandleBlock* block)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)block);
		return (string)handle.Target;
	}

	/// <summary>
	/// Registers AtExitCallback by function pointer through _atexit_m_appdomain.
	/// </summary>
	internal unsafe static void RegisterAtExitCallback()
	{
		_atexit_m_appdomain((delegate*<void>)(&AtExitCallback));
	}

	/// <summary>
	/// Creates the at-exit table only when it is not ready, then checks again. The result is false
	/// only when creation did not make the table ready.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureAtExitTable()
	{
		if (!IsAtExitTableReady())
		{
			CreateAtExitTable();
		}
		return IsAtExitTableReady();
	}

	/// <summary>
	/// Allocates a 128-byte list of 4-byte function pointers, which is 32 entries, and sets begin
	/// equal to end to mark it empty. Returns 1 only when the at-exit table is ready; otherwise it
	/// allocates nothing and returns 0.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureAtExitTable())
		{
			IntPtr block = Marshal.AllocHGlobal(128);
			ExitListBegin = (delegate*<void>*)block.ToPointer();
			ExitListEnd = ExitListBegin;
			ExitListSize = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same allocation for the app-domain list, but it returns 1 even when the table is not ready.
	/// In that case the begin, end and size fields keep their old values.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureAtExitTable())
		{
			IntPtr block = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)block.ToPointer();
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Zeroes the slot before SetThreadSlotValue stores the value, so that call always starts from
	/// an empty slot.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void StoreThreadValue(ThreadSlot* slot, object value)
	{
		*(int*)slot = 0;
		SetThreadSlotValue(slot, value);
	}

	/// <summary>
	/// A zero slot gives null. Otherwise the 4-byte value is turned back into a GCHandle, and the
	/// handle itself is returned boxed, not its target.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType LoadThreadValue(ThreadSlot* slot)
	{
		uint handle = (uint)(*(int*)slot);
		if (handle != 0u)
		{
			return GCHandle.FromIntPtr(new IntPtr(handle));
		}
		return null;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The incoming pointer's numeric value is used as a metadata token. It is resolved to a method
	/// of this module, and that method's native entry point is returned as a function pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle module = GetThisModuleHandle();
		RuntimeMethodHandle method = module.ResolveMethodHandle((int)methodToken);
		IntPtr pointer = method.GetFunctionPointer();
		return (delegate*<void*>)pointer.ToPointer();
	}

	/// <summary>
	/// The error's message lives in a native string 12 bytes into the object.
	/// GetRuntimeErrorMessage reads the same offset.
	/// </summary>
	internal unsafe static sbyte* GetLogicErrorMessage(logic_error* error)
	{
		return GetStringChars((NativeString*)((byte*)error + 12));
	}

	internal unsafe static sbyte* GetRuntimeErrorMessage(runtime_error* error)
	{
		return GetStringChars((NativeString*)((byte*)error + 12));
	}

	/// <summary>
	/// Reads count bits, least significant first, into *value and advances *bitofs by count. buf
	/// must point at the byte holding bit *bitofs, because only *bitofs % 8 is used. Each step
	/// takes the rest of the current byte or the bits still needed, whichever is fewer. Example:
	/// *bitofs 5 and count 6 take bits 5..7 of buf[0], then bits 0..2 of buf[1] shifted up by 3,
	/// and *bitofs ends at 11. A count of 0 leaves *value at 0.
	/// </summary>
	internal unsafe static void ReadBits(byte* buf, int* bitofs, uint* value, int count)
	{
		uint shift = 0u;
		*value = 0u;
		byte* ptr = buf;
		if (count != 0)
		{
			do
			{
				int bitInByte = *bitofs % 8;
				int take = 8 - bitInByte;
				if (take > count)
				{
					take = count;
				}
				*value |= (uint)((*ptr >> bitInByte & (1 << take) - 1) << (int)shift);
				shift += (uint)take;
				*bitofs += take;
				count -= take;
				ptr++;
			}
			while (count != 0);
		}
	}

	/// <summary>
	/// Writes the low count bits of value in the same order ReadBits reads them and advances
	/// *bitofs. Bits are ORed into the existing bytes, so the destination bits must be zero for a
	/// later ReadBits to return value. Example: *bitofs 6, value 0b1011 and count 4 put 11 into
	/// bits 6..7 of buf[0] and 10 into bits 0..1 of buf[1].
	/// </summary>
	internal unsafe static void WriteBits(byte* buf, int* bitofs, uint value, int count)
	{
		uint shift = 0u;
		byte* ptr = buf;
		if (count != 0)
		{
			do
			{
				int bitInByte = *bitofs % 8;
				int take = 8 - bitInByte;
				if (take > count)
				{
					take = count;
				}
				*ptr = (byte)(((1 << take) - 1 & (int)(value >> (int)shift)) << bitInByte | *ptr);
				shift += (uint)take;
				*bitofs += take;
				count -= take;
				ptr++;
			}
			while (count != 0);
		}
	}

	/// <summary>
	/// Assignment copies nothing and returns target. The other allocator Create and Assign helpers
	/// below likewise only return their first argument.
	/// </summary>
	[SpecialName]
	internal unsafe static StringAllocator* AssignStringAllocator(StringAllocator* target, StringAllocator* other)
	{
		return target;
	}

	[SpecialName]
	internal unsafe static ChatAllocator* AssignChatAllocator(ChatAllocator* target, ChatAllocator* other)
	{
		return target;
	}

	[SpecialName]
	internal unsafe static EventAllocator* AssignEventAllocator(EventAllocator* target, EventAllocator* other)
	{
		return target;
	}

	[SpecialName]
	internal unsafe static PlayerAllocator* AssignPlayerAllocator(PlayerAllocator* target, PlayerAllocator* other)
	{
		return target;
	}

	/// <summary>
	/// Points the stream at data with bit position 0 and a limit of datalen * 8 bits; for example,
	/// 16 bytes give 128. A datalen above 268435455 overflows the shift.
	/// </summary>
	internal unsafe static void InitBitStream(DemoReader.BitStream* stream, byte* data, int datalen)
	{
		*(int*)stream = (int)data;
		*(int*)((byte*)stream + 4) = 0;
		*(int*)((byte*)stream + 8) = datalen << 3;
	}

	/// <summary>
	/// Placement form: it returns where and allocates nothing. The matching delete below has an
	/// empty body, so the construct-at helpers that call it after a failed copy free no memory.
	/// </summary>
	internal unsafe static void* @new(uint size, void* where)
	{
		return where;
	}

	internal unsafe static void delete(void* block, void* where)
	{
	}

	internal unsafe static _Iterator_base* ResetIteratorBase(_Iterator_base* iterator)
	{
		*(int*)iterator = 0;
		return iterator;
	}

	/// <summary>
	/// Only the native string at the start of the player is destroyed.
	/// </summary>
	internal unsafe static void DestroyPlayer(DemoReader.Player* player)
	{
		DestroyString((NativeString*)player);
	}

	/// <summary>
	/// A player entry holds its 4-byte int key first, as GetEntryKey reads it, and the player 4
	/// bytes after that.
	/// </summary>
	internal unsafe static void DestroyPlayerEntry(PlayerEntry* entry)
	{
		DemoReader.Player* player = (DemoReader.Player*)((byte*)entry + 4);
		DestroyString((NativeString*)player);
	}

	/// <summary>
	/// Player tree node layout: left child at 0, parent at 4, right child at 8, entry (key then
	/// player) from 12, color byte at 48 and nil flag at 49.
	/// </summary>
	internal unsafe static int* GetNodeValuePointer(PlayerTreeVal._Node* node)
	{
		return (int*)((byte*)node + 12);
	}

	/// <summary>
	/// End iterator: the owner is the map and the node is the head sentinel stored at map+4.
	/// </summary>
	internal unsafe static PlayerMap.iterator* GetPlayerMapEnd(PlayerMap* map, PlayerMap.iterator* result)
	{
		*(int*)((byte*)result + 4) = *(int*)((byte*)map + 4);
		*(int*)result = (int)map;
		return result;
	}

	/// <summary>
	/// The node is looked up first and stored before the owner. A null map is passed to
	/// _invalid_parameter_noinfo, and the owner is then set to map.
	/// </summary>
	internal unsafe static PlayerMap.iterator* FindPlayerIterator(PlayerMap* map, PlayerMap.iterator* result, int* key)
	{
		PlayerTreeVal._Node* node = FindPlayerNode(map, key);
		*(int*)result = 0;
		*(int*)((byte*)result + 4) = (int)node;
		if (map == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)result = (int)map;
		return result;
	}

	/// <summary>
	/// Orders keys by signed comparison of the two pointed-to ints.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsKeyLess(KeyCompare* compare, int* left, int* right)
	{
		return *left < *right;
	}

	/// <summary>
	/// Both iterators must share the same non-null owner, otherwise _invalid_parameter_noinfo is
	/// called. After that the node pointers at offset 4 decide the result.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ArePlayerIteratorsEqual(PlayerMap.const_iterator* left, PlayerMap.const_iterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) == *(int*)((byte*)right + 4);
	}

	internal unsafe static PlayerTreeVal._Node* GetPlayerIteratorNode(PlayerMap.const_iterator* iterator)
	{
		return (PlayerTreeVal._Node*)(*(int*)((byte*)iterator + 4));
	}

	internal unsafe static sbyte* GetNodeIsNilFlag(PlayerTreeVal._Node* node)
	{
		return (sbyte*)((byte*)node + 49);
	}

	internal unsafe static PlayerTreeVal._Node** GetNodeLeft(PlayerTreeVal._Node* node)
	{
		return (PlayerTreeVal._Node**)node;
	}

	internal unsafe static PlayerTreeVal._Node** GetNodeParent(PlayerTreeVal._Node* node)
	{
		return (PlayerTreeVal._Node**)((byte*)node + 4);
	}

	internal unsafe static PlayerTreeVal._Node** GetNodeRight(PlayerTreeVal._Node* node)
	{
		return (PlayerTreeVal._Node**)((byte*)node + 8);
	}

	internal unsafe static PlayerEntry* GetNodeEntry(PlayerTreeVal._Node* node)
	{
		return (PlayerEntry*)((byte*)node + 12);
	}

	/// <summary>
	/// The element count is stored at map+8, and InitNodeList sets it to 0.
	/// </summary>
	internal unsafe static uint GetPlayerMapSize(PlayerMap* map)
	{
		return (uint)(*(int*)((byte*)map + 8));
	}

	/// <summary>
	/// Reads through the head sentinel: the head's right link is the rightmost slot, its parent
	/// link is the root (GetRootSlot), and its own address, the left link, is the leftmost slot
	/// (GetPlayerMapHead).
	/// </summary>
	internal unsafe static PlayerTreeVal._Node** GetRightmostSlot(PlayerMap* map)
	{
		return (PlayerTreeVal._Node**)(*(int*)((byte*)map + 4) + 8);
	}

	internal unsafe static int* GetEntryKey(PlayerEntry* entry)
	{
		return (int*)entry;
	}

	internal unsafe static void DeallocatePlayerNode(PlayerNodeAllocator* allocator, PlayerTreeVal._Node* node, uint count)
	{
		delete((void*)node);
	}

	/// <summary>
	/// Default iterator with no owner and no node.
	/// </summary>
	internal unsafe static PlayerMap.iterator* ConstructPlayerIterator(PlayerMap.iterator* iterator)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	/// <summary>
	/// Stores the node first, then checks for a null map, and stores the owner last.
	/// ConstructPlayerConstIterator and the list iterator constructors follow the same sequence.
	/// </summary>
	internal unsafe static PlayerMap.iterator* ConstructPlayerIterator(PlayerMap.iterator* iterator, PlayerTreeVal._Node* node, PlayerMap* map)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (map == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)map;
		return iterator;
	}

	/// <summary>
	/// Steps by reinterpreting the iterator as a const iterator, which works because both kinds
	/// share the owner-then-node layout.
	/// </summary>
	internal unsafe static PlayerMap.iterator* IncrementPlayerIterator(PlayerMap.iterator* iterator)
	{
		IncrementIterator((PlayerMap.const_iterator*)iterator);
		return iterator;
	}

	internal unsafe static PlayerMap.iterator* DecrementPlayerIterator(PlayerMap.iterator* iterator)
	{
		DecrementIterator((PlayerMap.const_iterator*)iterator);
		return iterator;
	}

	internal unsafe static sbyte* GetNodeColor(PlayerTreeVal._Node* node)
	{
		return (sbyte*)((byte*)node + 48);
	}

	/// <summary>
	/// Fixed limit reported as the map's largest size. GetPlayerAllocatorMaxSize reports the same
	/// value.
	/// </summary>
	internal unsafe static uint GetPlayerMapMaxSize(PlayerMap* map)
	{
		return 119304647u;
	}

	internal unsafe static PlayerTreeVal._Node** GetPlayerMapHead(PlayerMap* map)
	{
		return (PlayerTreeVal._Node**)(*(int*)((byte*)map + 4));
	}

	internal unsafe static PlayerTreeVal._Node** GetRootSlot(PlayerMap* map)
	{
		return (PlayerTreeVal._Node**)(*(int*)((byte*)map + 4) + 4);
	}

	internal unsafe static PlayerMap.const_iterator* ConstructPlayerConstIterator(PlayerMap.const_iterator* iterator)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	internal unsafe static PlayerMap.const_iterator* ConstructPlayerConstIterator(PlayerMap.const_iterator* iterator, PlayerTreeVal._Node* node, PlayerMap* map)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (map == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)map;
		return iterator;
	}

	internal unsafe static PlayerMap.const_iterator* IncrementPlayerConstIterator(PlayerMap.const_iterator* iterator)
	{
		IncrementIterator(iterator);
		return iterator;
	}

	internal unsafe static PlayerMap.const_iterator* DecrementPlayerConstIterator(PlayerMap.const_iterator* iterator)
	{
		DecrementIterator(iterator);
		return iterator;
	}

	internal unsafe static PointerHolder* ClearPointerHolder(PointerHolder* holder)
	{
		*(int*)holder = 0;
		return holder;
	}

	internal unsafe static uint GetPlayerAllocatorMaxSize(PlayerAllocator* allocator)
	{
		return 119304647u;
	}

	/// <summary>
	/// Returns the byte at ReadOffset in ReadBuffer and advances the offset. Once ReadOffset
	/// reaches ReadLength it returns 0 without advancing, and callers cannot tell that apart from a
	/// real 0 byte.
	/// </summary>
	internal unsafe static byte MSG_ReadByte()
	{
		if (ReadOffset >= ReadLength)
		{
			return 0;
		}
		byte value = *((byte*)ReadBuffer + ReadOffset);
		ReadOffset++;
		return value;
	}

	/// <summary>
	/// Adds symbol by splitting the current insertion node. That node gets a new internal node as
	/// its child at offset 12 and the symbol's node at offset 16, and the internal node becomes the
	/// next insertion point. Nodes are 20 bytes: symbols are indexed directly and internal nodes
	/// start at 257. Each call takes two ids from the counter at 12336, mapped to slots 514 - id;
	/// the table at 10280 maps slot to node index. Example: counter 0 and no internal nodes give
	/// symbol slot 513, internal slot 512 and node 257, and the counter becomes 2.
	/// </summary>
	internal unsafe static void AddHuffmanSymbol(DemoReader.Huffman* huffman, int symbol)
	{
		byte* tree = (byte*)huffman;
		int firstId = *(int*)(tree + 12336) + 1;
		int symbolSlot = 514 - firstId;
		int secondId = firstId + 1;
		*(int*)(tree + 12336) = secondId;
		int internalSlot = 514 - secondId;
		*(int*)(tree + 12340) += 1;
		int internalNode = *(int*)(tree + 12340) + 256;
		// Both new nodes record the old insertion node as their parent (offset 8) and their own
		// slot (offset 4), so the slot table and the nodes point at each other.
		byte* internalEntry = tree + internalNode * 20;
		int current = *(int*)(tree + 12344);
		*(int*)(tree + current * 20 + 12) = (int)internalEntry;
		byte* symbolEntry = tree + symbol * 20;
		*(int*)(tree + current * 20 + 16) = (int)symbolEntry;
		*(int*)(internalEntry + 8) = (int)(tree + current * 20);
		*(int*)(internalEntry + 4) = internalSlot;
		*(int*)(tree + internalSlot * 4 + 10280) = internalNode;
		*(int*)(symbolEntry + 8) = (int)(tree + current * 20);
		*(int*)(symbolEntry + 4) = symbolSlot;
		*(int*)(tree + symbolSlot * 4 + 10280) = symbol;
		*(int*)(tree + 12344) = internalNode;
	}

	internal static void DoNothing()
	{
	}

	/// <summary>
	/// Sets the buffer pointer, bit position 0, bit length len * 8 and type 0, which is the raw
	/// case in WriteMessageBuffer. It also zeroes 21580, 21584 and 21588; 21584 is the bit total
	/// that WriteMessageBuffer adds to. InitMessageBuffer does exactly the same.
	/// </summary>
	internal unsafe static void InitMessage(DemoReader.Message* msg, byte* buf, int len)
	{
		*(int*)msg = (int)buf;
		*(int*)((byte*)msg + 4) = 0;
		*(int*)((byte*)msg + 8) = len << 3;
		*(int*)((byte*)msg + 12) = 0;
		*(int*)((byte*)msg + 21580) = 0;
		*(int*)((byte*)msg + 21584) = 0;
		*(int*)((byte*)msg + 21588) = 0;
	}

	/// <summary>
	/// Stores ettv at 21580, which InitMessage resets to 0. SetMessageBufferTag writes the same
	/// field.
	/// </summary>
	internal unsafe static void SetMessageExtraTag(DemoReader.Message* msg, int ettv)
	{
		*(int*)((byte*)msg + 21580) = ettv;
	}

	internal unsafe static void SetMessageType(DemoReader.Message* msg, DemoReader.MessageTyp_e type)
	{
		*(int*)((byte*)msg + 12) = (int)type;
	}

	/// <summary>
	/// Decodes count symbols with ctx, reading from the bit stream fields at the start of the
	/// message, and stores each one as a byte. A count of 0 reads nothing.
	/// </summary>
	internal unsafe static void ReadHuffmanBytes(DemoReader.Message* msg, DemoReader.Huffman* ctx, byte* buf, int count)
	{
		while (count != 0)
		{
			count--;
			*(sbyte*)buf = (sbyte)DecodeHuffmanSymbol(ctx, (DemoReader.BitStream*)msg);
			buf++;
		}
	}

	/// <summary>
	/// Same loop, but it uses the message's own context, which starts 16 bytes in, and the adaptive
	/// decoder.
	/// </summary>
	internal unsafe static void ReadMessageBytes(DemoReader.Message* msg, byte* buf, int count)
	{
		if (count != 0)
		{
			DemoReader.Huffman* ctx = (DemoReader.Huffman*)((byte*)msg + 16);
			do
			{
				count--;
				*(sbyte*)buf = (sbyte)DecodeAdaptiveSymbol(ctx, (DemoReader.BitStream*)msg);
				buf++;
			}
			while (count != 0);
		}
	}

	/// <summary>
	/// Reads one byte at a time into the area at 13388 until a 0 byte arrives or 8191 characters
	/// are stored, then writes the terminator, so the area needs room for 8192 bytes. Every call
	/// returns the same area, so the next read overwrites the previous string. Example: input hi
	/// followed by 0 gives length 2 and sets text[2] to 0.
	/// </summary>
	internal unsafe static sbyte* ReadMessageString(DemoReader.Message* msg)
	{
		int length = 0;
		sbyte* text = (sbyte*)((byte*)msg + 13388);
		do
		{
			sbyte* slot = text + length;
			ReadBytes(msg, (byte*)slot, 1);
			if (*slot == 0)
			{
				break;
			}
			length++;
		}
		while ((uint)length < 8191u);
		text[length] = 0;
		return text;
	}

	/// <summary>
	/// Encodes each byte of buf with ctx into the message's bit stream.
	/// </summary>
	internal unsafe static void WriteHuffmanBytes(DemoReader.Message* msg, DemoReader.Huffman* ctx, byte* buf, int count)
	{
		while (count != 0)
		{
			count--;
			EncodeHuffmanSymbol(ctx, (DemoReader.BitStream*)msg, *buf);
			buf++;
		}
	}

	/// <summary>
	/// Adaptive counterpart of the loop above, using the context at message+16.
	/// </summary>
	internal unsafe static void WriteMessageBytes(DemoReader.Message* msg, byte* buf, int count)
	{
		if (count != 0)
		{
			DemoReader.Huffman* ctx = (DemoReader.Huffman*)((byte*)msg + 16);
			do
			{
				count--;
				EncodeAdaptiveSymbol(ctx, (DemoReader.BitStream*)msg, *buf);
				buf++;
			}
			while (count != 0);
		}
	}

	/// <summary>
	/// Adds count * 8 to the bit total at 21584 before writing, whatever the type; for example, 5
	/// bytes add 40 bits. Type 0 writes the bytes raw, 1 encodes them with the shared
	/// HuffmanContext, and 2 uses the message's own adaptive context. Any other type writes
	/// nothing, but the total still grows.
	/// </summary>
	internal unsafe static void WriteMessageBuffer(DemoReader.Message* msg, byte* buf, int count)
	{
		*(int*)((byte*)msg + 21584) += count << 3;
		int type = *(int*)((byte*)msg + 12);
		switch (type)
		{
		case 0:
			WriteRawBytes(msg, buf, count);
			break;
		case 1:
		{
			int remaining = count;
			byte* ptr = buf;
			DemoReader.Huffman* huffman = HuffmanContext;
			while (remaining != 0)
			{
				remaining--;
				EncodeHuffmanSymbol(huffman, (DemoReader.BitStream*)msg, *ptr);
				ptr++;
			}
			break;
		}
		case 2:
			WriteMessageBytes(msg, buf, count);
			break;
		}
	}

	/// <summary>
	/// Measures str, copies it with its terminator into a malloc block and writes length + 1 bytes,
	/// so the zero-terminated string readers find the end. An empty string writes a single 0, and
	/// the copy is freed after the write.
	/// </summary>
	internal unsafe static void WriteMessageString(DemoReader.Message* msg, sbyte* str)
	{
		sbyte* end = str;
		while (*end != 0)
		{
			end++;
		}
		int length = (int)(end - str);
		sbyte* copy = (sbyte*)malloc((uint)(length + 1));
		for (int i = 0; i < length; i++)
		{
			copy[i] = str[i];
		}
		copy[length] = 0;
		WriteMessageBuffer(msg, (byte*)copy, length + 1);
		free(copy);
	}

	internal unsafe static void InitMessageBuffer(DemoReader.Message* msg, byte* buf, int len)
	{
		*(int*)msg = (int)buf;
		*(int*)((byte*)msg + 4) = 0;
		*(int*)((byte*)msg + 8) = len << 3;
		*(int*)((byte*)msg + 12) = 0;
		*(int*)((byte*)msg + 21580) = 0;
		*(int*)((byte*)msg + 21584) = 0;
		*(int*)((byte*)msg + 21588) = 0;
	}

	internal unsafe static void SetMessageBufferType(DemoReader.Message* msg, DemoReader.MessageTyp_e type)
	{
		*(int*)((byte*)msg + 12) = (int)type;
	}

	internal unsafe static void SetMessageBufferTag(DemoReader.Message* msg, int ettv)
	{
		*(int*)((byte*)msg + 21580) = ettv;
	}

	/// <summary>
	/// Wrapper that forwards to WriteMessageBuffer. The neighbouring Write, Read and Reset wrappers
	/// forward the same way, and ReadStringFromMessage repeats ReadMessageString, including its
	/// shared buffer at 13388.
	/// </summary>
	internal unsafe static void WriteBufferToMessage(DemoReader.Message* msg, byte* buf, int count)
	{
		WriteMessageBuffer(msg, buf, count);
	}

	internal unsafe static void WriteStringToMessage(DemoReader.Message* msg, sbyte* str)
	{
		WriteMessageString(msg, str);
	}

	internal unsafe static void WriteValueToMessage(DemoReader.Message* msg, uint value, int count)
	{
		WriteMessageBits(msg, value, count);
	}

	internal unsafe static void ResetMessage(DemoReader.Message* msg)
	{
		ResetMessageState(msg);
	}

	internal unsafe static void ReadBufferFromMessage(DemoReader.Message* msg, byte* buf, int count)
	{
		ReadBytes(msg, buf, count);
	}

	internal unsafe static sbyte* ReadStringFromMessage(DemoReader.Message* msg)
	{
		int length = 0;
		sbyte* text = (sbyte*)((byte*)msg + 13388);
		do
		{
			sbyte* slot = text + length;
			ReadBytes(msg, (byte*)slot, 1);
			if (*slot == 0)
			{
				break;
			}
			length++;
		}
		while ((uint)length < 8191u);
		text[length] = 0;
		return text;
	}

	internal unsafe static uint ReadValueFromMessage(DemoReader.Message* msg, int count)
	{
		return ReadMessageBits(msg, count);
	}

	/// <summary>
	/// Destroys the game held 4 bytes into the parser and returns the parser. The parser's own
	/// memory stays allocated.
	/// </summary>
	internal unsafe static DemoReader.Parser* DestroyParser(DemoReader.Parser* parser)
	{
		DestroyGame((DemoReader.Game*)((byte*)parser + 4));
		return parser;
	}

	internal unsafe static void NoOpParserCleanup(DemoReader.Parser* parser)
	{
	}

	/// <summary>
	/// A list is an owner word, a head sentinel pointer at +4 and a count at +8. Init creates the
	/// head and sets the count to 0. The destroy counterparts clear the elements first and only
	/// then free the head and zero the pointer, so the head is never freed while nodes still hang
	/// from it.
	/// </summary>
	internal unsafe static StringList* InitStringBuffer(StringList* list)
	{
		*(int*)((byte*)list + 4) = (int)CreateStringListHead(list);
		*(int*)((byte*)list + 8) = 0;
		return list;
	}

	internal unsafe static void DestroyStringBuffer(StringList* list)
	{
		ClearStringList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	internal unsafe static ChatList* InitChatBuffer(ChatList* list)
	{
		*(int*)((byte*)list + 4) = (int)CreateChatListHead(list);
		*(int*)((byte*)list + 8) = 0;
		return list;
	}

	internal unsafe static void DestroyChatBuffer(ChatList* list)
	{
		ClearChatList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	internal unsafe static EventList* InitEventBuffer(EventList* list)
	{
		*(int*)((byte*)list + 4) = (int)CreateEventListHead(list);
		*(int*)((byte*)list + 8) = 0;
		return list;
	}

	internal unsafe static void DestroyEventBuffer(EventList* list)
	{
		ClearEventList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	/// <summary>
	/// Vector layout: first at +4, last (one past the final element) at +8 and end of storage at
	/// +12, with elements 28 bytes apart. A null first means there is no storage.
	/// </summary>
	internal unsafe static StringVector* InitGameBuffer(StringVector* vector)
	{
		*(int*)((byte*)vector + 4) = 0;
		*(int*)((byte*)vector + 8) = 0;
		*(int*)((byte*)vector + 12) = 0;
		return vector;
	}

	internal unsafe static void ClearGameBuffer(StringVector* vector)
	{
		ClearGameList(vector);
	}

	/// <summary>
	/// Element count is (last - first) / 28; for example, first 0x1000 and last 0x1054 give 84 / 28
	/// = 3. GetGameListCount divides using the +12 pointer instead, so it reports capacity.
	/// </summary>
	internal unsafe static uint GetGameBufferCount(StringVector* vector)
	{
		uint first = (uint)(*(int*)((byte*)vector + 4));
		if (first == 0u)
		{
			return 0u;
		}
		return (uint)((*(int*)((byte*)vector + 8) - (int)first) / 28);
	}

	/// <summary>
	/// A vector without storage, or a position at or past the count, is passed to
	/// _invalid_parameter_noinfo. The address first + position * 28 is then returned.
	/// </summary>
	internal unsafe static NativeString* GetGameBufferItem(StringVector* vector, uint position)
	{
		uint first = (uint)(*(int*)((byte*)vector + 4));
		if (first == 0u || position >= (uint)((*(int*)((byte*)vector + 8) - (int)first) / 28))
		{
			_invalid_parameter_noinfo();
		}
		return (NativeString*)((int)(position * 28u) + *(int*)((byte*)vector + 4));
	}

	/// <summary>
	/// Builds an iterator whose owner is list and whose node is the head sentinel read from list+4.
	/// The chat and event versions do the same.
	/// </summary>
	internal unsafe static StringList.Iterator* CreateGameIterator(StringList* list, StringList.Iterator* result)
	{
		*(int*)((byte*)result + 4) = *(int*)((byte*)list + 4);
		*(int*)result = (int)list;
		return result;
	}

	internal unsafe static void DestroyGameList(StringList* list)
	{
		ClearStringList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	internal unsafe static StringListAllocator* CreateGameAllocator(StringListAllocator* allocator, StringAllocator* source)
	{
		return allocator;
	}

	internal unsafe static StringAllocator* AssignStringAllocator(StringAllocator* target)
	{
		return target;
	}

	internal unsafe static ChatList.Iterator* CreateChatIterator(ChatList* list, ChatList.Iterator* result)
	{
		*(int*)((byte*)result + 4) = *(int*)((byte*)list + 4);
		*(int*)result = (int)list;
		return result;
	}

	internal unsafe static void DestroyChatList(ChatList* list)
	{
		ClearChatList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	internal unsafe static ChatListAllocator* CreateChatAllocator(ChatListAllocator* allocator, ChatAllocator* source)
	{
		return allocator;
	}

	internal unsafe static ChatAllocator* AssignChatAllocator(ChatAllocator* target)
	{
		return target;
	}

	internal unsafe static void DestroyEventList(EventList* list)
	{
		ClearEventList(list);
		delete((void*)(*(int*)((byte*)list + 4)));
		*(int*)((byte*)list + 4) = 0;
	}

	internal unsafe static EventListAllocator* CreateEventAllocator(EventListAllocator* allocator, EventAllocator* source)
	{
		return allocator;
	}

	internal unsafe static EventAllocator* AssignEventAllocator(EventAllocator* target)
	{
		return target;
	}

	/// <summary>
	/// Sets up an empty tree. The head sentinel gets its nil flag set, its parent, left and right
	/// all point to itself, and the size is 0. ErasePlayerSubtree stops at nil-flagged nodes, so it
	/// frees nothing when given this head.
	/// </summary>
	internal unsafe static PlayerMap* InitNodeList(PlayerMap* map, KeyCompare* compare, PlayerAllocator* allocator)
	{
		PlayerTreeVal._Node* head = CreatePlayerTreeHead(map);
		*(int*)((byte*)map + 4) = (int)head;
		*((sbyte*)head + 49) = 1;
		*(int*)((byte*)head + 4) = (int)head;
		*(int*)head = (int)head;
		*(int*)((byte*)head + 8) = (int)head;
		*(int*)((byte*)map + 8) = 0;
		return map;
	}

	internal unsafe static PlayerAllocator* AssignPlayerAllocator(PlayerAllocator* target)
	{
		return target;
	}

	internal unsafe static uint GetGameListCount(StringVector* vector)
	{
		uint first = (uint)(*(int*)((byte*)vector + 4));
		if (first == 0u)
		{
			return 0u;
		}
		return (uint)((*(int*)((byte*)vector + 12) - (int)first) / 28);
	}

	/// <summary>
	/// End iterator at last. If first is above last, _invalid_parameter_noinfo is called before the
	/// iterator is filled in.
	/// </summary>
	internal unsafe static StringVectorIterator* GetStringVectorEnd(StringVector* vector, StringVectorIterator* result)
	{
		NativeString* last = (NativeString*)(*(int*)((byte*)vector + 8));
		*(int*)result = 0;
		if ((uint)(*(int*)((byte*)vector + 4)) > (uint)last)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)result = (int)vector;
		*(int*)((byte*)result + 4) = (int)last;
		return result;
	}

	/// <summary>
	/// Zeroes all three pointers first, so a capacity of 0 leaves an empty vector and returns
	/// false. Above 153391689 ThrowLengthError is called. Otherwise it allocates storage for
	/// capacity strings, with last equal to first because no elements exist yet, and end at first +
	/// capacity * 28.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ReserveGameCapacity(StringVector* vector, uint capacity)
	{
		*(int*)((byte*)vector + 4) = 0;
		*(int*)((byte*)vector + 8) = 0;
		*(int*)((byte*)vector + 12) = 0;
		if (capacity == 0u)
		{
			return false;
		}
		if (153391689u < capacity)
		{
			ThrowLengthError();
		}
		NativeString* first = AllocateStrings((StringAllocator*)vector, capacity);
		*(int*)((byte*)vector + 4) = (int)first;
		*(int*)((byte*)vector + 8) = (int)first;
		*(int*)((byte*)vector + 12) = (int)((byte*)first + (int)capacity * 28);
		return true;
	}

	/// <summary>
	/// Destroys every string in [first, last), frees the storage and zeroes all three pointers. A
	/// vector with no storage only gets the zeroing.
	/// </summary>
	internal unsafe static void ClearGameList(StringVector* vector)
	{
		uint first = (uint)(*(int*)((byte*)vector + 4));
		if (first != 0u)
		{
			NativeString* last = (NativeString*)(*(int*)((byte*)vector + 8));
			NativeString* item = (NativeString*)first;
			while (item != last)
			{
				DestroyString(item);
				item = (NativeString*)((byte*)item + 28);
			}
			delete((void*)(*(int*)((byte*)vector + 4)));
		}
		*(int*)((byte*)vector + 4) = 0;
		*(int*)((byte*)vector + 8) = 0;
		*(int*)((byte*)vector + 12) = 0;
	}

	internal unsafe static StringVectorAllocator* CreateVectorAllocator(StringVectorAllocator* allocator, StringAllocator* source)
	{
		return allocator;
	}

	/// <summary>
	/// List node layout shared by the string, chat and event lists: next at 0, prev at 4 and the
	/// value from 8.
	/// </summary>
	internal unsafe static StringListVal._Node** GetStringNodeNext(StringListVal._Node* node)
	{
		return (StringListVal._Node**)node;
	}

	internal unsafe static StringListVal._Node** GetStringNodePrev(StringListVal._Node* node)
	{
		return (StringListVal._Node**)((byte*)node + 4);
	}

	internal unsafe static StringNodeAllocatorBase* CreateStringNodeAllocatorBase(StringNodeAllocatorBase* allocator, StringAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void DeallocateStrings(StringAllocator* allocator, NativeString* block, uint count)
	{
		delete((void*)block);
	}

	internal unsafe static void DeallocateStringNode(StringNodeAllocator* allocator, StringListVal._Node* node, uint count)
	{
		delete((void*)node);
	}

	/// <summary>
	/// Copies the link only into a real slot; a null target is skipped. The Construct and Store
	/// link helpers for chat, event and player nodes do the same.
	/// </summary>
	internal unsafe static void ConstructStringNodeLink(StringLinkAllocator* allocator, StringListVal._Node** target, StringListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void DestroyStringNodeLink(StringLinkAllocator* allocator, StringListVal._Node** target)
	{
	}

	internal unsafe static ChatListVal._Node** GetChatNodeNext(ChatListVal._Node* node)
	{
		return (ChatListVal._Node**)node;
	}

	internal unsafe static ChatListVal._Node** GetChatNodePrev(ChatListVal._Node* node)
	{
		return (ChatListVal._Node**)((byte*)node + 4);
	}

	internal unsafe static ChatNodeAllocatorBase* CreateChatNodeAllocatorBase(ChatNodeAllocatorBase* allocator, ChatAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void DeallocateChatNode(ChatNodeAllocator* allocator, ChatListVal._Node* node, uint count)
	{
		delete((void*)node);
	}

	internal unsafe static void ConstructChatNodeLink(ChatLinkAllocator* allocator, ChatListVal._Node** target, ChatListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void DestroyChatNodeLink(ChatLinkAllocator* allocator, ChatListVal._Node** target)
	{
	}

	internal unsafe static EventListVal._Node** GetEventNodeNext(EventListVal._Node* node)
	{
		return (EventListVal._Node**)node;
	}

	internal unsafe static EventListVal._Node** GetEventNodePrev(EventListVal._Node* node)
	{
		return (EventListVal._Node**)((byte*)node + 4);
	}

	internal unsafe static EventNodeAllocatorBase* CreateEventNodeAllocatorBase(EventNodeAllocatorBase* allocator, EventAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void DeallocateEventNode(EventNodeAllocator* allocator, EventListVal._Node* node, uint count)
	{
		delete((void*)node);
	}

	internal unsafe static void ConstructEventNodeLink(EventLinkAllocator* allocator, EventListVal._Node** target, EventListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void DestroyEventNodeLink(EventLinkAllocator* allocator, EventListVal._Node** target)
	{
	}

	internal unsafe static PlayerTreeBase* InitPlayerTreeBase(PlayerTreeBase* tree, KeyCompare* compare, PlayerAllocator* allocator)
	{
		return tree;
	}

	internal unsafe static void DestroyPlayerNodeLink(PlayerLinkAllocator* allocator, PlayerTreeVal._Node** target)
	{
	}

	/// <summary>
	/// Begin iterator at first. If first is above last, _invalid_parameter_noinfo is called first.
	/// </summary>
	internal unsafe static StringVectorIterator* GetStringVectorBegin(StringVector* vector, StringVectorIterator* result)
	{
		NativeString* first = (NativeString*)(*(int*)((byte*)vector + 4));
		*(int*)result = 0;
		if ((uint)first > (uint)(*(int*)((byte*)vector + 8)))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)result = (int)vector;
		*(int*)((byte*)result + 4) = (int)first;
		return result;
	}

	internal unsafe static uint GetStringVectorMaxSize(StringVector* vector)
	{
		return 153391689u;
	}

	/// <summary>
	/// Destroys strings in place without freeing storage. The range must be a whole number of
	/// 28-byte steps, or item never equals last.
	/// </summary>
	internal unsafe static void DestroyStringRange(StringVector* vector, NativeString* first, NativeString* last)
	{
		NativeString* item = first;
		while (item != last)
		{
			DestroyString(item);
			item = (NativeString*)((byte*)item + 28);
		}
	}

	internal unsafe static StringList.Iterator* ConstructStringListIterator(StringList.Iterator* iterator, StringListVal._Node* node, StringList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	internal unsafe static StringListVal._Node* GetStringListIteratorNode(StringList.ConstIterator* iterator)
	{
		return (StringListVal._Node*)(*(int*)((byte*)iterator + 4));
	}

	internal unsafe static ChatList.Iterator* ConstructChatListIterator(ChatList.Iterator* iterator, ChatListVal._Node* node, ChatList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	internal unsafe static ChatListVal._Node* GetChatListIteratorNode(ChatList.ConstIterator* iterator)
	{
		return (ChatListVal._Node*)(*(int*)((byte*)iterator + 4));
	}

	/// <summary>
	/// item must lie within [first, last] of the vector, end position included, otherwise
	/// _invalid_parameter_noinfo is called. The iterator then takes the vector as owner and item as
	/// its position.
	/// </summary>
	internal unsafe static StringVectorIterator* ConstructStringVectorIterator(StringVectorIterator* iterator, NativeString* item, _Container_base* vector)
	{
		*(int*)iterator = 0;
		if (vector == null || (uint)(*(int*)((byte*)vector + 4)) > (uint)item || (uint)item > (uint)(*(int*)((byte*)vector + 8)))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)vector;
		*(int*)((byte*)iterator + 4) = (int)item;
		return iterator;
	}

	/// <summary>
	/// Distance in elements is the byte difference divided by 28, negative when left is before
	/// right. Example: 84 bytes apart gives 3. Both iterators must share a non-null owner.
	/// </summary>
	internal unsafe static int GetStringIteratorDistance(StringVectorIterator* left, StringVectorConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return (*(int*)((byte*)left + 4) - *(int*)((byte*)right + 4)) / 28;
	}

	internal unsafe static NativeString* GetStringNodeValue(StringListVal._Node* node)
	{
		return (NativeString*)((byte*)node + 8);
	}

	internal unsafe static uint GetStringListMaxSize(StringList* list)
	{
		return 153391689u;
	}

	internal unsafe static StringListVal* CreateStringListBase(StringListVal* list, StringAllocator* allocator)
	{
		return list;
	}

	/// <summary>
	/// Copies value into target unless target is null. If the copy throws, the finally block calls
	/// the two-argument delete, which does nothing, and the exception carries on.
	/// ConstructChatMessageAt, ConstructEventAt and the Copy variants follow the same shape.
	/// </summary>
	internal unsafe static void ConstructStringAt(StringAllocator* allocator, NativeString* target, NativeString* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				ConstructString(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static uint GetStringAllocatorMaxSize(StringAllocator* allocator)
	{
		return 153391689u;
	}

	internal unsafe static void DestroyStringNodeValue(StringNodeAllocator* allocator, StringListVal._Node* node)
	{
		DestroyString((NativeString*)((byte*)node + 8));
	}

	internal unsafe static DemoReader.ChatMessage* GetChatNodeValue(ChatListVal._Node* node)
	{
		return (DemoReader.ChatMessage*)((byte*)node + 8);
	}

	/// <summary>
	/// Fixed size limit reported for the chat list. GetChatAllocatorMaxSize returns the same value.
	/// </summary>
	internal unsafe static uint GetChatListMaxSize(ChatList* list)
	{
		return 29020049u;
	}

	internal unsafe static ChatListVal* CreateChatListBase(ChatListVal* list, ChatAllocator* allocator)
	{
		return list;
	}

	internal unsafe static void ConstructChatMessageAt(ChatAllocator* allocator, DemoReader.ChatMessage* target, DemoReader.ChatMessage* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				CopyChatMessage(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static void DestroyChatNodeValue(ChatNodeAllocator* allocator, ChatListVal._Node* node)
	{
		DestroyChatMessage((DemoReader.ChatMessage*)((byte*)node + 8));
	}

	internal unsafe static EventListVal* CreateEventListBase(EventListVal* list, EventAllocator* allocator)
	{
		return list;
	}

	internal unsafe static void DestroyEventNodeValue(EventNodeAllocator* allocator, EventListVal._Node* node)
	{
		DestroyEvent((DemoReader.Event*)((byte*)node + 8));
	}

	internal unsafe static PlayerTreeComparator* InitPlayerTreeComparator(PlayerTreeComparator* tree, KeyCompare* compare, PlayerAllocator* allocator)
	{
		return tree;
	}

	internal unsafe static StringList.ConstIterator* ConstructStringListConstIterator(StringList.ConstIterator* iterator, StringListVal._Node* node, StringList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	internal unsafe static ChatList.ConstIterator* ConstructChatListConstIterator(ChatList.ConstIterator* iterator, ChatListVal._Node* node, ChatList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ArePlayerIteratorsDifferent(PlayerMap.const_iterator* left, PlayerMap.const_iterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) != *(int*)((byte*)right + 4);
	}

	internal unsafe static StringVectorConstIterator* ConstructStringVectorConstIterator(StringVectorConstIterator* iterator, NativeString* item, _Container_base* vector)
	{
		*(int*)iterator = 0;
		if (vector == null || (uint)(*(int*)((byte*)vector + 4)) > (uint)item || (uint)item > (uint)(*(int*)((byte*)vector + 8)))
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)vector;
		*(int*)((byte*)iterator + 4) = (int)item;
		return iterator;
	}

	internal unsafe static int GetStringConstIteratorDistance(StringVectorConstIterator* left, StringVectorConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return (*(int*)((byte*)left + 4) - *(int*)((byte*)right + 4)) / 28;
	}

	internal unsafe static HolderA* ResetHolderA(HolderA* holder)
	{
		*(int*)holder = 0;
		return holder;
	}

	internal unsafe static HolderB* ResetHolderB(HolderB* holder)
	{
		*(int*)holder = 0;
		return holder;
	}

	internal unsafe static HolderC* ResetHolderC(HolderC* holder)
	{
		*(int*)holder = 0;
		return holder;
	}

	internal unsafe static uint GetChatAllocatorMaxSize(ChatAllocator* allocator)
	{
		return 29020049u;
	}

	/// <summary>
	/// Frees a subtree. The right subtree is erased recursively, then the loop moves left: it reads
	/// the left link, destroys and frees the current node, and repeats until it meets a nil-flagged
	/// node. A nil root frees nothing.
	/// </summary>
	internal unsafe static void ErasePlayerSubtree(PlayerMap* map, PlayerTreeVal._Node* root)
	{
		PlayerTreeVal._Node* node = root;
		if (*((sbyte*)root + 49) == 0)
		{
			PlayerNodeAllocator* allocator = (PlayerNodeAllocator*)((byte*)map + 1);
			do
			{
				ErasePlayerSubtree(map, (PlayerTreeVal._Node*)(*(int*)((byte*)node + 8)));
				// The left link is read before the node is freed because the link lives inside the
				// freed memory.
				node = (PlayerTreeVal._Node*)(*(int*)node);
				DestroyPlayerNodeValue(allocator, root);
				delete((void*)root);
				root = node;
			}
			while (*((sbyte*)node + 49) == 0);
		}
	}

	internal unsafe static PlayerTreeVal* InitPlayerTreeVal(PlayerTreeVal* tree, KeyCompare* compare, PlayerAllocator* allocator)
	{
		return tree;
	}

	internal unsafe static void DestroyPlayerNodeValue(PlayerNodeAllocator* allocator, PlayerTreeVal._Node* node)
	{
		PlayerEntry* entry = (PlayerEntry*)((byte*)node + 12);
		DemoReader.Player* player = (DemoReader.Player*)((byte*)entry + 4);
		DestroyString((NativeString*)player);
	}

	internal unsafe static void ConstructPlayerNodeLink(PlayerLinkAllocator* allocator, PlayerTreeVal._Node** target, PlayerTreeVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static PlayerTreeTraits* InitPlayerTreeTraits(PlayerTreeTraits* traits, KeyCompare compare)
	{
		return traits;
	}

	internal unsafe static StringLinkAllocator* CreateStringLinkAllocator(StringLinkAllocator* allocator, StringAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void StoreStringNodeLink(StringListVal._Node** target, StringListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void ReleaseStringNodeLink(StringListVal._Node** target)
	{
	}

	internal unsafe static ChatLinkAllocator* CreateChatLinkAllocator(ChatLinkAllocator* allocator, ChatAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void StoreChatNodeLink(ChatListVal._Node** target, ChatListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void ReleaseChatNodeLink(ChatListVal._Node** target)
	{
	}

	internal unsafe static EventLinkAllocator* CreateEventLinkAllocator(EventLinkAllocator* allocator, EventAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void StoreEventNodeLink(EventListVal._Node** target, EventListVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	internal unsafe static void ReleaseEventNodeLink(EventListVal._Node** target)
	{
	}

	internal unsafe static void ReleasePlayerNodeLink(PlayerTreeVal._Node** target)
	{
	}

	internal unsafe static void DestroyStrings(NativeString* first, NativeString* last, StringAllocator* allocator)
	{
		NativeString* item = first;
		while (item != last)
		{
			DestroyString(item);
			item = (NativeString*)((byte*)item + 28);
		}
	}

	/// <summary>
	/// Assigns value into each 28-byte string of [first, last). FillStringRange does the same.
	/// </summary>
	internal unsafe static void FillStrings(NativeString* first, NativeString* last, NativeString* value)
	{
		NativeString* item = first;
		while (item != last)
		{
			AssignString(item, value);
			item = (NativeString*)((byte*)item + 28);
		}
	}

	/// <summary>
	/// Moves [first, last) so that it ends at dest, walking from the back so a range shifted right
	/// over itself stays correct. Elements are swapped, so the source slots end up holding dest's
	/// old contents. Returns the new start, dest minus count * 28. Example: 3 strings with dest =
	/// last + 28 move the range one slot right.
	/// </summary>
	internal unsafe static NativeString* MoveStringsBackward(NativeString* first, NativeString* last, NativeString* dest)
	{
		NativeString* result = (NativeString*)((byte*)dest - ((byte*)last - (byte*)first) / 28 * 28);
		NativeString* item = last;
		if (first != last)
		{
			int delta = (int)((byte*)dest - (byte*)last);
			do
			{
				item = (NativeString*)((byte*)item - 28);
				SwapStrings((NativeString*)((byte*)item + delta), item);
			}
			while (item != first);
		}
		return result;
	}

	internal unsafe static StringNodeAllocator* CreateStringNodeAllocatorFrom(StringNodeAllocator* allocator, StringAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void ConstructStringCopy(NativeString* target, NativeString* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				ConstructString(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static void DestroyStringNodeEntry(StringListVal._Node* node)
	{
		DestroyString((NativeString*)((byte*)node + 8));
	}

	internal unsafe static ChatNodeAllocator* CreateChatNodeAllocatorFrom(ChatNodeAllocator* allocator, ChatAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void ConstructChatMessageCopy(DemoReader.ChatMessage* target, DemoReader.ChatMessage* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				CopyChatMessage(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static void DestroyChatNodeEntry(ChatListVal._Node* node)
	{
		DestroyChatMessage((DemoReader.ChatMessage*)((byte*)node + 8));
	}

	internal unsafe static EventNodeAllocator* CreateEventNodeAllocatorFrom(EventNodeAllocator* allocator, EventAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void DestroyEventNodeEntry(EventListVal._Node* node)
	{
		DestroyEvent((DemoReader.Event*)((byte*)node + 8));
	}

	internal unsafe static void SwapBytes(sbyte* left, sbyte* right)
	{
		sbyte value = *left;
		*left = *right;
		*right = value;
	}

	internal unsafe static PlayerLinkAllocator* CreatePlayerLinkAllocator(PlayerLinkAllocator* allocator, PlayerAllocator* source)
	{
		return allocator;
	}

	internal unsafe static PlayerNodeAllocator* CreatePlayerNodeAllocator(PlayerNodeAllocator* allocator, PlayerAllocator* source)
	{
		return allocator;
	}

	internal unsafe static void DestroyPlayerNodeEntry(PlayerTreeVal._Node* node)
	{
		PlayerEntry* entry = (PlayerEntry*)((byte*)node + 12);
		DemoReader.Player* player = (DemoReader.Player*)((byte*)entry + 4);
		DestroyString((NativeString*)player);
	}

	internal unsafe static void StorePlayerNodeLink(PlayerTreeVal._Node** target, PlayerTreeVal._Node** value)
	{
		if (target != null)
		{
			*(int*)target = *(int*)value;
		}
	}

	/// <summary>
	/// Destroys the string 8 bytes into the node, and bit 0 of flags also frees the node. The node
	/// pointer is returned either way. The chat, event and player versions behave the same, the
	/// player one at its own offsets.
	/// </summary>
	internal unsafe static void* DeleteStringNode(StringListVal._Node* node, uint flags)
	{
		DestroyString((NativeString*)((byte*)node + 8));
		if ((flags & 1u) != 0u)
		{
			delete((void*)node);
		}
		return node;
	}

	internal unsafe static void* DeleteChatNode(ChatListVal._Node* node, uint flags)
	{
		DestroyChatMessage((DemoReader.ChatMessage*)((byte*)node + 8));
		if ((flags & 1u) != 0u)
		{
			delete((void*)node);
		}
		return node;
	}

	internal unsafe static void* DeleteEventNode(EventListVal._Node* node, uint flags)
	{
		DestroyEvent((DemoReader.Event*)((byte*)node + 8));
		if ((flags & 1u) != 0u)
		{
			delete((void*)node);
		}
		return node;
	}

	internal unsafe static void* DeletePlayerNode(PlayerTreeVal._Node* node, uint flags)
	{
		PlayerEntry* entry = (PlayerEntry*)((byte*)node + 12);
		DemoReader.Player* player = (DemoReader.Player*)((byte*)entry + 4);
		DestroyString((NativeString*)player);
		if ((flags & 1u) != 0u)
		{
			delete((void*)node);
		}
		return node;
	}

	internal unsafe static void DestroyStringNode(StringListVal._Node* node)
	{
		DestroyString((NativeString*)((byte*)node + 8));
	}

	internal unsafe static void DestroyChatNode(ChatListVal._Node* node)
	{
		DestroyChatMessage((DemoReader.ChatMessage*)((byte*)node + 8));
	}

	internal unsafe static void DestroyEventNode(EventListVal._Node* node)
	{
		DestroyEvent((DemoReader.Event*)((byte*)node + 8));
	}

	internal unsafe static void DestroyPlayerNode(PlayerTreeVal._Node* node)
	{
		PlayerEntry* entry = (PlayerEntry*)((byte*)node + 12);
		DemoReader.Player* player = (DemoReader.Player*)((byte*)entry + 4);
		DestroyString((NativeString*)player);
	}

	/// <summary>
	/// Tag helpers return default tag values and read neither argument. The tags only pick
	/// overloads such as DestroyStrings with a category.
	/// </summary>
	internal unsafe static _Nonscalar_ptr_iterator_tag GetPointerCategory(NativeString** first, NativeString** last)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal unsafe static void DestroyStrings(NativeString* first, NativeString* last, StringAllocator* allocator, _Nonscalar_ptr_iterator_tag category)
	{
		while (first != last)
		{
			DestroyString(first);
			first = (NativeString*)((byte*)first + 28);
		}
	}

	/// <summary>
	/// Reads the raw element pointer stored in an iterator slot.
	/// </summary>
	internal unsafe static NativeString* UnwrapStringPointer(NativeString** iterator)
	{
		return (NativeString*)(*(int*)iterator);
	}

	internal unsafe static void FillStringRange(NativeString* first, NativeString* last, NativeString* value)
	{
		while (first != last)
		{
			AssignString(first, value);
			first = (NativeString*)((byte*)first + 28);
		}
	}

	internal unsafe static random_access_iterator_tag* GetIteratorCategory(random_access_iterator_tag* category, NativeString** first, NativeString** last)
	{
		return category;
	}

	internal unsafe static _Swap_move_tag GetMoveCategory(NativeString** iterator)
	{
		return default(_Swap_move_tag);
	}

	/// <summary>
	/// Same backward swap as MoveStringsBackward; the tag arguments only select this overload.
	/// </summary>
	internal unsafe static NativeString* MoveStringsBackwardChecked(NativeString* first, NativeString* last, NativeString* dest, random_access_iterator_tag category, _Swap_move_tag moveCategory, _Range_checked_iterator_tag checkedCategory)
	{
		NativeString* result = (NativeString*)((byte*)dest - ((byte*)last - (byte*)first) / 28 * 28);
		NativeString* item = last;
		if (first != last)
		{
			int delta = (int)((byte*)dest - (byte*)last);
			do
			{
				item = (NativeString*)((byte*)item - 28);
				SwapStrings((NativeString*)((byte*)item + delta), item);
			}
			while (item != first);
		}
		return result;
	}

	internal unsafe static void DestroyStringWith(StringAllocator* allocator, NativeString* target)
	{
		DestroyString(target);
	}

	internal unsafe static NativeString* UnwrapStringPointer(NativeString** iterator, _Unchanged_checked_iterator_base_type_tag category)
	{
		return (NativeString*)(*(int*)iterator);
	}

	/// <summary>
	/// Backward swap that steps dest itself and returns it, which is the start of the filled range.
	/// </summary>
	internal unsafe static NativeString* CopyStringsBackward(NativeString* first, NativeString* last, NativeString* dest, forward_iterator_tag category, _Swap_move_tag moveCategory, _Range_checked_iterator_tag checkedCategory)
	{
		while (last != first)
		{
			last = (NativeString*)((byte*)last - 28);
			dest = (NativeString*)((byte*)dest - 28);
			SwapStrings(dest, last);
		}
		return dest;
	}

	internal unsafe static void DestroyStringValue(NativeString* target)
	{
		DestroyString(target);
	}

	internal unsafe static void* DeleteString(NativeString* target, uint flags)
	{
		DestroyString(target);
		if ((flags & 1u) != 0u)
		{
			delete((void*)target);
		}
		return target;
	}

	internal unsafe static void SwapStringValues(NativeString* left, NativeString* right)
	{
		SwapStrings(left, right);
	}

	/// <summary>
	/// Computes in double through Math.Sin and narrows the result to float. The sin(float) overload
	/// below does the same.
	/// </summary>
	internal static float sinf(float _X)
	{
		return (float)Math.Sin(_X);
	}

	internal static float sin(float _X)
	{
		return (float)Math.Sin(_X);
	}

	/// <summary>
	/// Fills an entity state from a player state by fixed offsets. snap truncates the copied
	/// triples toward zero through the int cast, so 12.7 becomes 12 and -3.9 becomes -3. Events are
	/// carried both as one current event and as a queue copied into the entity's 4-entry ring.
	/// </summary>
	internal unsafe static void WritePlayerState(DemoReader.Parser* parser, DemoReader.PlayerState* ps, DemoReader.EntityState* s, [MarshalAs(UnmanagedType.U1)] bool snap)
	{
		byte* player = (byte*)ps;
		byte* entity = (byte*)s;
		int moveType = *(int*)(player + 4);
		// The type becomes 10 when the move type is 5 or 2, or when the value at +208 is -175 or
		// lower. Otherwise it is 1.
		if (moveType == 5 || moveType == 2 || *(int*)(player + 208) <= -175)
		{
			*(int*)(entity + 4) = 10;
		}
		else
		{
			*(int*)(entity + 4) = 1;
		}
		*(int*)entity = *(int*)(player + 160);
		*(int*)(entity + 12) = 1;
		*(float*)(entity + 24) = *(float*)(player + 20);
		*(float*)(entity + 28) = *(float*)(player + 24);
		*(float*)(entity + 32) = *(float*)(player + 28);
		if (snap)
		{
			*(float*)(entity + 24) = (int)*(float*)(entity + 24);
			*(float*)(entity + 28) = (int)*(float*)(entity + 28);
			*(float*)(entity + 32) = (int)*(float*)(entity + 32);
		}
		*(float*)(entity + 36) = *(float*)(player + 32);
		*(float*)(entity + 40) = *(float*)(player + 36);
		*(float*)(entity + 44) = *(float*)(player + 40);
		*(int*)(entity + 48) = 1;
		*(float*)(entity + 60) = *(float*)(player + 176);
		*(float*)(entity + 64) = *(float*)(player + 180);
		*(float*)(entity + 68) = *(float*)(player + 184);
		if (snap)
		{
			*(float*)(entity + 60) = (int)*(float*)(entity + 60);
			*(float*)(entity + 64) = (int)*(float*)(entity + 64);
			*(float*)(entity + 68) = (int)*(float*)(entity + 68);
		}
		*(float*)(entity + 132) = *(int*)(player + 100);
		*(int*)(entity + 12) = 1;
		*(int*)(entity + 172) = *(int*)(player + 160);
		// Bit 0 of the copied flags is forced on when +208 is 0 or less and off otherwise. The
		// other bits come from +104 unchanged.
		int flags = *(int*)(player + 104);
		*(int*)(entity + 8) = flags;
		if (*(int*)(player + 208) <= 0)
		{
			*(int*)(entity + 8) = flags | 1;
		}
		else
		{
			*(int*)(entity + 8) = flags & -2;
		}
		// A nonzero external event at +148 takes priority, with its parameter from +152. In that
		// case the sequence at +1132 is not touched.
		int externalEvent = *(int*)(player + 148);
		if (externalEvent != 0)
		{
			*(int*)(entity + 184) = externalEvent;
			*(int*)(entity + 188) = *(int*)(player + 152);
		}
		else
		{
			// Otherwise, if the entity's sequence lags the player's, it first jumps to at most 4
			// behind, since there are only 4 slots. The slot's event is copied with the slot
			// number in bits 8 and up. Example: 3 behind 9 jumps to 5, slot 1 gives event | 256,
			// and the sequence becomes 6.
			int entityEventSequence = *(int*)(player + 1132);
			int eventSequence = *(int*)(player + 108);
			if (entityEventSequence < eventSequence)
			{
				int oldest = eventSequence - 4;
				if (entityEventSequence < oldest)
				{
					*(int*)(player + 1132) = oldest;
				}
				int slot = *(int*)(player + 1132) & 3;
				*(int*)(entity + 184) = *(int*)(player + 112 + slot * 4) | slot << 8;
				*(int*)(entity + 188) = *(int*)(player + 128 + slot * 4);
				*(int*)(player + 1132) += 1;
			}
		}
		// Copies every event from the sequence at +144 up to +108 into the entity ring, using the
		// entity counter at +192 mod 4 as the target slot. Afterwards +144 is set to +108, so the
		// same events are not copied twice.
		int sequence = *(int*)(player + 144);
		while (sequence != *(int*)(player + 108))
		{
			int slot = sequence & 3;
			int target = *(int*)(entity + 192) & 3;
			*(int*)(entity + 196 + target * 4) = *(int*)(player + 112 + slot * 4);
			*(int*)(entity + 212 + target * 4) = *(int*)(player + 128 + slot * 4);
			*(int*)(entity + 192) += 1;
			sequence++;
		}
		*(int*)(player + 144) = *(int*)(player + 108);
		*(int*)(entity + 232) = *(int*)(player + 164);
		*(int*)(entity + 148) = *(int*)(player + 80);
		*(int*)(entity + 228) = 0;
		// Builds a 16-bit mask at +228 from 16 ints starting at +336, where bit i is set when int
		// i is nonzero. Each pass handles four entries, so there are four passes. Example: if only
		// ints 0 and 5 are nonzero, the mask is 0x21.
		int bit = 2;
		int* powerup = (int*)(player + 340);
		do
		{
			if (powerup[-1] != 0)
			{
				*(int*)(entity + 228) |= 1 << (bit - 2);
			}
			if (powerup[0] != 0)
			{
				*(int*)(entity + 228) |= 1 << (bit - 1);
			}
			if (powerup[1] != 0)
			{
				*(int*)(entity + 228) |= 1 << bit;
			}
			if (powerup[2] != 0)
			{
				*(int*)(entity + 228) |= 1 << (bit + 1);
			}
			powerup += 4;
			bit += 4;
		}
		while (bit - 2 < 16);
		*(int*)(entity + 260) = *(int*)(player + 1052);
		*(int*)(entity + 264) = *(int*)(player + 1056);
	}

	/// <summary>
	/// Clears +4 and copies +256 into +8. It interpolates only when +68 equals 1.
	/// </summary>
	internal unsafe static void PrepareCEntity(DemoReader.Parser* parser, DemoReader.CEntity* cent)
	{
		*(int*)((byte*)cent + 4) = 0;
		*(int*)((byte*)cent + 8) = *(int*)((byte*)cent + 256);
		if (*(int*)((byte*)cent + 68) == 1)
		{
			InterpolateCEntity(parser, cent);
		}
	}

	/// <summary>
	/// Evaluates a trajectory at atTime, in milliseconds, into result[0..2]. The base vector is at
	/// +12, delta at +24, start time at +4 and duration at +8, and elapsed time is converted to
	/// seconds. Type 4 and any unlisted type leave result untouched.
	/// </summary>
	internal unsafe static void InterpolateTrajectory(DemoReader.Parser* parser, DemoReader.Trajectory* tr, int atTime, float* result)
	{
		byte* trajectory = (byte*)tr;
		float deltaTime;
		switch (*(int*)trajectory)
		{
		// Types 0 and 1 return the base unchanged.
		case 0:
		case 1:
			result[0] = *(float*)(trajectory + 12);
			result[1] = *(float*)(trajectory + 16);
			result[2] = *(float*)(trajectory + 20);
			break;
		// Linear motion: base + delta * seconds. Example: start 1000, atTime 1500 and delta x 100
		// give base x + 50.
		case 2:
			deltaTime = (float)((atTime - *(int*)(trajectory + 4)) * 0.001);
			result[0] = (float)((double)*(float*)(trajectory + 24) * deltaTime + *(float*)(trajectory + 12));
			result[1] = (float)((double)*(float*)(trajectory + 28) * deltaTime + *(float*)(trajectory + 16));
			result[2] = (float)((double)*(float*)(trajectory + 32) * deltaTime + *(float*)(trajectory + 20));
			break;
		// Linear but clamped: atTime is capped at start + duration and seconds is floored at 0.
		// Before the start the result is the base, and after the end it stays at the end point.
		case 3:
		{
			int startTime = *(int*)(trajectory + 4);
			int endTime = startTime + *(int*)(trajectory + 8);
			if (atTime > endTime)
			{
				atTime = endTime;
			}
			deltaTime = (float)((atTime - startTime) * 0.001);
			if (deltaTime < 0f)
			{
				deltaTime = 0f;
			}
			result[0] = (float)((double)*(float*)(trajectory + 24) * deltaTime + *(float*)(trajectory + 12));
			result[1] = (float)((double)*(float*)(trajectory + 28) * deltaTime + *(float*)(trajectory + 16));
			result[2] = (float)((double)*(float*)(trajectory + 32) * deltaTime + *(float*)(trajectory + 20));
			break;
		}
		case 4:
			break;
		// Oscillation: base + delta * sin(2π * elapsed / duration). Example: elapsed 250 with
		// duration 1000 gives sin(π/2) = 1, which is the full delta.
		case 5:
		{
			float phase = (float)((double)(float)(atTime - *(int*)(trajectory + 4)) / (double)(float)(*(int*)(trajectory + 8)));
			float wave = (float)Math.Sin((float)(phase * 3.1415927410125732 * 2.0));
			result[0] = (float)((double)*(float*)(trajectory + 24) * wave + *(float*)(trajectory + 12));
			result[1] = (float)((double)*(float*)(trajectory + 28) * wave + *(float*)(trajectory + 16));
			result[2] = (float)((double)*(float*)(trajectory + 32) * wave + *(float*)(trajectory + 20));
			break;
		}
		// Linear in x and y, while z also drops by 400 * seconds squared. Example: after 0.5 s, z
		// is base + 0.5 * delta z - 100.
		case 6:
			deltaTime = (float)((atTime - *(int*)(trajectory + 4)) * 0.001);
			result[0] = (float)((double)*(float*)(trajectory + 24) * deltaTime + *(float*)(trajectory + 12));
			result[1] = (float)((double)*(float*)(trajectory + 28) * deltaTime + *(float*)(trajectory + 16));
			result[2] = (float)((float)((double)*(float*)(trajectory + 32) * deltaTime + *(float*)(trajectory + 20)) - deltaTime * 400.0 * deltaTime);
			break;
		}
	}

	internal unsafe static EventList.Iterator* CreateEventIterator(EventList* list, EventList.Iterator* result)
	{
		*(int*)((byte*)result + 4) = *(int*)((byte*)list + 4);
		*(int*)result = (int)list;
		return result;
	}

	internal unsafe static EventList.Iterator* ConstructEventListIterator(EventList.Iterator* iterator, EventListVal._Node* node, EventList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	internal unsafe static EventListVal._Node* GetEventListIteratorNode(EventList.ConstIterator* iterator)
	{
		return (EventListVal._Node*)(*(int*)((byte*)iterator + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsGameIteratorEqual(StringVectorConstIterator* left, StringVectorConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) != *(int*)((byte*)right + 4);
	}

	internal unsafe static DemoReader.Event* GetEventFromNode(EventListVal._Node* node)
	{
		return (DemoReader.Event*)((byte*)node + 8);
	}

	internal unsafe static uint GetEventListMaxSize(EventList* list)
	{
		return 32537631u;
	}

	internal unsafe static void ConstructEventAt(EventAllocator* allocator, DemoReader.Event* target, DemoReader.Event* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				CopyEvent(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static EventList.ConstIterator* ConstructEventListConstIterator(EventList.ConstIterator* iterator, EventListVal._Node* node, EventList* list)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = (int)node;
		if (list == null)
		{
			_invalid_parameter_noinfo();
		}
		*(int*)iterator = (int)list;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreStringIteratorsEqual(StringVectorConstIterator* left, StringVectorConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) == *(int*)((byte*)right + 4);
	}

	internal unsafe static HolderD* ResetHolderD(HolderD* holder)
	{
		*(int*)holder = 0;
		return holder;
	}

	internal unsafe static uint GetEventAllocatorMaxSize(EventAllocator* allocator)
	{
		return 32537631u;
	}

	/// <summary>
	/// Assigns [first, last) front to back into the range starting at dest. Returns dest + count *
	/// 28, the end of the written range.
	/// </summary>
	internal unsafe static NativeString* CopyStrings(NativeString* first, NativeString* last, NativeString* dest)
	{
		NativeString* result = (NativeString*)((byte*)dest + ((byte*)last - (byte*)first) / 28 * 28);
		NativeString* item = first;
		if (first != last)
		{
			int delta = (int)((byte*)dest - (byte*)first);
			do
			{
				AssignString((NativeString*)((byte*)item + delta), item);
				item = (NativeString*)((byte*)item + 28);
			}
			while (item != last);
		}
		return result;
	}

	internal unsafe static void ConstructEventCopy(DemoReader.Event* target, DemoReader.Event* value)
	{
		bool constructed = false;
		try
		{
			if (target != null)
			{
				CopyEvent(target, value);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, (void*)target);
			}
		}
	}

	internal unsafe static NativeString* CopyStringsChecked(NativeString* first, NativeString* last, NativeString* dest, random_access_iterator_tag category, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		NativeString* result = (NativeString*)((byte*)dest + ((byte*)last - (byte*)first) / 28 * 28);
		NativeString* item = first;
		if (first != last)
		{
			int delta = (int)((byte*)dest - (byte*)first);
			do
			{
				AssignString((NativeString*)((byte*)item + delta), item);
				item = (NativeString*)((byte*)item + 28);
			}
			while (item != last);
		}
		return result;
	}

	internal unsafe static NativeString* CopyStringsForward(NativeString* first, NativeString* last, NativeString* dest, forward_iterator_tag category, _Nonscalar_ptr_iterator_tag pointerCategory, _Range_checked_iterator_tag checkedCategory)
	{
		while (first != last)
		{
			AssignString(dest, first);
			dest = (NativeString*)((byte*)dest + 28);
			first = (NativeString*)((byte*)first + 28);
		}
		return dest;
	}

	/// <summary>
	/// XML node layout: parent at 0, name at 4, value at 8, attribute list at 12 and child list at
	/// 16. List entries hold the key at 0, the value or child at 4 and next at 8. Init stores the
	/// parent and clears the other fields.
	/// </summary>
	internal unsafe static SimpleXML* InitSimpleXML(SimpleXML* node, SimpleXML* inParentNode)
	{
		*(int*)node = (int)inParentNode;
		*(int*)((byte*)node + 4) = 0;
		*(int*)((byte*)node + 8) = 0;
		*(int*)((byte*)node + 12) = 0;
		*(int*)((byte*)node + 16) = 0;
		return node;
	}

	/// <summary>
	/// ClearSimpleXML releases the node's contents, and bit 0 of flags also frees the node itself.
	/// </summary>
	internal unsafe static void* DestroySimpleXML(SimpleXML* node, uint flags)
	{
		ClearSimpleXML(node);
		if ((flags & 1u) != 0u)
		{
			delete((void*)node);
		}
		return node;
	}

	internal unsafe static SimpleXML* GetSimpleXMLParent(SimpleXML* node)
	{
		return (SimpleXML*)(*(int*)node);
	}

	internal unsafe static sbyte* GetXMLNodeName(SimpleXML* node)
	{
		return (sbyte*)(*(int*)((byte*)node + 4));
	}

	internal unsafe static sbyte* GetXMLNodeValue(SimpleXML* node)
	{
		return (sbyte*)(*(int*)((byte*)node + 8));
	}

	/// <summary>
	/// Returns 2 for a null or empty key and 0 otherwise. The old name is freed, length + 1 bytes
	/// are allocated and the text is copied. strncpy with exactly length bytes writes no
	/// terminator, so the zero is written separately. Example: root allocates 5 bytes.
	/// </summary>
	internal unsafe static int SetXMLNodeName(SimpleXML* node, sbyte* inKey)
	{
		if (inKey != null)
		{
			sbyte* end = inKey;
			while (*end != 0)
			{
				end++;
			}
			int length = (int)(end - inKey);
			if (length != 0)
			{
				uint oldName = (uint)(*(int*)((byte*)node + 4));
				if (oldName != 0u)
				{
					FreeBlock((void*)oldName);
				}
				void* name = AllocateBlock((uint)(length + 1));
				*(int*)((byte*)node + 4) = (int)name;
				strncpy((sbyte*)name, inKey, (uint)length);
				*((sbyte*)(*(int*)((byte*)node + 4)) + length) = 0;
				return 0;
			}
		}
		return 2;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasXMLAttributes(SimpleXML* node)
	{
		return *(int*)((byte*)node + 12) != 0;
	}

	/// <summary>
	/// Counts entries by following the next links at +8 until null. CountXMLChildren does the same
	/// on the child list.
	/// </summary>
	internal unsafe static int CountXMLAttributes(SimpleXML* node)
	{
		int count = 0;
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null)
		{
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			count++;
		}
		return count;
	}

	/// <summary>
	/// Walks inIndex links and returns that entry's key. A negative or too large index runs off the
	/// list and returns null. GetXMLAttributeValue with an index returns the value at +4 instead.
	/// </summary>
	internal unsafe static sbyte* GetXMLAttributeValueByIndex(SimpleXML* node, int inIndex)
	{
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null)
		{
			if (inIndex == 0)
			{
				return (sbyte*)(*(int*)item);
			}
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			inIndex--;
		}
		return null;
	}

	internal unsafe static sbyte* GetXMLAttributeValue(SimpleXML* node, int inIndex)
	{
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null)
		{
			if (inIndex == 0)
			{
				return (sbyte*)(*(int*)((byte*)item + 4));
			}
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			inIndex--;
		}
		return null;
	}

	/// <summary>
	/// Compares keys with stricmp, so the lookup ignores case. Returns the first match's value, or
	/// null.
	/// </summary>
	internal unsafe static sbyte* GetXMLAttributeValue(SimpleXML* node, sbyte* inKey)
	{
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null)
		{
			if (stricmp((sbyte*)(*(int*)item), inKey) == 0)
			{
				return (sbyte*)(*(int*)((byte*)item + 4));
			}
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
		}
		return null;
	}

	/// <summary>
	/// Finds the entry by index and unlinks it by pointing its predecessor, or the list head when
	/// it is first, past it. Then it frees the key, the value and the entry. Returns false when the
	/// index runs off the list, which includes negative values.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool RemoveXMLAttribute(SimpleXML* node, int inIndex)
	{
		SimpleXML.sXMLValue* previous = null;
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null && inIndex != 0)
		{
			previous = item;
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			inIndex--;
		}
		if (item == null)
		{
			return false;
		}
		if (previous == null)
		{
			*(int*)((byte*)node + 12) = *(int*)((byte*)item + 8);
		}
		else
		{
			*(int*)((byte*)previous + 8) = *(int*)((byte*)item + 8);
		}
		FreeBlock((void*)(*(int*)item));
		FreeBlock((void*)(*(int*)((byte*)item + 4)));
		FreeBlock((void*)item);
		return true;
	}

	/// <summary>
	/// Same unlinking, but by case-insensitive key; only the first match is removed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool RemoveXMLAttribute(SimpleXML* node, sbyte* inKey)
	{
		SimpleXML.sXMLValue* previous = null;
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 12));
		while (item != null && stricmp((sbyte*)(*(int*)item), inKey) != 0)
		{
			previous = item;
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
		}
		if (item == null)
		{
			return false;
		}
		if (previous == null)
		{
			*(int*)((byte*)node + 12) = *(int*)((byte*)item + 8);
		}
		else
		{
			*(int*)((byte*)previous + 8) = *(int*)((byte*)item + 8);
		}
		FreeBlock((void*)(*(int*)item));
		FreeBlock((void*)(*(int*)((byte*)item + 4)));
		FreeBlock((void*)item);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasXMLChildren(SimpleXML* node)
	{
		return *(int*)((byte*)node + 16) != 0;
	}

	internal unsafe static int CountXMLChildren(SimpleXML* node)
	{
		int count = 0;
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 16));
		while (item != null)
		{
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			count++;
		}
		return count;
	}

	/// <summary>
	/// Returns the child node held in the entry's second word, or null past the end.
	/// </summary>
	internal unsafe static SimpleXML* GetXMLChildByIndex(SimpleXML* node, int inIndex)
	{
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 16));
		while (item != null)
		{
			if (inIndex == 0)
			{
				return (SimpleXML*)(*(int*)((byte*)item + 4));
			}
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			inIndex--;
		}
		return null;
	}

	/// <summary>
	/// Appends a child named inKey and returns it through outChildNode, which is zeroed first.
	/// Returns 2 for a null or empty key and 10 when the node already has a value, so a node with a
	/// value cannot gain children. The new entry goes at the tail, found by walking the next links.
	/// </summary>
	internal unsafe static int AddXMLChild(SimpleXML* node, sbyte* inKey, SimpleXML** outChildNode)
	{
		*(int*)outChildNode = 0;
		if (inKey != null)
		{
			sbyte* end = inKey;
			while (*end != 0)
			{
				end++;
			}
			if (end - inKey != 0)
			{
				if (*(int*)((byte*)node + 8) != 0)
				{
					return 10;
				}
				SimpleXML.sXMLValue* entry;
				uint first = (uint)(*(int*)((byte*)node + 16));
				if (first == 0u)
				{
					entry = (SimpleXML.sXMLValue*)@new(12u);
					*(int*)((byte*)node + 16) = (int)entry;
				}
				else
				{
					SimpleXML.sXMLValue* last;
					SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)first;
					do
					{
						last = item;
						item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
					}
					while (item != null);
					entry = (SimpleXML.sXMLValue*)@new(12u);
					*(int*)((byte*)last + 8) = (int)entry;
				}
				*(int*)((byte*)entry + 8) = 0;
				// The 20-byte child is set up like InitSimpleXML, with this node as parent. The
				// finally frees it only if that setup throws. If allocation gives null, the entry
				// holds a null child, no name is set, and 0 is still returned.
				SimpleXML* child = (SimpleXML*)@new(20u);
				SimpleXML* created;
				bool constructed = false;
				try
				{
					if (child != null)
					{
						*(int*)child = (int)node;
						*(int*)((byte*)child + 4) = 0;
						*(int*)((byte*)child + 8) = 0;
						*(int*)((byte*)child + 12) = 0;
						*(int*)((byte*)child + 16) = 0;
						created = child;
					}
					else
					{
						created = null;
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						delete((void*)child);
					}
				}
				*(int*)outChildNode = (int)created;
				*(int*)entry = 0;
				int childAddress = *(int*)outChildNode;
				*(int*)((byte*)entry + 4) = childAddress;
				if (childAddress != 0)
				{
					SetXMLNodeName((SimpleXML*)childAddress, inKey);
				}
				return 0;
			}
		}
		return 2;
	}

	/// <summary>
	/// Unlinks like RemoveXMLAttribute by index, then clears and deletes the child node before
	/// freeing the entry.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool RemoveXMLChildByIndex(SimpleXML* node, int inIndex)
	{
		SimpleXML.sXMLValue* previous = null;
		SimpleXML.sXMLValue* item = (SimpleXML.sXMLValue*)(*(int*)((byte*)node + 16));
		while (item != null && inIndex != 0)
		{
			previous = item;
			item = (SimpleXML.sXMLValue*)(*(int*)((byte*)item + 8));
			inIndex--;
		}
		if (item == null)
		{
			return false;
		}
		if (previous == null)
		{
			*(int*)((byte*)node + 16) = *(int*)((byte*)item + 8);
		}
		else
		{
			*(int*)((byte*)previous + 8) = *(int*)((byte*)item + 8);
		}
		FreeBlock((void*)(*(int*)item));
		SimpleXML* child = (SimpleXML*)(*(int*)((byte*)item + 4));
		if (child != null)
		{
			ClearSimpleXML(child);
			delete((void*)child);
		}
		FreeBlock((void*)item);
		return true;
	}

	/// <summary>
	/// Returns a pointer to the first character of inString that appears in inTokens. Returns null
	/// when there is none or when either argument is null.
	/// </summary>
	internal unsafe static sbyte* FindFirstToken(sbyte* inString, sbyte* inTokens)
	{
		if (inString != null && inTokens != null)
		{
			sbyte current = *inString;
			while (current != 0)
			{
				if (strchr(inTokens, current) != null)
				{
					return inString;
				}
				inString++;
				current = *inString;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Opposite test: returns the first character not in inTokens, such as the first non-separator.
	/// </summary>
	internal unsafe static sbyte* FindFirstNonToken(sbyte* inString, sbyte* inTokens)
	{
		if (inString != null && inTokens != null)
		{
			sbyte current = *inString;
			while (current != 0)
			{
				if (strchr(inTokens, current) == null)
				{
					return inString;
				}
				inString++;
				current = *inString;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Scans backward from inStringEnd while it stays above inStringBegin, so the character at
	/// inStringBegin is never tested. Returns the last character not in inTokens, or null.
	/// </summary>
	internal unsafe static sbyte* FindLastNonToken(sbyte* inStringEnd, sbyte* inTokens, sbyte* inStringBegin)
	{
		if (inStringEnd != null && inTokens != null && inStringBegin != null)
		{
			while (inStringEnd > inStringBegin)
			{
				if (strchr(inTokens, *inStringEnd) == null)
				{
					return inStringEnd;
				}
				inStringEnd--;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Case-insensitive search. needleOffset is the distance from the haystack position to the
	/// needle and drops by one each time inHaystack advances, so cursor + needleOffset walks the
	/// needle alongside cursor. A candidate succeeds when its count of matching characters equals
	/// the needle length. Example: xAbc and bC match at index 2. An empty needle never matches.
	/// </summary>
	internal unsafe static sbyte* FindSubstringIgnoreCase(sbyte* inHaystack, sbyte* inNeedle)
	{
		if (inHaystack != null && inNeedle != null)
		{
			sbyte current = *inHaystack;
			if (current != 0)
			{
				int needleOffset = (int)(inNeedle - inHaystack);
				do
				{
					if (tolower(current) == tolower(*inNeedle))
					{
						int matched = 0;
						sbyte* cursor = inHaystack;
						while (*(cursor + needleOffset) != 0 && tolower(*cursor) == tolower(*(cursor + needleOffset)))
						{
							matched++;
							cursor++;
							if (*cursor == 0)
							{
								break;
							}
						}
						sbyte* needleEnd = inNeedle;
						while (*needleEnd != 0)
						{
							needleEnd++;
						}
						if (matched == (int)(needleEnd - inNeedle))
						{
							return inHaystack;
						}
					}
					inHaystack++;
					needleOffset--;
					current = *inHaystack;
				}
				while (current != 0);
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Iterator comparisons require a shared non-null owner, checked through
	/// _invalid_parameter_noinfo, and then compare the node pointers at offset 4. The Equal and
	/// Different forms for the string, chat and event lists differ only in which result they
	/// return.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreStringListIteratorsDifferent(StringList.ConstIterator* left, StringList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) != *(int*)((byte*)right + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreChatListIteratorsDifferent(ChatList.ConstIterator* left, ChatList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) != *(int*)((byte*)right + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreEventListIteratorsDifferent(EventList.ConstIterator* left, EventList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) != *(int*)((byte*)right + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreStringListIteratorsEqual(StringList.ConstIterator* left, StringList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) == *(int*)((byte*)right + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreChatListIteratorsEqual(ChatList.ConstIterator* left, ChatList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) == *(int*)((byte*)right + 4);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreEventListIteratorsEqual(EventList.ConstIterator* left, EventList.ConstIterator* right)
	{
		uint owner = (uint)(*(int*)left);
		if (owner == 0u || (int)owner != *(int*)right)
		{
			_invalid_parameter_noinfo();
		}
		return *(int*)((byte*)left + 4) == *(int*)((byte*)right + 4);
	}
}
