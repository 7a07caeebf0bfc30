/*
 * Presents a dynamic module as a debug property. The debugger can read its short and full names
 * from it and, through the extended-info call, get a text document over the module's script. Most
 * other property operations return E_NOTIMPL. The module given at construction is the only source
 * of data.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    // Enables a debugger to match a running dynamic module to a document in the current solution.
    public class AD7DynamicDocument : IDebugProperty2
    {
        private IModule module;
        private AD7DynamicDocument parent;

        internal AD7DynamicDocument(IModule module)
        {
            this.module = module;
        }

        public int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }                

        public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
        {
            ppDerivedMost = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetExtendedInfo(ref Guid guidExtendedInfo, out Object pExtendedInfo)
        {
            pExtendedInfo = null;
            // The guid argument is not examined; every call returns a new AD7Document over the
            // module's document.
            pExtendedInfo = new AD7Document(this.module.Document);
            return VSConstants.S_OK;
        }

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

        public int GetParent(out IDebugProperty2 ppParent)
        {
            // When no parent is set, ppParent is null and the method returns the nonzero code 1329
            // instead of S_OK.
            ppParent = this.parent;
            if (ppParent == null)
                return 1329;
            return VSConstants.S_OK;
        }

        public int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
        {
            // A new structure is filled and then copied whole into the first slot, so any field
            // that was not requested comes back with its default value.
            var propertyData = new DEBUG_PROPERTY_INFO();

            // Set the propertie's name.
            if ((enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME & dwFields) != 0)
            {       
                propertyData.bstrName = module.ShortName;
                propertyData.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
            }
            // Each requested flag fills its value and sets the same bit in dwFields, the same way
            // as for the name above.
            if ((enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME & dwFields) != 0)
            {
                propertyData.bstrFullName = module.FullName;
                propertyData.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            }

            if ((enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP & dwFields) != 0)
            {
                // The property slot points back at this object, so a caller holding the returned
                // info can reach GetExtendedInfo and the document.
                propertyData.pProperty = this;
                propertyData.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
            }

            pPropertyInfo[0] = propertyData;
            
            return VSConstants.S_OK;
        }

        public int GetReference(out IDebugReference2 ppReference)
        {
            ppReference = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetSize(out uint pdwSize)
        {
            pdwSize = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
        {
            return VSConstants.E_NOTIMPL;
        }
    }
}
