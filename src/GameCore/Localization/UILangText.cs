/*
 * Shows the localized string for key in the attached Text. The text is set once on Awake and again
 * whenever Localizer raises OnChangedLanguage. The handler is removed on destroy, so the static
 * event keeps no reference to a destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Localization
{
    [RequireComponent(typeof(Text))]
    public class UILangText : MonoBehaviour
    {
        [SerializeField]
        private string key = null;
        private Text text = null;

        private void Awake()
        {
            if (text == null)
                text = GetComponent<Text>();

            SetLocalizedText(Localizer.instance.Language);
        }

        void Start()
        {
            Localizer.OnChangedLanguage += SetLocalizedText;
        }

        void OnDestroy()
        {
            Localizer.OnChangedLanguage -= SetLocalizedText;
        }

        private void SetLocalizedText(LangCode code)
        {
            // The language code argument is not passed on; the text comes from the Localizer
            // instance's current state.
            if (!string.IsNullOrEmpty(key))
                text.text = Localizer.instance.GetText(key);
            else
                Debug.LogWarning("Key in the UILangText component on " + gameObject.name + " is null or empty");
        }
    }
}
