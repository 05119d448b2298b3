/*
 * Holds one combo-box entry with display text, an arbitrary value and an index, all with change
 * notification; setting TextKey stores the key and immediately fills Text from the language
 * lookup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;

namespace LorviZa.Models
{
    public partial class ComboBoxDataItem : ObservableObject
    {
        [ObservableProperty]
        private string _text;

        [ObservableProperty]
        private object _value;

        [ObservableProperty]
        private int _valueIdx;

        private string _textKey;

        public string TextKey
        {
            get
            {
                return _textKey;
            }
            set
            {
                _textKey = value;
                SetTextByKey();
            }
        }

        /// <summary>
        /// A null or empty key leaves Text unchanged. The method can be called again later to
        /// re-read Text for the stored key.
        /// </summary>
        public void SetTextByKey()
        {
            if (string.IsNullOrEmpty(_textKey))
            {
                return;
            }

            Text = LanguageUtils.GetLanguageText(_textKey);
        }
    }
}
