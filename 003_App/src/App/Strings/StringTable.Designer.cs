using System.Runtime.InteropServices;
using System.Text;

namespace App.Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        internal static byte[] EncodedBytes;
        internal static string[] DecodedCache;

        private static string Decode(int index, int start, int length)
        {
            string result = Encoding.UTF8.GetString(EncodedBytes, start, length);
            DecodedCache[index] = result;
            return result;
        }

        public static string GetText0()
        {
            return DecodedCache[0] ?? Decode(0, 0, 14);
        }

        public static string GetText1()
        {
            return DecodedCache[1] ?? Decode(1, 14, 11);
        }

        public static string GetText2()
        {
            return DecodedCache[2] ?? Decode(2, 25, 9);
        }

        public static string GetText3()
        {
            return DecodedCache[3] ?? Decode(3, 34, 38);
        }

        public static string GetText4()
        {
            return DecodedCache[4] ?? Decode(4, 72, 29);
        }

        public static string GetText5()
        {
            return DecodedCache[5] ?? Decode(5, 101, 41);
        }

        static StringTable()
        {
            DecodedCache = new string[6];
            EncodedBytes = new byte[] { 252, 226, 236, 204, 221, 196, 216, 194, 210, 141, 216, 192, 203, 203, 234, 202, 222, 212, 205, 219, 202, 246, 210, 219, 221, 228, 253, 238, 229, 255, 251, 226, 199, 206, 243, 177, 200, 185, 202, 189, 195, 192, 180, 172, 196, 190, 197, 180, 183, 175, 173, 255, 250, 178, 221, 165, 209, 213, 189, 166, 164, 209, 164, 161, 175, 221, 170, 173, 171, 215, 170, 144, 177, 130, 141, 145, 138, 130, 151, 185, 178, 158, 148, 137, 162, 183, 153, 145, 130, 211, 180, 148, 133, 156, 128, 154, 186, 229, 166, 173, 186, 224, 130, 162, 166, 172, 181, 163, 178, 231, 128, 160, 169, 176, 172, 182, 174, 228, 191, 178, 191, 163, 191, 191, 179, 185, 160, 250, 92, 66, 76, 76, 93, 68, 88, 66, 82, 13, 88, 64, 75, 75 };
            for (int i = 0; i < EncodedBytes.Length; i++)
            {
                EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
            }
        }
    }
}
