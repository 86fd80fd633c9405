/*
 * xUnit tests for a sudoku solver and its file reader. They cover puzzle loading, solving with the
 * status results, checkSyntax messages, the Klar status and the undo/redo history. Loading and
 * solving go through static state: SudokuIO.model, SudokuIO.ErrMsg, CSudokuSolver.theSolution,
 * CSudokuSolver.ErrMsg and Statis.MxLev. The assembly attribute makes the tests run one at a time
 * so they don't overwrite each other's results.
 */
using System;
using System.IO;
using sudoku.TelneRel.se;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SolverTests
{
    /// <summary>
    /// Puzzle files are looked up in a data folder beside the test binaries.
    /// </summary>
    internal static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name); }

    internal const string EasySolution =
        "534678912672195348198342567859761423426853791713924856961537284287419635345286179";

    /// <summary>
    /// Cells are read in index order 0 to 80, row by row, so index 40 is row 5, column 5, counting
    /// from 1.
    /// </summary>
    internal static string Grid(CSudokuModel s)
    {
        string g = "";
        for (uint i = 0; i < 81; i++) g += CSudokuModel.cnvRep2Val(s.getVal(i));
        return g;
    }

    /// <summary>
    /// A failed read fails the test with the reader's error text; otherwise the loaded model is
    /// solved and its status and count are returned.
    /// </summary>
    static SSTAT Find(string file, out int nb)
    {
        Assert.True(SudokuIO.readFile(Data(file)), SudokuIO.ErrMsg);
        int diff;
        return new CSudokuSolver(SudokuIO.model).find("", out diff, out nb);
    }

    /// <summary>
    /// Arguments come in pairs of cell index and digit, so Givens(0, 5, 10, 6) fixes 5 in cell 0
    /// and 6 in cell 10.
    /// </summary>
    static CSudokuSolver Givens(params uint[] posDigit)
    {
        var s = new CSudokuSolver();
        for (int i = 0; i < posDigit.Length; i += 2)
        {
            s.setScrVal(posDigit[i], posDigit[i + 1]);
            s.setState(posDigit[i], FSTAT.FIXED);
        }
        return s;
    }

    [Fact]
    public void ReadsAndSolvesAPuzzleFile()
    {
        int nb;
        Assert.Equal(SSTAT.OK, Find("easy.sud", out nb));
        Assert.Equal(30, nb);
        Assert.Equal(EasySolution, Grid(CSudokuSolver.theSolution));
    }

    [Fact]
    public void ReadsTheOneLineFormAsTheNineLineForm()
    {
        Assert.True(SudokuIO.readFile(Data("easy.sud")));
        // The copy keeps the nine-line grid, because the next readFile replaces SudokuIO.model.
        var nine = new CSudokuModel(SudokuIO.model);
        Assert.True(SudokuIO.readFile(Data("easy81.sud")));
        for (uint i = 0; i < 81; i++)
        {
            Assert.Equal(nine.getVal(i), SudokuIO.model.getVal(i));
            Assert.Equal(nine.getState(i), SudokuIO.model.getState(i));
        }
    }

    [Fact]
    public void GuessesItsWayThroughAHardPuzzle()
    {
        int nb;
        Assert.Equal(SSTAT.OK, Find("hard.sud", out nb));
        Assert.Equal("812753649943682175675491283154237896369845721287169534521974368438526917796318452",
                     Grid(CSudokuSolver.theSolution));
        Assert.True(Statis.MxLev > 0);
    }

    [Fact]
    public void FindTellsSeveralNoneTooFewAndContradiction()
    {
        int nb;
        Assert.Equal(SSTAT.MULSOL, Find("multi.sud", out nb));
        Assert.Equal(SSTAT.NOSOL, Find("nosol.sud", out nb));
        Assert.Equal(SSTAT.TOOLIT, Find("few.sud", out nb));
        Assert.Equal(10, nb);
        // Clearing the message first means the check below sees only text set by this find.
        CSudokuSolver.ErrMsg = string.Empty;
        Assert.Equal(SSTAT.ERR, Find("contra.sud", out nb));
        Assert.Equal("Unknown error.", CSudokuSolver.ErrMsg);
    }

    [Fact]
    public void CheckSyntaxNamesTheFirstFault()
    {
        Assert.Equal("", Givens(0, 5, 10, 6).checkSyntax());
        CSudokuSolver s = Givens(0, 5);
        // This cell is written with setVal rather than setScrVal, and checkSyntax reports it as a
        // wrong number at 40 = 4*9+4, shown as (5,5).
        s.setVal(40, 0x6);
        s.setState(40, FSTAT.FIXED);
        Assert.Equal("Wrong number in (5,5)", s.checkSyntax());
        // Cells 0 and 8 share row 1, cells 0 and 72 share column 1, and cells 0 and 10 share only
        // the first box.
        Assert.Equal("Double value in row 1", Givens(0, 5, 8, 5).checkSyntax());
        Assert.Equal("Double value in col. 1", Givens(0, 5, 72, 5).checkSyntax());
        Assert.Equal("Double value in 1 3x3 box", Givens(0, 5, 10, 5).checkSyntax());
    }

    [Fact]
    public void KlarTellsARightAWrongAndAnOpenGrid()
    {
        var full = new CSudokuSolver();
        for (uint i = 0; i < 81; i++) { full.setScrVal(i, (uint)(EasySolution[(int)i] - '0')); full.setState(i, FSTAT.FIXED); }
        Assert.Equal(SSTAT.OK, full.Klar);
        // Swapping the first two digits leaves every cell filled but breaks the grid, so Klar
        // gives ERR; emptying cell 0 then gives TOOLIT.
        full.setScrVal(0, 3);
        full.setScrVal(1, 5);
        Assert.Equal(SSTAT.ERR, full.Klar);
        full.setDefault(0);
        Assert.Equal(SSTAT.TOOLIT, full.Klar);
    }

    [Fact]
    public void UndoDataUndoesRedoesAndDropsTheRedoTail()
    {
        var u = new UndoData();
        // An empty history throws instead of returning a position.
        Assert.Throws<Exception>(() => u.getUndoPos());
        u.setUndo(new BoardConstants.PosData(3, new Cell()));
        u.setUndo(new BoardConstants.PosData(7, new Cell(4, FSTAT.GUESSED)));
        // getUndo returns the newest entry and stores the passed cell as its redo, so the redo
        // below gives back 8.
        BoardConstants.PosData d = u.getUndo(new Cell(8, FSTAT.GUESSED));
        Assert.Equal(7U, d.pos);
        Assert.Equal(4U, d.data.Value);
        Assert.Equal(7U, u.getRedoPos());
        Assert.Equal(8U, u.getRedo(new Cell(4, FSTAT.GUESSED)).data.Value);
        u.getUndo(new Cell());
        Assert.Equal(3U, u.getUndo(new Cell()).pos);
        Assert.Throws<Exception>(() => u.getUndo(new Cell()));
        // A new undo entry drops the redo tail, so no redo position is left.
        u.setUndo(new BoardConstants.PosData(5, new Cell()));
        Assert.Throws<Exception>(() => u.getRedoPos());
        Assert.Equal(5U, u.getUndoPos());
    }

    [Theory]
    [InlineData("", "Sudoku file is empty.")]
    [InlineData("53007x000\n", "Only digits from 0 (for space) to 9.")]
    [InlineData("530070000\n60019500\n", "Rows must consist of 9 digit.")]
    [InlineData("5300700001\n", "Sudoku file must consist ")]
    public void ReadFileRefusesABadFile(string text, string message)
    {
        string f = Path.GetTempFileName();
        File.WriteAllText(f, text);
        Assert.False(SudokuIO.readFile(f));
        // Only the start of each message is checked.
        Assert.StartsWith(message, SudokuIO.ErrMsg);
        File.Delete(f);
    }
}
