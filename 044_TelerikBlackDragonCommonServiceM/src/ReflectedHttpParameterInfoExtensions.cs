/*
 * Reflection helpers for types marked with RoutedContract: one lists their public properties that
 * carry RoutedMember, and one tests for the marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class ReflectedHttpParameterInfoExtensions {
	public static IEnumerable<Tuple<PropertyInfo, IComplexRouteMemberInfo>> GetComplexTypeParameterInfo(this Type type) {
		// The marker is only looked for on the type itself (inherit false); a type without it
		// yields an empty sequence.
		if(type.GetRoutedContractAttributes().SingleOrDefault() == null) {
			return Enumerable.Empty<Tuple<PropertyInfo, IComplexRouteMemberInfo>>();
		}

		return type
			.GetProperties()
			.Select(p => new Tuple<PropertyInfo, IComplexRouteMemberInfo>(p, p.GetCustomAttributes(typeof(RoutedMemberAttribute), true).SingleOrDefault() as IComplexRouteMemberInfo))
			.Where(tuple => tuple.Item2 != null);
	}

	private static IEnumerable<RoutedContractAttribute> GetRoutedContractAttributes(this Type type) {
		return type.GetCustomAttributes<RoutedContractAttribute>(false);
	}

	public static bool IsRoutedContract(this Type type) {
		return type.GetRoutedContractAttributes().Any();
	}
}
