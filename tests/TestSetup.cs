using System.Runtime.CompilerServices;
using System.Text;

static class TestSetup
{
    /// <summary>Encoding 1252 (MelvaVan, SelreroDevice) needs the code pages provider on .NET.</summary>
    [ModuleInitializer]
    internal static void Init() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
}
