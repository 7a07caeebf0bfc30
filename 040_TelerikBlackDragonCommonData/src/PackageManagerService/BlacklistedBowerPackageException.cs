/*
 * Signals through an ArgumentException with a fixed message that a requested bower package is
 * refused. The private constructor restores it during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.PackageManagerService {
    [Serializable]
    public sealed class BlacklistedBowerPackageException : ArgumentException {
        public BlacklistedBowerPackageException()
            : base("The requested bower package is not allowed in mobile projects.") { }

        private BlacklistedBowerPackageException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
