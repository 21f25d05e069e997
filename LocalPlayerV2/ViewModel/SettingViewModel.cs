/*
 * Backs a settings dialog by copying the capture and clip folders, language, map mode, map type,
 * temperature unit and key list from an ApplicationContext, plus two per-language map type values
 * from setting.ini, into fields of its own. The OK command writes these back, stores the map type
 * in the ini entry for the current language, reloads the language, refreshes the map, curve and
 * alarm views, and saves the context. Key entries are copied both when loading and when saving, so
 * the add and delete commands change only this view model's list until OK runs. The two Excel
 * commands export every language's key/text pairs to a sheet named "LocalPlayer" and read such a
 * sheet back into a DataTable for LanguageManager.UpdateLanguage.
 */
using LocalPlayerV2.View;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Sylevex.Frame.Interface;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WinDrawing = System.Drawing;
using WinForms = System.Windows.Forms;

namespace LocalPlayerV2.ViewModel
{
    public class SettingViewModel : ViewModelBase
    {
        private string _capturePath;

        private string clipPath;

        private string _language;

        /// <summary>
        /// Map type read from setting.ini key "mapType_cn"; used to pick the map type when the
        /// language does not contain "en-us".
        /// </summary>
        private int mapcn;

        /// <summary>
        /// Map type read from setting.ini key "mapType_en"; used to pick the map type when the
        /// language contains "en-us".
        /// </summary>
        private int mapen;
        public ICommand OkHandle { get; set; }
        public ICommand AddkeyHandle { get; set; }
        public ICommand DeleteKeyHandle { get; set; }
        public ICommand ImportCapturePathHandle { get; set; }
        public ICommand SelectClipPathCommand { get; set; }
        public ICommand SaveEndHanle { get; set; }
        public ICommand LanauageToExcel { get; set; }
        public ICommand ExcelGoLanauage { get; set; }

        public string CapturePath
        {
            get { return _capturePath; }
            set
            {
                SetValue(ref _capturePath, value);
            }
        }

        public string ClipPath
        {
            get { return clipPath; }
            set
            {
                SetValue(ref clipPath, value);
            }
        }

        public string Language
        {
            get { return _language; }
            set
            {
                SetValue(ref _language, value);
            }
        }

        public int Mapcn
        {
            get { return mapcn; }
            set
            {
                SetValue(ref mapcn, value);
            }
        }

        public int Mapen
        {
            get { return mapen; }
            set
            {
                SetValue(ref mapen, value);
            }
        }

        private IEnumerable<string> _languageLst;
        public IEnumerable<string> LanguageList
        {
            get { return _languageLst; }
            set
            {
                SetValue(ref _languageLst, value);
            }
        }

        private KeyValuePair<string, int> _mapModel;
        public KeyValuePair<string, int> MapModel
        {
            get { return _mapModel; }
            set
            {
                SetValue(ref _mapModel, value);
            }
        }

        /// <summary>
        /// Holds a single entry with value 0, so the constructor always ends up selecting it,
        /// whatever MapModel the context stores.
        /// </summary>
        private List<KeyValuePair<string, int>> _mapModelList = new List<KeyValuePair<string, int>>{
            new KeyValuePair<string, int>("SettingView_MapModeOnline", 0),
        };

        public List<KeyValuePair<string, int>> MapModelList
        {
            get { return _mapModelList; }
            set { SetValue(ref _mapModelList, value); }
        }


        private KeyValuePair<string, int> _temperatureMode;
        public KeyValuePair<string, int> TemperatureMode
        {
            get { return _temperatureMode; }
            set
            {
                SetValue(ref _temperatureMode, value);
            }
        }


        /// <summary>
        /// Value 0 is °C and value 1 is °F; the selected entry's Value is what SaveData stores as
        /// TemperatureMode.
        /// </summary>
        private List<KeyValuePair<string, int>> _temperatureModeList = new List<KeyValuePair<string, int>>{
           new KeyValuePair<string,int>("°C",0),
           new KeyValuePair<string,int>("°F",1),
        };

        public List<KeyValuePair<string, int>> TemperatureModeList
        {
            get { return _temperatureModeList; }
            set { SetValue(ref _temperatureModeList, value); }
        }


        private KeyInfo _selectedKey;
        public KeyInfo SelectedKey
        {
            get { return _selectedKey; }
            set
            {
                SetValue(ref _selectedKey, value);
            }
        }

        private ObservableCollection<KeyInfo> _keyList;
        public ObservableCollection<KeyInfo> KeyList
        {
            get { return _keyList; }
            set { SetValue(ref _keyList, value); }
        }

        private KeyValuePair<string, int> _mapType;
        public KeyValuePair<string, int> MapType
        {
            get { return _mapType; }
            set { SetValue(ref _mapType, value); }
        }

        /// <summary>
        /// Entries carry values 0, 1 and 2; the constructor may drop the value-0 entry for English,
        /// so an entry's position in the list is not its value.
        /// </summary>
        private List<KeyValuePair<string, int>> _mapTypeList = new List<KeyValuePair<string, int>> {
            new KeyValuePair<string,int>("SettingView_MapTypeGaode",0),
            new KeyValuePair<string,int>("SettingView_MapTypeGoogle",1),
            new KeyValuePair<string,int>("SettingView_MapTypeOpenStreeMap",2)
        };

        public List<KeyValuePair<string, int>> MapTypeList
        {
            get { return _mapTypeList; }
            set { SetValue(ref _mapTypeList, value); }
        }


        private ApplicationContext m_aplicationContext;

        /// <summary>
        /// Kept from construction so SaveData writes the map type back to the same setting.ini it
        /// was read from.
        /// </summary>
        private IniAccess iniAccess;


        public SettingViewModel(ApplicationContext aplicationContext)
        {
            // Must run before the map-type loop below, which compares entries against mapcn and
            // mapen; it does not use the context, so running it before the context is stored is
            // fine.
            getMapSetting();

            m_aplicationContext = aplicationContext;
            // Fields are assigned directly rather than through the properties, so the constructor
            // sets initial values without going through SetValue.
            _capturePath = aplicationContext.CommonSettingInfo.CapturePath;
            clipPath = aplicationContext.CommonSettingInfo.ClipPath;
            _language = aplicationContext.CommonSettingInfo.Language;

            // Falls back to the first entry when no entry's Value equals the stored MapModel.
            _mapModel = _mapModelList.First();
            foreach (var model in _mapModelList)
            {
                if (model.Value == aplicationContext.MapSettingInfo.MapModel)
                {
                    _mapModel = model;
                    break;
                }
            }

            _mapType = _mapTypeList.First();
            // For a language containing "en-us" the value-0 entry is removed, leaving values 1 and
            // 2, and the fallback becomes value 1. The list is an instance field, so the removal
            // does not carry over to the next dialog.
            if (_language.Contains("en-us"))
            {
                _mapTypeList.RemoveAt(0);
                _mapType = _mapTypeList.First();
            }

            // Under "en-us" an entry matching mapen is chosen, otherwise one matching mapcn. For
            // example, mapen 2 selects the last entry; mapen 0 matches nothing after the removal,
            // so the value-1 fallback stays.
            foreach (var model in _mapTypeList)
            {
                if (_language.Contains("en-us"))
                {
                    if (model.Value == mapen)
                    {
                        _mapType = model;
                        break;
                    }
                }
                else
                {
                    if (model.Value == mapcn)
                    {
                        _mapType = model;
                        break;
                    }
                }
            }


            // A stored TemperatureMode of 1 selects °F; 0 or any value outside the list leaves °C.
            _temperatureMode = _temperatureModeList.First();
            foreach (var model in _temperatureModeList)
            {
                if (model.Value == aplicationContext.CommonSettingInfo.TemperatureMode)
                {
                    _temperatureMode = model;
                    break;
                }
            }


            _keyList = new ObservableCollection<KeyInfo>();
            _languageLst = aplicationContext.CommonSettingInfo.LanguageList;

            // Each key is copied into a new KeyInfo so that edits in the dialog do not touch the
            // context's objects before OK.
            foreach (KeyInfo key in aplicationContext.KeySettingInfo.KeyInfos)
            {
                _keyList.Add(new KeyInfo()
                {
                    KeyData = key.KeyData,
                    KeyName = key.KeyName,
                    KeyType = key.KeyType,
                    KeyId = key.KeyId,
                    IsSingleKey = key.IsSingleKey
                });
            }


            OkHandle = new BaseCommand(SaveData);
            ImportCapturePathHandle = new BaseCommand(ImportCapturePath);
            SelectClipPathCommand = new BaseCommand(SelectClipPath);
            AddkeyHandle = new BaseCommand(AddKeyFunc);
            DeleteKeyHandle = new BaseCommand(DeleteKeyFunc);

            LanauageToExcel = new BaseCommand(LanauageToExcelFunc);
            ExcelGoLanauage = new BaseCommand(ExcelGoLanauageFunc);
            LanguageManager.LanguageChanged += LanguageManager_LanguageChanged;

            // Starts with the first key selected when there are any keys.
            UpdateSelect();
        }

        private void getMapSetting()
        {
            // setting.ini is looked up in the application's base directory; ReadValue receives 0
            // for the cn key and 2 for the en key as its third argument.
            String path = AppDomain.CurrentDomain.BaseDirectory + "\\setting.ini";
            iniAccess = new IniAccess(path);
            mapcn = iniAccess.ReadValue("Map", "mapType_cn", 0);
            mapen = iniAccess.ReadValue("Map", "mapType_en", 2);
        }

        /// <summary>
        /// Only assigns when the list has items; on an empty list SelectedKey keeps whatever it
        /// held before.
        /// </summary>
        private void UpdateSelect()
        {
            if (_keyList != null && _keyList.Count > 0)
            {
                SelectedKey = _keyList[0];
            }
        }

        private void SaveData(object obj)
        {
            try
            {
                m_aplicationContext.CommonSettingInfo.CapturePath = _capturePath;
                m_aplicationContext.CommonSettingInfo.ClipPath = clipPath;
                m_aplicationContext.CommonSettingInfo.Language = _language;
                // The context's key list is emptied and rebuilt from this view model's list, again
                // using fresh copies.
                m_aplicationContext.KeySettingInfo.KeyInfos.Clear();

                foreach (KeyInfo item in _keyList)
                {
                    // A key is skipped when another key with the same non-null KeyId was already
                    // added, while null KeyIds are always added. For example, KeyIds A, A, null,
                    // null save as A, null, null.
                    if (item.KeyId == null || !m_aplicationContext.KeySettingInfo.KeyInfos.Exists(p => p.KeyId == item.KeyId))
                    {
                        m_aplicationContext.KeySettingInfo.KeyInfos.Add(
                           new KeyInfo()
                           {
                               KeyData = item.KeyData,
                               KeyName = item.KeyName,
                               KeyType = item.KeyType,
                               KeyId = item.KeyId,
                               IsSingleKey = item.IsSingleKey,
                           });
                    }
                }

                m_aplicationContext.MapSettingInfo.MapModel = _mapModel.Value;
                m_aplicationContext.MapSettingInfo.MapType = _mapType.Value;

                // Only the ini entry for the current language is written: "mapType_en" for "en-us"
                // and "mapType_cn" for "zh-cn". For any other language the ini is left unchanged,
                // but MapSettingInfo.MapType is still set above.
                if (iniAccess != null)
                {
                    if (_language.Contains("en-us"))
                    {
                        iniAccess.WriteValue("Map", "mapType_en", _mapType.Value);
                    }
                    if (_language.Contains("zh-cn"))
                    {
                        iniAccess.WriteValue("Map", "mapType_cn", _mapType.Value);
                    }
                }

                m_aplicationContext.CommonSettingInfo.TemperatureMode = _temperatureMode.Value;
                // The reload and view refresh calls run only after every setting has been copied
                // into the context, and the context is saved after them.
                LanguageManager.LoadLanguage(_language);
                MapView.UpdateLanguageType();
                MapView.UpdateMap();
                StaticContext.EnviromentCurvePanel.UpdateData();

                StaticContext.BlackBoxView.UpdateAlarm();
                m_aplicationContext.Save();

                // Reached only when every step above succeeded. It is a settable property with no
                // value assigned in this class, so nothing runs unless another piece of code has
                // set it.
                SaveEndHanle?.Execute(null);
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, and SaveEndHanle is not executed.
                LogHelper.ErrorLog(ex, MessageDirector.LocalPlayer);
            }
        }

        internal void LanguageManager_LanguageChanged(object sender, string e)
        {
        }

        private void ImportCapturePath(object obj)
        {
            WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog
            {
                Description = StaticContext.GetShowName("SettingView_screenshot")
            };
            // The dialog result is not checked; a blank SelectedPath, as on cancel with a new
            // dialog, leaves CapturePath unchanged.
            dialog.ShowDialog();
            if (string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                return;
            }
            // Assigned through the property, unlike the constructor, so the change goes through
            // SetValue.
            CapturePath = dialog.SelectedPath;
        }

        private void SelectClipPath(object obj)
        {
            WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog
            {
                Description = StaticContext.GetShowName("SettingView_clip")
            };
            // Same handling as the capture folder: ClipPath changes only when a non-blank folder
            // comes back.
            dialog.ShowDialog();
            if (string.IsNullOrWhiteSpace(dialog.SelectedPath))
            {
                return;
            }
            ClipPath = dialog.SelectedPath;
        }

        private void AddKeyFunc(object obj)
        {
            // ExportKeyView receives the live KeyList, so any key it adds lands straight in this
            // view model's list; once the modal dialog closes, the selection moves back to the
            // first key.
            new ExportKeyView(KeyList)
            {
                Owner = StaticContext.MainWindow
            }.ShowDialog();
            UpdateSelect();
        }
        private void DeleteKeyFunc(object obj)
        {
            if (SelectedKey != null)
            {
                // Removes only the selected entry; the selection then moves to the first remaining
                // key, or stays as it was if the list is now empty.
                KeyList.Remove(SelectedKey);
            }
            UpdateSelect();
        }


        //LOCALPLAYER改造二期 改变语言导出EXCEL 
        private void LanauageToExcelFunc(object obj)
        {

            WinForms.SaveFileDialog sf = new WinForms.SaveFileDialog();
            sf.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            sf.RestoreDirectory = false;
            // Appends a yyyyMMddHHmmssfff timestamp so that repeated exports suggest different
            // file names.
            sf.FileName = "LocalPlayer Language" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            sf.Filter = "xls files(*.xls)|*.xls|xlsx files(*.xlsx)|*.xlsx";
            if (sf.ShowDialog() == WinForms.DialogResult.OK)
            {
                if (string.IsNullOrWhiteSpace(sf.FileName))
                {
                    return;
                }
                //读取值

                //1.获取language存储的言
                List<string> languageList = LanguageManager.GetAllLanguages().ToList();

                // FilterIndex is 1-based: 1 (.xls) gives an HSSFWorkbook and 2 (.xlsx) an
                // XSSFWorkbook, and any other index keeps the HSSF workbook created here. The
                // format follows the chosen filter, not the typed extension.
                IWorkbook wk = new HSSFWorkbook();
                switch (sf.FilterIndex)
                {
                    case 1:
                        wk = new HSSFWorkbook();
                        break;
                    case 2:
                        wk = new XSSFWorkbook();
                        break;
                    default:
                        break;
                }

                // The column layout is "key" followed by one column per language, in
                // GetAllLanguages order; this is the header the import reads back.
                DataTable dataTable = new DataTable();

                dataTable.Columns.Add("key", typeof(string));
                languageList.ForEach(p =>
                {
                    dataTable.Columns.Add(p.ToString(), typeof(string));
                });

                //Key Lanauage
                Dictionary<string, List<string>> keyLanauageDict = new Dictionary<string, List<string>>();


                //2. 每个key 对 不同语言的 文本值
                //Key 语言 值
                foreach (var item in languageList)
                {
                    //读取内存的语言文件
                    Dictionary<string, string> languageValues = LanguageManager.GetLanguageManagerKeyValues(item).ToDictionary(p => p.key, p => p.value);
                    // Entries from the language ini override in-memory values for the same key and
                    // add keys that exist only in the ini.
                    foreach (var iniItem in LanguageManager.LoadLanguageIni(item))
                    {
                        languageValues[iniItem.Key] = iniItem.Value;
                    }
                    foreach (var dictItem in languageValues)
                    {
                        if (!keyLanauageDict.ContainsKey(dictItem.Key))
                        {
                            // Each new key gets a list of languageList.Count nulls, and a text
                            // fills the slot at its language's index. With languages [a, b, c] and
                            // a key present only in b, the list is [null, text, null].
                            keyLanauageDict.Add(dictItem.Key, new List<string>(new string[languageList.Count]));
                        }
                        keyLanauageDict[dictItem.Key][languageList.IndexOf(item)] = dictItem.Value;
                    }

                }


                //3. 拼装 dataTable

                foreach (var dataItem in keyLanauageDict)
                {

                    // Every list has exactly languageList.Count entries, so the case is chosen by
                    // the number of languages; default also covers zero or more than four
                    // languages by building [key, v0, v1, ...] with Prepend.
                    switch (dataItem.Value.Count)
                    {
                        case 1:
                            dataTable.Rows.Add(dataItem.Key, dataItem.Value[0]
                                );
                            break;
                        case 2:
                            dataTable.Rows.Add(dataItem.Key, dataItem.Value[0],
                                dataItem.Value[1]
                                );
                            break;
                        case 3:
                            dataTable.Rows.Add(dataItem.Key, dataItem.Value[0],
                                dataItem.Value[1],
                                dataItem.Value[2]
                                );
                            break;
                        case 4:
                            dataTable.Rows.Add(dataItem.Key, dataItem.Value[0],
                                dataItem.Value[1],
                                dataItem.Value[2],
                                dataItem.Value[3]
                                );
                            break;
                        default:
                            dataTable.Rows.Add(dataItem.Value.Prepend(dataItem.Key).ToArray());
                            break;
                    }
                }

                //写NPOI文件
                //新建SHEET

                ISheet sheet = wk.CreateSheet("LocalPlayer");
                // The header goes in row 0, so data rows start at row 1, matching what ImportData
                // expects.
                int rowIndex = 0;
                int cellIndex = 0;
                //第一行写入表头
                IRow headRow = sheet.CreateRow(rowIndex);
                //第一行创建列，也就是填充表头内容
                foreach (var item in dataTable.Columns)
                {
                    // Writes each DataColumn's text, which is its column name, giving "key" and
                    // then the language names.
                    headRow.CreateCell(cellIndex).SetCellValue(item.ToString());
                    cellIndex++;
                }

                rowIndex++;

                //把DataTable中内容填充到Excel文档中
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    //创建主体内容
                    IRow bodyRow = sheet.CreateRow(rowIndex);
                    for (int j = 0; j < dataTable.Columns.Count; j++)
                    {
                        // Null slots were stored as DBNull when the row was added, and
                        // DBNull.ToString() is empty, so a missing translation becomes an empty
                        // cell.
                        bodyRow.CreateCell(j).SetCellValue(dataRow[j].ToString());
                    }
                    rowIndex++;
                }

                string Path = sf.FileName;
                try
                {
                    // FileMode.Create replaces an existing file of the same name.
                    using (FileStream fs = new FileStream(Path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        wk.Write(fs);
                    }
                }
                catch (Exception ex)
                {
                    // On a write failure the method shows the failure message and returns before
                    // wk.Close().
                    MessageWindow.Show("SettingView_LanguageFail", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Question);
                    return;
                }
                wk.Close();
                MessageWindow.Show("SettingView_LanguageSuccess", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Question);
            }
        }

        /// <summary>
        /// LOCALPLAYER改造二期 导入EXCEL
        /// </summary>
        /// <param name="obj"></param>
        private void ExcelGoLanauageFunc(object obj)
        {
            WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
            dialog.Filter = "(*.xls)|*.xls|(*.xlsx)|*.xlsx";
            dialog.RestoreDirectory = true;
            WinForms.DialogResult result = dialog.ShowDialog();
            // Returns when the user cancels or no file name comes back.
            if (string.IsNullOrWhiteSpace(dialog.FileName) || result != WinForms.DialogResult.OK)
            {
                return;
            }
            DataTable dataTable = new DataTable();
            try
            {
                using (FileStream stream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
                {
                    // WorkbookFactory picks the .xls or .xlsx reader from the stream. The sheet
                    // must be named "LocalPlayer", as the export writes it, and any exception
                    // here, including those from ImportData, ends in the failure message with the
                    // language files left alone.
                    ISheet sheet = WorkbookFactory.Create(stream).GetSheet("LocalPlayer");
                    //获取用出存储的语言
                    dataTable = ImportData(sheet);
                }

            }
            catch (Exception ex)
            {
                MessageWindow.Show("SettingView_LanguageLoadFail", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Question);
                return;
            }

            //更新语言，也就是重写language文件夹下的实际文件
            LanguageManager.UpdateLanguage(dataTable);

            // UpdateLanguage runs outside the try, so the success message appears only if it
            // returns normally.
            MessageWindow.Show("SettingView_LanguageLoadSuccess", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Question);
        }

        /// <summary>
        /// NPOI IO数据流导入
        /// </summary>
        /// <param name="isheet"></param>
        /// <returns></returns>
        private DataTable ImportData(ISheet isheet)
        {

            // Row 0 supplies the column names. LastCellNum is one past the last cell index, so a
            // header of key, en and zh gives 3 and j runs 0 to 2.
            DataTable dataTable = new DataTable();
            IRow headerRow = isheet.GetRow(0);
            for (int j = 0; j < headerRow.LastCellNum; j++)
            {
                DataColumn dataColumn = new DataColumn(headerRow.GetCell(j).ToString());
                dataTable.Columns.Add(dataColumn);
            }

            // LastRowNum is the zero-based index of the last row, so adding 1 turns it into a
            // count; the loop starts at 1 to skip the header.
            int rowCount = isheet.LastRowNum + 1; //总行数

            try
            {
                for (int i = 1; i < rowCount; i++)
                {

                    IRow row;
                    //POI 如果出现空行问题（NULL)先判断再决定是否CreateRow

                    if (isheet.GetRow(i) == null)
                    {
                        // A row index with no row object gets an empty row created in memory (the
                        // file stream is read-only and not written), so every row index up to
                        // LastRowNum yields a DataRow, with all nulls for a blank row.
                        row = isheet.CreateRow(i);
                    }
                    else
                    {
                        row = isheet.GetRow(i);
                    }

                    DataRow dataRow = dataTable.NewRow();

                    for (int j = 0; j < headerRow.LastCellNum; j++)
                    {
                        // Cells are read as text. A missing cell or whitespace-only text becomes
                        // null, which the DataRow stores as DBNull, mirroring how the export
                        // writes missing translations as empty cells.
                        var cellValue = row.GetCell(j)?.StringCellValue;
                        if (string.IsNullOrWhiteSpace(cellValue))
                        {
                            dataRow[j] = null;

                        }
                        else
                        {
                            dataRow[j] = cellValue;
                        }
                    }
                    dataTable.Rows.Add(dataRow);
                }

                return dataTable;
            }
            catch (Exception ex)
            {
                // Rethrown unchanged so that ExcelGoLanauageFunc's catch shows the load failure
                // message.
                throw;
            }

            return dataTable;

        }
    }

    //LOCALPLAYER改造二期 导入导出Excel
    public class ExcelDataTable{
        public string key { get; set; }
        public string en { get; set; }
        public string cn { get; set; }

    }
}
