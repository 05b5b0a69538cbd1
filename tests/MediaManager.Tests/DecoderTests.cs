using System;
using System.IO;
using System.Linq;
using ManagedDemoReader;
using Xunit;

namespace MediaManager.Tests
{
    public class DecoderTests
    {
        [Fact]
        public void DecodesConfigStringsPlayersCommandsAndChat()
        {
            Demo demo = TestHelpers.Decode(TestHelpers.Sample);

            Assert.True(demo.HasData);
            Assert.Equal("oasis", demo.MapName);
            Assert.Equal("^1Demo^7Test ^4Server", demo.ServerConfig["sv_hostname"]);
            Assert.Equal(new[] { "^3Welcome to the demo test server", "Play fair" }, demo.Motd.Take(2));
            Assert.Equal("Enemy Territory", demo.Mod);
            Assert.Equal(5000, demo.LevelStartTime);
            Assert.Equal(0, demo.ClientNum);
            Assert.Equal(4242, demo.ChecksumFeed);
            Assert.Equal(10, demo.ServerCommandSequence);
            Assert.Equal(10000, demo.FirstFrameTime);
            Assert.Equal(50000, demo.ServerTime);

            // Bravo's rename (cs 690) updates his player
            Assert.Equal(new[] { "^1Alpha", "Bravo^2Renamed", "^3Charlie", "Delta" },
                         demo.Players.OrderBy(p => p.Key).Select(p => p.Value.Name));
            Assert.Equal(2, demo.Players[1].Team);

            // Re-sent commands are taken once
            Assert.Equal(8, demo.ServerCommands.Count);
            // Index 7 is the last of the eight, so cs 21 is the last command taken.
            Assert.StartsWith("cs 21 ", demo.ServerCommands[7]);

            Assert.Equal(3, demo.Chat.Count);
            Assert.Equal("tchat", demo.Chat[1].messageType);
            Assert.Equal(1, demo.Chat[2].playerID);
            Assert.Equal("Bravo", demo.Chat[2].player);
            Assert.Equal("Bravo^7: ^2nice one", demo.Chat[2].Message);
            // Times count from LevelStartTime: 12000 − 5000 = 7000 ms, shown as 0:07.
            Assert.Equal("0:07", demo.Chat[2].timeString);
        }

        [Fact]
        public void EachObituaryIsOneEventWithTheStateOfItsMoment()
        {
            Demo demo = TestHelpers.Decode(TestHelpers.Sample);

            Assert.Equal(new[] { 1, 2, 1, 0, 3, 2, 1 }, demo.FragEvents.Select(e => e.Victim));
            Assert.Equal(new[] { 0, 0, 0, 1, 0, 1022, 0 }, demo.FragEvents.Select(e => e.Attacker));
            Assert.Equal(new[] { 9, 9, 9, 10, 6, 36, 9 }, demo.FragEvents.Select(e => e.Weapon));
            // Only the last obituary falls in a different game state, which the frag scanner
            // skips.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 3 }, demo.FragEvents.Select(e => e.GameState));
            // Each event holds the damage value of its own moment, not the final one.
            Assert.Equal(new[] { 150, 150, 420, 420, 420, 420, 420 }, demo.FragEvents.Select(e => e.currentDamage));

            Event first = demo.FragEvents[0];
            Assert.Equal(12000, first.ServerTime);
            // 12000 − 5000 = 7 s after level start.
            Assert.Equal("0:07", first.TimeString);
            Assert.Equal("Bravo", first.VictimName);
            Assert.Equal("Bravo^7 was killed by ^1Alpha^7's MP40", first.PopupString);
            // The third kill comes after the rename, so it carries the new name while the first
            // keeps the old one.
            Assert.Equal("Bravo^2Renamed^7 was killed by ^1Alpha^7's MP40", demo.FragEvents[2].PopupString);
            Assert.Equal("Delta^7 ^1WAS KILLED BY TEAMMATE^7 ^1Alpha^7", demo.FragEvents[4].PopupString);
            Assert.Equal("^3Charlie^7 fell to his death.", demo.FragEvents[5].PopupString);
        }

        [Fact]
        public void DecodingAgainGivesTheSameResult()
        {
            Demo demo = TestHelpers.Decode(TestHelpers.Sample);
            // Decoding the same Demo object again must replace its lists, not add to them.
            new ManagedParser().DecodeDemo(demo);

            Assert.Equal(4, demo.Players.Count);
            Assert.Equal(8, demo.ServerCommands.Count);
            Assert.Equal(3, demo.Chat.Count);
            Assert.Equal(7, demo.FragEvents.Count);
        }

        [Fact]
        public void TruncatedDemoKeepsWhatWasReadBeforeTheEnd()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dm_84");
            // Cutting the file at 900 bytes ends it mid-stream; the decoder must keep what came
            // before the cut.
            File.WriteAllBytes(file, File.ReadAllBytes(TestHelpers.Sample).Take(900).ToArray());

            Demo demo = TestHelpers.Decode(file);
            File.Delete(file);

            Assert.True(demo.HasData);
            Assert.Equal("oasis", demo.MapName);
            Assert.Equal(4, demo.Players.Count);
            // Some obituaries lie past the cut.
            Assert.True(demo.FragEvents.Count < 7);
        }

        [Theory]
        [InlineData("\\n\\^1Alpha\\t\\2")]
        [InlineData("n\\^1Alpha\\t\\2\\")]
        public void PlayerInfoWithASeparatorAtAnEnd(string info)
        {
            Player player = new Player(info);

            // CleanName drops the colour code.
            Assert.Equal("Alpha", player.CleanName);
            Assert.Equal(2, player.Team);
        }

        [Theory]
        [InlineData(new byte[] { 1, 0, 0, 0, 9, 0, 0, 0, 7, 7, 7, 7, 7, 7, 7, 7, 7 })]
        [InlineData(new byte[] { 1, 0, 0, 0, 255, 255, 255, 127, 1, 2, 3 })]
        [InlineData(new byte[] { 0x47, 0x41, 0x52 })]
        public void GarbageYieldsAnEmptyDecodedDemo(byte[] content)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dm_84");
            File.WriteAllBytes(file, content);

            Demo demo = TestHelpers.Decode(file);
            File.Delete(file);

            Assert.True(demo.HasData);
            Assert.Empty(demo.Players);
            Assert.Equal("n/a", demo.MapName);
        }
    }
}
