namespace SellaTix.Interface
{
    /// <summary>
    /// Internal API handler that ApiManager resolves by the method name.
    /// </summary>
    public interface IApiHandle
    {
        string MethodName { get; set; }

        string Param { get; set; }

        string Execute();
    }
}
