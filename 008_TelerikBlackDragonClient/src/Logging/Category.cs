/*
 * Log message categories, from debug and exceptions to silent and verbose.
 */
using System;

namespace Telerik.BlackDragon.Client.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn,
        Silent,
        Verbose
    }
}
