/*
 * Bundles PagedList results, two or six, into one object whose constructor stores each one in the
 * property of the same position. Nothing here checks that the pages share a page number or page
 * size; that rests with whoever builds them.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Common
{
    // Several result sets, each paged with the same page and page size.
    public class PagedListMultiple<T1, T2>
    {
        public PagedList<T1> Result1 { get; set; }
        public PagedList<T2> Result2 { get; set; }

        public PagedListMultiple(PagedList<T1> result1, PagedList<T2> result2)
        {
            Result1 = result1;
            Result2 = result2;
        }
    }

    /// <summary>
    /// Six-result form; Result1 to Result6 follow the constructor's argument order and may each be
    /// null.
    /// </summary>
    public class PagedListMultiple<T1, T2, T3, T4, T5, T6>
    {
        public PagedList<T1> Result1 { get; set; }
        public PagedList<T2> Result2 { get; set; }
        public PagedList<T3> Result3 { get; set; }
        public PagedList<T4> Result4 { get; set; }
        public PagedList<T5> Result5 { get; set; }
        public PagedList<T6> Result6 { get; set; }

        public PagedListMultiple(PagedList<T1> result1, PagedList<T2> result2, PagedList<T3> result3, PagedList<T4> result4, PagedList<T5> result5, PagedList<T6> result6)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
        }
    }
}
