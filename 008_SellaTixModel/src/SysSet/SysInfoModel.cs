/*
 * A plain record pairing an info name with its value, plus an ID and a remark.
 */
namespace SellaTix.Model.SysSet
{
    public class SysInfoModel
    {
        public int ID { get; set; }
        public string InfoName { get; set; }
        public string InfoValue { get; set; }
        public string Remark { get; set; }
    }
}
