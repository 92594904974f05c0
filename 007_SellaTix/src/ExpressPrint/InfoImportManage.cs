/*
 * Backs the data import page: Initialize rejects an ImportType page parameter that does not parse
 * as an ImportType, and SaveData runs the Excel import handler registered for that type on the
 * uploaded file.
 */
using System;
using Carpa.Web.Script;
using SellaTix.PageBase;
using SellaTix.Model.Enumeration;
using SellaTix.Utils;
using Carpa.Web.Ajax;
using Carpa.Web.Validation.Validators;
using SellaTix.Model.Model;
using SellaTix.BLL.ExpressPrint.Import;
using System.Web;
using StructureMap;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 资料导入
    /// </summary>
    [NeedLogin]
    public class InfoImportManage : PageBase<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
             var pageData = pageParams ?? new HashObject();
             var strType = pageData.GetValue<string>("ImportType", string.Empty);
                ImportType importType;
            // The ImportType value defaults to an empty string, which TryParse rejects, so a
            // missing parameter throws before the page renders.
            if (!Enum.TryParse<ImportType>(strType, out importType))
             {
                 throw new CallaRaException("错误的导入类型");
             }
            Context["ImportData"] = pageData;
        }

        [WebMethod]
        public object SaveData(FileInfo fileInfo)
        {
            // The handler is looked up in StructureMap under the enum member's name, so each
            // ImportType needs a handler registered with exactly that name.
            var importModel = ObjectFactory.GetNamedInstance<ImportExcelHandle>(fileInfo.ImportType.ToString());
            return importModel.Import(fileInfo.File1);
        }
    }

    public class FileInfo
    {
        public ImportType ImportType;

        [NotEmpty]
        public HttpPostedFile File1;
    }
}
