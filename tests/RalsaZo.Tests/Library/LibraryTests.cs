/*
 * Checks library helpers: configuration lookup with fallbacks, JSON serializer options, text
 * cleanup, Brazilian number parsing, RC4 round trips, and document validation and formatting.
 */
using System.Collections.Generic;
using System.Configuration;
using Configuration = RalsaZo.Library.Configuration;
using Newtonsoft.Json;
using RalsaZo.Library;
using RalsaZo.Library.Security;
using RalsaZo.Utils;
using Xunit;

namespace RalsaZo.Tests.Library
{
    public class LibraryTests
    {
        [Fact]
        public void ConfigurationReadsTheLoggerSettingsThenFallsBack()
        {
            // A missing key returns the given default, and so does a null dictionary. GetString
            // with its last argument set to true throws instead.
            var settings = new Dictionary<string, string> { { "Redis.DatabaseId", "7" }, { "UrlRegister", "http://localhost/register" } };
            Assert.Equal("http://localhost/register", Configuration.GetStringFromDictionary(settings, "UrlRegister"));
            Assert.Equal(7, Configuration.GetInt32FromDictionary(settings, "Redis.DatabaseId", 0, false));
            Assert.Equal("none", Configuration.GetStringFromDictionary(settings, "NoSuchKey", "none"));
            Assert.Equal(3, Configuration.GetInt32FromDictionary(null, "NoSuchKey", 3));
            Assert.Throws<ConfigurationErrorsException>(() => Configuration.GetString("NoSuchKey", null, true));
        }

        public class Item
        {
            public string Name { get; set; }
            public decimal? Price { get; set; }
            /// <summary>
            /// JsonIgnore keeps Secret out of the default output, but the test shows that setting
            /// both flags of Serialize to true brings it back.
            /// </summary>
            [JsonIgnore] public string Secret { get; set; }
        }

        [Fact]
        public void JsonHelperRoundTrip()
        {
            var item = new Item { Name = "Café", Secret = "x" };
            // With ignoreNull set, the null Price is left out, so only Name remains.
            string json = JsonHelper.Serialize(item, ignoreNull: true);
            Assert.Equal("{\"Name\":\"Café\"}", json);
            Assert.Equal("Café", JsonHelper.Deserialize<Item>(json).Name);
            Assert.Contains("\"Secret\":\"x\"", JsonHelper.Serialize(item, true, true));
            Assert.Contains("\\u00e9", JsonHelper.Serialize(item, escapeUnicode: true));
            // An empty string deserializes to null instead of throwing.
            Assert.Null(JsonHelper.Deserialize<Item>(""));
        }

        [Fact]
        public void TextParserAndRc4()
        {
            Assert.Equal("12345678000190", Text.GetNumericCharacters("12.345.678/0001-90"));
            Assert.Equal("Sao Joao", Text.RemoveDiacritics("São João"));
            // With these flags the comma, periods and exclamation mark are removed, the hyphen is
            // kept, and Á becomes A.
            Assert.Equal("Rua A-1 n 2", Text.RemoveSpecialCharacters("Rua Á-1, n. 2!", true, true, false, true));
            // The input uses Brazilian form: the period groups thousands and the comma marks
            // decimals, so 1.234,56 becomes 1234.56. Text that is not a number gives 0.
            Assert.Equal(1234.56m, Parser.ToDecimal("1.234,56"));
            Assert.Equal(0, Parser.ToInt32("abc"));
            // The same key, 42, is used both ways. The cipher only has to differ from the text and
            // decrypt back to it.
            string cipher = RC4Helper.Encrypt(42, "user@example.com");
            Assert.NotEqual("user@example.com", cipher);
            Assert.Equal("user@example.com", RC4Helper.Decrypt(42, cipher));
        }

        [Fact]
        public void ValidationChecksDocuments()
        {
            Assert.True(Validation.IsCnpj("11.222.333/0001-81"));
            // Only the last check digit differs from the valid CNPJ above.
            Assert.False(Validation.IsCnpj("11.222.333/0001-82"));
            Assert.True(Validation.IsCpf("529.982.247-25"));
            // The check digits here are correct for 111111111: the sums 54 and 65 are each 10
            // modulo 11, giving 1 and 1. So the call must be refusing the repeated digits
            // themselves.
            Assert.False(Validation.IsCpf("111.111.111-11"));
            // Each state has its own IE layout and check digits. The same SP number is refused for
            // RJ, and also for SP once its last digit changes.
            Assert.True(Validation.IsIe("SP", "110.042.490.114"));
            Assert.True(Validation.IsIe("MG", "062.307.904/0081"));
            Assert.True(Validation.IsIe("PR", "123.45678-50"));
            Assert.True(Validation.IsIe("BA", "123456-63"));
            Assert.True(Validation.IsIe("BA", "1000003-06"));
            Assert.True(Validation.IsIe("RS", "224/3658792"));
            Assert.True(Validation.IsIe("CE", "06000001-5"));
            Assert.False(Validation.IsIe("SP", "110.042.490.115"));
            Assert.False(Validation.IsIe("RJ", "110.042.490.114"));
            Assert.Equal("11.222.333/0001-81", Validation.FormatCnpj("11222333000181"));
            // Eleven digits take the mobile mask: the area code in parentheses, then five digits
            // and four digits.
            Assert.Equal("(11) 98765-4321", Validation.FormatPhone("11987654321"));
        }
    }
}
