/*
 * Per-shop parameters on DBModel: EShopID is exposed, while ApiName, IsCheckR2 (default false) and
 * EShopTypeID (default 0) are marked ScriptIgnore.
 */
using Carpa.Web.Ajax;
using System;

namespace SellaTix.Model.Base
{
    [Serializable]
    public class EShopSole : DBModel
    {
        /// <summary>
        /// 网店ID
        /// </summary>
        public int EShopID { get; set; }


        [ScriptIgnore]
        public string ApiName { get; set; }

        /// <summary>
        /// 是否需要操作单号
        /// </summary>
        [ScriptIgnore]
        public bool IsCheckR2 { get; set; } = false;

        [ScriptIgnore]
        public int EShopTypeID { get; set; } = 0;

    }
}
