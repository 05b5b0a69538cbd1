using System.Runtime.CompilerServices;

// Layouts of the native C++ types that NativeModule reaches only through pointers and byte offsets.
// Their fields are read by offset in NativeModule, so they are declared here without members.
namespace NativeLayout
{
	/// <summary>
	/// Used only as pointee types. An empty struct has size 1, so pointer arithmetic on these steps
	/// one byte at a time.
	/// </summary>
	internal struct NativeString { }
	internal struct NativeBufferB { }
	internal struct StringAllocator { }
	internal struct ChatAllocator { }
	internal struct EventAllocator { }
	internal struct PlayerAllocator { }
	internal struct NativeBufferG { }
	internal struct NativeHandleBlock { }
	internal struct ThreadSlot { }
	internal struct PointerHolder { }
	internal struct HolderA { }
	internal struct HolderB { }
	internal struct HolderC { }
	internal struct HolderD { }
	internal struct KeyCompare { }
	internal struct PlayerEntry { }
	/// <summary>
	/// The nested names match the parameter types of the native declarations, for example
	/// PlayerMap.const_iterator in IncrementIterator.
	/// </summary>
	internal struct PlayerMap { internal struct iterator { } internal struct const_iterator { } }
	internal struct PlayerTreeVal { internal struct _Node { } }
	internal struct PlayerTreeBase { }
	internal struct PlayerTreeComparator { }
	internal struct PlayerTreeTraits { }
	internal struct PlayerNodeAllocator { }
	internal struct PlayerLinkAllocator { }
	internal struct StringList { internal struct Iterator { } internal struct ConstIterator { } }
	internal struct StringListVal { internal struct _Node { } }
	internal struct StringListAllocator { }
	internal struct StringNodeAllocator { }
	internal struct StringNodeAllocatorBase { }
	internal struct StringLinkAllocator { }
	internal struct StringVector { }
	internal struct StringVectorIterator { }
	internal struct StringVectorConstIterator { }
	internal struct StringVectorAllocator { }
	internal struct ChatList { internal struct Iterator { } internal struct ConstIterator { } }
	internal struct ChatListVal { internal struct _Node { } }
	internal struct ChatListAllocator { }
	internal struct ChatNodeAllocator { }
	internal struct ChatNodeAllocatorBase { }
	internal struct ChatLinkAllocator { }
	internal struct EventList { internal struct Iterator { } internal struct ConstIterator { } }
	internal struct EventListVal { internal struct _Node { } }
	internal struct EventListAllocator { }
	internal struct EventNodeAllocator { }
	internal struct EventNodeAllocatorBase { }
	internal struct EventLinkAllocator { }
	internal struct SimpleXML { internal struct sXMLValue { } }
	internal struct exception { }
	internal struct logic_error { }
	internal struct runtime_error { }
	internal struct _iobuf { }
	internal struct _s__ThrowInfo { }
	internal struct _EXCEPTION_POINTERS { }
	internal struct _Iterator_base { }
	internal struct _Container_base { }
	internal struct random_access_iterator_tag { }
	internal struct forward_iterator_tag { }
	internal struct _Range_checked_iterator_tag { }
	internal struct _Nonscalar_ptr_iterator_tag { }
	internal struct _Swap_move_tag { }
	internal struct _Unchanged_checked_iterator_base_type_tag { }
}

namespace DemoReader
{
	internal struct BitStream { }
	internal struct CEntity { }
	internal struct ChatMessage { }
	internal struct EntityState { }
	internal struct Event { }
	internal struct Game { }
	internal struct Huffman { }
	internal struct Message { }
	/// <summary>
	/// An empty enum: int underlying type and no named values.
	/// </summary>
	internal enum MessageTyp_e { }
	internal struct PlayerState { }
	internal struct Player { }
	internal struct Trajectory { }

	/// <summary>
	/// The only managed member is the static firstDamage, shared by every scan. FragScanner and
	/// AddFragsToGlobalList reset it to -1, which stands for no damage taken yet. A Parser* points
	/// to native memory.
	/// </summary>
	public struct Parser
	{
		// The demo's damage given at the start of the spree that Library.FragScanner is collecting.
		public static int firstDamage;
	}
}

namespace CrtImplementationDetails
{
	internal struct LanguageSupport { }
	internal class ThisModule { }
	internal class Progress { internal enum State { NotStarted, Started, Finished } }
}
