/*
 * Fills Word templates for tender, Q&A, guarantee, scoring and bid documents using Aspose.Words.
 * Most public entry points copy a template to the destination path, open the copy and replace
 * {Name} placeholders from parallel name/value ArrayLists (GetTBFile uses a dictionary built from
 * them). They grow template tables by cloning rows and writing cells through a DocumentBuilder,
 * then save over the copy. List-shaped values are JSON; they are wrapped as
 * {"root":{"TotalRows":...}} and turned into XML with Json.NET so rows can be filtered by isSelect
 * through XPath. Two static fields pass the contract path and the replacement text into the nested
 * replace callbacks, so each must be set just before the Replace call that reads it.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;

using ZBTools.BLL;
using Newtonsoft.Json;
using Aspose.Words;
using Aspose.Words.Tables;
using Aspose.Words.Replacing;

namespace ZBTools
{
    /// <summary>
    /// Every member is static. The replace callbacks read static fields, so two document builds in
    /// this class must not run at the same time.
    /// </summary>
    public class YDWord
    {
        /// <summary>
        /// Path of the Word file that InsertDocumentAtReplaceHandler loads for every
        /// [CONTRACTCONTENTREPLACE] match. GetZBDocFile and GetDYDocFile assign it immediately
        /// before the Replace that uses it.
        /// </summary>
        private static string m_ContractPath = string.Empty;
        /// <summary>
        /// Text that both HTML evaluators insert at a match. GetDYDocFile and SetReplaceWithNewLine
        /// assign it right before each Replace, so every match in that pass gets the same value.
        /// </summary>
        private static string m_ReplaceValue = string.Empty;

        /// <summary>
        /// 获取答疑说明文件
        /// </summary>
        /// <returns></returns>
        public static string GetDYDescriptionFile(string strTempletPath, string strDestPath,
            ref ArrayList ArrName, ref ArrayList ArrDYOldValue, ref ArrayList ArrDYNewValue,
            ref ArrayList ArrDocumentName, ref ArrayList ArrParaName, string strCusWordPath)
        {
            // Starts as true, so only the empty case below can cancel the build.
            bool bflag = true;
            // The prompt appears only when there are no change items and the custom Word file does
            // not exist. With no items but an existing custom file, the build goes ahead without
            // asking.
            if ((ArrName.Count < 1) && (!File.Exists(strCusWordPath)))//如果没有变更内容，提示是否生成空白的答疑文件
            {
                // OK keeps bflag true and an empty table is produced. Cancel clears it and the
                // method returns before anything is copied.
                DialogResult drResult = MessageBox.Show("答疑说明文件没有内容，确认制作空白的答疑说明PDF文件吗？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (DialogResult.OK == drResult)
                {
                    bflag = true;
                }
                else
                {
                    bflag = false;
                }
            }

            // An empty string tells the caller nothing was generated. In this case the destination
            // file is not created.
            if (!bflag) return "";

            string strDir = Path.GetDirectoryName(strDestPath);
            // Creates the destination folder on demand so File.Copy does not fail on a new project
            // folder.
            if (!Directory.Exists(strDir)) Directory.CreateDirectory(strDir);
            // Copies the template with overwrite. Every edit goes to this copy, which is then
            // opened, so the template file is never changed.
            File.Copy(strTempletPath, strDestPath, true);
            Document doc = new Document(strDestPath);
            DocumentBuilder builder = new DocumentBuilder(doc);
            // The description table is the first table in the copy. AddTableRow grows it by
            // cloning its last row.
            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);
            try
            {
                // ArrDYOldValue, ArrDYNewValue, ArrDocumentName and ArrParaName are indexed with
                // the same n, so each must hold at least ArrName.Count items.
                for (int n = 0; n < ArrName.Count; n++)
                {
                    // Table row 0 is the header, so item n goes to row n+1, and the same number is
                    // shown as the sequence number. For example, the third item (n = 2) fills row
                    // 3 and shows "3".
                    int nTemp = n + 1;
                    string strENodeName = ArrName[n].ToString();
                    // Converts break tags to "\n" so the text written into the cell keeps its line
                    // structure.
                    string strOldValue = ReplaceBRToWriteLine(ArrDYOldValue[n].ToString());
                    string strNewValue = ReplaceBRToWriteLine(ArrDYNewValue[n].ToString());
                    // The chapter cell shows the document name and the paragraph name on two
                    // lines.
                    string strChapName = string.Format("{0}\n{1}", ArrDocumentName[n].ToString(), ArrParaName[n].ToString());


                    // Each pass appends an emptied copy of the current last row, while the data
                    // goes to row n+1. The template's own data row therefore takes the first item,
                    // and one blank row stays at the end.
                    AddTableRow(curTable);
                    // Columns are filled in this order: sequence, item name, chapter, old value,
                    // new value. AddDYDescriptionCell does not clear the cells first.
                    AddDYDescriptionCell(builder, nTemp, nTemp.ToString(), strChapName, strENodeName, strOldValue, strNewValue);
                }

                builder.MoveToDocumentEnd();
                if (!String.IsNullOrEmpty(strCusWordPath))
                {
                    // Appends the custom file after the filled table and keeps its own formatting.
                    // If the path is set but the file is missing, it is skipped without a message.
                    if (System.IO.File.Exists(strCusWordPath))
                        doc.AppendDocument(new Document(strCusWordPath), ImportFormatMode.KeepSourceFormatting);
                }

                doc.Save(strDestPath);
            }
            catch (Exception xe)
            {
                // After a failure the path is still returned. The file then holds whatever was
                // last saved, which can be the plain template copy.
                MessageBox.Show(xe.Message);
            }
            return strDestPath;
        }

        /// <summary>
        /// 获取招标内容文件
        /// </summary>
        /// <returns></returns>
        public static string GetZBDocFile(string strProjectDir, string strTempletPath, string strDestPath,
            ref ArrayList ArrName, ref ArrayList ArrValue)
        {
            //模板文件以及章节文本
            string strTempletPath2 = Path.GetDirectoryName(strTempletPath);
            // The template folder is where the standard contract template is looked up. The
            // destination folder receives its filled copy.
            string strDestPath2 = Path.GetDirectoryName(strDestPath);

            // Any copy failure, such as a missing template, no access or a locked destination, is
            // rethrown with one fixed message. The original exception is not attached.
            try
            {
                File.Copy(strTempletPath, strDestPath, true);
            }
            catch (Exception)
            {
                throw new Exception("模板文件不存在或者没有访问权限！");
            }
            //如果是自拟，就判断是否上传了第四章合同文件
            if (!CheckHasContractFile(ArrName, ArrValue, strProjectDir))
            {
                MessageBox.Show("未上传第四章合同自拟文本！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }

            // Reopens the copy. From here on every change is made in memory until the Save at the
            // end.
            Document docDest = new Document(strDestPath);
            //替换模板中的标记内容
            SetTempletReplace(docDest, ArrName, ArrValue, true);

            //复制评标办法并替换投标人的破废标过程中汇总表
            SetPFMethodToWord(docDest, ArrName, ArrValue);

            //获取模板文件、并复制到指定目录
            string strTemplet = string.Empty;
            string strCopyFileName = string.Empty;

            //如果是采用合同范本，就需要插入该文件
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("0"))
            {
                strTemplet = Path.Combine(strTempletPath2, "第四章合同范本.doc");
                strCopyFileName = Path.Combine(strDestPath2, "第四章合同范本.doc");
                // The filled contract copy gets the same placeholder values and the extra payment
                // rows before it is inserted.
                GetContactTempletFile(strTemplet, strCopyFileName, ArrName, ArrValue);
            }
            else
            {
                strCopyFileName = Path.Combine(strProjectDir, "word\\第四章合同条款及格式自拟.doc");
            }

            // Must be assigned before the Replace below, because the callback reads it when a
            // marker is found.
            m_ContractPath = strCopyFileName;
            //把第四章合同自拟的内容插入到原替换位置
            docDest.Range.Replace(new Regex("\\[CONTRACTCONTENTREPLACE\\]"), new InsertDocumentAtReplaceHandler(), false);

            // Saves over the copy made at the start. The contract file itself stays as a separate
            // document on disk.
            docDest.Save(strDestPath);

            return strDestPath;
        }

        /// <summary>
        /// 检测是否有合同自拟文本
        /// </summary>
        /// <returns></returns>
        public static bool CheckHasContractFile(ArrayList ArrName, ArrayList ArrValue, string strPrjDir)
        {
            // Returns false only when the contract-format item is "1" and the self-drafted file is
            // missing under the project's word folder. Every other value, an absent item included,
            // returns true.
            string strCopyTargetFile = string.Empty;
            //如果是自拟，就判断是否上传了第四章合同文件
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("1"))
            {
                strCopyTargetFile = Path.Combine(strPrjDir, "word\\第四章合同条款及格式自拟.doc");

                if (System.IO.File.Exists(strCopyTargetFile))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 获取保证金文件
        /// </summary>
        /// <returns></returns>
        public static string GetBZJFile(string strTempletPath, string strDestPath, ArrayList ArrName, ArrayList ArrValue)
        {
            // No try/catch here, so a missing template or a failed save throws to the caller.
            // bHasTable is false, so no supplementary-items rows are added.
            File.Copy(strTempletPath, strDestPath, true);
            Document doc = new Document(strDestPath);
            SetTempletReplace(doc, ArrName, ArrValue, false);
            doc.Save(strDestPath);
            return strDestPath;
        }

        /// <summary>
        /// 插入预存的合同文件到相应的位置
        /// </summary>
        private static string GetContactTempletFile(string strTempletPath, string strDestPath, ArrayList ArrName, ArrayList ArrValue)
        {
            // Overwrites any earlier copy in the destination folder. The returned path is not used
            // by the callers in this class.
            File.Copy(strTempletPath, strDestPath, true);
            Document doc = new Document(strDestPath);
            SetTempletReplace(doc, ArrName, ArrValue, false);
            // Raw JSON of the extra payment items. It is "" when the item is absent, and how that
            // is handled depends on the ZBBLL conversion.
            string strPayJson = GetBiaoShuValue("支付酬金其他支付", ArrName, ArrValue);//支付酬金其他支付
            // Payment rows go into the second table of the contract copy, after the placeholders
            // are replaced.
            SetContractPayItemsToWord(doc, strPayJson);
            doc.Save(strDestPath);
            return strDestPath;
        }

        /// <summary>
        /// 插入合同文件到原替换位置
        /// </summary>
        /// <param name="insertAfterNode"></param>
        /// <param name="srcDoc"></param>
        private static void InsertDocument(Node insertAfterNode, Document srcDoc)
        {
            // Make sure that the node is either a pargraph or table.
            if (!insertAfterNode.NodeType.Equals(NodeType.Paragraph) && !insertAfterNode.NodeType.Equals(NodeType.Table))
                throw new ArgumentException("定义的插入节点有误！");

            // New nodes become siblings after the marker in the marker's own parent, so the
            // contract lands exactly where the marker stood, including inside a table cell.
            CompositeNode parentNode = insertAfterNode.ParentNode;
            // The importer maps source nodes into the destination document and keeps the source
            // formatting. One importer is shared by all nodes.
            NodeImporter importer = new NodeImporter(srcDoc, insertAfterNode.Document, ImportFormatMode.KeepSourceFormatting);

            //Loop through all sections in the source document.
            foreach (Section srcSection in srcDoc.Sections)
            {
                //Loop through all block level nodes (paragraphs and tables) in the body of the section
                foreach (Node srcNode in srcSection.Body)
                {
                    //Ignore dummy empty paragraph
                    if (srcNode.NodeType.Equals(NodeType.Paragraph))
                    {
                        Paragraph para = (Paragraph)srcNode;

                        // Skips only the final empty paragraph of each section. Empty paragraphs
                        // elsewhere are copied, and headers, footers and section settings are not
                        // copied at all.
                        if (para.IsEndOfSection && (!para.HasChildNodes))
                        {
                            continue;
                        }
                    }

                    //This creates a clone of the node, suitable for insertion into the destination document.
                    Node newNode = importer.ImportNode(srcNode, true);

                    // Insert new node after the reference node.
                    parentNode.InsertAfter(newNode, insertAfterNode);
                    // Moving the anchor to the node just inserted keeps the source order. With
                    // source nodes A, B, C the result is marker, A, B, C. Keeping the original
                    // anchor would give marker, C, B, A.
                    insertAfterNode = newNode;
                }
            }
        }

        /// <summary>
        /// 从数组集合中探测出相应的值
        /// </summary>
        private static string GetBiaoShuValue(string strItemName, ArrayList ArrName, ArrayList ArrValue)
        {
            // Linear search where the first matching name wins. The culture-aware, case-sensitive
            // comparison returns "" when the name is absent. ArrValue must be at least as long as
            // ArrName.
            string strGetValue = string.Empty;
            for (int i = 0; i < ArrName.Count; i++)
            {
                if (0 == string.Compare(strItemName, ArrName[i].ToString()))
                {
                    strGetValue = ArrValue[i].ToString();
                    break;
                }
            }
            return strGetValue;
        }

        /// <summary>
        /// 获取答疑文件
        /// </summary>
        /// <returns></returns>
        public static string GetDYDocFile(string strProjectDir, string strTempletPath, string strDestPath,
            ref ArrayList ArrName, ref ArrayList ArrValue, ref ArrayList ArrDYName,
            ref ArrayList ArrDYOldValue, ref ArrayList ArrDYNewValue, ref ArrayList ArrDocumentName)
        {
            //模板文件以及章节文本
            string strTempletPath2 = Path.GetDirectoryName(strTempletPath);
            // The template folder is where the standard contract template is looked up, and the
            // destination folder receives its filled copy, as in GetZBDocFile.
            string strDestPath2 = Path.GetDirectoryName(strDestPath);

            try
            {
                // Any copy failure is rethrown with one fixed message, and the original exception
                // is not attached.
                File.Copy(strTempletPath, strDestPath, true);
            }
            catch (Exception)
            {
                throw new Exception("模板文件不存在或者没有访问权限！");
            }

            //如果是自拟，就判断是否上传了第四章合同文件
            if (!CheckHasContractFile(ArrName, ArrValue, strProjectDir))
            {
                MessageBox.Show("未上传第四章合同自拟文本！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }

            Document docDest = new Document(strDestPath);

            #region 需要对一些非char类型的值进行替换
            // The Q&A change values are written first, in red. The plain pass in SetTempletReplace
            // runs later and finds those placeholders already gone, so changed items keep their
            // new values and their highlight.
            for (int n = 0; n < ArrDYName.Count; n++)
            {
                // The braced name is used as a regular expression. A brace not followed by a
                // quantifier matches literally, but other regex characters in a name, such as
                // parentheses, change what matches.
                string strName = "{" + ArrDYName[n].ToString() + "}";
                // ArrDYNewValue is indexed in step with ArrDYName, so it must be at least as long.
                string strValue = ArrDYNewValue[n].ToString();

                if (0 == strName.CompareTo("{投标人提出疑问或澄清的截止时间}"))
                {
                    // The deadline values are shown in Chinese date form. An empty value stays
                    // empty, and text that cannot be parsed throws.
                    strValue = GetChineseDate(strValue, 0);
                }
                if (0 == strName.CompareTo("{投标截止时间}"))
                {
                    strValue = GetChineseDate(strValue, 0);
                }

                // Assigned just before the Replace, because ReplaceWithHtmlEvaluator reads this
                // field for every match.
                m_ReplaceValue = strValue;
                docDest.Range.Replace(new Regex(strName), new ReplaceWithHtmlEvaluator(), false);
            }
            #endregion

            //替换模板中的标记内容
            SetTempletReplace(docDest, ArrName, ArrValue, true);

            //复制评标办法
            SetPFMethodToWord(docDest, ArrName, ArrValue);

            //获取模板文件、并复制到指定目录
            string strTemplet = string.Empty;
            string strCopyFileName = string.Empty;

            //如果是采用合同范本，就需要插入该文件
            if (0 == GetBiaoShuValue("采用合同格式", ArrName, ArrValue).CompareTo("0"))
            {
                strTemplet = Path.Combine(strTempletPath2, "第四章合同范本.doc");
                strCopyFileName = Path.Combine(strDestPath2, "第四章合同范本.doc");
                // Fills the standard contract copy the same way as GetZBDocFile.
                GetContactTempletFile(strTemplet, strCopyFileName, ArrName, ArrValue);
            }
            else
            {
                strCopyFileName = Path.Combine(strProjectDir, "word\\第四章合同条款及格式自拟.doc");
            }

            // Must be assigned before the marker Replace so the callback opens the right file.
            m_ContractPath = strCopyFileName;

            //把第四章合同自拟的内容插入到原替换位置
            docDest.Range.Replace(new Regex("\\[CONTRACTCONTENTREPLACE\\]"), new InsertDocumentAtReplaceHandler(), false);

            docDest.Save(strDestPath);

            return strDestPath;
        }

        /// <summary>
        /// Walks the name/value pairs in order and wraps each name in braces. Names on the list
        /// below go through the HTML evaluator, which keeps line breaks and colours the text blue.
        /// All other names use a plain text replace. bHasTable switches on the supplementary-items
        /// rows in the first table.
        /// </summary>
        public static void SetTempletReplace(Document adoc, ArrayList ArrName, ArrayList ArrValue, bool bHasTable)
        {
            for (int z = 0; z < ArrName.Count; z++)
            {
                // ArrValue is indexed in step with ArrName, so it needs at least as many entries.
                string strName = "{" + ArrName[z].ToString() + "}";
                string strValue = ArrValue[z].ToString();

                //不需要替换换行符的类型
                bool bNeedReplace = false;
                if (0 == strName.CompareTo("{投标人资质条件业绩要求描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{联合体投标描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{踏勘现场描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{投标保证金形式描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{投标保证金具体描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理大纲是否采用暗标评审描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理大纲横向暗标评审编制要求}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{投标人参加开标会人员要求描述}")) { bNeedReplace = true; }

                if (0 == strName.CompareTo("{第三章联合体投标描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{评标基准价计算方法描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{第三章投标人资质条件业绩要求描述}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲施工阶段的工程监理}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲其他阶段的相关服务}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲勘察阶段}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲设计阶段}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲保修阶段}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理任务大纲其他}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理规范}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{工程专业规范}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{技术规范内容}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理范围}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{监理其他阶段服务范围}")) { bNeedReplace = true; }

                if (0 == strName.CompareTo("{第三章监理范围}")) { bNeedReplace = true; }
                if (0 == strName.CompareTo("{第三章监理其他阶段服务范围}")) { bNeedReplace = true; }

                //单独处理格式
                if (bHasTable)
                {
                    // Appends the JSON items as rows to the first table. The placeholder text
                    // itself, if present, is still replaced afterwards with the raw value by the
                    // plain replace below.
                    if (0 == strName.CompareTo("{第二章需要补充的其他内容}"))
                    {
                        SetPlusItemsToWord(adoc, strValue);
                    }
                }

                if (0 == strName.CompareTo("{投标人提出疑问或澄清的截止时间}"))
                {
                    // Converted before either replace path, so the document gets the Chinese date
                    // form. An empty value yields an empty string.
                    strValue = GetChineseDate(strValue, 0);
                }
                if (0 == strName.CompareTo("{投标截止时间}"))
                {
                    strValue = GetChineseDate(strValue, 0);
                }

                if (bNeedReplace)
                {
                    // Goes through a regex and callback replace, which inserts HTML at each match
                    // instead of plain text.
                    SetReplaceWithNewLine(adoc, strName, strValue);
                }
                else
                {
                    // The two false arguments make this a case-insensitive, non-whole-word replace
                    // of every occurrence.
                    adoc.Range.Replace(strName, strValue, false, false);
                }
            }
        }

        /// <summary>
        /// 进行文档替换，并处理字符串中的换行符
        /// </summary>
        private static void SetReplaceWithNewLine(Document adoc, string strReplaceRegex, string strReplaceValue)
        {
            // Sets the shared value the callback reads. The placeholder text is used as a regex
            // pattern, not as a literal string.
            m_ReplaceValue = strReplaceValue;
            adoc.Range.Replace(new Regex(strReplaceRegex), new ReplaceWithHtmlBREvaluator(), false);
        }

        /// <summary>
        /// 设置第二章需要补充的其他内容JSON项
        /// </summary>
        /// <param name="aDoc"></param>
        /// <param name="strJson"></param>
        public static void SetPlusItemsToWord(Document aDoc, string strJson)
        {
            // The supplementary items always go into the first table of the document. Table index
            // 0 passed to AddTableCellText below refers to the same table.
            Table curTable = (Aspose.Words.Tables.Table)aDoc.GetChild(NodeType.Table, 0, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            ZBBLL adapter = new ZBBLL();
            DataTable detailTable = adapter.GetMultiRowDataTableFromJson(strJson);

            // The appended row gets the index equal to the old row count. For example, with 5 rows
            // (0–4) the note row becomes row 5 and the first item goes to row 6.
            int nStartIndex = curTable.Rows.Count;
            AddTableRow(curTable);
            // The note row merges its three cells horizontally: the first cell starts the merge
            // and the next two continue it.
            AddTableCellText(builder, 0, nStartIndex, 0, "注：本表下列内容为招标人需要补充的其它内容，不做为评标依据和评标标准使用。", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First);
            AddTableCellText(builder, 0, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.Previous);
            AddTableCellText(builder, 0, nStartIndex, 2, "", "", ParagraphAlignment.Left, false, Color.Black, CellMerge.Previous);
            nStartIndex++;

            // When the JSON holds no items, only the note row is added.
            if (detailTable.Rows.Count < 1) return;

            for (int nIndex = 0; nIndex < detailTable.Rows.Count; nIndex++)
            {
                // The new row clones the current last row, which for the first item is the merged
                // note row. Setting First on all three cells below gives the item three separate
                // cells again.
                AddTableRow(curTable);
                AddTableCellText(builder, 0, nStartIndex + nIndex, 0, detailTable.Rows[nIndex]["Xh"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 0, nStartIndex + nIndex, 1, detailTable.Rows[nIndex]["TKName"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 0, nStartIndex + nIndex, 2, detailTable.Rows[nIndex]["TKContent"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First);
            }
        }

        /// <summary>
        /// 插入支付酬金其他支付
        /// </summary>
        public static void SetContractPayItemsToWord(Document aDoc, string strJson)
        {
            // Payment items go into the second table of the contract document. Table index 1
            // passed to AddTableCellText refers to the same table.
            Table curTable = (Aspose.Words.Tables.Table)aDoc.GetChild(NodeType.Table, 1, true);
            DocumentBuilder builder = new DocumentBuilder(aDoc);
            ZBBLL adapter = new ZBBLL();
            DataTable detailTable = adapter.GetContractRowDataTableFromJson(strJson);

            int nStartIndex = curTable.Rows.Count;
            // Rows are inserted before the last row, which stays at the bottom. With 6 rows (0–5),
            // nInsertPos is 4: row 4 is cloned into position 5 and the old last row moves down.
            int nInsertPos = nStartIndex - 2;
            // With no items the table is left unchanged.
            if (detailTable.Rows.Count < 1) return;

            // Every item is inserted at the same position, nInsertPos+1, which pushes earlier
            // insertions down, so the loop runs backwards. For items A, B: B goes to row 5, then A
            // goes to row 5 and B moves to row 6, giving A, B.
            for (int nIndex = detailTable.Rows.Count - 1; nIndex > -1; nIndex--)
            {
                // The clone source is always row nInsertPos, which itself is never written, so
                // each new row starts from the same template layout.
                AddTableRow(curTable, nInsertPos);
                AddTableCellText(builder, 1, nInsertPos + 1, 0, detailTable.Rows[nIndex]["PayCount"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, nInsertPos + 1, 1, detailTable.Rows[nIndex]["PayTime"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, nInsertPos + 1, 2, detailTable.Rows[nIndex]["PayScale"].ToString(), "", ParagraphAlignment.Center, false, Color.Blue, CellMerge.First);
                AddTableCellText(builder, 1, nInsertPos + 1, 3, detailTable.Rows[nIndex]["PaySum"].ToString(), "", ParagraphAlignment.Right, false, Color.Blue, CellMerge.First);
            }

        }

        /// <summary>
        /// 评标办法表格数据添加到Word里
        /// </summary>
        /// <param name="aDoc"></param>
        /// <param name="ArrName"></param>
        /// <param name="ArrValue"></param>
        private static void SetPFMethodToWord(Document aDoc, ArrayList ArrName, ArrayList ArrValue)
        {
            // The scoring table is the second table of the document. Every write below passes
            // table index 1 and uses row numbers counted within it.
            Table pingfentable = (Table)aDoc.GetChild(NodeType.Table, 1, true);//评分标准模板
            DocumentBuilder builder = new DocumentBuilder(aDoc);//表格评分标准构造器
            ZBBLL adapter = new ZBBLL();


            //是否保留负责人答辩
            bool bCanFzrdb = (0 == GetBiaoShuValue("是否需要负责人答辩", ArrName, ArrValue).CompareTo("1"));
            int Xuhao = 25;

            if (!bCanFzrdb)
            {
                //资格审查方式
                //0：资格后审 1：资格预审
                if (0 == GetBiaoShuValue("资格审查方式", ArrName, ArrValue).CompareTo("0"))
                {
                    // The row index to remove is fixed by the template layout: 16 when the
                    // review-mode item is "0", otherwise 25.
                    Xuhao = 16;
                }

                pingfentable.Rows.RemoveAt(Xuhao);
            }

            //批量处理评标办法中的内容
            string jsonPerson = string.Empty;
            DataTable xxpsTable = new DataTable();

            jsonPerson = GetBiaoShuValue("评分标准监理方案评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetJLFASelectDataTableFromJson(jsonPerson);

            // The first row of the plan section overwrites the table's existing last row. Every
            // further row is appended after it.
            int nStartIndex = pingfentable.Rows.Count - 1;
            //添加第一行
            string str1 = "";
            string str2 = "";
            // With no JSON rows, columns 2 and 3 are written empty, but the section labels still
            // appear.
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                // The two fields are joined by <br /> so AddTableCellText writes them as separate
                // paragraphs in one cell.
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            // Vertical merge First starts a merged block in columns 0 and 1. The following rows in
            // this section continue it with Previous, so the number and label span every row of
            // the section.
            AddTableCellText(builder, 1, nStartIndex, 0, "2.2.3", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 1, "监理方案评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            // A section with k data rows uses max(k, 1) table rows. For example, 3 rows give one
            // label row plus two appended rows, and columns 0 and 1 are merged over all three.
            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }

            #region //负责人答辩
            // The defence block is placed under 2.2.3: column 0 continues the earlier merge with
            // Previous, while its label in column 1 starts a new vertical merge.
            if (bCanFzrdb)
            {
                // The defence scores are read with GetDataTableFromJson, while the plan section
                // uses a different ZBBLL conversion.
                jsonPerson = GetBiaoShuValue("评分标准负责人答辩评分标准", ArrName, ArrValue);
                xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

                //添加第一行
                str1 = "";
                str2 = "";
                if (xxpsTable.Rows.Count > 0)
                {
                    str1 = xxpsTable.Rows[0]["Psys"].ToString();
                    str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
                }


                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "负责人答辩评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

                for (int j = 1; j < xxpsTable.Rows.Count; j++)
                {
                    AddTableRow(pingfentable);
                    nStartIndex++;
                    AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                    AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                    AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                    AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                }
            }
            #endregion

            #region //监理机构人员（总监）
            jsonPerson = GetBiaoShuValue("评分标准监理机构人员总监评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

            //添加第一行
            str1 = "";
            str2 = "";
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(pingfentable);
            nStartIndex++;
            // "2.2.4" starts a new vertical merge in column 0. The staff, price, facilities,
            // company-performance and director blocks below all continue it with Previous.
            AddTableCellText(builder, 1, nStartIndex, 0, "2.2.4", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 1, "监理机构人员（总监）评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            #endregion

            #region //监理机构人员（其他人员）
            jsonPerson = GetBiaoShuValue("评分标准监理机构人员其他人员评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

            //添加第一行
            str1 = "";
            str2 = "";
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(pingfentable);
            nStartIndex++;
            AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, nStartIndex, 1, "监理机构人员（其他人员）评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            #endregion

            //投标与评分标准
            str2 = "";
            // The price row takes no JSON. Its text puts the two deduction values, taken as
            // stored, into one sentence, and an absent item leaves an empty gap in that sentence.
            str2 = string.Format("投标报价等于评标基准价的得满分；偏离评标基准价的，投标报价每高于评标基准价1%扣{0}分，投标报价每低于评标基准价1%扣{1}分，偏离不足1%的，用插入法计算。",
                GetBiaoShuValue("评分标准投标报价高于基准价扣分标准", ArrName, ArrValue),
                GetBiaoShuValue("评分标准投标报价低于基准价扣分标准", ArrName, ArrValue));
            // The price row is always exactly one row, with fixed text in columns 1 and 2.
            AddTableRow(pingfentable);
            nStartIndex++;
            AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, nStartIndex, 1, "投标报价与评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, "投标报价", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);


            #region //机构监理设施与设备评分标准
            jsonPerson = GetBiaoShuValue("评分标准监理设施与设备评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

            //添加第一行
            str1 = "";
            str2 = "";
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(pingfentable);
            nStartIndex++;
            AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, nStartIndex, 1, "监理设施与设备评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            #endregion

            #region //企业业绩评分标准
            jsonPerson = GetBiaoShuValue("评分标准企业业绩评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

            //添加第一行
            str1 = "";
            str2 = "";
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(pingfentable);
            nStartIndex++;
            AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, nStartIndex, 1, "企业业绩评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            #endregion


            #region //总监代表业绩评分标准
            jsonPerson = GetBiaoShuValue("评分标准总监业绩评分标准", ArrName, ArrValue);
            xxpsTable = adapter.GetDataTableFromJson(jsonPerson);

            //添加第一行
            str1 = "";
            str2 = "";
            if (xxpsTable.Rows.Count > 0)
            {
                str1 = xxpsTable.Rows[0]["Psys"].ToString();
                str2 = string.Format("{0}<br />{1}", xxpsTable.Rows[0]["Psbz"].ToString(), xxpsTable.Rows[0]["PingFenDescription"].ToString());
            }
            AddTableRow(pingfentable);
            nStartIndex++;
            AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
            AddTableCellText(builder, 1, nStartIndex, 1, "总监业绩评分标准", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 2, str1, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            AddTableCellText(builder, 1, nStartIndex, 3, str2, "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);

            for (int j = 1; j < xxpsTable.Rows.Count; j++)
            {
                AddTableRow(pingfentable);
                nStartIndex++;
                AddTableCellText(builder, 1, nStartIndex, 0, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 1, "", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.First, CellMerge.Previous);
                AddTableCellText(builder, 1, nStartIndex, 2, xxpsTable.Rows[j]["Psys"].ToString(), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
                AddTableCellText(builder, 1, nStartIndex, 3, string.Format("{0}<br />{1}", xxpsTable.Rows[j]["Psbz"].ToString(), xxpsTable.Rows[j]["PingFenDescription"].ToString()), "", ParagraphAlignment.Left, false, Color.Blue, CellMerge.First, CellMerge.First);
            }
            #endregion

        }

        /// <summary>
        /// 获取评标办法文件
        /// </summary>
        /// <param name="strTempletPath"></param>
        /// <param name="strDestPath"></param>
        public static string GetPBMehtod(string strTempletPath, string strDestPath, ref ArrayList ArrName, ref ArrayList ArrValue)
        {
            // GetXXPSDetail supplies the detail rows. The code below reads them through the TYPE,
            // PSYS and PSBZ columns.
            ZBBLL adapter = new ZBBLL();
            DataTable detailTablePB = new DataTable();

            detailTablePB = adapter.GetXXPSDetail(ref ArrName, ref ArrValue);

            File.Copy(strTempletPath, strDestPath, true);
            Document doc = new Document(strDestPath);
            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);
            DocumentBuilder builder = new DocumentBuilder(doc);

            // Row 24 is the template row for the first category in the first table. Each
            // category's template row follows the previous category's block.
            int iRow = 24;

            int iRow1 = iRow;
            // The template row object is kept so it can be removed by reference at the end, after
            // the row indexes have shifted.
            Aspose.Words.Tables.Row cloneRow = curTable.Rows[iRow];

            DataRow[] arryData = detailTablePB.Select("TYPE='业绩评分'");
            foreach (DataRow drExam in arryData)
            {
                // Each clone keeps the template row's content and formatting. AddPBMethodCell
                // writes into it without clearing it.
                Aspose.Words.Tables.Row exampleRow = (Aspose.Words.Tables.Row)cloneRow.Clone(true);

                iRow++;
                // Clones are inserted one after another below the template, so rows keep the order
                // of the DataTable selection.
                curTable.Rows.Insert(iRow, exampleRow);
                AddPBMethodCell(builder, iRow, drExam["PSYS"].ToString(), drExam["PSBZ"].ToString());
            }

            // Moves past the last clone onto the next category's template row, which has been
            // pushed down by the inserted clones.
            iRow++;

            int iRow2 = iRow;
            // Holds the second category's template row object for removal by reference at the end.
            Aspose.Words.Tables.Row cloneRow2 = curTable.Rows[iRow];

            arryData = detailTablePB.Select("TYPE='财务状况评分'");
            foreach (DataRow drExam in arryData)
            {
                Aspose.Words.Tables.Row exampleRow = (Aspose.Words.Tables.Row)cloneRow2.Clone(true);

                iRow++;
                curTable.Rows.Insert(iRow, exampleRow);
                AddPBMethodCell(builder, iRow, drExam["PSYS"].ToString(), drExam["PSBZ"].ToString());
            }

            iRow++;

            int iRow3 = iRow;
            // Holds the third category's template row object for removal by reference at the end.
            Aspose.Words.Tables.Row cloneRow3 = curTable.Rows[iRow];

            arryData = detailTablePB.Select("TYPE='信誉评分'");
            foreach (DataRow drExam in arryData)
            {
                Aspose.Words.Tables.Row exampleRow = (Aspose.Words.Tables.Row)cloneRow3.Clone(true);

                iRow++;
                curTable.Rows.Insert(iRow, exampleRow);
                AddPBMethodCell(builder, iRow, drExam["PSYS"].ToString(), drExam["PSBZ"].ToString());
            }
            iRow++;

            int iRow4 = iRow;
            // Holds the fourth category's template row object for removal by reference at the end.
            Aspose.Words.Tables.Row cloneRow4 = curTable.Rows[iRow];

            arryData = detailTablePB.Select("TYPE='服务评分'");
            foreach (DataRow drExam in arryData)
            {
                Aspose.Words.Tables.Row exampleRow = (Aspose.Words.Tables.Row)cloneRow4.Clone(true);

                iRow++;
                curTable.Rows.Insert(iRow, exampleRow);
                AddPBMethodCell(builder, iRow, drExam["PSYS"].ToString(), drExam["PSBZ"].ToString());
            }

            // Every clone marked columns 1 and 2 as continuing a merge. Setting First on the first
            // clone of each block makes the block's later rows merge into it. The last block also
            // starts a merge in column 1.
            builder.MoveToCell(0, iRow1 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            builder.MoveToCell(0, iRow2 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            builder.MoveToCell(0, iRow3 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            builder.MoveToCell(0, iRow4 + 1, 1, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            builder.MoveToCell(0, iRow4 + 1, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.First;

            // The template rows are removed only after all MoveToCell calls, because removing them
            // earlier would shift the row numbers used above.
            curTable.Rows.Remove(cloneRow);
            curTable.Rows.Remove(cloneRow2);
            curTable.Rows.Remove(cloneRow3);
            curTable.Rows.Remove(cloneRow4);

            string strBJUrl = string.Empty;
            string strZXPB = string.Empty;

            // Unlike GetBiaoShuValue, this loop does not stop at a match, so the last duplicate
            // name wins.
            for (int i = 0; i < ArrName.Count; i++)
            {
                if (ArrName[i].ToString() == "详细评审报价评分") strBJUrl = ArrValue[i].ToString();
                if (ArrName[i].ToString() == "详细评审招标文件响应评分") strZXPB = ArrValue[i].ToString();
            }
            doc.Range.Replace("{详细评审报价评分}", strBJUrl, false, false);
            // The value of the item "详细评审招标文件响应评分" fills the differently named placeholder
            // "{详细评审响应性评分}".
            doc.Range.Replace("{详细评审响应性评分}", strZXPB, false, false);
            doc.Save(strDestPath);
            return strDestPath;
        }

        /// <summary>
        /// 评标办法单元格添加
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="nIndex"></param>
        /// <param name="strpsys"></param>
        /// <param name="strpsbz"></param>
        private static void AddPBMethodCell(DocumentBuilder builder, int nIndex, string strpsys, string strpsbz)
        {
            // Columns 1 and 2 continue the vertical merge of the cell above. Only columns 3 and 4
            // receive text.
            builder.MoveToCell(0, nIndex, 1, 0);
            builder.CellFormat.VerticalMerge = CellMerge.Previous;
            builder.MoveToCell(0, nIndex, 2, 0);
            builder.CellFormat.VerticalMerge = CellMerge.Previous;
            builder.MoveToCell(0, nIndex, 3, 0);
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            // The builder keeps the blue font and the left alignment for any later write that does
            // not reset them.
            builder.Font.Color = Color.Blue;
            builder.Write(strpsys);
            builder.MoveToCell(0, nIndex, 4, 0);
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Font.Color = Color.Blue;
            builder.Write(strpsbz);
        }

        /// <summary>
        /// 单元格添加
        /// </summary>
        private static void AddDYDescriptionCell(DocumentBuilder builder, int nIndex, string strxh, string strchapname, string strarrname, string stroldvalue, string strnewvalue)
        {
            // Every write addresses the first table of the document at row nIndex. Each cell's
            // alignment is set before writing because the builder keeps formatting between moves.
            builder.MoveToCell(0, nIndex, 0, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            builder.Write(strxh);

            builder.MoveToCell(0, nIndex, 1, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strarrname);

            builder.MoveToCell(0, nIndex, 2, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strchapname);

            builder.MoveToCell(0, nIndex, 3, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(stroldvalue);

            builder.MoveToCell(0, nIndex, 4, 0);
            builder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
            builder.Write(strnewvalue);
        }


        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="strdate"></param>
        /// <returns></returns>
        /// type 0:yyyy年MM月dd日 HH时mm分
        /// type 1:yyyy年MM月dd日 
        /// type 2:yyyy年MM月dd日 HH时mm分ss秒
        public static string GetChineseDate(string strdate, int type)
        {
            // An empty or null input returns "" without parsing.
            string strResult = string.Empty;

            if (string.IsNullOrEmpty(strdate)) return strResult;

            // DateTime.Parse follows the current culture and throws on text it cannot read. That
            // includes values passed straight from placeholders.
            DateTime dtTime = DateTime.Parse(strdate);

            switch (type)
            {
                case 0:
                    // Type 0 has no space and no zero padding, so month 5 appears as "5月", unlike
                    // the pattern in the doc comment.
                    strResult = string.Format("{0}年{1}月{2}日{3}时{4}分", dtTime.Year.ToString(), dtTime.Month.ToString(), dtTime.Day.ToString(),
                        dtTime.Hour.ToString(), dtTime.Minute.ToString());
                    break;
                case 1:
                    // Type 1 also has no zero padding for month and day.
                    strResult = string.Format("{0}年{1}月{2}日", dtTime.Year.ToString(), dtTime.Month.ToString(), dtTime.Day.ToString());
                    break;
                case 2:
                    // Type 2 pads with zeros (month 5 becomes "05月") and puts a space before the
                    // time part. Any other type value returns "".
                    strResult = dtTime.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                    break;
            }

            return strResult;
        }

        /// <summary>
        /// Builds one bid-form Word file from a template chosen by the caller. The template's file
        /// name decides which table-filling branch applies. Plain {Name} placeholders are replaced
        /// by regex, while structured keys fill or clone tables and the basic-information table is
        /// rewritten at fixed rows. isLingtigong switches between hyperlink cells and electronic
        /// licence text. Errors for a single key are shown and the loop goes on; any other error
        /// aborts the save.
        /// </summary>
        public static void GetTBFile(string strSrcWord, string strDstWord, ref ArrayList ArrName, ref ArrayList ArrValue, bool isLingtigong)
        {
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            for (int i = 0; i < ArrName.Count; i++)
            {
                // The indexer assignment lets a later duplicate name overwrite an earlier one
                // instead of throwing.
                dicData["{" + ArrName[i].ToString() + "}"] = ArrValue[i].ToString();
            }

            try
            {
                Document doc = new Document(strSrcWord);
                DocumentBuilder builder = new DocumentBuilder(doc);

                #region 替换值

                // Direct indexer reads throw KeyNotFoundException when a key is absent. The outer
                // catch then shows the message and nothing is saved.
                string strType = dicData["{投标人是否联合体}"]; //0未联合，1联合体
                string strXMJLLY = dicData["{项目经理来源}"];//项目经理来源 0投标单位，1联合体单位
                //投标单位个数
                string strTBDWGS = dicData["{投标单位个数}"];
                // An empty unit count defaults to 2 for a consortium and 1 otherwise.
                // Convert.ToInt32 below throws on non-numeric text.
                if (strTBDWGS == "")
                {
                    if (strType == "1")
                        strTBDWGS = "2";
                    else
                        strTBDWGS = "1";
                }
                int nNum = System.Convert.ToInt32(strTBDWGS);
                foreach (string key in dicData.Keys)
                {
                    try
                    {
                        // A match requires the template path to contain the fragment after
                        // position 0, which is normal for a full path. A fragment at the very
                        // start of the path would not match.
                        if ((strSrcWord.IndexOf("完税证明表") > 0 && key == "{完税证明表}")
                            || (strSrcWord.IndexOf("业绩资料表") > 0 && key == "{业绩资料表}")
                            || (strSrcWord.IndexOf("信誉资料表") > 0 && key == "{获奖情况表}")
                            || (strSrcWord.IndexOf("拟投入的监理设施与设备表") > 0 && key == "{拟投入的设施与设备表}")
                            || (strSrcWord.IndexOf("资质证明表") > 0 && key == "{资质证明表}")
                            || (strSrcWord.IndexOf("其他证明文件表") > 0 && key == "{其他证明文件表}")
                            || (strSrcWord.IndexOf("供应商认为需要提供的其他资格证明文件和商务资料") > 0 && key == "{供应商认为需要提供的其他资格证明文件和商务资料表}")
                            || (strSrcWord.IndexOf("供应商根据编制投标文件需要提供的其他相关文件") > 0 && key == "{供应商根据编制投标文件需要提供的其他相关文件表}")
                            || (strSrcWord.IndexOf("投标函及投标函附录") > 0 && key == "{投标函附录表}")
                            || (strSrcWord.IndexOf("设计费用清单") > 0 && key == "{设计费用清单表}")
                            || (strSrcWord.IndexOf("近年完成的类似项目情况表") > 0 && key == "{近年完成的类似项目情况表}")
                            || (strSrcWord.IndexOf("正在设计和新承接的项目情况表") > 0 && key == "{正在设计和新承接的项目情况表}")
                            || (strSrcWord.IndexOf("拟委任的主要人员汇总表") > 0 && key == "{监理人员表}")
                            || (strSrcWord.IndexOf("主要人员简历表") > 0 && key == "{监理人员表}"))
                        {
                            // Each table branch starts from the first table of the document.
                            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);
                            int lastTalbeIndex = 0;
                            // The two project tables, and the resume template with the staff key,
                            // skip row filling. They are filled only through AddNewWordTable
                            // below.
                            if (key != "{近年完成的类似项目情况表}" && key != "{正在设计和新承接的项目情况表}")
                            {
                                if (!(strSrcWord.IndexOf("主要人员简历表") > 0 && key == "{监理人员表}"))
                                    lastTalbeIndex = WordTableAddRows(builder, curTable, key, dicData[key], 0, 0, dicData);
                            }

                            //两个表一起替换
                            if (strSrcWord.IndexOf("业绩资料表") > 0 && key == "{业绩资料表}"
                                || strSrcWord.IndexOf("近年完成的类似项目情况表") > 0 && key == "{近年完成的类似项目情况表}"
                                || strSrcWord.IndexOf("正在设计和新承接的项目情况表") > 0 && key == "{正在设计和新承接的项目情况表}"
                                || strSrcWord.IndexOf("主要人员简历表") > 0 && key == "{监理人员表}")
                            {
                                // Table index 1 makes AddNewWordTable skip one copy, because the
                                // template already contains one. For the three special keys it
                                // resets to the first table.
                                AddNewWordTable(doc, builder, 1, key, dicData[key], dicData);
                            }
                            //信誉资料表的由两个表组成，配置文件取得是表2，把表1的数据在表2后替换
                            if (strSrcWord.IndexOf("信誉资料表") > 0 && key == "{获奖情况表}")
                            {
                                // The credit template's second table receives the credit rows,
                                // using table index 1 for its cell writes.
                                curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 1, true);
                                WordTableAddRows(builder, curTable, "{信誉情况表}", dicData["{信誉情况表}"], 1, 0, dicData);
                            }
                            // break ends the whole key loop. Any key enumerated after this one
                            // gets no placeholder replacement in this document.
                            break;
                        }
                        else if ((strSrcWord.IndexOf("商务条款偏离表") > 0 && key == "{商务条款偏离表}")
                            || (strSrcWord.IndexOf("技术条款偏离表") > 0 && key == "{技术条款偏离表}")
                            || (strSrcWord.IndexOf("开标一览表") > 0 && key == "{开标一览表}")
                            || (strSrcWord.IndexOf("分项报价表") > 0 && key == "{分项报价表}"))
                        {
                            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);

                            // Table rows are filled starting after row 0. continue keeps the loop
                            // going, so the other placeholders are still replaced.
                            WordTableAddRows(builder, curTable, key, dicData[key], 0, 0, dicData);
                            continue;
                        }
                        else
                        {
                            if (strSrcWord.IndexOf("投标人基本情况表") > 0 && key == "{组织机构代码链接}")
                            {
                                // The label is built from the template-type value as "企业" + type +
                                // "资质证书".
                                string zizhiName = "企业" + dicData["{模板类型}"] + "资质证书";

                                Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, 0, true);

                                if (!isLingtigong)
                                {
                                    // Rows 6, 7, 8, 11, 13, 14 and 15 of the first table are fixed
                                    // positions in the basic-information template. Each cell is
                                    // cleared before it is rewritten.
                                    curTable.Rows[6].Cells[0].RemoveAllChildren();
                                    // Without the electronic mode, the label cell becomes a
                                    // hyperlink to the qualification link value.
                                    AddTableCellText(builder, 0, 6, 0, zizhiName, dicData["{企业资质链接}"], false);
                                    curTable.Rows[6].Cells[1].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 6, 1, GetZizhiLevelContents(dicData["{资质等级表}"]), "", ParagraphAlignment.Left, false);
                                }
                                else
                                {
                                    //电子资质
                                    string strQyzzText = GetDzQyzzContents(dicData["{电子企业资质表}"]);
                                    if (strQyzzText == "")
                                    {
                                        // When no electronic qualification text is found, a
                                        // message is shown and the cell falls back to a fixed
                                        // text.
                                        MessageBox.Show("未获取到电子企业资质，如您认为从国家及各类政务信息系统获取企业营业执照、资质证书信息有误的，请在‘（九）资格审查其他扫描件’处上传相应证照原件扫描件。请检查PDF文件中的内容是否正确！");
                                        strQyzzText = "详见扫描件";
                                    }
                                    curTable.Rows[6].Cells[0].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 6, 0, "★企业资质", "", ParagraphAlignment.Center, true, Color.Black, CellMerge.None);
                                    curTable.Rows[6].Cells[1].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 6, 1, strQyzzText, "", true);
                                }
                                //质量管理体系
                                curTable.Rows[7].Cells[1].RemoveAllChildren();
                                // Only this lookup is guarded with ContainsKey. An absent
                                // certificate list yields an empty cell instead of an exception.
                                AddTableCellText(builder, 0, 7, 1, GetZizhiTypeLevelContents(dicData.ContainsKey("{质量管理体系证书表}") ? dicData["{质量管理体系证书表}"] : ""), "", ParagraphAlignment.Left, false);

                                if (!isLingtigong)
                                {
                                    curTable.Rows[8].Cells[0].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 8, 0, "营业执照号", dicData["{营业执照链接}"], false);
                                }
                                else
                                {
                                    //电子营业执照
                                    string strDzYyzz = GetDzYyzzContents(dicData["{电子营业执照表}"], dicData["{投标人统一社会信用代码}"]);
                                    if (strDzYyzz == "")
                                    {
                                        // An empty licence text is reported, but the empty value
                                        // is still written into the cell.
                                        MessageBox.Show("未获取到电子营业执照，请检查PDF文件中的内容是否正确！");
                                    }
                                    curTable.Rows[8].Cells[0].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 8, 0, "★营业执照", "", ParagraphAlignment.Center, true, Color.Black, CellMerge.None);
                                    curTable.Rows[8].Cells[1].RemoveAllChildren();
                                    AddTableCellText(builder, 0, 8, 1, strDzYyzz, "", true);
                                }

                                #region 【基本账户开户银行】、【经营范围】、【投标人关联企业情况】、【基本信息备注】，主体单位和联合体单位都需要替换
                                curTable.Rows[11].Cells[0].RemoveAllChildren();
                                AddTableCellText(builder, 0, 11, 0, "基本账户开户银行", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.None);

                                curTable.Rows[13].Cells[1].RemoveAllChildren();
                                AddTableCellText(builder, 0, 13, 1, dicData["{经营范围}"], "", ParagraphAlignment.Left, false);

                                curTable.Rows[14].Cells[1].RemoveAllChildren();
                                AddTableCellText(builder, 0, 14, 1, dicData["{投标人关联企业情况}"], "", ParagraphAlignment.Left, false);

                                curTable.Rows[15].Cells[1].RemoveAllChildren();
                                AddTableCellText(builder, 0, 15, 1, dicData["{基本信息备注}"], "", ParagraphAlignment.Left, false);
                                #endregion

                                // Tables 1 to 5 hold the consortium members. They are visited from
                                // 5 down to 1 so that removing a table does not shift the index of
                                // any table still to be visited.
                                if (dicData["{投标人是否联合体}"] == "1")
                                {
                                    for (int nIndex = 5; nIndex >= 1; nIndex--)
                                    {
                                        curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, nIndex, true);
                                        // Members below the unit count are filled, and the rest
                                        // are removed. For example, a count of 3 keeps tables 1
                                        // and 2 and removes tables 3, 4 and 5.
                                        if (nIndex < nNum)
                                        {
                                            // Member 1 uses keys with no suffix, and member N ≥ 2
                                            // appends N. For example, "{联合体营业执照链接2}".
                                            string strTemp = nIndex == 1 ? "" : nIndex.ToString();
                                            if (!isLingtigong)
                                            {
                                                if (dicData["{联合体营业执照链接" + strTemp + "}"] == "")
                                                {
                                                    // An empty member licence link is reported, and the
                                                    // cell is still written with that empty link.
                                                    MessageBox.Show("联合体营业执照出现空链接，请检查PDF文件中的链接是否正确！");
                                                }

                                                curTable.Rows[6].Cells[0].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 6, 0, zizhiName, dicData["{联合体企业资质链接" + strTemp + "}"], false);
                                                curTable.Rows[6].Cells[1].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 6, 1, GetZizhiLevelContents(dicData["{联合体资质等级表" + strTemp + "}"]), "", ParagraphAlignment.Left, false);
                                            }
                                            else
                                            {
                                                //电子资质
                                                string strQyzzText = GetDzQyzzContents(dicData["{联合体电子企业资质表" + strTemp + "}"]);
                                                if (strQyzzText == "")
                                                {
                                                    MessageBox.Show("未获取到联合体电子企业资质,如您认为从国家及各类政务信息系统获取联合体企业营业执照、资质证书信息有误的，请在‘（九）资格审查其他扫描件’处上传相应证照原件扫描件。请检查PDF文件中的内容是否正确！");
                                                    strQyzzText = "详见扫描件";
                                                }
                                                curTable.Rows[6].Cells[0].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 6, 0, "★企业资质", "", ParagraphAlignment.Center, true, Color.Black, CellMerge.None);
                                                curTable.Rows[6].Cells[1].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 6, 1, strQyzzText, "", true);
                                            }
                                            curTable.Rows[7].Cells[1].RemoveAllChildren();
                                            //质量管理体系
                                            string zlglTableName = "联合体质量管理体系证书表" + strTemp;
                                            AddTableCellText(builder, nIndex, 7, 1, GetZizhiTypeLevelContents(dicData.ContainsKey("{"+zlglTableName+"}") ? dicData["{"+zlglTableName+"}"] : ""), "", ParagraphAlignment.Left, false);

                                            if (!isLingtigong)
                                            {
                                                curTable.Rows[8].Cells[0].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 8, 0, "营业执照号", dicData["{联合体营业执照链接" + strTemp + "}"], false);

                                            }
                                            else
                                            {
                                                //电子营业执照
                                                string strDzYyzz = GetDzYyzzContents(dicData["{联合体电子营业执照表" + strTemp + "}"], dicData["{联合体投标人统一社会信用代码" + strTemp + "}"]);
                                                if (strDzYyzz == "")
                                                {
                                                    MessageBox.Show("未获取到联合体电子营业执照，请检查PDF文件中的内容是否正确！");
                                                }
                                                curTable.Rows[8].Cells[0].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 8, 0, "★营业执照", "", ParagraphAlignment.Center, true, Color.Black, CellMerge.None);
                                                curTable.Rows[8].Cells[1].RemoveAllChildren();
                                                AddTableCellText(builder, nIndex, 8, 1, strDzYyzz, "", true);
                                            }
                                            #region 【基本账户开户银行】、【经营范围】、【投标人关联企业情况】、【基本信息备注】，主体单位和联合体单位都需要替换
                                            curTable.Rows[11].Cells[0].RemoveAllChildren();
                                            AddTableCellText(builder, nIndex, 11, 0, "基本账户开户银行", "", ParagraphAlignment.Center, false, Color.Black, CellMerge.None);

                                            curTable.Rows[13].Cells[1].RemoveAllChildren();
                                            AddTableCellText(builder, nIndex, 13, 1, dicData["{联合体经营范围" + strTemp + "}"], "", ParagraphAlignment.Left, false);

                                            curTable.Rows[14].Cells[1].RemoveAllChildren();
                                            AddTableCellText(builder, nIndex, 14, 1, dicData["{联合体投标人关联企业情况" + strTemp + "}"], "", ParagraphAlignment.Left, false);

                                            curTable.Rows[15].Cells[1].RemoveAllChildren();
                                            AddTableCellText(builder, nIndex, 15, 1, dicData["{联合体基本信息备注" + strTemp + "}"], "", ParagraphAlignment.Left, false);

                                            #endregion
                                        }
                                        else
                                        {
                                            //删除控制行
                                            if (curTable.PreviousSibling.NodeType == NodeType.Paragraph)
                                            {
                                                curTable.PreviousSibling.Remove();
                                            }
                                            curTable.Remove();
                                        }
                                    }
                                }

                                // The basic-information key is fully handled here and is never
                                // replaced as plain text.
                                continue;
                            }

                            // Structured or non-text keys are skipped so their raw JSON or key
                            // material is not written into the document.
                            if (key == "{监理人员表}" || key == "{业绩资料表}"
                                || key == "{获奖情况表}" || key == "{信誉情况表}"
                                || key == "{拟投入的设施与设备表}" || key == "{投标人基本情况表}"
                                || key == "{招标人公钥}" || key == "{招标基本信息}" || key == "{加密锁信息}")
                            {
                                continue;
                            }

                            // The braced key is used as a regex pattern. Regex characters inside a
                            // name change what it matches.
                            Regex regKey = new Regex(key);
                            doc.Range.Replace(regKey, dicData[key]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failure on one key is shown and the loop moves on to the next key, so
                        // the document is still saved.
                        MessageBox.Show("转换Word出错！" + ex.Message);
                    }
                }
                #endregion

                #region 保存文件（如果已经存在则先移除）
                // Any existing output is deleted first, then the document is saved in its place.
                if (System.IO.File.Exists(strDstWord))
                    System.IO.File.Delete(strDstWord);
                doc.Save(strDstWord);
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clones a template table once per selected entry so that each entry gets its own copy of
        /// the table. Copies are separated by page breaks. It then fills each copy, using the
        /// node's position in the list as the table index, with rows as fields and mostly column 1
        /// as the value. Returns the number of copies inserted.
        /// </summary>
        public static int AddNewWordTable(Document doc, DocumentBuilder builder, int afterTableIndex, string key, string json, Dictionary<string, string> dicData)
        {
            string strLhtType = dicData["{投标人是否联合体}"];

            //投标单位个数
            string strTBDWGS = dicData["{投标单位个数}"];
            if (strTBDWGS == "")
            {
                if (strLhtType == "1")
                    strTBDWGS = "2";
                else
                    strTBDWGS = "1";
            }
            // As in GetTBFile, an empty count falls back to 2 or 1, and non-numeric text throws.
            int nNum = System.Convert.ToInt32(strTBDWGS);

            string strXMJLLY = dicData["{项目经理来源}"];

            //表格的行创建数量
            int intRowns = 0;
            //已经存在的主体表格的数
            int lntTables = 0;
            // For a consortium, the selected entries of every member list are counted first, so
            // the number of copies covers all units.
            if (strLhtType == "1")
            {
                for (int lhti = 1; lhti < nNum; lhti++)
                {
                    string strLHTId = lhti == 1 ? "" : lhti.ToString();
                    if (key == "{监理人员表}")
                    {
                        strLHTId = "{联合体监理人员表" + strLHTId + "}";
                    }
                    if (key == "{近年完成的类似项目情况表}")
                    {
                        strLHTId = "{联合体近年完成的类似项目情况表" + strLHTId + "}";
                    }
                    if (key == "{正在设计和新承接的项目情况表}")
                    {
                        strLHTId = "{联合体正在设计和新承接的项目情况表" + strLHTId + "}";
                    }

                    // Only the three member-aware keys produce a braced key here. Other keys add
                    // nothing to the count.
                    if (strLHTId.StartsWith("{"))
                    {
                        string json2 = dicData[strLHTId];

                        // An empty value becomes an empty array, so it contributes no rows.
                        if (string.IsNullOrEmpty(json2)) json2 = "[]";
                        json2 = "{\"root\":{\"TotalRows\":" + json2 + "}}";
                        XmlDocument xmlDOC2 = JsonConvert.DeserializeXmlNode(json2);
                        XmlNode tabNodes = xmlDOC2.DocumentElement;

                        if (tabNodes != null)
                        {
                            // Counts only elements whose isSelect text is exactly "true". Each
                            // JSON array item becomes a repeated TotalRows element.
                            XmlNodeList nodeList1 = tabNodes.SelectNodes("TotalRows/isSelect[text()='true']");
                            if (nodeList1 != null)
                                lntTables += nodeList1.Count;
                        }
                    }
                }
            }


            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;

            if (nodes == null) return intRowns;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows/isSelect[text()='true']");
            if (nodeList == null) return intRowns;

            //默认从第一个表格行，一式两份的从第二个表格开始替换（参数tableIndex为1）
            int nDefaultNum = 0;
            // With table index 1 the template's own copy is reused for the first entry, so one
            // fewer clone is made.
            if (afterTableIndex == 1)
            {
                nDefaultNum = 1;//一式两份
            }

            // The three member-aware keys always clone the first table and reuse it for the first
            // entry.
            if (key == "{近年完成的类似项目情况表}" || key == "{正在设计和新承接的项目情况表}" || key == "{监理人员表}")
            {
                afterTableIndex = 0;
                nDefaultNum = 1;
            }

            // Clones needed = selected + member-selected − nDefaultNum. For example, 3 entries
            // with nDefaultNum 1 give 2 clones, so tables 0–2 each hold one entry.
            for (int i = nDefaultNum; i < (nodeList.Count + lntTables); i++)
            {
                Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)doc.GetChild(NodeType.Table, afterTableIndex, true);
                Aspose.Words.Tables.Table newTable = (Aspose.Words.Tables.Table)curTable.Clone(true);
                // The clone goes right after the source. The page-break paragraph is inserted
                // after the source next, so it sits between the two.
                curTable.ParentNode.InsertAfter(newTable, curTable);
                Paragraph curPara = new Paragraph(doc);
                curTable.ParentNode.InsertAfter(curPara, curTable);//段落包表格节点之后插入
                builder.MoveTo(curPara);
                // The page break keeps each entry's table on its own page.
                builder.InsertBreak(BreakType.PageBreak);
                intRowns++;
            }
            // All main-unit rows are collected, including unselected ones. The fill loop filters
            // them again by isSelect.
            nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return intRowns;

            #region 联合体去除重复
            List<XmlNode> lsXmlNode = new List<XmlNode>();
            //处理die不能修改变量的情况
            foreach (XmlNode xnode in nodeList)
            {
                if (key == "{监理人员表}")
                {
                    // When the manager comes from the main unit, the main unit's director entry is
                    // moved to the front, so it fills the first table.
                    if (strXMJLLY == "主体单位" && GetSingleNodeText(xnode, "isZongjian") == "true")
                    {
                        lsXmlNode.Insert(0, xnode);
                    }
                    else
                    {
                        lsXmlNode.Add(xnode);
                    }
                }
                else
                {
                    lsXmlNode.Add(xnode);
                }                            
            }
           

            if (strLhtType == "1")
            {
                for (int lhti = 1; lhti < nNum; lhti++)
                {
                    string strLHTId = lhti == 1 ? "" : lhti.ToString();

                    if (key == "{监理人员表}")
                    {
                        string lhtName = "联合体单位" + lhti.ToString();
                        // Member rows are appended in member order. The member named in the
                        // manager-source value has its director placed at the front of the whole
                        // list.
                        lsXmlNode = GetLhtRenyuan(dicData["{联合体监理人员表" + strLHTId + "}"], lsXmlNode, lhtName, strXMJLLY);
                    }
                    if (key == "{近年完成的类似项目情况表}")
                    {
                        lsXmlNode = GetLhtSelected(dicData["{联合体近年完成的类似项目情况表" + strLHTId + "}"], lsXmlNode);
                    }
                    if (key == "{正在设计和新承接的项目情况表}")
                    {
                        lsXmlNode = GetLhtSelected(dicData["{联合体正在设计和新承接的项目情况表" + strLHTId + "}"], lsXmlNode);
                    }
                }
            }

            #endregion
            // insertRow is a table index, not a row. It is incremented before each use, so the
            // first entry fills table 1 after a reused second table, or table 0 for the three
            // member-aware keys.
            int insertRow = afterTableIndex == 1 ? 0 : afterTableIndex;
            if (key == "{近年完成的类似项目情况表}" || key == "{正在设计和新承接的项目情况表}" || key == "{监理人员表}")
            {
                insertRow = -1;
            }
            foreach (XmlNode xnode in lsXmlNode)
            {
                string strHyperLink = "";
                string strIsSelect = GetSingleNodeText(xnode, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    // Only selected nodes consume a table copy. Unselected nodes leave the index
                    // unchanged.
                    insertRow++;
                    switch (key)
                    {
                        case "{业绩资料表}":
                            // Each field goes to its own row, in column 1 of the entry's table.
                            AddTableCellText(builder, insertRow, 0, 1, GetSingleNodeText(xnode, "BiaoDuanName"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 1, GetSingleNodeText(xnode, "xiangmuArea"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 2, 1, GetSingleNodeText(xnode, "JianSheDanWeiName"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 3, 1, GetSingleNodeText(xnode, "fabaorenAddress"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 4, 1, GetSingleNodeText(xnode, "fabaorenPhone"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 5, 1, GetSingleNodeText(xnode, "TouziGuimo"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 1, GetSingleNodeText(xnode, "KaiJungongDT"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 1, GetSingleNodeText(xnode, "MainWork"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 1, GetSingleNodeText(xnode, "xmQA"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 1, GetSingleNodeText(xnode, "PName"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 1, GetSingleNodeText(xnode, "XiangmuMiaoshu"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 11, 1, GetSingleNodeText(xnode, "XiangmuRemark"), "", ParagraphAlignment.Left, false);

                            break;
                        case "{近年完成的类似项目情况表}":
                            strHyperLink = GetSingleNodeText(xnode, "hyperlink");
                            if (strHyperLink == "")
                            {
                                // An empty link is reported, and the project name is then written
                                // with that empty link.
                                MessageBox.Show("近年完成的类似项目情况表出现空链接，请检查PDF文件中的链接是否正确！");
                            }
                            AddTableCellText(builder, insertRow, 0, 1, GetSingleNodeText(xnode, "BiaoDuanName"), strHyperLink, ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 1, GetSingleNodeText(xnode, "xiangmuArea"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 2, 1, GetSingleNodeText(xnode, "JianSheDanWeiName"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 3, 1, GetSingleNodeText(xnode, "fabaorenAddress"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 4, 1, GetSingleNodeText(xnode, "fabaorenPhone"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 5, 1, GetSingleNodeText(xnode, "hetongPrice"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 1, GetSingleNodeText(xnode, "sjfwqx"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 1, GetSingleNodeText(xnode, "MainWork"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 1, GetSingleNodeText(xnode, "PName1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 1, GetSingleNodeText(xnode, "XiangmuMiaoshu"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 1, GetSingleNodeText(xnode, "remark"), "", ParagraphAlignment.Left, false);
                            break;
                        case "{正在设计和新承接的项目情况表}":
                            strHyperLink = GetSingleNodeText(xnode, "hyperlink");
                            if (strHyperLink == "")
                            {
                                MessageBox.Show("正在设计和新承接的项目情况表出现空链接，请检查PDF文件中的链接是否正确！");
                            }         
                            AddTableCellText(builder, insertRow, 0, 1, GetSingleNodeText(xnode, "BiaoDuanName"), strHyperLink, ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 1, GetSingleNodeText(xnode, "xiangmuArea"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 2, 1, GetSingleNodeText(xnode, "JianSheDanWeiName"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 3, 1, GetSingleNodeText(xnode, "fabaorenAddress"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 4, 1, GetSingleNodeText(xnode, "fabaorenPhone"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 5, 1, GetSingleNodeText(xnode, "hetongPrice"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 1, GetSingleNodeText(xnode, "sjfwqx"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 1, GetSingleNodeText(xnode, "MainWork"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 1, GetSingleNodeText(xnode, "PName1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 1, GetSingleNodeText(xnode, "XiangmuMiaoshu"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 1, GetSingleNodeText(xnode, "remark"), "", ParagraphAlignment.Left, false);
                            break;
                        case "{监理人员表}":
                            strHyperLink = GetSingleNodeText(xnode, "hyperlink");
                            if (strHyperLink == "")
                            {
                                MessageBox.Show("主要人员简历表出现空链接，请检查PDF文件中的链接是否正确！");
                            }
                            // Row 0 holds name (column 1, linked), age (column 3) and certificate
                            // (column 5). Rows 1 to 3 hold title, education and years.
                            AddTableCellText(builder, insertRow, 0, 1, GetSingleNodeText(xnode, "ZJName"), strHyperLink, ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 0, 3, GetSingleNodeText(xnode, "Age"), "", ParagraphAlignment.Left, false);
                            // The first selected certificate entry supplies the name. If there is
                            // none, the flat ZhiYeZhengName field is used.
                            string ZhiYeZhengName = GetZhengName(xnode.SelectNodes("ZJZhiYeInFo"));
                            if (ZhiYeZhengName == "")
                            {
                                ZhiYeZhengName = GetSingleNodeText(xnode, "ZhiYeZhengName");
                            }
                            AddTableCellText(builder, insertRow, 0, 5, ZhiYeZhengName, "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 1, GetSingleNodeText(xnode, "ZhiCheng"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 3, GetSingleNodeText(xnode, "Xueli"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 1, 5, GetSingleNodeText(xnode, "PrjRenzhi"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 2, 1, GetSingleNodeText(xnode, "GzYear"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 2, 3, GetSingleNodeText(xnode, "ShejiGzYear"), "", ParagraphAlignment.Left, false);
                            // The connecting words are always added, so missing fields leave gaps
                            // inside the fixed phrase.
                            string study = GetSingleNodeText(xnode, "BiyeYear") + "年毕业于" + GetSingleNodeText(xnode, "BiyeSchool") + "学校" + GetSingleNodeText(xnode, "StudyZy") + "专业";
                            AddTableCellText(builder, insertRow, 3, 1, study, "", ParagraphAlignment.Left, false);
                            // Rows 6 to 12 hold up to seven work-history entries (Time, Prj, Zhiwu
                            // and Fbr 1 to 7) in columns 0 to 3.
                            AddTableCellText(builder, insertRow, 6, 0, GetSingleNodeText(xnode, "Time1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 1, GetSingleNodeText(xnode, "Prj1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 2, GetSingleNodeText(xnode, "Zhiwu1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 6, 3, GetSingleNodeText(xnode, "Fbr1"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 0, GetSingleNodeText(xnode, "Time2"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 1, GetSingleNodeText(xnode, "Prj2"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 2, GetSingleNodeText(xnode, "Zhiwu2"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 7, 3, GetSingleNodeText(xnode, "Fbr2"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 0, GetSingleNodeText(xnode, "Time3"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 1, GetSingleNodeText(xnode, "Prj3"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 2, GetSingleNodeText(xnode, "Zhiwu3"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 8, 3, GetSingleNodeText(xnode, "Fbr3"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 0, GetSingleNodeText(xnode, "Time4"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 1, GetSingleNodeText(xnode, "Prj4"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 2, GetSingleNodeText(xnode, "Zhiwu4"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 9, 3, GetSingleNodeText(xnode, "Fbr4"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 0, GetSingleNodeText(xnode, "Time5"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 1, GetSingleNodeText(xnode, "Prj5"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 2, GetSingleNodeText(xnode, "Zhiwu5"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 10, 3, GetSingleNodeText(xnode, "Fbr5"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 11, 0, GetSingleNodeText(xnode, "Time6"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 11, 1, GetSingleNodeText(xnode, "Prj6"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 11, 2, GetSingleNodeText(xnode, "Zhiwu6"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 11, 3, GetSingleNodeText(xnode, "Fbr6"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 12, 0, GetSingleNodeText(xnode, "Time7"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 12, 1, GetSingleNodeText(xnode, "Prj7"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 12, 2, GetSingleNodeText(xnode, "Zhiwu7"), "", ParagraphAlignment.Left, false);
                            AddTableCellText(builder, insertRow, 12, 3, GetSingleNodeText(xnode, "Fbr7"), "", ParagraphAlignment.Left, false);
                            break;
                        default:
                            break;
                    }
                }
            }



            return intRowns;
        }

        /// <summary>
        /// 联合体筛选出人员
        /// </summary>
        /// <param name="json"></param>
        /// <param name="li"></param>
        /// <returns></returns>
        static private List<XmlNode> GetLhtRenyuan(string json, List<XmlNode> li, string lhtTableName, string xmjlly)
        {
            // Works on a copy of the incoming list, so the caller's list is not changed.
            List<XmlNode> list = new List<XmlNode>(li);
            // Empty, "null" or "[]" input returns the copied list unchanged.
            if (string.IsNullOrEmpty(json) || json == "null" || json == "[]") return list;

            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return list;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return list;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect == null || strIsSelect != "true") continue;
                // Only the member whose generated name equals the manager-source value moves its
                // director to the front.
                if (lhtTableName == xmjlly)
                {
                    if (GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        // Inserting at index 0 puts this director ahead of every entry already
                        // collected, including the main unit's entries.
                        list.Insert(0, node);
                    }
                    else
                    {
                        list.Add(node);
                    }
                }
                else
                {
                    list.Add(node);
                }
            }
            return list;
        }

        /// <summary>
        /// 联合体筛选出业绩
        /// </summary>
        /// <param name="json"></param>
        /// <param name="li"></param>
        /// <returns></returns>
        static private List<XmlNode> GetLhtSelected(string json, List<XmlNode> li)
        {
            // Works on a copy and appends only selected rows, keeping their order.
            List<XmlNode> list = new List<XmlNode>(li);
            if (string.IsNullOrEmpty(json) || json == "null" || json == "[]") return list;

            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return list;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return list;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect == null || strIsSelect != "true") continue;
                list.Add(node);
            }
            return list;
        }

        /// <summary>
        /// 向指定的表格插入行
        /// </summary>
        /// <param name="builder">文档构造器</param>
        /// <param name="table">要插入的表格</param>
        /// <param name="json">存储行详细数据的JSON结构</param>
        /// <param name="tableIndex">表格的索引</param>
        /// <param name="defaultRowIndex">插入表格的默认起始行号</param>
        /// <returns></returns>
        public static int WordTableAddRows(DocumentBuilder builder, Aspose.Words.Tables.Table table, string key, string json, int tableIndex, int defaultRowIndex, Dictionary<string, string> dicData)
        {
            // Empty, "null" or "[]" returns 0. Otherwise the method returns the last row index it
            // used.
            if (string.IsNullOrEmpty(json) || json == "null" || json == "[]") return 0;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return 0;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return 0;

            // Both counters are incremented before use, so the first item goes to row
            // defaultRowIndex+1 with the number defaultRowIndex+1. For example, a default of 0
            // gives row 1 and number 1.
            int nRowIndex = defaultRowIndex;
            int nConnum = nRowIndex;
            if (key == "{投标函附录表}")
            {
                // The appendix table starts filling at row 4 with the number 4.
                nConnum = nRowIndex = 3;
            }
            if (key == "{监理人员表}")
            {
                // For the staff summary, data starts at row 2 while numbering starts at 1.
                nRowIndex = 1;
            }
            string strXMJLLY = dicData["{项目经理来源}"];

            #region 联合体去除重复
            List<XmlNode> lsXmlNode = new List<XmlNode>();
            //处理die不能修改变量的情况
            foreach (XmlNode xnode in nodeList)
            {
                string strIsSelect = GetSingleNodeText(xnode, "isSelect");
                // The appendix key keeps every row. All other keys drop rows that are not
                // selected.
                if (key != "{投标函附录表}")
                {
                    if (strIsSelect == null || strIsSelect != "true") continue;
                }
                if (key == "{监理人员表}")
                {
                    // When the manager comes from the main unit, the main unit's director moves to
                    // the front.
                    if (strXMJLLY == "主体单位" && GetSingleNodeText(xnode, "isZongjian") == "true")
                    {
                        lsXmlNode.Insert(0, xnode);
                    }
                    else
                    {
                        lsXmlNode.Add(xnode);
                    }
                }
                else
                {
                    lsXmlNode.Add(xnode);
                }
            }
            string strType = dicData["{投标人是否联合体}"];
            if (strType == "1")
            {
                if (key == "{监理人员表}")
                {
                    //投标单位个数
                    string strTBDWGS = dicData["{投标单位个数}"];
                    if (strTBDWGS == "")
                    {
                        if (strType == "1")
                            strTBDWGS = "2";
                        else
                            strTBDWGS = "1";
                    }
                    int nNum = System.Convert.ToInt32(strTBDWGS);
                    // Member N's list uses key "{联合体监理人员表}" for N = 1 and "{联合体监理人员表N}" for N ≥ 2.
                    // Members are appended in order.
                    for (int lhti = 1; lhti < nNum; lhti++)
                    {
                        string strLHT = "联合体监理人员表";
                        if (lhti > 1)
                            strLHT += lhti.ToString();
                        string lhtName = "联合体单位" + lhti.ToString();
                        lsXmlNode = GetLhtRenyuan(dicData["{" + strLHT + "}"], lsXmlNode, lhtName, strXMJLLY);
                    }
                }
            }
  

            #endregion

            foreach (XmlNode xnode in lsXmlNode)
            {
                string strIsSelect = GetSingleNodeText(xnode, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    nConnum++;
                    nRowIndex++;

                    if (key == "{设计费用清单表}")
                    {
                        // Inserts an emptied clone of the row above at nRowIndex, which pushes
                        // following rows, such as the total row, down by one.
                        AddTableRow(table, nRowIndex - 1);
                    }
                    else if (key == "{监理人员表}")
                    {
                        // The first person fills the template's existing data row. Each later
                        // person appends a row first.
                        if (nConnum > 1)
                        {
                            AddTableRow(table);
                        }
                    }
                    else
                    {
                        // Each item appends a clone of the last row and writes at nRowIndex. The
                        // template's data row takes the first item, and one blank row remains at
                        // the end.
                        AddTableRow(table);//从defaultRowIndex开始
                    }

                    // Column 0 gets the running sequence number.
                    AddTableCellText(builder, tableIndex, nRowIndex, 0, nConnum.ToString());

                    string strHyperLink = GetSingleNodeText(xnode, "hyperlink");
                    switch (key)
                    {
                        case "{业绩资料表}"://信誉资料表（获奖情况-{获奖情况表}、信誉情况-{信誉情况表}）、业绩资料表
                            {
                                if (strHyperLink == "")
                                {
                                    MessageBox.Show("业绩出现空链接，请检查PDF文件中的链接是否正确！");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "BiaoDuanName"), strHyperLink);
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "JianSheDanWeiName"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "TouziGuimo"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "sjfwqx"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 5, GetSingleNodeText(xnode, "PName"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 6, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        case "{获奖情况表}":
                            {
                                // The award-grade code is translated to its label. Unknown codes
                                // are shown as stored.
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetAwardGrade(GetSingleNodeText(xnode, "AwardGrade")));
                                if (strHyperLink == "")
                                {
                                    MessageBox.Show("获奖出现空链接，请检查PDF文件中的链接是否正确！");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "AwardName"), strHyperLink);
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "AwardProject"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "AwardDepartment"));
                                // Type 1 gives year, month and day without padding. An empty date
                                // yields an empty cell.
                                AddTableCellText(builder, tableIndex, nRowIndex, 5, GetChineseDate(GetSingleNodeText(xnode, "AwardDate"), 1));
                                AddTableCellText(builder, tableIndex, nRowIndex, 6, GetSingleNodeText(xnode, "WenJianNo"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 7, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        case "{信誉情况表}":
                            {
                                if (strHyperLink == "")
                                {
                                    MessageBox.Show("信誉情况出现空链接，请检查PDF文件中的链接是否正确！");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "AwardName"), strHyperLink);
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "AwardDepartment"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetChineseDate(GetSingleNodeText(xnode, "AwardDate"), 1));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        case "{财务情况表}":
                            {
                                if (strHyperLink == "")
                                {
                                    MessageBox.Show("财务情况出现空链接，请检查PDF文件中的链接是否正确！");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "MaterialName"), strHyperLink);
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "CWYear"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "ShenJiDanWeiName"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        case "{拟投入的设施与设备表}":
                            {
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "EquipName"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "EquipGuiGe"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "Unit"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "Amount"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 5, GetSingleNodeText(xnode, "EquipYear"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 6, GetSingleNodeText(xnode, "Dot"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 7, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        case "{资质证明表}":
                            {
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "ZhengShuNo"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "ShowZY"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetChineseDate(GetSingleNodeText(xnode, "DeadlineDate"), 1));
                                break;
                            }
                        case "{设计费用清单表}":
                            {
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "Name"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "Gongshi"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "JinE"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "Remark"));
                                break;
                            }
                        case "{监理人员表}":
                            {
                                AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "PrjRenzhi"));
                                if (strHyperLink == "")
                                {
                                    MessageBox.Show("拟委任的主要人员汇总表出现空链接，请检查PDF文件中的链接是否正确！");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "ZJName"), strHyperLink);
                                AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "ZhiCheng"));
                                AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "StudyZy"));
                                // The first selected certificate entry supplies the name and the
                                // number. The flat fields are used only when no entry is selected.
                                string ZhiYeZhengName = GetZhengName(xnode.SelectNodes("ZJZhiYeInFo"));
                                if (ZhiYeZhengName == "")
                                {
                                    ZhiYeZhengName = GetSingleNodeText(xnode, "ZhiYeZhengName");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 5, ZhiYeZhengName);
                                AddTableCellText(builder, tableIndex, nRowIndex, 6, GetSingleNodeText(xnode, "ZhengshuLevel"));
                                string ZhiYeZhengNo = GetZhengNO(xnode.SelectNodes("ZJZhiYeInFo"));
                                if (ZhiYeZhengNo == "")
                                {
                                    ZhiYeZhengNo = GetSingleNodeText(xnode, "ZhiYeZhengNo");
                                }
                                AddTableCellText(builder, tableIndex, nRowIndex, 7, ZhiYeZhengNo);
                                AddTableCellText(builder, tableIndex, nRowIndex, 8, GetSingleNodeText(xnode, "remark"));
                                break;
                            }
                        default:
                            break;
                    }
                }
                // Appendix rows are written for every node, with the clause fields left-aligned.
                if (key == "{投标函附录表}")
                {
                    nConnum++;
                    nRowIndex++;
                    AddTableRow(table);
                    AddTableCellText(builder, tableIndex, nRowIndex, 0, nConnum.ToString());
                    AddTableCellText(builder, tableIndex, nRowIndex, 1, GetSingleNodeText(xnode, "TKName"), "", ParagraphAlignment.Left, false);
                    AddTableCellText(builder, tableIndex, nRowIndex, 2, GetSingleNodeText(xnode, "TKNO"), "", ParagraphAlignment.Left, false);
                    AddTableCellText(builder, tableIndex, nRowIndex, 3, GetSingleNodeText(xnode, "TKContents"), "", ParagraphAlignment.Left, false);
                    AddTableCellText(builder, tableIndex, nRowIndex, 4, GetSingleNodeText(xnode, "remark"), "", ParagraphAlignment.Left, false);
                }
            }
            //对表格赋值后进行处理
            if (key == "{设计费用清单表}")
            {
                // Sums JinE over the collected rows. Empty or unparsable amounts are skipped, and
                // parsing follows the current culture.
                double dblTotal = 0;
                foreach (XmlNode xnode in lsXmlNode)
                {
                    string strJinE = GetSingleNodeText(xnode, "JinE");
                    double dbJinE;
                    if (strJinE != "" && double.TryParse(strJinE, out dbJinE))
                    {
                        dblTotal += dbJinE;
                    }
                }
                nRowIndex++;
                // The total goes one row below the last item, in column 1. "0.##" gives at most
                // two decimals: 100 + 20.456 gives "120.46", and 1500.5 stays "1500.5".
                AddTableCellText(builder, tableIndex, nRowIndex, 1, dblTotal.ToString("0.##"), "", ParagraphAlignment.Left, false);
            }

            return nRowIndex;
        }

        private static void AddTableRow(Aspose.Words.Tables.Table table)
        {
            // Appends after the last row by cloning it, so the last row's layout and merge format
            // are repeated.
            AddTableRow(table, table.Rows.Count - 1);//控制行在最后才可以
        }

        private static void AddTableRow(Aspose.Words.Tables.Table table, int rowIndex)
        {
            // A deep clone copies the row's cells and formatting. The content is then removed from
            // every cell so the new row starts empty.
            Aspose.Words.Tables.Row clonerow = (Aspose.Words.Tables.Row)table.Rows[rowIndex].Clone(true);
            IEnumerator enumer = clonerow.Cells.GetEnumerator();
            while (enumer.MoveNext())
            {
                Aspose.Words.Tables.Cell cell = (Aspose.Words.Tables.Cell)enumer.Current;
                cell.RemoveAllChildren();
            }
            // Inserts right after the source row. An index outside the table throws.
            table.Rows.Insert(rowIndex + 1, clonerow);
        }


        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText)
        {
            // Uses centred alignment, no link and regular weight.
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, "", ParagraphAlignment.Center, false);
        }

        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl)
        {
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, cellUrl, ParagraphAlignment.Center, false);
        }

        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, bool isBold)
        {
            AddTableCellText(builder, tableIndex, rowIndex, columnIndex, cellText, cellUrl, ParagraphAlignment.Center, isBold);
        }

        /// <summary>
        /// Clears the target cell and moves the builder into it. It sets blue, vertical centring,
        /// alignment and bold, which then stay on the builder for later writes.
        /// </summary>
        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold)
        {
            // tableIndex counts every table in the document, including nested ones, in document
            // order.
            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            curTable.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            builder.Font.Color = System.Drawing.Color.Blue;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;

            if (!String.IsNullOrEmpty(cellUrl))
            {
                builder.Font.Underline = Underline.Single;
                // With a URL the text is written as an underlined hyperlink. The underline is
                // switched off afterwards so later writes are plain.
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                // A null cellText throws here when there is no URL.
                if (cellText.Contains("<br />"))
                {
                    // Empty pieces are dropped, so "a<br /><br />b" gives two lines. Writeln ends
                    // every piece with a paragraph break, leaving an empty paragraph at the end of
                    // the cell.
                    string[] strArr=cellText.Split(new string[]{"<br />"},StringSplitOptions.RemoveEmptyEntries);
                    foreach (string lineText in strArr)
                    {
                        builder.Writeln(lineText);
                    }
                }
                else
                {
                    builder.Write(cellText);
                }
            }
        }

        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold, Color fontColor, CellMerge cHorizontalMerge)
        {
            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            curTable.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            // Sets the horizontal merge for this cell, plus the font name and colour. These stay
            // on the builder for later writes.
            builder.CellFormat.HorizontalMerge = cHorizontalMerge;
            builder.Font.Name = "宋体";
            builder.Font.Color = fontColor;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;

            if (!String.IsNullOrEmpty(cellUrl))
            {
                builder.Font.Underline = Underline.Single;
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                if (cellText.Contains("<br />"))
                {
                    string[] strArr=cellText.Split(new string[]{"<br />"},StringSplitOptions.RemoveEmptyEntries);
                    foreach (string lineText in strArr)
                    {
                        builder.Writeln(lineText);
                    }
                }
                else
                {
                    builder.Write(cellText);
                }
            }
        }

        private static void AddTableCellText(DocumentBuilder builder, int tableIndex, int rowIndex, int columnIndex, string cellText, string cellUrl, ParagraphAlignment align, bool isBold, Color fontColor, CellMerge cHorizontalMerge, CellMerge cVerticalMerge)
        {
            Aspose.Words.Tables.Table curTable = (Aspose.Words.Tables.Table)builder.Document.GetChild(NodeType.Table, tableIndex, true);
            curTable.Rows[rowIndex].Cells[columnIndex].RemoveAllChildren();
            builder.MoveToCell(tableIndex, rowIndex, columnIndex, 0);
            // Sets both merge directions. Vertical Previous joins this cell to the one above it,
            // and First starts a new merged block.
            builder.CellFormat.VerticalMerge = cVerticalMerge;
            builder.CellFormat.HorizontalMerge = cHorizontalMerge;
            builder.Font.Name = "宋体";
            builder.Font.Color = fontColor;
            builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            builder.ParagraphFormat.Alignment = align;
            builder.Font.Bold = isBold;

            if (!String.IsNullOrEmpty(cellUrl))
            {
                builder.Font.Underline = Underline.Single;
                builder.InsertHyperlink(cellText, cellUrl, false);
                builder.Font.Underline = Underline.None;
            }
            else
            {
                if (cellText.Contains("<br />"))
                {
                    string[] strArr = cellText.Split(new string[] { "<br />" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string lineText in strArr)
                    {
                        builder.Writeln(lineText);
                    }
                }
                else
                {
                    builder.Write(cellText);
                }
            }
        }
        #region 数据值处理
        private static string GetAwardGrade(string strType)
        {
            string retstr = "";
            // Codes "1", "2", "4" and "6" have labels. Any other code, including "", is returned
            // unchanged.
            switch (strType)
            {
                case "1": retstr = "国家级"; break;
                case "2": retstr = "省部级"; break;
                case "4": retstr = "地市级"; break;
                case "6": retstr = "其他"; break;
                default:
                    retstr = strType;
                    break;
            }
            return retstr;
        }
        /// <summary>
        /// Returns one line per selected row, as type/level plus certificate number, joined by
        /// &lt;br /&gt; so the cell writer splits them into paragraphs. A row with both fields
        /// empty is skipped.
        /// </summary>
        private static string GetZizhiLevelContents(string json)
        {
            string text = "";
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    string strZSName = GetSingleNodeText(node, "ShowZY");
                    string strZHSName = GetSingleNodeText(node, "ZhengshuNo");
                    if (strZSName == "" && strZHSName == "")
                    {
                        continue;
                    }
                    if (text != "")
                    {
                        text += "<br />";
                    }
                    text += "类型等级：" + strZSName + "  证书号：" + strZHSName;
                }
            }
            return text;
        }
        /// <summary>
        /// Like GetZizhiLevelContents, but keeps only ShowZY and joins with ";". For example, two
        /// selected rows A and B give "A;B".
        /// </summary>
        public static string GetZizhiLevelContentsToTBXml(string json)
        {
            string text = "";
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    string strZSName = GetSingleNodeText(node, "ShowZY");
                    if (strZSName == "")
                    {
                        continue;
                    }
                    if (text != "")
                    {
                        text += ";";
                    }
                    text += strZSName;
                }
            }
            return text;
        }
        /// <summary>
        /// One line per selected row with type, level and certificate number, joined by &lt;br
        /// /&gt;. A row with all three fields empty is skipped.
        /// </summary>
        private static string GetZizhiTypeLevelContents(string json)
        {
            string text = "";
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    string zizhiType = GetSingleNodeText(node, "zizhiType");
                    string zizhiLevel = GetSingleNodeText(node, "zizhiLevel");
                    string ZiZhiCode = GetSingleNodeText(node, "ZiZhiCode");
                    if (zizhiType == "" && zizhiLevel == "" && ZiZhiCode == "")
                    {
                        continue;
                    }
                    if (text != "")
                    {
                        text += "<br />";
                    }
                    text += "类型：" + zizhiType + "  等级：" + zizhiLevel + "  证书号：" + ZiZhiCode;
                }
            }
            return text;
        }

        /// <summary>
        /// Reads the child elements named by type. Selected ones give a name plus the number in
        /// full-width brackets, joined by &lt;br /&gt;. "JLZigeZS" takes ZhengName, and every other
        /// type takes ShowZy.
        /// </summary>
        private static string GetZhenghsu(XmlNode node, string type)
        {
            string strTemp = "";
            XmlNodeList nodeList = node.SelectNodes(type);
            if (nodeList == null || nodeList.Count == 0) { return strTemp; }
            foreach (XmlNode childNode in nodeList)
            {
                try
                {
                    string isSelect = GetSingleNodeText(childNode, "isSelect");
                    if (isSelect != null && isSelect == "true")
                    {
                        if (strTemp != "") strTemp += "<br />";
                        if (type == "JLZigeZS")
                        {
                            strTemp += GetSingleNodeText(childNode, "ZhengName");
                        }
                        else
                        {
                            strTemp += GetSingleNodeText(childNode, "ShowZy");
                        }
                        strTemp += "（" + GetSingleNodeText(childNode, "ZhengNO") + "）";
                    }
                }
                catch (System.Exception)
                {
                    // A child that throws is skipped, and the rest are still read.
                    continue;
                }
            }
            return strTemp;
        }

        private static string GetSingleNodeText(XmlNode parentNode, string xpath)
        {
            // The XPath is relative to the given node, and only the first match is used. InnerText
            // joins all descendant text.
            XmlNode node = parentNode.SelectSingleNode(xpath);
            // A missing element yields "", never null. Callers therefore compare with "" as well
            // as null.
            if (node == null) return "";
            return node.InnerText;
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Converts four spellings of the break tag to "\n". The match is case-sensitive, so a
        /// spelling such as "&lt;Br&gt;" is left as it is.
        /// </summary>
        private static string ReplaceBRToWriteLine(string strTxt)
        {
            if (strTxt.Contains("<BR>")) strTxt = strTxt.Replace("<BR>", "\n");
            if (strTxt.Contains("<br>")) strTxt = strTxt.Replace("<br>", "\n");
            if (strTxt.Contains("<br/>")) strTxt = strTxt.Replace("<br/>", "\n");
            if (strTxt.Contains("<br />")) strTxt = strTxt.Replace("<br />", "\n");
            return strTxt;
        }

        /// <summary>
        /// 进行PDF转换之前初始化
        /// </summary>
        /// <param name="strPath">硬盘目录</param>
        /// <returns></returns>
        public static bool InitAsposePDFChange(string strPath)
        {
            // Returns false without converting when the folder is empty or the sample Word file is
            // missing. Otherwise it returns the conversion result from PDFHelper.
            if (string.IsNullOrEmpty(strPath)) return false;
            string strWordPath = Path.Combine(strPath, "initPDFChange.doc");
            string strPDFPath = Path.Combine(strPath, "initPDFChange.pdf");

            if (!File.Exists(strWordPath)) return false;

            return PDFHelper.MSWord2PDF(strWordPath, strPDFPath);
        }

        #region   从企业资质获取相关内容

        /// <summary>
        /// Returns the number of the first selected entry, or "" when no entry is selected or the
        /// list is empty.
        /// </summary>
        private static string GetZhengNO(XmlNodeList nodeList)
        {
            if (nodeList == null || nodeList.Count == 0)
            {
                return "";
            }
            foreach (XmlNode childNode in nodeList)
            {
                string isSelect = GetSingleNodeText(childNode, "isSelect");
                if (isSelect != null && isSelect == "true")
                {
                    return GetSingleNodeText(childNode, "ZhengNO");
                }
            }
            return "";
        }
        /// <summary>
        /// Returns ShowZy of the first selected entry, not a ZhengName field, or "" when none is
        /// selected.
        /// </summary>
        private static string GetZhengName(XmlNodeList nodeList)
        {
            if (nodeList == null || nodeList.Count == 0)
            {
                return "";
            }
            foreach (XmlNode childNode in nodeList)
            {
                string isSelect = GetSingleNodeText(childNode, "isSelect");
                if (isSelect != null && isSelect == "true")
                {
                    return GetSingleNodeText(childNode, "ShowZy");
                }
            }
            return "";
        }
        /// <summary>
        /// One line per selected qualification, joined by CRLF: selected names, the certificate
        /// number in brackets, then the validity date. The cell writer splits only on &lt;br /&gt;.
        /// </summary>
        private static string GetDzQyzzContents(string json)
        {
            string text = "";
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;
            text = "";
            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    if (text != "")
                    {
                        text += "\r\n";
                    }
                    // The validity value is reformatted only when it is longer than 10 characters.
                    // See getAPPROVALDATE.
                    text += GetZZMCContents(node) + "（" + GetSingleNodeText(node, "ZZZSH") + "），有效期：" + getAPPROVALDATE(GetSingleNodeText(node, "ZSYXQ"));
                }
            }
            return text;
        }

        private static string GetZZMCContents(XmlNode node)
        {
            string text = "";
            // Json.NET turns "@"-prefixed JSON properties into XML attributes, so the isSelect
            // filter here expects the attribute form under ZZMC/MC.
            XmlNodeList nodeList = node.SelectNodes("ZZMC/MC[@isSelect='true']");
            if (nodeList != null && nodeList.Count > 0)
            {
                //解决循环中的修改问题
                foreach (XmlNode xnode in nodeList)
                {
                    // Selected names are joined with commas in document order. With none selected
                    // the result is "".
                    if (text != "") text += ",";
                    text += xnode.InnerText;
                }
            }
            return text;
        }


        private static string GetDzYyzzContents(string json, string tyshxydm)
        {
            string text = "";

            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;

            // Starts from the credit code. Only the status of the first selected licence is added,
            // on a new line.
            text = tyshxydm;

            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    // The separator is added only when the credit code is non-empty. With an empty
                    // code and no selected row, the result is "", which triggers the caller's
                    // warning.
                    if (text != "")
                    {
                        text += "\r\n";
                    }
                    text += GetSingleNodeText(node, "REGIST_STATUS");
                    break;
                }
            }
            return text;
        }

        //JSON格式
        public static string GetDzQyzzContentsToTBXml(string json)
        {
            string text = "";
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmlDOC = JsonConvert.DeserializeXmlNode(json);
            XmlNode nodes = xmlDOC.DocumentElement;
            if (nodes == null) return text;
            XmlNodeList nodeList = nodes.SelectNodes("TotalRows");
            if (nodeList == null) return text;
            text = "";
            // n counts selected rows, so ";" is placed only between entries. For example, three
            // selected rows give "A;B;C".
            int n = -1;
            foreach (XmlNode node in nodeList)
            {
                string strIsSelect = GetSingleNodeText(node, "isSelect");
                if (strIsSelect != null && strIsSelect == "true")
                {
                    n = n + 1;
                    if (n > 0)
                    {
                        text += ";";
                    }
                    text += GetZZMCContents(node);
                }
            }
            return text;
        }

        public static string getAPPROVALDATE(string value)
        {
            string strValue = value;
            // Values of 10 characters or fewer, such as a bare date, are returned unchanged.
            // Longer values are parsed and shortened to year, month and day, and unparsable text
            // throws.
            if (strValue != "" && strValue.Length > 10)
            {
                strValue = Convert.ToDateTime(strValue).ToString("yyyy年MM月dd日");
            }
            return strValue;
        }

        #endregion

        #region 定义内部类实现相应操作
        /// <summary>
        /// 合同文件插入替换处理
        /// </summary>
        private class InsertDocumentAtReplaceHandler : IReplacingCallback
        {
            /// <summary>
            /// Loads the contract file again for every match, so several markers each receive their
            /// own copy of it.
            /// </summary>
            ReplaceAction IReplacingCallback.Replacing(ReplacingArgs e)
            {
                //insert the document.
                Document subDoc = new Document(m_ContractPath);
                // The match node's parent is cast to a paragraph. The entire marker paragraph,
                // including any other text in it, is removed afterwards.
                Paragraph para = (Paragraph)e.MatchNode.ParentNode;
                InsertDocument(para, subDoc);

                //Remove the marker paragraph.  
                para.Remove();
                // Skip tells Aspose not to replace the matched text, which has already been
                // removed together with its paragraph.
                return ReplaceAction.Skip;
            }
        }

        /// <summary>
        /// HTML替换处理
        /// </summary>
        private class ReplaceWithHtmlEvaluator : IReplacingCallback
        {
            /// <summary>
            /// Inserts the HTML-encoded value in red at the match, then replaces the matched text
            /// with nothing. Line breaks are not converted here. m_ReplaceValue stays as set, so
            /// every match gets the same value.
            /// </summary>
            ReplaceAction IReplacingCallback.Replacing(ReplacingArgs e)
            {
                DocumentBuilder builder = new DocumentBuilder((Document)e.MatchNode.Document);
                // The builder is placed at the start of the matched run, so the HTML lands where
                // the placeholder began.
                builder.MoveTo(e.MatchNode);

                // Encoding makes characters such as < and & in the value appear as text instead of
                // markup.
                string strHtml = HttpUtility.HtmlEncode(m_ReplaceValue);
                builder.InsertHtml(string.Format("<font color='red'>{0}</font>", strHtml));
                // An empty replacement deletes the placeholder text, leaving only the inserted
                // HTML.
                e.Replacement = "";
                return ReplaceAction.Replace;
            }
        }

        /// <summary>
        /// HTML+换行替换处理
        /// </summary>
        private class ReplaceWithHtmlBREvaluator : IReplacingCallback
        {
            /// <summary>
            /// Encodes first and turns line breaks into "&lt;br /&gt;" afterwards, so the break
            /// tags are not escaped themselves. The inserted text is blue. m_ReplaceValue stays as
            /// set, so every match gets the same value.
            /// </summary>
            ReplaceAction IReplacingCallback.Replacing(ReplacingArgs e)
            {
                DocumentBuilder builder = new DocumentBuilder((Document)e.MatchNode.Document);
                builder.MoveTo(e.MatchNode);

                string strHtml = HttpUtility.HtmlEncode(m_ReplaceValue);
                strHtml = strHtml.Replace("\r\n", "<br />");
                strHtml = strHtml.Replace("\n", "<br />");
                // Also replaces the encoded line-feed form, in case it appears in the encoded
                // text.
                strHtml = strHtml.Replace("&#xA;", "<br />");
                builder.InsertHtml(string.Format("<font color='blue'>{0}</font>", strHtml));
                // Removing the placeholder leaves only the blue inserted text at that position.
                e.Replacement = "";
                return ReplaceAction.Replace;
            }
        }
        #endregion

        #endregion
    }
}
