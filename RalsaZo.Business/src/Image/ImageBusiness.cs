/*
 * Turns an image at a public web URL into main, zoom and thumbnail uploads to S3 for a catalog
 * item. Create checks the URL with EnsurePublicHttpUrl and downloads it with PublicOnlyWebClient.
 * It then fits the image into a 360x360 frame and a 50x50 thumbnail and records the returned URLs
 * in an ItemImage. PublicOnlyWebClient follows redirects itself, running each hop through
 * EnsurePublicHttpUrl, and also checks the endpoint when connecting. Both checks rely on
 * IsPublicAddress.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.ImageManipulation;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using static RalsaZo.Utils.AmazonHelper;

namespace RalsaZo.Business.Image
{
    public class ImageBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ImageBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// An invalid or non-public URL throws ArgumentException before any download; download and
        /// decoding errors are not caught here and reach the caller.
        /// </summary>
        public ItemImage Create(int itemID, int posX, int posY, string urlImage, bool inMain, bool inFeatured)
        {
            ItemImage response = new ItemImage();
            response.ItemID = itemID;
            response.OriginalUrlImage = urlImage;
            response.InMain = inMain;
            response.InFeatured = inFeatured;

            EnsurePublicHttpUrl(urlImage);

            WebClient webClient = new PublicOnlyWebClient();
            byte[] downloadData = webClient.DownloadData(urlImage);
            if (downloadData == null)
                return null;

            MemoryStream stream = new MemoryStream(downloadData);
            System.Drawing.Image img = System.Drawing.Image.FromStream(stream);

            // A fresh GUID is the base file name, so each call uploads under new names.
            string file_name = System.Guid.NewGuid().ToString();
            int w = 360;
            int h = 360;
            int thumb_width = 50;
            int thumb_height = 50;
            string imageUrl = "";
            string thumbUrl = "";
            ImageFormat format;
            Bitmap outputImage = null;
            //Resize the image
            if (img != null)
            {
                // Images at least 1000 pixels wide get a 'z'-prefixed name for the zoom, under
                // which the resized image is uploaded; the redrawn bitmap is the main image, under
                // the name without the 'z'.
                if (img.Width >= 1000)
                {
                    System.Drawing.Image resizedImg = img.ResizeImage(new System.Drawing.Size(w, h), System.Drawing.Color.White, VerticalAlignment.Top, HorizontalAlignment.Center);
                    format = img.RawFormat;
                    // Names come from the GUID plus the lowercased format name. For a JPEG source,
                    // guid "abc" gives zoom "zabc.jpeg", main "abc.jpeg" (Substring(1) drops the
                    // 'z') and thumb "tabc.jpeg".
                    file_name = 'z' + file_name + "." + format;
                    file_name = file_name.ToLower();

                    response.Zoom = AmazonHelper.UploadImage(S3Places.ImgSync, installAttributes.ClientId, file_name, resizedImg, format, null);

                    //create a blank bitmap of the target size
                    outputImage = new Bitmap(w, h);
                    using (var graphics = System.Drawing.Graphics.FromImage(outputImage))
                    {
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.DrawImage(resizedImg, 0, 0, w, h);
                    }

                    imageUrl = AmazonHelper.UploadImage(S3Places.ImgSync, installAttributes.ClientId, file_name.Substring(1), outputImage, format, null);
                    response.Image = imageUrl;

                    //Obter a imagem com medida menor agora
                    Bitmap outputThumbImage = new Bitmap(thumb_width, thumb_height);
                    using (var graphics = System.Drawing.Graphics.FromImage(outputThumbImage))
                    {
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.DrawImage(resizedImg, 0, 0, thumb_width, thumb_height);
                    }

                    // Swaps the leading 'z' for 't', so the thumb shares the GUID and extension of
                    // the other two uploads.
                    file_name = 't' + file_name.Substring(1);
                    thumbUrl = AmazonHelper.UploadImage(S3Places.ImgSync, installAttributes.ClientId, file_name, outputThumbImage, format, null);
                    response.Thumb = thumbUrl;
                    outputThumbImage.Dispose();
                    outputImage.Dispose();
                    resizedImg.Dispose();
                }
                else
                {
                    //faz o redimensionamento da imagem
                    System.Drawing.Image resizedImg = img.ResizeImage(new System.Drawing.Size(w, h), System.Drawing.Color.White, VerticalAlignment.Top, HorizontalAlignment.Center);
                    format = img.RawFormat;
                    file_name =  file_name + "." + format;
                    file_name = file_name.ToLower();

                    // Smaller images get a single framed upload whose URL serves as both Image and
                    // Zoom; only the thumbnail is a separate file.
                    imageUrl = AmazonHelper.UploadImage(S3Places.ImgSync, installAttributes.ClientId, file_name, resizedImg, format, null);
                    response.Image = imageUrl;
                    response.Zoom = imageUrl;
                    //prepara a imagem para o thumb
                    Bitmap outputThumbImage = new Bitmap(thumb_width, thumb_height);
                    using (var graphics = System.Drawing.Graphics.FromImage(outputThumbImage))
                    {
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.DrawImage(resizedImg, 0, 0, thumb_width, thumb_height);
                    }

                    //5. Save image
                    file_name = 't' + file_name;
                    thumbUrl = AmazonHelper.UploadImage(S3Places.ImgSync, installAttributes.ClientId, file_name, outputThumbImage, format, null);
                    response.Thumb = thumbUrl;
                    outputThumbImage.Dispose();
                    resizedImg.Dispose();
                }
            }
            // The stream is closed only after the image is disposed, because an Image read with
            // FromStream needs its stream for as long as it lives.
            img?.Dispose();
            stream.Close();
            return response;
        }

        /// <summary>
        /// Follows redirects itself, checking each target like the first URL, and refuses direct
        /// connections to non-public addresses.
        /// </summary>
        private sealed class PublicOnlyWebClient : WebClient
        {
            /// <summary>
            /// Every request passes through here, including each redirect hop built in
            /// GetWebResponse. Auto-redirect is off so that no hop is followed without the URL
            /// check.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                if (request is HttpWebRequest http)
                {
                    http.AllowAutoRedirect = false;
                    // Runs when the socket is bound and sees the address actually being connected
                    // to. A host whose DNS answer changes after EnsurePublicHttpUrl is therefore
                    // still refused. Returning null keeps the default local endpoint. The check
                    // applies only when the service point's host is the requested host.
                    http.ServicePoint.BindIPEndPointDelegate = (servicePoint, remoteEndPoint, retryCount) =>
                    {
                        if (string.Equals(servicePoint.Address.Host, address.Host, StringComparison.OrdinalIgnoreCase) && !IsPublicAddress(remoteEndPoint.Address))
                            throw new WebException("Image URL host is not allowed.");
                        return null;
                    };
                }
                return request;
            }

            protected override WebResponse GetWebResponse(WebRequest request)
            {
                WebResponse response = base.GetWebResponse(request);
                // Follows at most 50 redirects. It stops at the first response that is not HTTP,
                // has a status outside 300 to 399, or has no Location header. After 50 hops the
                // last redirect response is returned as is.
                for (int hop = 0; hop < 50; hop++)
                {
                    HttpWebResponse http = response as HttpWebResponse;
                    string location = http?.Headers[HttpResponseHeader.Location];
                    if (http == null || (int)http.StatusCode < 300 || (int)http.StatusCode > 399 || string.IsNullOrEmpty(location))
                        break;

                    Uri next = new Uri(http.ResponseUri, location);
                    response.Close();
                    EnsurePublicHttpUrl(next.AbsoluteUri);
                    response = base.GetWebResponse(GetWebRequest(next));
                }
                return response;
            }
        }

        /// <summary>
        /// Throws ArgumentException unless the URL is absolute http or https and its host resolves
        /// to at least one address. Every resolved address must be public; a single private address
        /// among public ones is enough to refuse the URL.
        /// </summary>
        private static void EnsurePublicHttpUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                throw new ArgumentException("Invalid image URL.", nameof(url));

            IPAddress[] addresses = Dns.GetHostAddresses(uri.DnsSafeHost);
            if (addresses.Length == 0 || addresses.Any(a => !IsPublicAddress(a)))
                throw new ArgumentException("Image URL host is not allowed.", nameof(url));
        }

        private static bool IsPublicAddress(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();

            if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any) || address.Equals(IPAddress.Broadcast))
                return false;

            byte[] b = address.GetAddressBytes();
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                if (address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.IsIPv6Multicast)
                    return false;
                // Rejects the unique-local range fc00::/7: fd12:: gives 0xFD & 0xFE = 0xFC, so it
                // is not public. Other IPv6 addresses not caught above count as public.
                return (b[0] & 0xFE) != 0xFC;
            }

            if (b[0] == 0 || b[0] == 10 || b[0] == 127 || b[0] >= 224)
                return false;
            if (b[0] == 169 && b[1] == 254)
                return false;
            if (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                return false;
            if (b[0] == 192 && b[1] == 168)
                return false;
            if (b[0] == 100 && (b[1] & 0xC0) == 64)
                return false;
            return true;
        }
    }
}
