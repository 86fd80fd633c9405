/*
 * Defines a board cell: a uint Value used as a bit mask plus an FSTAT state, with several alias
 * names for the states.
 */
namespace sudoku.TelneRel.se
{
    public enum FSTAT { MULTI, FIXED, GUESSED,
        NULL = MULTI, BLANK = MULTI, FREE = MULTI, EMPTY = MULTI, GIVEN = FIXED, START = FIXED, CALC = GUESSED };

    public class Cell
    {
        uint m_v;
        FSTAT m_c;

        /// <summary>
        /// A new cell is MULTI and holds the same mask as CSudokuModel.ALL.
        /// </summary>
        public Cell() { m_v = 0x03fe; m_c = FSTAT.MULTI; }
        public Cell(uint _v, FSTAT _s) { m_v = _v; m_c = _s; }
        public Cell(Cell _oti) { m_v = _oti.m_v; m_c = _oti.m_c; }
        public uint Value { get { return m_v; } set { m_v = value; } }
        public FSTAT State { get { return m_c; } set { m_c = value; } }
        /// <summary>
        /// V and C are read-only views of Value and State.
        /// </summary>
        public uint V { get { return m_v; } }
        public FSTAT C { get { return m_c; } }
    }

}
