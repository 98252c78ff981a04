/*
 * Wraps a FlowDocument's own paginator and returns each page with a one-line footer showing a
 * confidentiality label, the current date and "Page n/total". Page count, size and source pass
 * straight through to the wrapped paginator, so setting PageSize here changes the layout of the
 * underlying document.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace RalmeNo.Summary.ViewModel
{
    public class SavetopdfPaginator : DocumentPaginator
    {
        /// <summary>
        /// Distance, in device-independent units, from the bottom edge of the page to the top of
        /// the footer text.
        /// </summary>
        private const Int32 FOOTER_HEIGHT = 35;
        private readonly DocumentPaginator mFlowDocumentpaginator;

        public SavetopdfPaginator(FlowDocument document)
        {
            mFlowDocumentpaginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
        }

        public override DocumentPage GetPage(int pageNumber)
        {

            DocumentPage page = mFlowDocumentpaginator.GetPage(pageNumber);
            // The footer shows the total, so the whole document is paginated before it is read.
            if (!mFlowDocumentpaginator.IsPageCountValid)
            {
                mFlowDocumentpaginator.ComputePageCount();
            }
            ContainerVisual page_with_footer = new ContainerVisual();
            page_with_footer.Children.Add(page.Visual);

            //Create Footer
            DrawingVisual footer = new DrawingVisual();
            using (DrawingContext drawingContext = footer.RenderOpen())
            {

                var footerTypeface = new Typeface("Trebuchet MS");
                
                var footerText =
                    string.Format( "Confidential                                          Date: {0}                                                  Page {1}/{2}",DateTime.Now.ToShortDateString(),
                        pageNumber + 1, PageCount);
                var footerFormattedText = new FormattedText(footerText, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, footerTypeface, 14, Brushes.Black);
                // The footer is drawn at x = 50 and 35 units above the page bottom, on top of the
                // page visual added first; on a 1056-unit-high page it starts at y = 1021.
                drawingContext.DrawText(footerFormattedText, new Point(50, PageSize.Height - FOOTER_HEIGHT));
            }

            page_with_footer.Children.Add(footer);

            return new DocumentPage(page_with_footer);
        }

        public override bool IsPageCountValid
        {
            get { return mFlowDocumentpaginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return mFlowDocumentpaginator.PageCount; }
        }

        public override Size PageSize
        {
            get { return mFlowDocumentpaginator.PageSize; }
            set { mFlowDocumentpaginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return mFlowDocumentpaginator.Source; }
        }
    }
}
