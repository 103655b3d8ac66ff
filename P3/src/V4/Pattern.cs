/*
 * Holds an ordered list of bars plus optional loop start and end indices, where -1 means unset.
 * Every change to the list gives the affected bar a back-reference and renumbers each bar's count
 * of following bars. Add, Insert and RemoveAt shift the loop indices so they follow the bars they
 * refer to. The loop getters clamp stale indices to the current bar count and write the fix back,
 * so reading them can change state. PatternSet owns the Bank and PatternNum links, which DeepClone
 * leaves unset.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace P3.V4
{
    public class Pattern
    {
        Bank _Bank;
        List<Bar> _Bars = new List<Bar>();
        Int32 _PatternNum = Track.NoPattern;
        /// <summary>
        /// A negative loop index means the pattern has no loop points, and Track.Pattern then seeds
        /// both from its header.
        /// </summary>
        Int32 _LoopStart = -1;
        Int32 _LoopEnd = -1;

        public Pattern()
        {
        }

        ~Pattern()
        {
            _Bank = null;
            _Bars.Clear();
            _Bars = null;
        }
        
        public Bank Bank
        {
            get { return _Bank; }
            internal set { _Bank = value; }
        }

        public Int32 PatternNum
        {
            get { return _PatternNum; }
            internal set 
            { 
                _PatternNum = value;

                // The pattern num is held in each bar too.
                foreach (Bar b in this)
                    b.PatternNum = value;
            }
        }

        public Int32 Count
        {
            get { return _Bars.Count; }
            set
            {
                // Values of 1 or less are ignored.
                if (value > 1)
                {
                    // Asking for 1 bar on a four-bar pattern therefore leaves four bars. Growth
                    // goes through Add, which may also extend the loop end.
                    if (value > _Bars.Count)
                    {
                        // Add bars.
                        while (_Bars.Count < value)
                            Add(new Bar());
                    }
                    else if (value < _Bars.Count)
                    {
                        // Remove bars from the end.
                        while (_Bars.Count > value)
                            this.RemoveAt(_Bars.Count - 1);
                    }
                }
            }
        }

        public Int32 LoopStart
        {
            get 
            {
                Int32 retVal = _LoopStart;
                if (retVal >= 0)
                {
                    // For example, start 5 with three bars reads and stores 2. On an empty
                    // pattern, Count - 1 is -1, which resets the start to unset.
                    if (retVal >= this.Count)
                    {
                        retVal = this.Count - 1;
                        // Write back the fix.
                        _LoopStart = retVal;
                    }
                }
                return retVal;
            }
            set 
            { 
                _LoopStart = value;
                // Raising the start past a set end drags the end up with it, so loop 2..3 given
                // start 5 becomes 5..5.
                if (_LoopEnd < _LoopStart && _LoopEnd > -1)
                    _LoopEnd = _LoopStart;
            }
        }

        public Int32 LoopEnd
        {
            get
            {
                Int32 retVal = _LoopEnd;
                if (retVal >= 0)
                {
                    if (retVal >= this.Count)
                    {
                        retVal = this.Count - 1;
                        // Write back the fix.
                        _LoopEnd = retVal;
                    }
                    if (retVal < _LoopStart)
                    {
                        retVal = _LoopStart;
                        // Write back the fix.
                        _LoopEnd = retVal;
                    }
                }
                return retVal;
            }
            set 
            { 
                _LoopEnd = value;
                // Lowering the end below a set start drags the start down to match.
                if (_LoopStart > _LoopEnd && _LoopStart > -1)
                    _LoopStart = _LoopEnd;
            }
        }

        public Bar this[Int32 index]
        {
            get { return _Bars[index]; }
            set 
            { 
                _Bars[index] = value; 
                value.Pattern = this;
                ResequenceBars();
            }
        }
        
        #region IEnumerable<Bar> Members

        public IEnumerator<Bar> GetEnumerator()
        {
            for (Int32 i = 0; i < this.Count; i++)
            {
                yield return _Bars[i];
            }
        }

        #endregion

        #region IList<Bar> Members

        public void Add(Bar bar)
        {
            if (_LoopEnd != -1)
            {
                // The check runs before the append. With four bars and loop 1..3, the end reads 3,
                // which equals Count - 1, so it is stored as 4; the getter accepts that once the
                // fifth bar exists.
                bool loopToEnd = (this.LoopEnd == (this.Count - 1));
                if (loopToEnd)
                    // Extend the loop end to cover the new end.
                    this.LoopEnd = this.LoopEnd + 1;
            }

            _Bars.Add(bar);
            bar.Pattern = this;
            ResequenceBars();
        }


        public void Insert(Int32 index, Bar bar)
        {
            if (_LoopEnd != -1)
            {
                // With loop 2..4, inserting at 1 gives 3..5, inserting at 3 gives 2..5, and
                // inserting at 5 leaves the loop unchanged.
                if (index < this.LoopStart)
                {
                    // We split the loop by adding before it so need to fix loop indices.
                    this.LoopEnd = this.LoopEnd + 1;
                    // The end is raised before the start. On loop 2..2, raising the start first
                    // would drag the end to 3 and then to 4.
                    this.LoopStart = this.LoopStart + 1;
                }
                else if (index >= this.LoopStart && index <= this.LoopEnd)
                {
                    // We are inside the loop so extend it.
                    this.LoopEnd = this.LoopEnd + 1;
                }
            }
            else if (index < this.LoopStart)
                this.LoopStart = this.LoopStart + 1;

            _Bars.Insert(index, bar);
            bar.Pattern = this;
            ResequenceBars();
        }


        /// <summary>
        /// Loop indices are adjusted before removal. Removing the only bar in a loop moves the loop
        /// onto the bar before it, or onto the new bar 0.
        /// </summary>
        public Bar RemoveAt(Int32 index)
        {
            Bar bar = null;

            if (_LoopEnd != -1)
            {
                if (index < this.LoopStart)
                {
                    // We split the loop by removing before it so need to fix loop indices.
                    this.LoopStart = this.LoopStart - 1;
                    // The start is lowered before the end. On loop 2..2, lowering the end first
                    // would drag the start to 1 and then to 0.
                    this.LoopEnd = this.LoopEnd - 1;
                }
                else if (index >= this.LoopStart && index <= this.LoopEnd)
                {
                    // We are inside the loop so shrink it; a loop on bar 0 stays there.
                    this.LoopEnd = Math.Max(this.LoopEnd - 1, 0);
                }
            }
            else if (index < this.LoopStart)
                this.LoopStart = this.LoopStart - 1;

            bar = _Bars[index];
            _Bars.RemoveAt(index);
            bar.Pattern = null;
            this.ResequenceBars();
            return bar;
        }

        #endregion

        public Boolean ComparePatternContent(Pattern pattern)
        {
            // Loop points are compared through their getters, which may clamp and store them on
            // either pattern.
            Boolean retVal = (this.Count == pattern.Count &&
                this.LoopStart == pattern.LoopStart &&
                this.LoopEnd == pattern.LoopEnd);

            for (Int32 i = 0; i < this.Count && retVal != false; i++)
            {
                retVal = retVal && (this[i].CompareBarContent(pattern[i]));
            }

            return retVal;
        }

        private void ResequenceBars()
        {
            Int32 barCount = 0;
            // Walks from the end, so with three bars the counts become 2, 1, 0 from first to last.
            for (Int32 i = _Bars.Count - 1; i >= 0; i--)
            {
                _Bars[i].BarsFollowingCount = (Byte)barCount;
                barCount++;
            }
        }

        public Pattern DeepClone()
        {
            // The clone has no Bank and the NoPattern number, which is the state PatternSet's
            // indexer setter requires.
            Pattern pattern = new Pattern();
            foreach (Bar b in this)
            {
                b.Rebuild();    // make sure the bytes are current
                pattern.Add(new Bar(b));
            }
            // Loop points are copied after the bars: the clone starts with end -1, so its Adds
            // leave the loop alone.
            pattern.LoopStart = this.LoopStart;
            pattern.LoopEnd = this.LoopEnd;
            return pattern;
        }
    }
}
