/*
 * Dialog that adds or updates a key entry in a collection owned by the caller. Changes go straight
 * into that ObservableCollection, so anything bound to it sees them, and no result is returned.
 * The name, data, type and single-key flag are dependency properties with the window as its own
 * DataContext. Save checks the input, applies either the single-key rule or the unique-name rule,
 * asks before replacing anything, and closes the window.
 */
using System;
using Sylevex.Plugin.KeyToolPlugin.View;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// AddKeyView.xaml 的交互逻辑
    /// </summary>
    public partial class AddKeyView:Window
    {
        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for KeyName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty KeyNameProperty =
            DependencyProperty.Register("KeyName", typeof(string), typeof(AddKeyView), new PropertyMetadata());



        public bool IsSingleKey
        {
            get { return (bool)GetValue(IsSingleKeyProperty); }
            set { SetValue(IsSingleKeyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsSingleKey.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSingleKeyProperty =
            DependencyProperty.Register("IsSingleKey", typeof(bool), typeof(AddKeyView), new PropertyMetadata(false));



        public string KeyData
        {
            get { return (string)GetValue(KeyDataProperty); }
            set { SetValue(KeyDataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for KeyData.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty KeyDataProperty =
            DependencyProperty.Register("KeyData", typeof(string), typeof(AddKeyView), new PropertyMetadata());

        public KeyTypeEnum KeyType
        {
            get { return (KeyTypeEnum)GetValue(KeyTypeProperty); }
            set { SetValue(KeyTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for KeyType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty KeyTypeProperty =
            DependencyProperty.Register("KeyType", typeof(KeyTypeEnum), typeof(AddKeyView), new PropertyMetadata());

        private ObservableCollection<KeyInfo> m_keyInfos;

        /// <summary>
        /// The type list gets every KeyTypeEnum value in declaration order; the caller's collection
        /// is kept for Save to edit.
        /// </summary>
        public AddKeyView(ObservableCollection<KeyInfo> keyInfos)
        {
            InitializeComponent();
            DataContext = this;
            List<KeyTypeEnum> keyTypeEnums = new List<KeyTypeEnum>();
            foreach(var enumInfo in Enum.GetValues(typeof(KeyTypeEnum)))
            {
                keyTypeEnums.Add((KeyTypeEnum)enumInfo);
            }
            keytypeCombox.ItemsSource = keyTypeEnums;
            m_keyInfos = keyInfos;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs after construction, once the window handle exists, and preselects AES_256 in
            // the type list.
            keytypeCombox.SelectedValue = KeyTypeEnum.AES_256;
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace-only name or data shows a warning and leaves the window open
            // with nothing changed.
            if (string.IsNullOrWhiteSpace(KeyName) || string.IsNullOrWhiteSpace(KeyData))
            {
                MessageWindow.Show("MainWindow_Null_Warn", "MainWindow_Remind");
                return;
            }

            // Here the flag decides, not the name: an existing flagged entry is removed and the
            // new one appended only when the user answers Yes, so this dialog never adds a second
            // flagged entry.
            if (IsSingleKey)
            {
                var hasSingleKeyInfo = m_keyInfos.FirstOrDefault(p => p.IsSingleKey == true);
                if(hasSingleKeyInfo != null)
                {
                    var res = MessageWindow.Show("MainWindow_Has_SingleKey_Warn", "MainWindow_Remind", MessageWindowButton.YesNo);
                    if (MessageWindowResult.Yes == res)
                    {
                        m_keyInfos.Remove(hasSingleKeyInfo);
                        // KeyType is stored as the enum's integer value.
                        KeyInfo keyInfo = new KeyInfo()
                        {
                            KeyName = KeyName,
                            KeyData = KeyData,
                            IsSingleKey = true,
                            KeyType = (int)KeyType
                        };
                        m_keyInfos.Add(keyInfo);
                    }
                }
                else
                {
                    KeyInfo keyInfo = new KeyInfo()
                    {
                        KeyName = KeyName,
                        KeyData = KeyData,
                        IsSingleKey = true,
                        KeyType = (int)KeyType
                    };
                    m_keyInfos.Add(keyInfo);
                }
            }
            else
            {
                // Otherwise the name decides, compared exactly and case-sensitively. On Yes a
                // match is edited in place, and its IsSingleKey becomes false because this branch
                // runs only when the flag is unset. A new name is appended.
                var hasKeyInfo = m_keyInfos.FirstOrDefault(p => p.KeyName == KeyName);
                if (hasKeyInfo != null)
                {
                    var res = MessageWindow.Show("MainWindow_key_Exist_Warn", "MainWindow_Remind", MessageWindowButton.YesNo);
                    if (MessageWindowResult.Yes == res)
                    {
                        hasKeyInfo.KeyData = KeyData;
                        hasKeyInfo.IsSingleKey = IsSingleKey;
                        hasKeyInfo.KeyType = (int)KeyType;
                    }
                }
                else
                {
                    KeyInfo keyInfo = new KeyInfo()
                    {
                        KeyName = KeyName,
                        KeyData = KeyData,
                        IsSingleKey = IsSingleKey,
                        KeyType = (int)KeyType
                    };

                    m_keyInfos.Add(keyInfo);
                }
            }

            // Reached after every non-empty save, including a No answer, so declining a
            // replacement also closes the dialog with no change.
            Close();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
