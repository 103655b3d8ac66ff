/*
 * Tests ghost tracks, which hold the same Pattern object as their master, and the paste operations
 * between tracks. MakeMeMaster and MoveMasterToFirstGhost move the master role within a group and
 * renumber the shared pattern to the master's position. DeletePattern on a ghost detaches only
 * that ghost, while on a master it empties the pattern for the tracks still sharing it. The
 * WithMove pastes leave the target's old ghosts on its old content, and the WithAdopt pastes take
 * them along. Content reads byte 3 of a track's first bar, which Bars.Fill sets.
 */
using System.Collections.Generic;
using P3.V4;
using Xunit;

namespace Tests
{
    public class TrackEditingTests
    {
        static byte Content(Track track)
        {
            return track.Pattern[0].Data[3];
        }

        [Fact]
        public void GhostsFollowTheirMasterAsItMovesAndIsDeleted()
        {
            Bank bank = new Bank();
            Track master = bank[0][0], ghostA = bank[0][3], ghostB = bank[1][2];
            Pattern pattern = Bars.Fill(master, 1, 2);
            ghostA.PastePatternAsGhostWithMove(master);
            ghostB.PastePatternAsGhostWithMove(master);

            Assert.False(master.IsGhost);
            Assert.True(ghostA.IsGhost);
            Assert.Same(master, ghostA.MasterTrack);
            // GhostSet lists the ghosts in the order they were pasted; TrackSet puts the master
            // first, then the ghosts.
            Assert.Equal(new List<Track> { ghostA, ghostB }, master.GhostSet);
            Assert.Equal(new List<Track> { master, ghostA, ghostB }, ghostB.TrackSet);

            ghostB.MakeMeMaster();
            Assert.False(ghostB.IsGhost);
            Assert.True(master.IsGhost);
            // The pattern number follows the master: ghostB at part 1, track 2 gives 1 * 8 + 2 =
            // 10, and the old master still holds the same Pattern object.
            Assert.Equal(10, pattern.PatternNum);
            Assert.Same(ghostB, ghostA.MasterTrack);
            Assert.Same(pattern, master.Pattern);

            ghostB.MoveMasterToFirstGhost();
            Assert.Same(master, ghostB.MasterTrack);
            // The master role passes to the first ghost in the set, here master at part 0, track
            // 0, so the number returns to 0.
            Assert.Equal(0, pattern.PatternNum);

            // Deleting on a ghost gives it a new empty pattern and leaves the master's two bars in
            // place.
            ghostA.DeletePattern();
            Assert.Equal(0, ghostA.Pattern.Count);
            Assert.Equal(2, master.Pattern.Count);
            master.DeletePattern();
            Assert.Equal(0, master.Pattern.Count);
            Assert.Equal(0, ghostB.Pattern.Count);
            // Once the shared pattern is empty, the bank counts no bars.
            Assert.Equal(0, bank.CountOfBars);
        }

        [Fact]
        public void PastesAsNewGiveTheTargetACopy()
        {
            Bank bank = new Bank();
            Track source = bank[2][0], target = bank[0][0], ghost = bank[0][1];
            Bars.Fill(source, 7);
            Bars.Fill(target, 1);
            ghost.PastePatternAsGhostWithMove(target);

            // Move: the old content stays with the ghost, which becomes its master.
            target.PastePatternAsNewWithMove(source);
            Assert.False(target.IsGhost);
            Assert.Equal(7, Content(target));
            Assert.NotSame(source.Pattern, target.Pattern);
            Assert.False(ghost.IsGhost);
            // The ghost keeps the old content, bar byte 1, and is no longer a ghost.
            Assert.Equal(1, Content(ghost));

            // Adopt: the ghosts see the new content.
            Track other = bank[3][0];
            Bars.Fill(other, 9);
            ghost.PastePatternAsGhostWithMove(target);
            target.PastePatternAsNewWithAdopt(other);
            Assert.Equal(9, Content(target));
            Assert.True(ghost.IsGhost);
            Assert.Equal(9, Content(ghost));
        }

        [Fact]
        public void PastesAsGhostShareTheSourcePattern()
        {
            Bank bank = new Bank();
            Track source = bank[2][0], target = bank[0][0], ghost = bank[0][1];
            Bars.Fill(source, 7);
            Bars.Fill(target, 1);
            ghost.PastePatternAsGhostWithMove(target);

            // Move: the target's old content goes to its ghost.
            target.PastePatternAsGhostWithMove(source);
            Assert.Same(source, target.MasterTrack);
            Assert.False(ghost.IsGhost);
            Assert.Equal(1, Content(ghost));

            // Adopt: the target's ghosts follow it to the source.
            Track other = bank[3][0];
            Bars.Fill(other, 9);
            // After the move above, ghost is a master, so [0][2] becomes its ghost; the Adopt
            // paste then takes both to other.
            bank[0][2].PastePatternAsGhostWithMove(ghost);
            ghost.PastePatternAsGhostWithAdopt(other);
            Assert.Same(other, ghost.MasterTrack);
            Assert.Same(other, bank[0][2].MasterTrack);
            Assert.Equal(9, Content(bank[0][2]));
        }

        [Fact]
        public void GhostPastedAcrossBanksReusesOrClonesAMaster()
        {
            P3.V4.P3 unit = new P3.V4.P3();
            Track source = unit[0][0][0];
            Bars.Fill(source, 5, 6);

            Track first = unit[1][4][4], second = unit[1][6][1];
            // A ghost paste from another bank does not link the tracks: first becomes a master
            // holding a clone with the same content.
            first.PastePatternAsGhostWithMove(source);
            Assert.False(first.IsGhost);
            Assert.NotSame(source.Pattern, first.Pattern);
            Assert.True(source.Pattern.ComparePatternContent(first.Pattern));

            // A second paste of the same source into bank 1 reuses first as the master, so bank 1
            // counts 2 bars, not 4.
            second.PastePatternAsGhostWithMove(source);
            Assert.True(second.IsGhost);
            Assert.Same(first, second.MasterTrack);
            Assert.Equal(2, unit[1].CountOfBars);
        }
    }
}
