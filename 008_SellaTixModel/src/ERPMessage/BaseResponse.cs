/*
 * Response message that adds an error text to the inherited string ID.
 */
namespace SellaTix.Model.ERPMessage
{
    public class BaseResponse : Base.BaseMessage
    {
        /// <summary>
        /// 错误
        /// </summary>
        public string ErrMsg { get; set; }
    }
}
