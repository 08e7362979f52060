/*
 * Lays out a DataTable as a grid of cells 100 units wide inside the page frame. It repeats the
 * column header row on every page and splits the rows over as many pages as needed. GetVisuals
 * makes a fresh copy of the page for each output page through Clone, passes MakeVisual a row index
 * by reference and keeps going while MakeVisual reports rows left. MakeVisual draws the frame
 * through GetVisual, then draws the table under a rotation for landscape, the Push offsets and the
 * scale factors. Page numbers run on from the first page's number, one per output page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Globalization;
using System.Data;

namespace FilterPro.DesignReport
{
    public class TabularReportPage : DesignReportPage
    {
        DataTable _contentTable;

        public DataTable ContentTable
        {
            get { return _contentTable; }
            set { _contentTable = value; }
        }
        public enum TableOrientation
        { Potrait, Landscape };
        /// <summary>
        /// Defaults to Potrait, the first enum value; Landscape rotates the table by -90 degrees.
        /// </summary>
        public TableOrientation Orientation;
        /// <summary>
        /// Offsets of the page transform, applied after rotation and scaling; they place the table
        /// on the page, which landscape needs to bring the rotated table back into view.
        /// </summary>
        public double Push_X = 0.0D;
        public double Push_Y = 0.0D;
        public double ScaleFactor_X = 1.0D;
        public double ScaleFactor_Y = 1.0D;

        public TabularReportPage(string viewName)
        {
            this.ViewName = viewName;
        }
        
        // Tabular pages may return multiple Visuals since they 
        // may encompass multiple pages
        internal override Visual[] GetVisuals()
        {
            List<ContainerVisual> listOfVisuals = new List<ContainerVisual>();

            bool rowsRemain = false ;
            int contentTableRowIndex = 0;
            // The first output page keeps this page's number and each later one adds 1;
            // DesignReport advances its counter by the extra pages so the next report page
            // continues the count.
            int pageNumber = this.PageNumber;
            TabularReportPage trp;
            // The do-while yields at least one page even for a null or empty table.
            do
            {
                // A clone per pass gives each output page its own container and frame, while
                // contentTableRowIndex carries the first undrawn row into the next pass.
                trp = this.Clone();
                trp.PageNumber = pageNumber;
                rowsRemain = MakeVisual(ref trp, ref contentTableRowIndex);

                listOfVisuals.Add(trp.newPageView);
                pageNumber++;
            } while (rowsRemain);

            return listOfVisuals.ToArray();
        }

        private static double cos(double thetha)
        {
           return Math.Cos(thetha * Math.PI / 180);
        }

        private static double sin(double thetha)
        {
            return Math.Sin(thetha * Math.PI / 180);
        }


        /// <summary>
        /// Draws one page of the table from contentTableRowIndex and leaves the index at the first
        /// undrawn row, returning true while rows remain. A null table yields the frame alone and
        /// an empty one only the header row; both return false.
        /// </summary>
        private static bool MakeVisual(ref TabularReportPage trp, ref int contentTableRowIndex)
        {
            trp.newPageView.Children.Clear();
            trp.GetVisual();

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext ctx = drawingVisual.RenderOpen();

            double angle = 0.0D;
            Transform pageTrans = null;
            
            if (trp.Orientation == TableOrientation.Landscape)
            {
                angle = -90;
            }
            else
            {
                angle = 0;
            }
            
            // The matrix order is M11, M12, M21, M22, OffsetX, OffsetY; at -90 degrees a table
            // point (x, y) maps to (y + Push_X, Push_Y - x), so the first cell at (26,145) lands
            // at (145 + Push_X, Push_Y - 26). At 0 degrees only the Push offset applies.
            pageTrans = new MatrixTransform(cos(angle), sin(angle), -sin(angle), cos(angle), trp.Push_X, trp.Push_Y);
            ctx.PushTransform(pageTrans);

            Transform scaleTrans = null;
            
            // Pushed after the rotation, the scale acts on table coordinates first; landscape
            // swaps the factors, so ScaleFactor_X still stretches along the page width and
            // ScaleFactor_Y along its height.
            if (trp.Orientation == TableOrientation.Potrait)
            {
                scaleTrans = new ScaleTransform(trp.ScaleFactor_X, trp.ScaleFactor_Y);
            }
            else
            {
                scaleTrans = new ScaleTransform(trp.ScaleFactor_Y, trp.ScaleFactor_X);
            }

            ctx.PushTransform(scaleTrans);

            if (trp.ContentTable != null)
            {
                FormattedText headerText = new FormattedText("", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));

                // Coordinates are in table space from the work-area corner; columns are 100 wide
                // with 1 between them and do not wrap, so 7 columns take 706 of the 749-unit
                // width.
                double currentX = trp.workAreaTopLeft.X;
                double currentY = trp.workAreaTopLeft.Y;
                double headerHeight = 0.0D;
                double currentRowHeight = 0.0D;
                double columnWidth = 100.0D;
                double horizontalSpace = 1.0D;

                // The header row is as tall as the tallest column name wrapped to 100 units.
                foreach (DataColumn column in trp.ContentTable.Columns)
                {
                    headerText = new FormattedText(column.ColumnName + " ", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
                    headerText.MaxTextWidth = 100;

                    if (headerHeight < headerText.Height)
                    {
                        headerHeight = headerText.Height;
                    }
                }

                foreach (DataColumn column in trp.ContentTable.Columns)
                {
                    headerText = new FormattedText(column.ColumnName, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
                    headerText.MaxTextWidth = columnWidth;
                    // Header cells are filled grey, with no outline.
                    ctx.DrawRectangle(trp.brush, null, new Rect(currentX, currentY, columnWidth, headerHeight));
                    ctx.DrawText(headerText, new Point(currentX, currentY));
                    currentX = currentX + columnWidth + horizontalSpace;
                }
                currentY = currentY + headerHeight;
              
                currentX = trp.workAreaTopLeft.X;
                bool keepDrawing = true;
              
                // keepDrawing starts true, so each page draws at least one row while rows remain,
                // even a row taller than the work area.
                while (keepDrawing && contentTableRowIndex < trp.ContentTable.Rows.Count)
                {
                    currentRowHeight = 0;
                    // The row height is the tallest cell wrapped to 100 units at 14 points; the
                    // cells are then drawn at 11 points into that height.
                    for (int i = 0; i < trp.ContentTable.Columns.Count; i++)
                    {
                       string rowString = trp.ContentTable.Rows[contentTableRowIndex][i].ToString();
                        headerText = new FormattedText(rowString, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal), 14, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
                        headerText.MaxTextWidth = 100;

                        if (currentRowHeight < headerText.Height)
                        {
                            currentRowHeight = headerText.Height;
                        }
                    }

                    for (int i = 0; i < trp.ContentTable.Columns.Count; i++)
                    {
                        string rowString = trp.ContentTable.Rows[contentTableRowIndex][i].ToString();

                        headerText = new FormattedText(rowString, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Courier"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal), 11, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0)));
                        headerText.MaxTextWidth = 100;
                        ctx.DrawRectangle(null, trp.pen, new Rect(currentX, currentY, columnWidth, currentRowHeight));
                        ctx.DrawText(headerText, new Point(currentX, currentY));
                        currentX = currentX + columnWidth + horizontalSpace;
                    }
                    currentY = currentY + currentRowHeight;
                    currentX = trp.workAreaTopLeft.X ;
                    contentTableRowIndex++;
                    // The page ends once another row of the same height might not fit: after a
                    // 17-high row ending at 970 in portrait, 970 < 981 - 17 = 964 fails.
                    if (trp.Orientation == TableOrientation.Potrait)
                    {
                        if (currentY < trp.workAreaBottomRight.Y - currentRowHeight)
                        {
                            keepDrawing = true;
                        }
                        else
                        {
                            keepDrawing = false;
                        }
                    }
                    else
                    {
                        // After rotation the table's y runs along the page width, so landscape
                        // uses the work area's right edge, 775, as the limit.
                        if (currentY < trp.workAreaBottomRight.X - currentRowHeight)
                        {
                            keepDrawing = true;
                        }
                        else
                        {
                            keepDrawing = false;
                        }
                    }
                }

            }
            
            ctx.Close();
            trp.newPageView.Children.Add(drawingVisual);
            // True means MakeVisual must run again with the advanced index.
            if (trp.ContentTable == null || contentTableRowIndex >= trp.ContentTable.Rows.Count)
            { return false; }
            else
            { return true; }

        }
        /// <summary>
        /// Copies the texts, the table reference, the orientation and the scale and push values;
        /// the table is shared, the caller sets PageNumber and the row index travels separately.
        /// </summary>
        TabularReportPage Clone()
        {
            TabularReportPage trp = new TabularReportPage(this.ViewName);
            trp.HeaderContent = this.HeaderContent;
            trp.ReportTitle = this.ReportTitle;
            trp.FooterTitle = this.FooterTitle;
            trp.ContentTable = this.ContentTable;
            trp.Orientation = this.Orientation;
            trp.ScaleFactor_X = this.ScaleFactor_X;
            trp.ScaleFactor_Y = this.ScaleFactor_Y;
            trp.Push_X = this.Push_X;
            trp.Push_Y = this.Push_Y;
            return trp;
        }
    }
}
