/*
 * Gives service letter lists their own envelope with public data, result, amount and error fields;
 * the data is a list of letter items.
 */
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    class ServiceLetterListResponse : AbstractResponseServiceLetter<List<ServiceLetterItems>>
    {

    }

    abstract class AbstractResponseServiceLetter<T>
    {
        public T data;
        public int result;
        public int amount;
        public DCPError error;
    }
}
