/*
 * Runs Program.Main with one bad option plus a fixed ID and expects exactly one message box text.
 * The environment's timer closes that box and records its text, which lets Main return. The return
 * case fails because the fresh store holds no licence.
 */
using JaldeMex.LicenseManager.Utility;
using Xunit;

namespace LicenseManager.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData("/seats:many", "many is not a number.")]
        [InlineData("/task:Return", "No installed licence matches the given ID.")]
        [InlineData("/lang:abc", "The command line is not valid. /lang:abc")]
        public void StartShowsTheErrorAndEnds(string args, string message)
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                // Main returns once the message box is closed.
                Program.Main(new[] { args, "/id:ZZZZ-ZZZZ-ZZZZ-ZZZZ" });
                Assert.Equal(new[] { message }, environment.Messages);
            }
        }
    }
}
