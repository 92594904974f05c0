/*
 * Paged shop query in which Page and PageSize are Required, with an optional EShopName filter
 * capped by MaxLength at 50.
 */
using System;
using Carpa.Web.Ajax;

namespace SellaTix.Model.Entity.EShop
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class EShopGetEntity
    {
        [Required]
        public int Page { get; set; }

        [Required]
        public int PageSize { get; set; }

        [MaxLength(50)]
        public string EShopName { get; set; }
    }
}
