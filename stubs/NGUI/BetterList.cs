// Replacement for NGUI: BetterList<T>, the plain list that grids hand out (their children) and whose compare function they sort by.
public class BetterList<T>
{
    public delegate int CompareFunc(T left, T right);

    T[] buffer = new T[0];

    /// <summary>How many items the list holds.</summary>
    public int size;

    public T this[int i]
    {
        get
        {
            if (i < 0 || i >= size) throw new System.IndexOutOfRangeException();
            return buffer[i];
        }
    }

    internal void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
        buffer[size++] = item;
    }
}
