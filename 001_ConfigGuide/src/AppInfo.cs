/*
 * Turns the fixed ERPName text into its ERPProduct enum value when AppInfo first initializes.
 */
using SellaTix.Model.Enumeration;


namespace ConfigGuide
{
    public sealed class AppInfo
    {
        public const string ERPName = "LorveVia";

        public AppInfo()
        {
        }
    
		/// <summary>
		/// If ERPName matches no ERPProduct member, initializing AppInfo throws.
		/// </summary>
		public static ERPProduct ERP = (ERPProduct) System.Enum.Parse(typeof (ERPProduct), ERPName);

    }
}
