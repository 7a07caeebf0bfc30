/*
 * Tests that an exception thrown by a .NET method the script calls reaches the script as a
 * catchable error carrying the exception's message. An uncaught one leaves Run as a
 * JavascriptException whose message keeps that text.
 */
using Telerik.Javascript;
using Xunit;

namespace Telerik.BlackDragon.Tests.Javascript
{
    public class JavascriptContextTests
    {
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
