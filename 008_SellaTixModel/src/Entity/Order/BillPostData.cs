/*
 * Identifies a bill operation by BillType, DraftID and OpType, and gives it value equality so
 * matching instances can be found in collections.
 */
namespace SellaTix.Model.Entity.Order
{
    public class BillPostData
    {
        #region 属性

        /// <summary> 单据类型，BillList中的BillType </summary>
        public int BillType { get; set; }
        /// <summary> 单据ID，现在是用ebill儿ID取代    </summary>
        public long DraftID { get; set; }
        /// <summary> 操作类型，复核： Reviewed 恢复： Recover 转经销商：SourceToDealer</summary>
        public int OpType { get; set; }

        #endregion

        public override bool Equals(object obj)
        {
            BillPostData c = obj as BillPostData;
            if (c == null)
            {
                return false;
            }
            // -9999 is a wildcard only on the argument's side. x.Equals(y) with y.BillType = -9999
            // passes on DraftID and OpType alone, while y.Equals(x) also needs equal types.
            if (BillType == c.BillType || c.BillType == -9999)
            {
                if (DraftID == c.DraftID)
                {
                    return OpType == c.OpType;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash uses DraftID alone, which every equal pair shares, so wildcard matches
            // still hash alike.
            return DraftID.GetHashCode();
        }
    }
}
