using Carpa.Web.Script;

namespace SellaTix.Interface
{
    /// <summary>
    /// Data-access object that DataAccessFactory creates and BLLParent binds to a session.
    /// </summary>
    public interface IDataAccessDAL
    {
        DbHelper Db { get; set; }
    }
}
