/*
 * Checks the extension methods: JSON writing and reading with their date formats, and conversions
 * between amounts, cents, digit strings and timestamps.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Extensions;
using Xunit;

namespace RalsaZo.Tests.Extensions
{
    public class ExtensionsTests
    {
        public class Sale
        {
            public string Name { get; set; }
            public DateTime Date { get; set; }
        }

        [Fact]
        public void ToJsonWrapsAndReadsBack()
        {
            var sale = new Sale { Name = "A", Date = new DateTime(2024, 3, 7, 10, 30, 0) };
            // ToJSON(true) wraps the object in a d member, writes camel-case names and keeps only
            // the date, as month-day-year. ConvertToJSON keeps the property names as declared.
            Assert.Equal("{ \"d\": {\"name\":\"A\",\"date\":\"03-07-2024\"}}", sale.ToJSON(true));
            Assert.Equal("{\"Name\":\"A\",\"Date\":\"03-07-2024\"}", sale.ConvertToJSON());
            // ToJSONDateTime keeps the time of day that the short date format drops, so reading
            // the value back gives 10:30 again.
            Sale back = sale.ToJSONDateTime().JSON2Class<Sale>();
            Assert.Equal("A", back.Name);
            Assert.Equal(new DateTime(2024, 3, 7, 10, 30, 0), back.Date);
            List<Sale> list = new[] { sale }.ToJSONDateTime().JSON2List<Sale>();
            Assert.Equal(new DateTime(2024, 3, 7, 10, 30, 0), list[0].Date);
        }
        [Fact]
        public void CentsAndTimestampConversions()
        {
            // 12.349 becomes 1234 cents because the third decimal is cut off, not rounded up.
            // Going the other way, 1234 cents reads back as 12.34.
            Assert.Equal(1234, 12.349m.ToInt());
            Assert.Equal(12.34m, 1234.ToDecimal());
            Assert.Equal("12", 12.5m.IntValue());
            Assert.Equal("57", 1234.567m.DecimalValue());
            // OnlyNumber keeps the digits in order, giving 12345678, and returns 0 when the string
            // has no digits.
            Assert.Equal(12345678, "123.456.78-x".OnlyNumber());
            Assert.Equal(0, "abc".OnlyNumber());
            var date = new DateTime(2024, 3, 7, 10, 30, 0);
            Assert.Equal(date, ((long)date.GetTimestamp()).GetDatetimeFromTimestamp());
        }
        [Fact]
        public void JSON2ListReadsAPlainArrayEndingInANewline()
        {
            List<Sale> list = "[{\"Name\":\"A\"}]\n".JSON2List<Sale>();
            Assert.Equal("A", Assert.Single(list).Name);
        }
        [Fact]
        public void FloatAmountGivesTheNearestCent()
        {
            // The float nearest to 1.17 sits just below it, so cutting off would give 116. Getting
            // 117 shows the float is taken to the nearest cent.
            Assert.Equal(117, 1.17f.ToInt());
        }
    }
}
