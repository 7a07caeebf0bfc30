/*
 * Exception with a fixed public message for an attempt to create a provision that already exists.
 */
using System;

namespace Telerik.BlackDragon.Common.Data.MobileService
{
    [Serializable]
    public class ProvisionExistsException : Exception
    {
        public const string ProvisionExistsExceptionMessage = "Provision already exists.";

        public ProvisionExistsException()
            : base(ProvisionExistsExceptionMessage)
        {
        }
    }
}
