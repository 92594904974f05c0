using System.Collections.Generic;
using System.Data;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Response.Customer;
using Carpa.Web.Script;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Plugin family base; the concrete data access class is picked through StructureMap by name.
    /// </summary>
    [StructureMap.PluginFamily()]
    public abstract class MemberUploadBaseDAL : DALParent
    {
        /// <summary>
        /// 查询会员列表
        /// </summary>
        public abstract DataTable QueryMemberList(MemberUploadModel model);

        /// <summary>
        /// 更新上传状态
        /// </summary>
        /// <param name="datas"></param>
        public abstract void UpdateFlag(List<CustomerModel> datas, int eShopID);

        public MemberUploadBaseDAL()
        {
        }

        public MemberUploadBaseDAL(string db) : base(db)
        {
        }
        /// <summary>
        /// 读取已停卡的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public abstract List<MemberModel> GetStopMember(IEnumerable<int> cardIds);

        /// <summary>
        /// 获取已删除的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public abstract List<MemberModel> GetDeleteMember(IEnumerable<int> cardIds);

        /// <summary>
        /// 读取失效会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public abstract List<MemberModel> GetInvalidMember(IEnumerable<int> cardIds);

        /// <summary>
        /// 读取挂失的会员
        /// </summary>
        /// <param name="cardIds"></param>
        /// <returns></returns>
        public abstract List<MemberModel> GetLoseMember(IEnumerable<int> cardIds);

        /// <summary>
        /// 初始化修改nsoap一条
        /// </summary>
        public virtual void InitUpdateSync(CustomerPointsIncreaseParam model)
        {
        }
    }
}
