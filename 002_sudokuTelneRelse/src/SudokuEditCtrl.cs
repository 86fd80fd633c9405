using System;
using System.Drawing;
using System.Windows.Forms;
using HalfByte=System.Byte;

using C = sudoku.TelneRel.se.BoardConstants;
using sudoku.TelneRel.se;

namespace sudoku.TelneRel.se
{
	/// <summary>
	/// One grid cell. r and c hold its row and column, 0 to 8.
	/// </summary>
	public class SudokuEditCtrl : TextBox
	{
		const float Fsz = 16.0F;
		private static Color BC = Color.FromArgb(255,255,255);
		private static Color FC = Color.FromArgb(  0,128,0  );
		private static Font  F  = new Font("Microsoft Sans Serif",Fsz,FontStyle.Regular,GraphicsUnit.Point,((byte)(0)));
		public static MainForm m_mainForm;

		public uint r,c;

		public event EventHandler Fixed; //'Fixed 이벤트 정의

		void OnFixed(EventArgs e)
		{
			if (Fixed != null) Fixed(this, e);
		}

		public SudokuEditCtrl(uint _r, uint _c, MainForm mf)
		{
			m_mainForm=mf;
			r=_r;
			c=_c;
			BorderStyle=BorderStyle.FixedSingle;
			this.Cursor=Cursors.Hand;
			this.Size=new System.Drawing.Size(30,50);
			this.Font=F;
			TextAlign=System.Windows.Forms.HorizontalAlignment.Center;
			KeyPress+=new KeyPressEventHandler(this.MinKeyPress);
			KeyUp+=new KeyEventHandler(this.MinKeyUp);
			KeyDown+=new KeyEventHandler(this.MinKeyDown);
		}
		private void MinKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if((MainForm.MODE_STOP & MainForm.m_mode)!=0){
				e.Handled=true;
				return;
			}
		}
		private void MinKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int mr=(int)r,mc=(int)c;
			// Ctrl+Z and Ctrl+Y act only in ISOLVE mode. Any exception from the undo store, such as
			// when nothing is left to undo, becomes a beep.
			if(MainForm.m_mode==Mode.ISOLVE && e.Control){
				// ctrl + 'Z'
				if(e.KeyCode==Keys.Z){
					try {
						uint tp = MainForm.m_undo.getUndoPos();
						// Passes the cell's current item so the undo store can keep it for redo.
						C.PosData td = MainForm.m_undo.getUndo(MainForm.m_model.getItem(tp));
						MainForm.m_model.setItem(td.pos,td.data);
						Program.minForm.onScreen();
					} catch  {
						System.Media.SystemSounds.Beep.Play();
					}
				}
				// ctrl + 'Y'
				else if(e.KeyCode==Keys.Y){
					try {
						uint tp = MainForm.m_undo.getRedoPos();
						C.PosData td = MainForm.m_undo.getRedo(MainForm.m_model.getItem(tp));
						MainForm.m_model.setItem(td.pos,td.data);
						Program.minForm.onScreen();
					} catch  {
						System.Media.SystemSounds.Beep.Play();
					}
				}
				e.Handled=true;
				return;
			}
			switch (e.KeyValue){
			case (int)Keys.Delete :
				// A cell is cleared only if it was entered in the current mode: GIVEN cells in
				// PREP, GUESSED cells in ISOLVE.
				if(MainForm.m_mode==Mode.PREP && MainForm.m_model.getState(r,c)==FSTAT.GIVEN
					|| MainForm.m_mode==Mode.ISOLVE && MainForm.m_model.getState(r,c)==FSTAT.GUESSED)
					MainForm.m_model.setDefault(r,c);
				// Outside ISOLVE the puzzle is solved again so the display and tooltip match the new
				// givens.
				if(MainForm.m_mode!=Mode.ISOLVE) {
					string tres;
					m_mainForm.solveMe(ref MainForm.m_model,out tres);
					Program.minForm.setToolTip();
				}
				Program.minForm.onScreen();
				break;
			case (int)Keys.Left :
				// Arrows wrap around, so Left from column 0 lands on column 8.
				if(mc<1)mc=8;
				else mc--;
				break;
			case (int)Keys.Up :
				if(mr<1)mr=8;
				else mr--;
				break;
			case (int)Keys.Right :
				if(mc>7)mc=0;
				else mc++;
				break;
			case (int)Keys.Down :
				if(mr>7)mr=0;
				else mr++;
				break;
			default :
				return;
			}
			// The cell array is indexed column first.
			SudokuEditCtrl te2=Program.minForm.E[mc,mr];
			te2.Focus();
			Program.minForm.setToolTip();
			e.Handled=true;
		}
		public void toScr(uint _v, FSTAT _c)
		{
			this.Text=" ";
			switch(_c){
			case FSTAT.GIVEN :
				ForeColor = Color.FromKnownColor(KnownColor.WindowText);
				BackColor = Color.FromKnownColor(KnownColor.Window);
				break;
			case FSTAT.GUESSED :
				ForeColor = FC;
				BackColor = BC;
				break;
			case FSTAT.EMPTY :
				ForeColor = Color.FromKnownColor(KnownColor.WindowText);
				BackColor = Color.FromKnownColor(KnownColor.Window);
				break;
			}
			if(_v != 0) this.Text=string.Format("{0}",_v);
		}
		private void MinKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if((MainForm.MODE_STOP & MainForm.m_mode)!=0) {
				e.Handled=true;
				return;
			}
			char ch = e.KeyChar;
			// (mode==ISOLVE && given) || (mode==PREP && fixed && val!=getScrVal(row,col)) 이면 취소
			if((Mode.ISOLVE & MainForm.m_mode)!=0 && MainForm.m_model.getState(r,c)==FSTAT.GIVEN
				|| (Mode.PREP & MainForm.m_mode)!=0 && MainForm.m_model.getState(r,c)==FSTAT.GUESSED
				&& ch-'0' !=  MainForm.m_model.getScrVal(r,c)) {
				e.Handled=true;
				return;
			}
			string tres = "";
			//e.KeyChar : 사용자가 입력한 한 값
			//this.Text : 셀 안에 있는 값
			TextBox tmp=(TextBox)sender;
			// '0' is treated as clearing the cell.
			if(ch=='0') ch=' ';
			switch(ch){
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				case ' ':
					// Digits become single bits, so '5' gives 32. For ' ', ch-'0' is -16, and a
					// uint shift uses only the low five bits, so the result is 1<<16 = 65536.
					tres=inputSyntax(r,c,1U<<(ch-'0'));
					// An empty result means the entry was accepted; otherwise the cell shows
					// blank.
					if(tres.Length==0)
					{
						tmp.Text=ch.ToString();
						Program.minForm.onScreen();
					} else {
						tmp.Text=" ";
					}
					break;
			}
			e.Handled=true;
			// Raises Fixed once the model reports the puzzle as solved.
			if(MainForm.m_mode==Mode.ISOLVE && MainForm.m_model.Klar==SSTAT.YES)
				OnFixed(EventArgs.Empty);
			Program.minForm.setToolTip();
		}
		//입력값이 포맷에 맞는지 체크
		public static string inputSyntax(uint _r,uint _c,uint _v)
		{
			FSTAT st = Mode.ISOLVE==MainForm.m_mode ? FSTAT.GUESSED : FSTAT.GIVEN;
			if(_v==65536)
			{
				// 1022 sets bits 1 to 9, meaning any digit, so the cell becomes empty.
				_v=1022;
				st=FSTAT.EMPTY;
			}
			//바뀐값이 공란이고 현재 그 셀이 Empty면 return
			if(MainForm.m_model.getState(_r,_c) == FSTAT.EMPTY
				&& _v==1022) return "";
			// Works on a copy so that a refused entry leaves the live model unchanged.
			CSudokuSolver tss = MainForm.m_model.makeBup(Mode.ISOLVE != MainForm.m_mode);
			Cell tolditem = new Cell(tss.getItem(_r,_c));
			tss.setVal  (_r,_c,_v);
			tss.setState(_r,_c,st);
			if(Mode.ISOLVE != MainForm.m_mode) {
				string tres;
				//solveMe 함수에서 문제가 되는지 체크
				SSTAT erVal=m_mainForm.solveMe(ref tss,out tres);
				// Outside ISOLVE the model becomes the solver's result, unless the entry is refused
				// or conflicts, which leave no result for it.
				if(tres==string.Empty && SSTAT.ERROR!=erVal)
					MainForm.m_model=CSudokuSolver.theSolution;
				if(Mode.PREP==MainForm.m_mode && SSTAT.YES == erVal) {
					MainForm.bs.remB(69U);
					m_mainForm.setDisable();
				}
				if(tres!=string.Empty)
					return tres;
			} else {
				string ts;
				ts = tss.checkSyntax();
				if(ts != "") {
					MessageBox.Show(ts, "TelneRel  -  Sudoku");
					return ts;
				}
				// The undo record stores the cell's item from before the change and is written
				// only after the syntax check passes.
				C.PosData cc = new C.PosData(CSudokuSolver.idx(_r,_c),tolditem);
				MainForm.m_undo.setUndo(cc);
				MainForm.m_model = tss;
			}
			return "";
		}
	}
}
