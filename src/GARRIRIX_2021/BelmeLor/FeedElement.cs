/*
 * Specializes the HTML parser for feed documents. TryParse strips control whitespace and runs
 * Parse, turning any exception into a false result with a message. GetAllLink walks a parsed tree
 * and collects the resolved href of each "link" element.
 */
using GarririxTool;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace BelmeLor
{
    /// <summary>
    /// 用来解析Feed文本的工具
    /// </summary>
    public class FeedElement : CHtmlElement<FeedElement>
    {
        /// <summary>
        /// 用来解析feed类型的文档
        /// </summary>
        /// <param name="htmlstr">html文本</param>
        /// <param name="eles">解析后可用的常规对象</param>
        /// <param name="message">解析失败的原因</param>
        /// <returns></returns>
        public static bool TryParse(string htmlstr, out IEnumerable<FeedElement> eles, out string message)
        {
            try
            {
                // Lines are joined with no separator, so text split across lines runs together.
                htmlstr = Regex.Replace(htmlstr, @"[\f\n\r\t\v]", string.Empty);
                // Parse fills its list before returning, so its exceptions are caught here.
                eles = Parse(htmlstr);
                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                eles = null;
                message = "feed文档解析异常:" + ex.Message;
                return false;
            }
        }

        public static List<string> GetAllLink(List<string> array, Uri srcurl, IEnumerable<FeedElement> ele)
        {
            array = array ?? new List<string>();
            Uri nlink;
            foreach (var it in ele)
            {
                if (it.TagName.Equals("link") && it.Attributes.TryGetValue("href", out string str))
                {
                    // A relative href is resolved against srcurl. An href containing '<' is first
                    // parsed as XML and replaced by its text.
                    nlink = new Uri(srcurl, str.Contains("<") ? SecurityElement.FromString(str).Text:str);
                }
                else
                {
                    nlink = null;
                }
                if (null != nlink) array.Add(nlink.AbsoluteUri);
                // The same list is passed down and returned, so links from all depths accumulate
                // in document order.
                array = GetAllLink(array, srcurl, it.Children.ToArray());
            }
            return array;
        }
    }
}
