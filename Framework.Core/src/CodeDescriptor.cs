/*
 * Init returns null for a null or empty text, TryEncode turns the text into QR data at
 * error-correction level M, and Render writes that data to a stream as PNG bytes, so Render needs
 * TryEncode to have run first.
 */
using System.IO;
using QRCoder;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Draws a text as a QR code image in PNG.
    /// </summary>
    public class CodeDescriptor
    {
        private readonly string _content;
        private QRCodeData _data;

        private CodeDescriptor(string content)
        {
            _content = content;
        }

        public static CodeDescriptor Init(string content)
        {
            return string.IsNullOrEmpty(content) ? null : new CodeDescriptor(content);
        }

        public bool TryEncode()
        {
            using (var generator = new QRCodeGenerator())
                _data = generator.CreateQrCode(_content, QRCodeGenerator.ECCLevel.M);
            return _data != null;
        }

        public void Render(Stream stream)
        {
            // Each QR module is drawn 10 pixels wide.
            var png = new PngByteQRCode(_data).GetGraphic(10);
            stream.Write(png, 0, png.Length);
        }
    }
}
