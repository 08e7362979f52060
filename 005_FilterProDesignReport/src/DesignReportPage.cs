/*
 * Builds the frame shared by every report page on an 801 by 1056 layout. The frame has a border, a
 * header with the title, the view name and a boxed header text that accepts <b> and <i> markup,
 * and a footer with the page number, the date and time, the footer title and a logo. The
 * constructor derives the work area between header and footer, which subclasses draw into through
 * the protected fields. A subclass's GetVisuals calls GetVisual to fill newPageView with the
 * frame, then adds its own drawing to that same container. DesignReport sets the page number and
 * the three texts before calling GetVisuals, so they are in place when GetVisual runs.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.Windows.Interop;
using System.Globalization;
using System.Windows.Media.Imaging;
using FilterPro.DesignReport.Properties;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Pen = System.Windows.Media.Pen;
using Color = System.Windows.Media.Color;

namespace FilterPro.DesignReport
{
    public abstract class DesignReportPage
    {
        /// <summary>
        /// Stays -1 until DesignReport.GenerateReport numbers the page; the footer prints it
        /// between dashes.
        /// </summary>
        private int _pageNumber = -1;
        internal int PageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }
        private double leftMargin = 25;
        private double rightMargin = 25;
        private double bottomMargin = 25;
        /// <summary>
        /// Reused on every GetVisual call: it is cleared and refilled, so it holds only the latest
        /// drawing of this instance.
        /// </summary>
        protected ContainerVisual newPageView = new ContainerVisual();
        /// <summary>
        /// The work area starts at y 145 with the header band above it; the footer band takes 50
        /// units above the bottom margin.
        /// </summary>
        private int headerHeight = 145;
        private int footerHeight = 50;
       
        /// <summary>
        /// Static, so the field initializer of bottomRight can read it; the outer frame runs from
        /// (25,25) to (776,1031).
        /// </summary>
        private static Size pageSize = new Size(801, 1056);
        private Point topLeft = new Point(25, 25);
        private Point bottomRight = new Point(pageSize.Width - 25, pageSize.Height - 25);

        private string _reportTitle = "Protool Design Report";
        private string _headerContent = "Header Content";
        private string _footerTitle = "FooterTitle";
        private string _viewName = "";

        internal string FooterTitle
        {
            get { return _footerTitle; }
            set { _footerTitle = value; }
        }

        internal string HeaderContent
        {
            get { return _headerContent; }
            set { _headerContent = value; }
        }

        internal string ReportTitle
        {
            get { return _reportTitle; }
            set { _reportTitle = value; }
        }

        internal string ViewName
        {
            get { return _viewName; }
            set { _viewName = value; }
        }
        private Bitmap footerBitmap;
        private BitmapSource footerBitmapSource;
        protected SolidColorBrush brush;
        protected Pen pen;
        SolidColorBrush lineBrush;
        Pen linePen; 

        SolidColorBrush darkBrush;
        Pen darkLinePen;

        /// <summary>
        /// Derives the work area from the margins: top-left (26,145) and bottom-right (775,
        /// 1056-25-50 = 981), which gives workAreaHeight 836 and workAreaWidth 749, the values
        /// subclasses lay content out against.
        /// </summary>
        public DesignReportPage()
        {
            // Grey brush and pen that subclasses also use for filled table header cells and cell
            // outlines.
            brush = new SolidColorBrush(Color.FromArgb(255, 141, 140, 141));
            pen = new Pen(brush, 1.0);
            workAreaTopLeft = new Point(leftMargin + 1, headerHeight);
            workAreaBottomRight = new Point(pageSize.Width - rightMargin - 1, pageSize.Height - bottomMargin - footerHeight);
            workAreaHeight = Convert.ToInt32(workAreaBottomRight.Y - workAreaTopLeft.Y);
            workAreaWidth = Convert.ToInt32(workAreaBottomRight.X - workAreaTopLeft.X);
            lineBrush = new SolidColorBrush(Color.FromArgb(255, 141, 140, 141));
            linePen = new Pen(lineBrush, 1.0);

            // Black pen for the header frame and the two rules that close off the header and
            // footer bands.
            darkBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            darkLinePen = new Pen(darkBrush, 1.0);

            footerBitmap = Resources.hdr_ti_logo;
            // The logo is converted once per page instance; GetFooter draws footerBitmapSource,
            // so the bitmap read from the resources is let go.
            footerBitmapSource = DesignReport.GetBitmapSource(footerBitmap);
            footerBitmap.Dispose();
            
        }
        protected Point workAreaTopLeft;
        protected Point workAreaBottomRight;
        protected int workAreaHeight;
        protected int workAreaWidth;

        /// <summary>
        /// Clears the container first, so a repeated call does not stack a second frame; border,
        /// header and footer are added in that order, so later ones draw on top and the black
        /// header rectangle covers the grey border.
        /// </summary>
        protected Visual GetVisual()
        {
            newPageView.Children.Clear();
            newPageView.Children.Add(GetPageBorder());
            newPageView.Children.Add(GetHeader());
            newPageView.Children.Add(GetFooter());
            return newPageView;
        }

        /// <summary>
        /// Each subclass returns one Visual per printed page.
        /// </summary>
        internal virtual Visual[] GetVisuals()
        {
            throw new Exception("Not Implemented");
        }

        private Visual GetPageBorder()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext ctx = drawingVisual.RenderOpen();
            ctx.DrawRectangle(null, this.pen, new Rect(this.topLeft, this.bottomRight));
            ctx.Close();
            return drawingVisual;
        }
        /// <summary>
        /// Draws the bottom band: the page number near mid-page and the date and time of drawing at
        /// x 45, both at y 1011 (1056-25-20), a black rule at y 982 just under the work area, the
        /// logo at the right and the footer title.
        /// </summary>
        private Visual GetFooter()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext ctx = drawingVisual.RenderOpen();


            FormattedText pgNumberText = new FormattedText("-" + this.PageNumber.ToString() + "-", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Black, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));



            DateTime dt = DateTime.Now;
            FormattedText dateText = new FormattedText(dt.ToLongDateString() + "   " + DateTime.Now.ToLongTimeString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Black, FontStretches.Normal), 11, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
            FormattedText footerTitleText = new FormattedText(this.FooterTitle, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Black, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));



            ctx.DrawText(pgNumberText, new Point((pageSize.Width / 2.0),  (pageSize.Height - this.bottomMargin - 20)));
            ctx.DrawText(dateText, new Point((this.leftMargin + 20) , (pageSize.Height - this.bottomMargin - 20)));


            ctx.DrawLine(this.darkLinePen,
                    new Point(this.topLeft.X, (this.workAreaBottomRight.Y + 1)),
                    new Point(this.workAreaBottomRight.X, (this.workAreaBottomRight.Y + 1)));

            // The logo starts at x 611 with its top 0.8 of its height above the inner bottom edge
            // 1031; drawn at 0.7 of its size, it ends 0.1 of its height above that edge.
            Point footerImageTopLeft = new Point(pageSize.Width - 190,
                 (pageSize.Height - this.bottomMargin) - (this.footerBitmapSource.Height * 0.8));

            Point footerImageBottomRight = new Point(footerImageTopLeft.X + (this.footerBitmapSource.Width * 0.7),
                footerImageTopLeft.Y + (this.footerBitmapSource.Height * 0.7));

            ctx.DrawImage(footerBitmapSource, new Rect(footerImageTopLeft, footerImageBottomRight));

            // The text is centred on x 775 − 200.25, so it starts half its width to the left; it
            // starts at y 986.
            Point footerTextTopLeft = new Point(this.workAreaBottomRight.X - (pageSize.Width / 4) - footerTitleText.Width / 2, this.workAreaBottomRight.Y+5);
            
            ctx.DrawText(footerTitleText, footerTextTopLeft);
            ctx.Close();
            return drawingVisual;
        }

        /// <summary>
        /// Each side is divided with integer division, so a 301 by 200 bitmap at scale 2 becomes
        /// 150 by 100; the returned bitmap is new and belongs to the caller.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap b, int scale) 
        {   Bitmap result = new Bitmap(b.Width/scale, b.Height/scale); 
            using (Graphics g = Graphics.FromImage(result)) 
                { 
                     g.DrawImage(b, 0, 0, b.Width / scale, b.Height / scale); 
                } 
               return result; }


        /// <summary>
        /// Draws the top band: the frame again in black, a rounded box from (36,75) to (766,140)
        /// holding the formatted header text, a black rule at y 144 right above the work area, and
        /// the title and view name centred over the work area.
        /// </summary>
        private Visual GetHeader()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext ctx = drawingVisual.RenderOpen();
            ctx.DrawRectangle(null, darkLinePen, new Rect(topLeft, bottomRight));

            /// Header Content block

            double headerContentHeight = 60;

            Point headerContentTopLeft = new Point();
            headerContentTopLeft.X = workAreaTopLeft.X + 10;
            // The box's top lies 60 plus a gap of 10 above the work area, 145 - 60 - 10 = 75; its
            // bottom stays 5 above it, at 140.
            headerContentTopLeft.Y = workAreaTopLeft.Y - headerContentHeight - 10;

            Point headerContentBottomRight = new Point();
            headerContentBottomRight.X = ((bottomRight.X - 10));
            headerContentBottomRight.Y = (workAreaTopLeft.Y - 5);

            ctx.DrawRoundedRectangle(null, this.linePen, new Rect(headerContentTopLeft, headerContentBottomRight), 15, 15);
            ctx.DrawText(GetFormatterHeaderContent(), new Point(headerContentTopLeft.X + 10, headerContentTopLeft.Y + 3));

            ctx.DrawLine(this.darkLinePen,
                    new Point(workAreaTopLeft.X, (workAreaTopLeft.Y - 1)),
                    new Point(workAreaBottomRight.X, (workAreaTopLeft.Y - 1)));

            /// Report Title
            FormattedText reportTitleText = new FormattedText(ReportTitle,CultureInfo.InvariantCulture,FlowDirection.LeftToRight,new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 18, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
            // workAreaWidth / 2 is integer division, 749 / 2 = 374, so the title is centred on x
            // 400, with its top 5 below the frame at y 30.
            Point reportTitleTopLeft = new Point(workAreaTopLeft.X + workAreaWidth / 2  - reportTitleText.Width / 2, topLeft.Y+5);

            ctx.DrawText(reportTitleText, reportTitleTopLeft);
            FormattedText viewNameText = new FormattedText(ViewName, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 16, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));

            // The view name's top sits at the title's bottom.
            reportTitleTopLeft = new Point(workAreaTopLeft.X + (workAreaWidth / 2) - viewNameText.Width / 2, topLeft.Y + 5 + reportTitleText.Height+0);
            ctx.DrawText(viewNameText, reportTitleTopLeft);

            ctx.Close();
            return drawingVisual;
        }

        /// <summary>
        /// Strips single-letter tags from HeaderContent and records each tagged run as
        /// 'start:end:letter;' in the stripped text; a second pass styles those ranges. For
        /// 'A&lt;b&gt;xy&lt;/b&gt;z' the text becomes 'Axyz' and the table '1:3:b;', so 'xy' turns
        /// bold.
        /// </summary>
        private FormattedText GetFormatterHeaderContent()
        {
            /*
             * These are some formatting tags that we want to support
             * <b></b> for bold
             * <i></i> for italics
             */
            String content = "";
            string workingString = this.HeaderContent;
            string operationTable = "";
            int startPos = 0;
            int control = 0;

            while (workingString.IndexOf("<") >= 0)
            {
                // Plain text before the tag moves into content; the working string then begins
                // with '<', so pos is 0 for the rest of the pass.
                int pos = workingString.IndexOf("<");
                if (pos > 0)
                {
                    content = content + workingString.Substring(0, pos);
                    workingString = workingString.Substring(pos);
                    pos = workingString.IndexOf("<");
                }
                // The letter after '<' determines both tags, and the first closing tag with that
                // letter ends the run.
                char fStyle = workingString[pos + 1];
                string beginTag = "<" + fStyle + ">";
                string endTag = "</" + fStyle + ">";
                int endTagPos = workingString.IndexOf(endTag);
                startPos = content.Length;               
                // With the working string starting at the tag, the run spans index 3 to endTagPos,
                // length endTagPos - 3; in the example endTagPos is 5, which gives 'xy'.
                content = content + workingString.Substring(pos + beginTag.Length, endTagPos - beginTag.Length);
                workingString = workingString.Substring(endTagPos + endTag.Length);
                // Exclusive end of the run in content, 1 + 5 - 3 = 3 in the example.
                control = startPos + endTagPos-beginTag.Length;
                operationTable = operationTable + startPos.ToString() + ":" + control.ToString() + ":" + fStyle + ";";
            }
            content = content + workingString;

             //Build formattedtext
            FormattedText formattedText = new FormattedText(content, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Times New Roman"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal), 13, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
            // Any failure while reading the table or setting a style ends the loop silently, and
            // the text is returned with the styles set so far.
            try
            {
                char[] delim = { ';' };
                string[] parts = operationTable.Split(delim);
                foreach (string part in parts)
                {
                    if (part != string.Empty)
                    {
                        string[] fields = part.Split(':');
                        int start = int.Parse(fields[0]);
                        int end = int.Parse(fields[1]);

                        // Letters other than b and i are stripped from the text but add no style.
                        switch (fields[2])
                        {
                            case "b":
                                formattedText.SetFontWeight(FontWeights.Bold, start, end - start);
                                break;
                            case "i":
                                formattedText.SetFontStyle(FontStyles.Italic, start, end - start);
                                break;
                            default:
                                break;
                        }

                    }
                }
            }
            catch
            {
            
            }

            return formattedText;

           
        }
    }
}
