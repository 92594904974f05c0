namespace SellaTix.Model.WMS
{
    /// <summary>
    /// How a dynamic grid button is drawn (DynamicColumnModel.DynamicType): 0 an image; 1, text,
    /// is the default and has no member of its own.
    /// </summary>
    public enum DynamicType
    {
        Picture = 0,
        Link = 2,
        Color = 3,
        OnlyFont = 4
    }
}
