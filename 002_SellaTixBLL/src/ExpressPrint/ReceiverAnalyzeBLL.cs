using SellaTix.DAL.ExpressPrint;
using SellaTix.Model.ExpressPrint;
using SellaTix.Model.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using TreeNodeQueryModel = SellaTix.Model.TCBase.TreeNodeQueryModel;

namespace SellaTix.BLL.ExpressPrint
{
    /// <summary>
    /// 智能地址解析: finds province, city and district in a pasted address by the area tree of
    /// Plu_Area_Sys, and on request the phone number and the receiver's name.
    /// </summary>
    [AutoCreateDAL]
    public class ReceiverAnalyzeBLL : BLLParent<ReceiverAnalyzeDAL>
    {
        /// <summary>One part of the text between separators (space, comma, colon ...).</summary>
        private static readonly Regex Part = new Regex(@"[^\s,，、;；:：]+");
        /// <summary>An area name without its suffix, e.g. 广东省 → 广东, 广西壮族自治区 → 广西.</summary>
        private static readonly Regex ShortName = new Regex("^(.{2,}?)(.*族|维吾尔)?(省|市|自治区|特别行政区|自治州|地区|盟|区|县|旗)$");

        /// <summary>
        /// Data is a ReceiverAnalyzeModel whose AreaName is "province-city-district"; nodes are the
        /// matched areas from the province down. In strictMode an address not parsed down to its
        /// last level fails (IsSuccess false, the message in CustomData, Data null).
        /// </summary>
        public ResultData AnalyzeReceiver(string address, out CustomNode[] nodes, bool needReceiver, bool needMTel, bool strictMode)
        {
            var result = new ResultData();
            var model = new ReceiverAnalyzeModel { AreaName = string.Empty, Address = string.Empty };
            var text = address ?? string.Empty;
            if (needMTel)
            {
                // A mobile number first, else a fixed-line number such as 0755-12345678.
                var m = Regex.Match(text, @"(?<!\d)1\d{10}(?!\d)");
                if (!m.Success)
                {
                    m = Regex.Match(text, @"(?<!\d)(0\d{2,3}-?)?\d{7,8}(?!\d)");
                }
                if (m.Success)
                {
                    model.Phone = m.Value;
                    text = text.Remove(m.Index, m.Length);
                }
            }

            // Level by level: the area of the level whose name comes first in the rest of the text.
            var path = new List<DataRow>();
            int areaStart = -1, end = 0;
            CreateDbHelper(db =>
            {
                var rows = DAL.GetAreaData(new TreeNodeQueryModel(), false, db).Select("Lvl > 0");
                while (rows.Length > 0)
                {
                    var hit = Find(rows, text, end);
                    DataRow parent = null;
                    if (hit == null)
                    {
                        // The level may be left out (深圳市南山区 without 广东省): look one level deeper.
                        foreach (var row in rows.Where(r => Convert.ToInt32(r["Sonnum"]) > 0))
                        {
                            var sub = Find(Children(row, db), text, end);
                            if (sub != null && (hit == null || sub.Item2 < hit.Item2))
                            {
                                hit = sub;
                                parent = row;
                            }
                        }
                        if (hit == null)
                        {
                            break;
                        }
                        path.Add(parent);
                    }
                    path.Add(hit.Item1);
                    areaStart = areaStart < 0 ? hit.Item2 : areaStart;
                    end = hit.Item3;
                    rows = Convert.ToInt32(hit.Item1["Sonnum"]) > 0 ? Children(hit.Item1, db) : new DataRow[0];
                }
            });
            nodes = path.Select(ToNode).ToArray();

            var rest = text.Substring(end);
            if (needReceiver)
            {
                // A short part without digits outside the area names: the first one before the area,
                // else the last one after it.
                var names = Part.Matches(text).Cast<Match>()
                    .Where(m => m.Length >= 2 && m.Length <= 5 && !m.Value.Any(char.IsDigit)
                        && (areaStart < 0 || m.Index + m.Length <= areaStart || m.Index >= end))
                    .ToList();
                var name = names.FirstOrDefault(m => m.Index < areaStart) ?? names.LastOrDefault();
                if (name != null)
                {
                    model.Receiver = name.Value;
                    if (name.Index >= end)
                    {
                        rest = rest.Remove(name.Index - end, name.Length);
                    }
                }
            }
            model.Address = rest.Trim(' ', '\t', '\r', '\n', ',', '，', '、', ';', '；', ':', '：');

            var complete = path.Count >= 3 || (path.Count > 0 && Convert.ToInt32(path.Last()["Sonnum"]) == 0);
            if (strictMode && !complete)
            {
                result.CustomData = path.Count == 0 ? "未能解析出地址的省市区" : "地址不完整，未能解析到区县";
                return result;
            }
            if (path.Count > 0)
            {
                var area = path.Last();
                model.AreaID = Convert.ToInt64(area["TypeID"]);
                model.AreaName = string.Join("-", path.Select(r => r["TypeName"].ToString()));
                model.PostCode = area["PostCode"].ToString();
                model.TypeCode = area["TypeCode"].ToString();
            }
            result.IsSuccess = true;
            result.Data = model;
            return result;
        }

        /// <summary>
        /// The area whose full or short name comes first in text from start on (the longer name on a
        /// tie), with the index where its name starts and ends; null when none is there.
        /// </summary>
        private static Tuple<DataRow, int, int> Find(IEnumerable<DataRow> rows, string text, int start)
        {
            Tuple<DataRow, int, int> best = null;
            foreach (var row in rows)
            {
                var name = row["TypeName"].ToString();
                var shortName = ShortName.Match(name);
                foreach (var n in shortName.Success ? new[] { name, shortName.Groups[1].Value } : new[] { name })
                {
                    var i = n.Length == 0 ? -1 : text.IndexOf(n, start, StringComparison.Ordinal);
                    if (i >= 0 && (best == null || i < best.Item2 || (i == best.Item2 && i + n.Length > best.Item3)))
                    {
                        best = Tuple.Create(row, i, i + n.Length);
                    }
                }
            }
            return best;
        }

        private DataRow[] Children(DataRow row, Carpa.Web.Script.DbHelper db)
        {
            var query = new TreeNodeQueryModel { TypeID = Convert.ToInt32(row["TypeID"]), Lvl = Convert.ToInt32(row["Lvl"]) };
            return DAL.GetAreaData(query, true, db).Select();
        }

        private static CustomNode ToNode(DataRow row)
        {
            return new CustomNode
            {
                _text = row["TypeName"].ToString(),
                _data = new CustomNodeData
                {
                    TypeID = Convert.ToInt64(row["TypeID"]),
                    TypeCode = row["TypeCode"].ToString(),
                    TypeName = row["TypeName"].ToString(),
                    ParID = Convert.ToInt64(row["ParID"]),
                    Path = row["Path"].ToString(),
                    Lvl = Convert.ToInt32(row["Lvl"]),
                    Sonnum = Convert.ToInt32(row["Sonnum"]),
                    Haschild = Convert.ToBoolean(row["Haschild"]),
                    LimitTag = Convert.ToInt32(row["LimitTag"])
                }
            };
        }
    }
}
