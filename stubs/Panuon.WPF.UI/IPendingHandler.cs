// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): handle of a pending (busy) box.
namespace Panuon.WPF.UI
{
    /// <summary>Handle of an open pending box; Close() takes it down.</summary>
    public interface IPendingHandler
    {
        void Close();
    }
}
