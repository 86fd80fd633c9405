/*
 * Counts elapsed play time on MainForm's shared timer and shows it as hours:minutes:seconds in a
 * label. The static constructor hooks AddSec to the timer once; start resets the counters, swaps a
 * running timer for a new one with the same interval, and starts it.
 */
using System;
using System.Windows.Forms;

namespace sudoku.TelneRel.se {
    public static class Clock {
        static int s;
        static int m;
        static int h;
        static Label times;

        static Clock(){
            s=m=h=0;
            MainForm.the_timer.Tick += new EventHandler(AddSec);
        }

        public static void start(Label _l) {
            times = _l;
            s=m=h=0;
            // A running timer is disposed and replaced with a new one carrying the tick handler,
            // so counting restarts from zero.
            if((MainForm.the_timer != null) && (MainForm.the_timer.Enabled)){
                int iv = MainForm.the_timer.Interval;
                MainForm.the_timer.Dispose();
                MainForm.the_timer = new Timer();
                MainForm.the_timer.Interval = iv;
                MainForm.the_timer.Tick += new EventHandler(AddSec);
            }
            MainForm.the_timer.Start();
        }
        /// <summary>
        /// DEFINE LO ACCIONES DEL TIMER
        /// </summary>
        /// <param name="myEventArgs">EVENTARGS</param>
        static void AddSec(Object myObject, EventArgs myEventArgs) {
            s++;
            if(s==60) {
                s=0;
                m++;
                if(m==60) {
                    m = 0;
                    h++;
                }
            }
            // Each field is padded to two digits: h=1, m=5, s=7 shows 01:05:07.
            times.Text = string.Format("{0:00}:{1:00}:{2:00}",h,m,s);
        }
    }
}
