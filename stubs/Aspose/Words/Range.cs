// 替身：Aspose.Words.Range 的查找替换与 Aspose.Words.Replacing。按段落查找，标记跨越多个文本块（run）时照样找到；
// 回调时把匹配处拆成以匹配开头的 run（ReplacingArgs.MatchNode），回调返回 Replace 时用 Replacement 替换匹配文字。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using Aspose.Words.Replacing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Range
    {
        private readonly Document _doc;

        internal Range(Document doc)
        {
            _doc = doc;
        }

        public int Replace(string oldValue, string newValue, bool isMatchCase, bool isMatchWholeWord)
        {
            string pattern = Regex.Escape(oldValue);
            if (isMatchWholeWord) pattern = "\\b" + pattern + "\\b";
            return Replace(new Regex(pattern, isMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase), newValue);
        }

        public int Replace(Regex pattern, string replacement)
        {
            return Replace(pattern, new FixedReplacement(replacement), true);
        }

        /// <summary>
        /// isForward is ignored and matches are always taken from start to end, unlike
        /// Aspose.Words, which goes from end to start when it is false.
        /// </summary>
        public int Replace(Regex pattern, IReplacingCallback handler, bool isForward)
        {
            int count = 0;
            // Only paragraphs under the main w:document element are searched, so headers and
            // footers are skipped, while the Aspose.Words document range covers them too.
            foreach (W.Paragraph para in _doc.Element.Descendants<W.Paragraph>().ToList())
            {
                int start = 0;
                while (para.Parent != null && start <= TextOf(para).Length)
                {
                    Match m = pattern.Match(TextOf(para), start);
                    if (!m.Success || m.Length == 0) break;
                    // Aspose.Words leaves the run whole and reports the position through
                    // MatchOffset, but here the run is split so the match begins at the start of
                    // MatchNode.
                    W.Run matchRun = SplitAt(para, m.Index);
                    var args = new ReplacingArgs(new Run(_doc, matchRun));
                    ReplaceAction action = handler.Replacing(args);
                    count++;
                    if (action == ReplaceAction.Stop) return count;
                    if (para.Parent == null || matchRun.Parent == null) break;
                    int offset = OffsetOf(para, matchRun);
                    if (action == ReplaceAction.Replace)
                    {
                        SetText(para, offset, m.Length, args.Replacement ?? "");
                        start = offset + (args.Replacement ?? "").Length;
                    }
                    else
                    {
                        start = offset + m.Length;
                    }
                }
            }
            return count;
        }

        /// <summary>段落里属于本段的文字元素（不含文本框等嵌套段落）</summary>
        private static List<W.Text> Texts(W.Paragraph para)
        {
            return para.Descendants<W.Text>().Where(t => t.Ancestors<W.Paragraph>().First() == para).ToList();
        }

        internal static string TextOf(W.Paragraph para)
        {
            var sb = new StringBuilder();
            foreach (W.Text t in Texts(para)) sb.Append(t.Text);
            return sb.ToString();
        }

        private static int OffsetOf(W.Paragraph para, W.Run run)
        {
            int offset = 0;
            foreach (W.Text t in Texts(para))
            {
                if (t.Parent == run) return offset;
                offset += t.Text.Length;
            }
            return offset;
        }

        /// <summary>把位置 index 所在的 run 拆开，返回从 index 开始的 run</summary>
        private static W.Run SplitAt(W.Paragraph para, int index)
        {
            int offset = 0;
            foreach (W.Text t in Texts(para))
            {
                if (index < offset + t.Text.Length)
                {
                    var run = (W.Run)t.Parent;
                    int k = index - offset;
                    bool atRunStart = k == 0 && run.ChildElements.TakeWhile(e => e != t).All(e => e is W.RunProperties);
                    if (atRunStart) return run;
                    var second = (W.Run)run.CloneNode(true);
                    int pos = run.ChildElements.ToList().IndexOf(t);
                    foreach (OpenXmlElement e in run.ChildElements.Skip(pos + 1).ToList()) e.Remove();
                    List<OpenXmlElement> secondChildren = second.ChildElements.ToList();
                    foreach (OpenXmlElement e in secondChildren.Take(pos).Where(e => !(e is W.RunProperties))) e.Remove();
                    var secondText = (W.Text)secondChildren[pos];
                    secondText.Text = t.Text.Substring(k);
                    secondText.Space = SpaceProcessingModeValues.Preserve;
                    t.Text = t.Text.Substring(0, k);
                    t.Space = SpaceProcessingModeValues.Preserve;
                    run.InsertAfterSelf(second);
                    return second;
                }
                offset += t.Text.Length;
            }
            throw new InvalidOperationException("位置超出段落文字");
        }

        /// <summary>把段落中 [index, index+length) 的文字换成 value，写在第一个涉及的文字元素里</summary>
        private static void SetText(W.Paragraph para, int index, int length, string value)
        {
            int offset = 0;
            bool written = false;
            foreach (W.Text t in Texts(para))
            {
                string text = t.Text;
                int from = Math.Max(index - offset, 0), to = Math.Min(index + length - offset, text.Length);
                if (from < to)
                {
                    t.Text = text.Substring(0, from) + (written ? "" : value) + text.Substring(to);
                    t.Space = SpaceProcessingModeValues.Preserve;
                    written = true;
                }
                offset += text.Length;
            }
        }

        private class FixedReplacement : IReplacingCallback
        {
            private readonly string _value;

            public FixedReplacement(string value)
            {
                _value = value;
            }

            public ReplaceAction Replacing(ReplacingArgs e)
            {
                e.Replacement = _value;
                return ReplaceAction.Replace;
            }
        }
    }
}

namespace Aspose.Words.Replacing
{
    public enum ReplaceAction
    {
        Replace = 0,
        Skip = 1,
        Stop = 2,
    }

    public interface IReplacingCallback
    {
        ReplaceAction Replacing(ReplacingArgs args);
    }

    public class ReplacingArgs
    {
        internal ReplacingArgs(Node matchNode)
        {
            MatchNode = matchNode;
        }

        /// <summary>匹配开始处的 run</summary>
        public Node MatchNode { get; private set; }

        public string Replacement { get; set; }
    }
}
