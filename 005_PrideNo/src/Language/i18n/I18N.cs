namespace Language.i18n;

/// <summary>
/// The current language's UI texts. Their data is not in the repository: each text is a
/// placeholder made from its own name.
/// </summary>
public class I18N
{
    public static I18N Current { get; } = new();

    public string NetworkError => "I18N." + nameof(NetworkError);
}
