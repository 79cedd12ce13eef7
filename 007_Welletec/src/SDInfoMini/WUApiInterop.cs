using System;
using System.Collections;
using System.Runtime.InteropServices;

// Windows Update Agent (wuapi.dll) COM interfaces, declared by hand: only the members SDInfo calls,
// with placeholder slots keeping each dual interface's vtable order.
namespace WUApiInterop
{
    [ComImport, Guid("816858A4-260D-4260-933A-2585F1ABC76B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUpdateSession
    {
        string ClientApplicationID { get; set; }
        bool ReadOnly { get; }
        object WebProxy { [return: MarshalAs(UnmanagedType.IDispatch)] get; [param: MarshalAs(UnmanagedType.IDispatch)] set; }
        IUpdateSearcher CreateUpdateSearcher();
    }

    [ComImport, Guid("816858A4-260D-4260-933A-2585F1ABC76B"), CoClass(typeof(UpdateSessionClass))]
    public interface UpdateSession : IUpdateSession
    {
    }

    [ComImport, Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE"), ClassInterface(ClassInterfaceType.None)]
    public class UpdateSessionClass
    {
    }

    [ComImport, Guid("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUpdateSearcher
    {
        bool CanAutomaticallyUpgradeService { get; set; }
        string ClientApplicationID { get; set; }
        bool IncludePotentiallySupersededUpdates { get; set; }
        int ServerSelection { get; set; }
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object BeginSearch(string criteria, [MarshalAs(UnmanagedType.IUnknown)] object onCompleted, object state);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object EndSearch([MarshalAs(UnmanagedType.IDispatch)] object searchJob);
        string EscapeString(string unescaped);
        IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Search(string criteria);
        bool Online { get; set; }
        int GetTotalHistoryCount();
    }

    [ComImport, Guid("A7F04F3C-A290-435B-AADF-A116C3357A5C"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUpdateHistoryEntryCollection : IEnumerable
    {
        [DispId(0)]
        IUpdateHistoryEntry this[int index] { get; }
        [DispId(-4)]
        new IEnumerator GetEnumerator();
        int Count { get; }
    }

    [ComImport, Guid("BE56A644-AF0E-4E0E-A311-C1D8E695CBFF"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUpdateHistoryEntry
    {
        int Operation { get; }
        int ResultCode { get; }
        int HResult { get; }
        DateTime Date { get; }
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object get_UpdateIdentity();
        string Title { get; }
    }
}
