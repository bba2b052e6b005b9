/*
 * Stores render commands in a List in arrival order and hands them out front first. Enqueue,
 * Dequeue, Peek, Clear, GetFirst and CountOf lock SyncRoot for each access. Contains(item),
 * CopyTo, ToArray and enumeration read the list without that lock. A caller that needs a stable
 * view can hold SyncRoot itself, and Monitor lets the queue's own methods re-enter it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.CompilerServices;
using PELBEZA.Controls.LineChart.Task;

namespace PELBEZA.Controls.LineChart
{
    /// <summary>
    /// A list-backed queue that holds at most one command per kind and source. Enqueue drops the
    /// earlier command of the same kind for the same source and appends the new one at the end.
    /// </summary>
    internal class RenderCommandThreadQueue : IEnumerable<LineChartRenderThread.RenderCommand>
    {
        List<LineChartRenderThread.RenderCommand> internalQueue;
        public RenderCommandThreadQueue()
        {
            internalQueue = new List<LineChartRenderThread.RenderCommand>();
        }
        /// <summary>
        /// Wraps the given list itself rather than a copy, so later changes to that list show in
        /// the queue.
        /// </summary>
        public RenderCommandThreadQueue(List<LineChartRenderThread.RenderCommand> q)
        {
            internalQueue = q;
        }
        public int Count
        {
            get
            {
                return internalQueue.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        readonly object syncRoot = new object();
        public object SyncRoot
        {
            get { return syncRoot; }
        }
        public bool Contains(RenderCommandKind kind)
        {
            return GetFirst(kind) != null;            
        }
        /// <summary>
        /// Returns the first command of this kind from any source, or null when there is none.
        /// Contains(kind) depends on that null.
        /// </summary>
        public LineChartRenderThread.RenderCommand GetFirst(RenderCommandKind kind)
        {            
            lock (syncRoot)
            {
                foreach (var i in internalQueue)
                    if (i.Command == kind)
                        return i;
            }
            return null;            
        }
        /// <summary>
        /// Counts commands of this kind across all sources.
        /// </summary>
        public int CountOf(RenderCommandKind kind)
        {
            int cnt = 0;            
            lock (syncRoot)
            {
                foreach (var i in internalQueue)
                    if (i.Command == kind)
                        cnt++;
            }
            return cnt;            
        }
        public void Enqueue(LineChartRenderThread.RenderCommand item)
        {
            // Replacing the command moves its kind to the back of the queue. Commands of other
            // sources stay, since every chart shares this queue. The removal and the append take
            // the lock separately.
            LineChartRenderThread.RenderCommand t;
            lock (syncRoot)
                t = internalQueue.Find(i => i.Command == item.Command && i.Source == item.Source);
            if (t != null)
            {
                lock (syncRoot)
                {
                    internalQueue.Remove(t);
                }
            }
            lock (syncRoot)
            {
                internalQueue.Add(item);
            }
        }
        public LineChartRenderThread.RenderCommand Dequeue()
        {
            LineChartRenderThread.RenderCommand item;
            lock (syncRoot)
            {
                // On an empty queue the List indexer throws ArgumentOutOfRangeException, so
                // callers check Count first. List.Remove takes out the first element equal to
                // item, which is the one at index 0.
                item = internalQueue[0];
                internalQueue.Remove(item);
            }
            return item;
        }
        public LineChartRenderThread.RenderCommand Peek()
        {
            LineChartRenderThread.RenderCommand item;
            lock (syncRoot)
            {
                // Throws the same way on an empty queue, and leaves the front command in place.
                item = internalQueue[0];
            }
            return item;
        }
        public void Clear()
        {
            lock (syncRoot)
            {
                internalQueue.Clear();
            }
        }
        public bool Contains(LineChartRenderThread.RenderCommand item)
        {
            return internalQueue.Contains(item);
        }
        public void CopyTo(LineChartRenderThread.RenderCommand[] array, int arrayIndex)
        {
            internalQueue.CopyTo(array, arrayIndex);

        }
        public LineChartRenderThread.RenderCommand[] ToArray()
        {
            return internalQueue.ToArray();
        }
        public IEnumerator<LineChartRenderThread.RenderCommand> GetEnumerator()
        {
            return internalQueue.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return internalQueue.GetEnumerator();
        }
    }
}
