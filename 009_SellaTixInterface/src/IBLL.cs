namespace SellaTix.Interface
{
    /// <summary>
    /// Marker of the business-logic classes.
    /// </summary>
    public interface IBLL
    {
    }
}
