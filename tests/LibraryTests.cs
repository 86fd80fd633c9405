/*
 * Checks each helper of the TelneRel.se library on small fixed inputs, pairing ordinary cases with
 * the empty, null, out-of-range and malformed inputs that should give "", 0, -1 or null. L4 builds
 * the stub server in stubs/SqlServer, starts it on a free loopback port and talks to it through
 * SqlClient. L5 writes a temporary bitmap, and the rest use only objects in memory and WinForms.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using TelneRel.se;
using Xunit;

/// <summary>
/// The jobs of the library TelneRel.se.
/// </summary>
public class LibraryTests
{
    [Fact]
    public void L1_TextAndNumberHelpers()
    {
        // Items are counted from 0, so 1 picks the second.
        Assert.Equal("b", JxB.GetItem("a;b;c", JxB.SemiSep, 1));
        // The second comma of "a,b,c" is at index 3; n counts from 1, so 0 gives -1 below.
        Assert.Equal(3, JxB.IndexOfNthChar("a,b,c", ',', 2));
        // stdPath trims and turns backslashes into slashes; normPath also lowercases.
        Assert.Equal("c:/games/a.sud", JxB.stdPath(" c:\\games\\a.sud "));
        Assert.Equal("c:/games/a.sud", JxB.normPath("C:\\Games\\A.sud"));
        // dotIt adds a full stop only when one is missing, so a second call changes nothing.
        Assert.Equal("Done.", JxB.dotIt(JxB.dotIt("Done")));
        Assert.Equal("2024", JxB.GetYear("from 2024-03-05"));
        Assert.True(JxB.YMD.IsMatch("2024-03-05") && JxB.YM.IsMatch("2024-03") && JxB.Y.IsMatch("2024"));
        var d = new DateTime(2024, 3, 5, 9, 7, 2);
        // Zero-padded year, month and day, then hours, minutes and seconds, with or without an
        // underscore between.
        Assert.Equal("20240305_090702", JxB.date_timeStr(d));
        Assert.Equal("20240305090702", JxB.dateTimeStr(d));
        Assert.Equal("1", JxB.bItm(true));
        Assert.Equal(0, JxB.btoi(false));
        Assert.Equal("-7 7 70000000000", JxB.itoa(-7) + " " + JxB.itoa(7U) + " " + JxB.itoa(70000000000L));
        Assert.Equal(-12, JxB.atoi("-12"));
        Assert.Equal(12U, JxB.atou("12"));
        Assert.Equal(70000000000L, JxB.atol("70000000000"));
        Assert.Equal("<br>", new StringBuilder("text<br><br>").newLine(3));
    }

    [Fact]
    public void L1_HelpersGiveEmptyOrZeroOnBadInput()
    {
        Assert.Equal("", JxB.GetItem("a;b;c", JxB.SemiSep, 3));
        Assert.Equal("", JxB.GetItem(null, JxB.SemiSep, 0));
        Assert.Equal(-1, JxB.IndexOfNthChar("a,b,c", ',', 3));
        Assert.Equal(-1, JxB.IndexOfNthChar("a,b,c", ',', 0));
        // The whole text must be a number: "4x2" gives 0, not 4, and "-1" does not wrap to a large
        // uint.
        Assert.Equal(0, JxB.atoi("4x2"));
        Assert.Equal(0U, JxB.atou("-1"));
        Assert.Equal(0L, JxB.atol(null));
        Assert.Equal("", JxB.GetYear(null));
        Assert.Equal("", new StringBuilder("<br><br><br>").newLine(2));
        Assert.Equal("", new StringBuilder().newLine(0));
    }

    [Fact]
    public void L2_NameKeysWithoutDiacritics()
    {
        // normName also lowercases and drops the soft hyphen.
        Assert.Equal("asa oberg", JxB.normName("Åsa Ö\u00ADberg"));
        Assert.Equal("Jerome Celik", JxB.diak2latin("Jérôme Çelik"));
        Assert.Equal("Soren", JxB.diak2lat_hyp("Sø\u00ADren"));
        Assert.Equal("Soren", JxB.remSofthyphen("So\u00ADren"));
        Assert.Equal("", JxB.diak2latin(null));
    }

    [Fact]
    public void L3_DataRowValues()
    {
        var t = new DataTable();
        t.Columns.Add("Id", typeof(int));
        t.Columns.Add("Name", typeof(string));
        DataRow r = t.Rows.Add(7, " Seven ");
        Assert.Equal(7, JxB.GetIntItem("Id", r));
        Assert.Equal("Seven", JxB.GetStrItem("Name", r));
        Assert.Equal("Seven", JxB.GetStrItem(1, r));
        // A text column read as an integer gives 0; an unknown name or an index past the last
        // column gives "".
        Assert.Equal(0, JxB.GetIntItem("Name", r));
        Assert.Equal("", JxB.GetStrItem("Missing", r));
        Assert.Equal("", JxB.GetStrItem(5, r));
    }

    [Fact]
    public void L4_SqlServerCommandsIntoADataTable()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
        // Port 0 lets the system pick a free port, which is read and released for the server to
        // take.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        string project = Path.Combine(root, "stubs", "SqlServer");
        var build = new ProcessStartInfo("dotnet", "build \"" + project + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        // Standard output is read to the end so the build cannot stall on a full pipe before
        // WaitForExit.
        using (Process b = Process.Start(build)) { b.StandardOutput.ReadToEnd(); b.WaitForExit(); }
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(project, "bin", "Debug", "net10.0", "SqlServer.dll") + "\" " + port)
        { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process server = Process.Start(psi))
        {
            try
            {
                // Blocks until the server prints its first line, which it does after it has
                // started listening on TCP.
                Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                // For a named instance SqlClient asks the Browser on UDP 1434, which the stub
                // answers with the chosen port.
                using (SqlConnection con = JxB.getConntoMaster("localhost", "SQLEXPRESS", false))
                {
                    Assert.Equal("master", con.Database);
                    // The batch of create and insert returns no result set, so the table has no
                    // rows.
                    Assert.Equal(0, JxB.doSqlCmd("create table t (name text, n int, x real); insert into t values ('a', 1, 0.5), (null, 2, null)", con).Rows.Count);
                    DataTable rows = JxB.doSqlCmd("select name, n, x from t order by n", con);
                    Assert.Equal(2, rows.Rows.Count);
                    Assert.Equal("a", JxB.GetStrItem("name", rows.Rows[0]));
                    // Integers come back as long and reals as double, since the stub sends them as
                    // 8-byte INTN and FLTN; a null stays DBNull.
                    Assert.Equal(2L, rows.Rows[1]["n"]);
                    Assert.Equal(0.5, rows.Rows[0]["x"]);
                    Assert.Equal(DBNull.Value, rows.Rows[1]["name"]);
                    Exception e = Assert.Throws<Exception>(() => JxB.doSqlCmd("select * from missing", con));
                    Assert.StartsWith("doSqlCmd: SQLite Error 1: 'no such table: missing'", e.Message);
                }
            }
            finally { server.Kill(); }
        }
    }

    [Fact]
    public void L5_ImagesFromFiles()
    {
        string f = Path.GetTempFileName();
        new Bitmap(3, 2).Save(f);
        // The temp file ends in .tmp, so setImg is expected to load it by content.
        Assert.Equal(new Size(3, 2), JxB.setImg(f).Size);
        Assert.Null(JxB.setImg(f + ".missing"));
        var pb = new PictureBox();
        JxB.setImg(pb, f);
        Assert.Equal(new Size(3, 2), pb.Image.Size);
        // A missing file clears the box to null rather than leaving the last image.
        JxB.setImg(pb, f + ".missing");
        Assert.Null(pb.Image);
        File.Delete(f);
    }

    [Fact]
    public void L6_MachineUserAndScreenCentre()
    {
        Assert.Equal(Environment.MachineName, JxB.getSrvName());
        // Only the end is compared, so a prefix before the user name is allowed.
        Assert.EndsWith(Environment.UserName, JxB.getUserName());
        Rectangle w = Screen.PrimaryScreen.WorkingArea;
        // Centres within the working area's size, e.g. width 1920 gives x = (1920 - 100) / 2 =
        // 910; the area's own X and Y are not added.
        Assert.Equal(new Point((w.Width - 100) / 2, (w.Height - 60) / 2), JxB.getCentr(new Size(100, 60)));
    }

    [Fact]
    public void L7_OneToOneMapAndQueue()
    {
        var m = new JxB.OneOne<string, int>();
        m.Add("one", 1);
        Assert.Equal(1, m.GetV("one"));
        Assert.Equal("one", m.GetK(1));
        Assert.True(m.ContK("one") && m.ContV(1));
        // A second value under a known key throws, as does looking up a value never added.
        Assert.StartsWith("OneOne.Add: ", Assert.Throws<Exception>(() => m.Add("one", 2)).Message);
        Assert.StartsWith("OneOne.GetK: ", Assert.Throws<Exception>(() => m.GetK(9)).Message);

        var q = new JxB.MyQueue<string>();
        q.Enqueue("a");
        q.Enqueue("b");
        q.Enqueue("c");
        // getFirst and getNext walk the queue without removing; after Remove("b") and Dequeue only
        // "c" is left.
        Assert.Equal("a", q.getFirst());
        Assert.Equal("b", q.getNext());
        Assert.True(q.Remove("b"));
        Assert.Equal("a", q.Dequeue());
        Assert.Equal("c", q.Peek());
        Assert.Equal(1, q.Count);
    }

    [Fact]
    public void L8_FlagWord()
    {
        var b = new BitState();
        Assert.Equal(0x5U, b.set(0x5, true));
        Assert.Equal(0x4U, b.set(0x1, false));
        // isSet needs every bit of its mask: with only 0x4 set, 0x5 is false, and the empty mask 0
        // counts as set.
        Assert.True(b.isSet(0x4) && !b.isSet(0x5));
        Assert.Equal(0x6U, b.setB(0x2));
        Assert.Equal(0x2U, b.remB(0x4));
        Assert.True(b.isSet(0));
        b.setAll();
        Assert.True(b.isSet(0x80000001));
        Assert.Equal(0U, b.reset());
    }

    [Fact]
    public void L9_NavigatorButtonsFollowThePosition()
    {
        ToolStripButton f = new ToolStripButton(), p = new ToolStripButton(), n = new ToolStripButton(), l = new ToolStripButton();
        var nav = new JxB.Navigator<string>(f, p, n, l);
        nav.key_pos.Add("x", 0);
        nav.key_pos.Add("y", 1);
        nav.key_pos.Add("z", 2);
        // Four digits for First, Previous, Next and Last, 1 when enabled.
        Func<string> state = () => "" + JxB.btoi(f.Enabled) + JxB.btoi(p.Enabled) + JxB.btoi(n.Enabled) + JxB.btoi(l.Enabled);
        // At the first position First and Previous go off, at the last Next and Last, and with no
        // keys all four go off and CurrentKey is null.
        nav.CurrentPos = 0;
        nav.updateMove();
        Assert.Equal("0011", state());
        nav.CurrentPos = 1;
        nav.updateMove();
        Assert.Equal("1111", state());
        Assert.Equal("y", nav.CurrentKey);
        nav.CurrentPos = 2;
        nav.updateMove();
        Assert.Equal("1100", state());
        nav.key_pos.Clear();
        nav.updateMove();
        Assert.Equal("0000", state());
        Assert.Null(nav.CurrentKey);
    }
}
