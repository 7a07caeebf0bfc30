// Stand-in for CE.iPhone.PList.Extensions: the dictionary helpers the code calls.
namespace CE.iPhone.PList.Extensions
{
    public static class PListDictExtensions
    {
        /// <summary>
        /// Stores the string under the key, replacing any value already there.
        /// </summary>
        public static void SetValue(this PListDict dictionary, string key, string value)
        {
            dictionary[key] = new PListString(value);
        }
    }
}
