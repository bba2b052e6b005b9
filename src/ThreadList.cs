using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

namespace PELBEZA.Controls.LineChart
{
  /// <summary>
  /// A thread save List.
  /// </summary>
  /// <typeparam name="T">Type of the items in the list.</typeparam>
  public class ThreadList<T> : IList<T>
  {
    #region Constructors
    public ThreadList()
    {
      list = new List<T>();
    }

    public ThreadList(int capacity)
    {
      list = new List<T>(capacity);
    }

    /// <summary>
    /// The given list is used directly, not copied, so changes made through the original reference
    /// bypass the lock.
    /// </summary>
    public ThreadList(List<T> owner)
    {
      list = owner;
    }
    #endregion

    #region IList<T> Members
    /// <summary>
    /// Reads take the same lock as writes, so a read never sees a write half done.
    /// </summary>
    public T this[int index]
    {
      get
      {
        lock (syncRoot)
          return list[index];
      }
      set
      {
        lock (syncRoot)
          list[index] = value;
      }
    }
    #endregion

    #region ICollection<T> Members
    public int Count
    {
      get { return list.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public void Add(T item)
    {
      lock (syncRoot)
        list.Add(item);
    }

    /// <summary>
    /// The whole range is added under one lock, so other writers cannot interleave items in the
    /// middle of it.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
      lock (syncRoot)
        list.AddRange(items);
    }

    public bool Remove(T item)
    {
      bool result;
      lock (syncRoot)
        result = list.Remove(item);

      return result;
    }

    /// <summary>
    /// Removes the <typeparamref name="T"/> item at the specified index.
    /// </summary>
    /// <param name="index">Zero-based index of the item to remove.</param>
    public void RemoveAt(int index)
    {
      lock (syncRoot)
        list.RemoveAt(index);
    }

    public void Clear()
    {
      lock (syncRoot)
        list.Clear();
    }
    
    public bool Contains(T item)
    {
      lock (syncRoot)
        return list.Contains(item);
    }

    public int IndexOf(T item)
    {
      lock (syncRoot)
        return list.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
      lock (syncRoot)
        list.Insert(index, item);
    }

    /// <summary>
    /// Copies the content to an array. Array must have greater size than list.Count+arrayIndex.
    /// </summary>
    /// <param name="array">The array to copy the items to.</param>
    /// <param name="arrayIndex">start index of the array.</param>
    public void CopyTo(T[] array, int arrayIndex)
    {
      lock (syncRoot)
        list.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Copies the all items in the ThreadList to a new Array.
    /// </summary>
    public T[] ToArray()
    {
      lock (syncRoot)
        return list.ToArray();
    }
    #endregion

    #region IEnumerable<T> Members
    /// <summary>
    /// The enumerator walks a snapshot, so writes from another thread during enumeration do not
    /// disturb it.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
      return ((IEnumerable<T>)ToArray()).GetEnumerator();
    }
    #endregion

    #region IEnumerable Members
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion
    #region Private variables
    private readonly object syncRoot = new object();
    
    private List<T> list;
    #endregion
  }
}
