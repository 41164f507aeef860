/*
 * Checks the FeedElement parser on small snippets: tree building, CDATA and raw script text, tag
 * case, refusal, lookup by tag, link resolution, encoding detection, tag-head splitting and
 * printing. Parse runs TryParse and fails the test with the parser's message when parsing does not
 * succeed.
 */
using BelmeLor;

using System;
using System.Collections.Generic;
using System.Linq;

using Xunit;

namespace BelmeLor.Tests
{
    public class FeedElementTests
    {
        private static FeedElement[] Parse(string text)
        {
            Assert.True(FeedElement.TryParse(text, out IEnumerable<FeedElement> eles, out string message), message);
            return eles.ToArray();
        }

        [Fact]
        public void TryParse_BuildsTheElementTree()
        {
            // The stray </p> yields no element, so only the xml declaration and rss appear at the
            // top level.
            var eles = Parse("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n</p><rss><channel><!-- c --><title>T</title>"
                + "<item><br/>ab<b>x</b>cd<script>if(a<b)go();</script></item></channel></rss>");
            Assert.Equal(new[] { "xml", "rss" }, eles.Select(x => x.TagName));
            Assert.Equal("1.0", eles[0].Attributes["version"]);
            var channel = eles[1]["channel"].Single();
            Assert.Same(eles[1], channel.Parent);
            Assert.Equal(new[] { "!--", "title", "item" }, channel.Children.Select(x => x.TagName));
            Assert.Equal(" c ", channel.Children[0].InnerText);
            Assert.Equal("T", channel.Children[1].InnerText);
            var item = channel.Children[2];
            // Text runs between tags become children with an empty tag name, br is closed as it is
            // read, and script content stays raw, so a<b is not taken as a tag.
            Assert.Equal(new[] { "br", "", "b", "", "script" }, item.Children.Select(x => x.TagName));
            Assert.True(item.Children[0].IsClosed);
            Assert.Equal(new[] { "", "ab", "x", "cd", "if(a<b)go();" }, item.Children.Select(x => x.InnerText));
            // Line breaks inside a tag head or a comment are accepted, and the <p> inside the
            // comment does not become an element.
            var div = FeedElement.Parse("<div\n class=\"a\"><!--\n<p>\n--><link\nhref=\"b\"/></div>").Single();
            Assert.Equal(new[] { "!--", "link" }, div.Children.Select(x => x.TagName));
            Assert.Equal("b", div.Children[1].Attributes["href"]);
        }

        [Fact]
        public void TryParse_KeepsTheWholeCdataText()
        {
            var cdata = Parse("<title><![CDATA[Atom & Co]]></title>")[0].Children.Single();
            Assert.Equal("![CDATA[", cdata.TagName);
            Assert.Equal("Atom & Co", cdata.InnerText);
            Assert.Equal("a\nb", FeedElement.Parse("<t><![CDATA[a\nb]]></t>").Single().Children.Single().InnerText);
            // An unterminated CDATA section is not unwrapped, so its raw text becomes the title's
            // own text.
            Assert.Equal("<![CDATA[open>", Parse("<title><![CDATA[open></title>")[0].InnerText);
        }

        [Fact]
        public void TryParse_KeepsOneCharacterTextBetweenElements()
        {
            var summary = Parse("<summary>a<b>x</b>c</summary>")[0];
            Assert.Equal(new[] { "a", "x", "c" }, summary.Children.Select(x => x.InnerText));
        }

        [Fact]
        public void TryParse_ClosesATagWhateverTheCaseOfItsCloser()
        {
            // Tag names are stored in lower case, and a closer matches its opener whatever its
            // case, while the text keeps its case.
            var item = Parse("<item><pubDate>Mon</pubDate><TITLE>T</Title></item>")[0];
            Assert.Equal(new[] { "pubdate", "title" }, item.Children.Select(x => x.TagName));
            Assert.Equal(new[] { "Mon", "T" }, item.Children.Select(x => x.InnerText));
        }

        [Fact]
        public void TryParse_RefusesWhatItCannotParse()
        {
            // Null input yields false, a null element sequence and a message with the fixed prefix
            // instead of an exception.
            Assert.False(FeedElement.TryParse(null, out IEnumerable<FeedElement> eles, out string message));
            Assert.Null(eles);
            Assert.StartsWith("feed文档解析异常:", message);
        }

        [Fact]
        public void IndexerAndGetAllElements_FindElementsByTag()
        {
            var feed = Parse("<feed><title>A</title><entry><title>B</title></entry></feed>");
            Assert.Equal("A", feed[0]["title"].Single().InnerText);
            // A null tag matches every direct child, here title and entry, while GetAllElements
            // also looks inside entry.
            Assert.Equal(2, feed[0][null].Length);
            Assert.Equal(new[] { "A", "B" }, FeedElement.GetAllElements(feed, "title").Select(x => x.InnerText));
        }

        [Fact]
        public void GetAllLink_ResolvesEveryHrefAgainstTheBase()
        {
            var feed = Parse("<feed><link href=\"/a.html\"/><entry><link rel=\"alternate\" href=\"b/c.html\" /></entry></feed>");
            var links = FeedElement.GetAllLink(null, new Uri("http://example.org/x/"), feed);
            Assert.Equal(new[] { "http://example.org/a.html", "http://example.org/x/b/c.html" }, links);
            var list = new List<string> { "first" };
            // When a list is passed in, links are appended to it and the same list is returned:
            // first plus two links makes three.
            Assert.Same(list, FeedElement.GetAllLink(list, new Uri("http://example.org/"), feed));
            Assert.Equal(3, list.Count);
        }

        [Theory]
        [InlineData("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "utf-8")]
        [InlineData("<meta charset=\"gb2312\">", "gb2312")]
        [InlineData("<meta name=\"x\">", null)]
        [InlineData("<meta charset=\"no-such\">", null)]
        public void GetEncoding_ReadsTheDeclaredEncoding(string text, string name)
        {
            // The encoding comes from an xml declaration's encoding attribute or a meta charset; a
            // meta without charset, or an unknown charset name, gives null.
            Assert.Equal(name, FeedElement.GetEncoding(Parse(text))?.WebName);
        }

        [Fact]
        public void TagNameAndAttributes_AreReadFromTheHead()
        {
            // The name is lowercased, and the trailing slash and spaces are dropped from the
            // attribute string.
            Assert.Equal("link", FeedElement.GetTagNameFromHead("LINK rel='a' href=\"b\" /", out string atts));
            Assert.Equal("rel='a' href=\"b\"", atts);
            var dic = FeedElement.GetAttsFromStr("rel='a b' href=\"c\" rel=\"d\"");
            Assert.Equal("d", dic["rel"]);
            Assert.Equal("c", dic["href"]);
            // A name with no value maps to an empty string, and spaces around the equals sign are
            // allowed.
            Assert.Equal(new[] { "a=1", "b=", "c=d" }, FeedElement.GetAttsFromStr("a=1 b c = 'd'").Select(x => x.Key + "=" + x.Value));
            var att = FeedElement.GetNextAtt("x a='b c'", 1).Value;
            Assert.Equal("a", att.Name);
            Assert.Equal("b c", att.Value);
        }

        [Fact]
        public void CreateNew_PrintsAsXml()
        {
            var child = FeedElement.CreateNew(null, "b", "x", null, null, true);
            var open = FeedElement.CreateNew(null, "p", "t", null, new[] { child }, false);
            Assert.Same(child, open["b"].Single());
            // A closed element prints with its closing tag, while an open one prints only its
            // opening tag and text, leaving out its children.
            Assert.Equal("<b>x</b>", child.ToString());
            Assert.Equal("<p>t", open.ToString());
        }
    }
}
