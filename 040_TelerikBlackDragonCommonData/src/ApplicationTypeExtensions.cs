/*
 * Decides which application types may be created, using a fixed set that holds Hybrid and Native.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.BlackDragon.Common.Data;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class ApplicationTypeExtensions
{
    private static readonly ISet<ApplicationType> creationAllowedApplicationTypes;

    static ApplicationTypeExtensions()
    {
        creationAllowedApplicationTypes = new HashSet<ApplicationType>
        {
            ApplicationType.Hybrid,
            ApplicationType.Native
        };
    }

    /// <summary>
    /// Returns true only for Hybrid and Native; every other enum value, including undefined numeric
    /// ones, gives false.
    /// </summary>
    public static bool IsCreationAllowed(this ApplicationType applicationType)
    {
        return creationAllowedApplicationTypes.Contains(applicationType);
    }
}
