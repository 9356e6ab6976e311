// 替身：Aspose.Words.Tables（表格、行、单元格及其集合，合并方式），建立在 DocumentFormat.OpenXml 之上。
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Tables
{
    public enum CellMerge
    {
        None = 0,
        First = 1,
        Previous = 2,
    }

    public enum CellVerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
    }

    public class Table : CompositeNode
    {
        internal Table(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Table; }
        }

        public RowCollection Rows
        {
            get { return new RowCollection(this); }
        }
    }

    public class Row : CompositeNode
    {
        internal Row(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Row; }
        }

        public CellCollection Cells
        {
            get { return new CellCollection(this); }
        }
    }

    public class Cell : CompositeNode
    {
        internal Cell(Document doc, OpenXmlElement element) : base(doc, element)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Cell; }
        }
    }

    public class RowCollection
    {
        private readonly Table _table;

        internal RowCollection(Table table)
        {
            _table = table;
        }

        private List<W.TableRow> List
        {
            get { return _table.Element.Elements<W.TableRow>().ToList(); }
        }

        public int Count
        {
            get { return List.Count; }
        }

        public Row this[int index]
        {
            // A negative index throws here, whereas Aspose.Words node collections count a negative
            // index back from the end.
            get { return new Row(_table.Document, List[index]); }
        }

        /// <summary>插入行，使其成为第index行</summary>
        public void Insert(int index, Node node)
        {
            List<W.TableRow> rows = List;
            if (index < rows.Count) rows[index].InsertBeforeSelf(node.Element);
            else if (rows.Count > 0) rows[rows.Count - 1].InsertAfterSelf(node.Element);
            else _table.Element.AppendChild(node.Element);
        }

        public void Remove(Node node)
        {
            if (node.Element.Parent == _table.Element) node.Element.Remove();
        }

        public void RemoveAt(int index)
        {
            List[index].Remove();
        }
    }

    public class CellCollection : IEnumerable
    {
        private readonly Row _row;

        internal CellCollection(Row row)
        {
            _row = row;
        }

        public Cell this[int index]
        {
            // As with rows, a negative index throws here rather than counting from the end as in
            // Aspose.Words.
            get { return new Cell(_row.Document, _row.Element.Elements<W.TableCell>().ElementAt(index)); }
        }

        public IEnumerator GetEnumerator()
        {
            return _row.Element.Elements<W.TableCell>().Select(c => new Cell(_row.Document, c)).ToList().GetEnumerator();
        }
    }
}
