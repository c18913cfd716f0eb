/*
 * Lists the PDF files chosen for bulk printing, each with its print document and a check state.
 */
using System.Collections.ObjectModel;
using System.IO;
using GalaSoft.MvvmLight;

namespace PdfPrint;

//批量打印列表
public class XBulkPrintList : ObservableCollection<XBulkPrintListItem>
{
}

public class XBulkPrintListItem : ObservableObject
{
    private bool _isChecked;

    public string FullFileName { get; set; }

    public string FileName => Path.GetFileName(FullFileName);

    public XPrintDocument Document { get; set; }

    public bool IsChecked
    {
        get => _isChecked;
        // Set notifies bindings only when the value actually changes.
        set => Set(ref _isChecked, value);
    }
}
