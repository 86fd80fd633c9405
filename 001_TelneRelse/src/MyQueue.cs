/*
 * A first-in-first-out queue over a linked list that also lets callers walk its items in order
 * without removing them. getFirst starts a walk with a stored enumerator, and getNext must only be
 * called after it; both return default(T) once items run out.
 */
using System.Collections.Generic;

namespace TelneRel.se
{
  public static partial class JxB
  {
    /// <summary>
    /// läser med First vid dequeue. lägger alltid till allra sist
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MyQueue<T>
    {
      private LinkedList<T> list = new LinkedList<T>();
			private  IEnumerator<T> e;

      public void Clear() { list.Clear(); }

      public T getFirst() 
			{
				e = (IEnumerator<T>) list.GetEnumerator();
				e.Reset();
        if (e.MoveNext()) return e.Current;
        else return default(T);
      }

      public T getNext()
      {
        if (e.MoveNext()) return  e.Current;
        else return default(T);
      }

      public void Enqueue(T t) { list.AddLast(t); }
      /// <summary>
      /// Requires Count &gt; 0, since an empty list has a null First.
      /// </summary>
      public T Dequeue() { T t = list.First.Value; list.RemoveFirst(); return t; }
      public T Peek() { return list.First.Value; }
      public bool Remove(T t) { return list.Remove(t); }
      public int Count { get { return list.Count; } }
    }


  }

}
