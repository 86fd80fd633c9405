/*
 * Pairs a file path with a solver instance as two public fields.
 */
using System;

namespace sudoku.TelneRel.se
{
	public class PrintItem
	{ 
		public String path;
		public CSudokuSolver ss;
		public PrintItem(String _p, CSudokuSolver _ss)
		{ path=_p; ss=_ss; }
	}
}
