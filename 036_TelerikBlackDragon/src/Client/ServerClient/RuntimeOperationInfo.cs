/*
 * Records one intercepted contract call: the method invoked and its arguments.
 */
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public class RuntimeOperationInfo
    {
        public MethodInfo MethodInfo { get; set; }

        public IDictionary<string, object> Parameters { get; set; }
    }
}
