/*
 * Holds 107 UTF-8 strings packed end to end in one byte array that is XOR-masked in source and
 * unmasked in place, once, by the static constructor before any member is used. Each GetStringN
 * accessor owns slot N of CachedStrings and a fixed (offset, count) byte span. On its first call
 * the slot is null, so CacheString decodes that span, stores the string and returns it; later
 * calls return the stored string without decoding again. The spans are contiguous, each starting
 * where the previous one ends, so the byte array, the slot count and every offset and count must
 * be changed together.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Localization
{
    /// <summary>
    /// Every member is static, so callers reach the table without creating an instance.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so every
        /// accessor and both fields see bytes that are already unmasked.
        /// </summary>
        static StringTable()
        {
            // One slot per accessor, GetString0 through GetString106; an index of 107 or more
            // would throw IndexOutOfRangeException. Slots start null, and null is what marks a
            // string as not yet decoded.
            StringTable.CachedStrings = new string[107];
            byte[] array = new byte[] { 249, 206, 220, 137, 254, 192, 223, 196, 214, 202, 207, 207, 229, 194, 200, 201, 154, 248, 202, 220, 223, 203, 217, 157, 241, 214, 220, 221, 249, 213, 222, 208, 233, 255, 203, 225, 251, 225, 231, 216, 242, 231, 225, 245, 227, 202, 225, 246, 242, 216, 240, 236, 240, 244, 188, 222, 224, 246, 241, 229, 243, 183, 215, 253, 159, 133, 131, 168, 138, 139, 204, 174, 135, 143, 140, 179, 131, 138, 139, 147, 159, 219, 187, 156, 146, 147, 169, 141, 150, 146, 132, 148, 162, 158, 152, 144, 141, 174, 188, 138, 171, 163, 160, 138, 167, 183, 141, 160, 182, 132, 171, 169, 182, 178, 188, 188, 172, 152, 185, 169, 145, 188, 189, 161, 185, 185, 177, 187, 94, 88, 111, 76, 90, 123, 69, 65, 71, 96, 72, 64, 72, 64, 65, 5, 110, 82, 84, 92, 30, 108, 89, 73, 18, 9, 16, 112, 90, 91, 119, 89, 111, 106, 122, 41, 104, 96, 126, 45, 107, 109, 118, 96, 106, 110, 96, 37, 78, 114, 116, 124, 77, 122, 104, 51, 64, 118, 125, 126, 96, 114, 52, 70, 30, 10, 5, 25, 60, 10, 1, 2, 20, 6, 64, 34, 14, 18, 10, 14, 90, 65, 88, 61, 27, 19, 25, 9, 23, 23, 80, 24, 24, 1, 21, 25, 35, 47, 104, 105, 26, 38, 32, 40, 106, 48, 105, 111, 25, 4, 43, 41, 53, 41, 22, 54, 45, 43, 61, 49, 53, 58, 49, 127, 27, 54, 36, 117, 144, 139, 252, 192, 194, 202, 193, 204, 210, 208, 128, 201, 199, 212, 132, 209, 223, 218, 202, 208, 208, 216, 156, 223, 215, 199, 199, 212, 211, 217, 148, 193, 227, 231, 237, 250, 174, 237, 233, 238, 227, 246, 243, 228, 166, 230, 234, 241, 243, 182, 249, 245, 247, 254, 239, 244, 252, 244, 176, 248, 229, 183, 241, 251, 139, 137, 132, 140, 138, 193, 230, 189, 142, 134, 129, 146, 131, 199, 128, 140, 137, 154, 154, 149, 155, 223, 157, 147, 134, 154, 221, 144, 154, 158, 149, 134, 163, 165, 175, 231, 156, 170, 191, 164, 184, 166, 137, 175, 181, 162, 182, 177, 250, 152, 189, 181, 178, 143, 169, 169, 134, 186, 188, 180, 159, 164, 151, 176, 70, 71, 107, 70, 64, 91, 77, 68, 76, 80, 78, 68, 81, 7, 103, 64, 86, 87, 123, 81, 95, 81, 91, 88, 18, 112, 85, 93, 90, 103, 65, 65, 42, 95, 97, 101, 107, 76, 100, 108, 108, 100, 101, 33, 69, 98, 104, 105, 58, 79, 113, 117, 123, 63, 76, 114, 97, 87, 117, 98, 98, 101, 123, 108, 74, 40, 13, 5, 2, 32, 14, 7, 7, 0, 20, 32, 19, 19, 11, 69, 46, 18, 20, 16, 16, 24, 63, 21, 19, 29, 23, 20, 86, 39, 21, 7, 62, 56, 104, 0, 10, 9, 37, 33, 46, 23, 41, 45, 35, 1, 45, 41, 54, 15, 49, 53, 59, 30, 47, 36, 60, 48, 22, 56, 58, 59, 116, 1, 195, 199, 205, 232, 202, 203, 140, 254, 214, 194, 205, 209, 246, 210, 208, 246, 206, 218, 213, 201, 252, 202, 223, 214, 215, 199, 228, 216, 218, 210, 246, 192, 233, 224, 237, 253, 218, 230, 224, 232, 195, 240, 249, 239, 229, 197, 241, 230, 241, 254, 236, 185, 202, 246, 240, 248, 192, 246, 253, 254, 224, 242, 192, 252, 134, 142, 186, 140, 131, 128, 154, 136, 161, 134, 140, 141, 198, 129, 150, 138, 151, 219, 187, 145, 139, 145, 151, 185, 151, 128, 132, 131, 153, 142, 212, 144, 167, 187, 188, 176, 238, 140, 164, 184, 172, 168, 146, 164, 171, 168, 178, 160, 250, 143, 177, 181, 187, 155, 185, 174, 166, 161, 191, 168, 246, 148, 177, 185, 70, 11, 75, 70, 67, 95, 67, 67, 71, 77, 84, 82, 98, 66, 87, 81, 72, 84, 65, 25, 125, 80, 80, 81, 91, 87, 85, 67, 100, 82, 89, 90, 124, 110, 75, 108, 98, 99, 44, 107, 112, 108, 109, 33, 75, 102, 116, 70, 117, 119, 116, 112, 122, 122, 110, 89, 119, 96, 100, 99, 121, 110, 52, 112, 7, 27, 28, 16, 78, 34, 13, 29, 33, 12, 12, 13, 15, 3, 1, 23, 40, 30, 31, 16, 13, 11, 25, 15, 49, 28, 29, 1, 26, 18, 0, 16, 5, 41, 34, 44, 45, 59, 25, 35, 38, 44, 1, 52, 50, 40, 16, 44, 54, 50, 54, 62, 12, 58, 49, 50, 36, 54, 2, 52, 53, 35, 53, 59, 205, 199, 205, 253, 199, 195, 201, 255, 199, 206, 207, 215, 195, 245, 193, 198, 206, 218, 214, 222, 210, 218, 232, 212, 222, 214, 241, 194, 207, 217, 215, 240, 248, 234, 251, 236, 174, 219, 229, 225, 231, 209, 229, 236, 233, 241, 225, 199, 239, 248, 243, 252, 234, 203, 245, 241, 247, 193, 245, 252, 249, 225, 241, 181, 168, 158, 139, 130, 139, 155, 204, 185, 139, 143, 133, 162, 137, 139, 139, 151, 184, 137, 141, 138, 150, 188, 147, 145, 157, 129, 208, 179, 132, 130, 135, 157, 137, 164, 164, 166, 188, 141, 190, 184, 177, 171, 146, 164, 165, 179, 165, 171, 189, 183, 189, 152, 178, 179, 159, 177, 183, 178, 162, 144, 186, 187, 244, 150, 70, 78, 73, 91, 123, 95, 72, 76, 86, 70, 0, 96, 83, 83, 75, 113, 83, 87, 93, 74, 115, 94, 76, 19, 103, 67, 84, 80, 66, 82, 119, 90, 102, 103, 97, 109, 107, 125, 89, 125, 102, 98, 116, 100, 38, 68, 107, 105, 118, 114, 124, 124, 108, 74, 108, 121, 115, 103, 117, 92, 119, 103, 87, 122, 6, 7, 1, 13, 11, 29, 63, 8, 22, 67, 45, 0, 18, 2, 22, 12, 27, 23, 45, 9, 26, 30, 8, 24, 82, 48, 24, 4, 24, 28, 57, 20, 58, 107, 11, 38, 62, 54, 30, 40, 47, 44, 54, 36, 102, 4, 43, 40, 42, 52, 54, 60, 48, 43, 8, 52, 62, 54, 19, 62, 58, 59, 61, 49, 207, 217, 134, 238, 203, 219, 252, 194, 206, 218, 199, 206, 200, 212, 224, 202, 249, 215, 209, 201, 238, 208, 208, 196, 213, 220, 222, 194, 245, 219, 221, 197, 250, 238, 250, 167, 207, 235, 232, 221, 227, 247, 232, 242, 197, 235, 237, 245, 234, 254, 234, 183, 219, 231, 249, 254, 231, 231, 245, 220, 247, 231, 215, 250, 134, 135, 129, 141, 139, 157, 194, 184, 146, 135, 129, 149, 131, 160, 129, 145, 170, 148, 148, 128, 153, 144, 146, 142, 130, 146, 132, 153, 181, 152, 129, 155, 190, 235, 245, 233, 254, 156, 169, 185, 146, 162, 180, 169, 181, 132, 182, 160, 187, 175, 189, 249, 147, 190, 172, 253, 145, 188, 188, 189, 191, 179, 177, 167, 110, 78, 91, 93, 92, 64, 85, 126, 87, 65, 99, 78, 75, 87, 75, 75, 95, 85, 76, 74, 115, 94, 76, 126, 93, 95, 92, 88, 82, 82, 70, 27, 78, 110, 123, 125, 124, 96, 117, 73, 103, 112, 116, 115, 105, 126, 36, 72, 123, 107, 91, 118, 114, 115, 117, 121, 119, 97, 56, 61, 54, 62, 87, 116, 4, 76, 28, 73, 15, 11, 8, 77, 22, 11, 5, 65, 37, 8, 9, 21, 21, 21, 29, 23, 10, 95, 26, 18, 0, 83, 35, 30, 4, 3, 29, 27, 45, 7, 41, 48, 43, 61, 108, 14, 45, 46, 48, 46, 40, 34, 42, 49, 122, 58, 52, 43, 59, 62, 56, 36, 114, 54, 40, 56, 37, 35, 39, 116, 254, 194, 196, 204, 237, 192, 192, 193, 203, 199, 197, 211, 228, 198, 215, 192, 148, 238, 200, 221, 223, 203, 217, 254, 221, 223, 220, 216, 210, 210, 198, 244, 238, 239, 203, 230, 226, 227, 229, 233, 231, 241, 178, 197, 211, 247, 224, 228, 238, 254, 184, 218, 241, 243, 240, 244, 246, 246, 226, 177, 198, 246, 230, 244, 135, 142, 156, 140, 156, 156, 185, 157, 134, 130, 148, 132, 165, 136, 136, 137, 147, 159, 157, 139, 174, 141, 147, 141, 151, 129, 132, 136, 165, 146, 128, 213, 158, 162, 164, 172, 141, 160, 160, 161, 171, 167, 165, 179, 135, 163, 160, 229, 153, 180, 181, 169, 177, 177, 185, 179, 166, 157, 191, 162, 162, 182, 184, 178, 67, 74, 124, 91, 71, 78, 64, 99, 77, 80, 84, 64, 74, 64, 77, 68, 8, 27, 108, 75, 87, 94, 80, 21, 126, 90, 93, 88, 66, 30, 125, 91, 42, 127, 96, 108, 46, 123, 126, 100, 99, 111, 32, 119, 99, 117, 119, 108, 117, 117, 52, 57, 103, 112, 105, 61, 113, 114, 126, 49, 102, 123, 117, 108, 74, 13, 7, 27, 78, 93, 76, 0, 11, 13, 21, 21, 3, 20, 68, 4, 28, 15, 29, 11, 94, 12, 8, 28, 0, 7, 25, 31, 17, 87, 1, 5, 106, 63, 32, 44, 110, 46, 60, 61, 46, 42, 35, 32, 50, 46, 43, 43, 116, 21, 55, 42, 42, 62, 48, 58, 59, 50, 98, 113, 2, 37, 61, 52, 198, 200, 218, 204, 207, 219, 201, 235, 215, 205, 195, 236, 199, 223, 132, 246, 211, 193, 221, 153, 211, 202, 207, 201, 146, 209, 213, 145, 209, 197, 209, 212, 254, 238, 250, 169, 250, 231, 237, 224, 236, 163, 176, 236, 231, 255, 215, 236, 224, 254, 204, 235, 231, 246, 242, 250, 178, 231, 255, 177, 228, 242, 248, 240, 139, 152, 141, 201, 143, 129, 204, 130, 128, 137, 133, 130, 146, 199, 144, 141, 155, 143, 216, 145, 159, 140, 220, 156, 158, 129, 149, 144, 146, 142, 212, 151, 175, 174, 166, 233, 188, 170, 160, 168, 163, 176, 165, 165, 230, 179, 171, 229, 174, 179, 189, 249, 174, 176, 179, 177, 252, 134, 160, 181, 183, 163, 177, 144, 78, 76, 77, 96, 64, 91, 67, 108, 103, 111, 26, 1, 79, 73, 82, 68, 86, 82, 92, 25, 93, 94, 80, 81, 73, 3, 77, 17, 12, 23, 79, 4, 48, 69, 56, 116, 46, 108, 105, 97, 110, 112, 32, 110, 115, 115, 36, 106, 124, 59, 99, 43, 36, 81, 44, 96, 50, 112, 117, 125, 122, 100, 52, 124, 25, 5, 79, 29, 78, 28, 25, 15, 1, 15, 1, 18, 21, 71, 11, 3, 90, 47, 17, 21, 27, 60, 19, 16, 2, 28, 30, 20, 24, 3, 90, 52, 46, 47, 104, 29, 39, 35, 41, 109, 120, 99, 20, 40, 42, 34, 23, 32, 46, 123, 60, 60, 50, 58, 40, 56, 54, 125, 0, 35, 57, 52, 49, 38, 217, 226, 198, 221, 203, 221, 223, 200, 193, 215, 201, 206, 200, 212, 132, 192, 200, 201, 215, 203, 250, 208, 241, 220, 202, 218, 221, 208, 150, 210, 198, 199, 229, 249, 160, 255, 235, 253, 248, 232, 250, 208, 244, 224, 244, 243, 205, 235, 254, 254, 224, 185, 163, 191, 231, 173, 239, 191, 176, 231, 243, 229, 224, 240, 146, 168, 135, 156, 128, 155, 204, 208, 194, 152, 209, 156, 202, 199, 141, 139, 158, 158, 128, 170, 138, 158, 142, 137, 187, 157, 148, 148, 142, 215, 201, 213, 177, 249, 181, 229, 238, 166, 162, 169, 167, 187, 131, 174, 179, 169, 176, 229, 231, 251, 163, 234, 163, 246 };
            // The field is given the same array reference before the loop runs, so the in-place
            // changes below land in EncodedData too and the field ends up holding the unmasked
            // bytes.
            StringTable.EncodedData = array;
            // Every byte is visited; there is no separate length table, so the spans used by the
            // accessors must lie inside this array.
            for (int i = 0; i < array.Length; i++)
            {
                // Each byte is XORed with the low 8 bits of its own position and with 170. XOR
                // undoes itself, so the same mask turns stored bytes into plain ones and plain
                // ones back into stored ones. The cast wraps, so position 300 uses 44, the same as
                // position 44, and the mask repeats every 256 bytes. Running the loop a second
                // time would mask the bytes again; the static constructor runs it only once.
                array[i] = (byte)(array[i] ^ (byte)i ^ 170);
            }
        }

        /// <summary>
        /// Decodes count bytes starting at offset as UTF-8, stores the result in slot index and
        /// returns it. count is a byte count, not a character count: a character that takes two
        /// bytes in UTF-8 makes the string one character shorter than count. Encoding.UTF8 replaces
        /// invalid byte sequences with U+FFFD instead of throwing. A span that runs past the end of
        /// the array makes GetString throw ArgumentOutOfRangeException before anything is stored,
        /// so the slot stays null and the next call tries again.
        /// </summary>
        private static string CacheString(int index, int offset, int count)
        {
            string @string = Encoding.UTF8.GetString(StringTable.EncodedData, offset, count);
            // There is no lock. Two threads that find the same slot empty each decode the same
            // bytes, and the later write replaces the earlier one with an equal string, so both
            // callers get the same text.
            StringTable.CachedStrings[index] = @string;
            return @string;
        }

        public static string GetString0()
        {
            // The ?? returns the cached string whenever the slot is non-null. On the first call it
            // decodes bytes 0 through 11 (offset 0, count 12).
            return StringTable.CachedStrings[0] ?? StringTable.CacheString(0, 0, 12);
        }

        public static string GetString1()
        {
            // Offset 12 is where GetString0's 12 bytes end, so this span covers bytes 12 through
            // 16.
            return StringTable.CachedStrings[1] ?? StringTable.CacheString(1, 12, 5);
        }

        public static string GetString2()
        {
            // Offset 12 + 5 = 17 follows GetString1's span, and with count 17 this span ends
            // before byte 34.
            return StringTable.CachedStrings[2] ?? StringTable.CacheString(2, 17, 17);
        }

        public static string GetString3()
        {
            // Covers bytes 34 through 38; 34 is GetString2's offset of 17 plus its count of 17.
            return StringTable.CachedStrings[3] ?? StringTable.CacheString(3, 34, 5);
        }

        public static string GetString4()
        {
            // Starts at 39 = 34 + 5 and covers 10 bytes, up to byte 48.
            return StringTable.CachedStrings[4] ?? StringTable.CacheString(4, 39, 10);
        }

        public static string GetString5()
        {
            return StringTable.CachedStrings[5] ?? StringTable.CacheString(5, 49, 6);
        }

        public static string GetString6()
        {
            // Offset 55 = 49 + 6 follows GetString5's span; 12 bytes take it up to byte 66.
            return StringTable.CachedStrings[6] ?? StringTable.CacheString(6, 55, 12);
        }

        public static string GetString7()
        {
            return StringTable.CachedStrings[7] ?? StringTable.CacheString(7, 67, 8);
        }

        public static string GetString8()
        {
            return StringTable.CachedStrings[8] ?? StringTable.CacheString(8, 75, 11);
        }

        public static string GetString9()
        {
            return StringTable.CachedStrings[9] ?? StringTable.CacheString(9, 86, 10);
        }

        public static string GetString10()
        {
            return StringTable.CachedStrings[10] ?? StringTable.CacheString(10, 96, 7);
        }

        public static string GetString11()
        {
            // Covers bytes 103 through 116. If GetString10's count of 7 changed, this offset of
            // 103 = 96 + 7 would have to change with it.
            return StringTable.CachedStrings[11] ?? StringTable.CacheString(11, 103, 14);
        }

        public static string GetString12()
        {
            return StringTable.CachedStrings[12] ?? StringTable.CacheString(12, 117, 13);
        }

        public static string GetString13()
        {
            return StringTable.CachedStrings[13] ?? StringTable.CacheString(13, 130, 7);
        }

        public static string GetString14()
        {
            return StringTable.CachedStrings[14] ?? StringTable.CacheString(14, 137, 15);
        }

        public static string GetString15()
        {
            // The longest span so far, 32 bytes from 152 through 183; GetString16 starts at 184 =
            // 152 + 32.
            return StringTable.CachedStrings[15] ?? StringTable.CacheString(15, 152, 32);
        }

        public static string GetString16()
        {
            return StringTable.CachedStrings[16] ?? StringTable.CacheString(16, 184, 12);
        }

        public static string GetString17()
        {
            return StringTable.CachedStrings[17] ?? StringTable.CacheString(17, 196, 12);
        }

        public static string GetString18()
        {
            // Offset 208 = 196 + 12 follows GetString17; 19 bytes take it up to byte 226.
            return StringTable.CachedStrings[18] ?? StringTable.CacheString(18, 208, 19);
        }

        public static string GetString19()
        {
            return StringTable.CachedStrings[19] ?? StringTable.CacheString(19, 227, 9);
        }

        public static string GetString20()
        {
            return StringTable.CachedStrings[20] ?? StringTable.CacheString(20, 236, 6);
        }

        public static string GetString21()
        {
            // A 114-byte span from 242 through 355. Its start of 242 = 236 + 6 lies below 256, so
            // part of it was unmasked with position values that wrap back to 0 at byte 256.
            return StringTable.CachedStrings[21] ?? StringTable.CacheString(21, 242, 114);
        }

        public static string GetString22()
        {
            // Starts at 356 = 242 + 114, directly after the long span of GetString21.
            return StringTable.CachedStrings[22] ?? StringTable.CacheString(22, 356, 6);
        }

        public static string GetString23()
        {
            return StringTable.CachedStrings[23] ?? StringTable.CacheString(23, 362, 11);
        }

        public static string GetString24()
        {
            return StringTable.CachedStrings[24] ?? StringTable.CacheString(24, 373, 7);
        }

        public static string GetString25()
        {
            return StringTable.CachedStrings[25] ?? StringTable.CacheString(25, 380, 14);
        }

        public static string GetString26()
        {
            return StringTable.CachedStrings[26] ?? StringTable.CacheString(26, 394, 8);
        }

        public static string GetString27()
        {
            return StringTable.CachedStrings[27] ?? StringTable.CacheString(27, 402, 11);
        }

        public static string GetString28()
        {
            return StringTable.CachedStrings[28] ?? StringTable.CacheString(28, 413, 8);
        }

        public static string GetString29()
        {
            // Covers 20 bytes from 421 through 440; 421 = 413 + 8 closes up to GetString28's span.
            return StringTable.CachedStrings[29] ?? StringTable.CacheString(29, 421, 20);
        }

        public static string GetString30()
        {
            return StringTable.CachedStrings[30] ?? StringTable.CacheString(30, 441, 18);
        }

        public static string GetString31()
        {
            return StringTable.CachedStrings[31] ?? StringTable.CacheString(31, 459, 11);
        }

        public static string GetString32()
        {
            return StringTable.CachedStrings[32] ?? StringTable.CacheString(32, 470, 15);
        }

        public static string GetString33()
        {
            return StringTable.CachedStrings[33] ?? StringTable.CacheString(33, 485, 8);
        }

        public static string GetString34()
        {
            return StringTable.CachedStrings[34] ?? StringTable.CacheString(34, 493, 13);
        }

        public static string GetString35()
        {
            return StringTable.CachedStrings[35] ?? StringTable.CacheString(35, 506, 9);
        }

        public static string GetString36()
        {
            return StringTable.CachedStrings[36] ?? StringTable.CacheString(36, 515, 9);
        }

        public static string GetString37()
        {
            return StringTable.CachedStrings[37] ?? StringTable.CacheString(37, 524, 8);
        }

        public static string GetString38()
        {
            return StringTable.CachedStrings[38] ?? StringTable.CacheString(38, 532, 10);
        }

        public static string GetString39()
        {
            return StringTable.CachedStrings[39] ?? StringTable.CacheString(39, 542, 15);
        }

        public static string GetString40()
        {
            return StringTable.CachedStrings[40] ?? StringTable.CacheString(40, 557, 11);
        }

        public static string GetString41()
        {
            return StringTable.CachedStrings[41] ?? StringTable.CacheString(41, 568, 10);
        }

        public static string GetString42()
        {
            // Offset 578 = 568 + 10 follows GetString41; 21 bytes run to 598.
            return StringTable.CachedStrings[42] ?? StringTable.CacheString(42, 578, 21);
        }

        public static string GetString43()
        {
            return StringTable.CachedStrings[43] ?? StringTable.CacheString(43, 599, 19);
        }

        public static string GetString44()
        {
            return StringTable.CachedStrings[44] ?? StringTable.CacheString(44, 618, 11);
        }

        public static string GetString45()
        {
            return StringTable.CachedStrings[45] ?? StringTable.CacheString(45, 629, 23);
        }

        public static string GetString46()
        {
            return StringTable.CachedStrings[46] ?? StringTable.CacheString(46, 652, 16);
        }

        public static string GetString47()
        {
            // Covers 27 bytes, 668 through 694; GetString48 then starts at 695.
            return StringTable.CachedStrings[47] ?? StringTable.CacheString(47, 668, 27);
        }

        public static string GetString48()
        {
            return StringTable.CachedStrings[48] ?? StringTable.CacheString(48, 695, 25);
        }

        public static string GetString49()
        {
            return StringTable.CachedStrings[49] ?? StringTable.CacheString(49, 720, 26);
        }

        public static string GetString50()
        {
            return StringTable.CachedStrings[50] ?? StringTable.CacheString(50, 746, 10);
        }

        public static string GetString51()
        {
            return StringTable.CachedStrings[51] ?? StringTable.CacheString(51, 756, 19);
        }

        public static string GetString52()
        {
            // Offset 775 = 756 + 19 follows GetString51; 24 bytes end at 798.
            return StringTable.CachedStrings[52] ?? StringTable.CacheString(52, 775, 24);
        }

        public static string GetString53()
        {
            return StringTable.CachedStrings[53] ?? StringTable.CacheString(53, 799, 10);
        }

        public static string GetString54()
        {
            return StringTable.CachedStrings[54] ?? StringTable.CacheString(54, 809, 16);
        }

        public static string GetString55()
        {
            return StringTable.CachedStrings[55] ?? StringTable.CacheString(55, 825, 18);
        }

        public static string GetString56()
        {
            return StringTable.CachedStrings[56] ?? StringTable.CacheString(56, 843, 10);
        }

        public static string GetString57()
        {
            return StringTable.CachedStrings[57] ?? StringTable.CacheString(57, 853, 11);
        }

        public static string GetString58()
        {
            return StringTable.CachedStrings[58] ?? StringTable.CacheString(58, 864, 19);
        }

        public static string GetString59()
        {
            return StringTable.CachedStrings[59] ?? StringTable.CacheString(59, 883, 8);
        }

        public static string GetString60()
        {
            return StringTable.CachedStrings[60] ?? StringTable.CacheString(60, 891, 9);
        }

        public static string GetString61()
        {
            // Starts at 900 = 891 + 9 and covers 16 bytes, up to 915.
            return StringTable.CachedStrings[61] ?? StringTable.CacheString(61, 900, 16);
        }

        public static string GetString62()
        {
            return StringTable.CachedStrings[62] ?? StringTable.CacheString(62, 916, 18);
        }

        public static string GetString63()
        {
            return StringTable.CachedStrings[63] ?? StringTable.CacheString(63, 934, 15);
        }

        public static string GetString64()
        {
            return StringTable.CachedStrings[64] ?? StringTable.CacheString(64, 949, 17);
        }

        public static string GetString65()
        {
            return StringTable.CachedStrings[65] ?? StringTable.CacheString(65, 966, 12);
        }

        public static string GetString66()
        {
            return StringTable.CachedStrings[66] ?? StringTable.CacheString(66, 978, 12);
        }

        public static string GetString67()
        {
            return StringTable.CachedStrings[67] ?? StringTable.CacheString(67, 990, 8);
        }

        public static string GetString68()
        {
            return StringTable.CachedStrings[68] ?? StringTable.CacheString(68, 998, 16);
        }

        public static string GetString69()
        {
            // Covers 24 bytes from 1014 = 998 + 16 through 1037.
            return StringTable.CachedStrings[69] ?? StringTable.CacheString(69, 1014, 24);
        }

        public static string GetString70()
        {
            return StringTable.CachedStrings[70] ?? StringTable.CacheString(70, 1038, 14);
        }

        public static string GetString71()
        {
            return StringTable.CachedStrings[71] ?? StringTable.CacheString(71, 1052, 16);
        }

        public static string GetString72()
        {
            return StringTable.CachedStrings[72] ?? StringTable.CacheString(72, 1068, 15);
        }

        public static string GetString73()
        {
            return StringTable.CachedStrings[73] ?? StringTable.CacheString(73, 1083, 18);
        }

        public static string GetString74()
        {
            return StringTable.CachedStrings[74] ?? StringTable.CacheString(74, 1101, 11);
        }

        public static string GetString75()
        {
            return StringTable.CachedStrings[75] ?? StringTable.CacheString(75, 1112, 13);
        }

        public static string GetString76()
        {
            return StringTable.CachedStrings[76] ?? StringTable.CacheString(76, 1125, 8);
        }

        public static string GetString77()
        {
            return StringTable.CachedStrings[77] ?? StringTable.CacheString(77, 1133, 19);
        }

        public static string GetString78()
        {
            // Starts at 1152 = 1133 + 19 and runs 20 bytes, to 1171.
            return StringTable.CachedStrings[78] ?? StringTable.CacheString(78, 1152, 20);
        }

        public static string GetString79()
        {
            return StringTable.CachedStrings[79] ?? StringTable.CacheString(79, 1172, 19);
        }

        public static string GetString80()
        {
            return StringTable.CachedStrings[80] ?? StringTable.CacheString(80, 1191, 19);
        }

        public static string GetString81()
        {
            // A single-byte span at 1210 = 1191 + 19; if that byte were the lead byte of a
            // multi-byte UTF-8 sequence, the decoded string would be U+FFFD.
            return StringTable.CachedStrings[81] ?? StringTable.CacheString(81, 1210, 1);
        }

        public static string GetString82()
        {
            // Two bytes, 1211 and 1212; they may decode to one or two characters, depending on the
            // bytes.
            return StringTable.CachedStrings[82] ?? StringTable.CacheString(82, 1211, 2);
        }

        public static string GetString83()
        {
            // One byte at 1213, directly after GetString82's two bytes at 1211 and 1212.
            return StringTable.CachedStrings[83] ?? StringTable.CacheString(83, 1213, 1);
        }

        public static string GetString84()
        {
            // A 66-byte span from 1214 = 1213 + 1 through 1279; GetString85 starts at 1280.
            return StringTable.CachedStrings[84] ?? StringTable.CacheString(84, 1214, 66);
        }

        public static string GetString85()
        {
            // Starts at 1280 = 5 × 256, so the mask applied to its first byte used position value
            // 0 again.
            return StringTable.CachedStrings[85] ?? StringTable.CacheString(85, 1280, 31);
        }

        public static string GetString86()
        {
            return StringTable.CachedStrings[86] ?? StringTable.CacheString(86, 1311, 13);
        }

        public static string GetString87()
        {
            return StringTable.CachedStrings[87] ?? StringTable.CacheString(87, 1324, 26);
        }

        public static string GetString88()
        {
            return StringTable.CachedStrings[88] ?? StringTable.CacheString(88, 1350, 22);
        }

        public static string GetString89()
        {
            return StringTable.CachedStrings[89] ?? StringTable.CacheString(89, 1372, 16);
        }

        public static string GetString90()
        {
            return StringTable.CachedStrings[90] ?? StringTable.CacheString(90, 1388, 13);
        }

        public static string GetString91()
        {
            return StringTable.CachedStrings[91] ?? StringTable.CacheString(91, 1401, 14);
        }

        public static string GetString92()
        {
            return StringTable.CachedStrings[92] ?? StringTable.CacheString(92, 1415, 23);
        }

        public static string GetString93()
        {
            // An 83-byte span from 1438 = 1415 + 23 through 1520.
            return StringTable.CachedStrings[93] ?? StringTable.CacheString(93, 1438, 83);
        }

        public static string GetString94()
        {
            return StringTable.CachedStrings[94] ?? StringTable.CacheString(94, 1521, 16);
        }

        public static string GetString95()
        {
            return StringTable.CachedStrings[95] ?? StringTable.CacheString(95, 1537, 10);
        }

        public static string GetString96()
        {
            return StringTable.CachedStrings[96] ?? StringTable.CacheString(96, 1547, 32);
        }

        public static string GetString97()
        {
            return StringTable.CachedStrings[97] ?? StringTable.CacheString(97, 1579, 7);
        }

        public static string GetString98()
        {
            // Covers 71 bytes from 1586 = 1579 + 7 through 1656.
            return StringTable.CachedStrings[98] ?? StringTable.CacheString(98, 1586, 71);
        }

        public static string GetString99()
        {
            return StringTable.CachedStrings[99] ?? StringTable.CacheString(99, 1657, 31);
        }

        public static string GetString100()
        {
            // Offset 1688 = 1657 + 31 follows GetString99; 38 bytes take it to 1725.
            return StringTable.CachedStrings[100] ?? StringTable.CacheString(100, 1688, 38);
        }

        public static string GetString101()
        {
            return StringTable.CachedStrings[101] ?? StringTable.CacheString(101, 1726, 33);
        }

        public static string GetString102()
        {
            return StringTable.CachedStrings[102] ?? StringTable.CacheString(102, 1759, 8);
        }

        public static string GetString103()
        {
            return StringTable.CachedStrings[103] ?? StringTable.CacheString(103, 1767, 19);
        }

        public static string GetString104()
        {
            // Starts at 1786 = 1767 + 19 and covers 26 bytes, up to 1811.
            return StringTable.CachedStrings[104] ?? StringTable.CacheString(104, 1786, 26);
        }

        public static string GetString105()
        {
            return StringTable.CachedStrings[105] ?? StringTable.CacheString(105, 1812, 14);
        }

        public static string GetString106()
        {
            // The last span, 84 bytes from 1826 = 1812 + 14 through 1909; slot 106 is the highest
            // index the 107-element array allows.
            return StringTable.CachedStrings[106] ?? StringTable.CacheString(106, 1826, 84);
        }

        /// <summary>
        /// After the static constructor finishes, this holds unmasked UTF-8 bytes. The accessors'
        /// spans cover positions 0 through 1909 with no gaps and no overlaps.
        /// </summary>
        internal static byte[] EncodedData;

        /// <summary>
        /// Slot N caches the result of GetStringN; a null entry makes the next call decode the
        /// bytes again.
        /// </summary>
        internal static string[] CachedStrings;
    }
}
