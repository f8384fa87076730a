/*
 * Bundles several lists of rows, each with its own element type, into one object, with a separate
 * generic class for each supported list count, the smallest taking two lists and the largest
 * forty-five. In each class the k-th type argument types the k-th list and the property Result k,
 * and the constructor does nothing but assign. C# tells these classes apart only by how many type
 * arguments they take, so the count a caller writes picks the class.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Common
{
    // The result sets of one stored procedure call, in the order the procedure returns them:
    // Result1 holds the rows of the first set, Result2 of the second, and so on.
    public class ResultMultiple<T1, T2>
    {
        /// <summary>
        /// Rows of the first set; Result1[0] is its first row, as the 1 in the name counts sets
        /// from one while list indexes start at zero.
        /// </summary>
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }

        /// <summary>
        /// Both arguments are required, with no defaults. Null leaves that property null, so
        /// Result2.Count would throw NullReferenceException, while an empty list gives Count 0.
        /// Example: new ResultMultiple&lt;int, string&gt;(new List&lt;int&gt; { 1, 2 }, new
        /// List&lt;string&gt;()) gives Result1.Count 2 and Result2.Count 0.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2)
        {
            // Stores the reference, not a copy: rows added to the caller's list afterwards also
            // show up in Result1.
            Result1 = result1;
            Result2 = result2;
        }
    }

    /// <summary>
    /// Three-set form, typed List&lt;T1&gt;, List&lt;T2&gt; and List&lt;T3&gt;. It does not derive
    /// from the two-set class, so code written for ResultMultiple&lt;T1, T2&gt; cannot take it,
    /// even when the first two type arguments match.
    /// </summary>
    public class ResultMultiple<T1, T2, T3>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }

        /// <summary>
        /// Arguments map by position only; with ResultMultiple&lt;int, int, int&gt; two lists can
        /// be swapped and still compile, putting rows under the wrong Result without any error.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3)
        {
            Result1 = result1;
            Result2 = result2;
            // No assignment reads another property, so these three lines give the same outcome in
            // any order.
            Result3 = result3;
        }
    }

    /// <summary>
    /// Four-set form; T1 to T4 carry no constraints, so value types such as int are as valid as
    /// classes, and the types may repeat.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }

        /// <summary>
        /// Passing one list instance for two positions whose types match makes both properties
        /// refer to it, so a row added through one is seen through the other.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            // Setters are public, so Result4 or any other set can be replaced after construction;
            // nothing keeps it in step with the rest.
            Result4 = result4;
        }
    }

    /// <summary>
    /// Five-set form. At run time its generic type is named ResultMultiple`5; the backtick and
    /// arity are how reflection tells it from the other classes here.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }

        /// <summary>
        /// With five type arguments written, a call must pass exactly five lists; four or six fail
        /// to compile, as this class has no other constructor.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            // Result5 is assigned last and holds whatever the fifth argument was, null included.
            Result5 = result5;
        }
    }

    /// <summary>
    /// Six-set form. Each property is an auto-property, so reading one just returns the stored
    /// reference, with nothing loaded or computed behind it.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }

        /// <summary>
        /// Example: with ResultMultiple&lt;int, int, int, string, string, string&gt; the first
        /// three arguments must be List&lt;int&gt; and the last three List&lt;string&gt;; the
        /// compiler rejects a List&lt;string&gt; in third place.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            // An empty list here gives Result6.Count 0, while null leaves Result6 null and
            // Result6.Count throwing.
            Result6 = result6;
        }
    }

    /// <summary>
    /// Seven-set form; the seventh type argument, T7, types Result7, the last property.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }

        /// <summary>
        /// Nothing is validated: lists of any length, empty lists and nulls are all stored as
        /// given.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            // Last of seven assignments; after it, Result1 to Result7 each point at the list
            // passed in the same position.
            Result7 = result7;
        }
    }

    /// <summary>
    /// Eight-set form. The properties carry no names beyond their index, so what Result8 holds is
    /// fixed only by the order in which the creator passed the lists.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }

        /// <summary>
        /// Worked mapping: the eighth parameter, result8, is typed List&lt;T8&gt; and lands in
        /// Result8; with ResultMultiple&lt;byte, short, int, long, float, double, decimal,
        /// string&gt;, Result8 is a List&lt;string&gt;.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            // Result6 keeps result6 by reference, so clearing the caller's list later also empties
            // Result6.
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
        }
    }

    /// <summary>
    /// Nine-set form; a method expecting the nine-argument class won't accept the eight- or ten-set
    /// class, as these types share no base besides object.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }

        /// <summary>
        /// Constructor calls can't infer type arguments, so all nine must be written in the new
        /// expression, in the order of the lists that follow.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            // Result9 stays null when null is passed; readers need a null check before calling
            // List members on it.
            Result9 = result9;
        }
    }

    /// <summary>
    /// Ten-set form, Result1 to Result10, each a List of the type argument at the same position.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }

        /// <summary>
        /// Ten required arguments and no overload; to build one with fewer real sets, null or empty
        /// lists fill the unused positions.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            // Setting Result10 to another list later rebinds only this property; the list the
            // caller passed is left as it was.
            Result10 = result10;
        }
    }

    /// <summary>
    /// Eleven-set form. No equality is declared, so two instances holding the same lists compare
    /// equal only when they are the same object.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
    {
        /// <summary>
        /// Holds the first list passed; its index 0 is the first row of the first set.
        /// </summary>
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }

        /// <summary>
        /// The eleven parameters go into matching properties in one pass with no branch, so
        /// construction cannot fail whatever the lists contain.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
        }
    }

    /// <summary>
    /// Twelve-set form, named ResultMultiple`12 at run time and distinct from each other class in
    /// this file.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }

        /// <summary>
        /// Example: twelve lists with 3, 0 and 5 rows in the first three places give Result1.Count
        /// 3, Result2.Count 0 and Result3.Count 5, each read straight from the stored list.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            // Result12 receives the twelfth and last argument.
            Result12 = result12;
        }
    }

    /// <summary>
    /// Thirteen-set form. Type arguments may repeat, for example one row type for both T2 and T9,
    /// and each position still gets its own property.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }

        /// <summary>
        /// As the lists are only referenced, rows the caller adds after construction are seen
        /// through the matching properties.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            // Last assignment; Result13 now refers to the list given thirteenth.
            Result13 = result13;
        }
    }

    /// <summary>
    /// Fourteen-set form. There is no indexer or collection of the sets, so code that walks them
    /// must name Result1 to Result14 one by one.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }

        /// <summary>
        /// Two lists of the same type in positions 6 and 7 can be passed swapped without a compile
        /// error; the rows would then be read from the wrong property.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            // Result14 is set from result14; all earlier Result properties are already set by this
            // point.
            Result14 = result14;
        }
    }

    /// <summary>
    /// Fifteen-set form; T1 to T15 are unconstrained, so struct, class and nullable element types
    /// are all accepted.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }

        /// <summary>
        /// The fifteen assignments below are independent, each storing one parameter in the
        /// property of the same index.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            // Null passed as result15 leaves Result15 null; Result15?.Count then yields null
            // instead of throwing.
            Result15 = result15;
        }
    }

    /// <summary>
    /// Sixteen-set form, named ResultMultiple`16 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }

        /// <summary>
        /// Example with sixteen lists: the ninth argument goes to Result9, typed List&lt;T9&gt;,
        /// and so on up to the sixteenth in Result16.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            // Last assignment; once the constructor returns, Result16 refers to the list passed
            // sixteenth.
            Result16 = result16;
        }
    }

    /// <summary>
    /// Seventeen-set form. It is a separate class from the sixteen- and eighteen-set ones, so the
    /// number of type arguments written at the call decides which class is built.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }

        /// <summary>
        /// All seventeen parameters are required and positional; C# allows naming them, as in
        /// result17: list, which lets a long call be checked slot by slot.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            // Stored by reference: Result17 and the caller's seventeenth list are the same object.
            Result17 = result17;
        }
    }

    /// <summary>
    /// Eighteen-set form; Result18 is its last property.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }

        /// <summary>
        /// Example: with eighteen int type arguments every parameter is List&lt;int&gt;, so any
        /// list fits any slot and only the argument order places each set.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            // Result18 gets result18; replacing it later through its setter leaves the other
            // seventeen alone.
            Result18 = result18;
        }
    }

    /// <summary>
    /// Nineteen-set form; an instance keeps nothing but the nineteen list references it was given.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }

        /// <summary>
        /// Empty lists and nulls may be mixed freely among the nineteen arguments; each property
        /// ends up exactly as its argument.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            // Result19, the last of nineteen, is set here.
            Result19 = result19;
        }
    }

    /// <summary>
    /// Twenty-set form, ResultMultiple`20 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }

        /// <summary>
        /// Each of the twenty parameters has its own element type, T1 to T20, so the compiler
        /// checks every slot separately against the type arguments written.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            // Final assignment; Result20 refers to the list given as result20.
            Result20 = result20;
        }
    }

    /// <summary>
    /// Twenty-one-set form. Two instances built from the same lists still differ as objects, since
    /// no Equals or GetHashCode override is declared.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }

        /// <summary>
        /// A list passed here may also be passed to another instance; both instances then share it,
        /// and changes through either are seen by both.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            // Result21 takes the twenty-first argument, null included.
            Result21 = result21;
        }
    }

    /// <summary>
    /// Twenty-two-set form; Result22 is typed by T22, the last type argument.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }

        /// <summary>
        /// Example: if the third list passed has 10 rows and the twenty-second has 1, Result3.Count
        /// is 10 and Result22.Count is 1, straight from the stored lists.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            // Last assignment of the twenty-two; nothing after it adjusts any list.
            Result22 = result22;
        }
    }

    /// <summary>
    /// Twenty-three-set form; each property is read and written on its own, so code can replace
    /// Result12 while the other twenty-two stay as they were.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }

        /// <summary>
        /// The argument order fixes what each Result holds; changing it where instances are built
        /// without changing it where they are read moves rows to the wrong property.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            // Result23 takes result23 as the final step.
            Result23 = result23;
        }
    }

    /// <summary>
    /// Twenty-four-set form, ResultMultiple`24 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }

        /// <summary>
        /// Twenty-four required list parameters, none optional; null is accepted in any of them.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            // After this line every one of the twenty-four properties holds its argument.
            Result24 = result24;
        }
    }

    /// <summary>
    /// Twenty-five-set form. T1 to T25 may all differ or all be one type; the class treats each
    /// position alike.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }

        /// <summary>
        /// Assignments run from Result1 to Result25 with no branching, so the constructor cannot
        /// throw for any combination of lists.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            // Result25 is the last set stored.
            Result25 = result25;
        }
    }

    /// <summary>
    /// Twenty-six-set form; its last property, Result26, is typed List&lt;T26&gt;.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }

        /// <summary>
        /// Here, as in the other classes of this file, the k-th argument lands in Result k:
        /// result26 goes to Result26.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            // Result26 shares its list with the caller, so later changes to that list appear here.
            Result26 = result26;
        }
    }

    /// <summary>
    /// Twenty-seven-set form, named ResultMultiple`27 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }

        /// <summary>
        /// A caller with fewer than twenty-seven sets needs a smaller class or null in the extra
        /// positions, since this constructor takes exactly twenty-seven.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            // Final assignment; Result27 holds the twenty-seventh argument as passed.
            Result27 = result27;
        }
    }

    /// <summary>
    /// Twenty-eight-set form; not convertible to or from the twenty-seven- or twenty-nine-set
    /// classes, as none of them derives from another.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }

        /// <summary>
        /// Lists are kept, not copied, so later changes to any of the twenty-eight caller lists are
        /// seen through the matching Result.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            // Result28 takes result28, ending construction.
            Result28 = result28;
        }
    }

    /// <summary>
    /// Twenty-nine-set form; Result29 is its last property.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }

        /// <summary>
        /// Example: with twenty-nine type arguments, result29 is the last parameter and its list
        /// ends up in Result29, typed List&lt;T29&gt;.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            // Result29 is set last; null here leaves it null.
            Result29 = result29;
        }
    }

    /// <summary>
    /// Thirty-four-set form; a new expression writing thirty-four type arguments builds this class.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }

        /// <summary>
        /// Thirty-four positional parameters; a List&lt;T30&gt; in position 31 compiles only when
        /// T30 and T31 are the same type, and then silently misplaces rows.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            // Result34 receives the thirty-fourth and final argument.
            Result34 = result34;
        }
    }

    /// <summary>
    /// Thirty-five-set form, named ResultMultiple`35 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }

        /// <summary>
        /// Each of the thirty-five parameters is stored as received; Result35 ends up null if
        /// result35 is null.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            // Last assignment; Result35 and the caller's thirty-fifth list are now the same
            // object.
            Result35 = result35;
        }
    }

    /// <summary>
    /// Thirty-nine-set form; Result39 is its last property.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }
        public List<T36> Result36 { get; set; }
        public List<T37> Result37 { get; set; }
        public List<T38> Result38 { get; set; }
        public List<T39> Result39 { get; set; }

        /// <summary>
        /// Thirty-nine required arguments, taken in the order of T1 to T39; type arguments must be
        /// written out, as constructor calls do not infer them.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35, List<T36> result36, List<T37> result37, List<T38> result38, List<T39> result39)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            Result35 = result35;
            Result36 = result36;
            Result37 = result37;
            Result38 = result38;
            // Result39 takes the thirty-ninth argument, ending construction.
            Result39 = result39;
        }
    }

    /// <summary>
    /// Forty-set form; it stores only the lists, with no separate count of sets besides its arity.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }
        public List<T36> Result36 { get; set; }
        public List<T37> Result37 { get; set; }
        public List<T38> Result38 { get; set; }
        public List<T39> Result39 { get; set; }
        public List<T40> Result40 { get; set; }

        /// <summary>
        /// Example: the fortieth argument is stored in Result40 and typed List&lt;T40&gt;; with
        /// forty int type arguments, all forty lists are List&lt;int&gt;.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35, List<T36> result36, List<T37> result37, List<T38> result38, List<T39> result39, List<T40> result40)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            Result35 = result35;
            Result36 = result36;
            Result37 = result37;
            Result38 = result38;
            Result39 = result39;
            // Result40, set last, refers to the list given fortieth.
            Result40 = result40;
        }
    }

    /// <summary>
    /// Forty-one-set form, ResultMultiple`41 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }
        public List<T36> Result36 { get; set; }
        public List<T37> Result37 { get; set; }
        public List<T38> Result38 { get; set; }
        public List<T39> Result39 { get; set; }
        public List<T40> Result40 { get; set; }
        public List<T41> Result41 { get; set; }

        /// <summary>
        /// Forty-one required lists; empty ones give Count 0 on their property and nulls leave it
        /// null.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35, List<T36> result36, List<T37> result37, List<T38> result38, List<T39> result39, List<T40> result40, List<T41> result41)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            Result35 = result35;
            Result36 = result36;
            Result37 = result37;
            Result38 = result38;
            Result39 = result39;
            Result40 = result40;
            // Final assignment; Result41 holds result41 by reference.
            Result41 = result41;
        }
    }

    /// <summary>
    /// Forty-three-set form; Result43 is its last property, typed List&lt;T43&gt;.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }
        public List<T36> Result36 { get; set; }
        public List<T37> Result37 { get; set; }
        public List<T38> Result38 { get; set; }
        public List<T39> Result39 { get; set; }
        public List<T40> Result40 { get; set; }
        public List<T41> Result41 { get; set; }
        public List<T42> Result42 { get; set; }
        public List<T43> Result43 { get; set; }

        /// <summary>
        /// Forty-three positional parameters; since nothing checks types beyond the compiler, two
        /// same-typed lists passed out of order go unnoticed.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35, List<T36> result36, List<T37> result37, List<T38> result38, List<T39> result39, List<T40> result40, List<T41> result41, List<T42> result42, List<T43> result43)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            Result35 = result35;
            Result36 = result36;
            Result37 = result37;
            Result38 = result38;
            Result39 = result39;
            Result40 = result40;
            Result41 = result41;
            Result42 = result42;
            // Result43 takes result43, the last of the forty-three.
            Result43 = result43;
        }
    }

    /// <summary>
    /// Forty-five-set form, the largest in this file and named ResultMultiple`45 at run time.
    /// </summary>
    public class ResultMultiple<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24, T25, T26, T27, T28, T29, T30, T31, T32, T33, T34, T35, T36, T37, T38, T39, T40, T41, T42, T43, T44, T45>
    {
        public List<T1> Result1 { get; set; }
        public List<T2> Result2 { get; set; }
        public List<T3> Result3 { get; set; }
        public List<T4> Result4 { get; set; }
        public List<T5> Result5 { get; set; }
        public List<T6> Result6 { get; set; }
        public List<T7> Result7 { get; set; }
        public List<T8> Result8 { get; set; }
        public List<T9> Result9 { get; set; }
        public List<T10> Result10 { get; set; }
        public List<T11> Result11 { get; set; }
        public List<T12> Result12 { get; set; }
        public List<T13> Result13 { get; set; }
        public List<T14> Result14 { get; set; }
        public List<T15> Result15 { get; set; }
        public List<T16> Result16 { get; set; }
        public List<T17> Result17 { get; set; }
        public List<T18> Result18 { get; set; }
        public List<T19> Result19 { get; set; }
        public List<T20> Result20 { get; set; }
        public List<T21> Result21 { get; set; }
        public List<T22> Result22 { get; set; }
        public List<T23> Result23 { get; set; }
        public List<T24> Result24 { get; set; }
        public List<T25> Result25 { get; set; }
        public List<T26> Result26 { get; set; }
        public List<T27> Result27 { get; set; }
        public List<T28> Result28 { get; set; }
        public List<T29> Result29 { get; set; }
        public List<T30> Result30 { get; set; }
        public List<T31> Result31 { get; set; }
        public List<T32> Result32 { get; set; }
        public List<T33> Result33 { get; set; }
        public List<T34> Result34 { get; set; }
        public List<T35> Result35 { get; set; }
        public List<T36> Result36 { get; set; }
        public List<T37> Result37 { get; set; }
        public List<T38> Result38 { get; set; }
        public List<T39> Result39 { get; set; }
        public List<T40> Result40 { get; set; }
        public List<T41> Result41 { get; set; }
        public List<T42> Result42 { get; set; }
        public List<T43> Result43 { get; set; }
        public List<T44> Result44 { get; set; }
        public List<T45> Result45 { get; set; }

        /// <summary>
        /// Forty-five required arguments, each stored in the property of the same index; example:
        /// the forty-fourth goes to Result44, typed List&lt;T44&gt;.
        /// </summary>
        public ResultMultiple(List<T1> result1, List<T2> result2, List<T3> result3, List<T4> result4, List<T5> result5, List<T6> result6, List<T7> result7, List<T8> result8, List<T9> result9, List<T10> result10, List<T11> result11, List<T12> result12, List<T13> result13, List<T14> result14, List<T15> result15, List<T16> result16, List<T17> result17, List<T18> result18, List<T19> result19, List<T20> result20, List<T21> result21, List<T22> result22, List<T23> result23, List<T24> result24, List<T25> result25, List<T26> result26, List<T27> result27, List<T28> result28, List<T29> result29, List<T30> result30, List<T31> result31, List<T32> result32, List<T33> result33, List<T34> result34, List<T35> result35, List<T36> result36, List<T37> result37, List<T38> result38, List<T39> result39, List<T40> result40, List<T41> result41, List<T42> result42, List<T43> result43, List<T44> result44, List<T45> result45)
        {
            Result1 = result1;
            Result2 = result2;
            Result3 = result3;
            Result4 = result4;
            Result5 = result5;
            Result6 = result6;
            Result7 = result7;
            Result8 = result8;
            Result9 = result9;
            Result10 = result10;
            Result11 = result11;
            Result12 = result12;
            Result13 = result13;
            Result14 = result14;
            Result15 = result15;
            Result16 = result16;
            Result17 = result17;
            Result18 = result18;
            Result19 = result19;
            Result20 = result20;
            Result21 = result21;
            Result22 = result22;
            Result23 = result23;
            Result24 = result24;
            Result25 = result25;
            Result26 = result26;
            Result27 = result27;
            Result28 = result28;
            Result29 = result29;
            Result30 = result30;
            Result31 = result31;
            Result32 = result32;
            Result33 = result33;
            Result34 = result34;
            Result35 = result35;
            Result36 = result36;
            Result37 = result37;
            Result38 = result38;
            Result39 = result39;
            Result40 = result40;
            Result41 = result41;
            Result42 = result42;
            Result43 = result43;
            Result44 = result44;
            // Last assignment in this class: Result45 takes result45, and the instance then holds
            // all forty-five lists as given.
            Result45 = result45;
        }
    }
}
