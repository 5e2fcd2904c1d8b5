/*
 * Holds a table of sixteen UTF-8 strings stored as masked bytes. The static constructor unmasks
 * the whole byte array once, in place. Each GetStringN then returns its cached string, or decodes
 * its own byte slice on first use and caches it. The slices sit end to end: each offset is the
 * previous offset plus its count, so the table runs from 0 to byte 273.
 */
using System.Text;
namespace Resources {
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]internal class Strings {
    /// <summary>
    /// After the static constructor finishes, this array holds plain UTF-8 bytes rather than masked
    /// ones.
    /// </summary>
    internal static byte[] EncodedData;
    internal static string[] StringCache;
    static Strings() {
      // The 16 slots match GetString0 through GetString15 and are indexed by the first argument
      // passed to Decode.
      StringCache = new string[16];
      EncodedData = new byte[] {196, 196, 136, 218, 215, 193, 207, 141, 198, 194, 212, 192, 134, 207, 197, 203, 222, 215, 221, 203, 158, 217, 211, 200, 220, 215, 145, 202, 134, 202, 148, 209, 235, 255, 233, 169, 230, 238, 226, 233, 238, 230, 242, 161, 224, 232, 241, 235, 254, 186, 236, 224, 238, 250, 188, 230, 162, 238, 176, 249, 247, 228, 180, 251, 133, 203, 147, 216, 147, 207, 129, 136, 150, 139, 143, 133, 220, 194, 163, 167, 200, 200, 201, 203, 142, 155, 154, 21, 76, 96, 21, 116, 83, 18, 123, 119, 44, 94, 120, 45, 118, 66, 41, 93, 74, 37, 115, 84, 41, 123, 94, 160, 168, 169, 183, 171, 54, 98, 112, 59, 95, 113, 54, 71, 81, 51, 111, 99, 207, 151, 170, 204, 150, 151, 195, 145, 184, 70, 82, 83, 73, 85, 25, 108, 110, 66, 72, 92, 120, 86, 82, 89, 87, 65, 93, 80, 78, 104, 87, 90, 100, 104, 125, 123, 124, 106, 98, 121, 93, 102, 118, 100, 104, 115, 73, 86, 93, 33, 99, 41, 99, 114, 125, 101, 77, 112, 127, 127, 117, 98, 102, 103, 15, 5, 28, 54, 10, 14, 24, 12, 17, 26, 14, 2, 57, 21, 20, 6, 30, 26, 12, 24, 13, 6, 18, 30, 45, 1, 0, 18, 41, 6, 1, 16, 63, 46, 37, 40, 54, 16, 47, 34, 44, 32, 53, 51, 52, 34, 42, 49, 5, 63, 57, 45, 63, 44, 37, 51, 49, 12, 32, 36, 37, 63, 48, 52, 222, 202, 219, 208, 192, 204, 243, 221, 215, 208, 200, 254, 215, 210, 193, 208, 223};
      for (int i = 0; i < EncodedData.Length; i++) {
        // The mask depends on each byte's position as well as the constant 170, so reordering or
        // inserting bytes changes every later decoded value.
        EncodedData[i] = (byte)(EncodedData[i] ^ i ^ 170);
      }
    }
    public static string GetString0() {
      // A null slot triggers Decode, which fills it; later calls return the cached string without
      // decoding again.
      return StringCache[0] ?? Decode(0, 0, 27);
    }
    public static string GetString1() {
      return StringCache[1] ?? Decode(1, 27, 23);
    }
    public static string GetString2() {
      return StringCache[2] ?? Decode(2, 50, 26);
    }
    public static string GetString3() {
      return StringCache[3] ?? Decode(3, 76, 1);
    }
    public static string GetString4() {
      return StringCache[4] ?? Decode(4, 77, 1);
    }
    public static string GetString5() {
      return StringCache[5] ?? Decode(5, 78, 6);
    }
    public static string GetString6() {
      return StringCache[6] ?? Decode(6, 84, 3);
    }
    public static string GetString7() {
      return StringCache[7] ?? Decode(7, 87, 29);
    }
    public static string GetString8() {
      return StringCache[8] ?? Decode(8, 116, 27);
    }
    public static string GetString9() {
      // Takes 11 bytes starting at offset 143, which covers bytes 143 to 153, and GetString10
      // starts right after at 154.
      return StringCache[9] ?? Decode(9, 143, 11);
    }
    public static string GetString10() {
      return StringCache[10] ?? Decode(10, 154, 20);
    }
    public static string GetString11() {
      return StringCache[11] ?? Decode(11, 174, 7);
    }
    public static string GetString12() {
      return StringCache[12] ?? Decode(12, 181, 27);
    }
    public static string GetString13() {
      return StringCache[13] ?? Decode(13, 208, 18);
    }
    public static string GetString14() {
      return StringCache[14] ?? Decode(14, 226, 28);
    }
    public static string GetString15() {
      return StringCache[15] ?? Decode(15, 254, 19);
    }
    /// <summary>
    /// The count is in bytes, not characters, so a string containing multibyte characters is
    /// shorter than its count.
    /// </summary>
    private static string Decode(int index, int offset, int count) {
      string s = Encoding.UTF8.GetString(EncodedData, offset, count);
      StringCache[index] = s;
      return s;
    }
  }
}
