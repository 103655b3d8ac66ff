/*
 * Represents one track of a part, which refers to a pattern in its bank by number; NoPattern means
 * the track falls back to its expected slot, PartNum * 8 + TrackNum. A track that refers to a
 * nonempty pattern outside its expected slot is a ghost sharing another track's pattern. The first
 * non-ghost track in bank order with the same number is its master. The paste, promote and delete
 * methods move patterns between slots and repoint tracks, relying on PatternSet accepting only
 * detached patterns. Many getters create empty patterns in the bank as a side effect.
 */
using System;
using System.Collections.Generic;

namespace P3.V4
{
    public class Track
    {
        /// <summary>
        /// This value is written to a part header as the bytes 0xFF 0xFF.
        /// </summary>
        public const Int32 NoPattern = 0xffff;

        private Part _Part;
        private Int32 _TrackNum;
        /// <summary>
        /// Loop points from the part header, used only to seed a pattern that has none.
        /// </summary>
        private Int32 _LoopStart = -1;
        private Int32 _LoopEnd = -1;
        private Int32 _PatternNum = NoPattern;

        public Track(Part part, Int32 trackNum, Int32 patternNum, Int32 loopStart, Int32 loopEnd)
        {
            _Part = part;
            _TrackNum = trackNum;
            _PatternNum = patternNum;
            _LoopStart = loopStart;
            _LoopEnd = loopEnd;
        }

        ~Track()
        {
            _Part = null;
        }

        public Part Part
        {
            get { return _Part; }
        }

        public Int32 TrackNum
        {
            get { return _TrackNum; }
        }


        public Boolean IsGhost
        {
            get
            {
                Boolean retVal = false;
                // A ghost needs a real number other than its expected slot and a pattern with
                // bars. Reading Pattern here may first reset an empty track to NoPattern.
                if (PatternNum != NoPattern)
                {
                    retVal = (PatternNum != ExpectedPatternNum && this.Pattern.Count != 0);
                }
                return retVal;
            }
        }

        public Pattern Pattern
        {
            get
            {
                Pattern pattern = null;

                if (PatternNum == NoPattern)
                {
                    // If there is no pattern for the track, we provide the pattern at the expected index.
                    pattern = _Part.Bank.Patterns[ExpectedPatternNum];
                }
                else
                {
                    pattern = this.Part.Bank.Patterns[PatternNum];
                    // Hunting after blank tracks is a waste - stop this.
                    if (pattern.Count == 0)
                    {
                        // The stale number is dropped for good, so later reads use the expected
                        // slot.
                        _PatternNum = NoPattern;
                        pattern = _Part.Bank.Patterns[ExpectedPatternNum];                        
                    }
                }

                // Loop points read by Part are 0..15, and the pattern getters then clamp them to
                // the pattern's bar count.
                if (pattern.LoopStart < 0 || pattern.LoopEnd < 0)
                {
                    // A pattern without loop points takes the track loop points.
                    pattern.LoopStart = _LoopStart;
                    pattern.LoopEnd = _LoopEnd;
                }
                return pattern;
            }
            set
            {
                if (value == null)
                {
                    _PatternNum = NoPattern;
                }
                else
                    if (value.Bank == _Part.Bank)
                    {
                        // NB: We don't add the pattern to the bank.
                        if (value.Count > 0)
                        {
                            // The track follows the pattern's slot number, so it becomes a ghost
                            // unless that is its expected slot. PasteClone stores the pattern in
                            // the bank before assigning it here.
                            _PatternNum = value.PatternNum;
                        }
                        else
                        {
                            // Silly to show an blank pattern.
                            _PatternNum = NoPattern;
                        }

                    }
                    else
                    {
                        throw new Exception("Pattern is not part of this bank");
                    }
            }
        }

        public Int32 PatternNum
        {
            // A track left at NoPattern uses the pattern at its expected slot once that has bars.
            get { return (_PatternNum == NoPattern && _Part.Bank.Patterns[ExpectedPatternNum].Count > 0) ? ExpectedPatternNum : _PatternNum; }
        }

        // Part number * 8 (8 tracks per part) + trackNum.
        private Int32 ExpectedPatternNum
        {
            // Part 2, track 5 gives 16 + 5 = 21.
            get { return (_Part.PartNum << 3) + this.TrackNum; }
        }

        public Track MasterTrack
        {
            get
            {
                Track track = null;
                foreach (Part p in this.Part.Bank)
                {
                    foreach (Track t in p)
                    {
                        // This can return this track itself, or null when no non-ghost track
                        // shares the number.
                        if (!t.IsGhost && t.PatternNum == this.PatternNum)
                        {
                            track = t;
                            break;
                        }
                    }
                    if (track != null)
                        break;
                }
                return track;
            }
        }

        public List<Track> GhostSet
        {
            get 
            {
                // Includes this track when it is a ghost, and is empty when the pattern has no
                // bars.
                List<Track> tracks = new List<Track>();
                
                if (this.Pattern.Count != 0)
                {
                    foreach (Part p in _Part.Bank)
                    {
                        foreach (Track t in p)
                        {
                            if (t.PatternNum == this.PatternNum && t.IsGhost)
                            {
                                tracks.Add(t);
                            }
                        }
                    }
                }
                return tracks;
            }
        }

        public List<Track> TrackSet
        {
            get 
            {
                // Collects every sharer, master and ghosts alike, including this track.
                List<Track> tracks = new List<Track>();

                if (this.Pattern.Count != 0)
                {
                    foreach (Part p in _Part.Bank)
                    {
                        foreach (Track t in p)
                        {
                            if (t.PatternNum == this.PatternNum)
                            {
                                tracks.Add(t);
                            }
                        }
                    }
                }
                return tracks;
            }
        }

        public void MakeMeMaster()
        {
            if (this.Pattern.Count != 0)
            {
                if (this.IsGhost)
                {
                    // The set is captured before any number changes, since TrackSet matches on
                    // PatternNum.
                    List<Track> trackSet = this.TrackSet;
                    Track masterTrack = this.MasterTrack;
                    // The master's pattern is the same object this ghost reads, since both look up
                    // the same number.
                    Pattern pattern = masterTrack.Pattern;
                    // Remove pattern from current record.
                    this.Part.Bank.Patterns.Remove(pattern);
                    // Add back in at the standard index.
                    this.Part.Bank.Patterns[this.ExpectedPatternNum] = pattern;

                    // Re-point all tracks to the same pattern (reference).
                    foreach (Track t in trackSet)
                    {
                        // Each sharer now takes this track's expected slot. For a ghost in part 1
                        // track 2 sharing pattern 3 with part 0 track 3, the pattern moves from
                        // slot 3 to slot 10 and part 0 track 3 becomes the ghost. Any pattern
                        // previously in slot 10 was replaced by the indexer.
                        t.Pattern = pattern;
                    }
                }
            }
        }

        public void MoveMasterToFirstGhost()
        {
            if (this.Pattern.Count != 0)
            {
                List<Track> ghosts = this.GhostSet;
                if (ghosts.Count > 0)
                {
                    // The first ghost in bank order takes the pattern to its own slot, leaving
                    // this track as its ghost.
                    Track ghost = ghosts[0];
                    ghost.MakeMeMaster();
                }
            }

        }

        public void DeletePattern()
        {
            if (this.Pattern.Count != 0)
            {
                // A ghost only lets go of the shared pattern and falls back to its expected slot.
                if (this.IsGhost)
                {
                    this.Pattern = null;
                }
                else
                {
                    // Ghosts are gathered first because GhostSet matches on this track's number.
                    List<Track> ghosts = this.GhostSet;
                    Pattern pattern = this.Pattern;
                    this.Pattern = null;
                    // Until this line the pattern still sits in this track's expected slot, so
                    // PatternNum keeps reporting it. Removing it detaches the pattern and leaves
                    // the slot to be recreated empty on the next lookup.
                    this.Part.Bank.Patterns.Remove(pattern);
                    foreach (Track t in ghosts)
                    {
                        t.Pattern = null;
                    }
                }
            }
        }

        public void PastePatternAsNewWithMove(Track sourceTrack)
        {
            if (sourceTrack.Pattern.Count > 0)
            {
                // A master with ghosts hands them the old pattern first, so only this track
                // receives the copy. Without ghosts, the old pattern is simply replaced in its
                // slot.
                if (!this.IsGhost)
                {
                    // Keep the existing track as a ghost.
                    MoveMasterToFirstGhost();
                }

                // We are definitely a master now.
                PasteClone(sourceTrack);
            }
        }

        public void PastePatternAsNewWithAdopt(Track sourceTrack)
        {
            // The copy replaces whatever sits in this track's expected slot, and ghosts that refer
            // to that slot by number read the copy from then on.
            if (sourceTrack.Pattern.Count > 0)
            {
                // Any existing ghosts point to a different master - we are not.
                // We are definitely a master now.
                PasteClone(sourceTrack);
            }
        }

        public void PastePatternAsGhostWithMove(Track sourceTrack)
        {
            if (sourceTrack.Pattern.Count > 0)
            {
                if (!this.IsGhost)
                {
                    // Keep the existing pattern as a ghost.
                    MoveMasterToFirstGhost();
                }

                // After the handover, the old pattern stays with the former ghosts, so repointing
                // this track does not take it from them.
                PasteGhost(sourceTrack);
            }
        }

        public void PastePatternAsGhostWithAdopt(Track sourceTrack)
        {
            if (sourceTrack.Pattern.Count > 0)
            {
                // Before we change becoming a ghost, copy any existing ghosts.
                List<Track> tracks = new List<Track>();
                if (!this.IsGhost)
                {
                    // Captured before pasting, since afterwards this track's number changes and
                    // GhostSet would match the source's sharers instead.
                    tracks = this.GhostSet;
                }
                PasteGhost(sourceTrack);

                // Adopt the replaced ghosts.
                foreach (Track t in tracks)
                {
                    t.Pattern = this.Pattern;
                }
            }
        }

        private void PasteClone(Track sourceTrack)
        {
            if (sourceTrack.Pattern.Count > 0)
            {
                Pattern pattern = sourceTrack.Pattern.DeepClone();
                // The clone is detached, as the indexer setter requires. It is stored before
                // assignment because the Pattern setter does not add patterns and rejects those
                // outside the bank.
                this.Part.Bank.Patterns[this.ExpectedPatternNum] = pattern;
                this.Pattern = pattern;
            }
        }

        private void PasteGhost(Track sourceTrack)
        {
            if (sourceTrack.Pattern.Count > 0)
            {
                // Within one bank the pattern is shared by number. Across banks, an equal pattern
                // already in this bank is shared instead; otherwise a copy becomes this track's
                // own.
                if (sourceTrack.Part.Bank == this.Part.Bank)
                {
                    // Simple pointer as source from same bank.
                    this.Pattern = sourceTrack.Pattern;
                }
                else
                {
                    // Look for content matching master, if we can't find then clone a new master.
                    Track matchingTrack = this.FindMatchingContentMasterTrack(sourceTrack);
                    if (matchingTrack == null)
                    {
                        PasteClone(sourceTrack);
                    }
                    else
                    {
                        this.Pattern = matchingTrack.Pattern;
                    }
                }
            }
        }

        private Track FindMatchingContentMasterTrack(Track sourceTrack)
        {
            Track retVal = null;

            if (sourceTrack.Pattern.Count > 0)
            {
                foreach (Part p in this.Part.Bank)
                {
                    foreach (Track t in p)
                    {
                        // Only masters are worthy candidates.
                        Pattern pattern = t.Pattern;
                        // The first equal master in bank order wins, and empty tracks are never
                        // candidates.
                        if (!t.IsGhost && pattern.Count > 0)
                        {
                            Boolean isMatch = sourceTrack.Pattern.ComparePatternContent(pattern);
                            if (isMatch)
                            {
                                retVal = t;
                                break;
                            }
                        }
                    }
                    if (retVal != null)
                        break;
                }
            }
            return retVal;
        }
     }
}
