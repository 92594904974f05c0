/*
 * Wraps an NPOI workbook opened from a path or a stream, and turns one sheet into a list of hash
 * objects, one per data row. Each object is keyed by header text or by the keys mapped to that
 * text.
 */
using Carpa.Logging;
using Carpa.Web.Script;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SellaTix.Utils
{
    public class ExcelReader
    {
        public int NumberOfSheets => workBook.NumberOfSheets;

        private readonly IWorkbook workBook;

        public ExcelReader(string file)
        {
            workBook = WorkbookFactory.Create(file);
        }

        private ExcelReader(Stream inputStream)
        {
            workBook = WorkbookFactory.Create(inputStream);
        }

        public static ExcelReader Create(Stream inputStream)
        {
            return new ExcelReader(inputStream);
        }

        public static ExcelReader Create(string file)
        {
            return new ExcelReader(file);
        }

        public IHashObjectList Read(int sheetIndex, int titleIndex, Dictionary<string, string> map)
        {

            ISheet sheet = workBook.GetSheetAt(sheetIndex);
            if (sheet == null) return new HashObjectList();

            IRow headerRow = sheet.GetRow(titleIndex);
            string[] headerRowTexts = new string[0];
            if (headerRow != null)
            {
                // The array is indexed by cell column, so columns before FirstCellNum stay null.
                headerRowTexts = new string[headerRow.LastCellNum];
                for (int i = headerRow.FirstCellNum; i < headerRow.LastCellNum; i++)
                {
                    string txt = headerRow.GetCell(i) + "";
                    headerRowTexts[i] = txt;
                }
            }
            int lastRowIndex = sheet.LastRowNum;
            var res = new HashObjectList();
            // Data starts on the row after the header, and missing rows are skipped.
            for (int i = titleIndex + 1; i <= lastRowIndex; i++)
            {
                var order = new HashObject();
                IRow row = sheet.GetRow(i);
                if (row == null) continue;

                // Only columns up to the header's last cell are read; any cells beyond it are
                // ignored.
                for (int j = 0; j < headerRowTexts.Length; j++)
                {
                    ICell cell = row.GetCell(j);
                    if (cell != null)
                    {
                        var title = headerRowTexts[j];
                        // map runs from output key to header text, so several keys can share one
                        // column: with {"a":"Name","b":"Name"}, one cell sets both "a" and "b".
                        // Headers that no key maps to are used as the key directly.
                        var keys = map?.Where(x => x.Value == title);
                        if (keys?.Any() == true)
                        {
                            foreach (var key in keys)
                            {
                                order[key.Key] = cell + "";
                            }
                        }
                        else
                        {
                            order[title] = cell + "";
                        }
                    }
                }

                // Rows whose read cells are all blank or whitespace are dropped.
                if (order.Count > 0 && !order.All(x => string.IsNullOrWhiteSpace(x.Value + "")))
                {
                    res.Add(order);
                }
            }

            return res;
        }
    }
}
