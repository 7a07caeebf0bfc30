/*
 * Metadata carrying project type GUID strings; because of DefaultValue(null), it reads as null
 * when the metadata is not supplied.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Project
{
    public interface IProjectTypeMetadata
    {
        [DefaultValue(null)]
        IEnumerable<string> ProjectTypeGuids
        {
            get;
        }
    }
}
