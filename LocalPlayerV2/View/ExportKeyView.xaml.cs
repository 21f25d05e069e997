/*
 * Imports a key from a file into a key list that the caller owns, in a dialog window.
 * Button_Click_2 lets the user pick a file and loads its text into KeyData. Button_Click then
 * checks the name and the text, splits the text on '#' and decrypts only the first piece. It
 * parses that piece as JSON into a KeyModel and appends a KeyInfo to the shared collection, so the
 * caller sees the change at once. A key with a blank ID counts as a single key, and it can replace
 * an existing single key only after the user confirms.
 */
using Newtonsoft.Json;
using Sylevex.Frame.Interface;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// ExportKeyView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportKeyView : Window
    {
        /// <summary>
        /// These are registered as dependency properties and the window is its own DataContext, so
        /// the XAML fields bind straight to KeyName, KeyFilePath and KeyData.
        /// </summary>
        public static readonly DependencyProperty KeyNameProperty = DependencyProperty.Register("KeyName", typeof(string), typeof(ExportKeyView), new PropertyMetadata());
        public static readonly DependencyProperty KeyFilePathProperty = DependencyProperty.Register("KeyFilePath", typeof(string), typeof(ExportKeyView), new PropertyMetadata());
        public static readonly DependencyProperty KeyDataProperty = DependencyProperty.Register("KeyData", typeof(string), typeof(ExportKeyView), new PropertyMetadata());

        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }
        public string KeyFilePath
        {
            get { return (string)GetValue(KeyFilePathProperty); }
            set { SetValue(KeyFilePathProperty, value); }
        }
        public string KeyData
        {
            get { return (string)GetValue(KeyDataProperty); }
            set { SetValue(KeyDataProperty, value); }
        }

        /// <summary>
        /// This is the caller's collection reference, not a copy; every Add and Remove below
        /// changes the caller's list.
        /// </summary>
        ObservableCollection<KeyInfo> m_keyInfos;
        public ExportKeyView(ObservableCollection<KeyInfo> keyInfos)
        {
            InitializeComponent();
            this.DataContext = this;
            m_keyInfos = keyInfos;
        }
        /// <summary>
        /// 导入Key文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both the name and the key text must be non-blank; the file path itself is never
            // checked.
            if (string.IsNullOrWhiteSpace(KeyName) || string.IsNullOrWhiteSpace(KeyData))
            {
                MessageWindow.Show("MainWindow_Null_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                return;
            }

            //检查名称
            var key = m_keyInfos.FirstOrDefault(p => p.KeyName == KeyName);
            // The name check uses ordinal, case-sensitive equality, so "Cam1" and "cam1" can both
            // exist.
            if (key != null)
            {
                MessageWindow.Show("MainWindow_key_Exist_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                return;
            }

            try
            {
                // Empty pieces are dropped and only keys[0] is used. For example, "abc##def" gives
                // ["abc","def"] and only "abc" is decrypted. Text made only of '#' yields no
                // pieces, so nothing is added but the window still closes.
                var keys = KeyData.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);

                if (keys.Length != 0)
                {
                    var language = "<AES256_KEY_PLACEHOLDER>";
                    // A failed decryption or bad JSON throws into the catch below. So does JSON
                    // "null", because keyModel.KeyIndex then dereferences null.
                    var keyModel = JsonConvert.DeserializeObject<KeyModel>(EncyptHelper.DecryptAES256(keys[0], language));
                    // A null or whitespace ID marks a single key, and that blank ID is copied into
                    // KeyId unchanged.
                    if (string.IsNullOrWhiteSpace(keyModel.KeyIndex))
                    {
                        #region 若key为空，说明为单路key
                        // Only the first entry flagged IsSingleKey is found and replaced.
                        var spKey = m_keyInfos.FirstOrDefault(p => p.IsSingleKey);//单路key
                        if (spKey != null)//如果有单路key，提示
                        {
                            var dr = MessageWindow.Show("MainWindow_Has_SingleKey_Warn", "MainWindow_Remind", MessageWindowButton.YesNo, MessageWindowIcon.Warning);
                            // If the user answers No, nothing is added, yet execution reaches
                            // Close(), so the dialog closes without importing.
                            if (MessageWindowResult.Yes == dr)
                            {
                                // The old entry is removed first, so the new single key is
                                // appended at the end of the list.
                                m_keyInfos.Remove(spKey);

                                KeyInfo keyInfo = new KeyInfo();
                                keyInfo.KeyName = KeyName??"";
                                keyInfo.KeyData = keyModel.KeyData;
                                keyInfo.KeyId = keyModel.KeyIndex;
                                keyInfo.KeyType = keyModel.Type;
                                keyInfo.IsSingleKey = true;

                                m_keyInfos.Add(keyInfo);

                            }
                        }
                        else//没有单路key直接增加
                        {
                            KeyInfo keyInfo = new KeyInfo();
                            keyInfo.KeyName = KeyName ?? "";
                            keyInfo.KeyData = keyModel.KeyData;
                            keyInfo.KeyId = keyModel.KeyIndex;
                            keyInfo.KeyType = keyModel.Type;
                            keyInfo.IsSingleKey = true;

                            m_keyInfos.Add(keyInfo);
                        }
                        #endregion
                    }
                    else
                    {
                        // A key with an ID keeps IsSingleKey at its default of false.
                        KeyInfo keyInfo = new KeyInfo();
                        keyInfo.KeyName = KeyName ?? "";
                        keyInfo.KeyData = keyModel.KeyData;
                        keyInfo.KeyId = keyModel.KeyIndex;
                        keyInfo.KeyType = keyModel.Type;

                        m_keyInfos.Add(keyInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageWindow.Show("MainWindow_Key_Error", "MainWindow_Error", MessageWindowButton.OK, MessageWindowIcon.Error);
                LogHelper.ErrorLog(ex);
                // Returning here keeps the window open after the error is shown and logged, so the
                // user can retry.
                return;
            }
            Close();
        }

        /// <summary>
        /// Closes the window without touching the collection.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 选择Key文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // The dialog offers *.lic files first, with an "All" fallback.
            dlg.Filter = "Key file(*.lic)|*.lic|All|*.*";
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                string fileName = dlg.FileName;
                // Any exception while reading is swallowed, so KeyData keeps its previous value.
                // KeyFilePath is set before the read, so it shows the new path even if the read
                // fails.
                try
                {
                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        KeyFilePath = fileName;
                        using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            // ASCII decoding turns every byte above 0x7F into '?'.
                            using (var reader = new System.IO.StreamReader(fs, System.Text.Encoding.ASCII))
                            {
                                KeyData = reader.ReadToEnd();
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }



        /// <summary>
        /// Like Button_Click_1, this only closes the window.
        /// </summary>
        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
