/*
 * Turns slices of one shared UTF-8 byte buffer into strings on demand and keeps each result for
 * reuse. Each numbered accessor reads its own slot in the string cache. Only when that slot is
 * null does it hand a fixed slot index, byte offset and byte count to the shared decoder, which
 * decodes the slice, stores the text in that slot and returns it. The slices lie end to end from
 * byte 0 to byte 7833, so the buffer needs at least 7834 bytes and the cache at least 375 slots.
 * Both arrays must be assigned before any accessor first runs.
 */
namespace Resources
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal partial class StringTable
    {
        /// <summary>
        /// Packs the UTF-8 bytes for the 375 strings back to back, with no separators or length
        /// prefixes. The only record of where one string stops is the offset and count pair written
        /// into each accessor. It has no initializer, so it is null until assigned, and a first
        /// call to any accessor before then makes GetString throw ArgumentNullException. Inserting
        /// or removing bytes anywhere shifts every later boundary, so each offset after that point
        /// has to move by the same amount, or those accessors decode the wrong bytes.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// Caches decoded text by slot, where slot N belongs to the accessor numbered N and to no
        /// other. A null slot means not yet decoded, so the array has to start with null entries,
        /// as a newly created string array does. It needs a length of at least 375 because the
        /// highest slot read is 374. If the array itself is null, each accessor throws
        /// NullReferenceException at the slot read, before any decoding. Assigning a new array
        /// drops every cached string, and the next call to each accessor decodes again.
        /// </summary>
        internal static string[] CachedStrings;

        /// <summary>
        /// Does the slow path for every accessor: decode once, remember, return. None of its three
        /// arguments is checked here; they come straight from the constants in the accessors. An
        /// offset plus count beyond the end of the byte buffer makes GetString throw
        /// ArgumentOutOfRangeException. An index beyond the cache makes the store throw
        /// IndexOutOfRangeException only after the decode has already run, so neither failure
        /// leaves a value in the cache.
        /// </summary>
        private static string DecodeAndCache(int index, int offset, int count)
        {
            // The count is a number of bytes, not characters, so a string with multi-byte
            // characters comes out shorter than its count: one three-byte character inside a
            // 10-byte slice leaves eight characters. Encoding.UTF8 replaces malformed bytes
            // instead of throwing, so a slice whose bounds cut through a multi-byte sequence still
            // decodes, with replacement characters at the cut.
            string text = System.Text.Encoding.UTF8.GetString(EncodedBytes, offset, count);
            // Storing before returning is what lets later calls skip the decode, because GetString
            // does not return null and so the slot stays non-null. There is no lock: two threads
            // that both find the slot null both decode and both store strings of equal content,
            // and whichever store lands last stays in the slot.
            CachedStrings[index] = text;
            // Returns the instance it just stored, so the first caller and later callers get the
            // same string object, unless a racing thread replaced the slot in between.
            return text;
        }

        /// <summary>
        /// Shows the pattern every accessor follows. On the first call slot 0 is null, so the ??
        /// runs DecodeAndCache(0, 0, 32), which reads bytes 0 through 31. From then on slot 0 holds
        /// that string and the method returns it without touching the buffer. The public modifier
        /// gives no wider reach than the internal class that holds these accessors.
        /// </summary>
        public static string Text0() => CachedStrings[0] ?? DecodeAndCache(0, 0, 32);
        /// <summary>
        /// The offset is the previous offset plus the previous count, 0 + 32 = 32, and the 11 bytes
        /// here end at byte 42, so the next slice opens at 43. That rule holds for each accessor in
        /// the table, which keeps the slices from overlapping or leaving gaps.
        /// </summary>
        public static string Text1() => CachedStrings[1] ?? DecodeAndCache(1, 32, 11);

        public static string Text2() => CachedStrings[2] ?? DecodeAndCache(2, 43, 36);
        /// <summary>
        /// At 141 bytes this is the longest slice in the table; it covers bytes 79 through 219, and
        /// 79 + 141 = 220 is where the one-byte slice after it begins.
        /// </summary>
        public static string Text3() => CachedStrings[3] ?? DecodeAndCache(3, 79, 141);

        /// <summary>
        /// A one-byte slice decodes to a single character only when that byte is below 0x80; any
        /// other lone byte is not a complete UTF-8 sequence and becomes a replacement character.
        /// </summary>
        public static string Text4() => CachedStrings[4] ?? DecodeAndCache(4, 220, 1);
        public static string Text5() => CachedStrings[5] ?? DecodeAndCache(5, 221, 20);

        public static string Text6() => CachedStrings[6] ?? DecodeAndCache(6, 241, 1);
        public static string Text7() => CachedStrings[7] ?? DecodeAndCache(7, 242, 10);

        public static string Text8() => CachedStrings[8] ?? DecodeAndCache(8, 252, 6);
        /// <summary>
        /// With a count of zero, no bytes are read and the offset 258 is shared with the next
        /// accessor. GetString still returns a non-null string, so slot 9 is filled on the first
        /// call and later calls return it from the cache like any other slot.
        /// </summary>
        public static string Text9() => CachedStrings[9] ?? DecodeAndCache(9, 258, 0);

        /// <summary>
        /// Begins at the same byte as the zero-length slice before it, because 258 + 0 = 258.
        /// Giving that slice a non-zero count without moving this offset would make the two read
        /// overlapping bytes.
        /// </summary>
        public static string Text10() => CachedStrings[10] ?? DecodeAndCache(10, 258, 10);
        public static string Text11() => CachedStrings[11] ?? DecodeAndCache(11, 268, 6);

        public static string Text12() => CachedStrings[12] ?? DecodeAndCache(12, 274, 8);
        public static string Text13() => CachedStrings[13] ?? DecodeAndCache(13, 282, 4);

        public static string Text14() => CachedStrings[14] ?? DecodeAndCache(14, 286, 4);
        public static string Text15() => CachedStrings[15] ?? DecodeAndCache(15, 290, 26);

        /// <summary>
        /// Two 20-byte slices sit back to back at 316 and 336; the second ends at byte 355, so the
        /// four-byte slice after them starts at 356.
        /// </summary>
        public static string Text16() => CachedStrings[16] ?? DecodeAndCache(16, 316, 20);
        public static string Text17() => CachedStrings[17] ?? DecodeAndCache(17, 336, 20);

        public static string Text18() => CachedStrings[18] ?? DecodeAndCache(18, 356, 4);
        public static string Text19() => CachedStrings[19] ?? DecodeAndCache(19, 360, 5);

        public static string Text20() => CachedStrings[20] ?? DecodeAndCache(20, 365, 7);
        public static string Text21() => CachedStrings[21] ?? DecodeAndCache(21, 372, 23);

        public static string Text22() => CachedStrings[22] ?? DecodeAndCache(22, 395, 23);
        public static string Text23() => CachedStrings[23] ?? DecodeAndCache(23, 418, 1);

        public static string Text24() => CachedStrings[24] ?? DecodeAndCache(24, 419, 2);
        public static string Text25() => CachedStrings[25] ?? DecodeAndCache(25, 421, 1);

        public static string Text26() => CachedStrings[26] ?? DecodeAndCache(26, 422, 2);
        public static string Text27() => CachedStrings[27] ?? DecodeAndCache(27, 424, 6);

        public static string Text28() => CachedStrings[28] ?? DecodeAndCache(28, 430, 1);
        public static string Text29() => CachedStrings[29] ?? DecodeAndCache(29, 431, 1);

        public static string Text30() => CachedStrings[30] ?? DecodeAndCache(30, 432, 1);
        public static string Text31() => CachedStrings[31] ?? DecodeAndCache(31, 433, 13);

        public static string Text32() => CachedStrings[32] ?? DecodeAndCache(32, 446, 7);
        public static string Text33() => CachedStrings[33] ?? DecodeAndCache(33, 453, 11);

        public static string Text34() => CachedStrings[34] ?? DecodeAndCache(34, 464, 9);
        /// <summary>
        /// This 86-byte slice covers bytes 473 through 558, and 473 + 86 = 559 is the next offset.
        /// The cached string can be shorter than 86 characters if any of those bytes belong to
        /// multi-byte characters.
        /// </summary>
        public static string Text35() => CachedStrings[35] ?? DecodeAndCache(35, 473, 86);

        public static string Text36() => CachedStrings[36] ?? DecodeAndCache(36, 559, 6);
        public static string Text37() => CachedStrings[37] ?? DecodeAndCache(37, 565, 10);

        public static string Text38() => CachedStrings[38] ?? DecodeAndCache(38, 575, 12);
        public static string Text39() => CachedStrings[39] ?? DecodeAndCache(39, 587, 1);

        public static string Text40() => CachedStrings[40] ?? DecodeAndCache(40, 588, 24);
        public static string Text41() => CachedStrings[41] ?? DecodeAndCache(41, 612, 27);

        public static string Text42() => CachedStrings[42] ?? DecodeAndCache(42, 639, 31);
        public static string Text43() => CachedStrings[43] ?? DecodeAndCache(43, 670, 18);

        /// <summary>
        /// Two long slices in a row: 85 bytes from 688, then 67 bytes from 773, ending at byte 839
        /// so that the one-byte slice after them sits at 840.
        /// </summary>
        public static string Text44() => CachedStrings[44] ?? DecodeAndCache(44, 688, 85);
        public static string Text45() => CachedStrings[45] ?? DecodeAndCache(45, 773, 67);

        public static string Text46() => CachedStrings[46] ?? DecodeAndCache(46, 840, 1);
        public static string Text47() => CachedStrings[47] ?? DecodeAndCache(47, 841, 3);

        public static string Text48() => CachedStrings[48] ?? DecodeAndCache(48, 844, 18);
        public static string Text49() => CachedStrings[49] ?? DecodeAndCache(49, 862, 6);

        public static string Text50() => CachedStrings[50] ?? DecodeAndCache(50, 868, 2);
        public static string Text51() => CachedStrings[51] ?? DecodeAndCache(51, 870, 3);

        public static string Text52() => CachedStrings[52] ?? DecodeAndCache(52, 873, 10);
        public static string Text53() => CachedStrings[53] ?? DecodeAndCache(53, 883, 1);

        public static string Text54() => CachedStrings[54] ?? DecodeAndCache(54, 884, 5);
        public static string Text55() => CachedStrings[55] ?? DecodeAndCache(55, 889, 11);

        public static string Text56() => CachedStrings[56] ?? DecodeAndCache(56, 900, 10);
        public static string Text57() => CachedStrings[57] ?? DecodeAndCache(57, 910, 7);

        /// <summary>
        /// 107 bytes from 917 end at byte 1023, so the two-byte slice after it starts at 1024.
        /// </summary>
        public static string Text58() => CachedStrings[58] ?? DecodeAndCache(58, 917, 107);
        public static string Text59() => CachedStrings[59] ?? DecodeAndCache(59, 1024, 2);

        public static string Text60() => CachedStrings[60] ?? DecodeAndCache(60, 1026, 13);
        public static string Text61() => CachedStrings[61] ?? DecodeAndCache(61, 1039, 17);

        public static string Text62() => CachedStrings[62] ?? DecodeAndCache(62, 1056, 5);
        public static string Text63() => CachedStrings[63] ?? DecodeAndCache(63, 1061, 9);

        public static string Text64() => CachedStrings[64] ?? DecodeAndCache(64, 1070, 1);
        public static string Text65() => CachedStrings[65] ?? DecodeAndCache(65, 1071, 10);

        public static string Text66() => CachedStrings[66] ?? DecodeAndCache(66, 1081, 11);
        public static string Text67() => CachedStrings[67] ?? DecodeAndCache(67, 1092, 14);

        public static string Text68() => CachedStrings[68] ?? DecodeAndCache(68, 1106, 24);
        public static string Text69() => CachedStrings[69] ?? DecodeAndCache(69, 1130, 11);

        public static string Text70() => CachedStrings[70] ?? DecodeAndCache(70, 1141, 23);
        public static string Text71() => CachedStrings[71] ?? DecodeAndCache(71, 1164, 8);

        public static string Text72() => CachedStrings[72] ?? DecodeAndCache(72, 1172, 8);
        public static string Text73() => CachedStrings[73] ?? DecodeAndCache(73, 1180, 2);

        public static string Text74() => CachedStrings[74] ?? DecodeAndCache(74, 1182, 4);
        public static string Text75() => CachedStrings[75] ?? DecodeAndCache(75, 1186, 22);

        public static string Text76() => CachedStrings[76] ?? DecodeAndCache(76, 1208, 24);
        public static string Text77() => CachedStrings[77] ?? DecodeAndCache(77, 1232, 20);

        /// <summary>
        /// This slice and the one two accessors later both read 90 bytes, here 1252 through 1341
        /// and there 1358 through 1447. Equal counts say nothing about equal content, since each
        /// reads its own range and fills its own slot.
        /// </summary>
        public static string Text78() => CachedStrings[78] ?? DecodeAndCache(78, 1252, 90);
        public static string Text79() => CachedStrings[79] ?? DecodeAndCache(79, 1342, 16);

        public static string Text80() => CachedStrings[80] ?? DecodeAndCache(80, 1358, 90);
        public static string Text81() => CachedStrings[81] ?? DecodeAndCache(81, 1448, 17);

        public static string Text82() => CachedStrings[82] ?? DecodeAndCache(82, 1465, 7);
        public static string Text83() => CachedStrings[83] ?? DecodeAndCache(83, 1472, 5);

        public static string Text84() => CachedStrings[84] ?? DecodeAndCache(84, 1477, 12);
        public static string Text85() => CachedStrings[85] ?? DecodeAndCache(85, 1489, 6);

        public static string Text86() => CachedStrings[86] ?? DecodeAndCache(86, 1495, 3);
        public static string Text87() => CachedStrings[87] ?? DecodeAndCache(87, 1498, 13);

        public static string Text88() => CachedStrings[88] ?? DecodeAndCache(88, 1511, 9);
        public static string Text89() => CachedStrings[89] ?? DecodeAndCache(89, 1520, 13);

        public static string Text90() => CachedStrings[90] ?? DecodeAndCache(90, 1533, 10);
        public static string Text91() => CachedStrings[91] ?? DecodeAndCache(91, 1543, 13);

        public static string Text92() => CachedStrings[92] ?? DecodeAndCache(92, 1556, 12);
        public static string Text93() => CachedStrings[93] ?? DecodeAndCache(93, 1568, 6);

        public static string Text94() => CachedStrings[94] ?? DecodeAndCache(94, 1574, 3);
        public static string Text95() => CachedStrings[95] ?? DecodeAndCache(95, 1577, 4);

        public static string Text96() => CachedStrings[96] ?? DecodeAndCache(96, 1581, 4);
        public static string Text97() => CachedStrings[97] ?? DecodeAndCache(97, 1585, 1);

        public static string Text98() => CachedStrings[98] ?? DecodeAndCache(98, 1586, 4);
        public static string Text99() => CachedStrings[99] ?? DecodeAndCache(99, 1590, 2);

        public static string Text100() => CachedStrings[100] ?? DecodeAndCache(100, 1592, 5);
        public static string Text101() => CachedStrings[101] ?? DecodeAndCache(101, 1597, 3);

        public static string Text102() => CachedStrings[102] ?? DecodeAndCache(102, 1600, 1);
        public static string Text103() => CachedStrings[103] ?? DecodeAndCache(103, 1601, 2);

        public static string Text104() => CachedStrings[104] ?? DecodeAndCache(104, 1603, 4);
        public static string Text105() => CachedStrings[105] ?? DecodeAndCache(105, 1607, 4);

        public static string Text106() => CachedStrings[106] ?? DecodeAndCache(106, 1611, 17);
        /// <summary>
        /// 102 bytes from 1628 end at 1729; the six one-byte slices that follow take bytes 1730
        /// through 1735 in order.
        /// </summary>
        public static string Text107() => CachedStrings[107] ?? DecodeAndCache(107, 1628, 102);

        /// <summary>
        /// Each of the one-byte accessors numbered 108 through 113 owns a separate slot, so the six
        /// neighbouring bytes are decoded and cached independently of each other, even where two of
        /// them hold the same value.
        /// </summary>
        public static string Text108() => CachedStrings[108] ?? DecodeAndCache(108, 1730, 1);
        public static string Text109() => CachedStrings[109] ?? DecodeAndCache(109, 1731, 1);

        public static string Text110() => CachedStrings[110] ?? DecodeAndCache(110, 1732, 1);
        public static string Text111() => CachedStrings[111] ?? DecodeAndCache(111, 1733, 1);

        public static string Text112() => CachedStrings[112] ?? DecodeAndCache(112, 1734, 1);
        public static string Text113() => CachedStrings[113] ?? DecodeAndCache(113, 1735, 1);

        public static string Text114() => CachedStrings[114] ?? DecodeAndCache(114, 1736, 4);
        public static string Text115() => CachedStrings[115] ?? DecodeAndCache(115, 1740, 2);

        public static string Text116() => CachedStrings[116] ?? DecodeAndCache(116, 1742, 7);
        public static string Text117() => CachedStrings[117] ?? DecodeAndCache(117, 1749, 29);

        public static string Text118() => CachedStrings[118] ?? DecodeAndCache(118, 1778, 7);
        public static string Text119() => CachedStrings[119] ?? DecodeAndCache(119, 1785, 4);

        public static string Text120() => CachedStrings[120] ?? DecodeAndCache(120, 1789, 1);
        public static string Text121() => CachedStrings[121] ?? DecodeAndCache(121, 1790, 7);

        public static string Text122() => CachedStrings[122] ?? DecodeAndCache(122, 1797, 11);
        public static string Text123() => CachedStrings[123] ?? DecodeAndCache(123, 1808, 18);

        public static string Text124() => CachedStrings[124] ?? DecodeAndCache(124, 1826, 12);
        public static string Text125() => CachedStrings[125] ?? DecodeAndCache(125, 1838, 14);

        public static string Text126() => CachedStrings[126] ?? DecodeAndCache(126, 1852, 19);
        public static string Text127() => CachedStrings[127] ?? DecodeAndCache(127, 1871, 18);

        public static string Text128() => CachedStrings[128] ?? DecodeAndCache(128, 1889, 16);
        public static string Text129() => CachedStrings[129] ?? DecodeAndCache(129, 1905, 6);

        public static string Text130() => CachedStrings[130] ?? DecodeAndCache(130, 1911, 6);
        public static string Text131() => CachedStrings[131] ?? DecodeAndCache(131, 1917, 11);

        public static string Text132() => CachedStrings[132] ?? DecodeAndCache(132, 1928, 1);
        public static string Text133() => CachedStrings[133] ?? DecodeAndCache(133, 1929, 6);

        public static string Text134() => CachedStrings[134] ?? DecodeAndCache(134, 1935, 6);
        public static string Text135() => CachedStrings[135] ?? DecodeAndCache(135, 1941, 1);

        public static string Text136() => CachedStrings[136] ?? DecodeAndCache(136, 1942, 1);
        public static string Text137() => CachedStrings[137] ?? DecodeAndCache(137, 1943, 15);

        public static string Text138() => CachedStrings[138] ?? DecodeAndCache(138, 1958, 9);
        public static string Text139() => CachedStrings[139] ?? DecodeAndCache(139, 1967, 9);

        public static string Text140() => CachedStrings[140] ?? DecodeAndCache(140, 1976, 10);
        public static string Text141() => CachedStrings[141] ?? DecodeAndCache(141, 1986, 13);

        public static string Text142() => CachedStrings[142] ?? DecodeAndCache(142, 1999, 12);
        public static string Text143() => CachedStrings[143] ?? DecodeAndCache(143, 2011, 4);

        public static string Text144() => CachedStrings[144] ?? DecodeAndCache(144, 2015, 3);
        public static string Text145() => CachedStrings[145] ?? DecodeAndCache(145, 2018, 8);

        /// <summary>
        /// Six slices of 15 bytes start here and run back to back: 2026, 2041, 2056, 2071, 2086 and
        /// 2101. Their end, 2026 + 6 × 15 = 2116, is the offset of the 21-byte slice that follows
        /// them.
        /// </summary>
        public static string Text146() => CachedStrings[146] ?? DecodeAndCache(146, 2026, 15);
        public static string Text147() => CachedStrings[147] ?? DecodeAndCache(147, 2041, 15);

        public static string Text148() => CachedStrings[148] ?? DecodeAndCache(148, 2056, 15);
        public static string Text149() => CachedStrings[149] ?? DecodeAndCache(149, 2071, 15);

        public static string Text150() => CachedStrings[150] ?? DecodeAndCache(150, 2086, 15);
        public static string Text151() => CachedStrings[151] ?? DecodeAndCache(151, 2101, 15);

        public static string Text152() => CachedStrings[152] ?? DecodeAndCache(152, 2116, 21);
        public static string Text153() => CachedStrings[153] ?? DecodeAndCache(153, 2137, 5);

        public static string Text154() => CachedStrings[154] ?? DecodeAndCache(154, 2142, 4);
        public static string Text155() => CachedStrings[155] ?? DecodeAndCache(155, 2146, 10);

        public static string Text156() => CachedStrings[156] ?? DecodeAndCache(156, 2156, 17);
        public static string Text157() => CachedStrings[157] ?? DecodeAndCache(157, 2173, 22);

        public static string Text158() => CachedStrings[158] ?? DecodeAndCache(158, 2195, 20);
        public static string Text159() => CachedStrings[159] ?? DecodeAndCache(159, 2215, 9);

        public static string Text160() => CachedStrings[160] ?? DecodeAndCache(160, 2224, 2);
        public static string Text161() => CachedStrings[161] ?? DecodeAndCache(161, 2226, 24);

        public static string Text162() => CachedStrings[162] ?? DecodeAndCache(162, 2250, 2);
        public static string Text163() => CachedStrings[163] ?? DecodeAndCache(163, 2252, 10);

        public static string Text164() => CachedStrings[164] ?? DecodeAndCache(164, 2262, 25);
        public static string Text165() => CachedStrings[165] ?? DecodeAndCache(165, 2287, 13);

        public static string Text166() => CachedStrings[166] ?? DecodeAndCache(166, 2300, 14);
        public static string Text167() => CachedStrings[167] ?? DecodeAndCache(167, 2314, 16);

        public static string Text168() => CachedStrings[168] ?? DecodeAndCache(168, 2330, 6);
        public static string Text169() => CachedStrings[169] ?? DecodeAndCache(169, 2336, 32);

        public static string Text170() => CachedStrings[170] ?? DecodeAndCache(170, 2368, 2);
        public static string Text171() => CachedStrings[171] ?? DecodeAndCache(171, 2370, 30);

        public static string Text172() => CachedStrings[172] ?? DecodeAndCache(172, 2400, 23);
        public static string Text173() => CachedStrings[173] ?? DecodeAndCache(173, 2423, 24);

        public static string Text174() => CachedStrings[174] ?? DecodeAndCache(174, 2447, 26);
        public static string Text175() => CachedStrings[175] ?? DecodeAndCache(175, 2473, 28);

        public static string Text176() => CachedStrings[176] ?? DecodeAndCache(176, 2501, 8);
        public static string Text177() => CachedStrings[177] ?? DecodeAndCache(177, 2509, 38);

        public static string Text178() => CachedStrings[178] ?? DecodeAndCache(178, 2547, 36);
        public static string Text179() => CachedStrings[179] ?? DecodeAndCache(179, 2583, 26);

        public static string Text180() => CachedStrings[180] ?? DecodeAndCache(180, 2609, 25);
        public static string Text181() => CachedStrings[181] ?? DecodeAndCache(181, 2634, 33);

        public static string Text182() => CachedStrings[182] ?? DecodeAndCache(182, 2667, 36);
        public static string Text183() => CachedStrings[183] ?? DecodeAndCache(183, 2703, 27);

        public static string Text184() => CachedStrings[184] ?? DecodeAndCache(184, 2730, 15);
        public static string Text185() => CachedStrings[185] ?? DecodeAndCache(185, 2745, 36);

        public static string Text186() => CachedStrings[186] ?? DecodeAndCache(186, 2781, 21);
        public static string Text187() => CachedStrings[187] ?? DecodeAndCache(187, 2802, 10);

        public static string Text188() => CachedStrings[188] ?? DecodeAndCache(188, 2812, 4);
        /// <summary>
        /// This 102-byte slice runs from 2816 through 2917, and 2816 + 102 = 2918 gives the next
        /// offset.
        /// </summary>
        public static string Text189() => CachedStrings[189] ?? DecodeAndCache(189, 2816, 102);

        public static string Text190() => CachedStrings[190] ?? DecodeAndCache(190, 2918, 6);
        public static string Text191() => CachedStrings[191] ?? DecodeAndCache(191, 2924, 20);

        public static string Text192() => CachedStrings[192] ?? DecodeAndCache(192, 2944, 4);
        public static string Text193() => CachedStrings[193] ?? DecodeAndCache(193, 2948, 5);

        /// <summary>
        /// Three one-byte slices sit at 2953, 2954 and 2955, each decoded into its own slot; the
        /// three-byte slice after them starts at 2956.
        /// </summary>
        public static string Text194() => CachedStrings[194] ?? DecodeAndCache(194, 2953, 1);
        public static string Text195() => CachedStrings[195] ?? DecodeAndCache(195, 2954, 1);

        public static string Text196() => CachedStrings[196] ?? DecodeAndCache(196, 2955, 1);
        public static string Text197() => CachedStrings[197] ?? DecodeAndCache(197, 2956, 3);

        public static string Text198() => CachedStrings[198] ?? DecodeAndCache(198, 2959, 9);
        public static string Text199() => CachedStrings[199] ?? DecodeAndCache(199, 2968, 12);

        public static string Text200() => CachedStrings[200] ?? DecodeAndCache(200, 2980, 13);
        public static string Text201() => CachedStrings[201] ?? DecodeAndCache(201, 2993, 36);

        public static string Text202() => CachedStrings[202] ?? DecodeAndCache(202, 3029, 12);
        public static string Text203() => CachedStrings[203] ?? DecodeAndCache(203, 3041, 10);

        /// <summary>
        /// 104 bytes starting at 3051 reach byte 3154, so the following 26-byte slice starts at
        /// 3155.
        /// </summary>
        public static string Text204() => CachedStrings[204] ?? DecodeAndCache(204, 3051, 104);
        public static string Text205() => CachedStrings[205] ?? DecodeAndCache(205, 3155, 26);

        public static string Text206() => CachedStrings[206] ?? DecodeAndCache(206, 3181, 7);
        public static string Text207() => CachedStrings[207] ?? DecodeAndCache(207, 3188, 2);

        public static string Text208() => CachedStrings[208] ?? DecodeAndCache(208, 3190, 9);
        public static string Text209() => CachedStrings[209] ?? DecodeAndCache(209, 3199, 4);

        public static string Text210() => CachedStrings[210] ?? DecodeAndCache(210, 3203, 5);
        public static string Text211() => CachedStrings[211] ?? DecodeAndCache(211, 3208, 19);

        public static string Text212() => CachedStrings[212] ?? DecodeAndCache(212, 3227, 8);
        public static string Text213() => CachedStrings[213] ?? DecodeAndCache(213, 3235, 22);

        public static string Text214() => CachedStrings[214] ?? DecodeAndCache(214, 3257, 59);
        public static string Text215() => CachedStrings[215] ?? DecodeAndCache(215, 3316, 18);

        public static string Text216() => CachedStrings[216] ?? DecodeAndCache(216, 3334, 45);
        public static string Text217() => CachedStrings[217] ?? DecodeAndCache(217, 3379, 16);

        /// <summary>
        /// Reads 94 bytes, 3395 through 3488; 3395 + 94 = 3489 is where the next slice begins.
        /// </summary>
        public static string Text218() => CachedStrings[218] ?? DecodeAndCache(218, 3395, 94);
        public static string Text219() => CachedStrings[219] ?? DecodeAndCache(219, 3489, 20);

        public static string Text220() => CachedStrings[220] ?? DecodeAndCache(220, 3509, 51);
        public static string Text221() => CachedStrings[221] ?? DecodeAndCache(221, 3560, 34);

        public static string Text222() => CachedStrings[222] ?? DecodeAndCache(222, 3594, 21);
        public static string Text223() => CachedStrings[223] ?? DecodeAndCache(223, 3615, 19);

        public static string Text224() => CachedStrings[224] ?? DecodeAndCache(224, 3634, 65);
        public static string Text225() => CachedStrings[225] ?? DecodeAndCache(225, 3699, 34);

        public static string Text226() => CachedStrings[226] ?? DecodeAndCache(226, 3733, 32);
        public static string Text227() => CachedStrings[227] ?? DecodeAndCache(227, 3765, 24);

        public static string Text228() => CachedStrings[228] ?? DecodeAndCache(228, 3789, 69);
        public static string Text229() => CachedStrings[229] ?? DecodeAndCache(229, 3858, 24);

        public static string Text230() => CachedStrings[230] ?? DecodeAndCache(230, 3882, 7);
        public static string Text231() => CachedStrings[231] ?? DecodeAndCache(231, 3889, 45);

        public static string Text232() => CachedStrings[232] ?? DecodeAndCache(232, 3934, 34);
        public static string Text233() => CachedStrings[233] ?? DecodeAndCache(233, 3968, 9);

        public static string Text234() => CachedStrings[234] ?? DecodeAndCache(234, 3977, 45);
        public static string Text235() => CachedStrings[235] ?? DecodeAndCache(235, 4022, 36);

        public static string Text236() => CachedStrings[236] ?? DecodeAndCache(236, 4058, 21);
        public static string Text237() => CachedStrings[237] ?? DecodeAndCache(237, 4079, 11);

        public static string Text238() => CachedStrings[238] ?? DecodeAndCache(238, 4090, 61);
        public static string Text239() => CachedStrings[239] ?? DecodeAndCache(239, 4151, 12);

        public static string Text240() => CachedStrings[240] ?? DecodeAndCache(240, 4163, 62);
        public static string Text241() => CachedStrings[241] ?? DecodeAndCache(241, 4225, 27);

        public static string Text242() => CachedStrings[242] ?? DecodeAndCache(242, 4252, 15);
        public static string Text243() => CachedStrings[243] ?? DecodeAndCache(243, 4267, 63);

        public static string Text244() => CachedStrings[244] ?? DecodeAndCache(244, 4330, 36);
        public static string Text245() => CachedStrings[245] ?? DecodeAndCache(245, 4366, 18);

        public static string Text246() => CachedStrings[246] ?? DecodeAndCache(246, 4384, 61);
        public static string Text247() => CachedStrings[247] ?? DecodeAndCache(247, 4445, 13);

        /// <summary>
        /// 72 bytes from 4458 end at 4529, and the 74-byte slice after them ends at 4603, so the
        /// two-byte slice below starts at 4604.
        /// </summary>
        public static string Text248() => CachedStrings[248] ?? DecodeAndCache(248, 4458, 72);
        public static string Text249() => CachedStrings[249] ?? DecodeAndCache(249, 4530, 74);

        public static string Text250() => CachedStrings[250] ?? DecodeAndCache(250, 4604, 2);
        public static string Text251() => CachedStrings[251] ?? DecodeAndCache(251, 4606, 4);

        public static string Text252() => CachedStrings[252] ?? DecodeAndCache(252, 4610, 3);
        public static string Text253() => CachedStrings[253] ?? DecodeAndCache(253, 4613, 74);

        public static string Text254() => CachedStrings[254] ?? DecodeAndCache(254, 4687, 79);
        public static string Text255() => CachedStrings[255] ?? DecodeAndCache(255, 4766, 18);

        public static string Text256() => CachedStrings[256] ?? DecodeAndCache(256, 4784, 72);
        public static string Text257() => CachedStrings[257] ?? DecodeAndCache(257, 4856, 73);

        public static string Text258() => CachedStrings[258] ?? DecodeAndCache(258, 4929, 71);
        public static string Text259() => CachedStrings[259] ?? DecodeAndCache(259, 5000, 66);

        public static string Text260() => CachedStrings[260] ?? DecodeAndCache(260, 5066, 14);
        public static string Text261() => CachedStrings[261] ?? DecodeAndCache(261, 5080, 72);

        public static string Text262() => CachedStrings[262] ?? DecodeAndCache(262, 5152, 31);
        public static string Text263() => CachedStrings[263] ?? DecodeAndCache(263, 5183, 72);

        /// <summary>
        /// Two 84-byte slices run back to back here, 5255 through 5338 and 5339 through 5422, and
        /// 5339 + 84 = 5423 starts the slice after them.
        /// </summary>
        public static string Text264() => CachedStrings[264] ?? DecodeAndCache(264, 5255, 84);
        public static string Text265() => CachedStrings[265] ?? DecodeAndCache(265, 5339, 84);

        public static string Text266() => CachedStrings[266] ?? DecodeAndCache(266, 5423, 71);
        public static string Text267() => CachedStrings[267] ?? DecodeAndCache(267, 5494, 83);

        /// <summary>
        /// 96 bytes from 5577 end at 5672, which puts the following 31-byte slice at 5673.
        /// </summary>
        public static string Text268() => CachedStrings[268] ?? DecodeAndCache(268, 5577, 96);
        public static string Text269() => CachedStrings[269] ?? DecodeAndCache(269, 5673, 31);

        /// <summary>
        /// Two pairs of equal-length slices follow one another: 77 bytes at 5704 and 5781, then 62
        /// bytes at 5858 and 5920, ending at byte 5981.
        /// </summary>
        public static string Text270() => CachedStrings[270] ?? DecodeAndCache(270, 5704, 77);
        public static string Text271() => CachedStrings[271] ?? DecodeAndCache(271, 5781, 77);

        public static string Text272() => CachedStrings[272] ?? DecodeAndCache(272, 5858, 62);
        public static string Text273() => CachedStrings[273] ?? DecodeAndCache(273, 5920, 62);

        public static string Text274() => CachedStrings[274] ?? DecodeAndCache(274, 5982, 59);
        public static string Text275() => CachedStrings[275] ?? DecodeAndCache(275, 6041, 74);

        public static string Text276() => CachedStrings[276] ?? DecodeAndCache(276, 6115, 19);
        public static string Text277() => CachedStrings[277] ?? DecodeAndCache(277, 6134, 13);

        public static string Text278() => CachedStrings[278] ?? DecodeAndCache(278, 6147, 18);
        public static string Text279() => CachedStrings[279] ?? DecodeAndCache(279, 6165, 12);

        public static string Text280() => CachedStrings[280] ?? DecodeAndCache(280, 6177, 74);
        public static string Text281() => CachedStrings[281] ?? DecodeAndCache(281, 6251, 73);

        public static string Text282() => CachedStrings[282] ?? DecodeAndCache(282, 6324, 21);
        public static string Text283() => CachedStrings[283] ?? DecodeAndCache(283, 6345, 7);

        public static string Text284() => CachedStrings[284] ?? DecodeAndCache(284, 6352, 16);
        public static string Text285() => CachedStrings[285] ?? DecodeAndCache(285, 6368, 8);

        public static string Text286() => CachedStrings[286] ?? DecodeAndCache(286, 6376, 3);
        public static string Text287() => CachedStrings[287] ?? DecodeAndCache(287, 6379, 7);

        public static string Text288() => CachedStrings[288] ?? DecodeAndCache(288, 6386, 10);
        public static string Text289() => CachedStrings[289] ?? DecodeAndCache(289, 6396, 1);

        public static string Text290() => CachedStrings[290] ?? DecodeAndCache(290, 6397, 4);
        public static string Text291() => CachedStrings[291] ?? DecodeAndCache(291, 6401, 1);

        public static string Text292() => CachedStrings[292] ?? DecodeAndCache(292, 6402, 8);
        public static string Text293() => CachedStrings[293] ?? DecodeAndCache(293, 6410, 4);

        public static string Text294() => CachedStrings[294] ?? DecodeAndCache(294, 6414, 4);
        public static string Text295() => CachedStrings[295] ?? DecodeAndCache(295, 6418, 13);

        public static string Text296() => CachedStrings[296] ?? DecodeAndCache(296, 6431, 1);
        public static string Text297() => CachedStrings[297] ?? DecodeAndCache(297, 6432, 4);

        public static string Text298() => CachedStrings[298] ?? DecodeAndCache(298, 6436, 5);
        public static string Text299() => CachedStrings[299] ?? DecodeAndCache(299, 6441, 3);

        public static string Text300() => CachedStrings[300] ?? DecodeAndCache(300, 6444, 10);
        public static string Text301() => CachedStrings[301] ?? DecodeAndCache(301, 6454, 8);

        public static string Text302() => CachedStrings[302] ?? DecodeAndCache(302, 6462, 5);
        public static string Text303() => CachedStrings[303] ?? DecodeAndCache(303, 6467, 7);

        public static string Text304() => CachedStrings[304] ?? DecodeAndCache(304, 6474, 17);
        public static string Text305() => CachedStrings[305] ?? DecodeAndCache(305, 6491, 16);

        public static string Text306() => CachedStrings[306] ?? DecodeAndCache(306, 6507, 15);
        public static string Text307() => CachedStrings[307] ?? DecodeAndCache(307, 6522, 1);

        public static string Text308() => CachedStrings[308] ?? DecodeAndCache(308, 6523, 15);
        public static string Text309() => CachedStrings[309] ?? DecodeAndCache(309, 6538, 2);

        public static string Text310() => CachedStrings[310] ?? DecodeAndCache(310, 6540, 2);
        public static string Text311() => CachedStrings[311] ?? DecodeAndCache(311, 6542, 26);

        public static string Text312() => CachedStrings[312] ?? DecodeAndCache(312, 6568, 15);
        public static string Text313() => CachedStrings[313] ?? DecodeAndCache(313, 6583, 11);

        public static string Text314() => CachedStrings[314] ?? DecodeAndCache(314, 6594, 43);
        public static string Text315() => CachedStrings[315] ?? DecodeAndCache(315, 6637, 2);

        public static string Text316() => CachedStrings[316] ?? DecodeAndCache(316, 6639, 3);
        public static string Text317() => CachedStrings[317] ?? DecodeAndCache(317, 6642, 11);

        public static string Text318() => CachedStrings[318] ?? DecodeAndCache(318, 6653, 5);
        /// <summary>
        /// At 112 bytes this is the second-longest slice, after the 141-byte one near the top; it
        /// covers 6658 through 6769, and the next slice starts at 6770.
        /// </summary>
        public static string Text319() => CachedStrings[319] ?? DecodeAndCache(319, 6658, 112);

        public static string Text320() => CachedStrings[320] ?? DecodeAndCache(320, 6770, 10);
        public static string Text321() => CachedStrings[321] ?? DecodeAndCache(321, 6780, 6);

        public static string Text322() => CachedStrings[322] ?? DecodeAndCache(322, 6786, 5);
        public static string Text323() => CachedStrings[323] ?? DecodeAndCache(323, 6791, 21);

        public static string Text324() => CachedStrings[324] ?? DecodeAndCache(324, 6812, 9);
        public static string Text325() => CachedStrings[325] ?? DecodeAndCache(325, 6821, 7);

        public static string Text326() => CachedStrings[326] ?? DecodeAndCache(326, 6828, 12);
        public static string Text327() => CachedStrings[327] ?? DecodeAndCache(327, 6840, 24);

        public static string Text328() => CachedStrings[328] ?? DecodeAndCache(328, 6864, 5);
        public static string Text329() => CachedStrings[329] ?? DecodeAndCache(329, 6869, 7);

        public static string Text330() => CachedStrings[330] ?? DecodeAndCache(330, 6876, 4);
        public static string Text331() => CachedStrings[331] ?? DecodeAndCache(331, 6880, 14);

        public static string Text332() => CachedStrings[332] ?? DecodeAndCache(332, 6894, 11);
        public static string Text333() => CachedStrings[333] ?? DecodeAndCache(333, 6905, 15);

        public static string Text334() => CachedStrings[334] ?? DecodeAndCache(334, 6920, 13);
        public static string Text335() => CachedStrings[335] ?? DecodeAndCache(335, 6933, 11);

        public static string Text336() => CachedStrings[336] ?? DecodeAndCache(336, 6944, 21);
        public static string Text337() => CachedStrings[337] ?? DecodeAndCache(337, 6965, 19);

        public static string Text338() => CachedStrings[338] ?? DecodeAndCache(338, 6984, 16);
        public static string Text339() => CachedStrings[339] ?? DecodeAndCache(339, 7000, 22);

        public static string Text340() => CachedStrings[340] ?? DecodeAndCache(340, 7022, 36);
        public static string Text341() => CachedStrings[341] ?? DecodeAndCache(341, 7058, 13);

        public static string Text342() => CachedStrings[342] ?? DecodeAndCache(342, 7071, 36);
        public static string Text343() => CachedStrings[343] ?? DecodeAndCache(343, 7107, 9);

        public static string Text344() => CachedStrings[344] ?? DecodeAndCache(344, 7116, 36);
        public static string Text345() => CachedStrings[345] ?? DecodeAndCache(345, 7152, 11);

        public static string Text346() => CachedStrings[346] ?? DecodeAndCache(346, 7163, 13);
        public static string Text347() => CachedStrings[347] ?? DecodeAndCache(347, 7176, 32);

        public static string Text348() => CachedStrings[348] ?? DecodeAndCache(348, 7208, 15);
        public static string Text349() => CachedStrings[349] ?? DecodeAndCache(349, 7223, 4);

        public static string Text350() => CachedStrings[350] ?? DecodeAndCache(350, 7227, 15);
        public static string Text351() => CachedStrings[351] ?? DecodeAndCache(351, 7242, 11);

        public static string Text352() => CachedStrings[352] ?? DecodeAndCache(352, 7253, 26);
        public static string Text353() => CachedStrings[353] ?? DecodeAndCache(353, 7279, 36);

        public static string Text354() => CachedStrings[354] ?? DecodeAndCache(354, 7315, 7);
        public static string Text355() => CachedStrings[355] ?? DecodeAndCache(355, 7322, 20);

        public static string Text356() => CachedStrings[356] ?? DecodeAndCache(356, 7342, 23);
        public static string Text357() => CachedStrings[357] ?? DecodeAndCache(357, 7365, 32);

        public static string Text358() => CachedStrings[358] ?? DecodeAndCache(358, 7397, 10);
        public static string Text359() => CachedStrings[359] ?? DecodeAndCache(359, 7407, 3);

        public static string Text360() => CachedStrings[360] ?? DecodeAndCache(360, 7410, 4);
        public static string Text361() => CachedStrings[361] ?? DecodeAndCache(361, 7414, 7);

        /// <summary>
        /// This 110-byte slice covers 7421 through 7530, so the next slice starts at 7531.
        /// </summary>
        public static string Text362() => CachedStrings[362] ?? DecodeAndCache(362, 7421, 110);
        public static string Text363() => CachedStrings[363] ?? DecodeAndCache(363, 7531, 14);

        /// <summary>
        /// Slices of 36 bytes recur at 7545, 7584, 7623, 7681, 7717 and 7798, mostly separated by
        /// shorter slices. The pair at 7681 and 7717 is adjacent because 7681 + 36 = 7717. Like any
        /// equal-length slices, they are decoded and cached separately.
        /// </summary>
        public static string Text364() => CachedStrings[364] ?? DecodeAndCache(364, 7545, 36);
        public static string Text365() => CachedStrings[365] ?? DecodeAndCache(365, 7581, 3);

        public static string Text366() => CachedStrings[366] ?? DecodeAndCache(366, 7584, 36);
        public static string Text367() => CachedStrings[367] ?? DecodeAndCache(367, 7620, 3);

        public static string Text368() => CachedStrings[368] ?? DecodeAndCache(368, 7623, 36);
        public static string Text369() => CachedStrings[369] ?? DecodeAndCache(369, 7659, 22);

        public static string Text370() => CachedStrings[370] ?? DecodeAndCache(370, 7681, 36);
        public static string Text371() => CachedStrings[371] ?? DecodeAndCache(371, 7717, 36);

        public static string Text372() => CachedStrings[372] ?? DecodeAndCache(372, 7753, 17);
        public static string Text373() => CachedStrings[373] ?? DecodeAndCache(373, 7770, 28);

        /// <summary>
        /// The last slice reads bytes 7798 through 7833, since 7798 + 36 = 7834, so the byte buffer
        /// must be at least 7834 bytes long for this accessor to succeed. It also reads slot 374,
        /// the highest in the table, which is why the cache needs 375 slots. No accessor reads
        /// bytes past 7833.
        /// </summary>
        public static string Text374() => CachedStrings[374] ?? DecodeAndCache(374, 7798, 36);
    }
}
