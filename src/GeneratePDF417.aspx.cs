using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Barcodes.PDF417;
using System.Drawing.Imaging;

namespace ASPPDF417Generator
{
	/// <summary>
	/// Summary description for GeneratePDF417.
	/// </summary>
	public class GeneratePDF417 : System.Web.UI.Page
	{
		//This demo is set with the default values of PDF417.	
		private Barcodes.PDF417.PDF417WebControl PDF417WebControl1;

		/// <summary>
		/// ASP.NET builds a new page instance for each request, so every request starts with a
		/// fresh control.
		/// </summary>
		public GeneratePDF417()
		{
			PDF417WebControl1 = new Barcodes.PDF417.PDF417WebControl();
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			ErrorCodes Err;
			ImageFormat format = ImageFormat.Gif;

			// do not calculate the barcode
			PDF417WebControl1.FreezeEncode = true;
			
			//default size
			int W =  200;
			int H =  100;

			/*
			 * PDF417 size parameters 
			 * w width in pixels, at most 4000
			 * h height in pixels, at most 4000
			 */
			if(Request.Params.Get("w")!= null && Request.Params.Get("w")!="")
			{
				// Convert.ToInt32 throws FormatException on a non-numeric value, so the request
				// fails before any image is written. The same holds for every numeric parameter
				// below.
				W = Convert.ToInt32(Request.Params.Get("w"));
			}
			if(Request.Params.Get("h")!= null && Request.Params.Get("h")!="")
			{
				H = Convert.ToInt32(Request.Params.Get("h"));
			}
			// a larger image would tie up the server while it is drawn
			if(W > 4000 || H > 4000)
				throw new ApplicationException("Image too large");
			       
			/*
			 * PDF417 Parameters 
			 * Optional 
			 * If a parameter is not specified, it will be ignored
			 * and the default settings will be used.
			 */ 
			
			/*
			 * Data parameter.
			 */
			if(Request.Params.Get("data")!= null && Request.Params.Get("data")!="")
			{
				PDF417WebControl1.DataToEncode = Request.Params.Get("data");
			}
			/*
			 * cmode parameter. 
			 * 0 for text compaction (Default for CompactPDF)
			 * 1 for byte compaction (Default for Standard PDF417)
			 * 2 for numeric comapction
			 */
			if(Request.Params.Get("cmode")!= null && Request.Params.Get("cmode")!="")
			{
				PDF417WebControl1.CompactionMode = (CompactionModes) Convert.ToInt32(Request.Params.Get("cmode"));
			}
			/*
			 * Error Correction Level. 
			 * "ecl" is and interger between 0 and 8. Default is 0.
			 */
			if(Request.Params.Get("ecl")!= null && Request.Params.Get("ecl")!="")
			{
				PDF417WebControl1.ErrorCorrectionLevel = (ErrorCorrectionLevels)Convert.ToInt32(Request.Params.Get("ecl"));
			}
			/*
			 * Data Columns.
			 * col is and interger between 1 and 30. 
			 * Specifies the number of data columns to use to encode the barcode.
			 */
			if(Request.Params.Get("col")!= null && Request.Params.Get("col")!="")
			{
				PDF417WebControl1.DataColumns = Convert.ToInt32(Request.Params.Get("col"));
			}
			/*
			 * Data Rows.
			 * row is and interger between 5 and 25. 
			 * Specifies the number of rows to use to encode the barcode.
			 */
			if(Request.Params.Get("row")!= null && Request.Params.Get("row")!="")
			{
				PDF417WebControl1.DataRows = Convert.ToInt32(Request.Params.Get("row"));
			}
			/*
			 * cpdf parameter 
			 * Enabled Compact PDF417
			 * can be "Y", "y", "Yes", "YES", "yes" or "1" to enable it,
			 * and any other value to disable it.
			 */
			if(Request.Params.Get("cpdf")!= null && Request.Params.Get("cpdf")!="")
			{
				// ToLower makes the match case-insensitive. An absent or empty value keeps the
				// control's default, while any other value turns the option off.
				String sCpdf = Request.Params.Get("cpdf").ToLower();
				PDF417WebControl1.CompactPDF =  (sCpdf.Equals("y") || sCpdf.Equals("yes")|| sCpdf.Equals("1"));
			}
			/*
			 * Quiet zone parameter
			 * Enable/Disable the Quiet Zone. 
			 * can be "Y", "y", "Yes", "YES", "yes" or "1" to enable it,
			 * and any other value to disable it.
			 */
			if(Request.Params.Get("quiet")!= null && Request.Params.Get("quiet")!="")
			{
				String sQuiet = Request.Params.Get("quiet").ToLower();
				PDF417WebControl1.QuietZone = (sQuiet.Equals("y") || sQuiet.Equals("yes")|| sQuiet.Equals("1"));
			}
			/*
			 * y2x parameter
			 * Y-Axis-to-X-Axis ratio. "y2x" is an interger that is a multiple of 100.
			 * Use an interger between 100 and 1000.This value will be divided by 100.
			 * E.g., use 125 for 1.25, 200 for 2, 350 for 3.5.
			 */
			if(Request.Params.Get("y2x")!= null && Request.Params.Get("y2x")!="")
			{
				// Casting to double before dividing keeps the fraction. 125 gives 1.25, where
				// integer division would give 1.
				PDF417WebControl1.Y2XRatio = ((double) Convert.ToInt32(Request.Params.Get("y2x"))) / 100;
			}
			/*
			 * angle parameter
			 * Orientation of barcode
			 * angle can be:
			 * 0 for 0 degrees
			 * 1 for 90 degrees
			 * 2 for 180 degrees
			 * 3 for 270 degrees, or -90 degrees
			 */
			if(Request.Params.Get("angle")!= null && Request.Params.Get("angle")!="")
			{
				PDF417WebControl1.Orientation = (Orientations) Convert.ToInt32(Request.Params.Get("angle"));
			}
			
			/*
			 * bcolor parameter
			 * Background Color
			 * "bcolor" must be in an Hex format 
			 */
			if(Request.Params.Get("bcolor")!= null && Request.Params.Get("bcolor")!="")
			{
				// The value is parsed as base 16 and ORed with 0xFF000000, so alpha is always
				// fully opaque. For example, "FF0000" gives 0xFFFF0000, opaque red. The int cast
				// keeps that bit pattern as a negative number for FromArgb.
				uint backcolor = (uint)(0xFF000000 | Convert.ToInt32(Request.Params.Get("bcolor"),16));
				PDF417WebControl1.BackColor = Color.FromArgb((int)backcolor);
			}
			/*
			 * fcolor parameter
			 * Barcode color
			 * "fcolor must be in an Hex format 
			 */
			if(Request.Params.Get("fcolor")!= null && Request.Params.Get("fcolor")!="")
			{
				// The same opaque-alpha rule as bcolor applies, so "0000FF" becomes 0xFF0000FF.
				uint forecolor = (uint)(0xFF000000 | Convert.ToInt32(Request.Params.Get("fcolor"),16));
				PDF417WebControl1.ForeColor  = Color.FromArgb((int)forecolor);
			}
			/* 
			 * alignh parameter
			 * Horizontal alignment
			 * alignh can be
			 * 0 for left alignment
			 * 1 for center alignment
			 * 2 for right alignment
			 */
			if(Request.Params.Get("alignh")!= null && Request.Params.Get("alignh")!="")
			{
				PDF417WebControl1.AlignH = (HorizontalAlignment) Convert.ToInt32(Request.Params.Get("alignh"));
			}
			/* 
			 * alignv parameter
			 * Vertical alignment 
			 * alignv can be
			 * 0 for top alignment
			 * 1 for center alignment
			 * 2 for botton alignment
			 */
			if(Request.Params.Get("alignv")!= null && Request.Params.Get("alignv")!="")
			{
				PDF417WebControl1.AlignV = (VerticalAlignment) Convert.ToInt32(Request.Params.Get("alignv"));
			}
		
			/*
			 * qjpeg parameter
			 * JPEG Quality parameter
			 */
			if(Request.Params.Get("qjpeg") != null && Request.Params.Get("qjpeg")!="")
			{
				PDF417WebControl1.JPEGQuality = Convert.ToInt32(Request.Params.Get("qjpeg"));
			}

			/*
			 * Set for Gif 
			 */
			Response.ContentType = "image/gif";
			// The content type above and this format must change together. The img parameter below
			// may switch both to JPEG.
			format = ImageFormat.Gif;

			/* 
			 * img parameter
			 * output image format
			 * img can be: 
			 * gif: gif format (Default)
			 * jpeg or jpg: jpeg format
			 */
			if(Request.Params.Get("img")!= null && Request.Params.Get("img")!="")
			{
				String sImg = Request.Params.Get("img").ToLower();
				// Only "jpg" or "jpeg", in any case, select JPEG. Every other value keeps GIF.
				if(sImg.Equals("jpg") || sImg.Equals("jpeg"))
				{
					Response.ContentType = "image/jpeg";
					format=ImageFormat.Jpeg;
				}
			}
			// YOU MUST ALLOW CALCULATIONS OR WILL USE THE OLD CALCULATED BARCODE
			PDF417WebControl1.FreezeEncode = false;
			// WRITE THE BARCODE
			Err = PDF417WebControl1.WriteToBinaryStream(Response.OutputStream, W, H, format);   	
			// CHECK IF THERE WAS ANY ERROR  
			if (Err != ErrorCodes.Success)  
			    throw new ApplicationException("Error WriteToBinaryStream");				
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent is the only place Page_Load is attached to Load. Without this call,
		/// Page_Load never runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
