/*
 * Declares member upload: Upload takes member models and an eShopID and returns a ResultData.
 */
using System.Collections.Generic;
using SellaTix.Model.MemberIntegral;
using SellaTix.Model.Model;

namespace SellaTix.Interface.Member
{
    /// <summary>
    /// Member upload module (BusinessType.MemberUpload).
    /// </summary>
    public interface IMemberUpload
    {
        ResultData Upload(List<MemberShipModel> ids, int eShopID);
    }
}
