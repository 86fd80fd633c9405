using TelneRel.se;
using C = sudoku.TelneRel.se.BoardConstants;

namespace sudoku.TelneRel.se
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Drawing.Printing;

    public class MainForm : Form
    {

        /// <summary>
        /// Shared with other code through the public static field, and stopped here whenever the
        /// puzzle is solved or the mode changes to Edit or Solve.
        /// </summary>
        static public Timer the_timer = new Timer();
        static ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Bit masks into `bs`, one per button. In `setDisable` a set bit disables its button and a
        /// cleared bit enables it.
        /// </summary>
        public const uint IS = 0x1;
        public const uint CSOL = 0x4;
        public const uint L = 0x10;
        public const uint SAS = 0x40;
        public const uint P = 0x80;
        public const uint ED = 0x100;
        /// <summary>
        /// Covers all six masks above, so `remB(ALL)` clears every button bit.
        /// </summary>
        public const uint ALL = 0x1FF;

        public static BitState bs = new BitState(ALL);   // State

        /// <summary>
        /// Grids queued for printing. `print_Click` clears the list, `printDoc_PrintPage` and
        /// `chooseMore` fill it, and the print loop reads it in order.
        /// </summary>
        public  static List<PrintItem> addWrite = new List<PrintItem>();

        public const string APP = "TelneRel  -  Sudoku";

        /// <summary>
        /// Pixel positions of the four vertical (x) and four horizontal (y) box lines. The
        /// constructor computes them from the cell layout and `MainForm_Paint` draws them.
        /// </summary>
        private float x1, x2, x3, x4, y1, y2, y3, y4;
        public static Mode m_mode ;
        /// <summary>
        /// Modes in which the cells take no keys.
        /// </summary>
        public const Mode MODE_STOP = Mode.SOLVE | Mode.SOLVED;
        public static CSudokuSolver m_model;
        /// <summary>
        /// Indexed so that the first index picks the horizontal position on screen. Code that walks
        /// the model by (row, col) therefore reads `E[c, r]`.
        /// </summary>
        public SudokuEditCtrl[,] E;
        public static UndoData m_undo = new UndoData();
        /// <summary>
        /// An empty string means no file is associated with the puzzle; `openFile`, `saveAs_Click`
        /// and `MainForm_Load` test for that.
        /// </summary>
        string m_fileNamn = string.Empty;  // Filnamn, inkl path, foer arbitsfil.
        int losNum;     // Antalet talatternaden hittade.

        /// <summary>
        /// Reset to true at the start of each printed page. `chooseMore` returning false stops
        /// further questions about adding puzzles from disk.
        /// </summary>
        bool cntAsk = true;

        private System.ComponentModel.IContainer components;
        private Button button_open;
        private OpenFileDialog openFileDialog;
        public Label status;
        private Button button_clear;
        private PrintDocument prnDoc;
        private Button button_print;
        private SaveFileDialog saveFileDialog;
        private Button button_saveAs;
        private PrintDialog printDlg;
        private RadioButton button_edit;
        private GroupBox groupBox1;
        public RadioButton button_ISolve;
        public RadioButton button_solve;
        private Label times;
        private Button button_hlp;

        /// <summary>
        /// An empty `_infile` starts in Edit mode on an empty board; otherwise the file is loaded
        /// at once.
        /// </summary>
        public MainForm(string _infile)
        {
            m_fileNamn = _infile;
            the_timer.Interval = 999;

            E = new SudokuEditCtrl[9, 9];   // Ge kontrollerna namn. Skapa alla 81 datakuber...

            int y = 10;
            int x = 10;
            x1 = (float)x;  // linjens kantar...
            y1 = (float)y;
            SuspendLayout();

            int sx;
            // Raknar ut offset med hjaelp av temporaer SudokuEditCtrl .
            SudokuEditCtrl _see = new SudokuEditCtrl(0, 0, this);
            int wx, wy;
            wx = _see.Size.Width;
            wy = _see.Size.Height;

            for (uint row = 0; row < 9; row++)
            {
                sx = 10;
                // The outer index steps x. After each third cell an extra 2 px separates the
                // boxes: with a 30 px cell width, x runs 10, 40, 70, then 102, so `x2` becomes
                // 101, one pixel into that gap.
                if (row > 0) x += wx + (row % 3 == 0 ? 2 : 0);
                if (row == 3) x2 = x - 1;
                if (row == 6) x3 = x - 1;
                if (row == 8) x4 = x + wx;
                for (uint col = 0; col < 9; col++)
                {
                    // The inner index steps `sx` vertically by the cell height, with the same 2 px
                    // gap that places `y2` and `y3`.
                    if (col > 0) sx += wy + (col % 3 == 0 ? 2 : 0);
                    if (col == 3) y2 = sx - 1;
                    if (col == 6) y3 = sx - 1;
                    if (col == 8) y4 = sx + wy;
                    E[row, col] = new SudokuEditCtrl(col, row, this);
                    E[row, col].Location = new Point(x, sx);
                    // Any cell's `Fixed` event ends the game through `KlarEditHandler`.
                    // `MainForm_FormClosing` removes these subscriptions again.
                    E[row, col].Fixed += new EventHandler(KlarEditHandler);
                    Controls.Add(E[row, col]);
                    // Gives tab indexes 0 to 80, with the outer index varying fastest, so tabbing
                    // runs across before moving down. The buttons use 82 and up and so come after
                    // the cells.
                    E[row, col].TabIndex = (int)row + (int)col * 9;
                }
            }

            // Runs after the 81 cells are added, so the designer controls come later in
            // `Controls`.
            InitializeComponent();
            m_model = new CSudokuSolver();
            prnDoc.DocumentName = "Sudoku";
            onScreen();
            status.Text = "";
            if (m_fileNamn != "")
            {
                openFile();
            }
            else
            {
                // Setting `Checked` alone does not run the click handler, so it is called directly
                // to switch into Edit mode and fill the status line.
                button_edit.Checked = true;
                button_edit_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called after every change to `bs`. Changing the bits without calling it leaves the
        /// buttons as they were.
        /// </summary>
        public void setDisable()
        {
            button_ISolve.Enabled = !bs.isSet(IS);
            button_solve.Enabled = !bs.isSet(CSOL);
            button_open.Enabled = !bs.isSet(L);
            button_saveAs.Enabled = !bs.isSet(SAS);
            button_print.Enabled = !bs.isSet(P);
            button_edit.Enabled = !bs.isSet(ED);
        }  

        /// <summary>
        /// Hints are shown only in Edit mode; in any other mode all tips are removed.
        /// </summary>
        public void setToolTip()
        {
            if (m_mode != Mode.EDIT)
            {
                toolTip.RemoveAll();
                return;
            }
            for (uint r = 0; r < 9; r++)
            {
                for (uint c = 0; c < 9; c++)
                {
                    if (m_model.getState(r, c) == FSTAT.FREE)
                    {
                        // The candidate values for a free cell, converted for display and joined
                        // with ", ". If the converted values are 2, 5 and 7, the tip reads "2, 5,
                        // 7". An empty or null list, or a cell that is not free, gets an empty
                        // tip.
                        uint[] a = m_model.listSVs(r, c);
                        if (a != null && a.Length > 0)
                        {
                            string txt = "";
                            txt = JxB.itoa (CSudokuModel.cnvRep2Val(a[0]));
                            for (int sv = 1; sv < a.Length; sv++)
                            {
                                txt = txt + ", " + JxB.itoa (CSudokuModel.cnvRep2Val(a [sv]));

                            }
                            toolTip.SetToolTip(E[c, r], txt);
                        }
                        else
                        {
                            toolTip.SetToolTip(E[c, r], "");
                        }
                    }
                    else
                    {
                        toolTip.SetToolTip(E[c, r], "");
                    }
                }
            }
        }
        /// <summary>
        /// Handles a cell's `Fixed` event. It clears all of `bs` but does not call `setDisable`, so
        /// the buttons change only at the next call to it.
        /// </summary>
        private void KlarEditHandler(object src, EventArgs e)
        {
            the_timer.Stop();
            status.Text += "  ● Solved ●";
            m_mode = Mode.SOLVED;
            bs.remB(ALL);
        }
        private void MainForm_Load(object sender, EventArgs e)
        {
            // With no file, every button bit is set and then only Load and Edit are cleared,
            // leaving those two as the only enabled buttons.
            if (m_fileNamn == string.Empty)
            {
                bs.setAll();
                bs.remB(L | ED);
                setDisable();
            }
            times.Text = string.Empty ;
        }

        void MainForm_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Draws a 4×4 set of lines from the coordinates computed in the constructor, outlining
            // the nine 3×3 boxes.
            Pen p = new Pen(SystemColors.WindowFrame, 1.5f);
            g.DrawLine(p, x1, y1, x4, y1);
            g.DrawLine(p, x1, y2, x4, y2);
            g.DrawLine(p, x1, y3, x4, y3);
            g.DrawLine(p, x1, y4, x4, y4);
            g.DrawLine(p, x1, y1, x1, y4);
            g.DrawLine(p, x2, y1, x2, y4);
            g.DrawLine(p, x3, y1, x3, y4);
            g.DrawLine(p, x4, y1, x4, y4);
            p.Dispose();
        }

        /// <summary>
        /// Delegates to `find`, then writes one status line. "Nb to guess" is `81 - nb`: with 30
        /// given cells it shows 51. An empty board (`nb` = 0) is reported as "Empty sudoku". On OK
        /// and on multiple solutions, `m_model` is replaced by the solver's solution object,
        /// whatever `_ss` refers to.
        /// </summary>
        public SSTAT solveMe(ref CSudokuSolver _ss, out string errMsg)
        {
            status.Text = "                                           "; // fulstaenda lite..
            errMsg = string.Empty;
            int diffic, nb;
            SSTAT er = find(ref _ss, out diffic, out nb, out errMsg);
            losNum = _ss.the_solNb;
            switch (er)
            {
                case SSTAT.EMPTY:
                    if (nb == 0)
                    {
                        status.Text = string.Format(C.ci,
                                                       "Nb to guess[1-64]: {0}, Empty sudoku",
                                                       81 - nb);
                    }
                    else
                    {
                        status.Text = string.Format(C.ci,
                                                       "Nb to guess[1-64]: {0}, Error, no solution.",
                                                       81 - nb);
                    }
                    break;
                case SSTAT.OK:
                    // From here on the board, the display and later saves work on the solution
                    // object, marked as having one solution.
                    m_model = CSudokuSolver.theSolution;
                    m_model.the_solNb = 1;
                    status.Text = string.Format(C.ci,
                                                   "Nb to guess[1-64]: {0}, Difficulty: {1:N}, Guess lev.: {2}",
                                                   81 - nb, diffic, Statis.MxLev);
                    break;
                case SSTAT.NOTFINISHED:
                    status.Text = string.Format(C.ci,
                                                   "Nb to guess[1-64]: {0}, Not enough data.",
                                                   81 - nb);
                    break;
                case SSTAT.ERROR:
                    status.Text = string.Format(C.ci,
                                                   "Nb to guess[1-64]: {0}, Error",
                                                   81 - nb);
                    break;
                case SSTAT.READ_ERROR:
                    status.Text = string.Format(C.ci,
                                                  "Nb to guess[1-64]: {0}, Syntax error",
                                                  81 - nb);
                    break;
                case SSTAT.TO_HARD:
                    status.Text = string.Format(C.ci,
                                                   "Nb to guess[1-64]: {0}, Not enough data.",
                                                   81 - nb);
                    break;
                case SSTAT.MASSA_SOLUTIONS:
                    status.Text = string.Format(C.ci,
                                                   "Nb to guess[1-64]: {0}, Error, multiple solutions.",
                                                   81 - nb);
                    m_model = CSudokuSolver.theSolution;
                    break;
                default:
                    if (nb == 0)
                    {
                        status.Text = string.Format(C.ci,
                                                       "Nb to guess[1-64]: {0},    Empty sudoku",
                                                       81 - nb);
                    }
                    else
                    {
                        status.Text = string.Format(C.ci,
                                                       "Nb to guess[1-64]: {0},    Error",
                                                       81 - nb);
                    }
                    break;
            }
            return er;
        }

        /// <summary>
        /// Every out value is set before the first return, so an empty board yields `nb` = 0 and
        /// `diffic` = -1. Syntax is checked before solving: a non-empty message is shown and gives
        /// `READ_ERROR` without calling the solver.
        /// </summary>
        private SSTAT find(ref CSudokuSolver _ss, out int diffic, out int nb, out string errMes)
        {
            losNum = 0;
            diffic = -1;
            nb = 0;
            errMes = string.Empty;
            if (_ss.isEmpty())
            {
                return SSTAT.EMPTY;
            }
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            errMes = _ss.checkSyntax();
            if (errMes.Length != 0)
            {
                status.Text = "Error";
                MessageBox.Show(errMes, APP);
                return SSTAT.READ_ERROR;
            }

            return _ss.find(m_fileNamn, out diffic, out nb);
        }

        /// <summary>
        /// Resets the board, title and file name, restores the same button bits as a fresh start
        /// without a file, and re-enters Edit mode. That runs `solveMe` on the empty model, which
        /// reports "Empty sudoku".
        /// </summary>
        private void clear_MouseClick(object sender, MouseEventArgs e)
        {
            m_model = new CSudokuSolver();
            status.Text = "";
            status.Refresh();
            Text = "Sudoku";
            m_fileNamn = "";
            m_model.the_solNb = 0;
            onScreen();
            bs.setAll();
            bs.remB(L | ED);
            setDisable();
            button_edit.Checked = true;
            button_edit_Click(null, EventArgs.Empty);
        }

        private void open_Click(object sender, EventArgs e)
        {
            try
            {
                // Only shows the dialog. The file is read in `openFile_FileOk` when the user
                // confirms.
                openFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem with file opening: " + ex.Message, APP);
            }
        }

        private void openFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_fileNamn = openFileDialog.FileName;
            openFile();
            onScreen();
        }

        private void openFile()
        {
            try
            {
                if (m_fileNamn != "")
                {
                    // A read failure is turned into an exception so that the single catch below
                    // reports it together with the file name.
                    if (!SudokuIO.readFile(m_fileNamn))
                    {
                        throw new Exception(SudokuIO.ErrMsg);
                    }
                    Text = "Sudoku  -  " + m_fileNamn;
                    m_model = new CSudokuSolver(SudokuIO.model);
                    m_model.the_solNb = 0;
                    status.Text = "";
                    status.Refresh();
                    button_edit.Checked = true;
                    // Entering Edit mode runs `solveMe`, which may replace `m_model` and set
                    // `the_solNb`. The switch below acts on that result: with 1 solution it clears
                    // every button bit except the Edit bit, and with 2 it resets the model and
                    // calls `ai`. Other values change nothing.
                    button_edit_Click(null, EventArgs.Empty);
                    switch (m_model.the_solNb)
                    {
                        case 1:
                            bs.remB(IS | CSOL | L | SAS | P);
                            setDisable();
                            break;
                        case 2:
                            m_model.reset();
                            m_model.ai();
                            break;
                        case 0:
                            break;
                    }
                    times.Text = string.Empty ;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem with file " + m_fileNamn + " opening: " + ex.Message, APP, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Fylla i text data.

        public void onScreen()
        {
            for (uint r = 0; r < 9; r++)
            {
                for (uint c = 0; c < 9; c++)
                {
                    E[c, r].toScr(m_model.getScrVal(r, c), m_model.getState(r, c));
                }
            }
        }

        private void saveFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_fileNamn = saveFileDialog.FileName;
            saveFile(m_fileNamn, false);
            Text = "Sudoku  -  " + m_fileNamn;
        }

        /// <summary>
        /// Works only when the puzzle solves with status OK; otherwise nothing happens and no
        /// message is shown. It proposes a free name in the current file's folder, such as
        /// "3_51.1.sud" for difficulty 3 with 30 givens, counting the last number up while that
        /// file already exists. The write itself happens in `saveFile_FileOk`.
        /// </summary>
        private void saveAs_Click(object sender, EventArgs e)
        {
            int diffic, nb;
            try
            {
                string p = "";
                if (m_fileNamn != "")
                {
                    p = Path.GetDirectoryName(m_fileNamn);
                }
                if (m_model.find("", out diffic, out nb) == SSTAT.OK)
                {
                    // The saved grid comes from the solution object, which also becomes the
                    // current model.
                    m_model = CSudokuSolver.theSolution;
                    int i = 0;
                    string namn;
                    do
                    {
                        i++;
                        namn = string.Format("{0}_{1}.{2}.sud", diffic, 81 - nb, i);
                        if (p != "") namn = Path.Combine(p, namn);
                    }
                    while (File.Exists(namn));
                    saveFileDialog.FileName = namn;
                    saveFileDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, APP);
            }
        }

        /*
        Namnet pa filen.
        Flaggan _gus == true : spara gissning. :false: .
        */
        private void saveFile(string fileName, bool _gus)
        {
            // Writes nine lines of nine characters. A blank cell, returned as a space, is written
            // as '0'.
            char[] ch = new char[9];
            TextWriter tw = null;
            try
            {
                tw = new StreamWriter(fileName);
                for (uint r = 0; r < 9; r++)
                {
                    for (uint c = 0; c < 9; c++)
                    {
                        char val = m_model.toChar(r, c, _gus);
                        if (val == ' ') { val = '0'; }
                        ch[c] = val;
                    }
                    string s = new string(ch);
                    tw.WriteLine(s);
                }
                tw.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, APP);
            }
            finally
            {
                // Closes the writer when an exception skipped the `Close` in the try block.
                if (tw != null) tw.Close();
            }
        }

        /// <summary>
        /// Lets the user pick puzzle files, possibly over several rounds, until `maxnb` files are
        /// chosen. A round that overflows keeps only the first files that fit: with `maxnb` 6, 2
        /// already chosen and 5 more selected, it keeps 4. The result is false only when the user
        /// declines to choose more. It is true after a cancel or when the list is full. Each file
        /// is then read into `addWrite`, and an unreadable file throws out of the method.
        /// </summary>
        bool chooseMore(int maxnb)
        {
            bool yesNotCntd = true;
            List<string> filnames = new List<string>();
            OpenFileDialog od = new OpenFileDialog();
            od.Multiselect = true;
            DialogResult dr;
            while ((dr = od.ShowDialog()) == DialogResult.OK)
            {
                if (od.FileNames.Length + filnames.Count > maxnb)
                {
                    MessageBox.Show("Too many items chosen, drops last " + (od.FileNames.Length + filnames.Count - maxnb) + " items.", APP);
                    int room = maxnb - filnames.Count;
                    for (int ix = 0; ix < room; ix++)
                    {
                        filnames.Add(od.FileNames[ix]);
                    }
                    break;
                }
                filnames.AddRange(od.FileNames);
                if (filnames.Count < maxnb)
                {
                    if (MessageBox.Show("Still room for " + (maxnb - filnames.Count) + " items.\r\n\r\nDo you want choose more?", APP, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        continue;
                    }
                    else
                    {
                        yesNotCntd = false;
                        break;
                    }
                }
                break;
            }
            od.Dispose();

            foreach (string s in filnames)
            {
                if (!SudokuIO.readFile(s))
                {
                    throw new Exception(SudokuIO.ErrMsg);
                }
                addWrite.Add(new PrintItem(s, new CSudokuSolver(SudokuIO.model)));
            }
            return yesNotCntd;
        }

        /// <summary>
        /// Prints whatever `printDoc_PrintPage` collects. `addWrite` is cleared first so that
        /// nothing from an earlier print job remains.
        /// </summary>
        private void print_Click(object sender, EventArgs e)
        {
            try
            {
                printDlg.AllowPrintToFile = true;
                printDlg.UseEXDialog = true;
                addWrite.Clear();
                if (printDlg.ShowDialog() == DialogResult.OK)
                {
                    prnDoc.Print();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem with printing: " + ex.Message, APP);
            }
        }

        /// <summary>
        /// Lays out a single page, since `HasMorePages` is never set. A grid cell is 1.37 times the
        /// larger side of a measured "8". Each puzzle takes 13 cells (9 for the grid plus 4 of
        /// margin) in each direction, so with 30-unit cells, 650 by 900 of margin area holds 1 × 2
        /// puzzles. The current puzzle goes first, then files chosen from disk, filled row by row.
        /// </summary>
        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                cntAsk = true;      // Fraga efter fler Sudokuer fran disken.

                int height = e.MarginBounds.Size.Height;
                int width = e.MarginBounds.Size.Width;
                // Karakterstorlek.
                Font fontDigit = new Font("Microsoft Sans Serif", 14f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                Font fontDigit2 = new Font("Microsoft Sans Serif", 10f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

                Brush b = new SolidBrush(Color.Black);
                Pen p = new Pen(SystemColors.WindowFrame, 1.0f);
                Pen pr = new Pen(SystemColors.WindowFrame, 3.0f);
                Pen current;

                SizeF measCell = g.MeasureString("8", fontDigit);
                float cellSize = Math.Max (measCell.Width, measCell.Height)* 1.37f;
                float offset = cellSize;
                float gridWidth = 9f * cellSize;
                float sudokuWidth = gridWidth + 4f * offset;
                int sudokusWide = (int)((float)width / sudokuWidth);
                int sudokusHigh = (int)((float)height / sudokuWidth);
                if (sudokusWide == 0 || sudokusHigh == 0)
                {
                    MessageBox.Show("There is no place to print sudoku, please try again and choose larger paper.", APP, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // An empty board is not queued. On a syntax error, Cancel prints nothing, No
                // leaves it out, and Yes queues it anyway.
                if (!m_model.isEmpty())
                {
                    string syntaxError =  m_model.checkSyntax();
                    if (syntaxError.Length != 0)
                    {
                        DialogResult dr = MessageBox.Show("Sudoku has errors, print anyway?\n\r\n\rNo - print from disk", APP, MessageBoxButtons.YesNoCancel);
                        switch (dr)
                        {
                            case DialogResult.Cancel:
                                return;
                            case DialogResult.No:
                                addWrite.Clear(); // Vi skriver inte ut...den som finns just nu.
                                break;
                            case DialogResult.Yes:
                                addWrite.Add(new PrintItem(m_fileNamn, m_model));
                                break;
                        }
                    }
                    else
                    {
                        addWrite.Add(new PrintItem(m_fileNamn, m_model));
                    }
                }
                // Asks for more puzzles while slots remain and the user has not declined. With
                // exactly one queued item the custom dialog is shown, otherwise an OK/Cancel box.
                // Any answer other than OK, Yes or No ends the page without drawing anything.
                while (cntAsk && (sudokusWide * sudokusHigh - addWrite.Count) > 0)
                {
                    Form mdd = new MoreDlg(sudokusWide * sudokusHigh);
                    DialogResult dr;
                    if (addWrite.Count == 1)
                    {
                        dr = mdd.ShowDialog();
                    }
                    else
                    {
                        dr = MessageBox.Show(string.Format("Do you want choose items [{0}..{1}] from disk?", addWrite.Count+1,sudokusWide * sudokusHigh),
                                                  APP,MessageBoxButtons.OKCancel);
                    }
                    switch (dr)
                    {
                        case DialogResult.OK:
                        case DialogResult.Yes:
                            cntAsk = chooseMore(sudokusWide * sudokusHigh - addWrite.Count);
                            break;
                        case DialogResult.No:
                            cntAsk = false;
                            break;
                        default :
                            mdd.Dispose();
                            return;
                    }
                    mdd.Dispose();
                }
                // Offsets that centre a digit of the measured size inside its cell.
                float rradCenter = (cellSize - measCell.Height) / 2.0f;
                float kolCenter = (cellSize - measCell.Width) / 2.0f;
                int group = 0;
                for (int r = 0; r < sudokusHigh; r++)
                {
                    float y = 2 * cellSize + r * sudokuWidth;
                    for (int k = 0; k < sudokusWide; k++)
                    {
                        // Stops filling once every queued puzzle is placed. The outer loop goes
                        // on, but each later row breaks at once.
                        if (group >= addWrite.Count) break;
                        float x = 2 * cellSize + k * sudokuWidth;
                        // Skriver ut namnet ovanfor denna sudoku.
                        g.DrawString(Path.GetFileName(addWrite[group].path), fontDigit2, b, new PointF(x - 1.5f * cellSize, y - 1.5f * cellSize));
                        // Draws 10 lines in each direction, and the ones at 0, 3, 6 and 9 use the
                        // 3-pt pen to mark the boxes.
                        for (int i = 0; i < 10; i++)
                        {
                            if (i % 3 == 0)
                            {
                                current = pr;
                            }
                            else
                            {
                                current = p;
                            }
                            g.DrawLine(current, x, y + i * cellSize, x + gridWidth, y + i * cellSize);
                            g.DrawLine(current, x + i * cellSize, y, x + i * cellSize, y + gridWidth);
                        }
                        for (uint row = 0; row < 9; row++)
                        {
                            for (uint col = 0; col < 9; col++)
                            {
                                // Only given (`FIXED`) cells are printed, so the sheet shows the
                                // puzzle and not any entries or solution.
                                if (addWrite[group].ss.getState(row, col) == FSTAT.FIXED)
                                {
                                    g.DrawString(string.Format("{0}", addWrite[group].ss.toStr(row, col)),
                                          fontDigit,
                                          b,
                                          new PointF(x + col * cellSize + kolCenter, y + row * cellSize + rradCenter)
                                        );
                                }
                            }
                        }
                        group++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem with printing: " + ex.Message, APP);
            }
        }

        /// <summary>
        /// Each handler first syncs `m_mode` with the radio buttons and returns unless its own mode
        /// is now active.
        /// </summary>
        private void button_ISolve_Click(object sender, EventArgs e)
        {
            checkRadioButtons();
            if (m_mode != Mode.ISOLVE) return;
            Clock.start(times); 
            // Starts the user's attempt from the givens: the model is reset, redrawn, and undo
            // history from before is dropped.
            m_model.reset();              // Nollstaell  alla talen.
            onScreen();                 // Upp dem pa skaermen.
            m_undo.Clear();          // Vi sudd upp allt som kan fixas med undo ovan.
        }

        private void solve_Click(object sender, EventArgs e)
        {
            checkRadioButtons();
            if (m_mode != Mode.SOLVE) return;

            string msg;
            // Solving replaces `m_model` on success, so the redraw below shows the solved board.
            solveMe(ref m_model, out msg);  // Loesa utan AI-assist.
            losNum = m_model.the_solNb;
            onScreen();
        }

        private void button_edit_Click(object sender, EventArgs e)
        {
            checkRadioButtons();
            if (m_mode != Mode.EDIT) return;
            m_undo.Clear();          // Vi sudd upp allt som kan fixas med undo.
            string msg;
            // Run in Edit mode too, so the status line reports the count, difficulty or error for
            // the puzzle being edited.
            solveMe(ref m_model, out msg);  // Loesa utan AI-assist.
            onScreen();
        }

        private void checkRadioButtons()
        {
            if (button_edit.Checked)
            {
                m_mode = Mode.EDIT;
                the_timer.Stop();
                times.Text = string.Empty ;
            }
            else
            if (button_ISolve.Checked)
            {
                m_mode = Mode.ISOLVE;
            }
            else
            if (button_solve.Checked)
            {
                m_mode = Mode.SOLVE;
                the_timer.Stop();
                times.Text = string.Empty ;
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            for (uint r = 0; r < 9; r++)
            {
                for (uint c = 0; c < 9; c++)
                {
                    // Detaching with a new delegate works because delegates compare equal by
                    // target and method.
                    E[r, c].Fixed -= new EventHandler(KlarEditHandler);
                }
            }
        }

        private void button_hlp_Click(object sender, System.EventArgs e)
        {
            // Opens "sudoku.chm" with the Help button as its parent.
            Help.ShowHelp(button_hlp, "sudoku.chm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the buttons, dialogs and labels, places them to the right of the grid, and
        /// connects each to its handler. It also links the print dialog to `prnDoc` and hooks the
        /// form's Load, Paint and FormClosing events.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.button_open = new Button();
            this.openFileDialog = new OpenFileDialog();
            this.status = new Label();
            this.button_clear = new Button();
            this.prnDoc = new PrintDocument();
            this.button_print = new Button();
            this.saveFileDialog = new SaveFileDialog();
            this.button_saveAs = new Button();
            this.printDlg = new PrintDialog();
            this.button_ISolve = new RadioButton();
            this.button_solve = new RadioButton();
            this.button_edit = new RadioButton();
            this.groupBox1 = new GroupBox();
            this.times = new Label();
            this.button_hlp = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_open
            // 
            this.button_open.Location = new Point(310, 168);
            this.button_open.Name = "button_open";
            this.button_open.Size = new Size(107, 23);
            this.button_open.TabIndex = 82;
            this.button_open.Text = "Load ...";
            this.button_open.UseVisualStyleBackColor = true;
            this.button_open.Click += new EventHandler(this.open_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFile_FileOk);
            // 
            // status
            // 
            this.status.AutoSize = true;
            this.status.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.status.Location = new Point(7, 310);
            this.status.Name = "status";
            this.status.Size = new Size(43, 16);
            this.status.TabIndex = 2;
            this.status.Text = "status";
            // 
            // button_clear
            // 
            this.button_clear.Location = new Point(310, 126);
            this.button_clear.Name = "button_clear";
            this.button_clear.Size = new Size(107, 23);
            this.button_clear.TabIndex = 84;
            this.button_clear.Text = "Clear";
            this.button_clear.UseVisualStyleBackColor = true;
            this.button_clear.MouseClick += new MouseEventHandler(this.clear_MouseClick);
            // 
            // prnDoc
            // 
            this.prnDoc.PrintPage += new PrintPageEventHandler(this.printDoc_PrintPage);
            // 
            // button_print
            // 
            this.button_print.Location = new Point(310, 240);
            this.button_print.Name = "button_print";
            this.button_print.Size = new Size(107, 23);
            this.button_print.TabIndex = 85;
            this.button_print.Text = "Print ...";
            this.button_print.UseVisualStyleBackColor = true;
            this.button_print.Click += new EventHandler(this.print_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sud";
            this.saveFileDialog.Filter = "Sudoku filer|*.sud|All files|*.*";
            this.saveFileDialog.ShowHelp = true;
            this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFile_FileOk);
            // 
            // button_saveAs
            // 
            this.button_saveAs.Location = new Point(310, 200);
            this.button_saveAs.Name = "button_saveAs";
            this.button_saveAs.Size = new Size(107, 23);
            this.button_saveAs.TabIndex = 85;
            this.button_saveAs.Text = "Save As...";
            this.button_saveAs.UseVisualStyleBackColor = true;
            this.button_saveAs.Click += new EventHandler(this.saveAs_Click);
            // 
            // printDlg
            // 
            this.printDlg.Document = this.prnDoc;
            this.printDlg.UseEXDialog = true;
            // 
            // button_ISolve
            // 
            this.button_ISolve.Appearance = Appearance.Button;
            this.button_ISolve.FlatAppearance.CheckedBackColor = SystemColors.ButtonHighlight;
            this.button_ISolve.FlatStyle = FlatStyle.Flat;
            this.button_ISolve.Image = Properties.Resources.Users;
            this.button_ISolve.ImageAlign = ContentAlignment.MiddleRight;
            this.button_ISolve.Location = new Point(10, 12);
            this.button_ISolve.Name = "button_ISolve";
            this.button_ISolve.Size = new Size(107, 23);
            this.button_ISolve.TabIndex = 86;
            this.button_ISolve.TabStop = true;
            this.button_ISolve.Text = "I'll solve";
            this.button_ISolve.UseVisualStyleBackColor = true;
            this.button_ISolve.Click += new EventHandler(this.button_ISolve_Click);
            // 
            // button_solve
            // 
            this.button_solve.Appearance = Appearance.Button;
            this.button_solve.BackgroundImageLayout = ImageLayout.Center;
            this.button_solve.FlatAppearance.CheckedBackColor = SystemColors.ButtonHighlight;
            this.button_solve.FlatStyle = FlatStyle.Flat;
            this.button_solve.Image = Properties.Resources.computer;
            this.button_solve.ImageAlign = ContentAlignment.MiddleRight;
            this.button_solve.Location = new Point(10, 41);
            this.button_solve.Name = "button_solve";
            this.button_solve.Size = new Size(107, 23);
            this.button_solve.TabIndex = 88;
            this.button_solve.TabStop = true;
            this.button_solve.Text = "Solve";
            this.button_solve.UseVisualStyleBackColor = true;
            this.button_solve.Click += new EventHandler(this.solve_Click);
            // 
            // button_edit
            // 
            this.button_edit.Appearance = Appearance.Button;
            this.button_edit.FlatAppearance.CheckedBackColor = SystemColors.ButtonHighlight;
            this.button_edit.FlatStyle = FlatStyle.Flat;
            this.button_edit.Location = new Point(10, 80);
            this.button_edit.Name = "button_edit";
            this.button_edit.Size = new Size(107, 23);
            this.button_edit.TabIndex = 89;
            this.button_edit.TabStop = true;
            this.button_edit.Text = "Edit";
            this.button_edit.UseVisualStyleBackColor = true;
            this.button_edit.Click += new EventHandler(this.button_edit_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_ISolve);
            this.groupBox1.Controls.Add(this.button_solve);
            this.groupBox1.Controls.Add(this.button_edit);
            this.groupBox1.Location = new Point(300, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(128, 110);
            this.groupBox1.TabIndex = 90;
            this.groupBox1.TabStop = false;
            // 
            // times
            // 
            this.times.AutoSize = true;
            this.times.Font = new Font("Microsoft Sans Serif", 9.75f);
            this.times.Location = new Point(367, 310);
            this.times.Name = "times";
            this.times.Size = new Size(33, 16);
            this.times.TabIndex = 91;
            this.times.Text = "time";
            this.times.TextAlign = ContentAlignment.TopRight;
            // 
            // button_hlp
            // 
            this.button_hlp.Location = new Point(310, 280);
            this.button_hlp.Name = "button_hlp";
            this.button_hlp.Size = new Size(107, 23);
            this.button_hlp.TabIndex = 82;
            this.button_hlp.Text = "Help ...";
            this.button_hlp.UseVisualStyleBackColor = true;
            this.button_hlp.Click += new EventHandler(this.button_hlp_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(429, 332);
            this.Controls.Add(this.times);
            this.Controls.Add(this.button_saveAs);
            this.Controls.Add(this.button_print);
            this.Controls.Add(this.button_clear);
            this.Controls.Add(this.status);
            this.Controls.Add(this.button_hlp);
            this.Controls.Add(this.button_open);
            this.Controls.Add(this.groupBox1);
            this.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4);
            this.Name = "MainForm";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new EventHandler(this.MainForm_Load);
            this.Paint += new PaintEventHandler(this.MainForm_Paint);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
