using System;
using System.Collections.Generic;
using System.Linq;
using Carpa.Web.Script;
using System.Collections;
using SellaTix.Model;
using Carpa.Logging;

namespace SellaTix.Utils
{
    /// <summary>
    /// 任务线程模型
    /// </summary>
    [Serializable]
    public class TaskAgent
    {
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool isFinish = false;

        /// <summary>
        /// 是否停止
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// 进度消息编号
        /// </summary>
        private int msgId = 0;

        /// <summary>
        /// 返回对象
        /// </summary>
        private IHashObject returnObj = new HashObject();

        /// <summary>
        /// 实例
        /// </summary>
        private IHashObject tempObject = new HashObject();

        /// <summary>
        /// 失败的交易列表
        /// </summary>
        private IHashObjectList errorTradeList = new HashObjectList();

        /// <summary>
        /// Sql字串
        /// </summary>
        public string connect = string.Empty;

        /// <summary>
        /// 消息列表
        /// </summary>
        private Hashtable msgHashTable = Hashtable.Synchronized(new Hashtable());

        public IHashObjectList ErrorTradeList
        {
            get { return errorTradeList; }
            set { errorTradeList = value; }
        }

        public IHashObject TempObject
        {
            get { return tempObject; }
            set { tempObject = value; }
        }

        /// <summary>
        /// 执行函数
        /// </summary>
        /// <param name="handler"></param>
        public void Execute(ExecuteHandler handler)
        {
            // The handler runs on a thread-pool thread; AsyncCall sets Finished once it returns.
            handler.BeginInvoke(this, new AsyncCallback(AsyncCall), null);
        }

        /// <summary>
        /// 成功的返回值
        /// </summary>
        public IHashObject ReturnObj
        {
            get { return returnObj; }
            set { returnObj = value; }
        }

        /// <summary>
        /// 任务是否完成
        /// </summary>
        public bool Finished
        {
            get
            {
                return isFinish;
            }
            set
            {
                isFinish = value;
            }
        }

        public bool IsStop
        {
            get
            {
                return isStop;
            }
            set
            {
                isStop = value;
            }
        }

        /// <summary>
        /// 检查完毕回调
        /// </summary>
        /// <param name="ar"></param>
        public void AsyncCall(IAsyncResult ar)
        {
            System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
            ExecuteHandler handler = (ExecuteHandler)result.AsyncDelegate;

            // EndInvoke rethrows any exception from the handler; it is recorded as a progress
            // message and isFinish is still set.
            try
            {
                handler.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                AppendProgressMsg(ex.Message);
            }

            isFinish = true;
        }

        /// <summary>
        /// 结束任务
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                isStop = true;
            }
        }

        /// <summary>
        /// 获得进度消息列表
        /// </summary>
        public string[] ProgressMsgs
        {
            get
            {
                System.Collections.Generic.List<string> msgList = new System.Collections.Generic.List<string>();
                // Message ids are sorted so the output keeps insertion order; numbering restarts
                // at 1 by position, not by id.
                ArrayList keyList = new ArrayList(msgHashTable.Keys);
                keyList.Sort();
                for (int i = 0; i < keyList.Count; i++)
                {
                    msgList.Add((i + 1).ToString() + ", " + msgHashTable[keyList[i]].ToString());
                }
                return msgList.ToArray();
            }
        }

        /// <summary>
        /// 获取消息编号
        /// </summary>
        /// <returns></returns>
        private int GetMsgId()
        {
            lock (this)
            {
                msgId++;
                return msgId;
            }
        }

        /// <summary>
        /// 添加一条进度消息
        /// </summary>
        /// <param name="msg">进度消息</param>
        /// <returns>消息编号</returns>
        public int AppendProgressMsg(string msg)
        {
            int msgId = GetMsgId();
            // Ids come from GetMsgId under a lock, so Add never meets a duplicate key.
            msgHashTable.Add(msgId, msg);
            return msgId;
        }

        /// <summary>
        /// 添加一条进度消息
        /// </summary>
        /// <param name="msgTemplate">消息模板</param>
        /// <param name="args">参数</param>
        /// <returns>消息编号</returns>
        public int AppendProgressMsg(string msgTemplate, params object[] args)
        {
            return this.AppendProgressMsg(string.Format(msgTemplate, args));
        }

        /// <summary>
        /// 修改一个进度消息
        /// </summary>
        /// <param name="msgid">消息编号</param>
        /// <param name="msg">进度消息</param>
        public void ModifyProgressMsg(int msgid, string msg)
        {
            // The indexer adds the message if the id is unknown rather than throwing.
            msgHashTable[msgid] = msg;
        }

        /// <summary>
        /// 修改一条进度消息
        /// </summary>
        /// <param name="msgid">消息编号</param>
        /// <param name="msgTemplate">消息模板</param>
        /// <param name="args">参数</param>
        public void ModifyProgressMsg(int msgid, string msgTemplate, params object[] args)
        {
            this.ModifyProgressMsg(msgid, string.Format(msgTemplate, args));
        }
    }
}
