/*
 * Solves a 9x9 sudoku held in the inherited 81-cell board, where each cell carries a candidate
 * mask V (digit k is bit 1 << k) and a state C, and FSTAT.NULL marks an open cell. find first
 * calls ai, which loops over deduction steps in a fixed order and restarts at the top after any
 * change, stopping when no step applies or a contradiction shows. If the board is still open,
 * reccurFind guesses candidates of the first open cell, runs ai after each guess and backtracks
 * until two solutions are seen or no guesses remain. The static index tables are filled by
 * upstart, which every constructor calls, and the Statis counters collected on the way are
 * weighted by writeStat into a difficulty number.
 */
using System;
using System.Collections.Generic;

namespace sudoku.TelneRel.se
{
/// <summary>
/// Adds solving to CSudokuModel: every method reads and writes the inherited m_sudVec cells,
/// directly or through getVal, setVal, getState and setState, so one instance is one board that is
/// worked on in place.
/// </summary>
public class CSudokuSolver : CSudokuModel
   {
   #region publics

   // Maskvärden
   public const uint NULL = 82; // max index + 1;
   /// <summary>
   /// Returned by checkSecond and curInx2Check when no cell qualifies, and used as the "no column
   /// or row yet" marker in kollKolAndra and kollRaderAndra; it lies above every valid index 0..80,
   /// so it cannot be mistaken for a cell.
   /// </summary>
   public const uint ERR = 100; // Random värde som inte är lilka andra.
   /// <summary>
   /// Current backtracking depth, raised when a reccurFind level starts guessing and lowered on
   /// each return; find sets it to 0 before the search.
   /// </summary>
   public static int level = 0;
   /// <summary>
   /// Static and shared by all instances; find appends the checkSyntax message here after a failed
   /// ai run, so any earlier text stays in front of it.
   /// </summary>
   public static string ErrMsg = string.Empty;
   #endregion publics

   #region privats
   /// <summary>
   /// One bit per digit: digit k is 1 &lt;&lt; k, so N3 = 8 stands for 3 and bit 0 is never used. A
   /// cell mask is the OR of its still-possible digits, and all nine together give 1022, the value
   /// is123456789 tests for.
   /// </summary>
   private const uint N1 = 2;
   private const uint N2 = 4;
   private const uint N3 = 8;
   private const uint N4 = 16;
   private const uint N5 = 32;
   private const uint N6 = 64;
   private const uint N7 = 128;
   private const uint N8 = 256;
   private const uint N9 = 512;

   /// <summary>
   /// Each holds nine units, each unit being the nine cell indices it covers; they stay null until
   /// upstart runs, so any method that indexes them needs a constructor to have run first.
   /// </summary>
   private static uint[][] ROWS = null;
   private static uint[][] COLS = null;
   private static uint[][] BXES = null;
   // Här i sudokuSolver finns statiska klasser med metoder och data som är specifika för sudoku
   // Den används för att lösa upp en sudoku, berkna svårighetsgrad och till att skapa nya sudokun.

   private static readonly HashSet<uint> BITS = new HashSet<uint>();

   /// <summary>
   /// Cells are numbered 0..80 row by row, so row r holds 9r..9r+8 and column c holds c, c+9, ...,
   /// c+72; these tables spell that out for the nine rows and nine columns.
   /// </summary>
   private static uint[] R1C = new uint[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
   private static uint[] R2C = new uint[] { 9, 10, 11, 12, 13, 14, 15, 16, 17 };
   private static uint[] R3C = new uint[] { 18, 19, 20, 21, 22, 23, 24, 25, 26 };
   private static uint[] R4C = new uint[] { 27, 28, 29, 30, 31, 32, 33, 34, 35 };
   private static uint[] R5C = new uint[] { 36, 37, 38, 39, 40, 41, 42, 43, 44 };
   private static uint[] R6C = new uint[] { 45, 46, 47, 48, 49, 50, 51, 52, 53 };
   private static uint[] R7C = new uint[] { 54, 55, 56, 57, 58, 59, 60, 61, 62 };
   private static uint[] R8C = new uint[] { 63, 64, 65, 66, 67, 68, 69, 70, 71 };
   private static uint[] R9C = new uint[] { 72, 73, 74, 75, 76, 77, 78, 79, 80 };
   private static uint[] C1C = new uint[] { 0, 9, 18, 27, 36, 45, 54, 63, 72 };
   private static uint[] C2C = new uint[] { 1, 10, 19, 28, 37, 46, 55, 64, 73 };
   private static uint[] C3C = new uint[] { 2, 11, 20, 29, 38, 47, 56, 65, 74 };
   private static uint[] C4C = new uint[] { 3, 12, 21, 30, 39, 48, 57, 66, 75 };
   private static uint[] C5C = new uint[] { 4, 13, 22, 31, 40, 49, 58, 67, 76 };
   private static uint[] C6C = new uint[] { 5, 14, 23, 32, 41, 50, 59, 68, 77 };
   private static uint[] C7C = new uint[] { 6, 15, 24, 33, 42, 51, 60, 69, 78 };
   private static uint[] C8C = new uint[] { 7, 16, 25, 34, 43, 52, 61, 70, 79 };
   private static uint[] C9C = new uint[] { 8, 17, 26, 35, 44, 53, 62, 71, 80 };
   /// <summary>
   /// The nine 3x3 boxes, numbered left to right and then top to bottom; B5C, for example, is the
   /// centre box, covering zero-based rows 3-5 and columns 3-5.
   /// </summary>
   private static uint[] B1C = new uint[] { 0, 1, 2, 9, 10, 11, 18, 19, 20 };
   private static uint[] B2C = new uint[] { 3, 4, 5, 12, 13, 14, 21, 22, 23 };
   private static uint[] B3C = new uint[] { 6, 7, 8, 15, 16, 17, 24, 25, 26 };
   private static uint[] B4C = new uint[] { 27, 28, 29, 36, 37, 38, 45, 46, 47 };
   private static uint[] B5C = new uint[] { 30, 31, 32, 39, 40, 41, 48, 49, 50 };
   private static uint[] B6C = new uint[] { 33, 34, 35, 42, 43, 44, 51, 52, 53 };
   private static uint[] B7C = new uint[] { 54, 55, 56, 63, 64, 65, 72, 73, 74 };
   private static uint[] B8C = new uint[] { 57, 58, 59, 66, 67, 68, 75, 76, 77 };
   private static uint[] B9C = new uint[] { 60, 61, 62, 69, 70, 71, 78, 79, 80 };

   /// <summary>
   /// Scratch set for xWIngsR and xWIngsC that records which candidate bits have already been tried
   /// in the current outer pass; being static, it is shared by all instances.
   /// </summary>
   private static HashSet<uint> bits = new HashSet<uint>();

   #endregion privats

   #region publiks
   // Denna klass omsluter alla klasser som finns i modulerna sudokuModel.cs och sudokuSolver.cs

   public static CSudokuSolver theSolution;
   // Arean i vilken lösningen läggs. Eventuella tidigare lösningar skrivs över

   public static CSudokuSolver tmpSolution;
   // Ett area för att holla en temporär lösning. Den skrivs till theSolution om inte fler än 1 lösning hittas.


   public int the_solNb;
   // Antal lösningar som hittas.
   #endregion publiks


   #region sudokuSolver
   public CSudokuSolver makeBup()
      {
      // Full copy of this board, cells and states, made through the copy constructor; reccurFind
      // keeps one as the restore point before it tries its guesses.
      return new CSudokuSolver(this);
      }

   /// <summary>
   /// Splits a cell index into zero-based row and column, e.g. 40 gives row 4, column 4; for an
   /// index of 81 or more both stay -1.
   /// </summary>
   private static void xyCoord(uint _i, out int _r, out int _c)
      {
      _r = -1;
      _c = -1;
      if(_i >= 81)
         return;
      _c = (int)_i % 9;
      _r = (int)_i / 9;
      }

   /// <summary>
   /// Row table holding cell _ix, chosen by _ix / 9: cell 23 gives ROWS[2] = { 18 .. 26 }.
   /// </summary>
   private uint[] rowCoord(uint _ix)
      {
         return ROWS[_ix / 9];
      }

   /// <summary>
   /// Column table of cell _ix, chosen by _ix % 9: cell 23 gives 23 % 9 = 5, so COLS[5] = { 5, 14,
   /// ..., 77 }.
   /// </summary>
   private static uint[] colCoord(uint _ix)
      {
         return COLS[_ix % 9];
      }

   /// <summary>
   /// Lazily fills the static lookup data: the mask-to-digit map Rep2Val, the set BITS of nine
   /// single-bit masks, and the ROWS, COLS and BXES unit tables. Each part is built only while it
   /// is empty or null, so calling this from every constructor fills each part once and later calls
   /// leave it unchanged.
   /// </summary>
   private static void upstart()
      {
      // Maps each single-bit mask back to its digit, e.g. N7 = 128 to 7.
      if(Rep2Val.Count == 0)
         {
         Rep2Val.Add(N1, 1);
         Rep2Val.Add(N2, 2);
         Rep2Val.Add(N3, 3);
         Rep2Val.Add(N4, 4);
         Rep2Val.Add(N5, 5);
         Rep2Val.Add(N6, 6);
         Rep2Val.Add(N7, 7);
         Rep2Val.Add(N8, 8);
         Rep2Val.Add(N9, 9);
         }
      if(BITS.Count == 0)
         {
         BITS.Add(N1);
         BITS.Add(N2);
         BITS.Add(N3);
         BITS.Add(N4);
         BITS.Add(N5);
         BITS.Add(N6);
         BITS.Add(N7);
         BITS.Add(N8);
         BITS.Add(N9);
         }

      if(ROWS == null)
         {
         ROWS = new uint[][] 
         {
            R1C,
            R2C,
            R3C,
            R4C,
            R5C,
            R6C,
            R7C,
            R8C,
            R9C
         };
         }

      if(COLS == null)
         {
         COLS = new uint[][] 
         {
            C1C,
            C2C,
            C3C,
            C4C,
            C5C,
            C6C,
            C7C,
            C8C,
            C9C
         };
         }

      if(BXES == null)
         {
         BXES = new uint[][] 
         {
            B1C,
            B2C,
            B3C,
            B4C,
            B5C,
            B6C,
            B7C,
            B8C,
            B9C
         };
         }
      }
   #endregion sudokuSolver

      /// <summary>
      /// Starts with no solutions counted; the board itself comes from the CSudokuModel default
      /// constructor.
      /// </summary>
      public CSudokuSolver()
      {
      the_solNb = 0;
      upstart();
      }

   /// <summary>
   /// Copies the board of _oSud through the base constructor; find and reccurFind use this to take
   /// snapshots into theSolution and tmpSolution.
   /// </summary>
   public CSudokuSolver(CSudokuModel _oSud)
      : base(_oSud)
      {
      upstart();
      }

   /// <summary>
   /// With _fixOnly false this is a plain copy; with true, every cell whose state is not
   /// FSTAT.GIVEN is put back through setDefault in the copy, so only the given clues keep their
   /// values.
   /// </summary>
   public CSudokuSolver makeBup(bool _fixOnly)
      {
      CSudokuSolver bup = makeBup();
      if(_fixOnly == false)
         return bup;

      for(uint ix = 0; ix < 81; ix++)
         {
         if(getState(ix) == FSTAT.GIVEN)
            continue;
         bup.setDefault(ix);
         }
      return bup;
      }

   // Ger true om _v är = singel
   public static bool isSingle(uint _v)
      {
      // True only for a mask with exactly one digit bit, i.e. one of the nine values in BITS; 0,
      // bit 0 alone and any mix of two or more digits give false.
      return BITS.Contains(_v);
      }

   public uint[] listSVs(uint _r, uint _c)
      {
      return listSVs(idx(_r, _c));
      }


   /// <summary>
   /// Breaks the cell mask into its single-digit masks: 2 | 8 | 64 (digits 1, 3 and 6) gives an
   /// array holding 2, 8 and 64. The first pass counts the set bits to size the array, the second
   /// fills it in the same BITS order; bits outside the nine digit bits are ignored.
   /// </summary>
   public uint[] listSVs(uint _i)
      {
      // Listar alla möjliga värden för given position.
      uint v = getVal(_i);

      uint no = 0;
      foreach (uint bit in BITS)
         {
         if((v & bit) != 0)
            no++;
         }
      // A mask with no digit bits gives null rather than an empty array.
      if(no == 0)
         return null;

      var sv = new uint[no];

      no = 0;
      foreach (uint bit in BITS)
         {
         if((v & bit) != 0)
            sv[no++] = bit;
         }
      return sv;
      }

   /// <summary>
   /// True when no cell has left the FSTAT.NULL state, so a board holding only candidate masks
   /// still counts as empty.
   /// </summary>
   public bool isEmpty()
      {
      for(uint v = 0; v < 81; v++)
         {
         if(m_sudVec[v].C != FSTAT.NULL)
            return false;
         }
      return true;
      }

   /// <summary>
   /// Checks that the filled cells of one unit share no digit by ORing their masks into test:
   /// values 8 then 8 make 8 &amp; 8 != 0 and return false. Open cells are skipped, so a partly
   /// filled unit can pass.
   /// </summary>
   private bool checkUnik(uint[] _v)
      {
      uint v;

      uint test = 0;
      foreach (var _i in _v)
         {
         if(m_sudVec[_i].C != FSTAT.NULL)
            {
            v = m_sudVec[_i].V;
            if((v & test) != 0)
               return false;
            test |= v;
            }
         }
      return true;
      }

   /// <summary>
   /// Validates the filled cells and returns the first problem as text, or an empty string when
   /// none is found. Cell values are checked before units, because checkUnik's overlap test only
   /// means "same digit twice" when each filled mask holds one digit.
   /// </summary>
   public String checkSyntax()
      {
      int r, c;
      string msg;
      for(uint i = 0; i < 81; i++)
         {
         if((getState(i) != FSTAT.NULL) && !isSingle(getVal(i)))
            {
            xyCoord(i, out r, out c);
            // Row and column are shown 1-based, so index 10 is reported as (2,2).
            msg = string.Format("Wrong number in ({0},{1})", r + 1, c + 1);
            return msg;
            }
         }

      // Row i, column i and box i are checked together before moving to i + 1, so a clash in
      // column 1 is reported ahead of one in row 2.
      for(int i = 0; i < 9; i++)
         {
         if(checkUnik(ROWS[i]) == false)
            {
            msg = string.Format("Double value in row {0}", i + 1);
            return msg;
            }

         if(checkUnik(COLS[i]) == false)
            {
            msg = string.Format("Double value in col. {0}", i + 1);
            return msg;
            }

         if(checkUnik(BXES[i]) == false)
            {
            return string.Format("Double value in {0} 3x3 box", i + 1);
            }
         }
      return "";
      }

   /// <summary>
   /// Board status: EJKLAR while any cell is still open, ERROR if the board is full but some row,
   /// column or box lacks a digit, otherwise KLAR.
   /// </summary>
   public SSTAT Klar
      {
      get
         {
         for(uint v = 0; v < 81; v++)
            {
            if(m_sudVec[v].C == FSTAT.NULL)
               {
               return SSTAT.EJKLAR;
               }
            }


         for(int i = 0; i < 9; i++)
            {
            if(is123456789(ROWS[i]) == false)
               {
               return SSTAT.ERROR;
               }

            if(is123456789(COLS[i]) == false)
               {
               return SSTAT.ERROR;
               }

            if(is123456789(BXES[i]) == false)
               {
               return SSTAT.ERROR;
               }
            }
         return SSTAT.KLAR;
         }
      }

   /// <summary>
   /// ORs the masks of all nine cells, open or filled, and compares the result with 1022, the nine
   /// digit bits together; a unit where no cell holds some digit fails.
   /// </summary>
   private bool is123456789(uint[] v)
      {
      var kol = v;
      uint test = 0;


      foreach (var _i in kol)
         {
         test |= m_sudVec[_i].V;
         }

      return test == (N1 | N2 | N3 | N4 | N5 | N6 | N7 | N8 | N9);
      }

   /// <summary>
   /// Hidden single for digit _val in one unit. i counts open cells allowing the digit and occ
   /// counts all cells whose mask has it. A filled cell holding the digit, or a second open
   /// candidate, ends the search with EJKLAR. With exactly one open candidate, that cell is set to
   /// _val and marked CALC, giving KLAR; if no cell has the digit at all, the unit is contradictory
   /// and ERROR is returned.
   /// </summary>
   private SSTAT finnsBaraEn(uint[] _vec, uint _val)
      {
      int i = 0;
      int occ = 0;
      uint ix = NULL;
      foreach (var _i in _vec)
         {
         if((m_sudVec[_i].V & _val) != 0)
            {
            if(m_sudVec[_i].C == FSTAT.NULL)
               {
               i++;
               ix = _i;
               }
            occ++;
            // occ > i happens only when a filled cell has the bit, i.e. the digit is already
            // placed in this unit.
            if((occ > i) || (i > 1))
               return SSTAT.EJKLAR;
            }
         }
      if(i == 1)
         {
         setVal(ix, _val);
         setState(ix, FSTAT.CALC);
         return SSTAT.KLAR;
         }
      if(occ == 0)
         return SSTAT.ERROR;
      return SSTAT.EJKLAR;
      }


   /// <summary>
   /// Returns the one open cell in _vec, apart from _noCheck, whose mask contains all bits of _val;
   /// ERR comes back when there is none or more than one. The X-wing searches use it to find
   /// rectangle corners.
   /// </summary>
   private uint checkSecond(uint[] _vec, uint _val, uint _noCheck)
      {
      int i = 0;
      uint v = NULL;
      foreach (var _i in _vec)
         {
         if(_i != _noCheck && // Not the found v
         m_sudVec[_i].C == FSTAT.NULL && // Not a given value
         (m_sudVec[_i].V & _val) == _val)
            {
            i++;
            v = _i;
            if(i > 1)
               return ERR;
            }
         }
      if(i == 1)
         return v;
      return ERR;
      }

   /// <summary>
   /// Runs the deduction steps on this board in place. Each pass checks Klar, calls selfMaskVec on
   /// every row, column and box, then tries cell singles, naked pairs, hidden pairs, hidden
   /// triples, hidden singles, box-line and block-block eliminations, and X-wings, in that order.
   /// As soon as one step changes the board, its Statis counter is raised and the pass starts over
   /// from the top. The loop ends when a full pass changes nothing or a step reports a
   /// contradiction.
   /// </summary>
   public SSTAT ai()
      {
      while (true)
         {
         Statis.loop++;
         // Only ERROR returns at once; EJKLAR and KLAR both let the pass go on.
         SSTAT klar = Klar;
         if(klar == SSTAT.ERROR)
            return klar;

         for(int i = 0; i < 9; i++)
            {
            selfMaskVec(ROWS[i]);
            selfMaskVec(COLS[i]);
            selfMaskVec(BXES[i]);
            }

         klar = hittaSinglar();
         if(klar == SSTAT.ERROR)
            return klar;

         // New cell singles send the pass back to the top without raising any Statis counter.
         if(klar == SSTAT.KLAR)
            continue;

         klar = nakedPair();
         if(klar == SSTAT.KLAR)
            {
            Statis.nakedPair++;
            continue;
            }

         klar = kollaPar();
         if(klar == SSTAT.KLAR)
            {
            Statis.kollaPar++;
            continue;
            }

         klar = kollaTrio();
         if(klar == SSTAT.KLAR)
            {
            Statis.kollaTrio++;
            continue;
            }

         // Hidden singles: for each digit bit, rows, columns and boxes are tried in turn, and the
         // first placement ends both loops through hittad; these placements are counted in
         // Statis.hittaSinglar.
         bool hittad = false;
         foreach (var _ix in BITS)
            {
            // Loop until there is no single left. Then check rows andh cols with one vacant value
            for(int i = 0; i < 9; i++)
               {
               klar = finnsBaraEn(ROWS[i], _ix);
               if(klar == SSTAT.KLAR)
                  {
                  Statis.hittaSinglar++;
                  hittad = true;
                  break;
                  }

               if(klar == SSTAT.ERROR)
                  {
                  return klar;
                  }

               klar = finnsBaraEn(COLS[i], _ix);
               if(klar == SSTAT.KLAR)
                  {
                  Statis.hittaSinglar++;
                  hittad = true;
                  break;
                  }

               if(klar == SSTAT.ERROR)
                  {
                  return klar;
                  }

               klar = finnsBaraEn(BXES[i], _ix);
               if(klar == SSTAT.KLAR)
                  {
                  Statis.hittaSinglar++;
                  hittad = true;
                  break;
                  }
               if(klar == SSTAT.ERROR)
                  {
                  return klar;
                  }
               }
            if(hittad)
               break;
            }
         if(hittad)
            continue;

         if(kollRaderAndra())
            {
            Statis.singleInRCB++;
            continue;
            }

         if(kollKolAndra())
            {
            Statis.singleInRCB++;
            continue;
            }

         if(block_block_r())
            {
            Statis.block_block++;
            continue;
            }

         if(block_block_c())
            {
            Statis.block_block++;
            continue;
            }

         // Note xWingx
         if(xWIngsR() == SSTAT.KLAR)
            {
            Statis.xWings++;
            continue;
            }

         if(xWIngsC() == SSTAT.KLAR)
            {
            Statis.xWings++;
            continue;
            }

         // Reached only when every step in this pass reported no change.
         break;
         }

      // Final status: KLAR for a full consistent board, EJKLAR when deductions ran out with cells
      // still open, ERROR for a full but inconsistent board.
      return Klar;
      }

   /// <summary>
   /// Hides the base copy so that a CSudokuSolver snapshot can be copied back over this board;
   /// reccurFind uses it to undo a failed guess.
   /// </summary>
   public new void copy(CSudokuSolver _m)
      {
      base.CopyFrom(_m);
      }

   public new void copyGiven(CSudokuSolver _m)
      {
      base.copyGiven(_m);
      }


   // Nedan metoder hör hemma i en solver klass ...............

   private SSTAT nakedPair()
      {
      // Tries all 36 digit pairs (n1 below n2, both from 2 to 512) on every row, column and box,
      // returning KLAR at the first unit where findNakedPairVec removed something; otherwise the
      // last EJKLAR is returned.
      SSTAT tmp = SSTAT.EJKLAR;
      for(uint n1 = 2; n1 <= 256; n1 <<= 1)
         {
         for(uint n2 = (n1 << 1); n2 <= 512; n2 <<= 1)
            {
            for(int i = 0; i < 9; i++)
               {
               tmp = findNakedPairVec(n1, n2, ROWS[i]);
               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }

               tmp = findNakedPairVec(n1, n2, COLS[i]);

               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }

               tmp = findNakedPairVec(n1, n2, BXES[i]);

               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }
               }
            }
         }
      return tmp;
      }

   /// <summary>
   /// ANDs mask m into every cell of _vec except _ni1 and _ni2, filled cells included, and reports
   /// whether any mask changed. The X-wing searches pass ~bit, so only that digit is dropped: 2 |
   /// 16 | 64 with m = ~16 becomes 2 | 64.
   /// </summary>
   private bool mask2(uint[] _vec, uint m, uint _ni1, uint _ni2)
      {
      uint v;
      uint t;
      bool ret = false;

      foreach (var _i in _vec)
         {
         if(_i == _ni1 || _i == _ni2)
            continue;

         v = m_sudVec[_i].V;
         t = v & m;
         if(v != t)
            {
            ret = true;
            setVal(_i, t);
            }
         }
      return ret;
      }

   // Finna x... ingar
   private SSTAT xWIngsR()
      {
      // Row-based X-wing, taking idx as (row, column), which the hundra / 9 test relies on: ix1 =
      // idx(_cx, _rx) is row _cx, column _rx. For each open ix1 and each of its candidate bits,
      // ix2 must be the only open cell further down that column with the bit, tio the only other
      // open cell in ix2's row with it and lying after ix2, and hundra the only other open cell in
      // tio's column with it, sitting in row _cx. These four cells form a rectangle, and the bit
      // is removed from the rest of both rows.
      SSTAT ss = SSTAT.EJKLAR;
      uint ix1;
      for(uint _rx = 0; _rx < 8;_rx++)
      {
         // Cleared once per _rx, so within one column a bit is tried only from the first open
         // cell, in row order, that holds it.
         bits.Clear();

         for(uint _cx = 0; _cx < 8; _cx++)
         {
            ix1 = idx(_cx, _rx);
            if(getState(ix1) != FSTAT.NULL)
               continue;

            var sv = listSVs(ix1);

            foreach (var _iSv in sv)
            {
               if(bits.Contains(_iSv))
                  continue;
               else
                  bits.Add(_iSv);

               // Count the occurrences of _iSv
               int occ = 0;
               uint ix2 = ERR;
               // Counts open cells below ix1 in the same column whose mask holds the bit; the loop
               // stops at the second, and ix2 keeps the first.
               for(uint _cx2 = _cx + 1; _cx2 < 9; _cx2++)
               {
                  uint ix3 = idx(_cx2, _rx);
                  if(getState(ix3) != FSTAT.NULL)
                     continue;
                  if((getVal(ix3) & _iSv) != _iSv)
                     continue;

                  occ ++;
                  if(occ > 1)
                     break;

                  ix2 = ix3;
               }

               if(occ != 1)
                  continue;

               // ix2 and tio form the second row of the rectangle; ERR means that row has no
               // single partner.
               uint tio = checkSecond(rowCoord(ix2), _iSv, ix2);
               if(tio == ERR)
                  continue;

               // tio must lie after ix2 in that row.
               if(tio <= ix2)
                  continue;

               uint hundra = checkSecond(colCoord(tio), _iSv, tio);
               // hundra must be in row _cx, since index / 9 is the row. A missing partner yields
               // ERR = 100, and 100 / 9 = 11 never matches _cx, so that case is rejected here as
               // well.
               if(hundra / 9 != _cx)
                  continue;

               // The bit is removed from row _cx apart from ix1 and hundra, and from ix2's row
               // apart from ix2 and tio; any change makes the result KLAR.
               if(mask2(rowCoord(ix1), ~_iSv, ix1, hundra) == true)
                  ss = SSTAT.KLAR;

               if(mask2(rowCoord(ix2), ~_iSv, ix2, tio) == true)
                  ss = SSTAT.KLAR;
               }

            }
         }

      return ss;
      }

   private SSTAT xWIngsC()
      {
      // Column-based twin of xWIngsR: ix1 = idx(_rx, _cx) is row _rx, column _cx, ix2 is the only
      // later open cell in that row with the bit, tio the only other open cell in ix2's column,
      // and hundra the only other open cell in tio's row, which must sit in column _cx. The bit is
      // then removed from the rest of both columns.
      SSTAT ss = SSTAT.EJKLAR;
      uint ix1;
      for(uint _rx = 0; _rx < 8;_rx++)
      {
         bits.Clear();

         for(uint _cx = 0; _cx < 8; _cx++)
         {
            ix1 = idx(_rx, _cx);
            if(getState(ix1) != FSTAT.NULL)
               continue;

            var sv = listSVs(ix1);

            foreach (var _iSv in sv)
            {
               if(bits.Contains(_iSv))
                  continue;
               else
                  bits.Add(_iSv);

               // Count the occurrences of _iSv and find the index
               int occ = 0;
               uint ix2 = ERR;
               for(uint _cx2 = _cx + 1; _cx2 < 9; _cx2++)
               {
                  uint ix3 = idx(_rx, _cx2);
                  if(getState(ix3) != FSTAT.NULL)
                     continue;
                  if((getVal(ix3) & _iSv) != _iSv)
                     continue;

                  occ ++;
                  if(occ > 1)
                     break;

                  ix2 = ix3;
               }

               if(occ != 1)
                  continue;

               uint tio = checkSecond(colCoord(ix2), _iSv, ix2);
               if(tio == ERR)
                  continue;

               if(tio <= ix2)
                  continue;

               uint hundra = checkSecond(rowCoord(tio), _iSv, tio);
               // ERR is tested directly here because 100 % 9 = 1 would match _cx = 1 in the column
               // test below.
               if(hundra == ERR)
                  continue;

               if(hundra % 9 != _cx)
                  continue;

               if(mask2(colCoord(ix1), ~_iSv, ix1, hundra) == true)
                  ss = SSTAT.KLAR;
               if(mask2(colCoord(ix2), ~_iSv, ix2, tio) == true)
                  ss = SSTAT.KLAR;
               }

            }
         }

      return ss;
      }

   private SSTAT kollaPar()
      {
      // Hidden pairs: the same 36 digit pairs as nakedPair, tried on every unit through
      // hittaParVec and stopping at the first change.
      SSTAT tmp = SSTAT.EJKLAR;
      for(uint n1 = 2; n1 <= 256; n1 <<= 1)
         {
         for(uint n2 = (n1 << 1); n2 <= 512; n2 <<= 1)
            {
            for(int i = 0; i < 9; i++)
               {
               tmp = hittaParVec(n1, n2, ROWS[i]);
               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }

               tmp = hittaParVec(n1, n2, COLS[i]);

               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }

               tmp = hittaParVec(n1, n2, BXES[i]);

               if(tmp == SSTAT.KLAR)
                  {
                  return tmp;
                  }
               }
            }
         }
      return tmp;
      }

   private SSTAT kollaTrio()
      {
      SSTAT tmp = SSTAT.EJKLAR;
      // Hidden triples over all 84 ascending digit triples; the upper bounds 128, 256 and 512
      // leave room for n2 and n3 above n1.
      for(uint n1 = 2; n1 <= 128; n1 <<= 1)
         {
         for(uint n2 = (n1 << 1); n2 <= 256; n2 <<= 1)
            {
            for(uint n3 = (n2 << 1); n3 <= 512; n3 <<= 1)
               {
               for(int i = 0; i < 9; i++)
                  {
                  tmp = hittaTrioVec(n1, n2, n3, ROWS[i]);
                  if(tmp == SSTAT.KLAR)
                     {
                     return tmp;
                     }

                  tmp = hittaTrioVec(n1, n2, n3, COLS[i]);

                  if(tmp == SSTAT.KLAR)
                     {
                     return tmp;
                     }

                  tmp = hittaTrioVec(n1, n2, n3, BXES[i]);

                  if(tmp == SSTAT.KLAR)
                     {
                     return tmp;
                     }
                  }
               }
            }
         }
      return tmp;
      }

   /// <summary>
   /// Naked pair in one unit: counts open cells whose mask is exactly u1 | u2. With exactly two
   /// such cells, those two digits must sit there, so they are cleared from every other open cell
   /// of the unit; a third match returns EJKLAR at once. Example: two cells with 2 | 32 (digits 1
   /// and 5) turn a third cell 2 | 8 | 32 into 8. KLAR means at least one mask shrank.
   /// </summary>
   private SSTAT findNakedPairVec(uint u1, uint u2, uint[] _v)
      {
      uint v;
      uint t;
      SSTAT tmp = SSTAT.EJKLAR;
      uint i1 = NULL;
      uint i2 = NULL;
      int c = 0;
      uint k = u1 | u2;
      uint m = ~k;
      foreach (var _i in _v)
         {
         if(m_sudVec[_i].C != FSTAT.NULL) continue;
         if(m_sudVec[_i].V != k) continue;
         c++;
         if(c > 2) return SSTAT.EJKLAR;
         if(i1 == NULL)
            {
            i1 = _i;
            continue;
            }
         i2 = _i;
         }

      if(c == 2)
         {
         foreach (var _i in _v)
            {
            if(m_sudVec[_i].C != FSTAT.NULL) continue;
            if(_i == i1 || _i == i2) continue;

            v = m_sudVec[_i].V;
            t = v & m;
            if(v != t)
               {
               setVal(_i, t);
               tmp = SSTAT.KLAR;
               }
            }
         }
      return tmp;
      }

   /// <summary>
   /// Hidden pair in one unit: digits u1 and u2 must appear together in exactly two open cells and
   /// in no other open cell, and those two cells are then cut down to u1 | u2. Example: if 16 and
   /// 128 occur only in cells 2 | 16 | 128 and 16 | 32 | 128, both become 144. KLAR only when a
   /// mask actually changed.
   /// </summary>
   private SSTAT hittaParVec(uint u1, uint u2, uint[] _v)
      {
      SSTAT tmp = SSTAT.EJKLAR;
      uint i1 = NULL;
      uint i2 = NULL;
      int c1 = 0;
      int c2 = 0;

      foreach (var _i in _v)
         {
         uint v = m_sudVec[_i].V;

         // A filled cell equal to u1 or u2 means that digit is already placed, so no pair can
         // exist in this unit.
         if(m_sudVec[_i].C != FSTAT.NULL)
            {
            if(v == u1 || v == u2)
               return SSTAT.EJKLAR;
            continue;
            }

         uint v1 = v & u1;
         uint v2 = v & u2;
         if(v1 != 0)
            c1++;
         if(v2 != 0)
            c2++;

         // (c1 = 0 och c2 = 0) och (c1 = 1 har xor c2 = 1) och nothing = != 0;
         if(c1 > 2) return SSTAT.EJKLAR;
         // Checked after every cell, so each open cell must hold both digits or neither; a cell
         // with just one of them ends the search, and c1 > 2 rejects a third cell with both.
         if(c1 != c2) return SSTAT.EJKLAR;
         if(v1 != 0)
            {
            if(c1 == 1) i1 = _i;
            if(c1 == 2) i2 = _i;
            }
         }

      // c2 == 2 here implies c1 == 2, so i1 and i2 have both been set.
      if(c2 == 2)
         {
         uint tillat = u1 | u2;
         if(tillat != m_sudVec[i1].V)
            {
            setVal(i1, tillat);
            tmp = SSTAT.KLAR;
            }
         if(tillat != m_sudVec[i2].V)
            {
            setVal(i2, tillat);
            tmp = SSTAT.KLAR;
            }
         }
      return tmp;
      }

   /// <summary>
   /// Hidden triple in one unit: every open cell must contain all three digits or none of them,
   /// exactly three cells must contain them, and a filled cell holding one of the digits ends the
   /// search. Those three cells are then reduced to _u1 | _u2 | _u3, with KLAR only if a mask
   /// changed.
   /// </summary>
   private SSTAT hittaTrioVec(uint _u1, uint _u2, uint _u3, uint[] _vec)
      {
      SSTAT ss = SSTAT.EJKLAR;

      uint i1 = NULL;
      uint i2 = NULL;
      uint i3 = NULL;

      int c1 = 0;
      int c2 = 0;
      int c3 = 0;

      foreach (var _i in _vec)
         {
         uint v = m_sudVec[_i].V;

         if(m_sudVec[_i].C != FSTAT.NULL)
            {
            if(v == _u1 || v == _u2 || v == _u3)
               return SSTAT.EJKLAR;
            continue;
            }

         uint v1 = v & _u1;
         uint v2 = v & _u2;
         uint v3 = v & _u3;
         if(v1 != 0)
            c1++;
         if(v2 != 0)
            c2++;
         if(v3 != 0)
            c3++;

         if(c1 > 3) return SSTAT.EJKLAR;
         // Equal counts after each cell force every open cell to hold all three bits or none.
         if(c2 != c1) return SSTAT.EJKLAR;
         if(c3 != c1) return SSTAT.EJKLAR;
         if(v1 != 0)
            {
            if(c1 == 1) i1 = _i;
            if(c1 == 2) i2 = _i;
            if(c1 == 3) i3 = _i;
            }
         }

      if(c1 == 3)
         {
         uint tillat = _u1 | _u2 | _u3;
         uint v = m_sudVec[i1].V;
         if(tillat != v)
            {
            setVal(i1, tillat);
            ss = SSTAT.KLAR;
            }
         v = m_sudVec[i2].V;
         if(tillat != v)
            {
            setVal(i2, tillat);
            ss = SSTAT.KLAR;
            }
         v = m_sudVec[i3].V;
         if(tillat != v)
            {
            setVal(i3, tillat);
            ss = SSTAT.KLAR;
            }
         }
      return ss;
      }

   /// <summary>
   /// Scans all 81 cells: a mask of 0 means a cell with no possible digit and returns ERROR at
   /// once, even if cells were marked earlier in the scan. An open cell whose mask is a single
   /// digit is marked CALC; its mask already is the value, so no setVal is needed. KLAR if at least
   /// one cell was fixed.
   /// </summary>
   private SSTAT hittaSinglar()
      {
      SSTAT ss = SSTAT.EJKLAR;
      for(uint i = 0; i < 81; i++)
         {
         uint v = m_sudVec[i].V;
         if(v == 0)
            return SSTAT.ERROR;

         if((m_sudVec[i].C == FSTAT.NULL) && (isSingle(v)))
            {
            setState(i, FSTAT.CALC);
            ss = SSTAT.KLAR;
            }
         }
      return ss;
      }
   // VT:  0 0 0 0 0 1 1 0 1
   // AND: 0 0 0 0 0 0 0 0 1
   // Zero 0 0 0 0 0 1 1 0 0
   // Två masker behövs en för raden och en för kolonnen.
   // Dessutom måste villkoren uppfyllas i raden/koln osv.

   public bool kollKolAndra()
      {
      // Box-to-column elimination, reading getVal and idx as (row, column). For each digit and
      // each stack of three columns starting at rx, it takes one box at a time (rows 0-2, 3-5,
      // 6-8) and notes which of the three columns have the bit in any cell of the box, filled
      // cells included. If exactly one column does, the digit in that box must lie in that column,
      // so the bit is removed from that column in the other two boxes of the stack.
      bool ok = false;
      foreach (var _bit in BITS)
         {
         for(uint rx = 0; rx < 7; rx += 3)
            {
            uint aStolpe = ERR;
            bool dubbel = false;
            // Vänster stack

            for(uint i = 0; i < 3; i++)
               {
               if((getVal(i, rx) & _bit) != 0)
                  {
                  aStolpe = rx;
                  break;
                  }
               }

            // Each later column sets dubbel when an earlier column already had the bit, so aStolpe
            // survives only when exactly one column does.
            for(uint i = 0; i < 3; i++)
               {
               if((getVal(i, rx + 1) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 1;
                  break;
                  }
               }

            for(uint i = 0; i < 3; i++)
               {
               if((getVal(i, rx + 2) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 2;
                  break;
                  }
               }

            if(!dubbel && aStolpe != ERR)
               {
               // The six cells from row 3 to row 8 of column aStolpe, stepping 9 through the index
               // grid.
               ok |= maskaVec(NULL, makeIxs(idx(3, aStolpe), idx(8, aStolpe), 9, 6), ~_bit);
               }

            // Mitten stack

            aStolpe = ERR;
            dubbel = false;

            for(uint i = 3; i < 6; i++)
               {
               if((getVal(i, rx) & _bit) != 0)
                  {
                  aStolpe = rx;
                  break;
                  }
               }

            for(uint i = 3; i < 6; i++)
               {
               if((getVal(i, rx + 1) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 1;
                  break;
                  }
               }

            for(uint i = 3; i < 6; i++)
               {
               if((getVal(i, rx + 2) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 2;
                  break;
                  }
               }

            if(!dubbel && aStolpe != ERR)
               {
               // For the middle box, the cells above (rows 0-2) and below (rows 6-8) are masked as
               // two runs of three.
               ok |= maskaVec(NULL, makeIxs(idx(0, aStolpe), idx(2, aStolpe), 9, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(6, aStolpe), idx(8, aStolpe), 9, 3), ~_bit);
               }

            // Högra stack

            aStolpe = ERR;
            dubbel = false;

            for(uint i = 6; i < 9; i++)
               {
               if((getVal(i, rx) & _bit) != 0)
                  {
                  aStolpe = rx;
                  break;
                  }
               }

            for(uint i = 6; i < 9; i++)
               {
               if((getVal(i, rx + 1) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 1;
                  break;
                  }
               }

            for(uint i = 6; i < 9; i++)
               {
               if((getVal(i, rx + 2) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = rx + 2;
                  break;
                  }
               }

            if(!dubbel && aStolpe != ERR)
               {
               ok |= maskaVec(NULL, makeIxs(idx(0, aStolpe), idx(5, aStolpe), 9, 6), ~_bit);
               }
            }
         }
      return ok;
      }


   /// <summary>
   /// rc1 and rc2 give offsets from a row or column to the other two in its band of three: x % 3 =
   /// 0 gives +1 and +2, 1 gives -1 and +1, 2 gives -2 and -1. For row 4 (4 % 3 = 1) that yields
   /// rows 3 and 5.
   /// </summary>
   private static int rc1(uint x)
      {
      if(x == 0) return 1;
      if(x == 1) return -1;
      return -2;
      }

   /// <summary>
   /// Second offset of the pair described at rc1; it is always larger than rc1's, so the start line
   /// lies before the stop line.
   /// </summary>
   private static int rc2(uint x)
      {
      if(x == 0) return 2;
      if(x == 1) return 1;
      return -1;
      }

   /// <summary>
   /// Block-block for rows: for each digit and row rx, the masks of two of the row's boxes (six
   /// cells) are ORed. If the digit is absent from both, it can only go in the row's third box, so
   /// it is removed from that box's three cells in each of the other two rows of the band, rStt and
   /// rSto. The first matching case continues to the next row, so at most one box is masked per
   /// row.
   /// </summary>
   private bool block_block_r()
      {
      bool ok = false;
      foreach (var _bit in BITS)
         {
         for(uint rx = 0; rx < 9; rx++)
            {
            uint rStt = (uint)(rc1(rx % 3) + rx);
            uint rSto = (uint)(rc2(rx % 3) + rx);
            uint ixR = idx(rx, 0);
            // ixR + k walks along row rx, so this ORs columns 0-5; the bit missing there leaves
            // only columns 6-8.
            uint aVC = (m_sudVec[ixR + 0].V |
                        m_sudVec[ixR + 1].V |
                        m_sudVec[ixR + 2].V |

                        m_sudVec[ixR + 3].V |
                        m_sudVec[ixR + 4].V |
                        m_sudVec[ixR + 5].V);

            if((aVC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(rStt, 6),
                                            idx(rStt, 8), 1, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(rSto, 6),
                                            idx(rSto, 8), 1, 3), ~_bit);
               continue;
               }
            aVC = (m_sudVec[ixR + 0].V |
                   m_sudVec[ixR + 1].V |
                   m_sudVec[ixR + 2].V |

                   m_sudVec[ixR + 6].V |
                   m_sudVec[ixR + 7].V |
                   m_sudVec[ixR + 8].V);

            if((aVC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(rStt, 3),
                                            idx(rStt, 5), 1, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(rSto, 3),
                                            idx(rSto, 5), 1, 3), ~_bit);
               continue;
               }
            aVC = (m_sudVec[ixR + 3].V |
                   m_sudVec[ixR + 4].V |
                   m_sudVec[ixR + 5].V |

                   m_sudVec[ixR + 6].V |
                   m_sudVec[ixR + 7].V |
                   m_sudVec[ixR + 8].V);

            if((aVC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(rStt, 0),
                                            idx(rStt, 2), 1, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(rSto, 0),
                                            idx(rSto, 2), 1, 3), ~_bit);
               }
            }
         }
      return ok;
      }

   /// <summary>
   /// Column version of block_block_r: ixC steps by 9 down column cc, so ixC + 27 is row 3 and ixC
   /// + 72 row 8. When the digit is missing from two of the column's boxes, it is removed from the
   /// third box's cells in the other two columns of the stack, cStt and cSto.
   /// </summary>
   private bool block_block_c()
      {
      bool ok = false;
      foreach (var _bit in BITS)
         {
         for(uint cc = 0; cc < 9; cc++)
            {
            uint cStt = (uint)(rc1(cc % 3) + cc);
            uint cSto = (uint)(rc2(cc % 3) + cc);

            uint ixC = idx(0, cc);

            uint aHC = (m_sudVec[ixC].V | m_sudVec[ixC + 9].V | m_sudVec[ixC + 18].V |
                        m_sudVec[ixC + 27].V | m_sudVec[ixC + 36].V | m_sudVec[ixC + 45].V);

            if((aHC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(6, cStt), idx(8, cStt), 9, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(6, cSto), idx(8, cSto), 9, 3), ~_bit);
               continue;
               }
            aHC = (m_sudVec[ixC].V | m_sudVec[ixC + 9].V | m_sudVec[ixC + 18].V |
                   m_sudVec[ixC + 54].V | m_sudVec[ixC + 63].V | m_sudVec[ixC + 72].V);

            if((aHC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(3, cStt), idx(5, cStt), 9, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(3, cSto), idx(5, cSto), 9, 3), ~_bit);
               continue;
               }
            aHC = (m_sudVec[ixC + 27].V | m_sudVec[ixC + 36].V | m_sudVec[ixC + 45].V |
                   m_sudVec[ixC + 54].V | m_sudVec[ixC + 63].V | m_sudVec[ixC + 72].V);

            if((aHC & _bit) == 0)
               {
               ok |= maskaVec(NULL, makeIxs(idx(0, cStt), idx(2, cStt), 9, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(0, cSto), idx(2, cSto), 9, 3), ~_bit);
               continue;
               }
            }
         }
      return ok;
      }

   /// <summary>
   /// Box-to-row elimination, the row counterpart of kollKolAndra: cx runs over row bands 0, 3 and
   /// 6, and for each box in the band the code checks whether the digit occurs in exactly one of
   /// its three rows. If so, the bit is removed from that row outside the box, with makeIxs
   /// stepping 1 along the row.
   /// </summary>
   private bool kollRaderAndra()
      {
      bool ok = false;
      foreach (var _bit in BITS)
         {
         for(uint cx = 0; cx < 7; cx += 3)
            {

            uint aStolpe = ERR;
            bool dubbel = false;
            // Yxa
            for(uint i = 0; i < 3; i++)
               {
               if((getVal(cx, i) & _bit) != 0)
                  {
                  aStolpe = cx;
                  break;
                  }
               }

            for(uint i = 0; i < 3; i++)
               {
               if((getVal(cx + 1, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = cx + 1;
                  break;
                  }
               }

            for(uint i = 0; i < 3; i++)
               {
               if((getVal(cx + 2, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }
                  aStolpe = cx + 2;
                  break;
                  }
               }

            if(!dubbel && aStolpe != ERR)
               {
               ok |= maskaVec(NULL, makeIxs(idx(aStolpe, 3), idx(aStolpe, 8), 1, 6), ~_bit);
               }
            // Yyy
            aStolpe = ERR;
            dubbel = false;
            for(uint i = 3; i < 6; i++)
               {
               if((getVal(cx, i) & _bit) != 0)
                  {
                  aStolpe = cx;
                  break;
                  }
               }

            for(uint i = 3; i < 6; i++)
               {
               if((getVal(cx + 1, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = cx + 1;
                  break;
                  }
               }

            for(uint i = 3; i < 6; i++)
               {
               if((getVal(cx + 2, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = cx + 2;
                  break;
                  }
               }

            if(!dubbel && aStolpe != ERR)
               {
               ok |= maskaVec(NULL, makeIxs(idx(aStolpe, 0), idx(aStolpe, 2), 1, 3), ~_bit);
               ok |= maskaVec(NULL, makeIxs(idx(aStolpe, 6), idx(aStolpe, 8), 1, 3), ~_bit);
               }

            aStolpe = ERR;
            dubbel = false;
            for(uint i = 6; i < 9; i++)
               {
               if((getVal(cx, i) & _bit) != 0)
                  {
                  aStolpe = cx;
                  break;
                  }
               }

            for(uint i = 6; i < 9; i++)
               {
               if((getVal(cx + 1, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = cx + 1;
                  break;
                  }
               }

            for(uint i = 6; i < 9; i++)
               {
               if((getVal(cx + 2, i) & _bit) != 0)
                  {
                  if(aStolpe != ERR)
                     {
                     dubbel = true;
                     break;
                     }

                  aStolpe = cx + 2;
                  break;
                  }
               }

            // Same test as for the first two boxes, written as an early continue; for the right
            // box the rest of the row is columns 0-5.
            if(dubbel || aStolpe == ERR)
               continue;

            ok |= maskaVec(NULL, makeIxs(idx(aStolpe, 0), idx(aStolpe, 5), 1, 6), ~_bit);
            }
         }
      return ok;
      }

   /// <summary>
   /// Digit text for a cell, or a single space when getScrVal yields 0.
   /// </summary>
   public string toStr(uint _r, uint _c)
      {
      uint v = getScrVal(_r, _c);
      if(v == 0)
         return " ";
      return string.Format("{0}", v);
      }

   /// <summary>
   /// With _gus true any filled cell is shown, with false only FSTAT.GIVEN cells; hidden or open
   /// cells give a space, others the first character of the digit.
   /// </summary>
   public char toChar(uint r, uint k, bool _gus)
      {
      uint v;

      if(_gus == true)
         {
         if(getState(r, k) == FSTAT.NULL)
            return ' ';
         }
      else
         {
         if(getState(r, k) != FSTAT.GIVEN)
            return ' ';
         }
      v = getScrVal(r, k);
      return string.Format("{0}", v)[0];
      }

   /// <summary>
   /// Turns the cell's mask into its digit through cnvRep2Val.
   /// </summary>
   public uint getScrVal(uint _r, uint _c)
      {
      return cnvRep2Val(getVal(_r, _c));
      }

   /// <summary>
   /// Builds nb indices from s to e in steps of d, and nb must equal the number of steps:
   /// makeIxs(3, 8, 1, 6) gives 3..8 and makeIxs(27, 72, 9, 6) gives 27, 36, 45, 54, 63, 72; a
   /// range with more steps than nb would run past the array.
   /// </summary>
   private uint[] makeIxs(uint s, uint e, uint d, int nb)
      {
      uint[] r = new uint[nb];
      int i = 0;
      for(uint j = s; j <= e; j += d)
         {
         r[i++] = j;
         }
      return r;
      }

   /// <summary>
   /// First open cell at or after _st, or ERR when every remaining cell is filled; reccurFind uses
   /// it to pick the cell to guess.
   /// </summary>
   public uint curInx2Check(uint _st)
      {
      for(uint _i = _st; _i < 81; _i++)
         {
         if(getState(_i) == FSTAT.NULL)
            return _i;
         }
      return ERR;
      }

   /// <summary>
   /// Solves this board in place and reports the outcome. Statis is reset and ai runs first; an
   /// ERROR yields ERROR with ErrMsg extended. If ai finishes the board, one solution is recorded
   /// and _diff scored. Otherwise, with nb at least 17, the backtracking search runs: no solutions
   /// give SSTAT.NULL, one gives KLAR with theSolution replaced by the found board and _diff
   /// scored, and two give MANGASVAR.
   /// </summary>
   public SSTAT find(string _fileName, out int _diff, out int nb)
      {
      _diff = 0;
      Statis.del();
      SSTAT rs;

      the_solNb = 0;

      // Statis.number and nb both get the count from number(), taken before reset() runs.
      Statis.number = number();

      nb = Statis.number;
      reset();

      rs = ai();
      if(rs == SSTAT.ERROR)
         {
         // checkSyntax can find nothing when the contradiction came from deduction rather than
         // from clashing filled cells, hence the fallback text.
         ErrMsg += checkSyntax();
         if(ErrMsg.Length == 0)
            ErrMsg = "Unknown error.";
         return SSTAT.ERROR;
         }

      // Snapshot taken even when the board is still open, so theSolution holds ai's partial result
      // until a search result replaces it.
      theSolution = new CSudokuSolver(this);
      if(rs == SSTAT.KLAR)
         {
         the_solNb = 1;
         _diff = writeStat(_fileName);
         return SSTAT.KLAR;
         }
      // Below 17 the search is skipped and EJKLAR returned, leaving the partly solved board in
      // place.
      if(nb < 17)
      {
         return SSTAT.EJKLAR;
      }

      level = 0;
      // reccurFind starts at cell 0; it returns the_solNb, or 2 as soon as a second solution
      // appears.
      int tmp = reccurFind(0);
      if(tmp == 1)
         {
         _diff = writeStat(_fileName);
         theSolution = new CSudokuSolver(tmpSolution);
         }
      switch (tmp)
         {
         case 0:
            return SSTAT.NULL;
         case 1:
            return SSTAT.KLAR;
         default:
            return SSTAT.MANGASVAR;
         }
      }

   /// <summary>
   /// Depth-first search. Picks the first open cell from _si, keeps a full copy of the board, and
   /// for each candidate restores that copy (after the first), places the candidate as CALC and
   /// runs ai. ERROR moves on to the next candidate, KLAR counts a solution and stores it in
   /// tmpSolution, and EJKLAR recurses from the next cell. the_solNb is the shared counter, so the
   /// recursive call's return value is not needed; once it passes 1, every level returns 2 at once.
   /// </summary>
   private int reccurFind(uint _si)
      {
      if(the_solNb > 1)
         {
         level--;
         return the_solNb;
         }

      uint ix = curInx2Check(_si);
      if(ix == ERR)
         {
         level--;
         return the_solNb;
         }
      level++;
      if(Statis.MxLev < level) Statis.MxLev = level;
      uint[] sv = listSVs(ix);
      CSudokuSolver m_ai = makeBup();

      for(int _i = 0; _i < sv.Length; _i++)
         {
         // Guess cost grows with depth: 500 per candidate at level 1, 1000 at level 2, feeding the
         // difficulty score.
         Statis.systematisk += 500 * level;
         if(_i != 0)
            {
            // The previous candidate's ai run and deeper recursion changed this board in place, so
            // it is put back to the copy first.
            copy(m_ai);
            }
         setVal(ix, sv[_i]);
         setState(ix, FSTAT.CALC);

         SSTAT tmp = ai();
         switch (tmp)
            {
            case SSTAT.ERROR:
               continue;
            case SSTAT.KLAR:
               the_solNb++;
               // Copied at once because later candidates overwrite this board.
               tmpSolution = new CSudokuSolver(this);
               if(the_solNb > 1)
                  {
                  level--;
                  return 2;
                  }
               break;
            case SSTAT.EJKLAR:
               if(ix + 1 >= 81)
                  {
                  level--;
                  return the_solNb;
                  }
               // curInx2Check chose ix as the first open cell from _si, so the deeper search
               // starts scanning at ix + 1.
               reccurFind(ix + 1);
               if(the_solNb > 1)
                  {
                  level--;
                  return 2;
                  }
               break;
            }
         }
      // After all candidates the board is left as the last attempt made it; it is not restored.
      level--;
      return the_solNb;
      }

   /// <summary>
   /// Difficulty score as a weighted sum of the Statis counters, with weights from 50 per X-wing
   /// down to 1 per ai pass; e.g. 2 X-wings, 4 hidden singles and 10 passes with no guesses give
   /// 100 + 100 + 10 = 210. Any exception gives -1.
   /// </summary>
   public static int writeStat(string _fn)
      {
      try
         {
         int t = Statis.systematisk +
                 Statis.xWings * 50 +
                 Statis.hittaSinglar * 25 +
                 Statis.block_block * 20 +
                 Statis.singleInRCB * 15 +
                 Statis.kollaTrio * 9 +
                 Statis.nakedPair * 5 +
                 Statis.kollaPar * 3 +
                 Statis.loop;

         return t;
         }

      catch (Exception)
         {
         return -1;
         }
      }
   }
}
