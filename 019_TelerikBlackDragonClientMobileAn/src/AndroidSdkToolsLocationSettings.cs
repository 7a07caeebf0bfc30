/*
 * Stores the Android SDK path as a data contract and compares instances by that path using an
 * ordinal, case-insensitive string comparison.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.Runtime.Serialization;

    [DataContract]
    public class AndroidSdkToolsLocationSettings
    {
        [DataMember]
        public string AndroidSdkLocation { get; set; }

        public override int GetHashCode()
        {
            int hash = 17;
            // Uses seed 17 and multiplier 23; a null location adds 0, which gives 17 * 23 = 391.
            hash = hash * 23 + (this.AndroidSdkLocation != null ? this.AndroidSdkLocation.GetHashCode() : 0);
            return hash;
        }

        public override bool Equals(object obj)
        {
            // An object of any other type becomes null through as, so the typed overload returns
            // false.
            return this.Equals(obj as AndroidSdkToolsLocationSettings);
        }

        public bool Equals(AndroidSdkToolsLocationSettings other)
        {
            if (object.ReferenceEquals(null, other))
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            return this.AndroidSdkLocation.EqualsOrdinalIgnoreCase(other.AndroidSdkLocation);
        }
    }
}
