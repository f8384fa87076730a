/*
 * Pairs one PagedList with one, two or three whole lists, with a separate class for each count,
 * since C# tells generic classes apart by their number of type arguments. Each constructor only
 * stores the references it is given, in argument order, without null checks.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Common
{
    // A paged first result set (Result1) and the whole rows of the sets that follow it.
    public class PagedListAndResultMultiple<T1, T2>
    {
        public PagedList<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }

        public PagedListAndResultMultiple(PagedList<T1> result1, List<T2> result2)
        {
            Result1 = result1;
            Result2 = result2;
        }
    }

    /// <summary>
    /// Three-result form: Result2 and Result3 keep the order of the constructor's arguments and are
    /// plain lists, not pages.
    /// </summary>
    public class PagedListAndResultMultiple<T1, T2, T3>
    {
        public PagedList<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }

        public PagedListAndResultMultiple(PagedList<T1> result1, List<T2> result2, List<T3> result3)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
        }
    }

    /// <summary>
    /// Four-result form: only Result1 carries page data; Result2 to Result4 hold every row they
    /// were given.
    /// </summary>
    public class PagedListAndResultMultiple<T1, T2, T3, T4>
    {
        public PagedList<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }

        public PagedListAndResultMultiple(PagedList<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
        }
    }
}
