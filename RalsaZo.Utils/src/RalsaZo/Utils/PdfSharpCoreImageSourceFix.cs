/*
 * Registers an ImageSharp-backed decoder as PdfSharpCore's global ImageSource, so images loaded
 * from a file, a byte array or a stream are decoded into RGBA32 ImageSharp images. Install checks
 * the static ImageSourceImpl, then checks it again under a lock, so concurrent first calls install
 * one provider and an implementation that is already set is never replaced. Each From*Impl
 * overload opens its input, hands it to Decode and disposes the stream when decoding returns. The
 * wrapper that Decode returns then gives PdfSharpCore the image's size and transparency flag, and
 * encodes it as JPEG or as a 32-bit BMP.
 */
using System;
using System.IO;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Pdf;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Jpeg;
using RgbaImage = SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>;

namespace RalsaZo.Utils;

internal static class PdfSharpCoreImageSourceFix
{
    private static readonly object InstallLock = new();

    public static void Install()
    {
        // This check runs without the lock; the second check inside the lock covers a race between
        // two first callers.
        if (ImageSource.ImageSourceImpl is not null)
            return;

        lock (InstallLock)
        {
            if (ImageSource.ImageSourceImpl is null)
                ImageSource.ImageSourceImpl = new Net10ImageSourceProvider();
        }
    }

    private sealed class Net10ImageSourceProvider : ImageSource
    {
        protected override IImageSource FromFileImpl(string path, int? quality)
        {
            using var stream = File.OpenRead(path);
            return Decode(stream, quality);
        }

        protected override IImageSource FromBinaryImpl(string name, Func<byte[]> imageSource, int? quality)
        {
            using var stream = new MemoryStream(imageSource());
            return Decode(stream, quality);
        }

        protected override IImageSource FromStreamImpl(string name, Func<Stream> imageStream, int? quality)
        {
            using var stream = imageStream();
            return Decode(stream, quality);
        }

        private static IImageSource Decode(Stream stream, int? quality)
        {
            var image = RgbaImage.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(stream);
            var transparent = image.PixelType.AlphaRepresentation is not null;
            // Without an explicit quality, JPEG output uses 75.
            return new Net10ImageSource(image, transparent, quality ?? 75);
        }

        private sealed class Net10ImageSource : IImageSource, IDisposable
        {
            private readonly RgbaImage image;
            private readonly int quality;

            public Net10ImageSource(RgbaImage image, bool transparent, int quality)
            {
                this.image = image;
                Transparent = transparent;
                this.quality = quality;
                // Gives each instance a unique name: "*" followed by a new GUID in braces format.
                Name = "*" + Guid.NewGuid().ToString("B");
            }

            public string Name { get; }
            public int Width => image.Width;
            public int Height => image.Height;
            public bool Transparent { get; }

            public void SaveAsJpeg(MemoryStream ms)
            {
                image.SaveAsJpeg(ms, new JpegEncoder
                {
                    Quality = quality
                });
            }

            public void SaveAsPdfBitmap(MemoryStream ms)
            {
                image.Save(ms, new BmpEncoder
                {
                    BitsPerPixel = BmpBitsPerPixel.Pixel32
                });
            }

            public void Dispose()
            {
                // Releases the decoded pixel buffer; this wrapper owns the image.
                image.Dispose();
            }
        }
    }
}
