using System;
using System.Text;

namespace RalsaZo.Library.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the exception and of each inner exception, outermost first, joined by " -- ".
        /// </summary>
        public static string GetFullExceptionMessage(this Exception exception)
        {
            var builder = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (builder.Length > 0)
                    builder.Append(" -- ");
                builder.Append(current.Message);
            }
            return builder.ToString();
        }
    }
}
