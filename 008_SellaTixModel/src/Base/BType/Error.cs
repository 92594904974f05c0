/*
 * Declares Error, a plain pair of a code and a message.
 */
namespace SellaTix.Model.Base.BType
{
    /// <summary>
    /// 往来单位下载转实体类
    /// </summary>
    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
