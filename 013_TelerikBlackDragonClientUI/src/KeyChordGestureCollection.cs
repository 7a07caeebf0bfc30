using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.UI
{
    // Represents a collection of KeyChordGesture objects.
    [TypeConverter(typeof(KeyChordGestureCollectionConverter))]
    public class KeyChordGestureCollection : Collection<KeyChordGesture>
    {
    }
}
