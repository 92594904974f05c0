/*
 * Parameters for loading tree nodes: a user ID (an int here, unlike the string IDs in the other
 * models) and user code, a limit switch, a TypeID and level, a ShowLvl value, a multi-select flag,
 * and a non-generic list of selections.
 */
using System;
using System.Collections.Generic;

namespace SellaTix.Model.TCBase
{
    public class TreeNodeQueryModel : TCBaseQueryModel
    {
        public int UserID { get; set; }
        public string UserCode { get; set; }
        public bool IsLimit { get; set; }
        public Int32 TypeID { get; set; }
        public Int32 Lvl { get; set; }
        public Int32 ShowLvl { get; set; }
        public Boolean MulSelect { get; set; }
        public System.Collections.IList SelectList { get; set; }
    }
}
