// Stand-in for the editor's script API (ScriptPortal.Vegas): a plain in-memory model, not the editor.
using System.Collections;
using System.Collections.Generic;

namespace ScriptPortal.Vegas
{
    /// <summary>
    /// Base of every collection in the model. Enumeration walks a snapshot taken when
    /// GetEnumerator is called, so a loop may add or remove items without an exception.
    /// </summary>
    public abstract class ItemList<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public IEnumerator<T> GetEnumerator() => new List<T>(Items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Inserts after every item that does not sort after it (stable ties).</summary>
        internal void InsertSorted(T item, System.Func<T, Timecode> key)
        {
            Timecode k = key(item);
            int i = Items.Count;
            while (i > 0 && key(Items[i - 1]) > k) i--;
            Items.Insert(i, item);
        }
    }
}
