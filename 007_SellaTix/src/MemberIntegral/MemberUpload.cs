/*
 * Grid page for uploading members. GetQueryParams and Initialize both scan the shop list for the
 * first shop whose EShopType text matches EShopType.Youzan. GetQueryParams stores that shop's
 * EShopID in the query model, and Initialize puts its row index in Context; each uses -1 when
 * nothing matches. Upload passes a non-empty member list to the IMemberUpload implementation
 * created for BusinessType.MemberUpload.
 */
using System.Collections.Generic;
using System.Linq;
using SellaTix.PageBase;
using SellaTix.Utils;
using Carpa.Web.Script;
using Carpa.Web.Ajax;
using SellaTix.BLL;
using SellaTix.Model.MemberIntegral;
using SellaTix.BLL.MemberIntegral;
using System.Data;
using SellaTix.Model.Enumeration;
using SellaTix.Model.Model;
using SellaTix.Interface.Member;
using SellaTix.Model;
using SellaTix.Model.Model;

namespace SellaTix.MemberIntegral
{
    public class MemberUpload : GridPageParent<MemberUploadModel>
    {
        public override Model.Enumeration.BusinessType GetBusinessType()
        {
            return Model.Enumeration.BusinessType.MemberUpload;
        }

        public override MemberUploadModel GetQueryParams()
        {
            MemberUploadModel model = base.GetQueryParams();
            DataTable dt = new MemberShipCfgBLL().GetEShopList();
            int youZanEShopId = -1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["EShopType"].ToString() == EnumDescription.GetFieldDisplay(EShopType.Youzan))
                {
                    // ToInt converts the row value; if no row matches, EShopID stays at -1.
                    youZanEShopId = dt.Rows[i]["EShopID"].ToInt();
                    break;
                }
            }
            model.EShopID = youZanEShopId;
            return model;
        }

        public override void Initialize()
        {
            base.Initialize();
            DataTable dt = new MemberShipCfgBLL().GetEShopList();
            int YouZanIndex = -1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["EShopType"].ToString() == EnumDescription.GetFieldDisplay(EShopType.Youzan))
                {
                    YouZanIndex = i;
                    break;
                }
            }
            Context["EShopItems"] = dt;
            Context["YouZanIndex"] = YouZanIndex;
        }

        #region 会员 上传

        /// <summary>
        /// 上传会员列表
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="eShopID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultData Upload(List<MemberShipModel> ids, int eShopID)
        {
            if (ids != null && ids.Any())
            {
                // The upload logic is resolved at call time by business type through
                // BusinessManager, not implemented on this page.
                var memberUpload = BLL.BusinessManager.CreateInstall<MemberUploadModel>(BusinessType.MemberUpload) as IMemberUpload;
                return memberUpload.Upload(ids, eShopID);
            }
            else
            {
                // Null or empty input returns a result with only CustomData set, and the uploader
                // is never created.
                return new ResultData() { CustomData = "缺少必要参数" };
            }
        }
        #endregion
    }
}
