/*
 * Collects what a migration changed: file paths with their operation, and property changes keyed
 * by property name, each holding a base value and per-configuration values.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data
{
    public class MigrationResult
    {
        private readonly Dictionary<string, PropertyMigration> updatedProperties;

        public Dictionary<string, MigrationType> MigratedFileEntries { get; private set; }

        public Dictionary<string, PropertyMigration> MigratedProperties
        {
            get { return updatedProperties; }
        }

        public MigrationResult()
        {
            MigratedFileEntries = new Dictionary<string, MigrationType>();
            updatedProperties = new Dictionary<string, PropertyMigration>();
        }

        public void AddMigratedFileEntry(MigrationType operation, string path)
        {
            // Dictionary.Add throws if the path was already recorded, so each path can take only
            // one operation.
            MigratedFileEntries.Add(path, operation);
        }

        public void AddDeletedFileEntry(string path)
        {
            MigratedFileEntries.Add(path, MigrationType.Delete);
        }

        public void AddCreatedFileEntry(string path)
        {
            MigratedFileEntries.Add(path, MigrationType.Create);
        }

        public void AddUpdatedFileEntry(string path)
        {
            MigratedFileEntries.Add(path, MigrationType.Update);
        }

        public void AddMigratedProperty(MigrationType operation, string propertyKey, string propertyValue, string configuration = null)
        {
            // A delete keeps the key but clears the value, whatever value was passed in.
            if (operation == MigrationType.Delete)
            {
                propertyValue = null;
            }

            PropertyMigration currPropertyMigration;
            if (!MigratedProperties.TryGetValue(propertyKey, out currPropertyMigration))
            {
                currPropertyMigration = new PropertyMigration
                {
                    Values = new Dictionary<string, string>(),
                };

                MigratedProperties.Add(propertyKey, currPropertyMigration);
            }

            // A null configuration targets the base value; otherwise the value for that
            // configuration is set, replacing any earlier one.
            if (configuration == null)
            {
                currPropertyMigration.BaseValue = propertyValue;
            }
            else
            {
                currPropertyMigration.Values[configuration] = propertyValue;
            }

            // Type holds only the latest operation for the key: Update "X"="1" followed by Delete
            // "X" for "Debug" leaves BaseValue "1", Values["Debug"] null and Type Delete.
            currPropertyMigration.Type = operation;
        }

        public class PropertyMigration
        {
            public string BaseValue { get; set; }
            public MigrationType Type { get; set; }
            public Dictionary<string, string> Values { get; set; }
        }
    }
}
