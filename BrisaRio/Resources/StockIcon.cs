/*
 * Turns a Windows shell stock icon into a WPF BitmapSource. Each read of Bitmap asks
 * SHGetStockIconInfo for the small icon of Identifier. It converts the returned icon handle with
 * Imaging.CreateBitmapSourceFromHIcon and then destroys the handle. Every read therefore builds a
 * new bitmap and keeps no native handle afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace BrisaRio.Resources
{
    /// <summary>
    /// The Windows shell's stock icons (SHSTOCKICONID) that the program shows.
    /// </summary>
    public enum StockIconIdentifier : uint
    {
        SIID_SHIELD = 77
    }

    /// <summary>
    /// The image of a Windows shell stock icon, read with SHGetStockIconInfo.
    /// </summary>
    public class StockIcon
    {
        private const uint SHGSI_ICON = 0x000000100;
        private const uint SHGSI_SMALLICON = 0x000000001;

        /// <summary>
        /// Sequential Unicode layout matches the native structure, with szPath as an inline buffer
        /// of 260 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysImageIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetStockIconInfo(StockIconIdentifier siid, uint uFlags, ref SHSTOCKICONINFO psii);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public StockIconIdentifier Identifier { get; set; }

        public BitmapSource Bitmap
        {
            get
            {
                SHSTOCKICONINFO info = new SHSTOCKICONINFO();
                // The native call requires cbSize to hold the structure's size before it is made.
                info.cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));
                // A failing HRESULT throws here, before the try block, so DestroyIcon runs only
                // once a handle was returned.
                Marshal.ThrowExceptionForHR(SHGetStockIconInfo(Identifier, SHGSI_ICON | SHGSI_SMALLICON, ref info));
                try
                {
                    return Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DestroyIcon(info.hIcon);
                }
            }
        }
    }
}
