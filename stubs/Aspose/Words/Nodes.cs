// 替身：Aspose.Words 的节点模型，建立在 DocumentFormat.OpenXml 之上（见 README）。
// 只有 YDWord.cs、PDFHelper.cs 用到的成员：文档、节、正文、段落、表格、行、单元格、克隆、插入、删除、查找子节点、导入节点。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum NodeType
    {
        Any = 0,
        Document = 1,
        Section = 2,
        Body = 3,
        Table = 5,
        Row = 6,
        Cell = 7,
        Paragraph = 8,
        Run = 21,
        StructuredDocumentTag = 28,
    }

    public enum ImportFormatMode
    {
        UseDestinationStyles = 0,
        KeepSourceFormatting = 1,
        KeepDifferentStyles = 2,
    }

    public abstract class Node
    {
        private readonly Document _doc;
        private readonly OpenXmlElement _element;

        internal Node(Document doc, OpenXmlElement element)
        {
            _doc = doc;
            _element = element;
        }

        internal virtual Document Doc
        {
            get { return _doc; }
        }

        internal virtual OpenXmlElement Element
        {
            get { return _element; }
        }

        public abstract NodeType NodeType { get; }

        public Document Document
        {
            get { return Doc; }
        }

        /// <summary>
        /// A body's parent comes from the w:document element, so it is never a Section here, unlike
        /// Aspose.Words, where a body's parent is its section.
        /// </summary>
        public CompositeNode ParentNode
        {
            get { return Wrap(Doc, Element.Parent) as CompositeNode; }
        }

        /// <summary>前一个节点（段落属性等不是节点）</summary>
        public Node PreviousSibling
        {
            get
            {
                for (OpenXmlElement e = Element.PreviousSibling(); e != null; e = e.PreviousSibling())
                {
                    if (!IsProperty(e)) return Wrap(Doc, e);
                }
                return null;
            }
        }

        public Node Clone(bool isCloneChildren)
        {
            return Wrap(Doc, Element.CloneNode(isCloneChildren));
        }

        public void Remove()
        {
            Element.Remove();
        }

        /// <summary>属性元素（段落、行、单元格、表格属性等）不算节点</summary>
        internal static bool IsProperty(OpenXmlElement e)
        {
            return e is W.ParagraphProperties || e is W.RunProperties || e is W.TableProperties || e is W.TableGrid
                || e is W.TableRowProperties || e is W.TableCellProperties || e is W.SectionProperties || e is W.TablePropertyExceptions;
        }

        /// <summary>
        /// Each call makes a new wrapper, so the same element fetched twice gives two distinct
        /// objects, while in Aspose.Words a node is a single object that compares equal by
        /// reference.
        /// </summary>
        internal static Node Wrap(Document doc, OpenXmlElement e)
        {
            if (e == null) return null;
            if (e is W.Body) return new Body(doc, e);
            if (e is W.Paragraph) return new Paragraph(doc, e);
            if (e is W.Table) return new Tables.Table(doc, e);
            if (e is W.TableRow) return new Tables.Row(doc, e);
            if (e is W.TableCell) return new Tables.Cell(doc, e);
            if (e is W.Run) return new Run(doc, e);
            if (e is W.Document) return doc;
            return new OtherNode(doc, e);
        }
    }

    public class CompositeNode : Node, IEnumerable
    {
        internal CompositeNode(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Any; }
        }

        public bool HasChildNodes
        {
            get { return Element.ChildElements.Any(e => !IsProperty(e)); }
        }

        /// <summary>第index个指定类型的子节点，deep时按文档顺序查找全部后代；没有时为null</summary>
        public Node GetChild(NodeType nodeType, int index, bool isDeep)
        {
            IEnumerable<OpenXmlElement> candidates = isDeep ? Element.Descendants() : Element.ChildElements;
            // A negative index gives null here through ElementAtOrDefault, whereas Aspose.Words
            // counts a negative index back from the last matching child.
            OpenXmlElement found = candidates.Where(e => !IsProperty(e)).Select(e => Wrap(Doc, e))
                .Where(n => nodeType == NodeType.Any || n.NodeType == nodeType).Select(n => n.Element).ElementAtOrDefault(index);
            return Wrap(Doc, found);
        }

        public void RemoveAllChildren()
        {
            foreach (OpenXmlElement e in Element.ChildElements.Where(e => !IsProperty(e)).ToList())
            {
                e.Remove();
            }
        }

        public Node InsertAfter(Node newChild, Node refChild)
        {
            // This stub does not check that newChild belongs to this document or is detached,
            // while Aspose.Words throws for a node made by another document and first removes a
            // child that is already in the tree.
            if (refChild == null)
                Element.InsertAt(newChild.Element, Element.ChildElements.TakeWhile(IsProperty).Count());
            else
                refChild.Element.InsertAfterSelf(newChild.Element);
            return newChild;
        }

        public IEnumerator GetEnumerator()
        {
            return Element.ChildElements.Where(e => !IsProperty(e)).Select(e => Wrap(Doc, e)).ToList().GetEnumerator();
        }
    }

    /// <summary>其他节点（书签、域等），只随父节点复制和删除</summary>
    internal class OtherNode : CompositeNode
    {
        internal OtherNode(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return Element is W.SdtBlock || Element is W.SdtRun ? NodeType.StructuredDocumentTag : NodeType.Any; }
        }
    }

    public class Run : Node
    {
        internal Run(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Run; }
        }
    }

    public class Paragraph : CompositeNode
    {
        internal Paragraph(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public Paragraph(Document doc) : base(doc, new W.Paragraph())
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Paragraph; }
        }

        /// <summary>节的最后一个段落</summary>
        public bool IsEndOfSection
        {
            get
            {
                if (!(Element.Parent is W.Body)) return false;
                for (OpenXmlElement e = Element.NextSibling(); e != null; e = e.NextSibling())
                {
                    if (!IsProperty(e)) return false;
                }
                return true;
            }
        }
    }

    public class Body : CompositeNode
    {
        internal Body(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Body; }
        }
    }

    /// <summary>OOXML 正文只有一个 w:body，这里作为唯一的节</summary>
    public class Section : CompositeNode
    {
        internal Section(Document doc, OpenXmlElement body) : base(doc, body)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Section; }
        }

        public Body Body
        {
            get { return new Body(Doc, Element); }
        }
    }

    public class SectionCollection : IEnumerable
    {
        private readonly Document _doc;

        internal SectionCollection(Document doc)
        {
            _doc = doc;
        }

        public IEnumerator GetEnumerator()
        {
            // This is always a single section over the body, unlike Aspose.Words, which gives one
            // Section for each section break.
            return new[] { new Section(_doc, _doc.Element) }.GetEnumerator();
        }
    }

    public class NodeImporter
    {
        private readonly Document _src;
        private readonly Document _dst;
        private readonly ImportFormatMode _mode;

        public NodeImporter(Document srcDoc, Document dstDoc, ImportFormatMode importFormatMode)
        {
            _src = srcDoc;
            _dst = dstDoc;
            _mode = importFormatMode;
        }

        /// <summary>
        /// 复制源文档的节点供目标文档插入：超链接与图片的关系、缺少的样式一并带入目标文档
        /// </summary>
        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            OpenXmlElement e = srcNode.Element.CloneNode(isImportChildren);
            MainDocumentPart srcPart = _src.Package.MainDocumentPart, dstPart = _dst.Package.MainDocumentPart;
            foreach (W.Hyperlink link in e.Descendants<W.Hyperlink>().Where(h => h.Id != null))
            {
                HyperlinkRelationship rel = srcPart.HyperlinkRelationships.FirstOrDefault(r => r.Id == link.Id.Value);
                if (rel != null) link.Id = dstPart.AddHyperlinkRelationship(rel.Uri, rel.IsExternal).Id;
            }
            foreach (DocumentFormat.OpenXml.Drawing.Blip blip in e.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Where(b => b.Embed != null))
            {
                var image = srcPart.GetPartById(blip.Embed.Value) as ImagePart;
                if (image == null) continue;
                ImagePart copy = dstPart.AddImagePart(image.ContentType);
                using (Stream data = image.GetStream()) copy.FeedData(data);
                blip.Embed = dstPart.GetIdOfPart(copy);
            }
            if (_mode != ImportFormatMode.UseDestinationStyles) CopyStyles(e, srcPart, dstPart);
            return Node.Wrap(_dst, e);
        }

        private static void CopyStyles(OpenXmlElement e, MainDocumentPart srcPart, MainDocumentPart dstPart)
        {
            if (srcPart.StyleDefinitionsPart == null) return;
            var ids = e.Descendants<W.ParagraphStyleId>().Select(s => s.Val?.Value)
                .Concat(e.Descendants<W.RunStyle>().Select(s => s.Val?.Value))
                .Concat(e.Descendants<W.TableStyle>().Select(s => s.Val?.Value)).Where(id => id != null).Distinct();
            W.Styles dstStyles = (dstPart.StyleDefinitionsPart ?? dstPart.AddNewPart<StyleDefinitionsPart>()).Styles;
            if (dstStyles == null) dstPart.StyleDefinitionsPart.Styles = dstStyles = new W.Styles();
            foreach (string id in ids)
            {
                // A style whose id already exists in the destination is kept as it is, whereas
                // Aspose.Words with KeepSourceFormatting copies the differing source style under a
                // new name.
                if (dstStyles.Elements<W.Style>().Any(s => s.StyleId == id)) continue;
                W.Style style = srcPart.StyleDefinitionsPart.Styles.Elements<W.Style>().FirstOrDefault(s => s.StyleId == id);
                if (style != null) dstStyles.AppendChild(style.CloneNode(true));
            }
        }
    }
}
