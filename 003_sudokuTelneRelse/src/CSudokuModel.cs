/*
 * Holds a board as a flat array of 81 Cell objects, stored row by row, with accessors by
 * row/column and by flat index. A cell's Value is used as a bit mask. setScrVal turns a digit v
 * into bit v, or into ALL for zero. The protected masking helpers clear bits from the MULTI cells
 * in a group of indexes, based on the other cells. The copy routines fill every slot with fresh
 * Cell objects. The single-cell getters and setItem hand out or store the Cell references
 * themselves, so edits through them change the model directly.
 */
using System.Collections.Generic;
namespace sudoku.TelneRel.se
{
    public class CSudokuModel
    {
        /// <summary>
        /// Bits 1 through 9 are set, the same Value a default Cell gets, so setScrVal with 0 gives
        /// the same mask as a fresh cell.
        /// </summary>
        public const uint ALL = 0x03fe;

        protected Cell[] m_sudVec;

        public CSudokuModel()
        {
            m_sudVec = new Cell[BoardConstants.CellCount];
            for (uint i = 0; i < BoardConstants.CellCount; ++i)
            { m_sudVec[i] = new Cell(); }
        }
       /// <summary>
       /// Deep copy: each cell is cloned, so later edits to either model do not reach the other.
       /// </summary>
       public CSudokuModel(CSudokuModel _oSud)
        {
            m_sudVec = new Cell[BoardConstants.CellCount];
            for (uint i = 0; i < BoardConstants.CellCount; ++i)
            { m_sudVec[i] = new Cell( _oSud.m_sudVec[i]); }
        }


        public void CopyFrom(CSudokuModel _m)
        {
            for (uint i = 0; i < BoardConstants.CellCount; ++i)
            { m_sudVec[i] = new Cell(_m.m_sudVec[i]); }
        }
        /// <summary>
        /// Decides per index by this model's own state. Where this cell is FIXED, it is replaced by
        /// a clone of _m's cell at the same index; every other slot becomes a default MULTI cell.
        /// </summary>
        public void copyGiven(CSudokuModel _m)
        {
            for (uint i = 0; i < BoardConstants.CellCount; ++i)
            { if(m_sudVec[i].State == FSTAT.FIXED) { m_sudVec[i] = new Cell(_m.m_sudVec[i]); }
              else m_sudVec[i] = new Cell();
            }
        }
        /// <summary>
        /// Keeps FIXED cells and replaces every other one with a default cell.
        /// </summary>
        public void reset()
        {
            for (uint i = 0; i < 81; ++i)
            { if(m_sudVec[i].State != FSTAT.FIXED) m_sudVec[i] = new Cell(); }
        }

        /// <summary>
        /// Counts FIXED cells only, so a fresh model gives 0.
        /// </summary>
        public int number()
        {
            int nb = 0;
            for (uint i = 0; i < BoardConstants.CellCount; ++i)
            { if (m_sudVec[i].State == FSTAT.FIXED) ++nb; }
            return nb;
        }

        /// <summary>
        /// Returns the stored Cell itself, not a copy, so changing it changes the board.
        /// </summary>
        public Cell getItem(uint _r, uint _c) { return m_sudVec[IndexOf(_r, _c)]; }
        public Cell getItem(uint i) { return m_sudVec[i]; }

        public uint getVal(uint _r, uint _c) { return m_sudVec[IndexOf(_r, _c)].Value; }
        public uint getVal(uint i) { return m_sudVec[i].Value; }

        public void setVal(uint _r, uint _c, uint _v) { m_sudVec[IndexOf(_r, _c)].Value = _v; }
        public void setVal(uint _i, uint _v) { m_sudVec[_i].Value = _v; }

        public FSTAT getState(uint _r, uint _c) { return m_sudVec[IndexOf(_r, _c)].State; }
        public FSTAT getState(uint _i) { return m_sudVec[_i].State; }

        public void setItem(uint _r, uint _c, Cell _it) { m_sudVec[IndexOf(_r, _c)] = _it; }
        public void setItem(uint _i, Cell _it) { m_sudVec[_i] = _it; }

        public void setState(uint _r, uint _c, FSTAT _s) { m_sudVec[IndexOf(_r, _c)].State = _s; }
        public void setState(uint _i, FSTAT _s) { m_sudVec[_i].State = _s; }

        public void setDefault(uint _r, uint _c) { m_sudVec[IndexOf(_r, _c)] = new Cell(); }
        public void setDefault(uint _i) { m_sudVec[_i] = new Cell(); }

        public void setScrVal(uint _r, uint _c, uint _v)
        {
            if (_v == 0) { m_sudVec[IndexOf(_r, _c)].Value = ALL; return; }
            // Example: _v = 4 gives 1 << 4 = 16. Only Value is set; State is left unchanged.
            m_sudVec[IndexOf(_r, _c)].Value = (uint)(1 << (int)_v);
        }
        public void setScrVal(uint i, uint _v)
        {
            if (_v == 0) { m_sudVec[i].Value = ALL; return; }
            m_sudVec[i].Value = (uint)(1 << (int)_v);
        }

        /// <summary>
        /// ORs together the Values of all non-MULTI cells in _v, inverts the result, and clears
        /// those bits from each MULTI cell in the same group. Example: FIXED cells holding
        /// 1&lt;&lt;3 and 1&lt;&lt;5 leave a MULTI cell that held ALL with bits 3 and 5 removed.
        /// </summary>
        protected void selfMaskVec(uint[] _v)
        {
            uint mask = 0;
            foreach (uint k in _v) { if (m_sudVec[k].State != FSTAT.MULTI) mask |= m_sudVec[k].Value; } mask = ~mask;
            foreach (uint k in _v) { if (m_sudVec[k].State == FSTAT.MULTI) m_sudVec[k].Value &= mask; }
        }
        /// <summary>
        /// ANDs _mask into each MULTI cell of _v except index _i0, so _mask names the bits to keep.
        /// Returns true only if at least one cell actually lost bits.
        /// </summary>
        protected bool maskaVec(uint _i0, uint[] _v, uint _mask)
        {
            bool bMask = false;
            uint v0, v1;
            foreach (uint k in _v) { if (k != _i0 && m_sudVec[k].State == FSTAT.MULTI) { v0 = m_sudVec[k].Value; v1 = v0 & _mask; if (v1 != v0) { m_sudVec[k].Value = v1; bMask = true; } } }
            return bMask;
        }

        /// <summary>
        /// Row-major: r = 2, c = 3 gives 21. There is no range check, so a column of 9 or more
        /// lands in a later row.
        /// </summary>
        public static uint IndexOf(uint _r, uint _c) { return (BoardConstants.RowOffset1 * _r + _c); }
        public static uint idx(uint _r, uint _c) { return IndexOf(_r, _c); }
        /// <summary>
        /// Returns 0 for any key not in Rep2Val.
        /// </summary>
        public static uint cnvRep2Val(uint _u) { if (Rep2Val.ContainsKey(_u)) return Rep2Val[_u]; return 0; }
        protected static Dictionary<uint, uint> Rep2Val = new Dictionary<uint, uint>();

    }

}
