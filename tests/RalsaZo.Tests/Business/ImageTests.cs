using System;
using System.Reflection;
using RalsaZo.Business.Image;
using RalsaZo.Business.Person;
using RalsaZo.Models.Common;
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

        [Fact]
        public void CompanyLogoFormatCheckAcceptsAFormatReadFromAnImage()
        {
            // An image's RawFormat is a new ImageFormat carrying the format's Guid, as built here.
            var read = new System.Drawing.Imaging.ImageFormat(System.Drawing.Imaging.ImageFormat.Png.Guid);
            var check = typeof(CompanyBusiness).GetMethod("IsSupportedFormat", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.True((bool)check.Invoke(new CompanyBusiness(InstallAttributes.CreateFake(1), null), new object[] { read }));
        }
    }
}
