/*
 * Extends PropertyChangedEventArgs with the collection position of the item whose property
 * changed.
 */
using System.ComponentModel;

namespace QuadaFen.Models
{
    /// <summary>
    /// 用于记录集合编号的事件实参
    /// </summary>
    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public int CollectionIndex { get; }
        public ItemPropertyChangedEventArgs(int index, string name) : base(name)
        {
            CollectionIndex = index;
        }

        /// <summary>
        /// Copies only PropertyName from the given args and pairs it with the index.
        /// </summary>
        public ItemPropertyChangedEventArgs(int index, PropertyChangedEventArgs args) : this(index, args.PropertyName) { }
    }
}
