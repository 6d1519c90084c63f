using System.Runtime.InteropServices;

namespace Shell32;

/// <summary>
/// The part of the "Microsoft Shell Controls And Automation" COM object (Shell.Application) that
/// WindowHelper calls, reached through IDispatch.
/// </summary>
[ComImport]
[Guid("286E6F1B-7113-4355-9562-96B7E9D64C54")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface Shell
{
    [DispId(0x60040001)]
    void ToggleDesktop();
}
