/*
 * Declares a COM collection of projects that can be counted, enumerated and indexed by a variant
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EnvDTE
{
    [Guid("E3EC0ADD-31B3-461F-8303-8A5E6931257A"), TypeIdentifier]
    [DefaultMember("Item")]
    [ComImport]
    public interface Projects : IEnumerable
    {
        int Count { [DispId(10)] get; }

        /// <summary>
        /// DispId 0 makes Item the COM default member, matching DefaultMember, so the collection
        /// can be indexed directly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        Project Item([In, MarshalAs(UnmanagedType.Struct)] object index);
    }
}
