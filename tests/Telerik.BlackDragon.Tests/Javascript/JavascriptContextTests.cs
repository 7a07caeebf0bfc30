using System.Collections.Generic;
using Telerik.Javascript;
using Xunit;

namespace Telerik.BlackDragon.Tests.Javascript
{
    public class JavascriptContextTests
    {
        [Fact]
        public void RunsAScriptOverParametersAndReadsTheResultObject()
        {
            // The way the transpiler uses it: a library script, the input in "code", the result object read back.
            using (var context = new JavascriptContext())
            {
                context.Run("var Lib = { transform: function (c, o) { return { code: c.replace(/=>/g, o.arrow), parts: [c.length] }; } };");
                context.SetParameter("code", "a => a");
                context.Run("var transformed = Lib.transform(code, { arrow: 'function' });");

                var transformed = context.GetParameter("transformed") as IDictionary<string, object>;

                Assert.Equal("a function a", transformed["code"].ToString());
                Assert.Equal(new object[] { 6d }, transformed["parts"]);
            }
        }

        [Fact]
        public void ScriptErrorsSurfaceAsJavascriptExceptionAndTheContextStaysUsable()
        {
            using (var context = new JavascriptContext())
            {
                var thrown = Assert.Throws<JavascriptException>(() => context.Run("throw new Error('bad input');"));
                Assert.Contains("bad input", thrown.Message);
                Assert.Throws<JavascriptException>(() => context.Run("var x = ;"));

                Assert.Equal(3d, context.Run("1 + 2"));
            }
        }

        [Fact]
        public void HostExceptionsAreCaughtByTheScriptOrBecomeJavascriptException()
        {
            using (var context = new JavascriptContext())
            {
                context.SetParameter("host", new Host());

                Assert.Equal("caught: no such file", context.Run("try { host.Open(); } catch (e) { 'caught: ' + e.message }"));
                var thrown = Assert.Throws<JavascriptException>(() => context.Run("host.Open()"));
                Assert.Contains("no such file", thrown.Message);
            }
        }

        public class Host
        {
            public void Open()
            {
                throw new System.IO.FileNotFoundException("no such file");
            }
        }
    }
}
