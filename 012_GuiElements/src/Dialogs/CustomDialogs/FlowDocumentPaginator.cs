using System;
using System.Windows;
using System.Windows.Documents;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Paginates a flow document for printing and lets GetPageCallBack dress each page (header,
    /// margins); without a callback the flow document's own pages are printed.
    /// </summary>
    public class FlowDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;

        public FlowDocumentPaginator(FlowDocument document)
        {
            _paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
        }

        public Func<DocumentPaginator, int, DocumentPage> GetPageCallBack { get; set; }

        public override DocumentPage GetPage(int pageNumber)
        {
            return GetPageCallBack != null ? GetPageCallBack(_paginator, pageNumber) : _paginator.GetPage(pageNumber);
        }

        public override bool IsPageCountValid => _paginator.IsPageCountValid;

        public override int PageCount => _paginator.PageCount;

        public override Size PageSize
        {
            get => _paginator.PageSize;
            set => _paginator.PageSize = value;
        }

        public override IDocumentPaginatorSource Source => _paginator.Source;
    }
}
