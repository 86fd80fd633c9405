/*
 * Keeps a linear undo/redo history of single-cell snapshots. The cursor m_curInx marks the newest
 * undoable entry, and -1 means there is nothing to undo. Undo and redo each swap the stored
 * snapshot with the cell content the caller passes in, so one slot serves both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace sudoku.TelneRel.se
{
    public class UndoData
    {
        List<BoardConstants.PosData> m_data = new List<BoardConstants.PosData>();
        int m_curInx = -1;

        public void Clear()
        {
            m_data.Clear();
            m_curInx = -1;
        }
        /// <summary>
        /// Peeks only; the cursor does not move.
        /// </summary>
        public uint getUndoPos() {
            if (m_curInx >= 0) {
                return m_data.ElementAt(m_curInx).pos;
            } else throw new Exception("No data to Undo");
        }
        /// <summary>
        /// Returns the entry at the cursor and stores a copy of ad, the cell as it is now, in its
        /// place for a later redo. It then moves the cursor back one.
        /// </summary>
        public BoardConstants.PosData getUndo(Cell ad)
        {
            if (m_curInx >= 0)
            {
                BoardConstants.PosData d = m_data.ElementAt(m_curInx);
                m_data[m_curInx--] = new BoardConstants.PosData(d.pos, ad);
                return d;
            }
            else throw new Exception("No data to Undo");
        }
        public uint getRedoPos() {
            if (m_curInx+1 < m_data.Count)
            {
                return m_data.ElementAt(m_curInx + 1).pos;
            }
            else throw new Exception("No data to Undo");
        }


        public BoardConstants.PosData getRedo(Cell ad)
        {
            if (m_curInx + 1 < m_data.Count )
            {
                // Moves the cursor forward first, then swaps in ad the same way getUndo does.
                BoardConstants.PosData d = m_data.ElementAt(++m_curInx);
                m_data[m_curInx] = new BoardConstants.PosData(d.pos, ad);
                return d;
            }
            else throw new Exception("No data to Undo");
        }

        /// <summary>
        /// A new edit drops any redo entries after the cursor. Example: with three entries and
        /// cursor 0, indices 1 and 2 are removed, then the new entry is appended and the cursor
        /// ends at 1.
        /// </summary>
        public void setUndo(BoardConstants.PosData p_d)
        {
            if(m_curInx < m_data.Count-1)
            {
                // Remove the items between m_curInx+1 and m_data.Count-1
                m_data.RemoveRange(m_curInx+1, m_data.Count - m_curInx - 1);
            }
            m_data.Add(p_d);
            ++m_curInx;
        }

    }

}
