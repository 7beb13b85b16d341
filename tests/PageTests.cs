/*
 * Drives the barcode pages over HTTP through one shared client and checks what comes back. Image
 * fetches a URL, asserts the OK status and media type, and loads the body as a Bitmap. Decode
 * reads that image with ZXing, and Bars measures where its dark pixels lie, so each test can check
 * the content, size, colour or placement of the symbol.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;
using ZXing;

// The pages as the site started by test.sh serves them
public class PageTests
{
	static readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

	static HttpResponseMessage Get(string url)
	{
		// Blocks on the task, so each test sends its requests one after another.
		return client.GetAsync(url).Result;
	}

	static Bitmap Image(string url, string type = "image/gif")
	{
		HttpResponseMessage response = Get(url);
		Assert.Equal(HttpStatusCode.OK, response.StatusCode);
		Assert.Equal(type, response.Content.Headers.ContentType.MediaType);
		// The bytes are buffered in a MemoryStream so Bitmap can read whichever format the page
		// sent, GIF or JPEG.
		return new Bitmap(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result));
	}

	static string Decode(Bitmap image)
	{
		// Yields null when no symbol is found, so a comparison with the expected text fails
		// instead of throwing.
		return new BarcodeReader().Decode(image)?.Text;
	}

	// the smallest rectangle that holds every dark pixel
	static Rectangle Bars(Bitmap image)
	{
		// The box stays Empty if no pixel is darker than half brightness. Otherwise each dark
		// pixel widens it: pixels at (2,3) and (5,1) give Rectangle(2,1,4,3).
		Rectangle box = Rectangle.Empty;
		for (int y = 0; y < image.Height; y++)
			for (int x = 0; x < image.Width; x++)
				if (image.GetPixel(x, y).GetBrightness() < 0.5f)
					box = box.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(box, new Rectangle(x, y, 1, 1));
		return box;
	}

	[Fact]
	public void BarcodeImageHoldsTheDataAtTheSizeAsked()
	{
		Bitmap image = Image("GeneratePDF417.aspx?data=Back%20end&w=300&h=150");
		Assert.Equal(ImageFormat.Gif, image.RawFormat);
		Assert.Equal(new Size(300, 150), image.Size);
		Assert.Equal("Back end", Decode(image));
	}

	[Fact]
	public void StartPageShowsABarcode()
	{
		HttpResponseMessage response = Get("ASPPDF417Generator.aspx");
		Assert.Equal(HttpStatusCode.OK, response.StatusCode);
		Match img = Regex.Match(response.Content.ReadAsStringAsync().Result, "<img src=\"(GeneratePDF417\\.aspx\\?data=(\\w+))\"");
		Assert.True(img.Success);
		Assert.Equal(img.Groups[2].Value, Decode(Image(img.Groups[1].Value)));
	}

	[Fact]
	public void JpegIsAskedByImgAtQjpeg()
	{
		Bitmap image = Image("GeneratePDF417.aspx?data=Back%20end&img=jpeg&qjpeg=90", "image/jpeg");
		Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
		Assert.Equal("Back end", Decode(image));
		long low = Get("GeneratePDF417.aspx?data=Back%20end&img=jpg&qjpeg=10").Content.Headers.ContentLength.Value;
		Assert.True(low < Get("GeneratePDF417.aspx?data=Back%20end&img=jpg&qjpeg=90").Content.Headers.ContentLength.Value);
	}

	[Fact]
	public void ColoursPaintBarsAndBackground()
	{
		Bitmap image = Image("GeneratePDF417.aspx?fcolor=123456&bcolor=FFEEDD&quiet=n&alignh=0&alignv=0");
		// With no quiet zone and top-left alignment, pixel (0,0) falls on the first bar. The far
		// corner lies past the bars and shows the background.
		Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56), image.GetPixel(0, 0));
		Assert.Equal(Color.FromArgb(0xFF, 0xEE, 0xDD), image.GetPixel(199, 99));
	}

	[Fact]
	public void AngleTurnsTheSymbol()
	{
		Bitmap image = Image("GeneratePDF417.aspx?data=Back%20end&angle=1&w=300&h=300");
		Rectangle bars = Bars(image);
		Assert.True(bars.Height > bars.Width);
		Assert.Equal("Back end", Decode(image));
	}

	[Fact]
	public void AlignmentAndQuietZonePlaceTheSymbol()
	{
		Assert.Equal(Point.Empty, Bars(Image("GeneratePDF417.aspx?alignh=0&alignv=0&quiet=n")).Location);
		Rectangle quiet = Bars(Image("GeneratePDF417.aspx?alignh=0&alignv=0"));
		// The quiet zone adds the same margin on every side, so the bars begin equally far in on
		// both axes.
		Assert.True(quiet.X > 0 && quiet.X == quiet.Y);
		Rectangle centred = Bars(Image("GeneratePDF417.aspx"));
		// The gap left of the bars must match the gap right of them on the 200-pixel-wide image,
		// within one pixel for odd leftovers.
		Assert.InRange(centred.Left - (200 - centred.Right), -1, 1);
	}

	[Fact]
	public void CompactPdfIsNarrower()
	{
		Bitmap compact = Image("GeneratePDF417.aspx?data=Back%20end&cpdf=y&cmode=1&col=3&w=1000&h=100");
		// The compact and standard bar widths must stand in the exact ratio 86 to 120, for example
		// 172 against 240.
		Assert.Equal(120 * Bars(compact).Width, 86 * Bars(Image("GeneratePDF417.aspx?data=Back%20end&cmode=1&col=3&w=1000&h=100")).Width);
		Assert.Equal("Back end", Decode(compact));
	}

	[Fact]
	public void Y2xSetsTheRowHeight()
	{
		string url = "GeneratePDF417.aspx?data=Back%20end&col=3&w=1000&h=1000&y2x=";
		// With col=3 fixing the row count, the height is rows times row height, so doubling the
		// ratio doubles it.
		Assert.Equal(2 * Bars(Image(url + "300")).Height, Bars(Image(url + "600")).Height);
	}

	[Theory]
	[InlineData("row=20", 150)]
	[InlineData("cpdf=y&cmode=1&col=1", 80)]
	public void ColumnsAndRowsShapeTheSymbol(string query, int length)
	{
		string data = new string('A', length);
		Bitmap image = Image("GeneratePDF417.aspx?w=600&h=600&" + query + "&data=" + data);
		Assert.Equal(data, Decode(image));
		// rows lie across: the start pattern's first bar runs down the whole left side
		Rectangle bars = Bars(image);
		for (int y = bars.Top; y < bars.Bottom; y++)
			Assert.True(image.GetPixel(bars.Left, y).GetBrightness() < 0.5f);
	}

	[Theory]
	[InlineData("ecl=8&col=1&row=5&data=1")]
	[InlineData("w=20&h=10")]
	[InlineData("w=4001")]
	[InlineData("cmode=0&data=%01")]
	[InlineData("cmode=2&data=abc")]
	public void BarcodeThatCannotBeMadeAnswers500(string query)
	{
		// Each query asks for a symbol that cannot be drawn, for example one too large for a 20 by
		// 10 image. The page must answer with a server error rather than an image.
		Assert.Equal(HttpStatusCode.InternalServerError, Get("GeneratePDF417.aspx?" + query).StatusCode);
	}
}
