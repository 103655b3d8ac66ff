using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using P3.Pkts;

namespace P3.V4
{
    /// <summary>
    /// A bank packet, which also owns its parts and the patterns their tracks use.
    /// </summary>
    public class Bank : Pkt
    {
        /// <summary>
        /// 35 decoded bytes encode to 40, which matches the 51-byte template below.
        /// </summary>
        private const int EncodedDataSize = 35;
        private const int POffsetBankNum = 8;
        private const int DOffsetVersion = 0;
        private const int PartsPerBankV4 = 8;
        
        // Backpointer to parent P3
        private P3 _P3;

        // Store the parts, keyed by part num
        private Dictionary<int, Part> _Parts = new Dictionary<int, Part>();

        // Keep a set of patterns with a backpointer to this bank
        private PatternSet _Patterns;

        public Bank(Pkt pkt)
            : base(pkt)
        {
        }

        public Bank() :
        base(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 31 04 04 00 00 00 00 01 02 00 03 04 05 06 07 08 00 00 00 04 05 00 00 05 06 33 00 00 06 07 00 00 07 19 08 00 00 00 00 00 00 40 0D F7"))
        {
            // Any failure in the template would leave Data empty, and InitEmptyBank would not
            // work.
            if (ValidationState != ValidationState.OK)
            {
                throw new Exception("Invalid image");
            }

            if (PacketType != PacketType.BankV4)
            {
                throw new Exception("Invalid image");
            }

            InitEmptyBank();
        }

        private void InitEmptyBank()
        {
            // Replaces whatever was decoded from the template with zeros apart from the version
            // byte.
            Data = new byte[EncodedDataSize];

            // First synthesize version number
            Data[DOffsetVersion] = (byte)PacketVersion.V4;

            // Now we need to create the part objects in an empty state
            for (int i = 0; i < PartsPerBankV4; ++i)
            {
                // Going through the indexer sets each part's number and its back pointer to this
                // bank.
                this[i] = new Part();
            }
        }

        // Some operations (i.e., last A/B branch on a bank B change) call for
        // an explicit breaking of references (i.e., allow B to be garbage collected)
        // Assume similar need with P3 objects, and so on up the hierarchy
        ~Bank()
        {
            _P3 = null;
            _Parts.Clear();
            _Parts = null;
            _Patterns = null;
        }

        public P3 P3
        {
            get { return _P3; }

            // Allow the meter to set its backpointer
            internal set { _P3 = value; }
        }

        public int BankNum
        {
            get
            {
                return this.Bytes[POffsetBankNum];
            }
            internal set
            {   // Works for int 0 - 255
                // Writes straight into Bytes, outside the encoded area, so no Rebuild is needed
                // for it.
                this.Bytes[POffsetBankNum] = (byte)(value & 0xFF);
            }
        }

        public Part this[int partNum]
        {
            get
            {
                Part part = null;
                if (_Parts.ContainsKey(partNum))
                {
                    part = _Parts[partNum];
                }
                return part;
            }
            set
            {
                if (value != null)
                {
                    if (_Parts.ContainsKey(partNum))
                    {
                        // Replacing a part does not clear the bank back pointer on the part that
                        // was removed.
                        _Parts.Remove(partNum);
                    }
                    value.PartNum = partNum;
                    value.Bank = this;
                    _Parts.Add(partNum, value);
                }
            }
        }

        public Bank DeepClone()
        {
            // Rebuild first, so the copy constructor copies up-to-date bytes.
            Rebuild();
            Bank b = new Bank(this);

            // Copies each part under its own number, so gaps between part numbers stay gaps.
            foreach (int i in _Parts.Keys)
            {
                this[i].Rebuild();
                b[i] = new Part(this[i]);
            }
            
            // Get all of the patterns in this bank
            foreach (Part p in this)
            {
                foreach (Track t in p)
                {
                    Pattern pat = t.Pattern;

                    // If it's a real pattern (not a ghost), gather the
                    // bars and associate them with the new bank 
                    if (!t.IsGhost && pat.Count > 0)
                    {
                        foreach (Bar bOrg in pat)
                        {
                            bOrg.Rebuild();
                            // Patterns that several tracks share are copied once per track here,
                            // so the clone's patterns can hold repeated bars.
                            b.StoreBarInPattern(new Bar(bOrg));
                        }
                    }
                }
            }

            return b;
        }

        // Return the number of non-null parts
        public int Count { get { return _Parts.Count; } }

        public IEnumerator<Part> GetEnumerator()
        {
            // There could be gaps between the part numbers.  The only way to
            // properly enumerate is to iterate over availible part numbers
            foreach (int i in _Parts.Keys)
            {
                yield return _Parts[i];
            }
        }

        public PatternSet Patterns
        {
            get 
            {
                if (_Patterns == null)
                {
                    _Patterns = new PatternSet(this);
                }

                return _Patterns;
            }
        }

        public PacketVersion Version
        {
            get 
            {
                return (PacketVersion)Data[DOffsetVersion];
            }
        }

        // A helper function in order to build up the patterns for this bank when
        // reading from a v3 or v4 bank dump.  This method assumes the pattern has been allocated
        public void StoreBarInPattern(Bar bar)
        {
            // Associate the bar with the correct pattern
            Patterns[bar.PatternNum].Add(bar);
        }

        // The bank's packets in sending order: bank, parts, bars, terminator
        public List<Pkt> PacketSequence
        {
            get
            {
                List<Pkt> packets = new List<Pkt>();

                // First the bank metadata packet
                Rebuild();
                packets.Add(this);

                // Next the part packets
                foreach (Part p in this)
                {
                    p.Rebuild();
                    packets.Add(p);
                }

                int barCount = 0;

                foreach (Part p in this)
                {
                    foreach (Track t in p)
                    {
                        Pattern pat = t.Pattern;

                        // If it's a real pattern (not a ghost), gather the
                        // bars and associate them with the new bank 
                        if (!t.IsGhost && pat.Count > 0)
                        {
                            foreach (Bar bar in pat)
                            {
                                barCount++;
                                bar.Rebuild();
                                packets.Add(bar);
                            }
                        }
                    }
                }
                
                // And now a bank termination
                BankTerminate bt = new BankTerminate(BankNum, barCount);
                bt.Rebuild();
                packets.Add(bt);

                return packets;
            }
        }

        // True if any two real tracks of the bank hold the same pattern content
        public bool CanBeOptimized
        {
            get
            {
                // Foreach part
                foreach (Part ap in this)
                {
                    // Foreach track of the part
                    foreach (Track at in ap)
                    {
                        // Get that track's pattern
                        Pattern pat1 = at.Pattern;

                        // Skip it internally if it is not a real pattern
                        if (!at.IsGhost && pat1.Count > 0)
                        {
                            // Foreach part in the bank / track in the part
                            // Compare with pattern from the current track,
                            // but don't compare any track to itself
                            foreach (Part bp in this)
                            {
                                foreach (Track bt in bp)
                                {
                                    Pattern pat2 = bt.Pattern;

                                    if (!bt.IsGhost && pat2.Count > 0)
                                    {
                                        // Tracks sharing one pattern object also match here, so
                                        // this can stay true after Optimize has run.
                                        if (ap.PartNum != bp.PartNum || at.TrackNum != bt.TrackNum)
                                        {
                                            if (pat1.ComparePatternContent(pat2))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Points each matching track at the first pattern with the same content. Returns true if
        /// any reassignment was made.
        /// </summary>
        public bool Optimize()
        {
            bool b = false;
            // Be clear about what we are doing regarding backpointers floating around
            // in all of these pattern access routines
            // When we re-set a pattern out of the finished PatternSet we need to make sure
            // that pattern's back reference to its node list has been deleted

            // We do not necessarily want to redefine the 'master' copy of the
            // pattern!  Even at the end of this, we'll want all "1-A-1" references
            // to point to the same pattern object.

            // Foreach part of the bank
            foreach (Part ap in this)
            {
                // Foreach track of the part
                foreach (Track at in ap)
                {
                    // Get that track's pattern
                    Pattern pat1 = at.Pattern;

                    // Skip if internally if it is not a real pattern
                    if (!at.IsGhost && pat1.Count > 0)
                    {
                        // Foreach part in the bank
                        foreach (Part bp in this)
                        {
                            // Foreach track of the part we're comparing 'A' to
                            foreach (Track bt in bp)
                            {
                                // Get 'B'
                                Pattern pat2 = bt.Pattern;

                                // Validate we are not comparing A to A.  Well
                                // okay, but we don't need to do the save over
                                // and over....  This just saves an fn call
                                if (pat2 != pat1)
                                {
                                    // Skip a ghost track or an empty pattern
                                    if (!bt.IsGhost && pat2.Count > 0)
                                    {
                                        // Verify the patterns contain the same bars...
                                        if (pat1.ComparePatternContent(pat2))
                                        {
                                            // Do the re-assignment, taking B's ghosts along
                                            foreach (Track g in bt.GhostSet)
                                                g.Pattern = pat1;
                                            bt.Pattern = pat1;
                                            b = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return b;
        }

        // Number of bars in the longest pattern of the bank
        public int LengthOfLongestPattern
        {
            get
            {
                int patLen = 0;

                // Enumerate the patterns and get the largest count seen
                foreach (Pattern pat in Patterns)
                {
                    patLen = Math.Max(patLen, pat.Count);
                }

                return patLen;
            }
        }

        public int CountOfBars
        {
            get
            {
                Int32 sum = 0;

                // For valid tracks, add the number of bars in that pattern
                foreach (Part ap in this)
                {
                    foreach (Track at in ap)
                    {
                        Pattern pat1 = at.Pattern;

                        // If it's a real pattern (not a ghost), add to the bar/image count
                        if (!at.IsGhost && pat1.Count > 0)
                        {
                            // Shared patterns are counted once per track, the same way as in
                            // PacketSequence.
                            sum += pat1.Count;
                        }
                    }
                }
                return sum;
            }
        }
    }
}
