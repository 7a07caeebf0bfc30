using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client {
    /// <summary>Contains extension methods for the <see cref="SecureString"/> class.</summary>
	public static class SecureStringExtentions {
        /// <summary>
        /// Converts a secure string to an unsecure one.
        /// </summary>
        /// <param name="securePassword">The secure string to convert.</param>
        /// <returns>The unsecure representation of the provided secure string.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "string",
            Justification = "Suggested name is worse. A 'ToUnprotectedString' may lead users to think that ToString too is unsafe. ToString is an overload for the specific class.")] 
        public static string ConvertToUnsecureString(this SecureString securePassword)
        {
            // A null argument is rejected before any unmanaged memory is touched.
            Argument.MustNotBeNull(securePassword, "securePassword");

			// Starting at zero lets the finally block run even if the allocation throws before
			// assignment.
			var unmanagedString = IntPtr.Zero;
            try {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                // The returned managed string is an ordinary copy that stays in memory until
                // collected; only the unmanaged buffer is wiped.
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally {
                // The buffer is zeroed before it is freed, so the plain text does not linger in
                // unmanaged memory.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
