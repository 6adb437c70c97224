using Xunit;

namespace WindowsTutorial.Tests
{
    [Collection("Program")]
    public class EngineSmokeTests
    {
        [Fact]
        public void MessageWaitsForOk()
        {
            bool clicked = false;
            var p = ScriptHost.Run(new[] { "set ?x = 2", "message \"Hello ?x\"" }, 10000, parser => { if (!clicked) clicked = ScriptHost.Click("OK"); });
            Assert.True(clicked);
            Assert.True(p.Stopped);
            Assert.Null(p.LastError);
        }
    }
}
