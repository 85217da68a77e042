/*
 * Queue<T> whose Enqueue and TryDequeue run under one lock, so socket events can add packets while
 * Update removes them.
 */
using System.Collections.Generic;

internal class ConcurQueue<T>
{
    private readonly object m_cLocked = new object();
    private Queue<T> m_cQueue = new Queue<T>();

    public bool TryDequeue(out T result)
    {
        lock (m_cLocked)
        {
            // On an empty queue, result is left as default(T) and false is returned.
            result = default(T);
            if (m_cQueue.Count > 0)
            {
                result = m_cQueue.Dequeue();
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void Enqueue(T data)
    {
        lock (m_cLocked)
        {
            m_cQueue.Enqueue(data);
        }
    }

    public int GetCount()
    {
        // Reads Count without taking the lock, so the value can be stale while another thread is
        // enqueuing.
        return m_cQueue.Count;
    }
}
