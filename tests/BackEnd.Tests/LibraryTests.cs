/*
 * Checks the shared helper library, one area per test: header and form-post strings, regular
 * expressions, hashes, recursive validation, serializers, image resizing, object mapping, thread
 * culture and extension methods. Card and Customer are small annotated types that give the
 * validator, the serializers and the mapper something to work on. CardMapper registers the single
 * Customer-to-Card mapping. Tests that change the thread's culture restore it in a finally block,
 * so later tests on the same thread see the culture they started with.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using Melvetix.WebApi.Shared.Logic;
using Melvetix.WebApi.Shared.Object.Error;
using Melvetix.WebApi.Shared.Object.Validation;
using Melvetix.WebApi.Shared.Utility;
using Melvetix.WebApi.Shared.Utility.Serialization;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Number is required, and Added gives the serializers a date to carry.
    /// </summary>
    public class Card
    {
        [Required] public string Number { get; set; }
        public DateTime Added { get; set; }
    }

    /// <summary>
    /// Nests a Card both directly and inside a list, so validation has to walk into both places.
    /// </summary>
    public class Customer
    {
        [Required] public string Name { get; set; }
        public Card Card { get; set; }
        public List<Card> Cards { get; set; }
    }

    /// <summary>
    /// Maps only from Customer, to the card it holds; any other input type has no registered
    /// mapper.
    /// </summary>
    public class CardMapper : ObjectMapper<Card>
    {
        protected override void RegisterMappers()
        {
            Register(typeof(Customer), input => ((Customer)input).Card);
        }
    }

    public class LibraryTests
    {
        [Fact]
        public void QualityHeaderFormPostAndRegexStrings()
        {
            // en-US has no q value and ranks first. fr at 0.9 comes before en at 0.8, and de is
            // dropped because its q value does not parse.
            var headers = new NameValueCollection { { "Accept-Language", "en-US,en;q=0.8,fr;q=0.9,de;q=x" } };
            var culture = Thread.CurrentThread.CurrentCulture;
            // q values read the same under a culture with a decimal comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(new[] { "en-US", "fr", "en" }, HttpHeaderStringWithQualityParser.ParseStringsWithQualityHeader(headers, "Accept-Language")); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            // A header that is absent from the collection yields null rather than an exception.
            Assert.Null(HttpHeaderStringWithQualityParser.GetPrimaryStringValue(headers, "Accept"));

            // ö becomes its two UTF-8 bytes, spaces become %20 rather than +, and & becomes %26.
            // Pairs are joined with & in the dictionary's order.
            Assert.Equal("name=J%C3%B6rg%20%26%20Co&id=7", FormPostDataBuilder.ToFormPostFormat(new Dictionary<string, string> { { "name", "Jörg & Co" }, { "id", "7" } }));

            // The four digits read as year then month, so a month of 13 does not match.
            Assert.Matches(RegexStrings.ExpirationDate, "2703");
            Assert.DoesNotMatch(RegexStrings.ExpirationDate, "2713");
            Assert.Matches(RegexStrings.PayliteUserName, "card.user");
            Assert.True(Regex.IsMatch("a<b", RegexStrings.XmlPosBasicStringInvalidCharacters));
        }

        [Fact]
        public void CryptoAndPasswordHashes()
        {
            // The hash comes back as Base64: 44 characters for a 32-byte digest.
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", CryptoHelper.GetHashValueString("abc", SHA256.Create()));
            // HMAC-SHA256 of "The quick brown fox jumps over the lazy dog" with key "key".
            Assert.Equal("97yD9DBThCSxMpjmqm+xQ+9NWaFJRhdZl0edvC0aPNg=", CryptoHelper.GetHashValueString("The quick brown fox jumps over the lazy dog", CryptoHelper.GetHMACSHA256("key")));

            // The user name is trimmed and folded to lower case before hashing, so the padded
            // mixed-case name gives the same hash. The password keeps its case.
            string hash = PasswordHelper.GetOAuthPasswordHash(" Card.User ", "secret");
            Assert.Equal(hash, PasswordHelper.GetOAuthPasswordHash("card.user", "secret"));
            Assert.NotEqual(hash, PasswordHelper.GetOAuthPasswordHash("card.user", "Secret"));
            // The Base64 text decodes to 64 bytes.
            Assert.Equal(64, Convert.FromBase64String(hash).Length);
            Assert.Equal(byte.MaxValue, PasswordHelper.Create512BitSalt("ab")[2]);
            // Passwords that differ only in non-ASCII characters hash apart.
            Assert.NotEqual(PasswordHelper.GetOAuthPasswordHash("card.user", "pässword"), PasswordHelper.GetOAuthPasswordHash("card.user", "pøssword"));
        }

        [Fact]
        public void RecursiveValidatorFindsNestedErrors()
        {
            // Every Required property is set, at the top and in both nested places.
            var valid = new Customer { Name = "Ann", Card = new Card { Number = "4111" }, Cards = new List<Card> { new Card { Number = "5500" } } };
            Assert.True(RecursiveValidator.Validate(valid).IsValid);

            // The direct card and the second list card both lack Number, which gives two errors,
            // and the message names the failing property.
            var nested = new Customer { Name = "Ann", Card = new Card(), Cards = new List<Card> { new Card { Number = "5500" }, new Card() } };
            ValidationResultList results = RecursiveValidator.Validate(nested);
            Assert.False(results.IsValid);
            Assert.Equal(2, results.Count);
            Assert.Contains("Number", results.Message);
        }

        [Fact]
        public void SerializersRoundTrip()
        {
            var card = new Card { Number = "4111", Added = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };

            // The serialized text begins at the root element, with no XML declaration before it
            // and no namespace attributes on it.
            string xml = XmlSerializerHelper.SerializeXml(card);
            Assert.StartsWith("<Card><Number>4111</Number>", xml);
            Assert.Equal("4111", XmlSerializerHelper.DeserializeXmlBase64<Card>(XmlSerializerHelper.SerializeXmlBase64(card)).Number);

            var error = new ErrorInfo { Code = "E1", Message = "bad" };
            // The same helper reads both the serialized document and Base64 of its UTF-8 text.
            var doc = DataContractSerializerHelper.SerializeXml(error);
            Assert.Equal("bad", DataContractSerializerHelper.DeserializeXml<ErrorInfo>(doc).Message);
            string base64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(doc.ToString()));
            Assert.Equal("E1", DataContractSerializerHelper.DeserializeXml<ErrorInfo>(base64).Code);

            // Dates use the \/Date(ms)\/ form, in milliseconds since the Unix epoch. The value
            // read back is compared after ToUniversalTime because it may not come back in UTC.
            string json = JsonSerializerHelper.SerializeJson(card);
            Assert.Contains("\\/Date(1767323045000)\\/", json);
            Assert.Equal(card.Added, JsonSerializerHelper.DeserializeJson<Card>(json).Added.ToUniversalTime());
        }

        /// <summary>
        /// Returns a solid blue PNG of the given size, so any white pixel in a result is padding.
        /// </summary>
        static byte[] Picture(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Blue);
                return ImageUtility.ToByteArray(bitmap, ImageFormat.Png);
            }
        }

        [Fact]
        public void ImageUtilityResizesScalesAndCrops()
        {
            // 800x600 fitted into 400x400 scales by one half to 400x300, leaving bars 50 pixels
            // high above and below. With no format given, the result is JPEG.
            Image resized = ImageUtility.ToImage(ImageUtility.ResizeImage(Picture(800, 600), 400, 400));
            Assert.Equal(new Size(400, 400), resized.Size);
            Assert.True(ImageFormat.Jpeg.Equals(resized.RawFormat));
            // The 400x300 picture is centred, with white bars above and below.
            var bitmap = (Bitmap)resized;
            // Row 10 lies in the top bar and reads white; row 200 lies in the picture and reads
            // blue.
            Assert.True(bitmap.GetPixel(200, 10).R > 200 && bitmap.GetPixel(200, 10).B > 200);
            Assert.True(bitmap.GetPixel(200, 200).B > 200 && bitmap.GetPixel(200, 200).R < 50);

            // 1000x500 bounded by 200x200 scales by 0.2 to 200x100 and is not padded out to the
            // box. Cropping returns exactly the rectangle's size.
            Assert.Equal(new Size(200, 100), ImageUtility.ToImage(ImageUtility.ScaleImage(Picture(1000, 500), 200, 200)).Size);
            Assert.Equal(new Size(30, 20), ImageUtility.ToImage(ImageUtility.CropImage(Picture(100, 100), new Rectangle(10, 10, 30, 20))).Size);

            // Portrait results keep their orientation and the picture fills them, without bars.
            byte[] scaled = ImageUtility.ScaleImage(Picture(240, 480), 120, 600, ImageFormat.Png);
            // 240x480 within 120x600 scales by the smaller factor, 0.5 against 1.25, to 120x240,
            // and the PNG format asked for is kept.
            AssertFilled(new Size(120, 240), scaled);
            Assert.True(ImageFormat.Png.Equals(ImageUtility.ToImage(scaled).RawFormat));
            AssertFilled(new Size(30, 40), ImageUtility.CropImage(Picture(100, 100), new Rectangle(10, 10, 30, 40), ImageFormat.Png));
        }

        /// <summary>
        /// Checks four points, each three pixels in from the middle of an edge. A low red value
        /// shows blue picture there instead of a white bar.
        /// </summary>
        static void AssertFilled(Size size, byte[] imageBytes)
        {
            var bitmap = (Bitmap)ImageUtility.ToImage(imageBytes);
            Assert.Equal(size, bitmap.Size);
            foreach (var point in new[] { new Point(3, size.Height / 2), new Point(size.Width - 4, size.Height / 2), new Point(size.Width / 2, 3), new Point(size.Width / 2, size.Height - 4) })
                Assert.True(bitmap.GetPixel(point.X, point.Y).R < 50, point.ToString());
        }

        [Fact]
        public void ObjectMapperMapsRegisteredTypesOnly()
        {
            var card = new Card { Number = "4111" };
            // Map returns the very Card that the Customer holds, not a copy. Null maps to null,
            // and a string has no mapper, so it throws.
            Assert.Same(card, new Customer { Card = card }.Map(new CardMapper()));
            Assert.Null(((object)null).Map(new CardMapper()));
            Assert.Throws<KeyNotFoundException>(() => "text".Map(new CardMapper()));
        }

        [Fact]
        public void ThreadCultureSetterFallsBackToEnglish()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Passing setUICulture false leaves the UI culture as it was.
                ThreadCultureSetter.SetCurrentThreadCulture("fr-FR", setUICulture: false);
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal(uiCulture.Name, Thread.CurrentThread.CurrentUICulture.Name);

                // An unknown name falls back to en-US for both the culture and the UI culture.
                ThreadCultureSetter.SetCurrentThreadCulture("not a culture");
                Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void DateStringAndEnumerationExtensions()
        {
            var noon = new DateTime(2026, 7, 1, 12, 0, 0);
            Assert.Equal(new DateTime(2026, 7, 1), noon.StartOfDay());
            // EndOfDay is one tick before the next midnight.
            Assert.Equal(new DateTime(2026, 7, 2).AddTicks(-1), noon.EndOfDay());
            // The Arizona conversions shift by seven hours: noon UTC is 05:00 there, and noon
            // there is 19:00 UTC.
            Assert.Equal(new DateTime(2026, 7, 1, 5, 0, 0), noon.UtcToArizonaTime());
            Assert.Equal(new DateTime(2026, 7, 1, 19, 0, 0), noon.ArizonaTimeToUtc());
            Assert.Equal(DateTimeKind.Utc, ((DateTime?)noon).SpecifyUtc().Value.Kind);
            Assert.Null(((DateTime?)null).SpecifyUtc());
            // 86400 seconds is exactly one day past the Unix epoch, returned in UTC.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), 86400L.FromUnixTime());

            // Pos decimals hold cents, so FromPosDecimal divides by 100 and ToPosDecimal
            // multiplies by 100.
            Assert.Equal(123.45m, 12345m.FromPosDecimal());
            Assert.Equal(12345m, 123.45m.ToPosDecimal());
            // Items are joined with commas and no spaces, and a null sequence gives an empty
            // string.
            Assert.Equal("1,2,3", new[] { 1, 2, 3 }.CommaSeparate());
            Assert.Equal("", ((int[])null).CommaSeparate());
            Assert.Equal("a,b", new[] { "a", "b" }.CommaSeparate());
            // Two hex characters make one byte, so four make two.
            Assert.Equal(2, "0A1B".GetHexByteLength());
            Assert.Equal(new byte[] { 1, 2 }, new byte[] { 1, 2 }.ToBase64String().FromBase64String());
            // DbTo converts a boxed long to int, and DbToNullable turns DBNull into null. Parse
            // gives the type's default, 0 here, for text that does not parse.
            Assert.Equal(5, ((object)5L).DbTo<int>());
            Assert.Null(DBNull.Value.DbToNullable<int>());
            Assert.Equal(7, StringExtensions.Parse<int>("7"));
            Assert.Equal(0, StringExtensions.Parse<int>("x"));

            Assert.True(((int[])null).IsNullOrEmpty());
            Assert.False(new[] { 1 }.IsNullOrEmpty());
        }
    }
}
