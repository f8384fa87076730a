using System;
using RalsaZo.Business.Image;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class ImageTests
    {
        [Theory]
        [InlineData("ftp://example.com/a.png", "Invalid image URL.")]
        [InlineData("http://127.0.0.1/a.png", "Image URL host is not allowed.")]
        [InlineData("http://192.168.0.10/a.png", "Image URL host is not allowed.")]
        [InlineData("http://[::ffff:10.0.0.1]/a.png", "Image URL host is not allowed.")]
        public void CreateRefusesImageUrlsThatAreNotPublicHttp(string url, string message)
        {
            var error = Assert.Throws<ArgumentException>(() => new ImageBusiness(null, null).Create(1, 0, 0, url, true, false));
            Assert.StartsWith(message, error.Message);
        }
    }
}
