/*
 * Lists twenty Chinese font names as enum members, each identifier being the font name itself,
 * numbered consecutively from 1 to 20.
 */
namespace SellaTix.Model.WMS
{
    /// <summary>
    /// 系统字体
    /// </summary>
    public enum SystemFonts
    {
        /// <summary>
        /// Numbering starts at 1, so a default SystemFonts value of 0 matches no named font.
        /// </summary>
        方正舒体 = 1,
        方正姚体 = 2,
        仿宋 = 3,
        黑体 = 4,
        华文彩云 = 5,
        华文仿宋 = 6,
        华文行楷 = 7,
        华文琥珀 = 8,
        华文楷体 = 9,
        华文隶书 = 10,
        华文宋体 = 11,
        华文细黑 = 12,
        华文新魏 = 13,
        华文中宋 = 14,
        楷体 = 15,
        隶书 = 16,
        宋体 = 17,
        微软雅黑 = 18,
        新宋体 = 19,
        幼圆 = 20
    }
}
