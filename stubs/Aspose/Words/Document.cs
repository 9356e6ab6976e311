// 替身：Aspose.Words.Document。打开 .docx（Word 97 的 .doc 先经 LibreOffice 转为 .docx），
// 保存为 OOXML（.doc、.docx 同样），保存为 .pdf 或带 PdfSaveOptions 时经 LibreOffice 转换（书签按 OutlineOptions 成为 PDF 书签）。
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Document : CompositeNode
    {
        private readonly MemoryStream _stream;

        public Document(string fileName) : base(null, null)
        {
            byte[] bytes = ZBTools.Stubs.LibreOffice.ReadDocx(fileName);
            _stream = new MemoryStream();
            _stream.Write(bytes, 0, bytes.Length);
            Package = WordprocessingDocument.Open(_stream, true);
        }

        internal WordprocessingDocument Package { get; private set; }

        internal override Document Doc
        {
            get { return this; }
        }

        internal override OpenXmlElement Element
        {
            get { return Package.MainDocumentPart.Document.Body; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.Document; }
        }

        public SectionCollection Sections
        {
            get { return new SectionCollection(this); }
        }

        public Range Range
        {
            get { return new Range(this); }
        }

        /// <summary>把源文档的正文接在本文档末尾</summary>
        public void AppendDocument(Document srcDoc, ImportFormatMode importFormatMode)
        {
            var importer = new NodeImporter(srcDoc, this, importFormatMode);
            OpenXmlElement body = Element;
            W.SectionProperties sectPr = body.Elements<W.SectionProperties>().LastOrDefault();
            foreach (Node node in new Section(srcDoc, srcDoc.Element).Body)
            {
                OpenXmlElement e = importer.ImportNode(node, true).Element;
                if (sectPr != null) sectPr.InsertBeforeSelf(e); else body.AppendChild(e);
            }
        }

        public void Save(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                Save(fileName, new Saving.PdfSaveOptions());
                return;
            }
            // 每个单元格至少要有一个段落（ECMA-376 w:tc），否则 Word 打不开
            foreach (W.TableCell cell in Element.Descendants<W.TableCell>())
            {
                if (!cell.ChildElements.Any(e => e is W.Paragraph || e is W.Table || e is W.SdtBlock))
                    cell.AppendChild(new W.Paragraph());
            }
            Package.MainDocumentPart.Document.Save();
            using (FileStream fs = File.Create(fileName))
            using (Package.Clone(fs))
            {
            }
        }

        /// <summary>
        /// Only OutlineOptions.DefaultBookmarksOutlineLevel is passed on. Every other
        /// PdfSaveOptions setting is ignored in this stub, whereas Aspose.Words applies them.
        /// </summary>
        public void Save(string fileName, Saving.PdfSaveOptions saveOptions)
        {
            string docx = Path.GetTempFileName() + ".docx";
            try
            {
                Save(docx);
                ZBTools.Stubs.LibreOffice.WordToPdf(docx, fileName, saveOptions.OutlineOptions.DefaultBookmarksOutlineLevel);
            }
            finally
            {
                File.Delete(docx);
            }
        }
    }
}
