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
            // The call asks for 3 or more kills within 30 seconds, as the default settings do.
            // Colour codes are removed so the asserts can match plain text.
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
            // The sample holds only three counted kills by the recorder, so asking for four finds
            // no spree.
            Assert.DoesNotContain("was killed by", Scan(4, false));
        }

        [Fact]
        public void TheSpreeIsTimedFromTheRecordersFirstKill()
        {
            Demo demo = new Demo("spree.dm_84", System.IO.Path.GetTempPath());
            demo.Players.Add(0, new Player("n\\Alpha\\t\\1"));
            demo.Players.Add(1, new Player("n\\Bravo\\t\\2"));
            demo.Players.Add(2, new Player("n\\Charlie\\t\\2"));
            // Bravo's kill comes first; Alpha's three kills lie within 15 seconds
            foreach (int[] kill in new[] { new[] { 1, 2, 1000 }, new[] { 0, 1, 20000 }, new[] { 0, 2, 25000 }, new[] { 0, 1, 35000 } })
                demo.FragEvents.Add(new Event { Attacker = kill[0], Victim = kill[1], ServerTime = kill[2], PopupString = "kill at " + kill[2] });

            Assert.Contains("kill at 20000", Library.FragScanner(demo, -1, 3, 30, false));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TeamKillCountsOnlyWhenAllowed(bool allowTks)
        {
            // Allowed, it is a spree of its own, which the end of the demo closes
            Assert.Equal(allowTks, Scan(1, allowTks).Contains("Delta WAS KILLED BY TEAMMATE Alpha" + System.Environment.NewLine + "Time was over"));
        }
    }
}
