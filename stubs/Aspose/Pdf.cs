// 替身：Aspose.Pdf。PDFHelper.CombinePDF 与 AddPdfOutline 用到的文档、页、书签与跳转动作，由 iTextSharp 读写。
using System;
using System.Collections.Generic;
using System.IO;
using System.util;
using iTextSharp.text.pdf;

namespace Aspose.Pdf
{
    public class Document
    {
        public Document(string filename)
        {
            PdfReader reader = new PdfReader(File.ReadAllBytes(filename));
            // 书签跳到命名目标的，换成所指的页，书签才能随页复制
            reader.ConsolidateNamedDestinations();
            Pages = new PageCollection();
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                Pages.List.Add(new Page(reader, i));
            }
            Outlines = new OutlineCollection();
            IList<INullValueDictionary<string, object>> bookmarks = SimpleBookmark.GetBookmark(reader);
            if (bookmarks != null)
            {
                foreach (var bookmark in bookmarks) Outlines.Add(FromBookmark(bookmark));
            }
        }

        public PageCollection Pages { get; private set; }

        public OutlineCollection Outlines { get; private set; }

        private OutlineItemCollection FromBookmark(INullValueDictionary<string, object> bookmark)
        {
            var item = new OutlineItemCollection(Outlines);
            item.Title = (string)bookmark["Title"];
            string style = (string)bookmark["Style"] ?? "";
            item.Bold = style.Contains("bold");
            item.Italic = style.Contains("italic");
            string page = (string)bookmark["Page"];
            int number;
            if ((string)bookmark["Action"] == "GoTo" && page != null && int.TryParse(page.Split(' ')[0], out number) && number >= 1 && number <= Pages.Count)
            {
                item.Action = new InteractiveFeatures.GoToAction(Pages[number]);
            }
            var kids = bookmark["Kids"] as IList<INullValueDictionary<string, object>>;
            if (kids != null)
            {
                foreach (var kid in kids) item.Add(FromBookmark(kid));
            }
            return item;
        }

        public void Save(string outputFileName)
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var document = new iTextSharp.text.Document();
                var copy = new PdfCopy(document, ms);
                document.Open();
                foreach (Page page in Pages.List)
                {
                    copy.AddPage(copy.GetImportedPage(page.Reader, page.Number));
                }
                copy.Outlines = ToBookmarks(Outlines.Items);
                document.Close();
                result = ms.ToArray();
            }
            File.WriteAllBytes(outputFileName, result);
        }

        /// <summary>
        /// Bookmarks are rebuilt from Title, Bold, Italic and a GoTo page only, and every target is
        /// written with the Fit view. Other actions and the original zoom are dropped in this stub,
        /// whereas Aspose.Pdf saves the loaded outline as it was.
        /// </summary>
        private IList<INullValueDictionary<string, object>> ToBookmarks(List<OutlineItemCollection> items)
        {
            var list = new List<INullValueDictionary<string, object>>();
            foreach (OutlineItemCollection item in items)
            {
                var bookmark = new NullValueDictionary<string, object>();
                bookmark["Title"] = item.Title ?? "";
                string style = ((item.Bold ? "bold " : "") + (item.Italic ? "italic" : "")).Trim();
                if (style != "") bookmark["Style"] = style;
                int index = item.Action == null ? -1 : Pages.List.IndexOf(item.Action.Page);
                if (index >= 0)
                {
                    bookmark["Action"] = "GoTo";
                    bookmark["Page"] = (index + 1) + " Fit";
                }
                if (item.Children.Count > 0)
                {
                    bookmark["Open"] = "true";
                    bookmark["Kids"] = ToBookmarks(item.Children);
                }
                list.Add(bookmark);
            }
            return list;
        }
    }

    public class Page
    {
        internal Page(PdfReader reader, int number)
        {
            Reader = reader;
            Number = number;
        }

        internal PdfReader Reader { get; private set; }

        /// <summary>
        /// Number is internal in this stub, whereas Aspose.Pdf exposes Page.Number publicly.
        /// </summary>
        internal int Number { get; private set; }
    }

    public class PageCollection
    {
        internal readonly List<Page> List = new List<Page>();

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>页号从1开始</summary>
        public Page this[int index]
        {
            get
            {
                if (index < 1 || index > List.Count) throw new IndexOutOfRangeException("页号超出范围：" + index);
                return List[index - 1];
            }
        }

        /// <summary>追加另一文档的全部页</summary>
        public void Add(PageCollection pages)
        {
            List.AddRange(pages.List);
        }
    }

    public class OutlineCollection
    {
        internal readonly List<OutlineItemCollection> Items = new List<OutlineItemCollection>();

        /// <summary>书签序号从1开始</summary>
        public OutlineItemCollection this[int index]
        {
            get
            {
                if (index < 1 || index > Items.Count) throw new IndexOutOfRangeException("书签序号超出范围：" + index);
                return Items[index - 1];
            }
        }

        public void Add(OutlineItemCollection outline)
        {
            Items.Add(outline);
        }

        /// <summary>删除全部书签</summary>
        public void Delete()
        {
            Items.Clear();
        }
    }

    public class OutlineItemCollection
    {
        internal readonly List<OutlineItemCollection> Children = new List<OutlineItemCollection>();

        public OutlineItemCollection(OutlineCollection outlines)
        {
        }

        public string Title { get; set; }
        public bool Italic { get; set; }
        public bool Bold { get; set; }
        public InteractiveFeatures.GoToAction Action { get; set; }

        /// <summary>添加下级书签</summary>
        public void Add(OutlineItemCollection outline)
        {
            Children.Add(outline);
        }
    }
}

namespace Aspose.Pdf.InteractiveFeatures
{
    public class GoToAction
    {
        public GoToAction(Page page)
        {
            Page = page;
        }

        public Page Page { get; private set; }
    }
}
