/*
 * Turns JSON arrays of row objects into DataTables of string columns, with a fixed column set for
 * each table kind. Each public method passes its column names to GetTable. GetXXPSDetail looks up
 * four JSON values in the ArrName/ArrValue pair by key and stacks their rows into one table tagged
 * by type.
 */
using System.Collections;
using System.Data;
using Newtonsoft.Json.Linq;

namespace ZBTools.BLL
{
    /// <summary>
    /// 招标数据：把页面保存的JSON（行对象数组，属性名即列名）转换为DataTable
    /// </summary>
    public class ZBBLL
    {
        /// <summary>
        /// 第二章需要补充的其他内容
        /// </summary>
        public DataTable GetMultiRowDataTableFromJson(string json)
        {
            return GetTable(json, false, "Xh", "TKName", "TKContent");
        }

        /// <summary>
        /// 合同支付酬金其他支付
        /// </summary>
        public DataTable GetContractRowDataTableFromJson(string json)
        {
            return GetTable(json, false, "PayCount", "PayTime", "PayScale", "PaySum");
        }

        /// <summary>
        /// 评分标准
        /// </summary>
        public DataTable GetDataTableFromJson(string json)
        {
            return GetTable(json, false, "Psys", "Psbz", "PingFenDescription");
        }

        /// <summary>
        /// 监理方案评分标准，只取选中的行
        /// </summary>
        public DataTable GetJLFASelectDataTableFromJson(string json)
        {
            return GetTable(json, true, "Psys", "Psbz", "PingFenDescription");
        }

        /// <summary>
        /// 详细评审的四组评分项（业绩、财务状况、信誉、服务）
        /// </summary>
        public DataTable GetXXPSDetail(ref ArrayList ArrName, ref ArrayList ArrValue)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("TYPE", typeof(string));
            dt.Columns.Add("PSYS", typeof(string));
            dt.Columns.Add("PSBZ", typeof(string));
            foreach (string type in new string[] { "业绩评分", "财务状况评分", "信誉评分", "服务评分" })
            {
                // The key is "详细评审" plus the type, for example "详细评审业绩评分". Only PSYS and PSBZ are
                // read from each entry.
                DataTable items = GetTable(CommonBLL.GetValue(ArrName, ArrValue, "详细评审" + type), false, "PSYS", "PSBZ");
                foreach (DataRow item in items.Rows)
                {
                    // Rows keep their group order: all 业绩评分 rows come first, then 财务状况评分, 信誉评分 and
                    // 服务评分.
                    dt.Rows.Add(type, item["PSYS"], item["PSBZ"]);
                }
            }
            return dt;
        }

        private static DataTable GetTable(string json, bool onlySelected, params string[] columns)
        {
            DataTable dt = new DataTable();
            foreach (string column in columns)
            {
                dt.Columns.Add(column, typeof(string));
            }
            // The columns exist even for null, "" or "null" input, so callers get the schema with
            // zero rows. Text that is not a JSON array makes JArray.Parse throw.
            if (string.IsNullOrEmpty(json) || json == "null") return dt;
            foreach (JToken row in JArray.Parse(json))
            {
                // The string cast of a JSON boolean true gives "True", which matches because case
                // is ignored. A row without isSelect gives null and is skipped.
                if (onlySelected && !string.Equals((string)row["isSelect"], "true", System.StringComparison.OrdinalIgnoreCase)) continue;
                DataRow dr = dt.NewRow();
                foreach (string column in columns)
                {
                    // A missing property gives "". A nested object or array is stored as its JSON
                    // text.
                    dr[column] = row[column] == null ? "" : row[column].ToString();
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
