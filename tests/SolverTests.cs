using System.IO;
using sudoku.TelneRel.se;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SolverTests
{
    internal static string Data(string name) { return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", name); }

    const string EasySolution =
        "534678912672195348198342567859761423426853791713924856961537284287419635345286179";

    internal static string Grid(CSudokuSolver s)
    {
        string g = "";
        for (uint i = 0; i < 81; i++) g += CSudokuModel.cnvRep2Val(s.getVal(i));
        return g;
    }

    [Fact]
    public void ReadsAndSolvesAPuzzleFile()
    {
        Assert.True(SudokuIO.readFile(Data("easy.sud")), SudokuIO.ErrMsg);
        int diff, nb;
        Assert.Equal(SSTAT.OK, new CSudokuSolver(SudokuIO.model).find("", out diff, out nb));
        Assert.Equal(30, nb);
        Assert.Equal(EasySolution, Grid(CSudokuSolver.theSolution));
    }
}
