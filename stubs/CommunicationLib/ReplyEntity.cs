// Stand-in for CommunicationLib's reply entity (CommunicationLib.Entitys): only the members this project calls.
namespace CommunicationLib.Entitys
{
    /// <summary>
    /// Answer of a transfer call: Code 0 when the call ran, and the call's own data.
    /// </summary>
    public class ReplyEntity
    {
        public int Code { get; set; }

        public object Data { get; set; }
    }
}
