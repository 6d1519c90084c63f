/*
 * Holds one game's bind state in init-only properties; ToString prints every field, and a null
 * HelpUrl appears as empty text.
 */
namespace Common.Rpc.Models.Game;

public sealed class GameBindStatusItem
{
    public string GameId { get; init; } = string.Empty;

    public string GameName { get; init; } = string.Empty;

    public bool IsBound { get; init; }

    public string? HelpUrl { get; init; }

    public override string ToString()
        => $"GameId={GameId}, GameName={GameName}, IsBound={IsBound}, HelpUrl={HelpUrl}";
}
