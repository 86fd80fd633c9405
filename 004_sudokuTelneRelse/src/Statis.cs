/*
 * Holds static integer counters and one boolean flag shared across the program, with del returning
 * every field to its starting value.
 */
namespace sudoku.TelneRel.se 
{
  public class Statis
  {
      public static int number = 0; 
      public static int loop = 0; 
      public static int hittaSinglar = 0;
      public static int kollaPar = 0;
      public static int nakedPair =0;
      public static int kollaTrio = 0;
      public static int singleInRCB = 0;
      public static int block_block = 0;
      public static int xWings = 0;
      public static int systematisk = 0;
      /// <summary>
      /// The only non-integer field.
      /// </summary>
      public static bool syntaxErr = false;
      public static int MxLev = 0;

      /// <summary>
      /// Static values persist for the whole process until this runs; it resets all twelve fields,
      /// integers to zero and syntaxErr to false.
      /// </summary>
      public static void del()
      {
            number = 0;
            loop = 0; 
            hittaSinglar = 0; 
            kollaPar = 0; 
            nakedPair = 0; 
            kollaTrio = 0; 
            singleInRCB = 0; 
            block_block = 0; 
            xWings = 0; 
            systematisk = 0; 
            syntaxErr = false;
            MxLev = 0;
      }

  }
}
