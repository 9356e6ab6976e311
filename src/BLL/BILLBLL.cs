/*
 * Builds a PDF of bill-of-quantities sheets from a bill file in one of three modes by writing a
 * newline-separated key=value configuration string and passing it to PDFHelper.BuildGLDSheetPDF.
 * Each method first returns false when a required input file is absent. It then formats the
 * configuration with the destination and source paths. Generator failures are reported both as a
 * message box and as a false return. The methods share no state, so they may be called in any
 * order.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ZBTools.BLL
{
    public class BILLBLL
    {
        /// <summary>
        /// 生成招标清单PDF
        /// </summary>
        /// <param name="strBillPath">清单文件路径</param>
        /// <param name="strDestPDFPath">pdf生成路径</param>
        /// <param name="strCoverJPG">封面图片文件路径</param>
        /// <param name="strTotalDescriptionPath">总说明pdf文件路径</param>
        public Boolean GenZBBillPDF(string strBillPath, string strDestPDFPath, string strCoverJPG, string strTotalDescriptionPath)
        {
            // Only the bill file and the description PDF are checked here; the cover image path
            // goes to the generator without a check.
            bool bFileMissing = false;
            if (!File.Exists(strBillPath))
                bFileMissing = true;

            if (!File.Exists(strTotalDescriptionPath))
                bFileMissing = true;

            // This early false shows no message, so a caller cannot tell a missing file from a
            // generator error by the return value alone.
            if (bFileMissing)
                return false;

            // Placeholders {0} to {3} take the destination PDF, bill file, cover image and
            // description PDF in argument order; 总说明 is set to -1 while the other sections are 1,
            // alongside a 总说明PDF path.
            string strConfig = string.Format("Creator=JiangSuNJZBSheetCreatorGB2013\r\nPDFFileName={0}\r\nDataFileName={1}\r\nScanFileJpgName={2}\r\n工程量清单封面=1\r\n总说明=-1\r\n总说明PDF={3}\r\n建设项目招标汇总表=1\r\n单项工程招标汇总表=1\r\n分部分项工程量清单与计价表=1\r\n工程量清单综合单价分析表=1\r\n措施项目清单与计价表（一）=1\r\n措施项目清单与计价表（二）=1\r\n其他项目清单与计价汇总表=1\r\n暂列金额明细表=1\r\n材料暂估价格表=1\r\n专业工程暂估价表=1\r\n计日工表=1\r\n总承包服务费计价表=1\r\n索赔与现场签证计价汇总表=1\r\n费用索赔申请（核准）表=1\r\n现场签证表=1\r\n规费、税金项目清单与计价表=1\r\n工程款支付申请（核准）表=1\r\n发包人供应材料一览表=1\r\n承包人提供主要材料和工程设备一览表=1", strDestPDFPath, strBillPath, strCoverJPG, strTotalDescriptionPath);

            try
            {
                // True only means the generator returned without throwing; the file on disk is not
                // checked afterwards.
                PDFHelper.BuildGLDSheetPDF(strConfig);
                return true;
            }
            catch (Exception ex)
            {
                // Every exception from the generator lands here; the message shows its cause.
                MessageBox.Show("生成清单PDF出错：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 生成投标清单PDF
        /// </summary>
        /// <param name="strBillPath">清单文件路径</param>
        /// <param name="strDestPDFPath">pdf生成路径</param>
        public Boolean GenTBBillPDF(string strBillPath, string strDestPDFPath)
        {
            bool bFileMissing = false;
            if (!File.Exists(strBillPath))
                bFileMissing = true;

            if (bFileMissing)
                return false;

            // Only {0}, the destination, and {1}, the bill path, are filled; this list has no
            // cover image or description keys and adds 措施项目清单费用分析表 and 项目进度款支付分解表.
            string strConfig = string.Format("Creator=JiangSuNJTBSheetCreatorGB2013\r\nPDFFileName={0}\r\nDataFileName={1}\r\n工程量清单封面=1\r\n工程项目投标报价汇总表=1\r\n单项工程投标报价汇总表=1\r\n单位工程投标报价汇总表=1\r\n分部分项工程量清单与计价表=1\r\n工程量清单综合单价分析表=1\r\n措施项目清单与计价表（一）=1\r\n措施项目清单与计价表（二）=1\r\n措施项目清单费用分析表=1\r\n其他项目清单与计价汇总表=1\r\n暂列金额明细表=1\r\n材料暂估价格表=1\r\n专业工程暂估价表=1\r\n计日工表=1\r\n总承包服务费计价表=1\r\n索赔与现场签证计价汇总表=1\r\n费用索赔申请（核准）表=1\r\n现场签证表=1\r\n规费、税金项目清单与计价表=1\r\n项目进度款支付分解表=1\r\n发包人提供材料和工程设备一览表=1\r\n承包人提供主要材料和工程设备一览表=1", strDestPDFPath, strBillPath);

            try
            {
                PDFHelper.BuildGLDSheetPDF(strConfig);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("生成清单PDF出错：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 生成控制价清单PDF
        /// </summary>
        /// <param name="strBillPath">清单文件路径</param>
        /// <param name="strDestPDFPath">pdf生成路径</param>
        public Boolean GenKZJBillPDF(string strBillPath, string strDestPDFPath)
        {
            bool bFileMissing = false;
            if (!File.Exists(strBillPath))
                bFileMissing = true;

            if (bFileMissing)
                return false;

            // Same two placeholders as the bid list, but this one omits the 索赔, 现场签证 and
            // 项目进度款支付分解表 entries.
            string strConfig = string.Format("Creator=JiangSuNJKZJSheetCreatorGB2013\r\nPDFFileName={0}\r\nDataFileName={1}\r\n工程量清单封面=1\r\n工程项目控制价报价汇总表=1\r\n单项工程控制价报价汇总表=1\r\n单位工程控制价报价汇总表=1\r\n分部分项工程量清单与计价表=1\r\n工程量清单综合单价分析表=1\r\n措施项目清单与计价表（一）=1\r\n措施项目清单与计价表（二）=1\r\n措施项目清单费用分析表=1\r\n其他项目清单与计价汇总表=1\r\n暂列金额明细表=1\r\n材料暂估价格表=1\r\n专业工程暂估价表=1\r\n计日工表=1\r\n总承包服务费计价表=1\r\n规费、税金项目清单与计价表=1\r\n发包人提供材料和工程设备一览表=1\r\n承包人提供主要材料和工程设备一览表=1", strDestPDFPath, strBillPath);

            try
            {
                PDFHelper.BuildGLDSheetPDF(strConfig);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("生成清单PDF出错：" + ex.Message);
                // Failure handling matches the other two methods: one message box, then false.
                return false;
            }
        }
    }
}
