/*
 * Keeps a two-way map between keys and positions plus a current position, and from them enables or
 * disables four toolbar buttons. Callers fill key_pos, set CurrentPos, then call updateMove; an
 * empty map resets CurrentPos to -1.
 */
using System.Windows.Forms;

namespace TelneRel.se
{
  public static partial class JxB
  {
    public class Navigator<T>
    {
      public OneOne<T, int> key_pos = new OneOne<T, int>();
      public int CurrentPos = -1;
      public T CurrentKey
      {
        get
        {
          if (CurrentPos == -1) return default(T);
          else return key_pos.GetK(CurrentPos);
        }
      }
      private ToolStripButton f, p, n, l;
      public Navigator(ToolStripButton f, ToolStripButton p, ToolStripButton n, ToolStripButton l)
      {
        this.f = f;
        this.p = p;
        this.n = n;
        this.l = l;
      }

      public void updateMove()
      {
        if (key_pos.Count == 0)
        {
          f.Enabled = false; p.Enabled = false; n.Enabled = false; l.Enabled = false;
          CurrentPos = -1;
          return;
        }

        // With 3 keys, CurrentPos 2 turns n and l off, while CurrentPos 0 leaves them on and turns
        // f and p off.
        if (CurrentPos < key_pos.Count - 1) { l.Enabled = true; n.Enabled = true; }
        else { l.Enabled = false; n.Enabled = false; }

        if (CurrentPos > 0) { f.Enabled = true; p.Enabled = true; }
        else { f.Enabled = false; p.Enabled = false; }
      }

    }
  }
}
