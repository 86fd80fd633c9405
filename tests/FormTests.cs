/*
 * Drives MainForm the way its controls would, calling private handlers by reflection, then checks
 * the grid text, the status line and the flag word after each step. MainForm keeps its model,
 * mode, flags and timer in static fields, so every test begins with Start, which sets the flag
 * word before building a new form. Cells are given as row then column in these helpers but as
 * E[column, row] on the form.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using sudoku.TelneRel.se;
using TelneRel.se;
using Xunit;

/// <summary>
/// The jobs of sudoku.exe, through MainForm as Program.Main starts it.
/// </summary>
public class FormTests : IDisposable
{
    MainForm form;

    void Start(string path)
    {
        // A set bit marks a disabled command (see Enabled), so the word starts with every flag of
        // ALL set before the form is built.
        MainForm.bs = new BitState(MainForm.ALL);
        form = new MainForm(path);
        Program.minForm = form;
    }

    public void Dispose() { form.Dispose(); }

    static void Call(object o, string name, params object[] args)
    {
        // GetMethod gives null for a wrong name, so Invoke then fails with NullReferenceException;
        // an exception from the handler itself arrives wrapped in TargetInvocationException.
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    string Screen()
    {
        string s = "";
        // Reads row by row, so the 81 cells line up with the solution strings; an empty cell adds
        // nothing after Trim.
        for (int r = 0; r < 9; r++) for (int c = 0; c < 9; c++) s += form.E[c, r].Text.Trim();
        return s;
    }

    KeyPressEventArgs Type(uint r, uint c, char ch)
    {
        var e = new KeyPressEventArgs(ch);
        // The returned args show whether the cell set Handled, which P7 uses to see a key refused.
        Call(form.E[c, r], "MinKeyPress", form.E[c, r], e);
        return e;
    }

    void KeyUp(uint r, uint c, Keys k) { Call(form.E[c, r], "MinKeyUp", form.E[c, r], new KeyEventArgs(k)); }

    static bool Enabled(uint flag) { return !MainForm.bs.isSet(flag); }

    [Fact]
    public void P1_StartsWithAPuzzleFileSolved()
    {
        Start(SolverTests.Data("easy.sud"));
        // 51 to guess is 81 cells minus the 30 givens that P5 counts in easy.sud.
        Assert.StartsWith("Nb to guess[1-64]: 51, Difficulty:", form.status.Text);
        Assert.Equal(SolverTests.EasySolution, Screen());
        Assert.True(Enabled(MainForm.IS) && Enabled(MainForm.CSOL) && Enabled(MainForm.L)
                    && Enabled(MainForm.SAS) && Enabled(MainForm.P));
    }

    [Fact]
    public void P2_StartsEmptyInEditMode()
    {
        Start("");
        form.Show();
        Assert.Equal(Mode.Edit, MainForm.m_mode);
        Assert.True(MainForm.m_model.isEmpty());
        Assert.True(Enabled(MainForm.L) && Enabled(MainForm.ED));
        Assert.False(Enabled(MainForm.IS) || Enabled(MainForm.CSOL) || Enabled(MainForm.SAS) || Enabled(MainForm.P));
        Assert.False(form.button_ISolve.Enabled || form.button_solve.Enabled);
    }

    [Fact]
    public void P3_EditMakesEachTypedDigitAGiven()
    {
        Start("");
        string easy = File.ReadAllText(SolverTests.Data("easy81.sud"));
        for (uint i = 0; i < 81; i++)
        {
            if (easy[(int)i] == '0') continue;
            // i / 9 and i % 9 give row and column, e.g. i = 10 is row 1, column 1; 1U << digit is
            // the digit's bit, so '5' gives 32.
            Assert.Equal("", SudokuEditCtrl.inputSyntax(i / 9, i % 9, 1U << (easy[(int)i] - '0')));
            Assert.Equal(FSTAT.FIXED, MainForm.m_model.getState(i));
            if (i == 0)
            {
                Assert.EndsWith("Not enough data.", form.status.Text);
                Assert.False(Enabled(MainForm.IS));
            }
        }
        Assert.StartsWith("Nb to guess[1-64]: 51, Difficulty:", form.status.Text);
        Assert.True(Enabled(MainForm.IS) && Enabled(MainForm.CSOL) && Enabled(MainForm.SAS));
    }

    [Fact]
    public void P3_AGivenThatLeavesNoSolutionKeepsTheLoadedGrid()
    {
        Start(SolverTests.Data("easy.sud"));
        var od = (OpenFileDialog)typeof(MainForm).GetField("openFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        od.FileName = SolverTests.Data("contra.sud");
        // Loads contra.sud by calling the dialog's FileOk handler directly, without showing the
        // dialog.
        Call(form, "openFile_FileOk", od, new System.ComponentModel.CancelEventArgs());
        Type(4, 4, '5');
        Assert.Equal(1U, MainForm.m_model.getScrVal(0, 1));
        Assert.NotEqual(FSTAT.FIXED, MainForm.m_model.getState(4, 4));
    }

    [Fact]
    public void P5_SavesTheGivensOnly()
    {
        Start(SolverTests.Data("easy.sud"));
        string f = Path.GetTempFileName();
        // The file must match easy.sud character for character, and reading it back must give 30
        // cells, so solved cells are not written.
        Call(form, "saveFile", f, false);
        Assert.Equal(File.ReadAllText(SolverTests.Data("easy.sud")), File.ReadAllText(f));
        Assert.True(SudokuIO.readFile(f));
        Assert.Equal(30, SudokuIO.model.number());
        File.Delete(f);
    }

    [Fact]
    public void P6_ClearGoesBackToAnEmptyGridInEditMode()
    {
        Start(SolverTests.Data("easy.sud"));
        Call(form, "clear_MouseClick", null, null);
        Assert.True(MainForm.m_model.isEmpty());
        Assert.Equal(Mode.Edit, MainForm.m_mode);
        Assert.Equal("Nb to guess[1-64]: 81, Empty sudoku", form.status.Text);
    }

    [Fact]
    public void P7_SolveShowsTheSolutionAndTakesNoKeys()
    {
        Start(SolverTests.Data("easy.sud"));
        // Checked is set by hand, as a click would leave it, before the handler is called.
        form.button_solve.Checked = true;
        Call(form, "solve_Click", form.button_solve, EventArgs.Empty);
        Assert.Equal(SolverTests.EasySolution, Screen());
        Assert.True(Type(0, 2, '1').Handled);
        Assert.Equal(4U, MainForm.m_model.getScrVal(0, 2));
    }

    [Fact]
    public void P8_ISolveChecksUndoesAndStopsTheClockWhenSolved()
    {
        Start(SolverTests.Data("easy.sud"));
        form.button_ISolve.Checked = true;
        Call(form, "button_ISolve_Click", form.button_ISolve, EventArgs.Empty);
        Assert.Equal(30, MainForm.m_model.number());
        Assert.Equal(SSTAT.TOOLIT, MainForm.m_model.Klar);
        Assert.True(MainForm.the_timer.Enabled);

        // The given 5 at row 0, column 0 must stay 5 after a 9 is typed on it.
        Type(0, 0, '9');
        Assert.Equal(5U, MainForm.m_model.getScrVal(0, 0));
        Type(0, 2, '1');
        Assert.Equal(1U, MainForm.m_model.getScrVal(0, 2));
        // Ctrl+Z returns the cell to MULTI, Ctrl+Y brings the 1 back and Delete returns it to
        // MULTI again.
        KeyUp(0, 2, Keys.Control | Keys.Z);
        Assert.Equal(FSTAT.MULTI, MainForm.m_model.getState(0, 2));
        KeyUp(0, 2, Keys.Control | Keys.Y);
        Assert.Equal(1U, MainForm.m_model.getScrVal(0, 2));
        KeyUp(0, 2, Keys.Delete);
        Assert.Equal(FSTAT.MULTI, MainForm.m_model.getState(0, 2));

        // Types the solution into each cell still in MULTI; the mode must stay ISOL until the last
        // one, then become SOLVED with the clock stopped.
        for (uint i = 0; i < 81; i++)
        {
            if (MainForm.m_model.getState(i) != FSTAT.MULTI) continue;
            Assert.Equal(Mode.ISOL, MainForm.m_mode);
            Type(i / 9, i % 9, SolverTests.EasySolution[(int)i]);
        }
        Assert.Equal(Mode.SOLVED, MainForm.m_mode);
        Assert.False(MainForm.the_timer.Enabled);
        Assert.EndsWith("Solved ●", form.status.Text);
    }

    [Fact]
    public void P9_PrintsTheGivensInTheGrid()
    {
        Start(SolverTests.Data("easy.sud"));
        MainForm.addWrite.Clear();
        var page = new Bitmap(600, 600);
        float cell;
        using (Graphics g = Graphics.FromImage(page))
        {
            g.Clear(Color.White);
            SizeF m = g.MeasureString("8", new Font("Microsoft Sans Serif", 14f));
            // Takes the cell size the print code is assumed to use; if its factor or font changes
            // there, the sampled squares miss the cells.
            cell = Math.Max(m.Width, m.Height) * 1.37f;
            Call(form, "printDoc_PrintPage", null, new PrintPageEventArgs(g, new Rectangle(0, 0, 500, 500), new Rectangle(0, 0, 600, 600), null));
        }
        Func<int, int, int> dark = (r, c) =>
        {
            int n = 0;
            // Cell (r, c) starts two cells in from the page corner, inset 4 pixels at the start
            // and 3 at the end to keep grid lines out; with cell 30, row 0 samples y from 64 to
            // 86.
            for (int y = (int)((2 + r) * cell) + 4; y < (int)((3 + r) * cell) - 3; y++)
                for (int x = (int)((2 + c) * cell) + 4; x < (int)((3 + c) * cell) - 3; x++)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f) n++;
            return n;
        };
        Assert.True(dark(0, 0) > 0);   // the given 5
        Assert.Equal(0, dark(0, 2));   // solved, not given
    }

    [Fact]
    public void P11_ArrowsWrapAround()
    {
        Start(SolverTests.Data("easy.sud"));
        // The form must be shown, since a control that is not visible cannot take focus.
        form.Show();
        form.E[0, 4].Focus();
        KeyUp(4, 0, Keys.Left);
        Assert.True(form.E[8, 4].Focused);
    }
}
