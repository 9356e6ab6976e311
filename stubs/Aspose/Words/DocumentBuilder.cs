// 替身：Aspose.Words.DocumentBuilder。光标移到单元格、节点或文档末尾，按当前字体写文字、换段、超链接、
// 简单 HTML（<font color>、<br />）、分页符；CellFormat 作用于光标所在单元格，ParagraphFormat 作用于光标所在段落。
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using Aspose.Words.Tables;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum ParagraphAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
    }

    public enum Underline
    {
        None = 0,
        Single = 1,
    }

    public enum BreakType
    {
        PageBreak = 1,
    }

    public class Font
    {
        public string Name { get; set; }
        public Color Color { get; set; }
        public bool Bold { get; set; }
        public Underline Underline { get; set; }

        internal W.RunProperties ToRunProperties(W.RunProperties baseProperties)
        {
            var rPr = baseProperties != null ? (W.RunProperties)baseProperties.CloneNode(true) : new W.RunProperties();
            if (Name != null) rPr.RunFonts = new W.RunFonts { Ascii = Name, HighAnsi = Name, EastAsia = Name };
            if (Bold) rPr.Bold = new W.Bold(); else rPr.Bold = null;
            if (!Color.IsEmpty) rPr.Color = new W.Color { Val = Hex(Color) };
            if (Underline == Underline.Single) rPr.Underline = new W.Underline { Val = W.UnderlineValues.Single };
            return rPr;
        }

        internal static string Hex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
    }

    public class ParagraphFormat
    {
        private readonly DocumentBuilder _builder;

        internal ParagraphFormat(DocumentBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// Alignment has only a setter here, whereas Aspose.Words also lets callers read the
        /// current alignment.
        /// </summary>
        public ParagraphAlignment Alignment
        {
            set
            {
                W.Paragraph para = _builder.CurrentParagraph;
                if (para.ParagraphProperties == null) para.PrependChild(new W.ParagraphProperties());
                W.JustificationValues[] values = { W.JustificationValues.Left, W.JustificationValues.Center, W.JustificationValues.Right, W.JustificationValues.Both };
                para.ParagraphProperties.Justification = new W.Justification { Val = values[(int)value] };
            }
        }
    }

    public class CellFormat
    {
        private readonly DocumentBuilder _builder;

        internal CellFormat(DocumentBuilder builder)
        {
            _builder = builder;
        }

        private W.TableCellProperties Properties
        {
            get
            {
                W.TableCell cell = _builder.CurrentParagraph.Ancestors<W.TableCell>().FirstOrDefault();
                if (cell == null) throw new InvalidOperationException("光标不在表格单元格中");
                if (cell.TableCellProperties == null) cell.PrependChild(new W.TableCellProperties());
                return cell.TableCellProperties;
            }
        }

        public CellVerticalAlignment VerticalAlignment
        {
            set
            {
                W.TableVerticalAlignmentValues[] values = { W.TableVerticalAlignmentValues.Top, W.TableVerticalAlignmentValues.Center, W.TableVerticalAlignmentValues.Bottom };
                Properties.TableCellVerticalAlignment = new W.TableCellVerticalAlignment { Val = values[(int)value] };
            }
        }

        /// <summary>First：横向合并的起始单元格；Previous：并入左边的单元格</summary>
        public CellMerge HorizontalMerge
        {
            set
            {
                Properties.HorizontalMerge = value == CellMerge.None ? null
                    : new W.HorizontalMerge { Val = value == CellMerge.First ? W.MergedCellValues.Restart : W.MergedCellValues.Continue };
            }
        }

        /// <summary>First：纵向合并的起始单元格；Previous：并入上边的单元格</summary>
        public CellMerge VerticalMerge
        {
            set
            {
                Properties.VerticalMerge = value == CellMerge.None ? null
                    : value == CellMerge.First ? new W.VerticalMerge { Val = W.MergedCellValues.Restart } : new W.VerticalMerge();
            }
        }
    }

    public class DocumentBuilder
    {
        private OpenXmlElement _container;
        private OpenXmlElement _before;

        public DocumentBuilder(Document doc)
        {
            Document = doc;
            Font = new Font();
            ParagraphFormat = new ParagraphFormat(this);
            CellFormat = new CellFormat(this);
            W.Paragraph first = doc.Element.Descendants<W.Paragraph>().FirstOrDefault();
            if (first != null) MoveToStart(first); else MoveToDocumentEnd();
        }

        public Document Document { get; private set; }
        public Font Font { get; private set; }
        public ParagraphFormat ParagraphFormat { get; private set; }
        public CellFormat CellFormat { get; private set; }

        internal W.Paragraph CurrentParagraph
        {
            get { return _container as W.Paragraph ?? _container.Ancestors<W.Paragraph>().First(); }
        }

        private void MoveToStart(W.Paragraph para)
        {
            _container = para;
            _before = para.ChildElements.FirstOrDefault(e => !(e is W.ParagraphProperties));
        }

        /// <summary>
        /// characterIndex is ignored, and the cursor always lands at the start of the cell's first
        /// paragraph in this stub. Aspose.Words places the cursor at that character, with a
        /// negative value counting from the end.
        /// </summary>
        public void MoveToCell(int tableIndex, int rowIndex, int columnIndex, int characterIndex)
        {
            var table = (Table)Document.GetChild(NodeType.Table, tableIndex, true);
            OpenXmlElement cell = table.Rows[rowIndex].Cells[columnIndex].Element;
            W.Paragraph para = cell.Elements<W.Paragraph>().FirstOrDefault() ?? cell.AppendChild(new W.Paragraph());
            MoveToStart(para);
        }

        /// <summary>移到行内节点之前；节点是段落时移到段落末尾</summary>
        public void MoveTo(Node node)
        {
            if (node.Element is W.Paragraph)
            {
                _container = node.Element;
                _before = null;
            }
            else
            {
                _container = node.Element.Parent;
                _before = node.Element;
            }
        }

        public void MoveToDocumentEnd()
        {
            OpenXmlElement body = Document.Element;
            W.Paragraph last = body.ChildElements.Where(e => !Node.IsProperty(e)).LastOrDefault() as W.Paragraph;
            if (last == null)
            {
                last = new W.Paragraph();
                W.SectionProperties sectPr = body.Elements<W.SectionProperties>().LastOrDefault();
                if (sectPr != null) sectPr.InsertBeforeSelf(last); else body.AppendChild(last);
            }
            _container = last;
            _before = null;
        }

        private void Insert(OpenXmlElement e)
        {
            if (_before != null) _before.InsertBeforeSelf(e); else _container.AppendChild(e);
        }

        private W.Run NewRun(string text, W.RunProperties rPr)
        {
            var run = new W.Run();
            if (rPr != null) run.AppendChild(rPr);
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) run.AppendChild(new W.Break());
                if (lines[i] != "") run.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            return run;
        }

        public void Write(string text)
        {
            Insert(NewRun(text, Font.ToRunProperties(null)));
        }

        /// <summary>写文字后换段，光标后的内容移入新段落</summary>
        public void Writeln(string text)
        {
            Write(text);
            W.Paragraph para = CurrentParagraph;
            var next = new W.Paragraph();
            if (para.ParagraphProperties != null) next.AppendChild(para.ParagraphProperties.CloneNode(true));
            if (_container == para && _before != null)
            {
                foreach (OpenXmlElement e in para.ChildElements.SkipWhile(e => e != _before).ToList())
                {
                    e.Remove();
                    next.AppendChild(e);
                }
            }
            para.InsertAfterSelf(next);
            MoveToStart(next);
        }

        /// <summary>
        /// isBookmark is ignored, so a bookmark name becomes a relative external link target in
        /// this stub. Aspose.Words links to the bookmark inside the document when isBookmark is
        /// true.
        /// </summary>
        public void InsertHyperlink(string displayText, string urlOrBookmark, bool isBookmark)
        {
            Uri uri;
            if (!Uri.TryCreate(urlOrBookmark, UriKind.Absolute, out uri)) uri = new Uri(urlOrBookmark, UriKind.Relative);
            var link = new W.Hyperlink { History = true, Id = Document.Package.MainDocumentPart.AddHyperlinkRelationship(uri, true).Id };
            link.AppendChild(NewRun(displayText, Font.ToRunProperties(null)));
            Insert(link);
        }

        /// <summary>插入简单 HTML：文字、&lt;font color&gt;、&lt;br /&gt;，字体沿用光标处的 run</summary>
        public void InsertHtml(string html)
        {
            W.RunProperties baseProperties = (_before as W.Run)?.RunProperties;
            var colors = new System.Collections.Generic.Stack<string>();
            foreach (Match token in Regex.Matches(html, "<[^>]*>|[^<]+"))
            {
                string value = token.Value;
                Match tag = Regex.Match(value, "^<\\s*(/?)\\s*(\\w+)([^>]*)>$");
                if (!tag.Success)
                {
                    var rPr = baseProperties != null ? (W.RunProperties)baseProperties.CloneNode(true) : new W.RunProperties();
                    if (colors.Count > 0) rPr.Color = new W.Color { Val = colors.Peek() };
                    Insert(NewRun(System.Net.WebUtility.HtmlDecode(value), rPr));
                    continue;
                }
                bool closing = tag.Groups[1].Value == "/";
                // Tags other than br and font are dropped and only their text is kept, so <b>, <p>
                // or tables give plain runs here. Aspose.Words imports such HTML with its
                // formatting and structure.
                switch (tag.Groups[2].Value.ToLowerInvariant())
                {
                    case "br":
                        Insert(new W.Run(new W.Break()));
                        break;
                    case "font":
                        if (closing)
                        {
                            if (colors.Count > 0) colors.Pop();
                        }
                        else
                        {
                            Match color = Regex.Match(tag.Groups[3].Value, "color\\s*=\\s*['\"]?([#\\w]+)");
                            colors.Push(color.Success ? Font.Hex(ColorTranslator.FromHtml(color.Groups[1].Value)) : (colors.Count > 0 ? colors.Peek() : "000000"));
                        }
                        break;
                }
            }
        }

        public void InsertBreak(BreakType breakType)
        {
            // breakType is ignored and every call inserts a page break, unlike Aspose.Words, which
            // inserts the kind of break asked for.
            Insert(new W.Run(new W.Break { Type = W.BreakValues.Page }));
        }
    }
}
