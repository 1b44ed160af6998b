// Stand-in for Lean Localization (Lean.Localization), a small working replacement: phrases come
// from the text asset Localization/English, one "Name = Text" a line; an unknown name gives null;
// every LeanLocalizedBehaviour gets UpdateTranslation when it is enabled, once the phrases are
// loaded; LeanLocalizedText shows the text of its PhraseName.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
    public class LeanTranslation
    {
        public string Name;
        public string Data;
    }

    public static class LeanLocalization
    {
        static Dictionary<string, string> phrases;

        static Dictionary<string, string> Phrases()
        {
            if (phrases != null) return phrases;
            phrases = new Dictionary<string, string>();
            var asset = Resources.Load<TextAsset>("Localization/English");
            if (asset != null)
                foreach (var line in asset.text.Split('\n'))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) phrases[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r').TrimStart(' ').Replace("\\n", "\n");
                }
            return phrases;
        }

        public static string GetTranslationText(string name) => Phrases().TryGetValue(name, out var t) ? t : null;
        public static LeanTranslation GetTranslation(string name) =>
            Phrases().TryGetValue(name, out var t) ? new LeanTranslation { Name = name, Data = t } : null;
    }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        [SerializeField] string phraseName;
        public string PhraseName { get => phraseName; set { phraseName = value; UpdateLocalization(); } }

        protected virtual void OnEnable() => UpdateLocalization();

        public void UpdateLocalization() => UpdateTranslation(phraseName == null ? null : LeanLocalization.GetTranslation(phraseName));

        public abstract void UpdateTranslation(LeanTranslation translation);
    }

    public class LeanLocalizedText : LeanLocalizedBehaviour
    {
        public override void UpdateTranslation(LeanTranslation translation)
        {
            var text = GetComponent<Text>();
            if (text != null && translation != null) text.text = translation.Data;
        }
    }
}
