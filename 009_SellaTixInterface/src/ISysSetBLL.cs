using System.Data;
using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// System settings module that SysSetManager resolves by BusinessType.
    /// </summary>
    public interface ISysSetBLL<QModel>
    {
        DataTable GetEShopList();

        DataTable GetAlEShopList();

        DataTable GetAccountList();

        ResultData Save(QModel model);
    }
}
