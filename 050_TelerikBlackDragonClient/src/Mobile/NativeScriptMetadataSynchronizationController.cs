/*
 * Lists which NativeScript files the metadata synchronization base should fetch, a schemas zip and
 * a JSON schema file for every supported version. It also marks download failures of tns_schemas
 * resources as handled. The framework configuration is imported by the name
 * NativeScriptFrameworkConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Settings;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class NativeScriptMetadataSynchronizationController : MetadataSynchronizationControllerBase<Common.Data.INativeScriptVersionsMetadata>
    {
        private const string MissingSchemasResourceDownloadErrorPattern = @"Unable to download resource .*?\/tns_schemas\/";

        [System.ComponentModel.Composition.Import("NativeScriptFrameworkConfiguration")]
        public override IFrameworkConfiguration FrameworkConfiguration { get; set; }

        protected override IEnumerable<string> GetFilesPathsForSynchronization(INativeScriptVersionsMetadata nativeScript)
        {
            var targetVersions = nativeScript.SupportedVersions.Select(c => c.Version);
            // All zip paths come first, then all JSON paths: versions 1.0 and 2.0 give 1.0.zip,
            // 2.0.zip, 1.0.json, 2.0.json under tns_schemas. targetVersions is a deferred query,
            // so SupportedVersions is enumerated twice.
            return targetVersions.Select(v => NativeScriptConfigurationHelper.GetTnsSchemasCachePath(v))
                                 .Concat(targetVersions.Select(v => NativeScriptConfigurationHelper.GetTnsJsonSchemasCachePath(v)));
        }

        protected override bool HandleResourceDownloadException(Exception exception)
        {
            // Returns true only when the message has Unable to download resource followed,
            // anywhere later, by /tns_schemas/. The match is case-sensitive, and any other message
            // returns false.
            return System.Text.RegularExpressions.Regex.IsMatch(exception.Message, MissingSchemasResourceDownloadErrorPattern);
        }
    }
}
