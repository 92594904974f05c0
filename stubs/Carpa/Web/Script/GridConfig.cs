// Stand-in for Carpa's GridConfig and GridConfigJsonFileStore: only the members this project calls.
namespace Carpa.Web.Script
{
    /// <summary>
    /// Where the users' grid layouts are kept.
    /// </summary>
    public static class GridConfig
    {
        public static GridConfigJsonFileStore StoreProvider { get; private set; }

        public static void RegisterStoreProvider(GridConfigJsonFileStore store)
        {
            StoreProvider = store;
        }
    }

    /// <summary>
    /// Grid layouts kept as JSON files, one set per user; the user is the value of the session key
    /// given.
    /// </summary>
    public class GridConfigJsonFileStore
    {
        public GridConfigJsonFileStore(string userSessionKey)
        {
            UserSessionKey = userSessionKey;
        }

        public string UserSessionKey { get; private set; }
    }
}
