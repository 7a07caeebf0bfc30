namespace Telerik.BlackDragon.Tests.Browser
{
    using System;
    using Welmelin.CefGlue.WPF;
    using Xilium.CefGlue;
    using Xunit;

    /// <summary>
    /// A page script calls a method of an object bound with RegisterJsObject: the renderer turns the script arguments
    /// into a list and the browser side picks the overload and converts the arguments.
    /// </summary>
    public class BindingHandlerTests
    {
        public class Bridge
        {
            public string Echo(int value) { return "int " + value; }

            public string Echo(double value) { return "double " + value; }

            public int Round(int value) { return value; }

            public long Big(long value) { return value; }

            public int Count(object[] items) { return items.Length; }

            public void Fail() { throw new InvalidOperationException("bridge failed"); }
        }

        private static string Call(string objectName, string methodName, out object result, params CefV8Value[] scriptArguments)
        {
            var core = new BrowserCore();
            core.RegisterJsObject("bridge", new Bridge());
            var handler = new BindingHandler(core);

            Type resultType;
            string exception;
            handler.ExecuteBoundMethod(null, objectName, methodName, CefV8ValueHelper.V8ValueListToListValue(scriptArguments), out result, out resultType, out exception);
            return exception;
        }

        [Fact]
        public void ScriptCallRunsTheOverloadThatFitsTheArgumentBest()
        {
            object result;
            Assert.Equal(string.Empty, Call("bridge", "Echo", out result, CefV8Value.CreateInt(5)));
            Assert.Equal("int 5", result);

            Call("bridge", "Echo", out result, CefV8Value.CreateDouble(2.5));
            Assert.Equal("double 2.5", result);
        }

        [Fact]
        public void ArgumentsAreConvertedOrRefused()
        {
            object result;

            // A fractional number for an int parameter rounds half to even.
            Call("bridge", "Round", out result, CefV8Value.CreateDouble(2.5));
            Assert.Equal(2, result);

            // A script object arrives as the list of its property values.
            var item = CefV8Value.CreateObject();
            item.SetValue("a", CefV8Value.CreateInt(1), CefV8PropertyAttribute.None);
            item.SetValue("b", CefV8Value.CreateString("x"), CefV8PropertyAttribute.None);
            Call("bridge", "Count", out result, item);
            Assert.Equal(2, result);

            Assert.Equal("Argument mismatch for method \"Big\".", Call("bridge", "Big", out result, CefV8Value.CreateInt(1)));
            Assert.Equal("Argument mismatch for method \"Echo\".", Call("bridge", "Echo", out result, CefV8Value.CreateString("5")));
        }

        [Fact]
        public void FailuresAreReportedAsText()
        {
            object result;
            Assert.Equal("bridge failed", Call("bridge", "Fail", out result));
            Assert.Equal("Argument mismatch for method \"Missing\".", Call("bridge", "Missing", out result));

            // An object that was never bound is no error: nothing runs.
            Assert.Equal(string.Empty, Call("other", "Echo", out result, CefV8Value.CreateInt(1)));
            Assert.Null(result);
        }
    }
}
