/*
 * Leaves GetPropertyInfo and EnumChildren to subclasses and answers every other IDebugProperty2
 * member with E_NOTIMPL, first setting any out parameter to null or zero.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// A read-only property of the locals and watch windows: its info and children are its own; setting values,
    /// memory, references and extended info are not offered.
    /// </summary>
    public abstract class AD7PropertyBase : IDebugProperty2
    {
        /// <summary>
        /// Subclasses fill pPropertyInfo[0], so the caller must supply an array of at least one
        /// element.
        /// </summary>
        public abstract int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo);

        /// <summary>
        /// Subclasses return the enumerator of child infos and may ignore the filter and timeout
        /// arguments.
        /// </summary>
        public abstract int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum);

        public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
        {
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Properties keep no link to their parent, so none can be returned.
        /// </summary>
        public int GetParent(out IDebugProperty2 ppParent)
        {
            ppParent = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
        {
            ppDerivedMost = null;
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// No memory backs these values: bytes, memory context and size all report E_NOTIMPL, with
        /// size set to 0.
        /// </summary>
        public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
        {
            ppMemoryBytes = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
        {
            ppMemory = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetSize(out uint pdwSize)
        {
            pdwSize = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetReference(out IDebugReference2 ppReference)
        {
            ppReference = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
        {
            pExtendedInfo = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
