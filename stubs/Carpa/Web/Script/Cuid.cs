// Stand-in for Carpa's Cuid and CuidHiMode: only the members this project sets.
namespace Carpa.Web.Script
{
    /// <summary>How the high part of Carpa's unique ids is got.</summary>
    public enum CuidHiMode
    {
        GetGuid
    }

    public static class Cuid
    {
        public static CuidHiMode HiMode { get; set; }
    }
}
