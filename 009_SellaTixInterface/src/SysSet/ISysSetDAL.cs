using Carpa.Web.Script;

namespace SellaTix.Interface.SysSet
{
    /// <summary>
    /// System settings data access, created per product by DataAccessFactory.
    /// </summary>
    public interface ISysSetDAL : IDataAccessDAL
    {
        IHashObject QueryListData();
    }
}
