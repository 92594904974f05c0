/*
 * Two data holders for saving a VIP card: the base carries card, holder and opening-balance
 * fields, and the derived type adds issuer, gender and pinyin-name fields. EtypeidIssuer and
 * HolderNamePY start as empty strings; every other string starts as null.
 */
using System;

namespace SellaTix.Model.MemberIntegral
{
    [Serializable]
    public class HHSaveVipCardEntity
    {
        public string EditType { get; set; }

        public int CardID { get; set; }

        public string CardNo { get; set; }

        public string HandOutDate { get; set; }

        public string ValidDate { get; set; }

        public int CardTypeID { get; set; }

        public int CardState { get; set; }

        public string HolderName { get; set; }

        public string HolderID { get; set; }

        public string HolderTel { get; set; }

        /// <summary>
        /// Dates here are strings, so their format is not checked.
        /// </summary>
        public string HolderBirth { get; set; }

        public string HolderAdd { get; set; }

        public string Comment { get; set; }

        public string BTypeID { get; set; }

        public decimal IniTotal { get; set; }


        public decimal IniSave { get; set; }

        public string SzSavePass { get; set; }


        public decimal IniIntegralQty { get; set; }

        public int SaveMenID { get; set; }


        public string SponorCarNo { get; set; }
    }

    /// <summary>
    /// Usable wherever the base type is expected; the base's [Serializable] mark is not inherited
    /// by this subclass.
    /// </summary>
    public class HHSaveVipCardNewEntity : HHSaveVipCardEntity
    {
        public string EtypeidIssuer { get; set; } = string.Empty;

        public int MenIDIssuer { get; set; }

        public int AppMenFlag { get; set; }

        public int Gender { get; set; }

        public string HolderNamePY { get; set; } = string.Empty;
    }
}
