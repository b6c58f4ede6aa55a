// Stand-in for SQLiteNetExtensions, which is not served: only what the project calls, over
// sqlite-net.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Keeps the property out of the table and stores it as JSON in the named text property when
    /// written with children; reading with children fills it back from that text.
    /// </summary>
    public class TextBlobAttribute : IgnoreAttribute
    {
        /// <summary>
        /// The string property that holds the JSON.
        /// </summary>
        public string TextProperty { get; }

        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }
    }
}
