using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Extensions
{
    public static class IVsQueryEditQuerySave2Extensions
    {
        /// <summary>
        /// Determine whether writing to the file is possible.
        /// </summary>
        /// <param name="service">QueryEditQuerySave2 service.</param>
        /// <param name="fileSystemHelper">File system helper.</param>
        /// <param name="projectFileFullPath">Full path to the file.</param>
        /// <param name="errorMessage">Error message if receiving the file failed.</param>
        /// <returns>Operation result.</returns>
        public static bool CanEditFiles(this IVsQueryEditQuerySave2 service, IFileSystemHelper fileSystemHelper, string projectFileFullPath, out string errorMessage)
        {
            // A null or empty path throws before any source-control query is made.
            Argument.MustNotBeNull(service, "service");
            Argument.MustNotBeNull(fileSystemHelper, "fileSystemHelper");
            Argument.MustNotBeNullOrEmpty(projectFileFullPath, "projectFileFullPath");

            errorMessage = string.Empty;

            tagVSQueryEditResult editResult;
            tagVSQueryEditResultFlags resultFlags;
            // The same one-element array serves both queries and the read-only check.
            string[] mkDocuments = new string[] { projectFileFullPath };

            // First query with flags 144; if the call itself fails, the method returns false with
            // an empty message.
            if (ErrorHandler.Succeeded(service.QueryEditFiles(
                    144u, 
                    1, 
                    mkDocuments, 
                    null, 
                    null, 
                    out editResult, 
                    out resultFlags)))
            {
                // Even when source control allows the edit, the file system may still refuse
                // writing, so both are checked.
                if (editResult == tagVSQueryEditResult.QER_EditOK)
                {
                    if (!fileSystemHelper.CanWrite(projectFileFullPath))
                    {
                        errorMessage = string.Format(CultureInfo.CurrentCulture, "You do not have write permission for {0}.", projectFileFullPath);
                        return false;
                    }

                    return true;
                }
                else if (editResult.HasFlag(tagVSQueryEditResult.QER_EditNotOK) || editResult.HasFlag(tagVSQueryEditResult.QER_EditNotOK))
                {
                    // Maybe we are here because the file is under source control and needs to be checked out
                    if (!resultFlags.HasFlag(tagVSQueryEditResultFlags.QER_ReadOnlyUnderScc))
                    {
                        return true;
                    }

                    // Second query with flags 194, giving source control a chance to make the file
                    // editable; success with QER_EditOK is enough.
                    if (ErrorHandler.Succeeded(
                            service.QueryEditFiles(
                                194u, 
                                1, 
                                mkDocuments, 
                                null, 
                                null, 
                                out editResult, 
                                out resultFlags)) && editResult == tagVSQueryEditResult.QER_EditOK)
                    {
                        return true;
                    }
                    else if (resultFlags.HasFlag(tagVSQueryEditResultFlags.QER_ReadOnlyUnderScc) && (File.GetAttributes(mkDocuments[0]) & FileAttributes.ReadOnly) != 0)
                    {
                        // The file is read only because of source control, so even using QEF_SilentMode fails.
                        // Unfortunately, this doesn't trigger source control to check out the file, 
                        // which will have to done manually.
                        errorMessage = string.Format(CultureInfo.CurrentCulture, "{0} is locked by source code control.", mkDocuments[0]);
                        return false;
                    }

                    return true;
                }
            }

            // Reached only when the first query call fails.
            return false;
        }

        /// <summary>
        /// Ensure that the file can be changed.
        /// </summary>
        /// <param name="service">QueryEditQuerySave2 service.</param>
        /// <param name="rgfQueryEdit">Combination of flags of type tagVSQueryEditFlags.</param>
        /// <param name="cFiles">Count of files to prompt to have editable in source control.</param>
        /// <param name="rgpszMkDocuments">Files to prompt to have editable in source control.</param>
        /// <param name="queryEditQuerySaveFlags">Null, or, array that contains a value for each file to edit querysave.Is an array of flags that is to be passed to QueryEditQuerySave2.</param>
        /// <param name="fileAttributeDatas">Collection of values of type VSQEQS_FILE_ATTRIBUTE_DATA.</param>
        /// <param name="queryEditResult">Value of type tagVSQueryEditResult.</param>
        /// <param name="queryEditResultFlags">Value of type tagVSQueryEditResultFlags.</param>
        /// <returns>Operation result.</returns>
        public static int QueryEditFiles(
            this IVsQueryEditQuerySave2 service, 
            uint rgfQueryEdit, 
            int cFiles, 
            string[] rgpszMkDocuments, 
            tagVSQEQSFlags[] queryEditQuerySaveFlags, 
            VSQEQS_FILE_ATTRIBUTE_DATA[] fileAttributeDatas, 
            out tagVSQueryEditResult queryEditResult,
            out tagVSQueryEditResultFlags queryEditResultFlags)
        {
            Argument.MustNotBeNull(service, "service");

            // The interop signature wants uint flags, so the enum array is converted; null stays
            // null.
            uint[] queryEditQuerySaveFlagsUnsigned = queryEditQuerySaveFlags != null ? queryEditQuerySaveFlags.Cast<uint>().ToArray() : null;
            uint queryEditResultValue;
            uint queryEditResultFlagsValue;

            int result = service.QueryEditFiles(rgfQueryEdit, cFiles, rgpszMkDocuments, queryEditQuerySaveFlagsUnsigned, fileAttributeDatas, out queryEditResultValue, out queryEditResultFlagsValue);

            // Raw uint results are cast back to the typed enums; values outside the named members
            // pass through unchanged.
            queryEditResult = (tagVSQueryEditResult)queryEditResultValue;
            queryEditResultFlags = (tagVSQueryEditResultFlags)queryEditResultFlagsValue;

            return result;
        }
    }
}
