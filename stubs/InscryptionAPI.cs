// Stands in for the Inscryption API: run saves and card appearances.
using System;
using System.Collections.Generic;

namespace InscryptionAPI.Saves
{
    public static class ModdedSaveManager
    {
        public static ModdedSaveData RunState { get; } = new ModdedSaveData();
    }

    public class ModdedSaveData
    {
        private readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public int GetValueAsInt(string guid, string field) => values.GetValueOrDefault(guid + "." + field);

        public void SetValue(string guid, string field, object value) => values[guid + "." + field] = Convert.ToInt32(value);
    }
}

namespace InscryptionAPI.Card
{
    public static class CardAppearanceBehaviourManager
    {
        /// <summary>
        /// Only builds the record here; the API also registers the appearance for cards to use.
        /// </summary>
        public static FullCardAppearanceBehaviour Add(string guid, string name, Type behaviour) => new FullCardAppearanceBehaviour(name, behaviour);

        public record FullCardAppearanceBehaviour(string Name, Type AppearanceBehaviour);
    }
}
