/*
 * Defines the shape of a tree node: CustomNode pairs display text with a CustomNodeData payload.
 * The payload describes one typed record in a hierarchy: its ID, code, level, parent ID, name,
 * path, child count, enabled and has-child flags, checkbox state, a limit tag and an IHashObject
 * of permission filter parameters.
 */
using Carpa.Web.Script;
using System;

namespace SellaTix.Model.TCBase
{
    public class CustomNode
    {
        //文本
        public String _text { get; set; }
        // 数据
        public CustomNodeData _data { get; set; }
    }
    public class CustomNodeData
    {
        ///ID
        public Int64 TypeID { get; set; }
        ///编码
        public String TypeCode { get; set; }
        ///级
        public Int32 Lvl { get; set; }
        ///上一级ID
        public Int64 ParID { get; set; }
        ///名称
        public String TypeName { get; set; }
        /// 代码路径
        public String Path { get; set; }
        ///下级数
        public Int32 Sonnum { get; set; }
        ///0停用,1启用
        public Boolean Stt { get; set; }
        ///是否有下级
        public Boolean Haschild { get; set; }

        ///checkbox状态
        public int checkState { get; set; }

        public Int32 LimitTag { get; set; }

        // 权限过滤传入参数
        public IHashObject Param { get; set; }

    }
}
