// Stand-in for Carpa's MessageException: only the members this project calls.
using System;

namespace Carpa.Web.Script
{
    /// <summary>
    /// An error whose message is meant to be shown to the user.
    /// </summary>
    [Serializable]
    public class MessageException : Exception
    {
        public MessageException(string message)
            : base(message)
        {
        }
    }
}
