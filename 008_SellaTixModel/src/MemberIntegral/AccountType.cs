/*
 * Account kinds start at 1, so default(AccountType), which is 0, names no member.
 */
namespace SellaTix.Model.MemberIntegral
{
    /// <summary>
    /// 账户类型
    /// </summary>
    public enum AccountType
    {
        UserID=1,

        FansID=2,

        MTel=3,
        OpenUserID=4
    }
}
