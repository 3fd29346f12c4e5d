/*
 * Converts a text containing a space to a SecureString and back, checking its 9 characters and the
 * round-tripped text.
 */
using Galmelia.Security;
using Xunit;

namespace Galmelia.Tests.Library
{
    public class SecurityTests
    {
        [Fact]
        public void SecureStringGivesBackThePlainText()
        {
            System.Security.SecureString secure = "p@ss w0rd".ToSecureString();
            Assert.Equal(9, secure.Length);
            Assert.Equal("p@ss w0rd", secure.ToPlainString());
        }
    }
}
