// Stand-in for the ADOX Catalog COM class (Microsoft ADO Ext.), which has no Linux build. Only
// Create is declared; the native library ole32.c beside this file hands out the object and makes
// the empty database file named by the connection string's Data Source.
using System.Runtime.InteropServices;

namespace ADOX
{
    [ComImport]
    [Guid("00000603-0000-0010-8000-00AA006D2EA4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Catalog
    {
        void Create([MarshalAs(UnmanagedType.BStr)] string ConnectString);
    }
}
