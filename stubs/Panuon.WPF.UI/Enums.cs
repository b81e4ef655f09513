// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): the enums zalbeNia names.
namespace Panuon.WPF.UI
{
    /// <summary>Which button of a modal dialog answers Enter.</summary>
    public enum DefaultButton
    {
        None,
        YesOK,
        No,
        Cancel,
    }

    /// <summary>State a FormGroup shows its message in.</summary>
    public enum ValidateResult
    {
        Default,
        Error,
    }

    /// <summary>Icon of a message box.</summary>
    public enum MessageBoxIcon
    {
        None,
        Info,
        Warning,
        Error,
        Question,
    }
}
