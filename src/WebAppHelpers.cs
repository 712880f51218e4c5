/*
 * Static helpers for pages: converting between images and PNG bytes, shrinking an image to fit a
 * box while keeping its aspect ratio, and building absolute addresses for the service endpoint and
 * the client download page from the current request's server variables. The two converters return
 * an empty array or null instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using System.Web;
using System.Web.UI.WebControls;

using DRAVEVEXGlobalCore;

namespace PellaRio
{
    public class WebAppHelpers
    {
        public static byte[] ConvertImageToPngByteArray(System.Drawing.Image imgSource)
        {
            byte[] bRet = new byte[0];

            try
            {
                if (null != imgSource)
                {
                    using (MemoryStream str = new MemoryStream())
                    {
                        // MemoryStream.ToArray still works after Close, so the bytes can be copied
                        // out after the stream is closed.
                        imgSource.Save(str, ImageFormat.Png);
                        str.Close();

                        bRet = str.ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        public static System.Drawing.Image ConvertByteArrayToImage(byte[] baSource)
        {
            System.Drawing.Image imgRet = null;

            try
            {
                if (null != baSource)
                {
                    if (0 != baSource.Length)
                    {
                        // The stream is not disposed because Image.FromStream needs it open for as
                        // long as the image is used. A null or empty array gives null, as does
                        // data that can't be read as an image.
                        MemoryStream str = new MemoryStream(baSource);
                        imgRet = System.Drawing.Image.FromStream(str);
                    }
                }
            }
            catch (Exception)
            {
            }

            return imgRet;
        }

        /// <summary>
        /// Resize the image to be no larger than a
        /// Maximum Width and Maximum Height.
        /// </summary>
        public static System.Drawing.Image ResizeImageToMaxSize(System.Drawing.Image imgSource, Int32 iMaxWidth, Int32 iMaxHeight)
        {
            // imgSource must not be null, and unlike the converters above nothing here is caught.
            // The result is always a new Bitmap, even when no scaling is needed, so the caller
            // owns it apart from the source.
            System.Drawing.Image imgRet = imgSource;

            // The image exceeds the specified values and we must scale it to fit.
            if ((imgSource.Height > iMaxHeight) || (imgSource.Width > iMaxWidth))
            {
                int nWidth = iMaxWidth;
                int nHeight = iMaxHeight;

                // Sometimes a logo can be smaller than the view port, but too tall.
                if (imgSource.Width <= nWidth)
                    nWidth = imgSource.Width;

                // Fits the width first, then falls back to the height. 800x400 into 200x200 gives
                // 200x100; 100x600 into 200x200 keeps width 100, gets height 600, then switches to
                // 33x200. Integer division rounds down.
                nHeight = (imgSource.Height * nWidth) / imgSource.Width;
                if (nHeight > iMaxHeight)
                {
                    // Resize with height instead
                    nWidth = (imgSource.Width * iMaxHeight) / imgSource.Height;
                    nHeight = iMaxHeight;
                }

                imgRet = new Bitmap(nWidth, nHeight);

                using (Graphics g = Graphics.FromImage(imgRet))
                {

                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                    g.DrawImage(imgSource, 0, 0, nWidth, nHeight);
                }
            }
            else
            {
                imgRet = new Bitmap(imgSource);
            }

            return imgRet;
        }


        public static String CreateDefaultEndpointURL(HttpRequest Request)
        {
            String strRet = "";

            String server_name = Request.ServerVariables["SERVER_NAME"];
            Int32 server_port = GlobalHelpers.SafeInt(Request.ServerVariables["SERVER_PORT"]);
            String script_name = Request.ServerVariables["URL"];

            int n = script_name.LastIndexOf('/');
            if (n >= 0)
                script_name = script_name.Substring(0, n + 1);

            bool bSecure = false;
            // HTTPS is compared to "ON" without regard to case; a missing variable counts as plain
            // HTTP.
            if (0 == String.Compare(Request.ServerVariables["HTTPS"], "ON", true))
                bSecure = true;

            strRet = true == bSecure ? "https://" : "http://";

            strRet += server_name;

            // The port is left out only when it is the default for the scheme: 80 for HTTP, 443
            // for HTTPS.
            if (server_port != 80 && bSecure == false)
                strRet += ":" + server_port.ToString();
            else if (server_port != 443 && bSecure == true)
                strRet += ":" + server_port.ToString();

            strRet += script_name;

            strRet += "Server.svc";

            return strRet;
        }

        /// <summary>
        /// Built the same way as CreateDefaultEndpointURL, but ending in ClientList.aspx.
        /// </summary>
        public static String CreateDefaultClientDownloadURL(HttpRequest Request)
        {
            String strRet = "";

            String server_name = Request.ServerVariables["SERVER_NAME"];
            Int32 server_port = GlobalHelpers.SafeInt(Request.ServerVariables["SERVER_PORT"]);
            String script_name = Request.ServerVariables["URL"];

            int n = script_name.LastIndexOf('/');
            if (n >= 0)
                script_name = script_name.Substring(0, n + 1);

            bool bSecure = false;
            if (0 == String.Compare(Request.ServerVariables["HTTPS"], "ON", true))
                bSecure = true;

            strRet = true == bSecure ? "https://" : "http://";

            strRet += server_name;

            if (server_port != 80 && bSecure == false)
                strRet += ":" + server_port.ToString();
            else if (server_port != 443 && bSecure == true)
                strRet += ":" + server_port.ToString();

            strRet += script_name;

            strRet += "ClientList.aspx";

            return strRet;
        }

    }
}
