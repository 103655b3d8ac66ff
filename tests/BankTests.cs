/*
 * Tests banks: the shape of a new bank, how a pattern renumbers its bars and moves its loop points
 * on edits, how pattern content is compared and cloned, and a bank's round trip through its packet
 * sequence. Bars.Fill builds test patterns whose bars differ only in data byte 3. Reload rebuilds
 * a bank from packet bytes, in the order a sender emits them: the bank packet first, then the
 * parts, then the bars.
 */
using System.Collections.Generic;
using P3.Pkts;
using P3.V4;
using Xunit;

namespace Tests
{
    static class Bars
    {
        /// <summary>Adds a bar for each content byte to the track's pattern.</summary>
        public static Pattern Fill(Track track, params byte[] content)
        {
            foreach (byte c in content)
            {
                Bar bar = new Bar();
                // Byte 3 is the only byte these tests vary, so the content comparisons below turn
                // on it.
                bar.Data[3] = c;
                track.Pattern.Add(bar);
            }
            return track.Pattern;
        }
    }

    public class BankTests
    {
        /// <summary>Loads a bank the way a receiving program does, from the bytes of its packets.</summary>
        static Bank Reload(List<Pkt> sent)
        {
            // The bank stays null until the BankV4 packet arrives, so a part or bar packet before
            // it would throw; a bank's PacketSequence puts the bank packet first. Packets of other
            // types, such as the terminate, are skipped.
            Bank bank = null;
            foreach (Pkt s in sent)
            {
                // Each packet is parsed again from its bytes alone, so the test checks what a
                // receiver sees rather than the sent object, which may be a subtype such as
                // BankTerminate.
                Pkt pkt = new Pkt(s.Bytes);
                Assert.Equal(ValidationState.OK, pkt.ValidationState);
                if (pkt.PacketType == PacketType.BankV4)
                    bank = new Bank(pkt);
                else if (pkt.PacketType == PacketType.PartV4)
                {
                    Part part = new Part(pkt);
                    // Each part is placed by the part number decoded from its own packet, so this
                    // loop does not depend on the order of the part packets.
                    bank[part.PartNum] = part;
                }
                else if (pkt.PacketType == PacketType.BarV4)
                    bank.StoreBarInPattern(new Bar(pkt));
            }
            return bank;
        }

        [Fact]
        public void ConfigIsOneValidV4Packet()
        {
            Config config = new Config();
            Assert.Equal(PacketVersion.V4, config.Version);
            List<Pkt> seq = config.PacketSequence;
            Assert.Single(seq);
            Pkt parsed = new Pkt(seq[0].Bytes);
            Assert.Equal(PacketType.ConfigV4, parsed.PacketType);
            Assert.Equal(ValidationState.OK, parsed.ValidationState);
        }

        [Fact]
        public void NewBankHoldsEmptyPartsAndTracksThatTakeBars()
        {
            Bank bank = new Bank();
            Assert.Equal(8, bank.Count);
            Assert.Equal(PacketVersion.V4, bank.Version);
            foreach (Part part in bank)
            {
                Assert.Equal(8, part.TrackCount);
                foreach (Track track in part)
                    Assert.Equal(0, track.Pattern.Count);
            }

            // Patterns are numbered part * 8 + track within a bank: part 2, track 5 gives 2 * 8 +
            // 5 = 21.
            Pattern pattern = bank[2][5].Pattern;
            Assert.Equal(21, pattern.PatternNum);
            Bar first = new Bar();
            pattern.Add(new Bar());
            pattern.Add(new Bar());
            // Inserting at index 0 renumbers the bars: the new bar gets BarNum 0 and the two added
            // bars shift to 1 and 2.
            pattern.Insert(0, first);
            Assert.Equal(3, pattern.Count);
            Assert.Equal(new[] { 0, 1, 2 }, new[] { pattern[0].BarNum, pattern[1].BarNum, pattern[2].BarNum });
            // The bar was added to pattern 21, and its data byte 1 now holds that pattern number.
            Assert.Equal(21, first.Data[1]);
            // RemoveAt returns the removed bar and renumbers the bars after it, so the bar that
            // was at index 2 now has BarNum 1.
            Assert.Same(first, pattern.RemoveAt(0));
            Assert.Equal(2, pattern.Count);
            Assert.Equal(1, pattern[1].BarNum);
        }

        [Fact]
        public void LoopPointsFollowInsertsAndRemovals()
        {
            Bank bank = new Bank();
            Pattern pattern = Bars.Fill(bank[0][0], 1, 2, 3, 4);
            pattern.LoopStart = 1;
            pattern.LoopEnd = 1;

            pattern.Insert(0, new Bar());       // before the loop: it moves
            Assert.Equal(new[] { 2, 2 }, new[] { pattern.LoopStart, pattern.LoopEnd });
            // An insert at the LoopStart index counts as inside the loop: LoopStart stays 2 and
            // LoopEnd goes from 2 to 3.
            pattern.Insert(2, new Bar());       // inside the loop: it grows
            Assert.Equal(new[] { 2, 3 }, new[] { pattern.LoopStart, pattern.LoopEnd });
            pattern.RemoveAt(0);                // before the loop: it moves back
            Assert.Equal(new[] { 1, 2 }, new[] { pattern.LoopStart, pattern.LoopEnd });
            pattern.RemoveAt(2);                // inside the loop: it shrinks
            Assert.Equal(new[] { 1, 1 }, new[] { pattern.LoopStart, pattern.LoopEnd });

            // After two inserts and two removals the pattern again has four bars, indices 0 to 3,
            // so LoopEnd 3 is the last bar and Add moves it to 4.
            pattern.LoopEnd = 3;
            pattern.Add(new Bar());             // a loop to the last bar reaches the new last bar
            Assert.Equal(4, pattern.LoopEnd);
            pattern.LoopStart = 9;              // past the end: clamped to the last bar
            Assert.Equal(new[] { 4, 4 }, new[] { pattern.LoopStart, pattern.LoopEnd });
        }

        [Fact]
        public void PatternContentComparesAndClones()
        {
            Bank bank = new Bank();
            Pattern a = Bars.Fill(bank[0][0], 1, 2);
            Pattern b = Bars.Fill(bank[0][1], 1, 2);
            Assert.True(a.ComparePatternContent(b));

            // The clone has no bank and the pattern number Track.NoPattern, yet it compares equal
            // to a. Patterns 0 and 1 also compare equal above, so the comparison looks at the
            // bars, not at identity or number.
            Pattern clone = a.DeepClone();
            Assert.NotSame(a[0], clone[0]);
            Assert.Null(clone.Bank);
            Assert.Equal(Track.NoPattern, clone.PatternNum);
            Assert.True(a.ComparePatternContent(clone));
            clone[1].Data[3] = 9;
            Assert.False(a.ComparePatternContent(clone));

            // Loop points count as content, since b differs only in LoopStart; a pattern with
            // fewer bars does not match either.
            b.LoopStart = 1;
            Assert.False(a.ComparePatternContent(b));
            Bars.Fill(bank[0][2], 1);
            Assert.False(a.ComparePatternContent(bank[0][2].Pattern));
        }

        [Fact]
        public void BankSendsItsPacketsWithGoodChecksums()
        {
            // Bank 5 of a unit is used, so the bank number shows in the packets: the terminate
            // reports 5, and byte 8 of the bank packet holds 5.
            Bank bank = new P3.V4.P3()[5];
            Bars.Fill(bank[0][0], 1, 2);
            // 0xC5 has its top bit set, which a SysEx data byte cannot carry directly, so this
            // checks that it survives encoding. seq[10] is that bar: bank at 0, parts at 1 to 8,
            // bars at 9 to 11.
            bank[0][0].Pattern[1].Data[40] = 0xC5;
            bank[0][3].PastePatternAsGhostWithMove(bank[0][0]);
            Bars.Fill(bank[7][7], 3);

            List<Pkt> seq = bank.PacketSequence;
            var types = new List<PacketType>();
            foreach (Pkt pkt in seq)
            {
                Pkt parsed = new Pkt(pkt.Bytes);
                Assert.Equal(ValidationState.OK, parsed.ValidationState);
                types.Add(parsed.PacketType);
            }
            // Bank, eight parts, the bars of the two real tracks (not the ghost), terminate.
            Assert.Equal(13, seq.Count);
            Assert.Equal(PacketType.BankV4, types[0]);
            Assert.Equal(8, types.FindAll(t => t == PacketType.PartV4).Count);
            Assert.Equal(3, types.FindAll(t => t == PacketType.BarV4).Count);
            Assert.Equal(0xC5, new Pkt(seq[10].Bytes).Data[40]);

            BankTerminate end = Assert.IsType<BankTerminate>(seq[12]);
            Assert.Equal(5, end.BankNum);
            // BarCount 3 is the two bars of track [0][0] plus the one of [7][7]; the ghost at
            // [0][3] sends no bars of its own.
            Assert.Equal(3, end.BarCount);
            Assert.Equal(5, new Pkt(seq[0].Bytes).Bytes[8]);
        }

        [Fact]
        public void BankLoadsBackFromItsPackets()
        {
            Bank bank = new Bank();
            Pattern pattern = Bars.Fill(bank[1][2], 1, 2, 3);
            pattern.LoopStart = 1;
            pattern.LoopEnd = 1;
            bank[4][0].PastePatternAsGhostWithMove(bank[1][2]);
            Bars.Fill(bank[3][3], 4);

            Bank loaded = Reload(bank.PacketSequence);

            Assert.Equal(8, loaded.Count);
            // CountOfBars 4 is the three bars of [1][2] plus the one of [3][3]; the ghost does not
            // add its master's bars again.
            Assert.Equal(4, loaded.CountOfBars);
            Pattern back = loaded[1][2].Pattern;
            // Part 1, track 2 gives 1 * 8 + 2 = 10.
            Assert.Equal(10, back.PatternNum);
            Assert.True(pattern.ComparePatternContent(back));
            Assert.Equal(new[] { 1, 1 }, new[] { back.LoopStart, back.LoopEnd });
            Assert.True(loaded[4][0].IsGhost);
            // The ghost link survives reloading: the reloaded ghost points at the reloaded master
            // and holds the same Pattern object.
            Assert.Same(loaded[1][2], loaded[4][0].MasterTrack);
            Assert.Same(back, loaded[4][0].Pattern);
            Assert.Equal(1, loaded[3][3].Pattern.Count);
            Assert.Equal(0, loaded[3][4].Pattern.Count);
        }
    }
}
