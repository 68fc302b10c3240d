// Stand-in for the I2 Localization plugin's Localize component: shows its term's translation in
// the Text or TextMeshPro text of its GameObject, and again each time the language changes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    /// <summary>
    /// A term the table lacks leaves the text as it was.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        [SerializeField] private string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        private void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        private void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        private void OnLocalize()
        {
            string translation = LocalizationManager.GetTermTranslation(mTerm);
            if (translation == null)
                return;

            TMP_Text tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = translation;
                return;
            }

            Text text = GetComponent<Text>();
            if (text != null)
                text.text = translation;
        }
    }
}
