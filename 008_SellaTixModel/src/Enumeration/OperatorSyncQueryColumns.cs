namespace SellaTix.Model.Enumeration
{
    /// <summary>
    /// Declaration order sets the implicit values, starting at 0. Inserting a member shifts every
    /// later value. Mobile's description shows a label other than its member name.
    /// </summary>
    public enum OperatorSyncQueryColumns
    {
        /// <summary>
        /// 操作员编号
        /// </summary>
        [Model.EnumDescription("操作员编号")]
        OperatorCode,

        /// <summary>
        /// 操作员名称
        /// </summary>
        [Model.EnumDescription("操作员名称")]
        OperatorName,

        /// <summary>
        /// 部门
        /// </summary>
        [Model.EnumDescription("部门")]
        Department,

        /// <summary>
        /// Email
        /// </summary>
        [Model.EnumDescription("Email")]
        Email,

        /// <summary>
        /// 手机
        /// </summary>
        [Model.EnumDescription("联系电话")]
        Mobile,

        /// <summary>
        /// 地址
        /// </summary>
        [Model.EnumDescription("地址")]
        Address,

        /// <summary>
        /// 备注
        /// </summary>
        [Model.EnumDescription("备注")]
        Remark
    }
}
