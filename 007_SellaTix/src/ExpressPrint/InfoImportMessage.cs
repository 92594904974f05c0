/*
 * Shows import failures in a grid whose column captions come from the comma-separated GridTitle
 * parameter, with the error rows passed through as ErrorData.
 */
using Carpa.Web.Script;
using SellaTix.PageBase;
using System;

namespace SellaTix.ExpressPrint
{
    /// <summary>
    /// 导入失败信息打印
    /// </summary>
    public class InfoImportMessage : PageBase<Carpa.Web.Script.HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            var gridWidth = 515;
            Context["ErrorData"] = pageParams["ErrorData"]; //错误集合信息
            var gridTitle = pageParams.GetValue<string>("GridTitle", string.Empty);
            // An empty GridTitle splits into one empty string, so Caption0 is blank and the other
            // captions take their defaults.
            var column = gridTitle.Split(',');
            if (column.Length > 0)
            {
                Context["Caption0"] = column[0];
            }
            else
            {
                Context["Caption0"] = "关键信息";
            }
            if (column.Length > 1)
            {
                Context["Caption1"] = column[1];
            }
            else
            {
                Context["Caption1"] = "信息1";
            }
            // Columns 2 and 3 are shown only when named, each adding 300 to the 515 base width:
            // A,B,C gives width 815 with F3 hidden, and A,B,C,D gives 1115.
            if (column.Length > 2)
            {
                Context["Caption2"] = column[2];
                Context["F2Visible"] = true;
                gridWidth += 300;
            }
            else
            {
                Context["Caption2"] = "信息2";
                Context["F2Visible"] = false;
            }

            if (column.Length > 3)
            {
                Context["Caption3"] = column[3];
                Context["F3Visible"] = true;
                gridWidth += 300;
            }
            else
            {
                Context["Caption3"] = "信息3";
                Context["F3Visible"] = false;
            }

            Context["GridWidth"] = gridWidth;

        }
    }
}
