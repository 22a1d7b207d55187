// Stand-in for the BetterList<T> list class of the UI toolkit the code imports (a growable array
// whose item count is the public field size). Only the members the code calls.

/// <summary>A list over a growable array; size is the number of items in use.</summary>
public class BetterList<T>
{
    public T[] buffer;

    public int size = 0;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            T[] newList = new T[buffer == null ? 32 : buffer.Length * 2];
            if (buffer != null && size > 0) buffer.CopyTo(newList, 0);
            buffer = newList;
        }
        buffer[size++] = item;
    }

    public void RemoveAt(int index)
    {
        if (buffer != null && index > -1 && index < size)
        {
            --size;
            buffer[index] = default(T);
            for (int b = index; b < size; ++b) buffer[b] = buffer[b + 1];
            buffer[size] = default(T);
        }
    }

    public void Clear()
    {
        size = 0;
    }
}
