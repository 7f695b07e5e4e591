// Stand-in for the IAppServer interface of Midas's COM type library (midas.dll), which can't be had
// here. A Delphi COM client asks this object for it; it is compiled into KNmParpmBD as an embedded
// interop type would be, with the members that KNmParpm implements.
using System.Runtime.InteropServices;

namespace Midas
{
    [ComImport, Guid("1AEFCC20-7A24-11D2-98B0-C69BEB4B5B6D"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
