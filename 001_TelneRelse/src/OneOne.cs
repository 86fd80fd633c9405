using System;
using System.Collections.Generic;

namespace TelneRel.se
{
  public static partial class JxB
  {
    /// <summary>
    /// Rel 1-1 (1.3.0.1)
    /// ONLY run with 1o1: !ContK(a) ANd !ContV(a) OR ContK(a) And ContV(a)
    /// i.e. int a(b) where b may  be null or string a(b) where b may not be null. i.e. str a(int)
    /// NOTE: It may be necessary to reverse K and V on internals so the results appear as expected. Access forms.
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="V"></typeparam>
    public class OneOne<K, V>
    {
      private Dictionary<K, V> t_kv = new Dictionary<K, V>();
      private Dictionary<V, K> t_vk = new Dictionary<V, K>();

      public Dictionary<K, V> GetKeyValDict { get { return t_kv; } }
      public void Clear() { t_kv.Clear(); t_vk.Clear(); }
      public bool ContK(K _k) { return t_kv.ContainsKey(_k); }
      public bool ContV(V _v) { return t_vk.ContainsKey(_v); }
      /// <summary>
      /// When the value is a duplicate, the key is taken out of t_kv again after the second Add
      /// fails, so the two maps stay in step.
      /// </summary>
      public void Add(K _k, V _v) { try { t_kv.Add(_k, _v); try { t_vk.Add(_v, _k); } catch { t_kv.Remove(_k); throw; } } catch (Exception e) { throw new Exception("OneOne.Add: " + e.Message); } }
      /// <summary>
      /// A missing entry surfaces as an exception with the prefix added and the inner exception
      /// dropped.
      /// </summary>
      public K GetK(V _v) { try { return t_vk[_v]; } catch (Exception e) { throw new Exception("OneOne.GetK: " + e.Message); } }
      public V GetV(K _k) { try { return t_kv[_k]; } catch (Exception e) { throw new Exception("OneOne.GetV: " + e.Message); } }
      /// <summary>
      /// Counts the pairs held in t_kv.
      /// </summary>
      public int Count { get { return t_kv.Count; } }
    }
  }
}
