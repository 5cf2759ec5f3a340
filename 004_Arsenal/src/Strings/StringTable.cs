using System.Runtime.InteropServices;
using System.Text;

namespace Strings
{
	/// <summary>
	/// Each string in the table is decoded from EncodedBytes once, on first use, then served from
	/// CachedStrings.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class StringTable
	{
		/// <summary>
		/// Holds the decoded UTF-8 bytes once the static constructor has run. Each LiteralN reads
		/// its own slice of this array.
		/// </summary>
		internal static byte[] EncodedBytes;

		/// <summary>
		/// One slot for each LiteralN accessor. A null slot means that string has not been decoded
		/// yet.
		/// </summary>
		internal static string[] CachedStrings;

		/// <summary>
		/// Decodes length bytes starting at offset and stores the result at index. Two threads may
		/// both decode the same string, which is harmless because they store equal values.
		/// </summary>
		private static string Load(int index, int offset, int length)
		{
			string text = Encoding.UTF8.GetString(EncodedBytes, offset, length);
			CachedStrings[index] = text;
			return text;
		}

		/// <summary>
		/// Every accessor's offset is the previous accessor's offset plus its length. Changing one
		/// entry means shifting all later offsets and rebuilding the bytes.
		/// </summary>
		public static string Literal0() => CachedStrings[0] ?? Load(0, 0, 3);
		public static string Literal1() => CachedStrings[1] ?? Load(1, 3, 4);
		public static string Literal2() => CachedStrings[2] ?? Load(2, 7, 4);
		public static string Literal3() => CachedStrings[3] ?? Load(3, 11, 36);
		public static string Literal4() => CachedStrings[4] ?? Load(4, 47, 5);
		public static string Literal5() => CachedStrings[5] ?? Load(5, 52, 11);
		public static string Literal6() => CachedStrings[6] ?? Load(6, 63, 9);
		public static string Literal7() => CachedStrings[7] ?? Load(7, 72, 9);
		public static string Literal8() => CachedStrings[8] ?? Load(8, 81, 13);
		public static string Literal9() => CachedStrings[9] ?? Load(9, 94, 3);
		public static string Literal10() => CachedStrings[10] ?? Load(10, 97, 13);
		public static string Literal11() => CachedStrings[11] ?? Load(11, 110, 2);
		public static string Literal12() => CachedStrings[12] ?? Load(12, 112, 2);
		public static string Literal13() => CachedStrings[13] ?? Load(13, 114, 2);
		public static string Literal14() => CachedStrings[14] ?? Load(14, 116, 10);
		public static string Literal15() => CachedStrings[15] ?? Load(15, 126, 2);
		public static string Literal16() => CachedStrings[16] ?? Load(16, 128, 2);
		public static string Literal17() => CachedStrings[17] ?? Load(17, 130, 2);
		public static string Literal18() => CachedStrings[18] ?? Load(18, 132, 2);
		public static string Literal19() => CachedStrings[19] ?? Load(19, 134, 2);
		public static string Literal20() => CachedStrings[20] ?? Load(20, 136, 2);
		public static string Literal21() => CachedStrings[21] ?? Load(21, 138, 2);
		public static string Literal22() => CachedStrings[22] ?? Load(22, 140, 2);
		public static string Literal23() => CachedStrings[23] ?? Load(23, 142, 2);
		public static string Literal24() => CachedStrings[24] ?? Load(24, 144, 2);
		public static string Literal25() => CachedStrings[25] ?? Load(25, 146, 2);
		public static string Literal26() => CachedStrings[26] ?? Load(26, 148, 2);
		public static string Literal27() => CachedStrings[27] ?? Load(27, 150, 2);
		public static string Literal28() => CachedStrings[28] ?? Load(28, 152, 3);
		public static string Literal29() => CachedStrings[29] ?? Load(29, 155, 3);
		public static string Literal30() => CachedStrings[30] ?? Load(30, 158, 3);
		public static string Literal31() => CachedStrings[31] ?? Load(31, 161, 11);
		public static string Literal32() => CachedStrings[32] ?? Load(32, 172, 6);
		public static string Literal33() => CachedStrings[33] ?? Load(33, 178, 8);
		public static string Literal34() => CachedStrings[34] ?? Load(34, 186, 2);
		public static string Literal35() => CachedStrings[35] ?? Load(35, 188, 2);
		public static string Literal36() => CachedStrings[36] ?? Load(36, 190, 1);
		public static string Literal37() => CachedStrings[37] ?? Load(37, 191, 1);
		/// <summary>
		/// Length zero, so this accessor always returns an empty string. The next entry starts at
		/// the same offset, 192.
		/// </summary>
		public static string Literal38() => CachedStrings[38] ?? Load(38, 192, 0);
		public static string Literal39() => CachedStrings[39] ?? Load(39, 192, 2);
		public static string Literal40() => CachedStrings[40] ?? Load(40, 194, 2);
		public static string Literal41() => CachedStrings[41] ?? Load(41, 196, 2);
		public static string Literal42() => CachedStrings[42] ?? Load(42, 198, 2);
		public static string Literal43() => CachedStrings[43] ?? Load(43, 200, 1);
		public static string Literal44() => CachedStrings[44] ?? Load(44, 201, 7);
		public static string Literal45() => CachedStrings[45] ?? Load(45, 208, 10);
		public static string Literal46() => CachedStrings[46] ?? Load(46, 218, 13);
		public static string Literal47() => CachedStrings[47] ?? Load(47, 231, 19);
		public static string Literal48() => CachedStrings[48] ?? Load(48, 250, 14);
		public static string Literal49() => CachedStrings[49] ?? Load(49, 264, 9);
		public static string Literal50() => CachedStrings[50] ?? Load(50, 273, 93);
		public static string Literal51() => CachedStrings[51] ?? Load(51, 366, 7);
		public static string Literal52() => CachedStrings[52] ?? Load(52, 373, 18);
		public static string Literal53() => CachedStrings[53] ?? Load(53, 391, 13);
		public static string Literal54() => CachedStrings[54] ?? Load(54, 404, 11);
		public static string Literal55() => CachedStrings[55] ?? Load(55, 415, 4);
		public static string Literal56() => CachedStrings[56] ?? Load(56, 419, 10);
		public static string Literal57() => CachedStrings[57] ?? Load(57, 429, 2);
		public static string Literal58() => CachedStrings[58] ?? Load(58, 431, 2);
		public static string Literal59() => CachedStrings[59] ?? Load(59, 433, 2);
		public static string Literal60() => CachedStrings[60] ?? Load(60, 435, 7);
		public static string Literal61() => CachedStrings[61] ?? Load(61, 442, 1);
		public static string Literal62() => CachedStrings[62] ?? Load(62, 443, 3);
		public static string Literal63() => CachedStrings[63] ?? Load(63, 446, 8);
		public static string Literal64() => CachedStrings[64] ?? Load(64, 454, 6);
		public static string Literal65() => CachedStrings[65] ?? Load(65, 460, 4);
		public static string Literal66() => CachedStrings[66] ?? Load(66, 464, 4);
		public static string Literal67() => CachedStrings[67] ?? Load(67, 468, 34);
		public static string Literal68() => CachedStrings[68] ?? Load(68, 502, 1);
		public static string Literal69() => CachedStrings[69] ?? Load(69, 503, 4);
		public static string Literal70() => CachedStrings[70] ?? Load(70, 507, 18);
		public static string Literal71() => CachedStrings[71] ?? Load(71, 525, 8);
		public static string Literal72() => CachedStrings[72] ?? Load(72, 533, 8);
		public static string Literal73() => CachedStrings[73] ?? Load(73, 541, 26);
		public static string Literal74() => CachedStrings[74] ?? Load(74, 567, 49);
		public static string Literal75() => CachedStrings[75] ?? Load(75, 616, 50);
		public static string Literal76() => CachedStrings[76] ?? Load(76, 666, 14);
		public static string Literal77() => CachedStrings[77] ?? Load(77, 680, 12);
		public static string Literal78() => CachedStrings[78] ?? Load(78, 692, 12);
		public static string Literal79() => CachedStrings[79] ?? Load(79, 704, 13);
		public static string Literal80() => CachedStrings[80] ?? Load(80, 717, 13);
		public static string Literal81() => CachedStrings[81] ?? Load(81, 730, 2);
		public static string Literal82() => CachedStrings[82] ?? Load(82, 732, 5);
		public static string Literal83() => CachedStrings[83] ?? Load(83, 737, 7);
		public static string Literal84() => CachedStrings[84] ?? Load(84, 744, 9);
		public static string Literal85() => CachedStrings[85] ?? Load(85, 753, 5);
		public static string Literal86() => CachedStrings[86] ?? Load(86, 758, 9);
		public static string Literal87() => CachedStrings[87] ?? Load(87, 767, 13);
		public static string Literal88() => CachedStrings[88] ?? Load(88, 780, 1);
		public static string Literal89() => CachedStrings[89] ?? Load(89, 781, 7);
		public static string Literal90() => CachedStrings[90] ?? Load(90, 788, 7);
		public static string Literal91() => CachedStrings[91] ?? Load(91, 795, 9);
		public static string Literal92() => CachedStrings[92] ?? Load(92, 804, 10);
		public static string Literal93() => CachedStrings[93] ?? Load(93, 814, 1);
		public static string Literal94() => CachedStrings[94] ?? Load(94, 815, 8);
		public static string Literal95() => CachedStrings[95] ?? Load(95, 823, 8);
		public static string Literal96() => CachedStrings[96] ?? Load(96, 831, 2);
		public static string Literal97() => CachedStrings[97] ?? Load(97, 833, 10);
		public static string Literal98() => CachedStrings[98] ?? Load(98, 843, 9);
		public static string Literal99() => CachedStrings[99] ?? Load(99, 852, 21);
		public static string Literal100() => CachedStrings[100] ?? Load(100, 873, 9);
		public static string Literal101() => CachedStrings[101] ?? Load(101, 882, 17);
		public static string Literal102() => CachedStrings[102] ?? Load(102, 899, 17);
		public static string Literal103() => CachedStrings[103] ?? Load(103, 916, 11);
		public static string Literal104() => CachedStrings[104] ?? Load(104, 927, 9);
		public static string Literal105() => CachedStrings[105] ?? Load(105, 936, 10);
		public static string Literal106() => CachedStrings[106] ?? Load(106, 946, 6);
		public static string Literal107() => CachedStrings[107] ?? Load(107, 952, 12);
		public static string Literal108() => CachedStrings[108] ?? Load(108, 964, 5);
		public static string Literal109() => CachedStrings[109] ?? Load(109, 969, 5);
		public static string Literal110() => CachedStrings[110] ?? Load(110, 974, 9);
		public static string Literal111() => CachedStrings[111] ?? Load(111, 983, 5);
		public static string Literal112() => CachedStrings[112] ?? Load(112, 988, 5);
		public static string Literal113() => CachedStrings[113] ?? Load(113, 993, 7);
		public static string Literal114() => CachedStrings[114] ?? Load(114, 1000, 10);
		public static string Literal115() => CachedStrings[115] ?? Load(115, 1010, 8);
		public static string Literal116() => CachedStrings[116] ?? Load(116, 1018, 8);
		public static string Literal117() => CachedStrings[117] ?? Load(117, 1026, 7);
		public static string Literal118() => CachedStrings[118] ?? Load(118, 1033, 8);
		public static string Literal119() => CachedStrings[119] ?? Load(119, 1041, 4);
		public static string Literal120() => CachedStrings[120] ?? Load(120, 1045, 7);
		public static string Literal121() => CachedStrings[121] ?? Load(121, 1052, 7);
		public static string Literal122() => CachedStrings[122] ?? Load(122, 1059, 7);
		public static string Literal123() => CachedStrings[123] ?? Load(123, 1066, 17);
		public static string Literal124() => CachedStrings[124] ?? Load(124, 1083, 7);
		public static string Literal125() => CachedStrings[125] ?? Load(125, 1090, 6);
		public static string Literal126() => CachedStrings[126] ?? Load(126, 1096, 6);
		public static string Literal127() => CachedStrings[127] ?? Load(127, 1102, 9);
		public static string Literal128() => CachedStrings[128] ?? Load(128, 1111, 7);
		public static string Literal129() => CachedStrings[129] ?? Load(129, 1118, 11);
		/// <summary>
		/// The last entry ends at 1129 + 11 = 1140. That must not exceed the length of
		/// EncodedBytes.
		/// </summary>
		public static string Literal130() => CachedStrings[130] ?? Load(130, 1129, 11);

		static StringTable()
		{
			// Sized 131 for Literal0 through Literal130. A new accessor needs this size raised.
			CachedStrings = new string[131];
			EncodedBytes = new byte[] { 225, 206, 209, 231, 207, 194, 201, 249, 208, 198, 197, 145, 150, 151, 150, 145, 143, 139, 136, 148, 142, 143, 140, 141, 159, 131, 128, 129, 134, 154, 247, 133, 186, 187, 165, 185, 190, 191, 188, 189, 178, 179, 176, 177, 182, 179, 178, 215, 251, 245, 255, 252, 253, 240, 241, 237, 224, 250, 253, 244, 248, 227, 251, 242, 143, 132, 143, 155, 139, 131, 132, 140, 132, 130, 131, 132, 170, 142, 146, 151, 159, 157, 153, 154, 155, 186, 146, 154, 147, 128, 132, 144, 146, 150, 181, 145, 174, 162, 166, 175, 161, 189, 161, 172, 1, 100, 3, 116, 163, 180, 131, 247, 157, 232, 145, 235, 186, 187, 243, 144, 159, 252, 169, 168, 175, 174, 157, 230, 102, 24, 99, 26, 98, 25, 103, 27, 110, 26, 107, 24, 110, 19, 108, 16, 114, 13, 112, 14, 118, 7, 116, 4, 122, 2, 0, 121, 7, 6, 124, 4, 56, 72, 103, 101, 123, 98, 98, 90, 107, 103, 116, 105, 96, 104, 104, 97, 127, 105, 113, 119, 120, 118, 114, 116, 102, 124, 210, 161, 82, 37, 51, 55, 57, 36, 59, 44, 32, 42, 34, 34, 79, 56, 80, 76, 95, 58, 79, 65, 70, 45, 25, 11, 23, 30, 30, 17, 23, 77, 35, 20, 26, 18, 23, 1, 47, 47, 1, 61, 43, 34, 19, 30, 39, 47, 37, 34, 50, 34, 32, 19, 59, 55, 45, 60, 28, 54, 50, 57, 55, 33, 3, 52, 58, 50, 55, 33, 207, 207, 254, 200, 194, 218, 201, 222, 235, 208, 230, 206, 197, 210, 215, 192, 222, 135, 235, 201, 223, 209, 156, 197, 223, 223, 138, 194, 198, 214, 215, 208, 183, 169, 248, 251, 235, 252, 233, 255, 244, 230, 162, 161, 254, 234, 232, 235, 233, 166, 186, 241, 234, 235, 236, 167, 189, 188, 227, 242, 254, 242, 249, 244, 153, 197, 133, 128, 141, 157, 131, 158, 141, 133, 148, 207, 133, 136, 137, 202, 141, 146, 150, 159, 134, 208, 206, 205, 194, 197, 223, 137, 151, 154, 152, 218, 186, 185, 173, 186, 171, 161, 184, 172, 182, 170, 175, 175, 228, 249, 248, 234, 137, 171, 185, 183, 224, 183, 168, 169, 162, 136, 163, 140, 233, 237, 251, 250, 113, 117, 116, 90, 3, 114, 7, 107, 77, 81, 77, 64, 82, 83, 65, 65, 110, 94, 64, 77, 80, 80, 72, 88, 66, 82, 84, 31, 83, 79, 81, 112, 110, 98, 124, 95, 111, 99, 121, 104, 34, 119, 101, 121, 114, 115, 53, 113, 40, 111, 43, 124, 102, 122, 127, 104, 102, 118, 58, 59, 56, 61, 114, 103, 5, 6, 56, 8, 26, 7, 24, 2, 50, 2, 20, 9, 0, 14, 8, 0, 84, 28, 17, 31, 81, 49, 19, 57, 29, 6, 18, 5, 77, 20, 27, 24, 58, 36, 38, 44, 32, 59, 99, 27, 43, 38, 55, 110, 15, 36, 43, 43, 41, 117, 32, 56, 51, 51, 0, 115, 34, 61, 55, 24, 37, 27, 49, 51, 222, 232, 196, 192, 205, 196, 233, 195, 195, 193, 204, 196, 194, 235, 203, 196, 222, 210, 214, 222, 158, 159, 218, 207, 221, 222, 144, 128, 134, 227, 220, 208, 170, 251, 250, 230, 237, 234, 255, 254, 235, 237, 231, 161, 239, 244, 164, 230, 245, 246, 232, 245, 251, 235, 249, 178, 198, 219, 209, 227, 229, 242, 250, 244, 134, 168, 135, 155, 139, 212, 143, 130, 143, 147, 143, 143, 131, 137, 144, 202, 143, 143, 145, 149, 141, 208, 138, 148, 130, 129, 159, 150, 132, 146, 135, 134, 168, 170, 186, 231, 182, 174, 161, 161, 237, 151, 136, 128, 180, 180, 161, 171, 187, 183, 155, 182, 172, 186, 231, 190, 189, 190, 160, 190, 184, 178, 186, 161, 5, 94, 65, 76, 79, 92, 85, 2, 84, 84, 69, 64, 85, 94, 64, 68, 78, 90, 92, 85, 89, 17, 68, 92, 95, 95, 99, 72, 69, 67, 81, 88, 36, 73, 103, 102, 98, 106, 109, 99, 81, 122, 115, 117, 99, 106, 42, 76, 116, 111, 41, 47, 77, 102, 111, 105, 119, 126, 62, 88, 120, 99, 39, 39, 57, 18, 27, 29, 11, 2, 66, 41, 13, 22, 2, 13, 3, 52, 29, 22, 14, 30, 21, 87, 45, 11, 14, 20, 28, 20, 21, 31, 19, 25, 89, 32, 25, 48, 107, 7, 27, 3, 0, 48, 22, 2, 7, 30, 8, 18, 9, 7, 5, 43, 44, 116, 28, 13, 16, 46, 38, 16, 53, 61, 58, 36, 15, 8, 132, 253, 201, 197, 219, 202, 248, 194, 241, 203, 207, 214, 134, 220, 232, 192, 220, 207, 130, 153, 133, 159, 232, 210, 194, 137, 144, 138, 150, 229, 221, 210, 226, 255, 178, 169, 181, 175, 206, 226, 246, 247, 239, 236, 188, 167, 249, 193, 251, 239, 249, 213, 247, 236, 232, 217, 254, 244, 196, 248, 226, 251, 241, 175, 202, 167, 137, 139, 139, 131, 187, 132, 134, 139, 148, 168, 149, 162, 138, 132, 152, 151, 157, 157, 173, 151, 147, 138, 187, 128, 181, 159, 151, 149, 152, 144, 174, 136, 160, 172, 173, 164, 142, 162, 186, 144, 165, 177, 167, 181, 165, 177, 181, 169, 148, 184, 188, 186, 176, 137, 170, 167, 145, 189, 191, 176, 186, 184, 79, 69, 92, 127, 79, 67, 89, 72, 118, 91, 84, 96, 74, 78, 67, 75, 87, 94, 86, 77, 106, 121, 83, 83, 70, 100, 85, 88, 81, 95, 64, 97, 76, 100, 102, 125, 93, 102, 118, 104, 86, 69, 111, 115, 99, 64, 118, 106, 111, 127, 85, 120, 108, 120, 117, 115, 81, 124, 126, 101, 100, 120, 120, 67, 3, 24, 1, 11, 58, 38, 56, 33, 39, 55, 9, 21, 10, 2, 48, 32, 34, 47, 58, 53, 49, 60, 55, 49, 19, 17, 21, 29, 32, 22, 24, 0, 47, 31, 13, 17, 26, 13, 3, 21, 0, 22, 20, 21, 9, 9, 16, 0, 2, 15, 27, 17, 27, 28, 23, 31, 29, 11, 19, 30, 27, 21, 27, 23, 229, 243, 231, 217, 218, 198, 195, 195, 209, 240, 197, 205, 239, 201, 192, 192, 194, 239, 221, 193, 202, 235, 217, 197, 198, 224, 197, 211, 213, 213, 253, 216, 235, 236, 237, 206, 203, 219, 220, 204, 214, 203, 208, 224, 242, 239, 208, 224, 226, 239, 209, 234, 219, 241, 253, 255, 254, 246, 244, 194, 243, 251, 196, 244, 158, 131, 170, 188, 186, 187, 163, 163, 160, 151, 180, 132, 158, 147, 166, 145, 174, 158, 128, 141, 173, 138, 158, 191, 134, 186, 157, 144, 145, 146, 177, 173, 131, 159, 138, 156, 154, 155, 131, 131, 145, 129, 180, 128, 182, 183, 168, 188, 148, 186, 181, 188 };
			for (int i = 0; i < EncodedBytes.Length; i++)
			{
				// Each byte is XORed with its own index and with 170. For example, index 1 holds
				// 206, and 206 ^ 1 ^ 170 = 101. Because the index is part of the key, bytes cannot
				// be moved or inserted without re-encoding everything after them.
				EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
			}
		}
	}
}
