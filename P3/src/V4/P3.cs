using System.Collections.Generic;
using P3.Pkts;
using P3.V4;

namespace P3.V4
{
    /// <summary>
    /// A config followed by MaxBanksPerP3 banks. PacketSequence lists them in that order.
    /// </summary>
    public class P3      // Not a packet, just a container for them
    {
        public const int MaxBanksPerP3 = 16;
        private Dictionary<int, V4.Bank> _Banks = new Dictionary<int, V4.Bank>();
        private Config _Config;         // Only one of...
        private int _P3Num = -1;

        // Allocate sixteen empty banks
        public P3()
        {
            Config = new Config();

            for (int i = 0; i < MaxBanksPerP3; ++i)
            {
                this[i] = new V4.Bank();
            }
        }

        // Same sort of idea as Bank - we need to remove reference to a host of things
        ~P3()
        {
            _Banks.Clear();
            _Banks = null;

            _Config = null;
        }

        public int P3Num
        {
            get
            {
                return _P3Num;
            }
            set
            {
                _P3Num = value;
            }
        }
        public Config Config
        {
            get { return _Config; }
            set
            {
                if (value != null)
                {
                    _Config = value;
                    // A null value is ignored and the current config is kept.
                    _Config.P3 = this;
                }
            }
        }

        // Well, we are a container for banks, but can't just return
        // a bank...  We need something then that lets us GET or SET
        // Bank objects "in place".  This "something" is created
        // and is called an Indexer

        public V4.Bank this[int bankNum]
        {
            get
            {
                V4.Bank bank = null;
                if (_Banks.ContainsKey(bankNum))
                {
                    bank = _Banks[bankNum];
                }
                return bank;
            }
            set
            {
                if (value != null)
                {
                    if (_Banks.ContainsKey(bankNum))
                    {
                        _Banks.Remove(bankNum);
                    }
                    // Sets the number and back pointer, so a bank moved here leaves the old
                    // container with stale values.
                    value.BankNum = bankNum;
                    value.P3 = this;
                    _Banks.Add(bankNum, value);
                }
            }
        }

        public int Count { get { return _Banks.Count; } }
        public IEnumerator<V4.Bank> GetEnumerator()
        {
            foreach (int i in _Banks.Keys)
            {
                yield return _Banks[i];
            }
        }

        public List<Pkt> PacketSequence
        {
            get
            {
                List<Pkt> p3 = new List<Pkt>();

                // The config first...
                p3.AddRange(Config.PacketSequence);

                // All the banks...
                for (int i = 0; i < P3.MaxBanksPerP3; i++)
                {
                    // Assumes every index 0 to 15 holds a bank; the constructor fills all of them,
                    // and the setter can replace a bank but not remove it.
                    p3.AddRange(this[i].PacketSequence);
                }

                return p3;
            }
        }

        // Get the total number of bars in all banks
        public int CountOfBars
        {
            get
            {
                int sum = 0;

                foreach (V4.Bank b in _Banks.Values)
                {
                    sum += b.CountOfBars;
                }
                return sum;
            }
        }

        // Get the total number of bars in odd numbered banks
        public int CountOfOddBankBars
        {
            get
            {
                int sum = 0;

                // We imply "odd" by even index 
                for (int i = 0; i < MaxBanksPerP3; i += 2)
                {
                    // Index 0 is bank 1, so even indices are the odd-numbered banks.
                    sum += _Banks[i].CountOfBars;
                }
                return sum;
            }
        }

        // Get the total number of bars in even numbered banks
        public int CountOfEvenBankBars
        {
            get
            {
                int sum = 0;

                // We imply "even" by odd index
                for (int i = 1; i < MaxBanksPerP3; i += 2)
                {
                    sum += _Banks[i].CountOfBars;
                }
                return sum;
            }
        }

        // Meter-wide optimizer
        public bool Optimize()
        {
            bool optimized = false;

            foreach (V4.Bank b in _Banks.Values)
            {
                bool o = b.Optimize();

                // Overkill, doesn't matter if bank believes it is optimized
                // once we've seen return true once
                optimized = optimized || o;
            }

            return optimized;
        }
    }
}
