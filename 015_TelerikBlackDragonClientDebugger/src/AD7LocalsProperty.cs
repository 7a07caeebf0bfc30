/*
 * Groups the frame's locals under one read-only, expandable node. GetPropertyInfo describes only
 * that node, and EnumChildren hands back the enumerator given at construction.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// The frame's locals as one expandable property, whose children are the given locals.
    /// </summary>
    public class AD7LocalsProperty : AD7PropertyBase
    {
        private readonly IEnumDebugPropertyInfo2 locals;

        public AD7LocalsProperty(IEnumDebugPropertyInfo2 locals)
        {
            this.locals = locals;
        }

        public override int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
        {
            // Only the attribute and property fields are filled, whatever dwFields asks for; the
            // node has no name, type or value of its own.
            pPropertyInfo[0].dwFields = enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
            pPropertyInfo[0].dwAttrib = enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_IS_EXPANDABLE | enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_READONLY;
            pPropertyInfo[0].pProperty = this;
            return VSConstants.S_OK;
        }

        public override int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            // The same enumerator is returned on every call, with filters, radix and timeout
            // unused, so its read position carries over between callers.
            ppEnum = this.locals;
            return VSConstants.S_OK;
        }
    }
}
