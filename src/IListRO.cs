using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Read-only view of a List: it can be counted, indexed and walked with foreach, but not changed.
/// A List converts to it implicitly, so a method that returns a List can be read through it
/// without a copy. The view follows later changes of the list it wraps.
/// </summary>
public struct IListRO<T> : IReadOnlyList<T>
{
	private readonly List<T> list_items;

	public IListRO(List<T> items)
	{
		list_items = items;
	}

	public static implicit operator IListRO<T>(List<T> items)
	{
		return new IListRO<T>(items);
	}

	/// <summary>
	/// A view of null counts as empty.
	/// </summary>
	public int Count
	{
		get { return list_items == null ? 0 : list_items.Count; }
	}

	public T this[int index]
	{
		get
		{
			if (list_items == null)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			return list_items[index];
		}
	}

	public bool Contains(T item)
	{
		return list_items != null && list_items.Contains(item);
	}

	public int IndexOf(T item)
	{
		return list_items == null ? -1 : list_items.IndexOf(item);
	}

	/// <summary>
	/// foreach binds to this struct enumerator, so walking the view allocates nothing.
	/// </summary>
	public List<T>.Enumerator GetEnumerator()
	{
		return (list_items ?? s_empty).GetEnumerator();
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	private static readonly List<T> s_empty = new List<T>();
}
