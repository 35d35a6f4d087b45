// The "GameDataContainer" Resources prefab: its serialised stat arrays, as the asset holds them, read
// from the game's data file src/Resources/GameData.json (one JSON property per field).
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Prefabs
    {
        // The registered container, for the builders that lay out one object per item or level.
        public static GameDataContainer Data => Engine.Prefab("GameDataContainer").GetComponent<GameDataContainer>();

        static GameObject GameDataContainer()
        {
            var data = Build.Go("GameDataContainer", null).AddComponent<GameDataContainer>();
            var options = new JsonSerializerOptions { IncludeFields = true };
            using JsonDocument json = JsonDocument.Parse(Resources.Load<TextAsset>("GameData").text);
            foreach (JsonProperty p in json.RootElement.EnumerateObject())
            {
                FieldInfo f = typeof(GameDataContainer).GetField(p.Name);
                f.SetValue(data, p.Value.Deserialize(f.FieldType, options));
            }
            return data.gameObject;
        }
    }
}
