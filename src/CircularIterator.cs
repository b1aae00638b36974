/*
 * Walks a list in a loop: Next advances the index and wraps past the end to zero, and Get returns
 * the current item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CircularIterator<T>
{
    List<T> m_items;
    int m_index;

    public CircularIterator(List<T> items, int index)
    {
        m_items = items;
        m_index = index;
    }

    public CircularIterator(List<T> items)
    {
        m_items = items;
        m_index = UnityEngine.Random.Range(0, m_items.Count);
    }

    public T Next()
    {
        // With three items at index 2, (2 + 1) % 3 gives 0; an empty list makes the modulo throw.
        m_index = (m_index + 1) % m_items.Count;
        return m_items[m_index];
    }

    public T Get()
    {
        return m_items[m_index];
    }
}
