/*
 * A small working replacement for the outside barcode library Barcodes.PDF417,
 * with only what GeneratePDF417.aspx uses: ZXing.Net encodes the symbol, and
 * this control draws it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace Barcodes.PDF417
{
	public enum CompactionModes { Text, Byte, Numeric }
	public enum ErrorCorrectionLevels { Level0, Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 }
	public enum Orientations { Degrees0, Degrees90, Degrees180, Degrees270 }
	public enum HorizontalAlignment { Left, Center, Right }
	public enum VerticalAlignment { Top, Center, Bottom }
	public enum ErrorCodes { Success, CannotEncode, ImageTooSmall }

	public class PDF417WebControl : WebControl
	{
		private CompactionModes? compactionMode;
		private BitMatrix symbol;

		public PDF417WebControl()
		{
			BackColor = Color.White;
			ForeColor = Color.Black;
		}

		public string DataToEncode { get; set; } = "PDF417";
		// byte compaction for standard PDF417 and text compaction for Compact PDF417 unless set
		public CompactionModes CompactionMode
		{
			get { return compactionMode ?? (CompactPDF ? CompactionModes.Text : CompactionModes.Byte); }
			set { compactionMode = value; }
		}
		public ErrorCorrectionLevels ErrorCorrectionLevel { get; set; }
		// 0: left to the encoder
		public int DataColumns { get; set; }
		public int DataRows { get; set; }
		public bool CompactPDF { get; set; }
		public bool QuietZone { get; set; } = true;
		// row height to module width
		public double Y2XRatio { get; set; } = 3;
		public Orientations Orientation { get; set; }
		public HorizontalAlignment AlignH { get; set; } = HorizontalAlignment.Center;
		public VerticalAlignment AlignV { get; set; } = VerticalAlignment.Center;
		public int JPEGQuality { get; set; } = 100;
		// keeps the symbol encoded last
		public bool FreezeEncode { get; set; }

		public ErrorCodes WriteToBinaryStream(Stream stream, int width, int height, ImageFormat format)
		{
			if (!FreezeEncode || symbol == null)
				symbol = Encode();
			if (symbol == null)
				return ErrorCodes.CannotEncode;
			bool turned = Orientation == Orientations.Degrees90 || Orientation == Orientations.Degrees270;
			int quiet = QuietZone ? 2 : 0;
			int RowHeight(int module) => (int)Math.Ceiling(Y2XRatio * module);
			// the widest module that lets the symbol, turned and with its quiet zone, fit
			int x = 0;
			while ((symbol.Width + 2 * quiet) * (x + 1) <= (turned ? height : width)
				&& symbol.Height * RowHeight(x + 1) + 2 * quiet * (x + 1) <= (turned ? width : height))
				x++;
			if (x == 0)
				return ErrorCodes.ImageTooSmall;
			int margin = quiet * x, row = RowHeight(x);
			using (Bitmap bars = new Bitmap(symbol.Width * x + 2 * margin, symbol.Height * row + 2 * margin))
			using (Bitmap image = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
			{
				using (Graphics g = Graphics.FromImage(bars))
					for (int j = 0; j < symbol.Height; j++)
						for (int i = 0; i < symbol.Width; i++)
							if (symbol[i, j])
								g.FillRectangle(Brushes.Black, margin + i * x, margin + j * row, x, row);
				// Orientations count quarter turns as RotateFlipType does
				bars.RotateFlip((RotateFlipType)Orientation);
				// the two colours as a palette: libgdiplus keeps five bits a channel in the GIF of a true colour image
				ColorPalette palette = image.Palette;
				palette.Entries[0] = BackColor;
				palette.Entries[1] = ForeColor;
				image.Palette = palette;
				BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, image.PixelFormat);
				byte[] pixels = new byte[data.Stride * height];
				int left = (width - bars.Width) * (int)AlignH / 2, top = (height - bars.Height) * (int)AlignV / 2;
				for (int j = 0; j < bars.Height; j++)
					for (int i = 0; i < bars.Width; i++)
						if (bars.GetPixel(i, j).A > 0)
							pixels[(top + j) * data.Stride + left + i] = 1;
				Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
				image.UnlockBits(data);
				EncoderParameters parameters = new EncoderParameters(1);
				parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)JPEGQuality);
				image.Save(stream, Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == format.Guid), parameters);
			}
			return ErrorCodes.Success;
		}

		private BitMatrix Encode()
		{
			// ZXing takes some characters that text compaction can't without complaint
			if (CompactionMode == CompactionModes.Text && !Regex.IsMatch(DataToEncode, "^[\t\n\r -~]*$"))
				return null;
			PDF417Writer writer = new PDF417Writer();
			PDF417EncodingOptions options = new PDF417EncodingOptions
			{
				Margin = 0,
				AspectRatio = PDF417AspectRatio.A1,
				ErrorCorrection = (PDF417ErrorCorrectionLevel)ErrorCorrectionLevel,
				Compaction = new[] { Compaction.TEXT, Compaction.BYTE, Compaction.NUMERIC }[(int)CompactionMode],
				Compact = CompactPDF
			};
			// with rows alone set, ZXing takes only columns that need exactly that many rows: take the fewest that fit
			int first = DataColumns > 0 ? DataColumns : 1, last = DataColumns > 0 || DataRows <= 0 ? first : 30;
			for (int cols = first; cols <= last; cols++)
			{
				options.Dimensions = DataRows > 0
					? new Dimensions(cols, cols, DataRows, DataRows)
					: new Dimensions(cols, DataColumns > 0 ? cols : 30, 3, 90);
				try
				{
					BitMatrix matrix = writer.encode(DataToEncode, BarcodeFormat.PDF_417, 1, 1, options.Hints);
					// ZXing turns a symbol taller than wide, whose first row is then all bars, unless the image asked for is tall
					return matrix[8, 0] ? writer.encode(DataToEncode, BarcodeFormat.PDF_417, 1, 2, options.Hints) : matrix;
				}
				catch (Exception)
				{
				}
			}
			return null;
		}
	}
}
