using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using NativeLayout;

// The native functions and fields of the C++ module that NativeModule.cs calls but does not hold,
// declared the way NativeModule.cs declares its other native functions.
internal partial class NativeModule
{
	/// <summary>
	/// ManagedParser.Dispose passes this to NativeModule.delete.
	/// </summary>
	internal static unsafe DemoReader.Parser* nativeParser;

	/// <summary>
	/// Both reasons start at uint.MaxValue rather than the zero default.
	/// </summary>
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	/// <summary>
	/// A static enum field defaults to its first member, __uninitialized.
	/// </summary>
	internal static __enative_startup_state __native_startup_state;

	internal static int ModuleUsageCount;

	/// <summary>
	/// These flags start false by default.
	/// </summary>
	internal static bool RuntimeReady;

	internal static bool RuntimeStarted;

	internal static bool ExitInProgress;

	internal static bool DomainExitInProgress;

	/// <summary>
	/// Begin and end pointers into one array of parameterless function pointers; ExitListSize is
	/// kept separately.
	/// </summary>
	internal static unsafe delegate*<void>* ExitListBegin;

	internal static unsafe delegate*<void>* ExitListEnd;

	internal static uint ExitListSize;

	internal static unsafe DemoReader.Huffman* HuffmanContext;

	internal static unsafe void* ReadBuffer;

	internal static int ReadOffset;

	internal static int ReadLength;

	/// <summary>
	/// Values 0, 1 and 2 in declaration order.
	/// </summary>
	internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

	/// <summary>
	/// Every import below loads from LibDemoDecode with cdecl. SetLastError makes the runtime save
	/// the OS error after each call, for Marshal.GetLastWin32Error. On .NET Framework,
	/// SuppressUnmanagedCodeSecurity skips the stack walk for unmanaged-code permission on each
	/// call.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AbortModuleLoad();

	/// <summary>
	/// count is unsigned, so a negative int cast to it becomes a very large request.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* AllocateStrings(StringAllocator* allocator, uint count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AtExitCallback();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void CleanupNativeModule();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ClearChatList(ChatList* list);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ClearEventList(EventList* list);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ClearSimpleXML(SimpleXML* node);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ClearStringList(StringList* list);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void CopyChatMessage(DemoReader.ChatMessage* target, DemoReader.ChatMessage* value);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void CopyEvent(DemoReader.Event* target, DemoReader.Event* value);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void CreateAtExitTable();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ChatListVal._Node* CreateChatListHead(ChatList* list);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern EventListVal._Node* CreateEventListHead(EventList* list);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern PlayerTreeVal._Node* CreatePlayerTreeHead(PlayerMap* map);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern StringListVal._Node* CreateStringListHead(StringList* list);

	/// <summary>
	/// The decode calls return an int. The encode counterparts take a byte, so only symbols 0..255
	/// can be written.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DecodeAdaptiveSymbol(DemoReader.Huffman* huffman, DemoReader.BitStream* stream);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DecodeHuffmanSymbol(DemoReader.Huffman* huffman, DemoReader.BitStream* stream);

	/// <summary>
	/// Both iterator calls move the iterator in place through its pointer. The caller must keep it
	/// at a fixed address for the call.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DecrementIterator(PlayerMap.const_iterator* iterator);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyChatMessage(DemoReader.ChatMessage* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyEvent(DemoReader.Event* target);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DestroyGame(DemoReader.Game* game);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void EncodeAdaptiveSymbol(DemoReader.Huffman* huffman, DemoReader.BitStream* stream, byte symbol);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void EncodeHuffmanSymbol(DemoReader.Huffman* huffman, DemoReader.BitStream* stream, byte symbol);

	/// <summary>
	/// The key is passed by address, so it must be a local or pinned int.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern PlayerTreeVal._Node* FindPlayerNode(PlayerMap* map, int* key);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void IncrementIterator(PlayerMap.const_iterator* iterator);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void InterpolateCEntity(DemoReader.Parser* parser, DemoReader.CEntity* cent);

	/// <summary>
	/// With no MarshalAs, these bool returns are marshalled as a 4-byte Win32 BOOL, unlike the U1
	/// marshalling used on the managed bool parameters.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern bool IsAtExitTableReady();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern bool IsDomainExitPending();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern bool IsProcessExitPending();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void LoadModuleParts(CrtImplementationDetails.LanguageSupport* support);

	/// <summary>
	/// buf must hold at least count bytes.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ReadBytes(DemoReader.Message* msg, byte* buf, int count);

	/// <summary>
	/// count bits are returned in the low end of a uint.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ReadMessageBits(DemoReader.Message* msg, int count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ResetMessageState(DemoReader.Message* msg);

	/// <summary>
	/// By default an object parameter is marshalled as a COM VARIANT.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SetThreadSlotValue(ThreadSlot* slot, object value);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowLengthError();

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void WriteMessageBits(DemoReader.Message* msg, uint value, int count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void WriteRawBytes(DemoReader.Message* msg, byte* buf, int count);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _app_exit_callback();

	/// <summary>
	/// A delegate*&lt;void&gt; can only hold the address of a static method taken with &amp;.
	/// </summary>
	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _atexit_m_appdomain(delegate*<void> function);

	[DllImport("LibDemoDecode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _exit_callback();
}
