/*
 * Keeps one span translator per file and hands out a default translator for files without one. MEF
 * exports it as IVersionedSpanTranslatorProvider with a shared creation policy, so all importers
 * within a container see the same registrations. Callers register a translator for a file, look it
 * up with GetTranslator, and unregister it to fall back to the default, which only relabels span
 * versions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Markers.Implementation
{
    [Export(typeof(Telerik.BlackDragon.Client.Text.IVersionedSpanTranslatorProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class VersionedSpanTranslatorProvider : Telerik.BlackDragon.Client.Text.IVersionedSpanTranslatorProvider
    {
        private readonly Telerik.BlackDragon.Client.Text.IVersionedSpanTranslator defaultTranslator;
        private readonly Dictionary<FileSystemReference, Telerik.BlackDragon.Client.Text.IVersionedSpanTranslator> fileSpecificTranslators;

        public VersionedSpanTranslatorProvider()
        {
            this.fileSpecificTranslators = new Dictionary<FileSystemReference, Client.Text.IVersionedSpanTranslator>();
            this.defaultTranslator = new DefaultVersionedSpanTranslator();
        }

        /// <summary>
        /// Registering again for the same file replaces the earlier translator instead of throwing.
        /// </summary>
        public void RegisterFileTranslator(FileSystemReference file, Client.Text.IVersionedSpanTranslator translator)
        {
            if (this.fileSpecificTranslators.ContainsKey(file))
            {
                this.fileSpecificTranslators[file] = translator;
            }
            else
            {
                this.fileSpecificTranslators.Add(file, translator);
            }
        }

        /// <summary>
        /// Unregistering a file that has no translator does nothing.
        /// </summary>
        public void UnregisterFileTranslator(FileSystemReference file)
        {
            if (this.fileSpecificTranslators.ContainsKey(file))
            {
                this.fileSpecificTranslators.Remove(file);
            }
        }

        public Client.Text.IVersionedSpanTranslator GetTranslator(FileSystemReference file)
        {
            Client.Text.IVersionedSpanTranslator translator;
            if (fileSpecificTranslators.TryGetValue(file, out translator))
            {
                return translator;
            }

            return this.defaultTranslator;
        }
    }
}
