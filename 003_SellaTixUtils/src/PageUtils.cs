/*
 * Turns a list of grid button definitions into HTML, choosing markup by each column's DynamicType:
 * an external link, a clickable image, colored text, boxed text, or plain text. The first column
 * decides whether all buttons use vertical or horizontal classes, and the last button gets only
 * the plain split class. A single column returns its HTML directly. Several columns are returned
 * as a bracketed, comma-separated list of serialized one-entry objects, each keyed by the button's
 * index.
 */
using SellaTix.Model.WMS;
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SellaTix.Utils
{
    /// <summary>
    /// 页面工具类
    /// </summary>
    public static class PageUtils
    {
        /// <summary>
        /// 按钮HTML
        /// </summary>
        /// <param name="listColumn"></param>
        /// <returns></returns>
        public static string CreateDynamicColumn(this List<DynamicColumnModel> listColumn)
        {
            // A null or empty list returns an empty string; this check also keeps listColumn[0]
            // below from failing.
            if (listColumn == null || listColumn.Count == 0)
            {
                return string.Empty;
            }

            string linkTemplate = "<a class='{0}' href='{1}' title='{2}' style='font-family:{3};font-size:{4};' target='_blank'>{5}</a>";
            string linkClick = "<a class='{0}' _buttonindex='{1}' _buttonvalue='{2}' title='{3}' style='font-family:{4};font-size:{5};' href='javascript:void(0)' onclick='return false;'>{6}</a>";
            string defaultImageTemplate = "<img src='{0}' style='margin-left:5px'></img>";
            string linkNulTemplate = "<font style='color:{0}'>{1}</font>";
            string onlyText = "<div style='background-color:{0};padding: 0px {3}px;text-align:center;{4}{5}'><font style='color:{1}'>{2}</font></div>";
            // The first column decides vertical or horizontal layout for all buttons; the "{0}"
            // left in classTemplate is filled with each button's extra class.
            string classTemplate = string.Format("{0} {1}", (listColumn[0].IsVert) ? "GridDynamicButtonVert" : "GridDynamicButtonHorz", "{0}");
            string spliterClass = (listColumn[0].IsVert) ? "GridDynamicButtonVertSpilt SplitLink" : "GridDynamicButtonHorzSpilt SplitLink";
            string initClass = "GridDynamicButtonButton";
            var jsonArray = new StringBuilder();
            for (int i = 0; i < listColumn.Count; i++)
            {
                DynamicColumnModel column = listColumn[i];
                // The last button drops the vertical or horizontal separator class and keeps only
                // "SplitLink", so no separator follows it.
                spliterClass = (i == listColumn.Count - 1) ? "SplitLink" : spliterClass;
                string buttonHtml;
                // The tooltip falls back to Title when Hint is blank.
                string hint = !string.IsNullOrWhiteSpace(column.Hint) ? column.Hint : column.Title;
                // FontSize 12 gives "12px" for the inline font-size.
                string style = string.Format("{0}px", column.FontSize);
                switch (column.DynamicType)
                {
                    // A Link opens Url in a new tab. The other types render click-handled anchors
                    // that carry the list index in _buttonindex and Title in _buttonvalue.
                    case (int)DynamicType.Link:
                        buttonHtml = string.Format(linkTemplate, string.Format(classTemplate, spliterClass), column.Url, hint, column.Font, style, column.Title);
                        break;
                    case (int)DynamicType.Picture:
                        // Relative image paths are served through the resource handler under
                        // SellaTix/; paths already pointing to R.axd are kept. Note this writes back
                        // into the caller's model.
                        column.Url = (column.Url.Contains("R.axd?")) ? column.Url : string.Format("R.axd?v=252409410&r=SellaTix/{0}", column.Url);
                        // The separator class is applied to an image button only when IsNeedMargin
                        // is set.
                        buttonHtml = string.Format(linkClick, string.Format(classTemplate, column.IsNeedMargin ? spliterClass : string.Empty), i, column.Title, hint, column.Font, style, string.Format(defaultImageTemplate, column.Url));
                        break;
                    case (int)DynamicType.Color:
                        // Color buttons always use the base GridDynamicButtonButton class and
                        // render Title in TextColor.
                        buttonHtml = string.Format(linkClick, string.Format(classTemplate, initClass), i, column.Title, hint, column.Font, style, string.Format(linkNulTemplate, column.TextColor, column.Title));
                        break;
                    case (int)DynamicType.OnlyFont:
                        // " SplitLink " is applied to the first button and to any button with
                        // IsNeedMargin. The inner div uses FontDivPadding as horizontal padding
                        // and adds a width only when FontDivWidth is above zero, so 80 gives
                        // "width:80px;".
                        buttonHtml = string.Format(linkClick, string.Format(classTemplate, !(!column.IsNeedMargin && i != 0) ? " SplitLink " : string.Empty), i, column.Title, hint, column.Font, style, string.Format(onlyText, column.BackColor, column.TextColor, column.Title, column.FontDivPadding, (column.FontDivWidth > 0) ? string.Format("width:{0}px;", column.FontDivWidth) : string.Empty, column.FontDivOtherStyle));
                        break;

                    default:
                        // Unknown types render Title as plain text with an empty color value.
                        buttonHtml = string.Format(linkClick, string.Format(classTemplate, spliterClass), i, column.Title, hint, column.Font, style, string.Format(linkNulTemplate, string.Empty, column.Title));
                        break;
                }
                // With one column, its HTML is returned on the first pass before any JSON is
                // built.
                if (listColumn.Count == 1)
                {
                    return buttonHtml;
                }
                IHashObject obj = new HashObject();
                obj[i.ToString()] = buttonHtml;
                // Each button becomes its own object keyed by its index, and a comma is added
                // before every object except the first.
                jsonArray.AppendFormat("{0}{1}", jsonArray.Length > 0 ? "," : string.Empty, Carpa.Web.Ajax.JavaScriptSerializer.SerializeInternal(obj));
            }
            // The brackets are added only after the loop, around all the comma-joined objects.
            jsonArray.Insert(0, "[");
            jsonArray.Insert(jsonArray.Length, "]");
            return jsonArray.ToString();

        }
    }
}
