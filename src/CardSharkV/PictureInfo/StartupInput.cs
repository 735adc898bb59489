/*
 * Mirrors the native GDI+ startup input record field by field, with sequential layout for interop,
 * and supplies a default that requests version 1 and keeps the background thread and external
 * codecs enabled.
 */
using System;
using System.Runtime.InteropServices;

namespace CardSharkV.PictureInfo
{
    /// <summary>
    /// Gdiplus startup input structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct StartupInput
    {
        public int GdiplusVersion; // Must be 1
        public IntPtr DebugEventCallback; // Ignored on free builds
        public bool SuppressBackgroundThread; // FALSE unless you're prepared to call
        // the hook/unhook functions properly
        public bool SuppressExternalCodecs; // FALSE unless you want GDI+ only to use
        // its internal image codecs.
        public static StartupInput GetDefaultStartupInput()
        {
            // DebugEventCallback keeps its zero default, so no debug hook is passed.
            StartupInput result = new StartupInput();
            result.GdiplusVersion = 1;
            result.SuppressBackgroundThread = false;
            result.SuppressExternalCodecs = false;

            return result;
        }
    }
}
