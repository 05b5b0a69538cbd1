using System.Text.RegularExpressions;
using ManagedDemoReader;
using Xunit;

namespace MediaManager.Tests
{
    public class FragScannerTests
    {
        private static string Scan(int kills, bool allowTks)
        {
            Demo demo = TestHelpers.Decode(TestHelpers.Sample);
            return MediaManager.Core.Library.RemoveColorCodes(Library.FragScanner(demo, -1, kills, 30, allowTks));
        }

        [Fact]
        public void ListsTheRecordersSpreeWithItsDamage()
        {
            string scan = Scan(3, false);

            Assert.Contains("Checking for frags from: Alpha", scan);
            Assert.Contains("Bravo was killed by Alpha's MP40\r\nCharlie was killed by Alpha's MP40\r\nBravoRenamed was killed by Alpha's MP40\r\n"
                            .Replace("\r\n", System.Environment.NewLine), scan);
            Assert.Contains("Local Player was killed | Damage given: 270", scan);
            // Nothing from the team kill, the fall or the kill during intermission
            Assert.Equal(3, Regex.Matches(scan, "was killed by").Count);
            Assert.DoesNotContain("Delta", scan);
            Assert.DoesNotContain("fell", scan);
        }

        [Fact]
        public void TooFewKillsListNoSpree()
        {
            Assert.DoesNotContain("was killed by", Scan(4, false));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TeamKillCountsOnlyWhenAllowed(bool allowTks)
        {
            Assert.Equal(allowTks, Scan(1, allowTks).Contains("Delta WAS KILLED BY TEAMMATE Alpha"));
        }
    }
}
