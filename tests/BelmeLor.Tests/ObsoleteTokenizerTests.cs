/*
 * Checks FeedElement's step-by-step helpers: GetNextLabel reading one label per call, TransAsChild
 * folding read elements under their opener, and the ref overload of GetNextAtt.
 */
using BelmeLor;

using System.Collections.Generic;
using System.Linq;

using Xunit;

namespace BelmeLor.Tests
{
    public class ObsoleteTokenizerTests
    {
        [Fact]
        public void GetNextLabel_ReadsLabelByLabel()
        {
            string src = "<?xml version=\"1.0\"?><!--n--><item id=\"1\"><![CDATA[c]]><br/></item><script>a<b</script>";
            int idx = 0;
            var labels = new List<string>();
            // Each call moves idx past one label. ptxt holds a comment's or script's body, the
            // declaration's text, or, as for br, the unwrapped CDATA text read before the label; a
            // closer comes back as /item.
            while (FeedElement.GetNextLabel(src, ref idx, out string ptxt, out string tag, out string atts, out bool isclose))
                labels.Add($"{tag}|{ptxt}|{atts}|{isclose}");
            Assert.Equal(new[]
            {
                "?|xml version=\"1.0\"|version=\"1.0\"|True",
                "!--|n||True",
                "item||id=\"1\"|False",
                "br|c||True",
                "/item|||False",
                "script|a<b||True"
            }, labels);
        }

        [Fact]
        public void TransAsChild_FoldsTheElementsAfterTheLastOpenTag()
        {
            var list = new List<FeedElement>
            {
                FeedElement.CreateNew(null, "item", "", null, null, false),
                FeedElement.CreateNew(null, "b", "x", null, null, true)
            };
            // With no open element named entry nothing changes; with item, the elements after it
            // become its children, and it is closed with trimmed text.
            Assert.False(FeedElement.TransAsChild(list, "entry", " t "));
            Assert.True(FeedElement.TransAsChild(list, "item", " t "));
            var item = list.Single();
            Assert.True(item.IsClosed);
            Assert.Equal("t", item.InnerText);
            Assert.Same(item, item["b"].Single().Parent);
        }

        [Fact]
        public void GetNextAtt_ReadsQuotedAndUnquotedValues()
        {
            string str = "A = 1 b='x y' c=\"z\"";
            int idx = 0;
            var atts = new List<string>();
            string name;
            // Names are lowercased, and the loop ends at the end of the string or when an empty
            // name comes back.
            while (idx < str.Length && (name = FeedElement.GetNextAtt(str, ref idx, out string val)) != string.Empty)
                atts.Add(name + "=" + val);
            Assert.Equal(new[] { "a=1", "b=x y", "c=z" }, atts);
        }
    }
}
