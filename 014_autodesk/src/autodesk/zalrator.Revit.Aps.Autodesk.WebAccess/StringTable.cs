/*
 * Holds a fixed byte table that the static constructor transforms in place once, then turns slices
 * of it into UTF-8 strings when asked. Each accessor checks its slot in decodedStrings and, on
 * first use, calls Decode with its own index, byte offset and length; Decode caches the result, so
 * later calls return the stored string. The slices sit end to end: each offset is the previous
 * offset plus the previous length.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        /// <summary>
        /// Transformed in place by the static constructor before any accessor can run; Decode only
        /// reads slices of it after that.
        /// </summary>
        internal static byte[] encodedBytes;
        /// <summary>
        /// Cache with one slot per accessor, 17 in all; a null slot means that entry has not been
        /// decoded yet.
        /// </summary>
        internal static string[] decodedStrings;

        /// <summary>
        /// Reads length bytes starting at offset as UTF-8 and stores the string at index. There is
        /// no locking, so two threads hitting the same empty slot both decode it and both write the
        /// same text.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            var s = global::System.Text.Encoding.UTF8.GetString(encodedBytes, offset, length);
            decodedStrings[index] = s;
            return s;
        }

        /// <summary>
        /// The ?? means Decode runs only while a slot is null. Offsets chain: slot 0 spans 42 bytes
        /// from 0, so slot 1 starts at 42, and slot 1's 8 bytes put slot 2 at 50.
        /// </summary>
        public static string DecodeString0() => decodedStrings[0] ?? Decode(0, 0, 42);
        public static string DecodeAltString1() => decodedStrings[1] ?? Decode(1, 42, 8);
        public static string DecodeString2() => decodedStrings[2] ?? Decode(2, 50, 34);
        public static string DecodeAltString3() => decodedStrings[3] ?? Decode(3, 84, 5);
        public static string DecodeString4() => decodedStrings[4] ?? Decode(4, 89, 6);
        public static string DecodeAltString5() => decodedStrings[5] ?? Decode(5, 95, 6);
        public static string DecodeString6() => decodedStrings[6] ?? Decode(6, 101, 32);
        public static string DecodeAltString7() => decodedStrings[7] ?? Decode(7, 133, 14);
        public static string DecodeString8() => decodedStrings[8] ?? Decode(8, 147, 18);
        public static string DecodeAltString9() => decodedStrings[9] ?? Decode(9, 165, 20);
        public static string DecodeString10() => decodedStrings[10] ?? Decode(10, 185, 16);
        public static string DecodeAltString11() => decodedStrings[11] ?? Decode(11, 201, 9);
        public static string DecodeString12() => decodedStrings[12] ?? Decode(12, 210, 10);
        public static string DecodeAltString13() => decodedStrings[13] ?? Decode(13, 220, 11);
        public static string DecodeString14() => decodedStrings[14] ?? Decode(14, 231, 13);
        public static string DecodeAltString15() => decodedStrings[15] ?? Decode(15, 244, 7);
        public static string DecodeString16() => decodedStrings[16] ?? Decode(16, 251, 16);

        /// <summary>
        /// Runs once, before any member is first used, so the cache array and the transformed bytes
        /// exist before an accessor reads them.
        /// </summary>
        static StringTable()
        {
            decodedStrings = new string[17];
            encodedBytes = new byte[] { 194, 223, 220, 217, 221, 149, 131, 130, 195, 199, 196, 143, 212, 206, 199, 196, 207, 213, 150, 218, 209, 210, 147, 220, 194, 218, 159, 199, 135, 152, 213, 197, 249, 164, 253, 250, 235, 253, 229, 227, 228, 236, 211, 210, 201, 201, 193, 209, 207, 210, 217, 236, 234, 240, 248, 248, 225, 248, 190, 195, 243, 225, 253, 225, 196, 170, 140, 190, 139, 141, 191, 136, 144, 149, 137, 130, 131, 148, 166, 132, 137, 158, 173, 176, 178, 144, 155, 148, 156, 191, 159, 150, 153, 130, 128, 166, 153, 132, 134, 140, 154, 142, 185, 185, 173, 167, 165, 178, 173, 233, 150, 160, 172, 178, 172, 247, 159, 187, 139, 184, 176, 128, 181, 163, 160, 190, 183, 176, 89, 105, 73, 90, 75, 102, 95, 97, 77, 68, 73, 79, 99, 95, 84, 76, 72, 94, 92, 126, 91, 75, 112, 82, 85, 90, 94, 116, 78, 71, 93, 71, 115, 79, 105, 125, 107, 72, 105, 121, 77, 66, 117, 117, 110, 53, 69, 102, 121, 126, 107, 106, 74, 112, 119, 120, 124, 84, 117, 101, 90, 120, 115, 124, 4, 62, 27, 12, 28, 33, 13, 0, 7, 36, 5, 21, 51, 20, 1, 23, 51, 31, 49, 10, 50, 16, 27, 26, 23, 23, 57, 31, 49, 18, 0, 60, 36, 56, 60, 40, 32, 44, 41, 12, 55, 55, 40, 46, 52, 46, 62, 36, 46, 50, 55, 55, 28, 58, 61, 47, 55, 33, 112, 48, 38, 39, 56, 60, 201, 202, 220, 192, 193, 193, 131, 199, 209, 204, 206 };
            for (int i = 0; i < encodedBytes.Length; i++)
            {
                // Each byte is XORed with its own position and with 170. Because of the position
                // term, equal stored bytes give different results at different indexes. Past index
                // 255 the cast to byte drops the upper bits of the int result.
                encodedBytes[i] = (byte)(encodedBytes[i] ^ i ^ 170);
            }
        }
    }
}
