using System.Text;

namespace Resources {
    /// <summary>
    /// 后台资源
    /// </summary>
    class TextTable {

        #region 私有成员变量
        /// <summary>
        /// 加密字节组
        /// </summary>
        internal static byte[] encodedData = new byte[] {
            226, 252, 255, 225, 237, 218, 216, 211, 141, 228, 229, 245, 246, 232, 247, 241,
            219, 203, 200, 213, 215, 220, 221, 201, 219, 220, 222, 158, 206, 154, 195, 194,
            253, 166, 238, 230, 252, 226, 161, 248, 240, 239, 229, 239, 229, 232, 224, 224,
            254, 189, 225, 224, 231, 230, 209, 208, 246, 247, 216, 217, 251, 250, 231, 230,
            158, 214, 206, 132, 211, 180, 200, 142, 141, 141, 150, 132, 148, 147, 192, 184,
            187, 151, 145, 160, 139, 145, 143, 146, 135, 129, 152, 148, 151, 147, 130, 156,
            184, 191, 189, 168, 162, 253, 244, 253, 242, 242, 245, 240, 255, 247, 252, 244,
            238, 234, 235, 235, 236, 238, 233, 236, 234, 253, 226, 231, 231, 226, 229, 224,
            27, 26, 24, 17, 30, 29, 28, 29, 19, 26, 16, 25, 23, 19, 21, 22,
            85, 82, 12, 14, 14, 11, 13, 10, 3, 11, 0, 9, 7, 3, 5, 6,
            111, 101, 37, 92, 93, 47, 234, 145, 168, 229, 137, 191, 227, 143, 180, 226,
            129, 163, 253, 163, 138, 248, 134, 153, 250, 174, 188, 247, 155, 181, 242, 156,
            195, 142, 217, 252, 10, 0, 30, 25, 4, 12, 4, 21, 30, 11, 7, 22,
            12, 20, 28, 26, 14, 15, 19, 25, 2, 3, 31, 151, 250, 240, 145, 219,
            208, 163, 238, 200, 171, 193, 199, 170, 254, 234, 167, 219, 194, 161, 210, 194,
            190, 224, 238, 99, 126, 127, 184, 229, 223, 182, 253, 201, 179, 203, 252, 116,
            158, 155, 153, 156, 158, 155, 157, 158, 71, 12, 38, 70, 6, 38, 151, 149,
            136, 136, 137, 140, 143, 139, 141, 138, 131, 138, 130, 135, 135, 143, 135, 132,
            186, 179, 186, 186, 190, 187, 188, 190, 177, 178, 177, 181, 183, 176, 181, 183,
            170, 171, 169, 160, 219, 231, 236, 242, 224, 231, 209, 226, 208, 254, 236, 240,
            142, 173, 135, 155, 131, 142, 152, 9, 93, 126, 5, 76, 126, 1, 108, 117,
            31, 113, 103, 216, 202, 203, 204, 205, 192, 194, 192, 197, 196, 193, 197, 205,
            153, 170, 190, 172, 143, 188, 40, 114, 95, 38, 109, 89, 32, 79, 84, 32,
            80, 68, 249, 237, 230, 238, 232, 236, 229, 226, 224, 225, 231, 230, 224, 228,
            30, 26, 24, 24, 22, 30, 30, 30, 22, 22, 22, 21, 23, 22, 19, 21,
            14, 10, 0, 9, 10, 14, 15, 12, 11, 3, 0, 0, 15, 7, 12, 4,
            62, 58, 59, 56, 54, 53, 54, 60, 48, 48, 52, 52, 48, 54, 49, 52,
            47, 42, 33, 43, 45, 46, 41, 45, 33, 35, 37, 35, 47, 38, 32, 37,
            88, 89, 88, 88, 92, 95, 88, 92, 81, 82, 89, 80, 94
        };

        /// <summary>
        /// 解码后的文本缓存
        /// </summary>
        internal static string[] cache = new string[51];

        /// <summary>
        /// 根据索引获取字符 
        /// </summary>
        /// <param name="resourceIndex"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static string GetString(int resourceIndex, int index, int count) {

            string value = System.Text.Encoding.UTF8.GetString(encodedData, index, count);
            cache[resourceIndex] = value;
            return value;
        }
 
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static TextTable() {
            for (int o = 0; o < encodedData.Length; o++) {
                encodedData[o] ^= (byte)(o ^ 0xAA);
            }
        }

        #endregion

        #region 后台资源成员
        
        public static string Text00() { return cache[0] ?? GetString(0, 0, 2); }

        public static string Text01() { return cache[1] ?? GetString(1, 2, 1); }

        public static string Text02() { return cache[2] ?? GetString(2, 3, 1); }

        public static string Text03() { return cache[3] ?? GetString(3, 4, 3); }

        public static string Text04() { return cache[4] ?? GetString(4, 7, 1); }

        public static string Text05() { return cache[5] ?? GetString(5, 8, 1); }

        public static string Text06() { return cache[6] ?? GetString(6, 9, 3); }

        public static string Text07() { return cache[7] ?? GetString(7, 12, 4); }

        public static string Text08() { return cache[8] ?? GetString(8, 16, 33); }

        public static string Text09() { return cache[9] ?? GetString(9, 49, 1); }

        public static string Text10() { return cache[10] ?? GetString(10, 50, 14); }

        public static string Text11() { return cache[11] ?? GetString(11, 64, 2); }

        public static string Text12() { return cache[12] ?? GetString(12, 66, 3); }

        public static string Text13() { return cache[13] ?? GetString(13, 69, 11); }

        public static string Text14() { return cache[14] ?? GetString(14, 80, 6); }

        public static string Text15() { return cache[15] ?? GetString(15, 86, 8); }

        public static string Text16() { return cache[16] ?? GetString(16, 94, 7); }

        public static string Text17() { return cache[17] ?? GetString(17, 101, 14); }

        public static string Text18() { return cache[18] ?? GetString(18, 115, 6); }

        public static string Text19() { return cache[19] ?? GetString(19, 121, 1); }

        public static string Text20() { return cache[20] ?? GetString(20, 122, 22); }

        public static string Text21() { return cache[21] ?? GetString(21, 144, 2); }

        public static string Text22() { return cache[22] ?? GetString(22, 146, 0); }

        public static string Text23() { return cache[23] ?? GetString(23, 146, 14); }

        public static string Text24() { return cache[24] ?? GetString(24, 160, 5); }

        public static string Text25() { return cache[25] ?? GetString(25, 165, 1); }

        public static string Text26() { return cache[26] ?? GetString(26, 166, 30); }

        public static string Text27() { return cache[27] ?? GetString(27, 196, 2); }

        public static string Text28() { return cache[28] ?? GetString(28, 198, 3); }

        public static string Text29() { return cache[29] ?? GetString(29, 201, 3); }

        public static string Text30() { return cache[30] ?? GetString(30, 204, 2); }

        public static string Text31() { return cache[31] ?? GetString(31, 206, 3); }

        public static string Text32() { return cache[32] ?? GetString(32, 209, 3); }

        public static string Text33() { return cache[33] ?? GetString(33, 212, 2); }

        public static string Text34() { return cache[34] ?? GetString(34, 214, 3); }

        public static string Text35() { return cache[35] ?? GetString(35, 217, 2); }

        public static string Text36() { return cache[36] ?? GetString(36, 219, 26); }

        public static string Text37() { return cache[37] ?? GetString(37, 245, 11); }

        public static string Text38() { return cache[38] ?? GetString(38, 256, 8); }

        public static string Text39() { return cache[39] ?? GetString(39, 264, 6); }

        public static string Text40() { return cache[40] ?? GetString(40, 270, 38); }

        public static string Text41() { return cache[41] ?? GetString(41, 308, 32); }

        public static string Text42() { return cache[42] ?? GetString(42, 340, 12); }

        public static string Text43() { return cache[43] ?? GetString(43, 352, 19); }

        public static string Text44() { return cache[44] ?? GetString(44, 371, 18); }

        public static string Text45() { return cache[45] ?? GetString(45, 389, 6); }

        public static string Text46() { return cache[46] ?? GetString(46, 395, 26); }

        public static string Text47() { return cache[47] ?? GetString(47, 421, 8); }

        public static string Text48() { return cache[48] ?? GetString(48, 429, 8); }

        public static string Text49() { return cache[49] ?? GetString(49, 437, 6); }

        public static string Text50() { return cache[50] ?? GetString(50, 443, 18); }
        
        #endregion
    }
}
