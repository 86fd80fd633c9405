/*
 * Starts the Windows Forms app, passing the main form the first argument if it names an existing
 * file, else an empty path. The form is kept in a static field that other classes reach.
 */
using System;
using System.Windows.Forms;

namespace sudoku.TelneRel.se
{
	public class Program
	{
		public static MainForm minForm;
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			string p=string.Empty;
			if(args.Length>0)
				if(System.IO.File.Exists(args[0]))
					p=args[0];
			minForm=new MainForm(p);
			Application.Run(minForm);
		}
	}

}
