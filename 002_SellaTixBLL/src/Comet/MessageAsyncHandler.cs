/*
 * Implements long-polling message push through an ASP.NET async handler. A logged-in client's
 * request is parked in a static table keyed by user ID, and AddMsg queues a message and hands it
 * to one parked request. When a message is sent it moves from the pending table to the dispatched
 * table, and it leaves that table only when ACK is called with its key. A message left
 * unacknowledged for over five minutes is sent again. Each parked request completes once through
 * CustomAsyncResult.SendMessage, so the client must poll again after every reply.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using SellaTix.Model;
using Newtonsoft.Json;
using Carpa.Logging;

namespace SellaTix.BLL.Comet
{
  public class MessageAsyncHandler : IHttpAsyncHandler, IRequiresSessionState
    {
        /// <summary>
        /// 所有的用户连接
        /// </summary>
        private static readonly ConcurrentDictionary<string, CustomAsyncResult> userComet = new ConcurrentDictionary<string, CustomAsyncResult>();
        /// <summary>
        /// 所有的未发送消息
        /// </summary>       
        private static readonly ConcurrentDictionary<string, CustomMessage> userMessage = new ConcurrentDictionary<string, CustomMessage>();
        /// <summary>
        /// 已分发的用户消息
        /// </summary>
        private static readonly ConcurrentDictionary<string, CustomMessage> dispatchedMessage = new ConcurrentDictionary<string, CustomMessage>();
        /// <summary>
        /// 断开连接
        /// </summary>
        public static void Disconnect()
        {
            if (SessionManager.IsLogin)
            {
                var userId = SessionManager.UserID;
                CustomAsyncResult outdata;
                if (userComet.TryRemove(userId, out outdata))
                {
                    // Completing with null makes EndProcessRequest write no body and simply end
                    // the response.
                    outdata.SendMessage(null);
                }
            }
        }

        /// <summary>
        /// Removing the key stops Dispatch from sending the message again; an unknown or repeated
        /// key does nothing.
        /// </summary>
        public static void ACK(string msgKey)
        {
            CustomMessage msg;
            dispatchedMessage.TryRemove(msgKey, out msg);
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="msg"></param>
        public static void AddMsg(object msg)
        {
            // The "N" format gives 32 hex digits without hyphens. The client receives this key as
            // k and passes it back to ACK.
            var key = Guid.NewGuid().ToString("N");
            userMessage[key]= new CustomMessage { Key=key ,Message =msg};
            Dispatch();
        }
        /// <summary>
        /// 分配消息
        /// </summary>
        private static void Dispatch()
        {
            // The lock makes concurrent Dispatch calls from AddMsg and BeginProcessRequest pick
            // and remove a connection and a message one at a time. Messages carry no recipient:
            // whichever connection the dictionary yields first receives exactly one message per
            // call.
            lock (userComet)
            {
                if (userComet.Any() && userMessage.Any())
                {
                    var user = userComet.Values.FirstOrDefault();
                    if(user==null)
                    {
                        return;
                    }
                    // Redelivery comes first. For example, a message sent at 10:00 and never
                    // acknowledged qualifies after 10:05, goes to the next connection and has its
                    // dispatch time reset.
                    var msg = dispatchedMessage.Values.FirstOrDefault(x => x.DispatchTime.AddMinutes(5)<DateTime.Now);
                    if (msg == null)
                    {
                        msg = userMessage.Values.FirstOrDefault();
                        if (msg == null)
                        {
                            return;
                        }
                        userMessage.TryRemove(msg.Key, out msg);
                        msg.DispatchTime = DateTime.Now;
                        dispatchedMessage.TryAdd(msg.Key, msg);
                    }
                    else
                    {
                        msg.DispatchTime = DateTime.Now;
                    }
                    // The connection leaves the table before it is completed, because a long-poll
                    // request can answer only once.
                    userComet.TryRemove(user.UserId, out user);                 

                    // The client receives {"k": key, "v": payload}.
                    user.SendMessage(JsonConvert.SerializeObject(new {k=msg.Key,v=msg.Message }));
                }
            }
        }

        public bool IsReusable {
            get { return false; }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            CustomAsyncResult obj = new CustomAsyncResult(context, cb, extraData);
            if (SessionManager.IsLogin)
            {
                // A new poll from the same user overwrites any earlier entry under that ID.
                // Dispatch may then complete it at once if messages are waiting.
                userComet[obj.UserId]= obj;
                Dispatch();
            }
            else
            {
                // Anonymous requests get 401 and finish immediately, flagged as completed
                // synchronously.
                context.Response.StatusCode= 401;
                obj.CompletedSynchronously = true;
                obj.SendMessage(null);
            }
            return obj;
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            CustomAsyncResult obj = result as CustomAsyncResult;
            if (obj != null)
            {
                if (obj.Message != null)
                {
                    // Message is null after Disconnect or a 401, so only a dispatched message
                    // writes a body.
                    obj.Context.Response.Write(obj.Message);
                }
            }
            obj.Context.Response.End();
        }

        /// <summary>
        /// Left empty because ASP.NET drives this handler through BeginProcessRequest and
        /// EndProcessRequest.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
        }
    }
    class CustomMessage
    {
        public string Key
        { get; set; }
        public object Message
        { get; set; }
        /// <summary>
        /// MinValue marks a message that has never been dispatched; Dispatch overwrites it with the
        /// send time.
        /// </summary>
        public DateTime DispatchTime
        { get; set; } = DateTime.MinValue;
    }

    class CustomAsyncResult : IAsyncResult
    {
        private AsyncCallback callback;
        private object extraData;
        public object AsyncState { get { return extraData; } }
        public string Message { get; private set; }
        public bool CompletedSynchronously { get; internal set; } = false;
        public bool IsCompleted { get; private set; }
        public System.Threading.WaitHandle AsyncWaitHandle { get; private set; }
        public HttpContext Context { get; private set; }
        public string UserId { get; }
        public CustomAsyncResult(HttpContext context, AsyncCallback callback, object extraData)
        {
            Context = context;
            this.callback = callback;
            this.extraData = extraData;
            // The user ID is captured at construction and is empty when the user is not logged in.
            // Dispatch uses it to remove the entry.
            UserId = SessionManager.IsLogin? SessionManager.UserID:string.Empty;
        }

        public void SendMessage(string msg)
        {
            // IsCompleted and Message are set before the callback runs, because ASP.NET calls
            // EndProcessRequest from that callback and reads Message.
            IsCompleted = true;
            Message = msg;
            callback?.Invoke(this);
        }
    }

}
