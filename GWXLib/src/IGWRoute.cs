/*
 * Declares a COM route interface bound by its GUID. A caller clears points, adds typed and named
 * points by latitude and longitude, calculates the route, and then reads the results back as raw
 * COM objects.
 */
using System;
using System.Runtime.InteropServices;

namespace GWXLib
{
    [ComImport]
    [Guid("EB64D84A-4BC9-463D-B8FF-69E2220A3B06")]
    [TypeLibType((short)0x1040)]
    public interface IGWRoute
    {
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPointName([In] double Lat, [In] double Lon);
        [DispId(14)]
        void DeletePoints();
        [DispId(15)]
        void AddPoint([In] double Lat, [In] double Lon, [In] GWX_RoutePointType PointType, [In, MarshalAs(UnmanagedType.BStr)] string Name, [In] int Index);
        [DispId(16)]
        int CalculateRoute();
        /// <summary>
        /// The result comes back as a bare IUnknown, so the caller must cast it to the interface it
        /// expects before using it.
        /// </summary>
        [DispId(17)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetRoute();
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetVariants();
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetVariantsTable();
    }
}
