/*
 * Declares a COM table interface bound by its GUID that works through a cursor. The Move methods
 * position the cursor, and getValue, getText and setValue take no row argument, so they act on the
 * current row. Columns are found by index or by name through IndexOf, and colName, colType and
 * colDescription describe them.
 */
using System;
using System.Runtime.InteropServices;

namespace GWXLib
{
    [ComImport]
    [Guid("911F84E5-1A4A-11D3-B3C9-004033280B14")]
    [TypeLibType(0x1040)]
    public interface IGWTable
    {
        [DispId(1)]
        int addNew();
        [DispId(2)]
        int colCount();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(3)]
        string colName([In] int ColIndex);
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string colType([In] int ColIndex);
        [DispId(5)]
        int getIndex();
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object getValue([In] int ColIndex);
        [DispId(7)]
        int MoveFirst();
        [DispId(8)]
        int moveLast();
        [DispId(9)]
        int MoveNext();
        [DispId(10)]
        int move([In, MarshalAs(UnmanagedType.Struct)] object first, [In, MarshalAs(UnmanagedType.Struct)] object second, [In, MarshalAs(UnmanagedType.Struct)] object third);
        /// <summary>
        /// The value comes first and the column second, while the other cell methods take the
        /// column index alone.
        /// </summary>
        [DispId(11)]
        int setValue([In, MarshalAs(UnmanagedType.Struct)] object value, [In] int ColIndex);
        [DispId(12)]
        void sort([In] int ColIndex, [In] int Asc, [In] int Dist);
        [DispId(13)]
        int rowCount();
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object getTable([In] int ColIndex);
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getText([In] int ColIndex);
        [DispId(16)]
        void remove();
        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string colDescription([In] int ColIndex);
        [DispId(18)]
        int addColumn([In, MarshalAs(UnmanagedType.BStr)] string colType, [In, MarshalAs(UnmanagedType.BStr)] string colName, [In, MarshalAs(UnmanagedType.BStr)] string colDescription);
        [DispId(19)]
        int IndexOf([In, MarshalAs(UnmanagedType.BStr)] string colName);
    }
}
