/*
 * Cryptographic contracts: a certificate request named by subject and unique name, and an identity
 * with an alias, attributes, an X.509 certificate and a settings scope. Both types are compared
 * through IEquatable.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Security
{
    public interface ICertificateRequest : IEquatable<ICertificateRequest>
    {
        string Subject { get; }
        string UniqueName { get; }
    }

    public interface ICryptographicIdentity : IEquatable<ICryptographicIdentity>
    {
        string Alias { get; }
        IDictionary<string, string> Attributes { get; }
        X509Certificate2 Certificate { get; }
        SettingsScope SettingsScope { get; }
    }
}
