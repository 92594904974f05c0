/*
 * Holds per-company keys, and for a signed-in user holds identity, company keys, a connection
 * string, an admin flag and permission items.
 */
using SellaTix.Model.SysSet;
using System;
using System.Collections.Generic;

namespace SellaTix.Model
{
    [Serializable]
    public class CompanyInfo
    {
        public string CompanyName { get; set; }
        public string AppKey { get; set; }
        public string AppSecret { get; set; }
    }

    [Serializable]
    public class LoginUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserCode { get; set; }
        public string ZTName { get; set; }
        public string CompanyName { get; set; }
        public string AppKey { get; set; }
        public string AppSecret { get; set; }

        public string ConnectionString { get; set; }


        public bool IsAdmin { get; set; }
        /// <summary>
        /// Never initialized here, so it stays null until assigned; permission checks must handle
        /// null.
        /// </summary>
        public List<SellaTix.Model.SysSet.LimitItem> Limit { get; set; }
    }
}
