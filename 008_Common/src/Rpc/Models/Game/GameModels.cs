/*
 * Newtonsoft models for game data change messages, mapping snake_case JSON names onto properties.
 * SyncGameDataChangedData carries a list of GameDataChangedInfo entries, each pairing a game id
 * with API names, and both types format themselves for logging.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common.Rpc.Models.Game
{
    public class GameDataChangedInfo
    {
        [JsonProperty("game_id")]
        public string GameId { get; set; } = null!;

        [JsonProperty("game_apis")]
        public List<string> GameApis { get; set; } = new();

        public override string ToString()
        {
            // JSON with an explicit null for game_apis replaces the empty default list, hence the
            // check.
            var apisString = GameApis == null ? "null" : string.Join(", ", GameApis);
            return $"GameDataChangedInfo: {{ GameId: {GameId}, GameApis: [{apisString}] }}";
        }
    }

    public class SyncGameDataChangedData
    {
        [JsonProperty("changes")]
        public List<GameDataChangedInfo> Changes { get; set; } = null!;

        public override string ToString()
        {
            if (Changes == null)
            {
                return "SyncGameDataChangedData: { Changes: null }";
            }
            // Join calls each entry's ToString, giving for example "[2 items] GameDataChangedInfo:
            // {...}, GameDataChangedInfo: {...}".
            return $"SyncGameDataChangedData: {{ Changes: [{Changes.Count} items] {string.Join(", ", Changes)} }}";
        }
    }
}
