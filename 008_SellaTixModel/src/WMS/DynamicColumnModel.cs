/*
 * Display settings for one dynamic column cell, shown as an image or as text with colour, font and
 * spacing options.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SellaTix.Model.WMS
{
    [Serializable()]
    public class DynamicColumnModel
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public bool IsVert { get; set; }

        /// <summary>
        /// Defaults to 1, text; the inline note gives 0 as image. No other value is checked.
        /// </summary>
        private int dynamicType = 1; //0:图片 1:文字
        public int DynamicType { get { return dynamicType; } set { dynamicType = value; } }

        /// <summary>
        /// A new text cell shows white text on #FF6600 in size 12, with margins on and padding 2.
        /// </summary>
        private string backColor = "#FF6600";
        public string BackColor { get { return backColor; } set { backColor = value; } }

        private string textColor = "White";
        public string TextColor { get { return textColor; } set { textColor = value; } }

        /// <summary>
        /// 备注[建议不强制使用]
        /// </summary>
        public string Hint { get; set; }

        private SystemFonts font = SystemFonts.微软雅黑;
        public SystemFonts Font { get { return font; } set { font = value; } }

        private int fontSize = 12;
        public int FontSize { get { return fontSize; } set { fontSize = value; } }

        private bool isNeedMargin = true;
        public bool IsNeedMargin { get { return isNeedMargin; } set { isNeedMargin = value; } }

        private int fontDivPadding = 2;
        public int FontDivPadding { get { return fontDivPadding; } set { fontDivPadding = value; } }

        /// <summary>
        /// Starts at 0, as does any unset int; only the fields above have non-zero defaults.
        /// </summary>
        private int fontDivWidth;
        public int FontDivWidth { get { return fontDivWidth; } set { fontDivWidth = value; } }

        /// <summary>
        /// Free extra style text, null unless set.
        /// </summary>
        public string FontDivOtherStyle { get; set; }
    }
}
