#region Using directives

using System;
using System.Text;

#endregion

namespace ManagedDemoReader
{
    // Reads one server message of a demo: raw bits and the fixed ET/Q3 Huffman tree.
    internal class MessageReader
    {
        #region HUFFMAN TREE...

        /// <summary>
        /// Each node sits both in the tree and in a doubly linked list. The list runs from NYT
        /// through non-decreasing weights. head is shared by every node of the same weight.
        /// </summary>
        private class Node
        {
            public Node left, right, parent, next, prev;
            public Box head;
            public int weight, symbol;
        }

        /// <summary>
        /// A shared, mutable slot, so that all nodes of one weight see the same block leader. Its
        /// value may be null once the block has emptied.
        /// </summary>
        private class Box
        {
            public Node value;
            public Box(Node n) { value = n; }
        }

        /// <summary>
        /// 256 is the not-yet-seen leaf; 257 marks internal nodes. Real symbols are 0..255.
        /// </summary>
        private const int NYT = 256;
        private const int INTERNAL_NODE = 257;

        /// <summary>
        /// One count per byte value 0..255. The static constructor adds each symbol that many
        /// times, in ascending order, so these counts fix the tree's shape. Any change alters every
        /// code.
        /// </summary>
        private static readonly int[] hData = {
            250315, 41193, 6292, 7106, 3730, 3750, 6110, 23283, 33317, 6950, 7838, 9714, 9257, 17259, 3949, 1778,
            8288, 1604, 1590, 1663, 1100, 1213, 1238, 1134, 1749, 1059, 1246, 1149, 1273, 4486, 2805, 3472,
            21819, 1159, 1670, 1066, 1043, 1012, 1053, 1070, 1726, 888, 1180, 850, 960, 780, 1752, 3296,
            10630, 4514, 5881, 2685, 4650, 3837, 2093, 1867, 2584, 1949, 1972, 940, 1134, 1788, 1670, 1206,
            5719, 6128, 7222, 6654, 3710, 3795, 1492, 1524, 2215, 1140, 1355, 971, 2180, 1248, 1328, 1195,
            1770, 1078, 1264, 1266, 1168, 965, 1155, 1186, 1347, 1228, 1529, 1600, 2617, 2048, 2546, 3275,
            2410, 3585, 2504, 2800, 2675, 6146, 3663, 2840, 14253, 3164, 2221, 1687, 3208, 2739, 3512, 4796,
            4091, 3515, 5288, 4016, 7937, 6031, 5360, 3924, 4892, 3743, 4566, 4807, 5852, 6400, 6225, 8291,
            23243, 7838, 7073, 8935, 5437, 4483, 3641, 5256, 5312, 5328, 5370, 3492, 2458, 1694, 1821, 2121,
            1916, 1149, 1516, 1367, 1236, 1029, 1258, 1104, 1245, 1006, 1149, 1025, 1241, 952, 1287, 997,
            1713, 1009, 1187, 879, 1099, 929, 1078, 951, 1656, 930, 1153, 1030, 1262, 1062, 1214, 1060,
            1621, 930, 1106, 912, 1034, 892, 1158, 990, 1175, 850, 1121, 903, 1087, 920, 1144, 1056,
            3462, 2240, 4397, 12136, 7758, 1345, 1307, 3278, 1950, 886, 1023, 1112, 1077, 1042, 1061, 1071,
            1484, 1001, 1096, 915, 1052, 995, 1070, 876, 1111, 851, 1059, 805, 1112, 923, 1103, 817,
            1899, 1872, 976, 841, 1127, 956, 1159, 950, 7791, 954, 1289, 933, 1127, 3207, 1020, 927,
            1355, 768, 1040, 745, 952, 805, 1073, 740, 1013, 805, 1008, 796, 996, 1057, 11457, 13504 };

        /// <summary>
        /// Shared by every reader. AddRef and Increment run only from the static constructor, so
        /// the tree never changes while messages are read.
        /// </summary>
        private static Node root, lhead;
        private static readonly Node[] loc = new Node[257];

        /// <summary>
        /// Insertion order matters: symbols are added in ascending order and each one repeatedly,
        /// exactly as hData lists them.
        /// </summary>
        static MessageReader()
        {
            lhead = root = new Node { symbol = NYT };
            loc[NYT] = lhead;
            for (int s = 0; s < 256; s++)
                for (int j = 0; j < hData[s]; j++)
                    AddRef(s);
        }

        /// <summary>
        /// A symbol's first occurrence splits the NYT leaf into an internal node, with NYT on the
        /// left and the new leaf on the right. Later occurrences only raise the leaf's weight.
        /// </summary>
        private static void AddRef(int s)
        {
            if (loc[s] != null)
            {
                Increment(loc[s]);
                return;
            }
            Node inner = new Node { symbol = INTERNAL_NODE, weight = 1 };
            Node leaf = new Node { symbol = s, weight = 1 };

            inner.next = lhead.next;
            if (lhead.next != null)
            {
                lhead.next.prev = inner;
                // The new internal node joins the weight-1 block if the next node already has
                // weight 1; otherwise it starts a new block.
                inner.head = lhead.next.weight == 1 ? lhead.next.head : new Box(inner);
            }
            else
                inner.head = new Box(inner);
            lhead.next = inner;
            inner.prev = lhead;

            leaf.next = inner;
            inner.prev = leaf;
            leaf.head = inner.head;
            // The list now reads NYT, leaf, inner, with inner taking the place NYT held in the
            // tree.
            lhead.next = leaf;
            leaf.prev = lhead;

            if (lhead.parent != null)
            {
                if (lhead.parent.left == lhead)
                    lhead.parent.left = inner;
                else
                    lhead.parent.right = inner;
            }
            else
                root = inner;
            inner.left = lhead;
            inner.right = leaf;
            inner.parent = lhead.parent;
            lhead.parent = leaf.parent = inner;
            loc[s] = leaf;
            // Only the old parent is raised here, because inner and leaf were created at weight 1.
            Increment(inner.parent);
        }

        /// <summary>
        /// Before x's weight goes up, x trades places with its block's leader, the member furthest
        /// along next. This keeps the list sorted by weight, and the parents are then raised in
        /// turn.
        /// </summary>
        private static void Increment(Node x)
        {
            if (x == null)
                return;
            if (x.next != null && x.next.weight == x.weight)
            {
                Node t = x.head.value;
                // A node is never swapped in the tree with its own parent, which would cut the
                // subtree loose. The list positions are still swapped.
                if (t != x.parent)
                    SwapTree(t, x);
                SwapList(t, x);
            }
            // The old block's leader passes to prev if prev still has the old weight; otherwise
            // the block is now empty.
            if (x.prev != null && x.prev.weight == x.weight)
                x.head.value = x.prev;
            else
                x.head.value = null;
            x.weight++;
            x.head = x.next != null && x.next.weight == x.weight ? x.next.head : new Box(x);
            if (x.parent != null)
            {
                Increment(x.parent);
                // The parent's increment can leave x right behind its parent in the list. Swapping
                // them back keeps weights in order.
                if (x.prev == x.parent)
                {
                    SwapList(x, x.parent);
                    if (x.head.value == x)
                        x.head.value = x.parent;
                }
            }
        }

        /// <summary>
        /// Swaps the two subtrees' positions, children included. root follows if either node was
        /// the root.
        /// </summary>
        private static void SwapTree(Node a, Node b)
        {
            Node pa = a.parent, pb = b.parent;
            if (pa != null) { if (pa.left == a) pa.left = b; else pa.right = b; } else root = b;
            if (pb != null) { if (pb.left == b) pb.left = a; else pb.right = a; } else root = a;
            a.parent = pb;
            b.parent = pa;
        }

        /// <summary>
        /// The self-reference checks handle a and b being neighbours in the list, where a plain
        /// exchange would link a node to itself.
        /// </summary>
        private static void SwapList(Node a, Node b)
        {
            Node t = a.next; a.next = b.next; b.next = t;
            t = a.prev; a.prev = b.prev; b.prev = t;
            if (a.next == a) a.next = b;
            if (b.next == b) b.next = a;
            if (a.next != null) a.next.prev = a;
            if (b.next != null) b.next.prev = b;
            if (a.prev != null) a.prev.next = a;
            if (b.prev != null) b.prev.next = b;
        }

        #endregion

        #region READING...

        private readonly byte[] data;
        private readonly int length;
        private int bit;

        /// <summary>
        /// Array.Copy throws if buffer holds fewer than len bytes.
        /// </summary>
        public MessageReader(byte[] buffer, int len)
        {
            // Padding: NativeModule.ReadBits may look at the byte after the last one it needs
            data = new byte[len + 8];
            Array.Copy(buffer, data, len);
            length = len;
        }

        // Past the end, as ET's MSG_ReadBits counts it
        public bool Overflow
        {
            // Example: with length 4, bit 31 is in byte 3 and is not past the end; bit 32 is.
            get { return (bit >> 3) + 1 > length; }
        }

        /// <summary>
        /// pos is passed by address and moved on by the native call. The end check runs only after
        /// the read, so the padding absorbs any bytes read past the end. Ending exactly on length *
        /// 8 bits does not throw.
        /// </summary>
        private unsafe uint RawBits(int count)
        {
            uint value;
            int pos = bit;
            fixed (byte* p = data)
            {
                NativeModule.ReadBits(p + (pos >> 3), &pos, &value, count);
            }
            bit = pos;
            if ((bit >> 3) > length)
                throw new InvalidOperationException("read past end of message");
            return value;
        }

        /// <summary>
        /// Walks from the root, taking one bit per step: 1 goes right, 0 goes left. A walk that
        /// ends on NYT throws.
        /// </summary>
        private int Symbol()
        {
            Node node = root;
            while (node.symbol == INTERNAL_NODE)
                node = RawBits(1) != 0 ? node.right : node.left;
            if (node.symbol == NYT)
                throw new InvalidOperationException("bad huffman symbol");
            return node.symbol;
        }

        /// <summary>
        /// The low count mod 8 bits are read raw, then each further 8 bits is one Huffman symbol
        /// placed above them. Example: 12 bits is 4 raw bits plus one symbol shifted left by 4.
        /// </summary>
        public int ReadBits(int bits)
        {
            bool signed = bits < 0;
            bits = Math.Abs(bits);
            int raw = bits & 7;
            uint value = raw > 0 ? RawBits(raw) : 0;
            for (int i = 0; i < bits - raw; i += 8)
                value |= (uint)Symbol() << (raw + i);
            int m = bits - raw;
            if (signed && m > 0 && m < 32 && (value & (1u << (m - 1))) != 0)
                value |= ~((1u << m) - 1);
            return (int)value;
        }

        public int ReadByte()
        {
            return ReadBits(8);
        }

        public int ReadShort()
        {
            // The cast sign-extends, so 0xFFFF reads as -1.
            return (short)ReadBits(16);
        }

        public int ReadLong()
        {
            // 32 bits cast from uint, so values of 0x80000000 and above come out negative.
            return ReadBits(32);
        }

        /// <summary>
        /// Stops at a zero byte or once limit characters are held. In the second case the rest of
        /// the string, terminator included, stays unread. At least one byte is always read, even
        /// for a limit of 0. Below a limit of 8191, bytes above 127 also become '.'.
        /// </summary>
        public string ReadString(int limit)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int c = ReadByte();
                if (c == 0)
                    break;
                if (c == '%' || (limit < 8191 && c > 127))
                    c = '.';
                sb.Append((char)c);
                if (sb.Length >= limit)
                    break;
            }
            return sb.ToString();
        }

        #endregion
    }
}
