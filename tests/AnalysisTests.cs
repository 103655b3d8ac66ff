/*
 * Tests bank optimization, deep cloning and the packet stream a whole unit sends. Each test fills
 * tracks with Bars.Fill, then checks bar counts, ghost links or packet order. Expected counts
 * follow from how many bars were filled, less any that ghosts replace.
 */
using System.Collections.Generic;
using P3.Pkts;
using P3.V4;
using Xunit;

namespace Tests
{
    public class AnalysisTests
    {
        [Fact]
        public void BankOptimizesRepeatedPatternsIntoGhosts()
        {
            Bank bank = new Bank();
            Bars.Fill(bank[0][0], 1, 2, 3);
            Bars.Fill(bank[5][5], 1, 2, 3);
            Bars.Fill(bank[6][0], 4);
            bank[5][6].PastePatternAsGhostWithMove(bank[5][5]);
            // Three bars each at [0][0] and [5][5] plus one at [6][0] make 7; the ghost pasted at
            // [5][6] adds none.
            Assert.Equal(7, bank.CountOfBars);
            Assert.Equal(3, bank.LengthOfLongestPattern);
            Assert.Equal(3, bank.Patterns.PopulatedCount);
            Assert.True(bank.Patterns.Count >= 64);
            Assert.Equal(1, bank.Patterns[48].Count);
            Assert.True(bank.CanBeOptimized);

            // [5][5] repeats [0][0], so it becomes a ghost and its 3 bars drop out, leaving 7 - 3
            // = 4.
            Assert.True(bank.Optimize());
            Assert.True(bank[5][5].IsGhost);
            Assert.Same(bank[0][0], bank[5][5].MasterTrack);
            Assert.Same(bank[0][0], bank[5][6].MasterTrack);    // a ghost of a repeat follows it
            Assert.Equal(4, bank.CountOfBars);
            Assert.False(bank.CanBeOptimized);
            // A second pass finds no repeats left, so it reports no change.
            Assert.False(bank.Optimize());
        }

        [Fact]
        public void BankDeepCloneIsAnIndependentCopy()
        {
            Bank bank = new P3.V4.P3()[2];
            Bars.Fill(bank[0][0], 1, 2);
            bank[0][0].Pattern.LoopStart = 1;
            bank[0][1].PastePatternAsGhostWithMove(bank[0][0]);
            Bars.Fill(bank[7][2], 3);

            Bank clone = bank.DeepClone();
            Assert.Equal(2, clone.BankNum);
            // Two bars at [0][0] plus one at [7][2] make 3; the ghost contributes none.
            Assert.Equal(3, clone.CountOfBars);
            Assert.True(clone[0][1].IsGhost);
            Assert.True(bank[0][0].Pattern.ComparePatternContent(clone[0][0].Pattern));
            Assert.NotSame(bank[0][0].Pattern, clone[0][0].Pattern);

            // Growing the clone's pattern leaves the source at one bar, so the two do not share
            // patterns.
            clone[7][2].Pattern.Add(new Bar());
            Assert.Equal(1, bank[7][2].Pattern.Count);

            // A bank received with parts 0 and 2 only clones both.
            List<Pkt> sent = bank.PacketSequence;
            // sent[0] is the bank packet, sent[1] part 0 and sent[3] part 2, following the
            // bank-then-eight-parts order.
            Bank gapped = new Bank(sent[0]);
            gapped[0] = new Part(sent[1]);
            gapped[2] = new Part(sent[3]);
            Bank gappedClone = gapped.DeepClone();
            Assert.Equal(2, gappedClone.Count);
            Assert.Equal(2, gappedClone[2].PartNum);
        }

        [Fact]
        public void UnitSendsConfigThenEveryBank()
        {
            P3.V4.P3 unit = new P3.V4.P3();
            Assert.Equal(16, unit.Count);
            Assert.Equal(15, unit[15].BankNum);
            Assert.Same(unit, unit[15].P3);
            Bars.Fill(unit[0][0][0], 1, 2);
            Bars.Fill(unit[3][1][0], 1);
            Bars.Fill(unit[3][2][0], 1);

            var seq = unit.PacketSequence;
            // Config, then for each bank: bank, eight parts, its bars, terminate.
            Assert.Equal(1 + 16 * 10 + 4, seq.Count);
            Assert.Equal(PacketType.ConfigV4, seq[0].PacketType);
            Assert.Equal(PacketType.BankV4, seq[1].PacketType);
            // Index 0 is config, 1 is bank 0, 2 to 9 its parts, 10 and 11 its two bars, so 12 ends
            // bank 0.
            Assert.Equal(0, ((BankTerminate)seq[12]).BankNum);
            Assert.Equal(2, ((BankTerminate)seq[12]).BarCount);
            foreach (Pkt pkt in seq)
                Assert.Equal(ValidationState.OK, new Pkt(pkt.Bytes).ValidationState);

            Assert.Equal(4, unit.CountOfBars);
            Assert.Equal(2, unit.CountOfOddBankBars);
            Assert.Equal(2, unit.CountOfEvenBankBars);
            // Bank 3 holds two identical one-bar patterns, so optimizing drops the total from 4 to
            // 3.
            Assert.True(unit.Optimize());
            Assert.Equal(3, unit.CountOfBars);
            Assert.Equal(1, unit.CountOfEvenBankBars);
        }
    }
}
