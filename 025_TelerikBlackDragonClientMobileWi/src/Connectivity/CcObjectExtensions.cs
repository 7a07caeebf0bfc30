/*
 * Looks up a named property among a connectivity object's child objects by ID, ignoring case, and
 * returns its string value. COM failures are rethrown as SmartDeviceException, and a missing
 * property as PropertyNotFoundException.
 */
using System;
using Telerik.BlackDragon.Common;
using Microsoft.VisualStudio.DeviceConnectivity.Interop;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    public static class CcObjectExtensions
    {
        /// <summary>
        /// The name check runs outside the try, so a bad name fails directly. Both a property
        /// container that is not an ICcObjectContainer and a container without a matching ID fall
        /// through to the not-found exception.
        /// </summary>
        public static string GetProperty(this ICcObject ccObject, string propertyName)
        {
            Argument.MustNotBeNullOrEmpty(propertyName, "propertyName");
            try
            {
                var container = ccObject.PropertyContainer as ICcObjectContainer;

                if (container != null)
                {
                    var property = container.FirstOrDefault<ICcObject>(
                        objectProperty => propertyName.Equals(objectProperty.ID, StringComparison.OrdinalIgnoreCase));

                    if (property != null)
                    {
                        return ((ICcProperty)property).Value;
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Wrap the exception in a SmartDevice-level exception.
                throw new SmartDeviceException(e);
            }

            throw new PropertyNotFoundException("ErrorPropertyNotFound", propertyName);
        }
    }
}
