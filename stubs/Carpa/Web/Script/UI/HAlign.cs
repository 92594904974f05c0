// Stand-in for Carpa's HAlign: the horizontal alignments of a control's content.
namespace Carpa.Web.Script.UI
{
    public enum HAlign
    {
        Left,
        Center,
        Right
    }
}
