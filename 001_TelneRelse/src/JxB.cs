using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

namespace TelneRel.se
{
  public static partial class JxB
  {
    /// <summary>
    /// DOS format: yyyyMMdd_HHmmss.
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string date_timeStr(DateTime d)
    {
      // Fields are zero-padded, so the text sorts in time order. For example, 2024-03-05 09:07:02
      // becomes 20240305_090702.
      return string.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}", d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
    }
    public static string dateTimeStr(DateTime d)
    {
      // This is the same layout as date_timeStr but without the underscore, so the text is always
      // 14 digits.
      return string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
    }

    /// <summary>
    /// On any failure, such as a missing or unreadable file, the box is cleared and no exception is
    /// thrown.
    /// </summary>
    public static void setImg(PictureBox _pb, string _fileName)
    {
      try
      {
        // The image keeps a copy of the file in memory, since it may read its stream again.
        FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
        MemoryStream ms = new MemoryStream();
        fs.CopyTo(ms);
        fs.Close();
        _pb.Image = Image.FromStream(ms);
      }
      catch (Exception)
      {
        _pb.Image = null;
      }
    }
    /// <summary>
    /// Returns null instead of throwing when the file cannot be opened or decoded.
    /// </summary>
    public static Image setImg(string _fileName)
    {
      try
      {
        FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
        MemoryStream ms = new MemoryStream();
        fs.CopyTo(ms);
        fs.Close();
        Image i = Image.FromStream(ms);
        return i;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Finds ComputerName by reflection. Any failure, including a missing property, gives an empty
    /// string instead of an exception.
    /// </summary>
    public static string getSrvName()
    {
      try
      {
        Type t = typeof(SystemInformation);
        PropertyInfo[] propInfos = t.GetProperties();
        PropertyInfo propInfo = null;
        for (int i = 0; i < propInfos.Length; i++) if (propInfos[i].Name == "ComputerName") { propInfo = propInfos[i]; break; }
        object result = propInfo.GetValue(null, null);
        return result.ToString();
      }
      catch
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Handle computername correctly.
    /// </summary>
    /// <returns></returns>
    public static string getUserName()
    {
      try
      {
        string name = WindowsIdentity.GetCurrent().Name;
        return name;
      }
      catch (Exception e)
      {
        // Wraps the failure with a fixed message and keeps the cause as the inner exception.
        throw new Exception("Error when gerring UserName", e);
      }
    }

    public static Point getCentr(Size sz)
    {
      Rectangle workingRectangle = Screen.PrimaryScreen.WorkingArea;
      // The centre is relative to the primary screen's working area. A size larger than that area
      // gives negative coordinates.
      return new Point((workingRectangle.Width - sz.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - sz.Height) / 2);
    }

    /// <summary>
    /// A missing column, a DBNull value or a type other than int gives 0, so 0 cannot be told apart
    /// from those cases.
    /// </summary>
    public static int GetIntItem(string name, DataRow dr)
    {
      try
      {
        return dr.Field<int>(name);
      }
      catch
      {
        return 0;
      }
    }

    public static string GetStrItem(string name, DataRow dr)
    {
      try
      {
        // A DBNull value formats as an empty string. The result is trimmed, so padded char columns
        // compare cleanly.
        return string.Format("{0}", dr[name]).Trim();
      }
      catch
      {
        return string.Empty;
      }
    }

    public static string GetStrItem(int idx, DataRow dr)
    {
      try
      {
        return string.Format("{0}", dr[idx]).Trim();
      }
      catch
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Srv and Sql are joined as server\instance. When WinAuth is false, the static Id and Password
    /// fields supply the SQL login, with null taken as empty.
    /// </summary>
    public static SqlConnection getConntoMaster(string Srv, string Sql, bool WinAuth)
    {
      SqlConnection conn = null;
      SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
      csb.DataSource = Srv + "\\" + Sql;
      csb.InitialCatalog = "master";
      csb.IntegratedSecurity = WinAuth;
      if (!WinAuth)
      {
        csb.UserID = Id ?? string.Empty;
        csb.Password = Password ?? string.Empty;
      }
      string cString = csb.ConnectionString;
      try
      {
        conn = new SqlConnection();
        conn.ConnectionString = cString;
        conn.Open();
      }
      catch (Exception ex)
      {
        // The open connection is returned to the caller, who must dispose of it.
        throw new Exception("Error when connecting to Master Db", ex);
      }
      return conn;
    }

    public static DataTable doSqlCmd(string cmd, SqlConnection con)
    {
      try
      {
        SqlDataAdapter a = new SqlDataAdapter(cmd, con);
        DataTable t = new DataTable();
        a.Fill(t);
        return t;
      }
      catch (Exception e)
      {
        // Only the message is kept here, so the original exception and its stack trace are not
        // passed on.
        throw new Exception("doSqlCmd: " + e.Message);
      }
    }

    /// <summary>
    /// Gets an item from a delimitedd string without nullcheck.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="delim"></param>
    /// <param name="ix">start = 0</param>
    /// <returns>an empyt string if not found.</returns>
    public static string GetItem(string s, char[] delim, int ix)
    {
      // Any index out of range, including a negative one, or a null s gives an empty string.
      try
      {
        string[] aStr = s.Split(delim);
        return aStr[ix];
      }
      catch
      {
        return string.Empty;
      }
    }


    #region Convert routines

    /// <summary>
    /// Bool to char.
    /// </summary>
    /// <param name="b"></param>
    /// <returns></returns>
    public static string bItm(bool b) { return b ? "1" : "0"; }
    /// <summary>
    /// Bool to Int.
    /// </summary>
    /// <param name="b"></param>
    /// <returns></returns>
    public static int btoi(bool b) { return b ? 1 : 0; }
    /// <summary>
    /// Int to str.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static string itoa(int i) { return string.Format("{0}", i); }
    /// <summary>
    /// Uint to str.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static string itoa(UInt32 i) { return string.Format("{0}", i); }
    /// <summary>
    /// Int64 to str.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static string itoa(Int64 i) { return string.Format("{0}", i); }

    /// <summary>
    /// Str to int or 0 if NaN.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static int atoi(string s)
    {
      // Null, empty, non-numeric and out-of-range text all give 0.
      if (string.IsNullOrEmpty(s)) return 0;
      try { return int.Parse(s); }
      catch { return 0; }
    }
    /// <summary>
    /// Str to uint or 0 if NaN.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static UInt32 atou(string s)
    {
      if (string.IsNullOrEmpty(s)) return 0;
      try { return UInt32.Parse(s); }
      catch { return 0; }
    }
    /// <summary>
    /// Str to Int64 or 0 if NaN.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static Int64 atol(string s)
    {
      if (string.IsNullOrEmpty(s)) return 0;
      try { return Int64.Parse(s); }
      catch { return 0; }
    }
    #endregion



    #region JxB majors
    #region consts
    /// <summary>
    /// The control character \x01 is used as a field separator, since it is unlikely to appear in
    /// ordinary text. ArrSep holds it as a char.
    /// </summary>
    public const string DELIM = "\x01";
    public static readonly string RN = System.Environment.NewLine;
    public static readonly string RN2 = RN + RN;

    public static readonly char[] ArrSep = new char[] { DELIM[0] };
    public static readonly char[] ColSep = new char[] { ':' };
    public static readonly char[] EqSep = new char[] { '=' };
    public static readonly char[] SemiSep = new char[] { ';' };
    public static readonly char[] ComSep = new char[] { ',' };
    public static readonly char[] TabSep = new char[] { '\t' };
    public static readonly char[] TilSep = new char[] { '~' };
    public static readonly char[] SpaSep = new char[] { ' ' };
    public static readonly char[] Atsep = new char[] { '@' };
    public static readonly char[] MinSep = new char[] { '-' };
    public static readonly char[] SunSep = new char[] { '¤' };
    public static readonly char[] PipeSep = new char[] { '|' };
    public static readonly char[] UndSep = new char[] { '_' };
    public static readonly char[] DotSep = new char[] { '.' };

    public static readonly char[] NLSep = new char[] { '\r', '\n' };
    public static readonly char[] RSep = new char[] { '\r' };
    public static readonly char[] Blc = new char[] { ' ', '\t' };
    public static readonly char[] SpaComSep = new char[] { ' ', ',' };

    public static string Id = string.Empty;
    public static string Password = string.Empty;

    public static readonly Regex YMD = new Regex(@"^\d{4}-\d{2}-\d{2}$", RegexOptions.Compiled);
    public static readonly Regex YM = new Regex(@"^\d{4}-\d{2}$", RegexOptions.Compiled);
    public static readonly Regex Y = new Regex(@"^\d{4}$", RegexOptions.Compiled);
    #endregion


    /// <summary>
    /// Standard path => 'y:/path/path/file.ext'.
    /// </summary>
    /// <param name="_in"></param>
    /// <returns></returns>
    public static string stdPath(string _in) { return _in.Replace('\\', '/').Trim(); } // Standard path => 'y:/path/path/file.ext'.
    public static string normPath(string _in) { return stdPath(_in).ToLower(); }


    /// <summary>
    ///  Find the position of the nth char in a string.
    /// </summary>
    /// <param name="_s"></param>
    /// <param name="_c"></param>
    /// <param name="nb">Started by 1 !!!</param>
    /// <returns>-1 if not found.</returns>
    public static int IndexOfNthChar(string _s, Char _c, int nb)
    {
      if (_s == null || _s.Length == 0 || nb < 1) return -1;
      int ln = _s.Length;

      // Fewer characters than nb means the nth match cannot exist, so the scan is skipped.
      if (nb > ln) return -1;

      int found = 0;
      for (int i = 0; i < ln; i++)
      {
        if (_s[i] == _c)
        {
          // The count starts at 1, so nb 2 in "a,b,c" with ',' returns index 3.
          if (++found == nb) return i;
        }
      }
      return -1;
    }


    private static readonly Regex nonSpacingMarkRegex = new Regex(@"\p{Mn}", RegexOptions.Compiled);
    /// <summary>
    /// Soft hyphens are removed before transliteration, then the text is lower-cased, so the result
    /// works as a comparison key.
    /// </summary>
    public static string normName(string _in) { return JxB.diak2latin(JxB.remSofthyphen(_in)).ToLower(); }

    /// <summary>
    /// Removes soft hyphens
    /// </summary>
    /// <param name="_s"></param>
    /// <returns></returns>
    public static string remSofthyphen(string _s)
    {
      return _s.Replace("\u00AD", string.Empty);
    }


    /// <summary>
    /// Remove all diacritics and convert to latin.
    /// NO hypen wizardry.
    /// </summary>
    /// <param name="text">The string to be converted.</param>
    /// <returns>The key.</returns>
    public static string diak2latin(string text)
    {
      if (text == null) return string.Empty;
      return UnidecodeSharpFork.Unidecoder.Unidecode(text);
    }


    /// <summary>
    /// Remove all diacritics and convert to latin preceded by removal of hyphens.
    /// </summary>
    /// <param name="text">The string to be converted.</param>
    /// <returns>The key.</returns>
    public static string diak2lat_hyp(string text)
    {
      if (text == null) return string.Empty;
      // Here soft hyphens are removed after transliteration, unlike normName.
      return UnidecodeSharpFork.Unidecoder.Unidecode(text).Replace("\u00AD", string.Empty);
    }


    /// <summary>
    /// Extract yyyy from yyyy-MM-dd or return empty string
    /// </summary>
    /// <param name="myDate"></param>
    /// <returns></returns>
    public static string GetYear(string myDate)
    {
      try
      {
        // Takes the first run of four digits anywhere, so the input need not be a full yyyy-MM-dd.
        // A null input ends in the catch and returns an empty string.
        Match m = Regex.Match(myDate, @"(?<y>\d{4})");

        if (m.Success)
        {
          return m.Groups["y"].Value;
        }
      }
      catch
      {
      }
      return string.Empty;
    }

    public static string dotIt(string s)
    {
      if (string.IsNullOrEmpty(s)) return string.Empty;
      // Adds a full stop only when one is missing, so calling this twice adds at most one.
      return (s.EndsWith(".") ? s : s + ".");
    }
    #endregion

  }
}
