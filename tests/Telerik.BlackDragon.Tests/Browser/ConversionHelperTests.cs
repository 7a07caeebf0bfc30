/*
 * Checks ConversionHelper in both directions. ConvertTo turns a .NET value and its declared type
 * into a CefV8Value for page scripts, and ConvertFrom turns a script value back into .NET objects.
 * The first test walks the type cases one by one, and the second pins down the shape a struct
 * takes.
 */
namespace Telerik.BlackDragon.Tests.Browser
{
    using System;
    using System.Collections.Generic;
    using Xilium.CefGlue;
    using Xunit;

    /// <summary>
    /// Values handed from .NET to page scripts and back.
    /// </summary>
    public class ConversionHelperTests
    {
        public struct Position
        {
            public int X;
            public string Name;
            /// <summary>
            /// Static: the key assertion in the second test lists only X and Name, so a static
            /// field is expected to get no property.
            /// </summary>
            public static int Count;
        }

        [Fact]
        public void ClrValuesBecomeScriptValues()
        {
            Assert.True(ConversionHelper.ConvertTo("ignored", typeof(void)).IsUndefined);
            Assert.True(ConversionHelper.ConvertTo(null, typeof(string)).IsNull);
            Assert.Equal(65, ConversionHelper.ConvertTo('A', typeof(char)).GetIntValue());
            Assert.Equal(7, ConversionHelper.ConvertTo((int?)7, typeof(int?)).GetIntValue());
            // 9007199254740993 is 2^53 + 1, which no double can hold, so a long is expected to
            // arrive as the nearest double, 2^53.
            Assert.Equal(9007199254740992d, ConversionHelper.ConvertTo(9007199254740993L, typeof(long)).GetDoubleValue());

            var array = ConversionHelper.ConvertTo(new object[] { 1, null, "s" }, typeof(object[]));
            Assert.Equal(new object[] { 1, null, "s" }, (List<object>)ConversionHelper.ConvertFrom(array));

            // A struct gets one property per public field.
            var position = ConversionHelper.ConvertTo(new Position { X = 3, Name = null }, typeof(Position));
            Assert.Equal(3, position.GetValue("X").GetIntValue());
            Assert.True(position.GetValue("Name").IsNull);

            // Assert.Throws matches the exact type, so both calls must throw the base Exception
            // itself and not a subclass of it.
            Assert.Throws<Exception>(() => ConversionHelper.ConvertTo(DayOfWeek.Monday, typeof(DayOfWeek)));
            Assert.Throws<Exception>(() => ConversionHelper.ConvertTo(new object(), typeof(object)));
        }

        [Fact]
        public void StructBecomesPlainObjectOfInstanceFields()
        {
            var position = ConversionHelper.ConvertTo(new Position { X = 3, Name = "a" }, typeof(Position));

            Assert.False(position.IsArray);
            Assert.Equal(new[] { "X", "Name" }, position.GetKeys());
        }
    }
}
