// Stand-in for the COM release calls of System.Runtime.InteropServices.Marshal: there is no COM on Linux, the
// stand-in objects are plain .NET objects, so releasing one does nothing. Compiled into the library itself, so
// that this type wins over the framework's (CS0436) and no call site changes.
namespace System.Runtime.InteropServices
{
    internal static class Marshal
    {
        public static int ReleaseComObject(object o) => 0;
        public static int FinalReleaseComObject(object o) => 0;
    }
}
