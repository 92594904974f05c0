using SellaTix.Model.Model;

namespace SellaTix.Interface
{
    /// <summary>
    /// Company binding that CompanyBindManage resolves by CompanyBindType.
    /// </summary>
    public interface ICompanyBindBLL<QModel>
    {
        ResultData Save(QModel param);
    }
}
