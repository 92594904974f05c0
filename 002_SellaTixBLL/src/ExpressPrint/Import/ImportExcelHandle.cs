/*
 * Shared base for Excel imports: Import checks the file extension, reads one sheet into a list of
 * rows keyed by model property names, and hands that list to the subclass's Save. Subclasses
 * supply the column map and the saving logic. They may also override the sheet index and the
 * title-row index, both 0 by default.
 */
using Carpa.Web.Script;
using SellaTix.Model.Model;
using SellaTix.Utils;
using StructureMap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace SellaTix.BLL.ExpressPrint.Import
{
    /// <summary>
    /// StructureMap's PluginFamily marks this as the family that the named subclasses, such as
    /// OrderImport and ReceiverImport, are registered under.
    /// </summary>
    [PluginFamily]
    public abstract class ImportExcelHandle
    {
        /// <summary>
        /// 获取列名映射集合
        /// key:模型属性名称,value:Excel列名
        /// </summary>
        /// <returns></returns>
        protected abstract Dictionary<string, string> GetPropertiesMap();

        /// <summary>保存数据
        /// </summary>
        /// <param name="list">数据集合</param>
        /// <returns></returns>
        protected abstract ResultData Save(IHashObjectList list);

        /// <summary>
        /// 创建DbHelper的帮助方法
        /// </summary>
        /// <param name="fun">处理方法</param>
        protected virtual void CreateDbHelper(Action<DbHelper> fun)
        {
            // Each call opens its own DbHelper on DBManager.ConnectString and disposes it once fun
            // returns or throws.
            using (DbHelper db = new DbHelper(SellaTix.BLL.DBManager.ConnectString))
            {
                fun.Invoke(db);
            }
        }

        /// <summary>
        /// 导入Excel
        /// </summary>
        /// <param name="file">要导入的Excel文件流</param>
        /// <returns></returns>
        public ResultData Import(HttpPostedFile file)
        {
            // The extension test is case-sensitive, so a name ending in .XLS or .Xlsx gets this
            // error message and nothing is read.
            if (!file.FileName.EndsWith(".xls") && !file.FileName.EndsWith(".xlsx"))
            {
                return new ResultData { IsSuccess = false, CustomData = "不正确的Excel文件格式" };
            }
            var reader = ExcelReader.Create(file.InputStream);
            var properyisMap = this.GetPropertiesMap();
            IHashObjectList list = reader.Read(this.GetSheetIndex(), this.GetTitleIndex(), properyisMap);
            return this.Save(list);
        }

        /// <summary>
        /// 获取标题所在行数，默认0
        /// </summary>
        /// <returns></returns>
        protected virtual int GetTitleIndex()
        {
            return 0;
        }

        /// <summary>
        /// 获取工作表索引，默认0
        /// </summary>
        /// <returns></returns>
        protected virtual int GetSheetIndex()
        {
            return 0;
        }
    }
}
