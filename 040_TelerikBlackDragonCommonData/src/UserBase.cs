/*
 * Base for users that are both data contracts and .NET identities. Subclasses decide
 * IsAuthenticated, and Validate checks the other fields only for authenticated users.
 * AuthenticationType and Properties have no DataMember, so the data contract serializer skips
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace Telerik.BlackDragon.Common.Data
{
	[DataContract]
	public abstract class UserBase : IUser, IIdentity
	{
		[DataMember(Name = "email")]
		public string Email { get; set; }

		[DataMember(Name = "uid")]
		public string UniqueIdentifier { get; set; }

		[DataMember(Name = "name")]
		public string UserName { get; set; }

		public string AuthenticationType { get; set; }

		[DataMember(Name = "eula")]
		public bool HasAgreedToEula { get; set; }

		public IDictionary<string, string> Properties { get; set; }

		[DataMember(Name = "tenant")]
		public Tenant Tenant { get; set; }

		public abstract bool IsAuthenticated { get; }

		/// <summary>
		/// Goes through the virtual GetIdentityName, so the identity name is the email unless a
		/// subclass overrides it, not UserName.
		/// </summary>
		string IIdentity.Name
		{
			get { return this.GetIdentityName(); }
		}

		public UserBase()
		{
			this.Properties = new Dictionary<string, string>();
		}

		protected virtual string GetIdentityName()
		{
			return this.Email;
		}

		/// <summary>
		/// An unauthenticated user always passes. An authenticated one fails on an empty email or
		/// uid, a null tenant, or a failing Tenant.Validate.
		/// </summary>
		public bool Validate()
		{
			return !this.IsAuthenticated || (!String.IsNullOrEmpty(this.Email) &&
				!String.IsNullOrEmpty(this.UniqueIdentifier) && this.Tenant != null && this.Tenant.Validate());
		}
	}
}
