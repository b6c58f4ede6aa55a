/*
 * Lowercase routes that fetch a large message by its string id, which is inserted as given.
 */
namespace Torrimex.Client.Model.Uri
{
    public static class LargeMessageUri
    {
        #region Fields

        public static string ServiceName => "api/largemessages";

        public static string GetLargeMessage(string id) => $"getlargemessage/{id}";

        #endregion
    }
}
