/*
 * Checks the PDF helpers on blank documents built in memory: merging base64-encoded PDFs, stamping
 * an image together with a title, and removing the image again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using RalsaZo.Utils;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace RalsaZo.Tests.Utils
{
    public class PdfTests
    {
        /// <summary>
        /// Builds a PDF with the given number of empty pages. Passing false keeps the stream open
        /// so ToArray can read it afterwards.
        /// </summary>
        private static byte[] BlankPdf(int pages)
        {
            var document = new PdfDocument();
            for (int i = 0; i < pages; i++)
                document.AddPage();
            var stream = new MemoryStream();
            document.Save(stream, false);
            return stream.ToArray();
        }

        /// <summary>
        /// Counts the XObject entries in the first page's resources, returning 0 when either
        /// dictionary is missing. Only page one is examined.
        /// </summary>
        private static int Images(byte[] pdf)
        {
            var page = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import).Pages[0];
            var xObjects = page.Elements.GetDictionary("/Resources")?.Elements.GetDictionary("/XObject");
            return xObjects == null ? 0 : xObjects.Elements.Count;
        }

        [Fact]
        public void MergeStampAndStripImages()
        {
            byte[] merged = PDF.MergePdf(new List<string> { Convert.ToBase64String(BlankPdf(1)), Convert.ToBase64String(BlankPdf(2)) });
            // One page plus two pages: the merge keeps every page, 3 in all.
            Assert.Equal(3, PdfReader.Open(new MemoryStream(merged), PdfDocumentOpenMode.Import).PageCount);

            var png = new MemoryStream();
            new Image<Rgba32>(20, 10, new Rgba32(255, 0, 0)).SaveAsPng(png);
            // Places a 20 by 10 red PNG at 40, 40 with a size of 10 by 10 under the name Pix. The
            // name also appears in the document title, trailing space included.
            byte[] stamped = PDF.ReplaceImageInPdf(merged, png.ToArray(), 40, 40, 10, 10, "Pix");
            Assert.Equal(1, Images(stamped));
            Assert.Equal("RalsaZo Banking : Pix ", PdfReader.Open(new MemoryStream(stamped), PdfDocumentOpenMode.Import).Info.Title);

            Assert.Equal(0, Images(PDF.RemoveImagePdf(stamped)));
            // With removeImage set to false, the image stays on page one.
            Assert.Equal(1, Images(PDF.RemoveImagePdf(stamped, removeImage: false)));
        }
    }
}
