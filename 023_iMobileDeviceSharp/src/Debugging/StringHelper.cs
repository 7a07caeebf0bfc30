/*
 * Turns text into its ASCII bytes as uppercase hex with no separators, so "OK" becomes "4F4B".
 */
using System;
using System.Text;

namespace iMobileDeviceSharp.Debugging
{
    internal static class StringHelper
    {
        internal static string ToHex(string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
