/*
 * Base class for uploading member points. It declares three operations a concrete class must
 * supply: listing point records, marking a batch as uploaded, and marking one card's records as
 * uploaded. It also writes a points-log row for a card itself. StructureMap picks the concrete
 * class by its Pluggable name.
 */
using System.Collections.Generic;
using System.Data;
using SellaTix.Model.MemberIntegral;
using Carpa.Web.Script;

namespace SellaTix.DAL.MemberIntegral
{
    /// <summary>
    /// Plugin family base; the concrete data access class is chosen through StructureMap by its
    /// Pluggable name, for example "ValviLixNet".
    /// </summary>
    [StructureMap.PluginFamily()]
    public abstract class MemberIntegralUploadBaseDAL : DALParent
    {
        public MemberIntegralUploadBaseDAL()
        {
        }

        /// <summary>
        /// After the base constructor runs, Db is assigned a new DbHelper over the same connection
        /// string.
        /// </summary>
        public MemberIntegralUploadBaseDAL(string connectionString)
            : base(connectionString)
        {
            this.Db = new DbHelper(connectionString);
        }

        public MemberIntegralUploadBaseDAL(DbHelper dbHelper)
            : base(dbHelper)
        {
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        public abstract DataTable QueryListData(MemberIntegralUploadModel model);
        /// <summary>
        /// 修改为已上传
        /// </summary>
        public abstract void UpdateIsSync(List<CustomerPointsIncreaseParam> listsucess);
        /// <summary>
        /// 初始化修改nsoap一条
        /// </summary>
        public abstract void InitUpdateSync(CustomerPointsIncreaseParam model);

        /// <summary>
        /// Inserts one log row for each Plu_MemberShip row whose CardNumber equals CardNum, with
        /// Amount and Total both set to Points and IsSync set to 1; if no membership matches, the
        /// INSERT…SELECT writes nothing.
        /// </summary>
        public void InitIntergral(CustomerPointsIncreaseParam sucessModel)
        {
            Db.AddParameter("@Points", sucessModel.Points);
            Db.AddParameter("@CardNum", sucessModel.CardNum);
            Db.AddParameter("@Reason", sucessModel.Reason);
            // The time is sent as local time, formatted as text to the second, not as a DateTime
            // value.
            Db.AddParameter("@CreatedTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            string sql = @"INSERT INTO dbo.Plu_MemberShipPointsLog
                                   (MemberShipID, Amount, Total, Description, CreatedTime, IsSync)
                           SELECT MemberShipID, @Points, @Points, @Reason, @CreatedTime, 1 FROM Plu_MemberShip WHERE CardNumber=@CardNum ";

            Db.ExecuteNonQuerySQL(sql);
        }
    }
}
