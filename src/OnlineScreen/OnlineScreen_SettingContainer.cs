/*
 * Holds the lobby's editable settings, each a key paired with a value, and the UI elements that
 * show and change them. SettingContainer<T> is the base for those elements. Its Initialize hides
 * the element's selector and keeps the setting it is given, which may be null. The switch variant
 * steps an int value across a row of labels and skips removed slots. The text variant copies a
 * text field into a string setting and can put a localized placeholder on that field. Screens that
 * read these settings reach them through the ISettingContainer members, so each container must be
 * initialized before its setting is read.
 */
using UnityEngine;
using Platform;
using System;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using GalbeLor.Tools.Localization;

namespace OnlineScreen
{
    /// <summary>
    /// Pairs a string key with a value of type T; the key is fixed at construction, while val is a
    /// public field that callers read and overwrite in place.
    /// </summary>
    public class Setting<T> : ISetting
    {
        public T val;

        string _key;
        public Setting(string aKey, T aVal)
        {
            _key = aKey;
            val = aVal;
        }

        public string Key
        {
            get
            {
                return _key;
            }
        }
    }
    /// <summary>
    /// Base for a UI element that owns one Setting&lt;T&gt; and a selector sprite that is shown
    /// while the element is highlighted.
    /// </summary>
    public abstract class SettingContainer<T> : MonoBehaviour, ISettingContainer
    {
        /// <summary>
        /// だれかが、この値を探してもいいんじゃない
        /// </summary>
        public string m_key;
        protected Setting<T> setting;
        
        /// <summary>
        /// Starts at -1 and is changed only through Idx.
        /// </summary>
        public int m_idx = -1;
        public tk2dBaseSprite m_selector;

        #region ISettingContainer implementation

        /// <summary>
        /// Exposes the component itself, so callers holding only the interface can keep it in lists
        /// of MonoBehaviours and compare it with other options.
        /// </summary>
        public MonoBehaviour MonoBehaviour { get { return this; } }

        public int Idx
        {
            get { return m_idx; }
            set { m_idx = value; }
        }

        public string Key
        {
            get { return m_key; }
        }

        public tk2dBaseSprite Selector
        {
            get { return m_selector; }
        }

        public  ISetting ISetting
        {
            get { return setting; }
        }

        /// <summary>
        /// Toggles the selector's GameObject, so m_selector must be assigned for either accessor to
        /// work.
        /// </summary>
        public virtual bool SelectorActive
        {
            get
            {
                return m_selector.gameObject.activeSelf;
            }

            set
            {
                m_selector.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Virtual dispatch sends this call to the most derived Initialize(Setting&lt;T&gt;), so a
        /// subclass that builds a default setting on null also does so here.
        /// </summary>
        public virtual void Initialize()
        {
            Initialize(null);
        }

        public virtual void Initialize(Setting<T> aSetting)
        {
            SelectorActive = false;
            setting = aSetting;
        }

        public virtual void Refresh()
        {
            
        }

        #endregion
    }

    public class SettingSwitchContainer : SettingContainer<int>
    {
        [SerializeField] tk2dTextMesh[] m_settingLabelArray;
        [SerializeField] bool skipEmptyValue = true;

        /// <summary>
        /// A null first label slot makes value 0 unavailable, so the range starts at 1; labels
        /// [null, A, B] give a range of 1 to 2.
        /// </summary>
        private int IntValueMin
        {
            get { return m_settingLabelArray[0] == null ? 1 : 0; }
        }

        private int IntValueMax { get { return m_settingLabelArray.Length - 1; } }

        /// <summary>
        /// Nulling a slot removes that value: Refresh skips it and the left and right steps pass
        /// over it. Removing slot 0 raises IntValueMin, which only changes the default value if it
        /// is done before Initialize.
        /// </summary>
        public void RemoveSettingIdx(int aIdx)
        {
            m_settingLabelArray[aIdx] = null;
        }

        public override void Initialize(Setting<int> aSetting)
        {
            base.Initialize(aSetting);

            // With no incoming setting, a new one keyed by m_key starts at IntValueMin, so it is 0
            // or, when slot 0 is null, 1.
            if (setting == null)
            {
                int idx = IntValueMin;
                setting = new Setting<int>(m_key, IntValueMin);
            }
            Refresh();
        }

        //ISetting
        public override void Refresh()
        {
            for (int i = 0; i < m_settingLabelArray.Length; i++)
            {
                if (m_settingLabelArray[i] == null) continue;

                // Only the label whose index equals setting.val is shown; every other non-null
                // label is hidden.
                m_settingLabelArray[i].gameObject.SetActive(i == setting.val);
            }
        }

        public void OnLeftPressed()
        {
            AudioPlayerMenus.Instance.PlayButtonSfx();

            // Steps one value down through MathUtil.Repeat, bounded by IntValueMin and
            // IntValueMax, and steps again while the reached slot is null, so removed values are
            // passed over.
            do
            {
                setting.val = MathUtil.Repeat(setting.val - 1, IntValueMin, IntValueMax);
            } while (m_settingLabelArray[setting.val] == null);

            Refresh();
        }

        public void OnRightPressed()
        {
            AudioPlayerMenus.Instance.PlayButtonSfx();

            // Same stepping as OnLeftPressed, but upward.
            do
            {
                setting.val = MathUtil.Repeat(setting.val + 1, IntValueMin, IntValueMax);
            }
            while (m_settingLabelArray[setting.val] == null);

            Refresh();
        }
    }


    public class SettingTextContainer : SettingContainer<string>
    {
        public enum DefaultText
        { 
            None,
            Name,
            Password,
        }
        public DefaultText m_defaultText = DefaultText.None;

        [SerializeField] UnityEngine.Transform anyTextTransform;
        [SerializeField] UnityEngine.Transform noTextTransform;
        
        TextInputController m_textInputController;

        /// <summary>
        /// Reads from the controller that Initialize looks up among the children, so it can be used
        /// only after Initialize.
        /// </summary>
        public bool IsFocus { get { return m_textInputController.IsFocus; } }

        public override void Initialize(Setting<string> aSetting)
        {
            base.Initialize(aSetting);

            if (setting == null)
            {
                setting = new Setting<string>(m_key, string.Empty);
            }

            m_textInputController = GetComponentInChildren<TextInputController>();

            // Indexed by the enum's integer value, so the entries must stay in the same order as
            // DefaultText: None, Name, Password.
            LocalizedTextID?[] defaultTextSource = new LocalizedTextID?[]
            { 
                null, // None
                LocalizedTextID.IDS_ONLINE_LOBBY_ROOM_NAME, // Name
                LocalizedTextID.IDS_ONLINE_LOBBY_PASSWORD   // Password
            };

            LocalizedTextID? id = defaultTextSource[(int)m_defaultText];

            // None leaves the input's placeholder as it is; Name and Password replace both the
            // stored placeholder text and the label that shows it with the localized string.
            if (id != null)
            {
                m_textInputController.textInput.emptyDisplayText = LocalizationTool.GetText((LocalizedTextID)id);
                m_textInputController.textInput.emptyDisplayLabel.text = m_textInputController.textInput.emptyDisplayText;
            }

            Refresh();
        }

        public override void Refresh()
        {
            // Pushes the stored value into the input field, the reverse of what OnTextChange does.
            m_textInputController.textInput.Text = setting.val;
        }

        public void SetFocus(bool aFocus)
        {
            // Passes the requested focus state on to the text input.
            m_textInputController.SetFocus(aFocus);
        }

        /// <summary>
        /// Copies the field's text into the setting, uppercased with the invariant culture and
        /// trimmed, so "  ab " is stored as "AB" while the field keeps what was typed. The optional
        /// noTextTransform shows only when the stored value is empty and anyTextTransform only when
        /// it isn't; a null Text changes nothing.
        /// </summary>
        void OnTextChange()
        {
            if (m_textInputController.textInput.Text != null)
            {
                setting.val = m_textInputController.textInput.Text.ToUpperInvariant().Trim();
                bool haveText = !string.IsNullOrEmpty(setting.val);

                if (noTextTransform != null)
                {
                    noTextTransform.gameObject.SetActive(!haveText);
                }

                if (anyTextTransform != null)
                {
                    anyTextTransform.gameObject.SetActive(haveText);
                }
            }
        }
    }
}
