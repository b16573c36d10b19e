// Stand-in for I2 Localization (I2.Loc): English texts by term from the terms file Resources/I2Languages.json.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        /// <summary>The text of the term; the term itself, with a warning, when the file lacks it.</summary>
        public static string GetTranslation(string term)
        {
            if (terms == null)
            {
                var file = UnityEngine.Resources.Load("I2Languages") as UnityEngine.TextAsset;
                terms = file == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
            }
            if (term != null && terms.TryGetValue(term, out var text))
            {
                return text;
            }
            UnityEngine.Debug.LogWarning("[I2] no translation for term " + term);
            return term;
        }
    }

    /// <summary>Shows its term's text in the Text component beside it.</summary>
    public class Localize : UnityEngine.MonoBehaviour
    {
        public void SetTerm(string primary)
        {
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = LocalizationManager.GetTranslation(primary);
            }
        }
    }
}
