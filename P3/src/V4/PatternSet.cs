/*
 * Maps pattern numbers to patterns for one bank. Reading an unknown number through the indexer
 * creates, numbers and stores an empty pattern, so lookups never return null but do grow Count;
 * PopulatedCount counts only patterns that have bars. Patterns enter through the indexer setter
 * only when detached, and Remove detaches them again, which is the sequence Track.MakeMeMaster
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using P3.V4;

namespace P3.V4
{
    public class PatternSet
    {
        Bank _Bank;
        Dictionary<int, Pattern> _Patterns = new Dictionary<int, Pattern>();

        public PatternSet(Bank bank)
        {
            _Bank = bank;
        }

        ~PatternSet()
        {
            _Bank = null;
            _Patterns.Clear();
            _Patterns = null;
        }

        #region Properties.

        public Bank Bank
        {
            get { return _Bank; }
        }

        public Int32 Count
        {
            get { return _Patterns.Count; }
        }

        public Int32 PopulatedCount
        {
            get
            {
                Int32 populatedCount = 0;
                foreach (Int32 patternNum in _Patterns.Keys)
                {
                    if (_Patterns[patternNum].Count != 0)
                        populatedCount++;
                }
                return populatedCount;
            }
        }

        public Pattern this[Int32 patternNum]
        {
            get
            {
                Pattern retVal = null;
                // Because the getter adds entries, calling it with a new number while enumerating
                // this set makes the Dictionary enumeration throw InvalidOperationException.
                if (!_Patterns.ContainsKey(patternNum))
                {
                    retVal = new Pattern();
                    retVal.Bank = _Bank;
                    retVal.PatternNum = patternNum;
                    _Patterns.Add(patternNum, retVal);
                }
                else 
                    retVal = _Patterns[patternNum];
                return retVal;
            }
            set
            {
                if (value == null)
                {
                    throw new Exception("Pattern cannot be set to null.");
                }
                // Only a detached pattern (no bank, NoPattern) is accepted, so even this set's own
                // patterns must go through Remove first. Any pattern already at the number is
                // replaced.
                if (value.Bank == null && value.PatternNum == Track.NoPattern)
                {
                    if (_Patterns.ContainsKey(patternNum))
                        _Patterns.Remove(patternNum);
                    value.Bank = _Bank;
                    value.PatternNum = patternNum;
                    _Patterns.Add(patternNum, value);
                }
                else throw new Exception("Pattern is part of another bank");
            }
        }

        #endregion
 
        #region Methods

        internal bool Remove(Pattern ptn)
        {
            bool rc = false;
            // Only a numbered pattern of this bank qualifies. Success clears its bank and number
            // so it can be stored again.
            if (ptn.Bank == _Bank && ptn.PatternNum != Track.NoPattern)
            {
                rc = _Patterns.Remove(ptn.PatternNum);
                if (rc == true)
                {
                    ptn.Bank = null;
                    ptn.PatternNum = Track.NoPattern;
                }
            }
            return rc;
        }


        #endregion

        #region IEnumerable<Pattern> Members

        public IEnumerator<Pattern> GetEnumerator()
        {
            foreach (Int32 patternNum in _Patterns.Keys)
            {
                yield return _Patterns[patternNum];
            }
        }

        #endregion


    }
}
