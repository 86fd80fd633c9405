/*
 * Calls each helper of the TelneRel.se library once on fixed input and writes the call with its
 * result to the console. The image part runs only with a first argument. The database part runs
 * only with three, taking the second as server and the third as instance. Without them only the
 * in-memory calls run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using TelneRel.se;

/// <summary>
/// Calls the library TelneRel.se and prints each result.
/// Usage: LibraryExample.exe [image file] [server instance]
/// </summary>
static class LibraryExample
{
    static void Main(string[] args)
    {
        string line = "Telne;Rel;se;sudoku";
        Console.WriteLine("GetItem(\"{0}\", ';', 2): {1}", line, JxB.GetItem(line, JxB.SemiSep, 2));
        Console.WriteLine("IndexOfNthChar(\"{0}\", ';', 2): {1}", line, JxB.IndexOfNthChar(line, ';', 2));
        // "4x2" does not parse as a whole number; LibraryTests expects 0 for it, not 4.
        Console.WriteLine("atoi(\"42\"): {0}, atoi(\"4x2\"): {1}", JxB.atoi("42"), JxB.atoi("4x2"));
        Console.WriteLine("dateTimeStr(now): {0}", JxB.dateTimeStr(DateTime.Now));
        // The third name carries a soft hyphen (U+00AD) inside it, which the name helpers are
        // tested to drop.
        foreach (string name in new[] { "Åsa Öberg", "Jérôme Çelik", "Sø\u00ADren Mølle" })
            Console.WriteLine("normName(\"{0}\"): {1}", name, JxB.normName(name));

        var map = new JxB.OneOne<string, int>();
        map.Add("one", 1);
        map.Add("two", 2);
        Console.WriteLine("OneOne: GetV(\"two\") = {0}, GetK(1) = {1}", map.GetV("two"), map.GetK(1));
        var queue = new JxB.MyQueue<string>();
        queue.Enqueue("first");
        queue.Enqueue("second");
        Console.WriteLine("MyQueue: Dequeue() = {0}, then Count = {1}", queue.Dequeue(), queue.Count);
        var bits = new BitState();
        // 0x5 sets bits 0 and 2; removing 0x1 leaves 0x4, as LibraryTests expects of set, so Data
        // prints 4 and isSet(0x4) True.
        bits.setB(0x5);
        bits.remB(0x1);
        Console.WriteLine("BitState: set 0x5, remove 0x1: Data = 0x{0:X}, isSet(0x4) = {1}", bits.Data, bits.isSet(0x4));
        Console.WriteLine("SbExt.newLine(\"text<br>\", 3): {0}", new StringBuilder("text<br>").newLine(3));

        var table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Name", typeof(string));
        DataRow dr = table.Rows.Add(7, " Seven ");
        Console.WriteLine("GetIntItem(\"Id\"): {0}, GetStrItem(\"Name\"): \"{1}\"", JxB.GetIntItem("Id", dr), JxB.GetStrItem("Name", dr));

        if (args.Length > 0)
        {
            Image img = JxB.setImg(args[0]);
            Console.WriteLine("setImg(\"{0}\"): {1}", args[0], img == null ? "null" : img.Width + "x" + img.Height);
        }
        Console.WriteLine("getSrvName(): {0}", JxB.getSrvName());
        Console.WriteLine("getUserName(): {0}", JxB.getUserName());

        if (args.Length > 2)
        {
            // The connection is disposed at the end of the block; with the stub in stubs/SqlServer
            // running, any instance name leads to its port.
            using (SqlConnection con = JxB.getConntoMaster(args[1], args[2], false))
            {
                Console.WriteLine("getConntoMaster(\"{0}\", \"{1}\", false): {2}", args[1], args[2], con.State);
                // One batch of two statements; under that stub the table lasts only as long as
                // this connection.
                JxB.doSqlCmd("create table grids (name text, givens int); insert into grids values ('easy', 30), ('hard', 21)", con);
                foreach (DataRow row in JxB.doSqlCmd("select name, givens from grids order by givens", con).Rows)
                    Console.WriteLine("doSqlCmd(select): {0} {1}", row["name"], row["givens"]);
                // A missing table is expected to throw; line breaks in the message are replaced so
                // it prints on one line.
                try { JxB.doSqlCmd("select * from nosuchtable", con); }
                catch (Exception e) { Console.WriteLine(e.Message.Replace(Environment.NewLine, " | ")); }
            }
        }
    }
}
