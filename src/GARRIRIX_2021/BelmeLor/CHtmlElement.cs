/*
 * Turns an HTML or XML string into a tree of element objects, using regular expressions and a flat
 * working list. Parse keeps asking GetNextElement for the next tag at or after a cursor. Opening
 * tags are pushed onto the list, and each closing tag pulls every later list entry under its
 * latest unclosed opener, then fills the gaps between children with text-only elements.
 * GetTagNameFromHead splits a tag head into name and attribute text, and GetAttsFromStr turns that
 * text into a dictionary through the CHtmlAttrMsg regex. The methods marked obsolete form an older
 * index-and-out-parameter scanner that Parse does not call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;


namespace BelmeLor
{
    /// <summary>
    /// Generic over its own derived type so the static factories and parsers can build and return
    /// the caller's subclass with new(), and so Children and Parent are typed as that subclass.
    /// </summary>
    public class CHtmlElement<Element> : IElement<Element> where Element : CHtmlElement<Element>, new()
    {
        /// <summary>
        /// html字符在原字符串中的起始坐标
        /// </summary>
        public int Start { get; private set; }

        /// <summary>
        /// html元素的长度
        /// </summary>
        public int Length { get; private set; }
        /// <summary>
        /// 指示该 CHtmlElement 是否为已经检查完成的元素的标记。
        /// true: 该标签的子项可以通过键值添加；所有内容已转换完毕；
        /// false: 该标签的子项继续进行检查；内容还在进行过程中；
        /// </summary>
        public bool IsClosed { get; set; } = false;
        /// <summary>
        /// 指示该 CHtmlElement 是否为 “&lt;/div>” 这种闭合标签
        /// </summary>
        private bool ACloseLabel { get; set; } = false;
        /// <summary>
        /// 指示该 CHtmlElement 是否不是一个标签，而是一个内容字符
        /// </summary>
        private bool NotALabel { get; set; } = false;

        /// <summary>
        /// 本 CHtmlElement 表示的 标签名，是可选项。
        /// 例如：CHtmlElement 表示的 HTML 标签为： “&lt;div>”，
        /// 那么这 TagName 这个属性的值就是 “div”。
        /// </summary>
        public string TagName { get; set; } = string.Empty;
        /// <summary>
        /// 元素内的文本内容。
        /// 如果 Children 不为空，那么这个属性为空字符串。
        /// </summary>
        public string InnerText { get; set; } = string.Empty;
        /// <summary>
        /// 本 CHtmlElement 中包含的子标签的集合。
        /// 本属性的初始值是一个空集。
        /// 当 CHtmlElement 不是一个容器类型( 如 “&lt;br/>” 这种自闭合标签 )的时候，这个属性无效：一直为空集。
        /// </summary>
        public List<Element> Children { get; private set; } = new List<Element>();
        /// <summary>
        /// 本 CHtmlElement 表示的 标签的属性集。
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// 当本元素的子节点为空是，InnerText 即为所查询结果 否则这个属性就是子元素集合。
        /// 比如：theElement[“title”][0].InnerText
        /// </summary>
        /// <param name="tag">子标签</param>
        /// <returns></returns>
        public Element[] this[string tag]
        {
            // A null tag returns every direct child; otherwise names are compared exactly, and
            // parsed names are lowercased, so "Title" finds nothing where "title" would match.
            // Only direct children are searched.
            get => Children.Where(x => (null == tag) || (x.TagName == tag)).ToArray();
        }
        /// <summary>
        /// Collects matching descendants of the elements in src at every depth, but not the
        /// elements of src themselves. Each element contributes its matching direct children, then
        /// the recursion repeats on those children. With a null tag it returns all descendants.
        /// </summary>
        public static IEnumerable<Element> GetAllElements(IEnumerable<Element> src, string tag)
        {
            List<Element> ret = new List<Element>();
            foreach (Element x in src)
            {
                ret.AddRange(x[tag]);
                // An element's own matches come before deeper matches, so the result follows the
                // tree from the top down.
                ret.AddRange(GetAllElements(x.Children.ToArray(), tag));
            }
            return ret;
        }

        /// <summary>
        /// Assigned by CreateNew, by Parse when an element is moved under its opener, and by
        /// TransAsChild; elements left at the top level of Parse keep null.
        /// </summary>
        public Element Parent { get; set; }

        /// <summary>
        /// Builds an element of the derived type outside the parser. Null elements or atts become
        /// empty collections, and Start and Length are left at 0.
        /// </summary>
        public static Element CreateNew(Element par, string name, string txt, Dictionary<string, string> atts, Element[] elements, bool isc)
        {
            return new Element()
            {
                Parent = par,
                TagName = name,
                InnerText = txt,
                Children = elements?.ToList() ?? new List<Element>(),
                Attributes = atts ?? new Dictionary<string, string>(),
                IsClosed = isc
            };
        }

        /// <summary>
        /// 获取xel元素集中的编码格式 如果指定属性不存在或属性值类型错误 就抛出null
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Encoding GetEncoding(IEnumerable<Element> element)
        {
            try
            {
                // Only the given sequence is searched, not its descendants; the first element
                // carrying either key wins.
                Element ele = element.FirstOrDefault(x => x.Attributes.ContainsKey("charset") || x.Attributes.ContainsKey("encoding"));
                if (null == ele) return null;
                // When an element has both keys, "encoding" (as in an XML declaration) takes
                // priority over "charset".
                string cstr = ele.Attributes.ContainsKey("encoding") ? ele.Attributes["encoding"] : ele.Attributes["charset"];
                // Registers the code-pages provider so names of legacy code pages can be resolved
                // as well as the built-in encodings.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                return Encoding.GetEncoding(cstr);
            }
            catch (Exception)
            {
                // An unknown or unsupported encoding name makes Encoding.GetEncoding throw, and
                // that ends here as null.
                return null;
            }
        }
        /// <summary>
        /// 重写了父类的方法，但是现在不是用在父类中了，当前方法根据本类元素的属性来获取对应的 XML 格式字符串。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Renders only the tag name and InnerText, without attributes or children. The closing
            // tag is appended only when IsClosed, e.g. a closed "p" with text "x" gives
            // "<p>x</p>".
            return $"<{TagName}>{InnerText}{(IsClosed ? $"</{TagName}>" : "")}";
        }
        /// <summary>
        /// These patterns use lazy ".*?" with Singleline, so a match may span line breaks and stops
        /// at the first terminator after its opening: CDATA at the first "]]&gt;", a comment at the
        /// first "--&gt;".
        /// </summary>
        public static readonly Regex CdataHeadReg = new Regex(@"<\!\[CDATA\[.*?\]\]>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        public static readonly Regex XmlCmdHeadReg = new Regex(@"<\?[A-Za-z].*?\?>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        public static readonly Regex NoteHeadReg = new Regex(@"<\!--.*?-->", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        public static readonly Regex HtmlHeadReg = new Regex(@"<[A-Za-z].*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches a '&lt;' followed by '!', '?', '/' or a letter, up to the first '&gt;'.
        /// GetNextElement takes this match first, and the more specific patterns then classify it.
        /// </summary>
        public static readonly Regex HtmlElementReg = new Regex(@"<[\!\?\/a-zA-Z].*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        public static readonly Regex HtmlElementEndReg = new Regex(@"<\/[A-Za-z].*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Scans from idx to the end of htmlstr and returns only the top-level elements. An opener
        /// that never meets its closing tag stays in the list with IsClosed false, and its later
        /// siblings are not nested under it. Text outside any tag pair is dropped; text inside a
        /// closed pair becomes InnerText or text children.
        /// </summary>
        public static IEnumerable<Element> Parse(string htmlstr, int idx = 0)
        {
            Element lb;
            // pBuf acts as a stack of pending elements: new tags are appended, and a matching
            // closing tag folds the tail of the list into its opener.
            List<Element> pBuf = new List<Element>();
            // Ends when no further tag-like match exists. Each branch moves idx to the end of what
            // it consumed, which lies past the old idx, so the loop advances.
            while (null != (lb = GetNextElement(htmlstr, idx)))
                if (lb.NotALabel)
                    idx = lb.Start + lb.Length;
                else if (lb.ACloseLabel)
                {
                    // A closing tag attaches to the most recent unclosed element with the same
                    // name; a closing tag with no such opener is skipped.
                    Element opener = pBuf.LastOrDefault(x => x.TagName == lb.TagName && !x.IsClosed);
                    if (null == opener)
                        idx = lb.Start + lb.Length;
                    else
                    {
                        int openerIdx = pBuf.IndexOf(opener);
                        // Everything after the opener becomes its children, including elements
                        // that never closed, e.g. in "<p><b>x</p>" the "b" ends up as an unclosed
                        // child of "p".
                        opener.Children.AddRange(pBuf.Skip(openerIdx + 1));
                        pBuf.RemoveRange(openerIdx + 1, pBuf.Count - openerIdx - 1);
                        // With no children, the whole span between the end of the opener and the
                        // closing tag becomes InnerText, e.g. "<b>c</b>" gives "c".
                        if (opener.Children.Count < 1)
                            opener.InnerText = htmlstr.Substring(opener.Start + opener.Length, lb.Start - opener.Start - opener.Length);
                        else
                        {
                            // Gaps before the first child, between children and after the last
                            // child are inserted as tag-less text elements, so the children cover
                            // the content in order. For "<p>a<b>c</b>d</p>": p is at 0 with length
                            // 3, and b is at 4 with length 8 after its own close. Gap 3..4 gives
                            // "a", gap 12..13 gives "d", and p's Length becomes 13+4-0=17.
                            var cld = opener.Children.First();
                            if (cld.Start > (opener.Start + opener.Length))
                                opener.Children.Insert(0, new Element()
                                {
                                    InnerText = htmlstr.Substring(opener.Start + opener.Length, cld.Start - opener.Start - opener.Length),
                                    Start = opener.Start + opener.Length,
                                    Length = cld.Start - opener.Start - opener.Length
                                });
                            for (int i = 0; i < opener.Children.Count - 1; i++)
                            {
                                var cur = opener.Children[i];
                                var nxt = opener.Children[i + 1];
                                if (nxt.Start > (cur.Start + cur.Length))
                                {
                                    opener.Children.Insert(i + 1, new Element()
                                    {
                                        InnerText = htmlstr.Substring(cur.Start + cur.Length, nxt.Start - cur.Start - cur.Length),
                                        Start = cur.Start + cur.Length,
                                        Length = nxt.Start - cur.Start - cur.Length
                                    });
                                    // Steps over the inserted text element; the next pass then
                                    // compares nxt with the child after it, and the loop bound
                                    // follows the grown Count.
                                    i++;
                                }
                            }
                            cld = opener.Children.Last();
                            if (lb.Start > (cld.Start + cld.Length))
                                opener.Children.Add(new Element()
                                {
                                    InnerText = htmlstr.Substring(cld.Start + cld.Length, lb.Start - cld.Start - cld.Length),
                                    Start = cld.Start + cld.Length,
                                    Length = lb.Start - cld.Start - cld.Length
                                });
                        }
                        // Extends the opener through the end of its closing tag, which also makes
                        // idx jump past the whole element.
                        opener.Length = lb.Start + lb.Length - opener.Start;
                        // Inserted text elements and moved children alike get the opener as
                        // Parent.
                        opener.Children.ForEach(x => x.Parent = opener);
                        opener.IsClosed = true;
                        idx = opener.Start + opener.Length;
                    }
                }
                else
                {
                    // Opening tags land here, as do self-closed tags, comments, declarations,
                    // CDATA and script or style blocks. They stay in the list until a later
                    // closing tag adopts them.
                    pBuf.Add(lb);
                    idx = lb.Start + lb.Length;
                }
            return pBuf;
        }

        /// <summary>
        /// Returns the next tag-like item at or after idx, or null when none remains; text before
        /// it is not returned. Comments, declarations, CDATA, self-closing tags and script or style
        /// blocks come back already closed. Closing tags come back flagged ACloseLabel, and plain
        /// opening tags come back unclosed.
        /// </summary>
        public static Element GetNextElement(string src, int idx)
        {
            var mt = HtmlElementReg.Match(src, idx);
            if (null == mt || !mt.Success) return default(Element);
            if (mt.Value.StartsWith(@"<!--"))
            {
                // Matched again with the comment pattern so that a comment containing '>' runs to
                // its "-->" rather than to the first '>'. Substring strips the 4-character "<!--"
                // and the 3-character "-->".
                var comment = NoteHeadReg.Match(src, idx);
                if (null != comment && comment.Success)
                    return new Element()
                    {
                        InnerText = comment.Value.Substring(4, comment.Value.Length - 7),
                        Length = comment.Length,
                        Start = comment.Index,
                        TagName = "!--",
                        IsClosed = true
                    };
            }
            if (mt.Value.StartsWith(@"<?"))
            {
                var declaration = XmlCmdHeadReg.Match(src, idx);
                if (null != declaration && declaration.Success)
                {
                    // The declaration's name becomes TagName (e.g. "xml") and its remaining text
                    // is parsed as attributes, which is where GetEncoding finds "encoding".
                    string tanm = GetTagNameFromHead(declaration.Value.Trim('<').Trim('>').Trim('?'), out string atts);
                    return new Element()
                    {
                        Attributes = GetAttsFromStr(atts),
                        Length = declaration.Length,
                        Start = declaration.Index,
                        TagName = tanm,
                        IsClosed = true
                    };
                }
            }
            if (mt.Value.StartsWith(@"<![CDATA["))
            {
                var cdata = CdataHeadReg.Match(src, idx);
                // Substring removes the 9-character "<![CDATA[" and the 3-character "]]>".
                if (null != cdata && cdata.Success)
                    return new Element()
                    {
                        InnerText = cdata.Value.Substring(9, cdata.Value.Length - 12),
                        Length = cdata.Length,
                        Start = cdata.Index,
                        TagName = "![CDATA[",
                        IsClosed = true
                    };
            }
            // Tested against the matched head only. The closing name is trimmed and lowercased,
            // e.g. "</Div >" gives "div".
            var endEle = HtmlElementEndReg.Match(mt.Value);
            if (null != endEle && endEle.Success)
                return new Element()
                {
                    ACloseLabel = true,
                    TagName = mt.Value.Trim('<').Trim('>').Trim('/').Trim().ToLower(),
                    Length = mt.Length,
                    Start = mt.Index
                };
            // A head that is neither a closing tag nor '<' plus a letter is returned as NotALabel
            // and skipped by Parse. This covers "<!DOCTYPE html>" and any "<!--" or "<?" head
            // whose full pattern failed.
            var headEle = HtmlHeadReg.Match(mt.Value);
            if (null == headEle || !headEle.Success)
                return new Element()
                {
                    NotALabel = true,
                    Length = mt.Length,
                    Start = mt.Index
                };

            // A head ending in "/", such as "<br/>" giving "br/", is treated as self-closing.
            string hstr = mt.Value.Trim('<').Trim('>');
            string nam = GetTagNameFromHead(hstr, out string attrs);

            // 判断当前标记是否为闭合标记，并进行处理
            if (hstr.EndsWith("/"))
                return new Element()
                {
                    Attributes = GetAttsFromStr(attrs),
                    Length = mt.Length,
                    Start = mt.Index,
                    TagName = nam,
                    IsClosed = true
                };

            // ptx is the first index after the opening tag, where script or style content begins.
            int ptx = mt.Index + mt.Length;
            // 判断当前标记是否为需要子字符节点的标记，并进行处理
            if (nam.Contains("script") || nam.Contains("style"))
            {
                // Searches for the literal text "</" plus the lowercased name plus ">". Length
                // then runs through that closing tag: "<script>x</script>" at 0 has etx 9 and
                // Length 9-0+6+3=18. If the text is not found, the element covers only its opening
                // tag and has empty InnerText. The name test uses Contains, so any name containing
                // "script" or "style" takes this path.
                int etx = src.IndexOf(@"</" + nam + ">", ptx);
                return new Element()
                {
                    Attributes = GetAttsFromStr(attrs),
                    Length = etx < 0 ? mt.Length : etx - mt.Index + nam.Length + 3,
                    Start = mt.Index,
                    TagName = nam,
                    InnerText = etx < 0 ? string.Empty : src.Substring(ptx, etx - ptx),
                    IsClosed = true
                };
            }
            // 其它常规情况，创建并返回未闭合的元素
            return new Element()
            {
                Length = mt.Length,
                Start = mt.Index,
                TagName = nam,
                Attributes = GetAttsFromStr(attrs),
                IsClosed = false
            };
        }

        /// <summary>
        /// Older scanner. Starting at idx, it puts the text before the next label in ptxt and the
        /// label's name, attribute text and self-closing flag in the other out parameters. It
        /// returns false when no further '&lt;'...'&gt;' pair exists.
        /// </summary>
        [Obsolete("请使用同名的另一个方法")]
        public static bool GetNextLabel(string src, ref int idx, out string ptxt, out string tag, out string atts, out bool isclose)
        {
            string head = GetHeadFromSrc(src, ref idx, out ptxt, out int hstt);
            if (head == null)
            {
                tag = string.Empty;
                atts = string.Empty;
                isclose = true;
                return false;
            }
            tag = GetTagNameFromHead(head, out atts);
            if (head.StartsWith(@"?"))
            {
                // For "?" heads and comments, idx is reset just past the opener and the body up to
                // "?>" or "-->" replaces ptxt.
                idx = hstt + 2;
                ptxt = GetInnerText(src, ref idx, @"?>");
                tag = @"?";
                isclose = true;
                return true;
            }
            if (head.StartsWith(@"!--"))
            {
                idx = hstt + 4;
                ptxt = GetInnerText(src, ref idx, @"-->");
                tag = @"!--";
                atts = string.Empty;
                isclose = true;
                return true;
            }
            if (head.StartsWith(@"![CDATA["))
            {
                // The CDATA body is taken as text and scanning continues, so that body is prefixed
                // to the ptxt of the next label.
                idx = hstt + 9;
                ptxt = GetInnerText(src, ref idx, @"]]>");
                bool rslt = GetNextLabel(src, ref idx, out string ex, out tag, out atts, out isclose);
                ptxt = ptxt + ex;
                return rslt;
            }
            if (string.IsNullOrWhiteSpace(tag) || !IsAXmlWord(tag))
            {
                // Heads that are not a tag word, e.g. "<3>", count as text: scanning resumes one
                // character after the '<', and the text gathered so far is prefixed to the next
                // result.
                idx = hstt + 1;
                bool rslt = GetNextLabel(src, ref idx, out string ex, out tag, out atts, out isclose);
                ptxt = ptxt + ex;
                return rslt;
            }
            if (tag == "script" || tag == "style")
            {
                // Walks forward head by head until one starts with "/script" or "/style". The raw
                // text between the opening tag and that head becomes ptxt, and idx lands after its
                // '>'.
                int cdh = idx - 1;
                int hln = head.Length;
                do
                {
                    idx = cdh + 1;
                    head = GetHeadFromSrc(src, ref idx, out _, out cdh);
                } while (!head.ToLower().StartsWith(@"/" + tag));
                ptxt = ptxt + src.Substring(hstt + hln + 2, cdh - hstt - hln - 2);
                idx = cdh + head.Length + 2;
                isclose = true;
                return head != null;
            }

            // 检查是否为闭合标签
            isclose = head.EndsWith(@"/");
            return true;
        }

        public static bool IsAXmlWord(string word)
        {
            char first = word.FirstOrDefault();
            // Accepts a word whose first character is '?', '!', '/' or an ASCII letter and which
            // contains no space or '>'; an empty word yields '\0' and is rejected.
            bool validHead = first == '?' || first == '!' || first == '/' || (first >= 'A' && first <= 'Z') || (first >= 'a' && first <= 'z');
            return validHead && (!word.Contains(' ') && !word.Contains('>'));
        }

        /// <summary>
        /// 将集合中的最后一个有效元素转换为子元素
        /// </summary>
        /// <param name="src">包含父元素的集合</param>
        /// <param name="tag">子元素标记</param>
        /// <param name="ptxt">子元素内容</param>
        /// <returns></returns>
        [Obsolete("使用新方法替代")]
        public static bool TransAsChild(List<Element> src, string tag, string ptxt)
        {
            // The last unclosed element with this tag takes every later element in src as
            // children, gets ptxt trimmed and appended to InnerText, and is marked closed. Returns
            // false when there is none.
            int pidx = src.FindLastIndex(x => x.TagName == tag && !x.IsClosed);

            if (pidx < 0) return false;
            var ele = src.ElementAt(pidx++);
            ele.InnerText = ele.InnerText + ptxt.Trim();
            ele.Children = src.Skip(pidx).ToList();
            ele.IsClosed = true;
            foreach (var its in ele.Children)
            {
                its.Parent = ele;
                src.Remove(its);
            }
            return true;
        }

        /// <summary>
        /// 从源字符串中获取目标元素
        /// </summary>
        /// <param name="src">HTML字符串</param>
        /// <param name="idx">搜索指标</param>
        /// <param name="txt">头元素前字符</param>
        /// <param name="st">头元素起始坐标</param>
        /// <returns></returns>
        [Obsolete("使用新方法替代")]
        public static string GetHeadFromSrc(string src, ref int idx, out string txt, out int st)
        {
            // An out-of-range idx returns null with empty txt and leaves idx unchanged.
            if (idx < 0 || idx >= src.Length)
            {
                txt = string.Empty;
                st = idx;
                return null;
            }
            st = src.IndexOf('<', idx);
            int ed = src.IndexOf('>', st + 1);
            // When no '<' or no later '>' exists, the rest of src becomes txt and idx moves to the
            // end.
            if (ed < 0 || st < 0 || st > ed)
            {
                txt = src.Substring(idx);
                idx = src.Length;
                return null;
            }

            // head excludes both brackets, txt is the text from idx to the '<', and idx moves past
            // the '>'.
            string head = src.Substring(st + 1, ed - st - 1);

            txt = src.Substring(idx, st - idx);
            idx = ed + 1;
            return head;
        }

        [Obsolete("使用新方法替代")]
        public static string GetInnerText(string src, ref int idx, string endtag)
        {

            if (idx < 0 || idx >= src.Length) return string.Empty;
            // Returns the text up to endtag and moves idx past endtag. When endtag is missing it
            // returns empty and leaves idx where it was.
            int edx = src.IndexOf(endtag, idx);
            string txt = edx < 0 ? string.Empty : src.Substring(idx, edx - idx);
            idx = edx < 0 ? idx : edx + endtag.Length;
            return txt;
        }

        /// <summary>
        /// 获取标签名
        /// </summary>
        /// <param name="head"></param>
        /// <returns></returns>
        public static string GetTagNameFromHead(string head, out string atts)
        {
            // Splits at the first whitespace after trimming a trailing "/": "a href='x' /" gives
            // tag "a" and atts "href='x'". Only the tag is lowercased; atts also loses a trailing
            // '?' from declarations.
            head = head.Trim().TrimEnd('/').Trim();
            int idx = head.IndexOfAny(" \t\r\n".ToArray());
            string tag = idx > 0 ? head.Substring(0, idx) : head;
            atts = idx > 0 ? head.Substring(idx + 1).TrimEnd('?').Trim() : string.Empty;
            return tag.Trim().ToLower();
        }

        public static Dictionary<string, string> GetAttsFromStr(string str)
        {
            // Each search starts at the end of the previous match, and a repeated name keeps its
            // last value.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            int idx = 0;
            CHtmlAttrMsg? attr;
            while (null != (attr = GetNextAtt(str, idx)))
            {
                if (!dic.ContainsKey(attr.Value.Name)) dic.Add(attr.Value.Name, attr.Value.Value); else dic[attr.Value.Name] = attr.Value.Value;
                idx = attr.Value.Start + attr.Value.Length;
            }
            return dic;
        }

        public readonly struct CHtmlAttrMsg
        {
            /// <summary>
            /// Group 1 is the name, group 2 a single-quoted value, group 3 a double-quoted value
            /// and group 4 an unquoted value that follows '='. A bare name such as "async" matches
            /// with an empty value.
            /// </summary>
            public static readonly Regex AttrReg = new Regex(@"([\w-_]+) *=* *('.*?')*(\"".*?\"")*((?<== *)[^\s'\""]+)?",RegexOptions.Compiled|RegexOptions.IgnoreCase);
            /// <summary>
            /// All properties are read from this match on demand.
            /// </summary>
            private readonly Match label;
            public CHtmlAttrMsg(Match lb)
            {
                label = lb;
            }
            public int Start => label.Index;
            public int Length => label.Length;
            public string Name => label.Groups[1].Value;
            /// <summary>
            /// Joins whichever value groups matched, with quotes and surrounding spaces stripped
            /// from quoted ones: name="a b" gives "a b", and name=x gives "x".
            /// </summary>
            public string Value => label.Groups[2].Value.Trim('\'').Trim() + label.Groups[3].Value.Trim('"').Trim() + label.Groups[4].Value;
        }

        /// <summary>
        /// 重构的接口。
        /// 获取当前位置后的首个合法属性信息
        /// </summary>
        /// <param name="str">判定的字符串</param>
        /// <param name="idx">判定的指针位置</param>
        /// <returns>属性项的信息</returns>
        public static CHtmlAttrMsg? GetNextAtt(string str, int idx)
        {
            var mche = CHtmlAttrMsg.AttrReg.Match(str, idx);
            // Null signals that no further attribute follows idx.
            if (null == mche || !mche.Success) return null;
            else return new CHtmlAttrMsg(mche);
        }

        [Obsolete("请使用新的同名方法替代")]
        public static string GetNextAtt(string str, ref int idx, out string val)
        {
            // Older attribute reader: returns the next name lowercased with its value in val and
            // moves idx past both. With idx at or past the last character, it returns empty name
            // and value and sets idx to the end.
            if (idx < 0 || idx >= str.Length - 1)
            {
                idx = str.Length;
                val = string.Empty;
                return string.Empty;
            }

            int bidx = str.IndexOfAny("= '\"".ToArray(), idx);
            if (bidx < 0)
            {
                string att = str.Substring(idx);
                idx = str.Length;
                val = string.Empty;
                return att;
            }

            // Quoted text with no name before it returns an empty name, with the quoted text as
            // val.
            if ((str[bidx] == '\'') || (str[bidx] == '"'))
            {
                int eidx = str.IndexOf(str[bidx], bidx + 1);
                if (eidx < 0)
                {
                    idx = str.Length;
                    val = string.Empty;
                    return string.Empty;
                }
                idx = eidx + 1;
                val = str.Substring(bidx + 1, eidx - bidx - 1);
                return string.Empty;
            }

            string attname = str.Substring(idx, bidx - idx).ToLower().Trim();
            if (string.IsNullOrWhiteSpace(attname))
            {
                // A whitespace-only name, as at a space between attributes, skips one character
                // and retries.
                idx = idx + 1;
                return GetNextAtt(str, ref idx, out val);
            }

            int eqid = str.IndexOf('=', bidx);
            // Without any later '=', the name is returned with an empty value.
            if (eqid < 0)
            {
                idx = bidx + 1;
                val = string.Empty;
                return attname;
            }

            // bidx becomes the first position after '=' chosen by the predicate c != ' ', i.e.
            // where the value starts.
            bidx = GarririxTool.StringTool.IndexOfChar(str, c => c != ' ', eqid + 1);

            if ((str[bidx] == '\'') || (str[bidx] == '"'))
            {
                int eidx = str.IndexOf(str[bidx], bidx + 1);
                if (eidx < 0)
                {
                    idx = bidx + 1;
                    val = string.Empty;
                    return attname;
                }
                idx = eidx + 1;
                val = str.Substring(bidx + 1, eidx - bidx - 1);
                return attname;
            }
            else
            {
                // An unquoted value ends at the next space or at the end: from 0 in "w=10 h=5"
                // this gives name "w", val "10" and idx 5.
                int eidx = str.IndexOf(' ', bidx);
                if (eidx < 0) eidx = str.Length;
                idx = eidx + 1;
                val = str.Substring(bidx, eidx - bidx);
                return attname;
            }
        }
    }
}
