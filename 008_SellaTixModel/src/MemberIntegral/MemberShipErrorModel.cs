/*
 * Pairs an error message with the card number it concerns.
 */
namespace SellaTix.Model.MemberIntegral
{
    public class MemberShipErrorModel
    {
        public string ErrorMsg { get; set; }


        public string CardNumber { get; set; }
    }
}
