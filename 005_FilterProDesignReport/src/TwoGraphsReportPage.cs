/*
 * Draws two bitmaps on one page after the shared frame from GetVisual: the upper one centred in
 * the top half of the work area, the lower one in the bottom half. Each is shrunk with its aspect
 * ratio kept, first to 408 units of height (836 / 2 - 10) and then to the 749-unit width, then
 * turned into a BitmapSource and drawn. Scaled copies are disposed after drawing, and the caller's
 * bitmaps stay untouched. The page yields a single Visual.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace FilterPro.DesignReport
{
    public class TwoGraphsReportPage : DesignReportPage
    {
        private Bitmap _uppergraph;
        private Bitmap _lowerGraph;
        /// <summary>
        /// Either bitmap may be null, in which case its half of the page stays empty.
        /// </summary>
        public TwoGraphsReportPage(string viewName, Bitmap uppergraph, Bitmap lowerGraph)
        {
            this.ViewName = viewName;
            _uppergraph = uppergraph;
            _lowerGraph = lowerGraph;
        }

            internal override Visual[] GetVisuals()
            {
                // Create a DrawingContext to create a Visual object
                this.GetVisual();
                

                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext ctx = drawingVisual.RenderOpen();

                Bitmap graph = _uppergraph;
                if (graph != null)
                {
                    // Example: a 1000 by 600 graph gets factor 408 / 600 = 0.68 and becomes 680 by
                    // 408, which already passes the width check below.
                    double maxGraphHeight = (this.workAreaBottomRight.Y - this.workAreaTopLeft.Y) / 2 - 10;
                    if (graph.Height > maxGraphHeight) 
                    {

                        double factor = maxGraphHeight / graph.Height;
                        // Makes a resized copy; the int casts truncate the new size.
                        graph = new Bitmap(graph, new Size((int)(graph.Width * factor), (int)(graph.Height * factor)));
                        
                    
                    
                    }

                    double maxGraphWidth = this.workAreaBottomRight.X - this.workAreaTopLeft.X;
                    if (graph.Width > maxGraphWidth)
                    {

                        double factor = maxGraphWidth / graph.Width;

                        Bitmap tempBitmap = graph;
                        graph = new Bitmap(tempBitmap, new Size((int)(tempBitmap.Width * factor), (int)(tempBitmap.Height * factor)));
                        // A copy scaled for the height above is not needed any more.
                        if (tempBitmap != _uppergraph) tempBitmap.Dispose();
                    }


                    BitmapSource graphBMS = DesignReport.GetBitmapSource(graph);

                    // Integer division throughout: for 680 by 408, x = 26 + 374 - 340 = 60 and y =
                    // 145 + (418 - 408) / 2 = 150.
                    Point topLeft = new Point(workAreaTopLeft.X + workAreaWidth / 2 - graph.Width / 2, workAreaTopLeft.Y + ((workAreaHeight / 2 - graph.Height) / 2));
                    Point bottomRight = new Point(topLeft.X + graphBMS.Width, topLeft.Y + graphBMS.Height);
                    
                    ctx.DrawImage(graphBMS, new Rect(topLeft, bottomRight));
                    // The scaled copy is drawn; the caller's graph stays as it was.
                    if (graph != _uppergraph) graph.Dispose();
                }

                graph = _lowerGraph;
                if (graph != null)
                {
                    double maxGraphHeight = (this.workAreaBottomRight.Y - this.workAreaTopLeft.Y) / 2 - 10;
                    if (graph.Height > maxGraphHeight)
                    {

                        double factor = maxGraphHeight / graph.Height;
                        graph = new Bitmap(graph, new Size((int)(graph.Width * factor), (int)(graph.Height * factor)));
                    
                    
                    }

                    double maxGraphWidth = this.workAreaBottomRight.X - this.workAreaTopLeft.X;
                    if (graph.Width > maxGraphWidth)
                    {

                        double factor = maxGraphWidth / graph.Width;

                        Bitmap tempBitmap = graph;
                        graph = new Bitmap(tempBitmap, new Size((int)(tempBitmap.Width * factor), (int)(tempBitmap.Height * factor)));
                        if (tempBitmap != _lowerGraph) tempBitmap.Dispose();
                    }


                    BitmapSource graphBMS = DesignReport.GetBitmapSource(graph);

                    // Same centring, shifted down by half the work area, 418: the 680 by 408
                    // example starts at y 145 + 418 + 5 = 568.
                    Point topLeft = new Point(workAreaTopLeft.X + workAreaWidth / 2 - graph.Width / 2, workAreaTopLeft.Y + (workAreaHeight / 2) + ((workAreaHeight / 2 - graph.Height) / 2));
                    Point bottomRight = new Point(topLeft.X + graphBMS.Width, topLeft.Y + graphBMS.Height);

                    ctx.DrawImage(graphBMS, new Rect(topLeft, bottomRight));
                    if (graph != _lowerGraph) graph.Dispose();
                }

                ctx.Close();
                // Added after the frame, so the graphs draw on top of it.
                newPageView.Children.Add(drawingVisual);
                List<ContainerVisual> visuals = new List<ContainerVisual>();
                visuals.Add(newPageView);
                return visuals.ToArray();

            }
    }
}
