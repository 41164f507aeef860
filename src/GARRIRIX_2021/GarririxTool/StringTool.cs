using System;

namespace GarririxTool
{
    /// <summary>
    /// 字符串的辅助工具
    /// </summary>
    public static class StringTool
    {
        /// <summary>
        /// 从起始坐标开始查找首个满足条件的字符的坐标，没有找到时返回 -1
        /// </summary>
        /// <param name="str">查找的字符串</param>
        /// <param name="match">字符的判定条件</param>
        /// <param name="idx">起始坐标</param>
        /// <returns></returns>
        public static int IndexOfChar(string str, Func<char, bool> match, int idx)
        {
            // The first match at or after idx wins. An idx at or past the end gives -1.
            for (int i = idx; i < str.Length; i++)
                if (match(str[i])) return i;
            return -1;
        }
    }
}
