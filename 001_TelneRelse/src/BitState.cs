namespace TelneRel.se
{
    /// <summary>
    /// Holds a 32-bit flag word in which each bit is tested or changed as part of a mask.
    /// </summary>
    public class BitState
    {
        private uint m_bpat;

        /// <summary>
        /// Data Bill.
        /// </summary>
        public uint Data
        {
            get { return m_bpat; }
            set { m_bpat = value; }
        }

        public BitState()
        {
            m_bpat = 0;
        }

        public BitState(uint pat)
        {
            m_bpat = pat;
        }

        /// <summary>
        ///  Set bits
        /// </summary>
        /// <param name="b"></param>
        /// <param name="ro">true= b is ored, false = b is notted and anded</param>
        public uint set(uint b, bool ro)
        {
            // Setting ORs the mask in and clearing ANDs with its complement, so bits outside b
            // never change.
            if (ro) m_bpat |= b;
            else    m_bpat &= ~b;

            return m_bpat;
        }

        /// <summary>
        ///  OR the bits with the data bill.
        /// </summary>
        /// <param name="b"></param>
        /// <returns>The new data</returns>
        public uint setB(uint b)
        {
            m_bpat |= b;
            return m_bpat;
        }

        /// <summary>
        /// Negate the bits and and them with the data bill.
        /// </summary>
        /// <param name="b"></param>
        /// <returns>The new data</returns>
        public uint remB(uint b)
        {
            m_bpat &= ~b;
            return m_bpat;
        }

        /// <summary>
        /// Set all bits. Any value of 1 obtains.
        /// </summary>
        /// <returns>The new data.</returns>
        public uint setAll()
        {
            // 0xFFFFFFFF turns on all 32 bits, so isSet then holds for any mask.
            m_bpat = 0xFFFFFFFF;
            return m_bpat;
        }

        /// <summary>
        /// Reset data.
        /// </summary>
        /// <returns>The new data</returns>
        public uint reset()
        {
            m_bpat = 0;
            return m_bpat;
        }

        /// <summary>
        /// Check if all bits in b are set.
        /// </summary>
        /// <param name="b"></param>
        /// <returns>true if all bits in b are set in the state.</returns>
        public bool isSet(uint b)
        {
            // Every bit of b must be present. A zero mask always returns true, even on an empty
            // word.
            return ((m_bpat & b) == b);
        }
    }
}
