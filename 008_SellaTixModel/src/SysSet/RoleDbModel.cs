using SellaTix.Model.PageParam;

namespace SellaTix.Model.SysSet
{
    /// <summary>
    /// 数据模型
    /// </summary>
    public class RoleDbModel : DBModel
    {
        ///角色ID
        public int RoleID { get; set; }

        ///角色名称
        public string RoleName { get; set; }

        ///描述
        public string Describe { get; set; }

        ///启用
        public bool Stt { get; set; }

        ///仓库权限标志
        public int WhsLimitTag { get; set; }

        ///店铺权限标志
        public int EShopLimitTag { get; set; }

        ///库存权限标志
        public int StoreLimitTag { get; set; }

        ///批发权限标志
        public int BTypeLimitTag { get; set; }

        ///营业员权限标志
        public int EmployeeLimitTag { get; set; }
    }
}
