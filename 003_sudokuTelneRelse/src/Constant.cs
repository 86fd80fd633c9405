/*
 * Shared enums and board constants. Mode and SSTAT give their values several alias names each, and
 * BoardConstants fixes the 81-cell, 9-wide layout plus a number format.
 */
using System.Globalization;
namespace sudoku.TelneRel.se
{
    /// <summary>
    /// Distinct powers of two, so Mode values can be combined as flags.
    /// </summary>
    public enum  Mode { Edit=1, ISOL=2, SOL = 4, SOLVED=8,
        EDIT = Edit, PREP = Edit, ISOLVE = ISOL, SOLVE = SOL };
    public enum SSTAT { NOSOL = 0, OK = 1, TOOLIT = 2, ERR = 4, SXERR=8, NORESOL=0x10, MULSOL = 32,
        NULL = NOSOL, EMPTY = NOSOL, KLAR = OK, YES = OK, EJKLAR = TOOLIT, NOTFINISHED = TOOLIT,
        ERROR = ERR, READ_ERROR = SXERR, TO_HARD = NORESOL, MANGASVAR = MULSOL, MASSA_SOLUTIONS = MULSOL };

    public static class BoardConstants{
	    public const uint CellCount = 81;
	    /// <summary>
	    /// Each RowOffsetN is 9 * N, the flat index of the first cell of row N.
	    /// </summary>
	    public const uint RowOffset1 = 9;
	    public const uint RowOffset2 = 18;
	    public const uint RowOffset3 = 27;
	    public const uint RowOffset4 = 36;
	    public const uint RowOffset5 = 45;
	    public const uint RowOffset6 = 54;
	    public const uint RowOffset7 = 63;
	    public const uint RowOffset8 = 72;
	    public const int GridSize = 9;
	    public const int MINGV = 17;
	    private static string cn = "en-US";
	    public static NumberFormatInfo NumberFormat = new CultureInfo(cn, true).NumberFormat;
	    /// <summary>
	    /// ci refers to the same NumberFormatInfo object, so the zero-decimal setting made in the
	    /// static constructor applies to both.
	    /// </summary>
	    public static NumberFormatInfo ci = NumberFormat;

        public class PosData {
            public uint pos;
            public Cell data;
            /// <summary>
            /// Clones d so the saved cell is unaffected by later edits to the original.
            /// </summary>
            public PosData(uint p, Cell d) { pos = p; data = new Cell(d); }
        }

        static BoardConstants() { NumberFormat.NumberDecimalDigits = 0;}
    }
}
