using System;

namespace SellaTix.Model.Response.Limit
{
    /// <summary>
    /// One permission entry. It does not derive from ApiResponse, so it has no code or message of
    /// its own.
    /// </summary>
    [Serializable]
    public class LimitItem
    {
         #region Properties

        /// <summary>
        /// 权限标识
        /// </summary>
         public JurID JurID { get; set; }

        /// <summary>
        ///权限类型（1 菜单权限  2 功能权限）
        /// </summary>
        public JurType JurType { get; set; }


        /// <summary>
        /// 根菜单标识
        /// </summary>
        public MenuID MenuID { get; set; }

        #endregion
    }
}
