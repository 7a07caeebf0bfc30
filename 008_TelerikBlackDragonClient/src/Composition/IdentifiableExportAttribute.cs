/*
 * MEF export attribute that also carries an Identifier. Because it is marked as a metadata
 * attribute, MEF publishes its public properties, Identifier among them, as metadata on the
 * export. Each constructor only forwards the contract name or type to ExportAttribute, and a class
 * can carry at most one of these attributes.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Composition
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class IdentifiableExportAttribute : ExportAttribute, IIdentifiable
    {
        public string Identifier
        {
            get;
            set;
        }

        public IdentifiableExportAttribute()
            : base()
        {
        }

        public IdentifiableExportAttribute(Type type)
            : base(type)
        {
        }

        public IdentifiableExportAttribute(string contractName)
            : base(contractName)
        {
        }

        public IdentifiableExportAttribute(string contractName, Type type)
            : base(contractName, type)
        {
        }
    }
}
