using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuadaFen.Services
{
    /// <summary>
    /// Data store of one item type. The stores share no other member, so this is the only one; a
    /// store without a search keeps the default, which throws NotSupportedException.
    /// </summary>
    public interface IDataStore<T>
    {
        Task<IEnumerable<T>> SearchItemsAsync(T item) => throw new NotSupportedException();
    }
}
