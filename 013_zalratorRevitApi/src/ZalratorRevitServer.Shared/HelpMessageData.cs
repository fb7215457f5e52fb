/*
 * Serves a fixed set of 105 text entries from one UTF-8 byte array in which the entries are packed
 * back to back and each byte is stored XORed with its own position and 170. The static constructor
 * allocates the cache and reverses that mask over the whole array once, before any accessor can
 * run. Each GetStringN accessor hard-codes the byte slice of its entry, returns the cached string
 * when one is present, and otherwise calls Decode, which converts the slice and writes it into the
 * cache so later calls reuse it. The slices are contiguous and in index order: each offset equals
 * the previous offset plus its count, running from 0 up to 2019.
 */
namespace Strings
{
	/// <summary>
	/// The layout attribute affects instance fields and marshalling, while every field here is
	/// static, so it does not change how the table is stored or read.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
	internal class LazyStringTable
	{
		/// <summary>
		/// Holds masked bytes as written in the static constructor, which rewrites them in place to
		/// plain UTF-8; accessors only read it after that, because a static constructor finishes
		/// before any static member is used. Entries are addressed by byte offset and byte count
		/// into this array.
		/// </summary>
		internal static byte[] EncodedBytes;

		/// <summary>
		/// Cache with one slot per accessor index, 0 to 104; a null slot means that entry has not
		/// been converted yet, and a filled slot is returned as is by the matching accessor.
		/// </summary>
		internal static string[] DecodedStrings;

		/// <summary>
		/// Converts count bytes starting at offset into a string, stores it at index in the cache
		/// and returns it. Callers must pass an index together with the offset and count that
		/// belong to that same index, otherwise one entry's text is cached under another's slot.
		/// The count is in bytes, not characters, so an entry containing multi-byte UTF-8 sequences
		/// yields a string shorter than count.
		/// </summary>
		private static string Decode(int index, int offset, int count)
		{
			// Encoding.UTF8 replaces malformed byte sequences with U+FFFD rather than throwing,
			// but an offset or count that runs past the array end throws
			// ArgumentOutOfRangeException and leaves the slot null.
			string value = global::System.Text.Encoding.UTF8.GetString(EncodedBytes, offset, count);
			// Storing before returning is what lets later calls hit the cache; concurrent first
			// calls may each convert the same slice, and the last store simply replaces an equal
			// string.
			DecodedStrings[index] = value;
			return value;
		}

		public static string GetString0()
		{
			// The ?? operator returns the cached entry when the slot is non-null and calls Decode
			// only on a null slot. Entry 0 is the first byte of the array: offset 0, count 1.
			return DecodedStrings[0] ?? Decode(0, 0, 1);
		}

		public static string GetString1()
		{
			// Offset 1 is where entry 0 ended (0 + 1); the same rule links every accessor to the
			// next, e.g. entry 2 starts at 1 + 2 = 3.
			return DecodedStrings[1] ?? Decode(1, 1, 2);
		}

		public static string GetString2()
		{
			return DecodedStrings[2] ?? Decode(2, 3, 5);
		}

		public static string GetString3()
		{
			return DecodedStrings[3] ?? Decode(3, 8, 1);
		}

		public static string GetString4()
		{
			return DecodedStrings[4] ?? Decode(4, 9, 6);
		}

		public static string GetString5()
		{
			// Entry 5 spans 29 bytes, positions 15 to 43, so entry 6 starts at 44.
			return DecodedStrings[5] ?? Decode(5, 15, 29);
		}

		public static string GetString6()
		{
			return DecodedStrings[6] ?? Decode(6, 44, 7);
		}

		public static string GetString7()
		{
			return DecodedStrings[7] ?? Decode(7, 51, 25);
		}

		public static string GetString8()
		{
			return DecodedStrings[8] ?? Decode(8, 76, 10);
		}

		public static string GetString9()
		{
			return DecodedStrings[9] ?? Decode(9, 86, 8);
		}

		public static string GetString10()
		{
			// Count 0 makes Decode return an empty string; because that is not null, it is cached
			// and Decode is not called again for index 10.
			return DecodedStrings[10] ?? Decode(10, 94, 0);
		}

		public static string GetString11()
		{
			// Offset 94 repeats the previous accessor's offset, since entry 10 spans no bytes (94
			// + 0 = 94).
			return DecodedStrings[11] ?? Decode(11, 94, 20);
		}

		public static string GetString12()
		{
			return DecodedStrings[12] ?? Decode(12, 114, 55);
		}

		public static string GetString13()
		{
			return DecodedStrings[13] ?? Decode(13, 169, 57);
		}

		public static string GetString14()
		{
			return DecodedStrings[14] ?? Decode(14, 226, 7);
		}

		public static string GetString15()
		{
			return DecodedStrings[15] ?? Decode(15, 233, 4);
		}

		public static string GetString16()
		{
			return DecodedStrings[16] ?? Decode(16, 237, 18);
		}

		public static string GetString17()
		{
			return DecodedStrings[17] ?? Decode(17, 255, 23);
		}

		public static string GetString18()
		{
			return DecodedStrings[18] ?? Decode(18, 278, 11);
		}

		public static string GetString19()
		{
			return DecodedStrings[19] ?? Decode(19, 289, 13);
		}

		public static string GetString20()
		{
			return DecodedStrings[20] ?? Decode(20, 302, 7);
		}

		public static string GetString21()
		{
			return DecodedStrings[21] ?? Decode(21, 309, 6);
		}

		public static string GetString22()
		{
			return DecodedStrings[22] ?? Decode(22, 315, 10);
		}

		public static string GetString23()
		{
			return DecodedStrings[23] ?? Decode(23, 325, 9);
		}

		public static string GetString24()
		{
			return DecodedStrings[24] ?? Decode(24, 334, 6);
		}

		public static string GetString25()
		{
			return DecodedStrings[25] ?? Decode(25, 340, 15);
		}

		public static string GetString26()
		{
			return DecodedStrings[26] ?? Decode(26, 355, 16);
		}

		public static string GetString27()
		{
			return DecodedStrings[27] ?? Decode(27, 371, 41);
		}

		public static string GetString28()
		{
			// Entries 28 and 29 are 2 and 1 bytes long, covering positions 412–413 and 414, so
			// entry 30 starts at 415.
			return DecodedStrings[28] ?? Decode(28, 412, 2);
		}

		public static string GetString29()
		{
			return DecodedStrings[29] ?? Decode(29, 414, 1);
		}

		public static string GetString30()
		{
			return DecodedStrings[30] ?? Decode(30, 415, 15);
		}

		public static string GetString31()
		{
			return DecodedStrings[31] ?? Decode(31, 430, 12);
		}

		public static string GetString32()
		{
			return DecodedStrings[32] ?? Decode(32, 442, 22);
		}

		public static string GetString33()
		{
			return DecodedStrings[33] ?? Decode(33, 464, 19);
		}

		public static string GetString34()
		{
			return DecodedStrings[34] ?? Decode(34, 483, 56);
		}

		public static string GetString35()
		{
			return DecodedStrings[35] ?? Decode(35, 539, 23);
		}

		public static string GetString36()
		{
			return DecodedStrings[36] ?? Decode(36, 562, 8);
		}

		public static string GetString37()
		{
			return DecodedStrings[37] ?? Decode(37, 570, 18);
		}

		public static string GetString38()
		{
			return DecodedStrings[38] ?? Decode(38, 588, 49);
		}

		public static string GetString39()
		{
			return DecodedStrings[39] ?? Decode(39, 637, 11);
		}

		public static string GetString40()
		{
			return DecodedStrings[40] ?? Decode(40, 648, 58);
		}

		public static string GetString41()
		{
			return DecodedStrings[41] ?? Decode(41, 706, 23);
		}

		public static string GetString42()
		{
			return DecodedStrings[42] ?? Decode(42, 729, 29);
		}

		public static string GetString43()
		{
			return DecodedStrings[43] ?? Decode(43, 758, 7);
		}

		public static string GetString44()
		{
			return DecodedStrings[44] ?? Decode(44, 765, 13);
		}

		public static string GetString45()
		{
			return DecodedStrings[45] ?? Decode(45, 778, 16);
		}

		public static string GetString46()
		{
			return DecodedStrings[46] ?? Decode(46, 794, 13);
		}

		public static string GetString47()
		{
			return DecodedStrings[47] ?? Decode(47, 807, 8);
		}

		public static string GetString48()
		{
			return DecodedStrings[48] ?? Decode(48, 815, 4);
		}

		public static string GetString49()
		{
			return DecodedStrings[49] ?? Decode(49, 819, 40);
		}

		public static string GetString50()
		{
			// A one-byte slice decodes to a single character only when that byte is below 128; a
			// larger byte begins a multi-byte UTF-8 sequence and, standing alone, becomes U+FFFD.
			return DecodedStrings[50] ?? Decode(50, 859, 1);
		}

		public static string GetString51()
		{
			return DecodedStrings[51] ?? Decode(51, 860, 2);
		}

		public static string GetString52()
		{
			return DecodedStrings[52] ?? Decode(52, 862, 25);
		}

		public static string GetString53()
		{
			return DecodedStrings[53] ?? Decode(53, 887, 3);
		}

		public static string GetString54()
		{
			return DecodedStrings[54] ?? Decode(54, 890, 21);
		}

		public static string GetString55()
		{
			return DecodedStrings[55] ?? Decode(55, 911, 18);
		}

		public static string GetString56()
		{
			return DecodedStrings[56] ?? Decode(56, 929, 28);
		}

		public static string GetString57()
		{
			return DecodedStrings[57] ?? Decode(57, 957, 52);
		}

		public static string GetString58()
		{
			return DecodedStrings[58] ?? Decode(58, 1009, 47);
		}

		public static string GetString59()
		{
			return DecodedStrings[59] ?? Decode(59, 1056, 63);
		}

		public static string GetString60()
		{
			return DecodedStrings[60] ?? Decode(60, 1119, 47);
		}

		public static string GetString61()
		{
			return DecodedStrings[61] ?? Decode(61, 1166, 2);
		}

		public static string GetString62()
		{
			return DecodedStrings[62] ?? Decode(62, 1168, 27);
		}

		public static string GetString63()
		{
			return DecodedStrings[63] ?? Decode(63, 1195, 35);
		}

		public static string GetString64()
		{
			return DecodedStrings[64] ?? Decode(64, 1230, 66);
		}

		public static string GetString65()
		{
			return DecodedStrings[65] ?? Decode(65, 1296, 36);
		}

		public static string GetString66()
		{
			return DecodedStrings[66] ?? Decode(66, 1332, 60);
		}

		public static string GetString67()
		{
			return DecodedStrings[67] ?? Decode(67, 1392, 58);
		}

		public static string GetString68()
		{
			return DecodedStrings[68] ?? Decode(68, 1450, 10);
		}

		public static string GetString69()
		{
			return DecodedStrings[69] ?? Decode(69, 1460, 1);
		}

		public static string GetString70()
		{
			return DecodedStrings[70] ?? Decode(70, 1461, 17);
		}

		public static string GetString71()
		{
			return DecodedStrings[71] ?? Decode(71, 1478, 2);
		}

		public static string GetString72()
		{
			return DecodedStrings[72] ?? Decode(72, 1480, 9);
		}

		public static string GetString73()
		{
			return DecodedStrings[73] ?? Decode(73, 1489, 44);
		}

		public static string GetString74()
		{
			// Entry 74 is the longest slice, 107 bytes covering positions 1533 to 1639, so entry
			// 75 starts at 1640.
			return DecodedStrings[74] ?? Decode(74, 1533, 107);
		}

		public static string GetString75()
		{
			return DecodedStrings[75] ?? Decode(75, 1640, 4);
		}

		public static string GetString76()
		{
			return DecodedStrings[76] ?? Decode(76, 1644, 19);
		}

		public static string GetString77()
		{
			return DecodedStrings[77] ?? Decode(77, 1663, 18);
		}

		public static string GetString78()
		{
			return DecodedStrings[78] ?? Decode(78, 1681, 11);
		}

		public static string GetString79()
		{
			return DecodedStrings[79] ?? Decode(79, 1692, 17);
		}

		public static string GetString80()
		{
			return DecodedStrings[80] ?? Decode(80, 1709, 17);
		}

		public static string GetString81()
		{
			return DecodedStrings[81] ?? Decode(81, 1726, 21);
		}

		public static string GetString82()
		{
			return DecodedStrings[82] ?? Decode(82, 1747, 1);
		}

		public static string GetString83()
		{
			return DecodedStrings[83] ?? Decode(83, 1748, 14);
		}

		public static string GetString84()
		{
			return DecodedStrings[84] ?? Decode(84, 1762, 9);
		}

		public static string GetString85()
		{
			return DecodedStrings[85] ?? Decode(85, 1771, 16);
		}

		public static string GetString86()
		{
			return DecodedStrings[86] ?? Decode(86, 1787, 13);
		}

		public static string GetString87()
		{
			return DecodedStrings[87] ?? Decode(87, 1800, 5);
		}

		public static string GetString88()
		{
			return DecodedStrings[88] ?? Decode(88, 1805, 6);
		}

		public static string GetString89()
		{
			return DecodedStrings[89] ?? Decode(89, 1811, 4);
		}

		public static string GetString90()
		{
			return DecodedStrings[90] ?? Decode(90, 1815, 5);
		}

		public static string GetString91()
		{
			return DecodedStrings[91] ?? Decode(91, 1820, 10);
		}

		public static string GetString92()
		{
			return DecodedStrings[92] ?? Decode(92, 1830, 3);
		}

		public static string GetString93()
		{
			return DecodedStrings[93] ?? Decode(93, 1833, 6);
		}

		public static string GetString94()
		{
			return DecodedStrings[94] ?? Decode(94, 1839, 3);
		}

		public static string GetString95()
		{
			return DecodedStrings[95] ?? Decode(95, 1842, 35);
		}

		public static string GetString96()
		{
			return DecodedStrings[96] ?? Decode(96, 1877, 10);
		}

		public static string GetString97()
		{
			return DecodedStrings[97] ?? Decode(97, 1887, 17);
		}

		public static string GetString98()
		{
			return DecodedStrings[98] ?? Decode(98, 1904, 1);
		}

		public static string GetString99()
		{
			return DecodedStrings[99] ?? Decode(99, 1905, 17);
		}

		public static string GetString100()
		{
			return DecodedStrings[100] ?? Decode(100, 1922, 15);
		}

		public static string GetString101()
		{
			return DecodedStrings[101] ?? Decode(101, 1937, 15);
		}

		public static string GetString102()
		{
			return DecodedStrings[102] ?? Decode(102, 1952, 24);
		}

		public static string GetString103()
		{
			return DecodedStrings[103] ?? Decode(103, 1976, 19);
		}

		public static string GetString104()
		{
			// Entry 104 is the last: it spans 1995 to 2018, so the accessors together read the
			// first 2019 bytes of the array, and its index must stay below the 105-slot cache size
			// set in the static constructor.
			return DecodedStrings[104] ?? Decode(104, 1995, 24);
		}

		/// <summary>
		/// Runs once, automatically, before the first access to any static member, so accessors
		/// never see the array in masked form or the cache unallocated. Both steps below must
		/// finish before either field is read, and the language guarantees that by running this
		/// constructor first.
		/// </summary>
		static LazyStringTable()
		{
			// Size 105 matches the accessors GetString0 through GetString104; an accessor with
			// index 105 or higher would need this size raised.
			DecodedStrings = new string[105];
			// Every byte here is stored masked; because the mask depends on position, inserting or
			// removing bytes changes the mask of every later byte as well as every later
			// accessor's offset.
			EncodedBytes = new byte[] { 138, 145, 136, 135, 234, 202, 218, 131, 140, 141, 245, 213, 207, 203, 215, 228, 201, 200, 221, 212, 220, 211, 197, 157, 219, 192, 144, 195, 211, 199, 213, 214, 225, 238, 236, 165, 174, 253, 233, 249, 247, 241, 238, 161, 186, 220, 218, 187, 199, 177, 166, 235, 247, 252, 253, 232, 252, 189, 197, 216, 184, 192, 253, 251, 142, 132, 159, 154, 192, 167, 137, 129, 146, 134, 146, 146, 181, 147, 157, 137, 159, 174, 140, 144, 146, 140, 175, 152, 134, 160, 132, 136, 154, 146, 176, 154, 189, 165, 164, 166, 175, 171, 165, 163, 165, 227, 169, 172, 167, 160, 161, 235, 244, 245, 247, 171, 183, 188, 189, 168, 188, 253, 130, 180, 160, 190, 160, 251, 107, 91, 65, 7, 24, 1, 28, 3, 18, 24, 67, 78, 75, 87, 75, 75, 95, 85, 76, 22, 75, 86, 19, 72, 65, 86, 66, 85, 95, 86, 88, 90, 109, 105, 103, 113, 32, 119, 109, 96, 110, 44, 114, 104, 101, 102, 113, 107, 52, 73, 125, 111, 119, 107, 50, 92, 98, 122, 62, 39, 56, 39, 58, 37, 81, 8, 7, 4, 30, 0, 2, 8, 12, 23, 79, 20, 15, 72, 17, 22, 31, 9, 8, 24, 13, 12, 11, 18, 0, 23, 18, 30, 14, 89, 12, 20, 39, 39, 102, 43, 59, 33, 40, 33, 39, 99, 60, 72, 102, 21, 33, 54, 53, 46, 42, 58, 59, 44, 115, 52, 49, 60, 62, 127, 38, 57, 51, 37, 203, 200, 195, 147, 129, 128, 205, 221, 210, 207, 201, 194, 199, 211, 205, 202, 212, 129, 148, 149, 146, 144, 135, 222, 221, 222, 192, 222, 216, 210, 218, 193, 165, 202, 253, 253, 230, 224, 254, 228, 248, 226, 244, 232, 233, 233, 198, 224, 251, 233, 253, 235, 190, 208, 238, 244, 245, 250, 254, 240, 242, 243, 186, 231, 131, 136, 137, 156, 128, 183, 193, 187, 135, 145, 147, 136, 137, 137, 188, 200, 180, 154, 149, 156, 184, 150, 144, 152, 210, 157, 159, 133, 214, 145, 155, 128, 164, 175, 230, 168, 190, 191, 160, 164, 161, 162, 180, 168, 169, 169, 235, 175, 169, 180, 182, 144, 176, 175, 169, 169, 242, 160, 164, 163, 191, 185, 179, 245, 93, 74, 91, 9, 64, 64, 88, 13, 75, 77, 0, 64, 6, 68, 75, 87, 72, 94, 91, 77, 30, 89, 83, 79, 95, 82, 68, 31, 24, 7, 25, 113, 111, 103, 109, 125, 107, 73, 99, 97, 102, 102, 114, 114, 60, 39, 80, 119, 99, 77, 125, 107, 109, 118, 115, 115, 40, 51, 84, 116, 122, 114, 96, 112, 44, 2, 4, 12, 29, 46, 2, 9, 36, 12, 12, 5, 3, 21, 94, 69, 42, 26, 27, 18, 31, 24, 25, 62, 29, 29, 4, 20, 24, 3, 7, 91, 50, 38, 36, 4, 33, 57, 41, 41, 98, 33, 53, 47, 34, 43, 33, 101, 60, 52, 42, 121, 37, 111, 33, 125, 38, 60, 112, 16, 38, 39, 56, 60, 201, 202, 220, 192, 193, 193, 140, 233, 195, 215, 193, 129, 214, 203, 209, 194, 211, 213, 203, 153, 216, 208, 208, 217, 215, 193, 158, 255, 217, 151, 217, 218, 252, 238, 168, 231, 235, 234, 232, 232, 230, 163, 230, 238, 244, 167, 255, 181, 231, 181, 217, 236, 234, 240, 248, 248, 225, 248, 209, 225, 230, 251, 253, 246, 139, 159, 129, 134, 128, 191, 128, 152, 133, 138, 142, 146, 181, 136, 145, 151, 153, 158, 216, 137, 159, 139, 148, 221, 150, 156, 149, 130, 214, 153, 155, 129, 234, 174, 176, 160, 189, 187, 236, 162, 176, 227, 163, 174, 179, 171, 160, 229, 180, 180, 172, 249, 188, 186, 252, 187, 189, 166, 190, 181, 248, 249, 182, 160, 68, 79, 68, 76, 0, 85, 69, 93, 124, 11, 14, 11, 25, 14, 120, 11, 18, 19, 7, 3, 98, 17, 3, 102, 2, 30, 9, 108, 29, 30, 79, 6, 38, 118, 32, 54, 52, 84, 33, 108, 47, 121, 48, 44, 63, 90, 47, 58, 70, 53, 39, 48, 52, 54, 64, 51, 112, 102, 126, 117, 122, 114, 58, 111, 3, 27, 52, 40, 27, 27, 3, 9, 7, 16, 11, 61, 52, 2, 18, 12, 14, 39, 57, 29, 26, 54, 18, 14, 46, 47, 49, 4, 2, 24, 16, 16, 57, 32, 20, 8, 62, 63, 32, 36, 33, 34, 52, 40, 41, 41, 20, 41, 47, 60, 49, 55, 45, 3, 25, 47, 32, 60, 34, 107, 118, 18, 44, 33, 207, 217, 198, 200, 194, 234, 218, 200, 204, 215, 233, 210, 246, 213, 193, 211, 211, 222, 207, 235, 219, 211, 217, 220, 193, 214, 194, 216, 213, 214, 193, 219, 164, 233, 253, 231, 234, 227, 233, 236, 242, 243, 210, 228, 240, 238, 240, 171, 224, 242, 232, 201, 255, 252, 247, 252, 245, 246, 211, 254, 248, 227, 241, 251, 158, 152, 198, 145, 131, 131, 204, 131, 141, 151, 192, 135, 137, 146, 138, 129, 218, 146, 150, 217, 156, 138, 146, 153, 158, 150, 222, 170, 171, 215, 177, 135, 184, 164, 186, 233, 171, 183, 169, 174, 183, 183, 169, 175, 161, 231, 167, 170, 183, 182, 185, 183, 186, 255, 251, 250, 232, 243, 137, 190, 163, 165, 244, 185, 67, 72, 77, 71, 93, 74, 12, 68, 81, 3, 79, 87, 67, 85, 5, 77, 78, 79, 72, 74, 4, 16, 19, 79, 91, 80, 81, 68, 88, 25, 87, 90, 103, 66, 102, 122, 107, 125, 120, 45, 123, 108, 117, 115, 38, 102, 103, 113, 115, 109, 121, 109, 119, 112, 114, 61, 113, 124, 116, 116, 55, 64, 113, 53, 2, 10, 30, 12, 78, 14, 76, 29, 16, 12, 2, 13, 3, 10, 69, 111, 59, 9, 29, 89, 7, 16, 9, 93, 61, 29, 28, 24, 24, 18, 75, 127, 26, 39, 45, 40, 61, 42, 108, 57, 48, 58, 96, 32, 33, 38, 45, 43, 123, 12, 61, 121, 54, 62, 42, 56, 114, 32, 63, 60, 51, 119, 36, 39, 197, 201, 196, 204, 195, 142, 166, 253, 206, 198, 193, 210, 195, 135, 214, 192, 201, 207, 217, 203, 202, 159, 200, 213, 215, 147, 226, 212, 192, 222, 192, 148, 218, 231, 253, 238, 231, 225, 172, 235, 227, 247, 225, 237, 166, 226, 246, 247, 245, 233, 185, 147, 204, 250, 245, 243, 225, 231, 241, 253, 250, 183, 224, 253, 143, 203, 152, 133, 155, 136, 133, 131, 194, 130, 142, 133, 198, 149, 129, 150, 142, 154, 138, 141, 222, 139, 148, 152, 210, 161, 149, 135, 159, 131, 213, 185, 165, 172, 232, 160, 160, 239, 181, 162, 183, 177, 224, 128, 179, 179, 171, 161, 191, 168, 179, 249, 191, 188, 191, 178, 167, 189, 164, 241, 162, 184, 244, 160, 89, 78, 8, 93, 70, 70, 95, 13, 67, 71, 68, 72, 72, 9, 70, 87, 105, 78, 89, 25, 82, 86, 95, 88, 92, 240, 151, 80, 22, 83, 81, 21, 127, 120, 103, 41, 111, 108, 109, 111, 109, 118, 33, 72, 104, 116, 109, 119, 123, 59, 119, 57, 109, 122, 105, 61, 113, 208, 163, 117, 127, 112, 123, 53, 14, 14, 72, 8, 26, 6, 26, 12, 161, 196, 163, 194, 9, 70, 48, 0, 23, 20, 11, 89, 11, 18, 92, 13, 0, 28, 18, 29, 19, 26, 21, 84, 64, 29, 39, 42, 141, 229, 108, 40, 49, 55, 131, 224, 102, 40, 42, 41, 51, 53, 61, 102, 84, 15, 51, 47, 114, 53, 49, 39, 57, 37, 120, 117, 222, 206, 198, 221, 203, 143, 194, 194, 212, 194, 205, 196, 200, 211, 193, 132, 238, 222, 213, 214, 205, 159, 201, 208, 146, 195, 194, 222, 212, 219, 209, 216, 235, 170, 130, 219, 235, 230, 226, 228, 225, 234, 229, 161, 233, 167, 214, 224, 236, 242, 236, 184, 219, 237, 238, 242, 178, 245, 241, 229, 247, 251, 180, 251, 133, 203, 152, 133, 155, 136, 133, 131, 195, 233, 178, 132, 143, 137, 151, 145, 155, 151, 157, 217, 145, 223, 140, 145, 135, 148, 153, 159, 214, 146, 212, 135, 175, 162, 166, 160, 173, 166, 169, 237, 173, 227, 146, 164, 176, 174, 176, 228, 156, 186, 27, 126, 191, 255, 176, 178, 181, 186, 190, 241, 184, 182, 244, 166, 95, 74, 8, 74, 65, 65, 88, 76, 2, 71, 65, 1, 103, 82, 80, 74, 94, 94, 75, 82, 30, 79, 93, 79, 83, 19, 69, 66, 87, 69, 20, 80, 121, 127, 109, 41, 111, 107, 104, 100, 108, 45, 68, 110, 113, 105, 104, 106, 123, 127, 34, 57, 115, 109, 117, 126, 115, 102, 126, 63, 67, 94, 58, 66, 3, 5, 12, 6, 25, 28, 66, 67, 48, 6, 19, 14, 19, 21, 7, 0, 9, 53, 29, 14, 10, 16, 18, 14, 29, 21, 4, 95, 60, 4, 27, 27, 100, 1, 59, 38, 32, 12, 35, 35, 52, 38, 50, 53, 106, 103, 10, 32, 45, 47, 55, 55, 45, 48, 58, 41, 124, 25, 35, 62, 56, 3, 45, 37, 207, 139, 143, 231, 203, 216, 216, 194, 204, 208, 207, 199, 210, 137, 238, 214, 213, 213, 150, 243, 205, 208, 210, 254, 221, 221, 198, 212, 196, 195, 147, 149, 228, 228, 252, 169, 232, 224, 249, 227, 230, 173, 160, 209, 234, 226, 229, 246, 255, 187, 253, 247, 237, 234, 238, 248, 178, 231, 248, 240, 226, 183, 224, 253, 143, 203, 166, 140, 153, 155, 131, 131, 145, 140, 134, 149, 200, 173, 151, 138, 148, 219, 148, 144, 156, 141, 157, 143, 139, 211, 153, 130, 214, 133, 145, 147, 175, 185, 173, 167, 173, 170, 168, 227, 164, 170, 172, 164, 130, 168, 179, 171, 182, 180, 185, 189, 254, 156, 179, 176, 162, 191, 181, 165, 179, 237, 244, 145, 69, 92, 70, 69, 65, 78, 72, 13, 103, 91, 84, 83, 71, 68, 80, 31, 26, 126, 64, 90, 91, 79, 72, 84, 93, 93, 10, 17, 114, 88, 67, 91, 102, 100, 105, 109, 46, 77, 121, 99, 102, 111, 101, 59, 38, 67, 107, 114, 116, 119, 119, 120, 122, 63, 95, 114, 127, 99, 124, 116, 98, 114, 88, 122, 11, 15, 56, 8, 13, 4, 13, 10, 7, 32, 15, 15, 18, 2, 10, 17, 9, 65, 88, 92, 63, 10, 8, 18, 22, 22, 3, 26, 88, 37, 17, 3, 35, 63, 26, 60, 32, 24, 45, 36, 54, 121, 96, 19, 51, 41, 19, 44, 46, 51, 23, 44, 42, 8, 61, 52, 38, 105, 112, 21, 57, 32, 58, 57, 197, 202, 204, 253, 220, 214, 150, 141, 225, 203, 197, 194, 205, 238, 195, 203, 213, 201, 221, 151, 218, 222, 200, 252, 194, 218, 138, 145, 247, 212, 192, 220, 252, 234, 252, 236, 180, 175, 172, 160, 162, 198, 242, 243, 233, 245, 223, 216, 160, 187, 240, 237, 234, 239, 239, 167, 189, 188, 241, 245, 242, 185, 230, 252, 137, 138, 157, 135, 192, 140, 131, 128, 205, 130, 144, 145, 201, 145, 213, 202, 153, 147, 157, 154, 149, 170, 143, 152, 128, 222, 177, 150, 147, 153, 128, 177, 165, 188, 166, 165, 161, 174, 168, 139, 171, 175, 165, 225, 178, 168, 228, 226, 253, 159, 189, 170, 187, 173, 181, 188, 190, 186, 170, 180, 153, 181, 190, 176, 73, 95, 123, 76, 92, 70, 77, 65, 75, 89, 69, 110, 68, 77, 65, 70, 78, 105, 93, 72, 75, 90, 79, 73, 113, 95, 89, 84, 88, 67, 14, 21, 88, 110, 121, 124, 107, 124, 120, 78, 110, 106, 101, 111, 114, 39, 86, 96, 105, 107, 119, 119, 109, 122, 38, 61, 83, 99, 121, 67, 115, 100, 100, 122, 4, 24, 13, 73, 7, 28, 76, 3, 23, 15, 12, 32, 22, 14, 54, 0, 9, 11, 23, 23, 13, 26, 92, 20, 1, 83, 30, 30, 2, 87, 2, 20, 38, 34, 44 };
			// The loop walks the whole array, including any bytes past the last accessor's slice.
			for (int i = 0; i < EncodedBytes.Length; i++)
			{
				// XOR with the same position-and-170 value undoes a mask applied that way: a byte
				// stored as 0 at position 5 becomes 5 ^ 170 = 175. The int result is cut to its
				// low 8 bits, so only position mod 256 matters: at position 300, 300 ^ 170 = 390,
				// whose low byte is 134.
				EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
			}
		}
	}
}
