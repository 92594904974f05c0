using Carpa.Serialization.Xml;
using Newtonsoft.Json;
using System;

namespace SellaTix.Model
{
    /// <summary>
    /// 菜单设计实体
    /// </summary>
    [Serializable]
    public class WebMenu : SellaTix.Model.DBModel
    {
        /// <summary>
        /// 菜单编号
        /// </summary>
        public int MenuID { get; set; }

        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// No meaning is shown for this field.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 父菜单编号
        /// </summary>
        public int ParID { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        public int Lvl { get; set; }

        /// <summary>
        /// 是否为根级别
        /// </summary>
        public int IsRoot { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int OrderID { get; set; }

        /// <summary>
        /// 热键
        /// </summary>
        public string HotKey { get; set; }

        /// <summary>
        /// 网址
        /// </summary>
        public string WebURL { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public bool Stt { get; set; }

        /// <summary>
        /// 是否分组
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// 菜单类型
        /// </summary>
        public bool MenuType { get; set; }

        /// <summary>
        /// 有效性
        /// </summary>
        public int IsValid { get; set; }
    }
}
