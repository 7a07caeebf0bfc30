/*
 * Reads a typed entry from a document's Properties dictionary; a missing key returns false with
 * value set to default(T).
 */
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client
{
    public static class DocumentExtension
    {
        public static bool TryGetProperty<T>(this IDocument document, string key, out T value)
        {
            Argument.MustNotBeNull(document, "document");

            object storedValue;
            if (document.Properties.TryGetValue(key, out storedValue))
            {
                // A stored value of an unrelated type throws InvalidCastException here rather than
                // returning false.
                value = (T)storedValue;
                return true;
            }
            
            value = default(T);
            return false;
        }
    }
}
