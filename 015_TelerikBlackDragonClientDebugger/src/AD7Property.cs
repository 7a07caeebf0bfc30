/*
 * Wraps one evaluation result for the debugger's property windows. ConstructDebugPropertyInfo
 * turns the result into a DEBUG_PROPERTY_INFO holding only the requested fields, and both
 * GetPropertyInfo and EnumChildren use it. EnumChildren fetches the child results from the device
 * and wraps each in a new property bound to the same frame. It converts them at once with the
 * caller's radix and fields.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Linq;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// A value shown in the locals and watch windows; its children are read from the device when
    /// it is expanded.
    /// </summary>
    public class AD7Property : AD7PropertyBase
    {
        /// <summary>
        /// Kept so that children made by EnumChildren reach the engine through the same frame.
        /// </summary>
        private readonly AD7StackFrame frame;
        private readonly IEvaluationResult result;

        public AD7Property(AD7StackFrame frame, IEvaluationResult result)
        {
            this.frame = frame;
            this.result = result;
        }

        /// <summary>
        /// Fills the requested fields; a failed evaluation shows its exception text as the value.
        /// </summary>
        public DEBUG_PROPERTY_INFO ConstructDebugPropertyInfo(uint radix, enum_DEBUGPROP_INFO_FLAGS dwFields)
        {
            // Starts empty; each block below writes one field and sets its flag, so dwFields on
            // return lists exactly what was filled.
            var propertyInfo = new DEBUG_PROPERTY_INFO();
            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME) != 0)
            {
                propertyInfo.bstrName = this.result.Expression;
                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME) != 0)
            {
                propertyInfo.bstrFullName = this.result.FullExpression;
                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE) != 0)
            {
                propertyInfo.bstrType = this.result.TypeName;
                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE) != 0)
            {
                // The exception text replaces the value, and when attributes are requested it also
                // sets DBG_ATTRIB_VALUE_ERROR below.
                if (this.result.ExceptionText != null)
                {
                    propertyInfo.bstrValue = this.result.ExceptionText;
                }
                else
                {
                    // Hex text is used only for radix 16 and only when the result has it. Radix 16
                    // with a null HexValue, or radix 10, shows StringValue.
                    propertyInfo.bstrValue = radix == 16 && this.result.HexValue != null ? this.result.HexValue : this.result.StringValue;
                }

                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB) != 0)
            {
                // Attribute flags are combined, so an expandable read-only result gets both.
                if (this.result.IsReadOnly)
                {
                    propertyInfo.dwAttrib |= enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_READONLY;
                }

                if (this.result.IsExpandable)
                {
                    propertyInfo.dwAttrib |= enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_IS_EXPANDABLE;
                }

                if (this.result.ExceptionText != null)
                {
                    propertyInfo.dwAttrib |= enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_ERROR;
                }

                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP) != 0)
            {
                // The info points back to this wrapper, so the debugger can call it later for
                // children.
                propertyInfo.pProperty = this;
                propertyInfo.dwFields |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
            }

            return propertyInfo;
        }

        public override int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
        {
            pPropertyInfo[0] = this.ConstructDebugPropertyInfo(dwRadix, dwFields);
            return VSConstants.S_OK;
        }

        public override int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            // The asynchronous child request runs through the engine's deadlocks mitigation
            // service to get a finished list; the filter and timeout arguments are not used.
            var children = this.frame.Engine.DeadlocksMitigationService.Get(() => this.result.GetChildrenAsync());
            // Children are converted eagerly with the parent's radix and fields; their own
            // children are fetched only when they are expanded in turn.
            ppEnum = new AD7PropertyInfoEnum(children.Select(child => new AD7Property(this.frame, child).ConstructDebugPropertyInfo(dwRadix, dwFields)).ToArray());
            return VSConstants.S_OK;
        }
    }
}
