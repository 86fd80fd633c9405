/*
 * Loads a sudoku puzzle from a text file into a shared static model, accepting either nine lines
 * of nine digits or one line of 81 digits. readFile picks the layout from the length of the first
 * line and passes each character through checkFileVal. For every cell it sets the state (blank for
 * 0, start otherwise) and then the value. Failures never throw to the caller: they return false
 * and leave a message in ErrMsg.
 */
using System;
using System.Linq;
using System.IO;

namespace sudoku.TelneRel.se
{
    public static class SudokuIO
    {
        /// <summary>
        /// Set as soon as the file opens, before its contents are checked, so it holds the path
        /// even when parsing later fails.
        /// </summary>
        public static string Path = string.Empty;
        /// <summary>
        /// Written on each failure but never cleared by a successful read, so it can still hold an
        /// older message after a true result.
        /// </summary>
        public static string ErrMsg = string.Empty;
        /// <summary>
        /// Filled in place by readFile; a read that stops partway leaves the cells already written
        /// with their new values.
        /// </summary>
        public static CSudokuModel model = new CSudokuModel();

        // #--------------------------------------------------------
        // # filename : sudokuIO
        // # created  : 160712

        /// <summary>
        /// Converts the char to an int for file values.
        /// </summary>
        /// <param name="c">Char value.</param>
        /// <returns>Int value, -1 if not a digit.</returns>
        public static int checkFileVal(Char c)
        {
            try
            {
                // Subtracts the character code of '0', so '7' gives 55 - 48 = 7, while 'a' gives
                // 97 - 48 = 49 and is rejected below.
                int val = (int)c - '0';
                if (val < 0 || val > 9)
                {
                    ErrMsg = "Only digits from 0 (for space) to 9.";
                    return -1;
                }
                return val;
            }
            catch (Exception e)
            {
                ErrMsg = "Error when reading file values: " + e.Message;
            }
            return -1;
        }

        /// <summary>
        /// Generic function to read from a SUDOKU file. Accepts 2 types both,
        /// one 81 characters long line. and 9 rows by 9 characters.
        /// </summary>
        /// <param name="path">Path to sudoku file.</param>
        /// <returns>True if file read, false if not. ERROR MESSAGE available.</returns>
        public static bool readFile(string path)
        {
            try
            {
                using (StreamReader sw = new StreamReader(path))
                {
                    // The first line decides the layout, so it is read before anything else and a
                    // null line means the file has no lines at all.
                    SudokuIO.Path = path;
                    string line = sw.ReadLine();
                    if (line == null)
                    {
                        throw new Exception("Sudoku file is empty.");
                    }
                    // Only lengths 9 and 81 are accepted; a blank first line has length 0 and
                    // falls to the default branch.
                    int strLen = line.Length;
                    int val = -1;
                    switch (strLen)
                    {
                        // The first line is already in hand, so row 0 is filled here with j fixed
                        // at 0 and k as the column.
                        case 9:
                            // 9 characters per line, read 9 lines
                            uint j = 0;
                            for (uint k = 0; k < 9; k++)
                            {
                                val = checkFileVal(line[(int)k]);
                                if (val == -1)
                                {
                                    // Val is -1 ? Message has been set
                                    return false;
                                }
                                if (val == 0)
                                {
                                    model.setState(j, k, FSTAT.BLANK);
                                }
                                else
                                {
                                    model.setState(j, k, FSTAT.START);
                                }

                                // A 0 is stored as the value too, so blank cells carry 0 alongside
                                // the BLANK state.
                                model.setScrVal(j, k, (uint)val);
                            }

                            // Starts at row 1 because row 0 was handled above; any lines after the
                            // ninth are never read.
                            for (j = 1; j < 9; j++)
                            {
                                line = sw.ReadLine();
                                // A file with fewer than nine lines gives null here, which is
                                // reported the same way as a row of the wrong length.
                                if (line == null || line.Length != 9)
                                {
                                    ErrMsg = "Rows must consist of 9 digit.";
                                    return false;
                                }
                                for (uint i = 0; i < 9; i++)
                                {
                                    val = checkFileVal(line[(int)i]);
                                    if (val == -1)
                                    {
                                        // Val is -1 ? Message has been set
                                        return false;
                                    }

                                    if (val == 0)
                                    {
                                        model.setState(j, i, FSTAT.BLANK);
                                    }
                                    else
                                    {
                                        model.setState(j, i, FSTAT.START);
                                    }

                                    model.setScrVal(j, i, (uint)val);
                                }
                            }
                            break;
                        // All 81 cells come from the one line, using the single-index overloads of
                        // setState and setScrVal.
                        case 81:
                            for (uint i = 0; i < 81; i++)
                            {
                                val = checkFileVal(line[(int)i]);
                                if (val == -1)
                                {
                                    // Val is -1 ? Message has been set
                                    return false;
                                }

                                if (val == 0)
                                {
                                    model.setState(i, FSTAT.BLANK);
                                }
                                else
                                {
                                    model.setState(i, FSTAT.START);
                                }

                                model.setScrVal(i, (uint)val);
                            }
                            break;
                        // Thrown inside the try, so this message reaches ErrMsg through the catch
                        // below rather than escaping to the caller.
                        default:
                            throw new Exception("Sudoku file must consist " +
                                " of either one 81 characters long row or " +
                                "9 rows by 9 characters.");
                    }
                    sw.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Also catches errors from opening or reading the file, such as a missing path,
                // and keeps only their message.
                ErrMsg = e.Message;
            }
            return false;
        }

    }
}
