using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Documents.Serialization;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using System.IO.Packaging;
using System.IO;
using System.Windows.Xps;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;
using System.Windows.Markup;

namespace FilterPro.DesignReport
{
    /// <summary>
    /// Builds one XPS file in the user's temp folder from ReportPages. GenerateReport must run
    /// before GetDocument or either Save method, because all three read the file at filePath.
    /// Dispose and the finalizer delete that file.
    /// </summary>
    public class DesignReport : IDisposable
    {
        private List<DesignReportPage> reportPages = new List<DesignReportPage>();
        private XpsDocument xpsDoc;
        /// <summary>
        /// The file is named from the current date and time. Colons are replaced because Windows
        /// file names cannot contain them.
        /// </summary>
        private string filePath = Environment.GetEnvironmentVariable("temp", EnvironmentVariableTarget.User) + @"\" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString().Replace(":", " ") + ".xps";
        private Package container;
        private XpsDocumentWriter writer;
        private SerializerWriterCollator collator;
        private string _reportTitle = "Protool Design Report";
        private string _headerContent = "Header Content";
        private string _footerTitle = "ProTool Name";
        private static bool _isNiXPSinitialized = false;

        public DesignReport(string reportTitle, string headerContent, string footerTitle)
        {

            _reportTitle = reportTitle;
            _headerContent = headerContent;
            _footerTitle = footerTitle;
    
        }
        Visual CreateWatermark(double width, double height, string message)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext ctx = drawingVisual.RenderOpen())
            {

                FormattedText text = new FormattedText(message, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Times New Roman"), 144, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromScRgb(0.3f, 1, 0, 0)));

                // sin and cos are those of the diagonal's angle. For an 800 by 600 area the
                // diagonal is 1000, so sin = 0.6 and cos = 0.8.
                double diagSize = Math.Sqrt(width * width + height * height);
                double halfWidth = width / 2.0;
                double halfHeight = height / 2.0;

                double sin = height / diagSize;
                double cos = width / diagSize;

                // These offsets keep the centre fixed under that rotation: each is the centre
                // minus the rotated centre.
                double dx = halfWidth * (1 - cos) + halfHeight * sin;
                double dy = halfHeight * (1 - cos) - halfWidth * sin;

                MatrixTransform mat = new MatrixTransform(cos, sin, -sin, cos, dx, dy);

                double x = (width - text.Width) / 2.0;
                double y = (height - text.Height) / 2.0;

                ctx.PushTransform(mat);
                ctx.DrawText(text, new System.Windows.Point(x, y));

            }

            return drawingVisual;
        }
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        // Convert a Bitmap to a WPF BitmapSource. The result can be used in the Set Property of Image.Source
        internal static BitmapSource GetBitmapSource(Bitmap image) 
            {
                IntPtr hBitmap = image.GetHbitmap(); 
                BitmapSource WPFBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());  
                // The source holds its own copy of the pixels, so the GDI bitmap is deleted.
                DeleteObject(hBitmap);
                return WPFBitmap; 
            }

        private ContainerVisual GetSchematicPage(int pageNumber)
        {
            FixedPage page = new FixedPage();
            page.Width = 861;
            page.Height = 1056;
            System.Windows.Size pageSize = new System.Windows.Size(861, 1056);
            page.Measure(pageSize);
            ContainerVisual pageVisual = new ContainerVisual();
            pageVisual.Children.Add(page);
            return pageVisual;
        }

        public List<DesignReportPage> ReportPages
        {
            get {    return reportPages;   }
        }

        public void GenerateReport()
        {
            // The name is recomputed on every call, so each generation writes a new file.
            // FileMode.Create overwrites a file of the same name made within the same second.
            filePath = Environment.GetEnvironmentVariable("temp", EnvironmentVariableTarget.User) + @"\" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString().Replace(":", " ") + ".xps";

            //create a package and an XpsDocument for our print job

            // create a package to store all files 
            container = Package.Open(filePath, FileMode.Create);

            // create XpsDocument Wrapper around package 
            writer = XpsDocument.CreateXpsDocumentWriter(new XpsDocument(container));

            // create collator for adding content 
            collator = writer.CreateVisualsCollator();

            // add all related Visuals 

            int pageCounter = 0;
            foreach (DesignReportPage page in this.reportPages)
            {
                pageCounter++;
                // The report-wide texts overwrite whatever each page held, just before that page
                // renders.
                page.HeaderContent = this._headerContent;
                page.ReportTitle = this._reportTitle;
                page.FooterTitle = this._footerTitle;
                page.PageNumber=pageCounter;
                Visual[] visuals = page.GetVisuals();

                // Tabular reports may be split across 
                // multiple pages, so each of these 
                // page visuals must be a different page
                for (int i = 0; i < visuals.Length; i++)
                {
                    collator.Write(visuals[i]);
                }
                // A page that yields several visuals uses that many page numbers. If page 1 yields
                // 3 visuals, the counter ends at 3 and the next page gets 4.
                pageCounter += visuals.Length - 1;
           }
            
            // finished building collation 
            collator.EndBatchWrite();

            // close the package
            container.Close();
        }
        public XpsDocument GetDocument()
        {
            // Opens the generated file read-only; each call creates a new XpsDocument.
            xpsDoc = new XpsDocument(filePath, FileAccess.Read);
            return xpsDoc;
        }

        public void SaveDesignReportAsXPS(string saveToFileName)
        {
            // copy the file contents to this file
            File.Copy(filePath, saveToFileName, true);       
        }
        public void SaveDesignReportAsPDF(string saveToFileName)
        {
            NiXPSObjects.NOPackage package = null;
            #region Save As Pdf file
            try
            {
                //
                // There can be only one instance of library per process, it is
                // recommended to initialize library before any other calls to library 
                //
                if (!_isNiXPSinitialized)
                {
                    NiXPSObjects.NOLibrary.Initialize(Properties.Resources.NIXPS_LICENSE_KEY);
                    _isNiXPSinitialized = true;
                }

                package = NiXPSObjects.NOPackage.readPackageFromFile(filePath);

                //
                // We assume we want to export the first document of input file
                //
                NiXPSObjects.NODocument document = package.getDocument(0);

                //
                // A progress reporter for monitoring the export jobs
                //
                NiXPSObjects.NOProgressReporter progressReporter = new NiXPSObjects.NOProgressReporter();

                //
                // Export the document to PDF 
                //
                // We will call this overload of 'exportToPDF' method which takes 2 parameters:
                // - path where we want to save our exported file 
                // - progressReporter that will receive progress reports of our export 
                //   progress
                //
                document.exportToPDF(saveToFileName, progressReporter);
            }
            catch (System.Exception e)
            {
                // Every failure, including one in Initialize, is rethrown as a plain Exception
                // built from the resource message and the inner message.
                throw new Exception(string.Format(Properties.Resources.EXC_CANNOT_GENERATE_PDF, e.Message));
            }
            finally
            {
                // since we do not need the input package anymore
                // we can release its resources, whether the export went through or not
                if (package != null)
                {
                    NiXPSObjects.NOPackage.destroyPackage(ref package);
                }
            }
            #endregion
        }
        /// <summary>
        /// Deletes the temp file if Dispose never ran. File.Delete does not throw for a missing
        /// file, and other errors only go to the console.
        /// </summary>
        ~DesignReport()
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
        /// <summary>
        /// Deletes the temp file; after this, GetDocument and the Save methods have no file to read
        /// until GenerateReport runs again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The document of the last GetDocument call holds the file open until it is closed.
                if (xpsDoc != null)
                {
                    xpsDoc.Close();
                }
                xpsDoc = null;
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
