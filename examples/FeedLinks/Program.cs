/*
 * Prints a feed file's declared encoding, every title and every link resolved against a base URL,
 * taking the file path and the URL from the first two arguments.
 */
using BelmeLor;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FeedLinks
{
    /// <summary>
    /// 读取 feed 文件，打印其编码、所有标题和解析后的链接
    /// 用法：FeedLinks FILE BASEURL
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (!FeedElement.TryParse(File.ReadAllText(args[0]), out IEnumerable<FeedElement> eles, out string message))
            {
                Console.WriteLine(message);
                return 1;
            }
            Encoding enc = FeedElement.GetEncoding(eles.Concat(FeedElement.GetAllElements(eles, null)));
            Console.WriteLine(null == enc ? "(no encoding)" : enc.WebName);
            foreach (FeedElement title in FeedElement.GetAllElements(eles, "title"))
                Console.WriteLine(title.Children.Count < 1 ? title.InnerText : string.Concat(title.Children.Select(x => x.InnerText)));
            foreach (string link in FeedElement.GetAllLink(null, new Uri(args[1]), eles))
                Console.WriteLine(link);
            return 0;
        }
    }
}
