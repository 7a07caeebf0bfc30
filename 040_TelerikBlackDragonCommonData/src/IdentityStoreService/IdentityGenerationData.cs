/*
 * Inputs for creating an identity: subject name parts, attributes, and a validity window from
 * StartDate to EndDate.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    public class IdentityGenerationData
    {
        public Dictionary<string, string> SubjectNameValues { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public IdentityGenerationData()
        {
            // Only Attributes starts empty; SubjectNameValues stays null until it is assigned.
            Attributes = new Dictionary<string, string>();
        }
    }
}
