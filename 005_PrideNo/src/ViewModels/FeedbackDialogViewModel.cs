namespace PrideNo.ViewModels;

/// <summary>
/// State of the feedback dialog: whether what it shows has been sent as feedback. The XAML type
/// information reads and writes it through the two WasSentAsFeedback methods.
/// </summary>
public class FeedbackDialogViewModel
{
    private bool wasSentAsFeedback;

    public bool WasSentAsFeedback() => wasSentAsFeedback;

    public void WasSentAsFeedback(bool value) => wasSentAsFeedback = value;
}
