/*
 * Checks two pieces of the agent library on their own. An auth message must survive being built,
 * serialized and parsed back, including text that looks like its own syntax, nulls and malformed
 * input. The service configuration must read the settings the desktop app writes and call its
 * callback when one of them is rewritten.
 */
using System.Threading;
using TALRORO.ADAgentLibrary;
using TALRORO.Common.Util;
using Xunit;

namespace Tests
{
    public class AgentLibraryTests
    {
        [Fact]
        public void MessagesRoundTripAnyTextAndBadInputIsRefused()
        {
            ADAuthMessage message = new ADAuthMessage("AUTH_RESULT");
            // The value holds the field separator itself, '=', '&', a percent escape, a non-ASCII
            // letter and a newline, so the round trip passes only if GetMessage encodes each of
            // them and Parse decodes them back.
            message.PutMsgValue("descr", "a~^~b=c&d%20 é\n");
            message.PutMsgValue("empty", null);
            ADAuthMessage read = new ADAuthMessage();
            Assert.True(read.Parse(message.GetMessage()));
            Assert.Equal("AUTH_RESULT", read.Command);
            Assert.Equal("a~^~b=c&d%20 é\n", read.GetValue("descr"));
            // A null value comes back as an empty string, and so does a key that was never put, so
            // a reader cannot tell absent from empty.
            Assert.Equal("", read.GetValue("empty"));
            Assert.Equal("", read.GetValue("missing"));
            // A bare command with no pairs is accepted.
            Assert.True(read.Parse("LOOP"));
            Assert.Equal("LOOP", read.Command);
            // Refused inputs: null, empty, a message with nothing before the first separator, and
            // a pair with no '='.
            Assert.False(new ADAuthMessage().Parse(null));
            Assert.False(new ADAuthMessage().Parse(""));
            Assert.False(new ADAuthMessage().Parse("~^~username=bob"));
            Assert.False(new ADAuthMessage().Parse("AUTH~^~username"));
        }

        [Fact]
        public void ServiceConfigReadsTheDesktopKeysAndCallsBackWhenTheyChange()
        {
            ConfigHelper.Instance.SetValue("ConfigHelper_DomainAdminPassword", "Secret-One");
            ConfigHelper.Instance.SetValue("ConfigHelper_AutoCreateSubUser", "True");
            ManualResetEvent changed = new ManualResetEvent(false);
            ServiceConfig config = new ServiceConfig(c => changed.Set());
            Assert.True(config.IsAutoCreateSubUser);
            Assert.Equal("Secret-One", config.DomainAdminPassword);
            // ToString must not show the password, yet it still changes when the password changes,
            // as the last assertion checks.
            Assert.DoesNotContain("Secret-One", config.ToString());
            string token = config.ToString();
            // No callback may fire while nothing changes, so this wait must time out after four
            // seconds; rewriting the password key must then fire the callback within ten seconds.
            Assert.False(changed.WaitOne(4000));
            ConfigHelper.Instance.SetValue("ConfigHelper_DomainAdminPassword", "Secret-Two");
            Assert.True(changed.WaitOne(10000));
            Assert.Equal("Secret-Two", config.DomainAdminPassword);
            Assert.NotEqual(token, config.ToString());
        }
    }
}
