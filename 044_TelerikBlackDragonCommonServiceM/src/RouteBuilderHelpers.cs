/*
 * Turns a route-bound parameter into placeholder segments for a route template. A type with
 * complex member info yields one "/{Name}" segment per named member, in ascending Order. Any other
 * parameter yields a single segment named after the parameter, so id becomes "/{id}".
 */
using System.Linq;
using System.Text;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
  public static class RouteBuilderHelpers
    {
        public static string GetRouteTemplate(ReflectedHttpParameterInfo parameterInfo)
        {
            StringBuilder builder = new StringBuilder();
            var propTuples = parameterInfo.ParameterType.GetComplexTypeParameterInfo();
            if (propTuples.Any())
            {
                // OrderBy is stable, so members that share an Order keep their original sequence.
                var propInfos = propTuples.Select(t => t.Item2).OrderBy(attr => attr.Order);
                foreach (var propInfo in propInfos)
                {
                    // Unnamed members are skipped, so a complex type whose members are all unnamed
                    // produces an empty string rather than falling back to the parameter name.
                    if (!string.IsNullOrEmpty(propInfo.Name))
                    {
                        builder.AppendFormat("/{{{0}}}", propInfo.Name);
                    }
                }
            }
            else
            {
                builder.AppendFormat("/{{{0}}}", parameterInfo.ParameterName);
            }
            return builder.ToString();
        }
    }
}
