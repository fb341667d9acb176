/*
 * Converts values to and from strings for XML storage. Ordinary values go through the
 * TypeConverter that TypeDescriptor finds for their type, and pictures go through Base64 text of
 * BMP bytes. ToObject reads what ToXMLString<T> writes for the same type, and ToImage reads what
 * ToXMLString(Image) writes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    static class Converter
    {
        public static T ToObject<T>(string value)
        {
            TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));
            // The cast expects the converter to return a T, and nothing here catches a failed
            // conversion, unlike ToImage.
            return (T)typeConverter.ConvertFromString(value);
        }

        public static string ToXMLString<T>(T value)
        {
            // A null value gives null text rather than an empty string.
            if (value == null)
            {
                return null;
            }

            TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));

            return typeConverter.ConvertToString(value);
        }

        public static Image ToImage(string value)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }
                // Bad Base64, or bytes that are not a picture, fall to the catch and give null,
                // just as blank input does.
                byte[] bytes = Convert.FromBase64String(value);
                // The stream stays open for the picture's whole life, as GDI+ reads from it later.
                return Image.FromStream(new MemoryStream(bytes), true);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A picture that can't be encoded throws, so the save fails rather than losing it.
        /// </summary>
        public static string ToXMLString(Image image)
        {
            if (image == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // BMP is lossless, so ToImage gets back the same pixels.
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}
