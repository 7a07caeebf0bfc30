using System;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Marks a class or method that can be called even if the tenant has expired. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface,
		AllowMultiple = false, Inherited = true)]
	public class AllowExpiredTenantAccessAttribute : Attribute
    {}
}
