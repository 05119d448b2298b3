/*
 * Builds input-selection buttons for a set of projectors and sends the chosen input to them. The
 * constructor queries each listed projector in parallel and stores a ControllerModel per projector
 * in the shared controllers bag. It turns their main, slot 1 and slot 2 signal lists into
 * (MainIndex, command value, name, type) rows. CollectionNameCombination and NameCombination then
 * merge rows with equal name and type into InputSelModel buttons, and ResetSDIDataList trims SDI
 * buttons before they are copied into BtnItemList. Pressing a button runs SendData, which
 * highlights it, sends its stored pairs to their projectors concurrently and reports projectors
 * the button does not cover.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Wpf.Ui.Common;

namespace LorviZa.ViewModels.InputSelect
{
    /// <summary>
    /// The InputSelectViewModel
    /// </summary>
    public partial class InputSelectViewModel : BasePageViewModel
    {
        /// <summary>
        /// The SendDataCommand
        /// </summary>
        [RelayCommand]
        private void SendData(object obj)
        {
            // The command parameter is the pressed button's model; any other object is ignored and
            // nothing is sent.
            if (obj is InputSelModel model)
            {
                // ProgressBarWindow
                ProgressBarWindow.ShowDialog(() =>
                {
                    // All buttons go back to Secondary first, so only the pressed one ends up
                    // Primary.
                    ResetBtnStyle();

                    model.Appearance = ControlAppearance.Primary;
                    // Each (MainIndex, command value) pair of the button is sent to the projector
                    // with that MainIndex.
                    SendCommon(model.MainSlotIndexs);
                });

                // 制御失敗対象取得
                var failContollers = controllers.Where(w => !model.MainSlotIndexs.Any(a => a.Item1 == w.MainIndex));
                if (failContollers.Any())
                {
                    var nameList = new List<string>();

                    foreach (var fcontroller in failContollers)
                    {
                        // The shown name comes from the master data object found by the
                        // projector's Objectid.
                        var info = MasterDataManager.Default.GetObject(fcontroller.Controller.Objectid);
                        nameList.Add(info.ObjName);
                    }

                    // Sorting makes the message independent of the bag's enumeration order, which
                    // ConcurrentBag does not fix.
                    nameList.Sort();

                    string errName = string.Join(", ", nameList);
                    // 制御失敗メッセージ表示
                    var sTitle = LanguageUtils.GetLanguageText("O_PJ_Input_Select_ErrTitle");
                    var sMsg = LanguageUtils.GetLanguageText("O_PJ_Input_Select_ErrMsg");
                    // The failed names follow the localized message on a new line after "- ",
                    // separated by commas.
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, sTitle, sMsg + " \r\n- " + errName,
                                                        "", LanguageUtils.GetLanguageText("GL_Close"));
                }
            }
        }

        /// <summary>
        /// The SendCommon
        /// </summary>
        /// <param name="dataList">The dataList<see cref="List{Tuple{int, int}}"/></param>
        private void SendCommon(List<Tuple<int, int>> dataList)
        {
            // One task per pair; a C# foreach variable is fresh in each iteration, so each lambda
            // captures its own item.
            var tasks = new List<Task>();
            foreach (var item in dataList)
            {
                tasks.Add(Task.Run(() =>
                {
                    // 対応するプロジェクターを取得
                    var controll = controllers.FirstOrDefault(f => f.MainIndex == item.Item1);
                    // When no controller has that MainIndex, null is passed and
                    // ProcessItemAsync_Send does nothing.
                    ProcessItemAsync_Send(controll?.Controller, item.Item2);
                }));
            }
            // Blocks until every send task has finished; an exception thrown inside a task
            // surfaces here wrapped in an AggregateException.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// The ProcessItemAsync_Send
        /// </summary>
        /// <param name="controller">The controller<see cref="ProjectorController"/></param>
        /// <param name="index">The index<see cref="int"/></param>
        private void ProcessItemAsync_Send(ProjectorController? controller, int index)
        {
            if (controller != null)
            {
                // index is the command value stored as Item2 of a button pair, not a position in
                // BtnItemList.
                controller.InputSelectController.OnSetCommand(index);
            }
        }

        /// <summary>
        /// The ResetBtnStyle
        /// </summary>
        private void ResetBtnStyle()
        {
            foreach (var item in BtnItemList)
            {
                // Secondary is also the default look of a new InputSelModel, so this returns every
                // button to its initial style.
                item.Appearance = ControlAppearance.Secondary;
            }
        }

        /// <summary>
        /// The SetBtnOnData
        /// </summary>
        /// <param name="index">The index<see cref="int"/></param>
        private void SetBtnOnData(int index)
        {
            // Matches on the command value alone, across the pairs of every projector, and
            // highlights only the first button found; the constructor calls this only when a
            // single projector is loaded, passing that projector's current main input selection.
            var model = BtnItemList.FirstOrDefault(f => f.MainSlotIndexs.Any(a => a.Item2 == index));
            if (model != null)
            {
                model.Appearance = ControlAppearance.Primary;
            }
        }

        #region input select collection name combination

        /// <summary>
        /// The NameCombination
        /// </summary>
        /// <param name="sourceList">The sourceList<see cref="List{Tuple{int, int, string, InputSignalCommandType}}"/></param>
        /// <returns>The <see cref="List{Tuple{int, int, string, InputSignalCommandType}}"/></returns>
        private List<Tuple<int, int, string, InputSignalCommandType>> NameCombination(List<Tuple<int, int, string, InputSignalCommandType>> sourceList)
        {
            // Receives one representative row per (name, type) group and returns the same rows
            // renamed and sorted by display order.
            var result = new List<Tuple<int, int, string, InputSignalCommandType>>();

            // Each row gets a category key from the first localized text its name contains, tested
            // in this order; the "SDI Opt"/"Opt" test must come before the plain "SDI" test or
            // those names would fall into the SDI category. For the Opt case the key is the part
            // of the O_PJ_Input_SLOT_OPT1 text before its first '1'. Names matching none get
            // "Other".
            var temp_Group = sourceList.GroupBy(item =>
            {
                return (item.Item3.Contains(LanguageUtils.GetLanguageText("O_PJ_Input_RGB")) ? LanguageUtils.GetLanguageText("O_PJ_Input_RGB") :
                        item.Item3.Contains(LanguageUtils.GetLanguageText("O_PJ_Input_HDMI")) ? LanguageUtils.GetLanguageText("O_PJ_Input_HDMI") :
                        item.Item3.Contains(LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort")) ? LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort") :
                        item.Item3.Contains(LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink")) ? LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink") :
                        (item.Item3.Contains("SDI Opt") || item.Item3.Contains("Opt")) ?
                                            LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_OPT1").Split('1')[0] :
                        item.Item3.Contains("SDI") ? LanguageUtils.GetLanguageText("O_PJ_Input_SDI") :
                        item.Item3.Contains("3rd Party Board") ? "3rd Party SDM board" : "Other");
            }).ToList();


            // Groups are visited in the order in which GroupBy first meets their keys.
            foreach (var group in temp_Group)
            {
                // A category shared by several rows is renumbered: each row is named key plus a
                // counter that runs separately per command type, so CMD_Main rows become K1, K2
                // and Slot1 rows start again at K1.
                if (group.Key != "Other" && group.Count() > 1)
                {
                    // i1, i2, i3 and i4 count CMD_Main, Slot1, Slot2 and CMD_3rdParty rows; a row
                    // of any other type matches no case and adds nothing to the result.
                    int i1 = 1; int i2 = 1; int i3 = 1; int i4 = 1;
                    foreach (var item in group)
                    {
                        string newName = group.Key;
                        // value stays 0 unless some row of the group already carries exactly the
                        // new name with the same type, in which case that row's command value is
                        // used.
                        int value = 0;
                        switch (item.Item4)
                        {
                            case InputSignalCommandType.CMD_Main:

                                // Worked example: in group K, CMD_Main rows "K1" with value 5 and
                                // "K2" with value 6; the first gets name K1 and finds "K1", so
                                // value 5, and the second gets K2 and value 6.
                                foreach (var item_data in group)
                                {
                                    if (item_data.Item3.Equals(group.Key + i1.ToString()))
                                    {
                                        if (item_data.Item4.Equals(item.Item4))
                                        {
                                            value = item_data.Item2;
                                            break;
                                        }
                                    }
                                }
                                // Item1 keeps the current row's MainIndex even when the command
                                // value was taken from another row.
                                result.Add(new Tuple<int, int, string, InputSignalCommandType>(item.Item1, value, group.Key + i1.ToString(), item.Item4));
                                i1++;
                                break;
                            // The Slot1, Slot2 and CMD_3rdParty cases repeat the same lookup with
                            // their own counters.
                            case InputSignalCommandType.Slot1:

                                foreach (var item_data in group)
                                {
                                    if (item_data.Item3.Equals(group.Key + i2.ToString()))
                                    {
                                        if (item_data.Item4.Equals(item.Item4))
                                        {
                                            value = item_data.Item2;
                                            break;
                                        }
                                    }
                                }
                                result.Add(new Tuple<int, int, string, InputSignalCommandType>(item.Item1, value, group.Key + i2.ToString(), item.Item4));
                                i2++;
                                break;
                            case InputSignalCommandType.Slot2:

                                foreach (var item_data in group)
                                {
                                    if (item_data.Item3.Equals(group.Key + i3.ToString()))
                                    {
                                        if (item_data.Item4.Equals(item.Item4))
                                        {
                                            value = item_data.Item2;
                                            break;
                                        }
                                    }
                                }
                                result.Add(new Tuple<int, int, string, InputSignalCommandType>(item.Item1, value, group.Key + i3.ToString(), item.Item4));
                                i3++;
                                break;
                            case InputSignalCommandType.CMD_3rdParty:

                                foreach (var item_data in group)
                                {
                                    if (item_data.Item3.Equals(group.Key + i4.ToString()))
                                    {
                                        if (item_data.Item4.Equals(item.Item4))
                                        {
                                            value = item_data.Item2;
                                            break;
                                        }
                                    }
                                }
                                result.Add(new Tuple<int, int, string, InputSignalCommandType>(item.Item1, value, group.Key + i4.ToString(), item.Item4));
                                i4++;
                                break;
                        }
                    }
                }
                else if (group.Key != "Other" && group.Count() == 1)
                {
                    // A row alone in its category is named by the bare category key and keeps its
                    // own command value.
                    foreach (var item in group)
                    {
                        string newName = group.Key;
                        result.Add(new Tuple<int, int, string, InputSignalCommandType>(item.Item1, item.Item2, newName, item.Item4));
                    }
                }
                else
                {
                    // "Other" rows are copied unchanged, name and value included.
                    foreach (var item in group)
                    {
                        result.Add(item);
                    }
                }
            }

            // The order of CommonGlobal.InputSignalDataList defines the display order of the
            // buttons.
            string[] targetStrings = CommonGlobal.InputSignalDataList.ToArray();

            // List.Sort is not stable, so rows with equal display order may end up in any relative
            // order.
            result.Sort((x, y) =>
            {
                int indexX = GetDisplayOrder(x.Item3);
                int indexY = GetDisplayOrder(y.Item3);

                // 大きい順に並び替える場合は、以下の比較を逆にします。
                return indexX.CompareTo(indexY);
            });

            // ソート関数
            int GetDisplayOrder(string name)
            {
                // Returns the position of the first list entry found inside the name, ignoring
                // case; e.g. with list [A, B] the name "xb1" gets 1, and a name containing neither
                // gets int.MaxValue and sorts last.
                for (int i = 0; i < targetStrings.Length; i++)
                {
                    // 大文字と小文字を区別しないで検索します
                    if (name.IndexOf(targetStrings[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // 最初に見つかった索引を返します
                        return Array.IndexOf(targetStrings, targetStrings[i]);
                    }
                }
                // 対象の文字列が見つからない場合は大きな数値を返します
                return int.MaxValue;
            }

            return result;
        }

        /// <summary>
        /// The CollectionNameCombination
        /// </summary>
        /// <param name="sourceList">The sourceList<see cref="List{Tuple{int, int, string, InputSignalCommandType}}"/></param>
        /// <returns>The <see cref="List{InputSelModel}"/></returns>
        private List<InputSelModel> CollectionNameCombination(List<Tuple<int, int, string, InputSignalCommandType>> sourceList)
        {
            // Turns rows from all projectors into buttons, one per distinct (name, type).
            var result = new List<InputSelModel>();
            try
            {
                // The anonymous-type key compares Name and Type by value, so equal names of the
                // same type on several projectors land in one group.
                var groupList = sourceList.GroupBy(g => new { Name = g.Item3, Type = g.Item4 }).ToList();

                // Only the first row of each group is renamed; the other rows follow through their
                // group.
                var groupItems = groupList.Select(s => s.First()).ToList();

                var nameResult = NameCombination(groupItems);
                foreach (var s_item in nameResult)
                {
                    // The renamed row is tied back to its group by MainIndex and command value;
                    // since NameCombination can replace the value, a renamed row whose pair
                    // matches no group yields no button.
                    var matchGroup = groupList.FirstOrDefault(f => f.Any(a => a.Item1 == s_item.Item1 && a.Item2 == s_item.Item2));

                    if (matchGroup != null)
                    {
                        var matchItems = matchGroup.ToList();
                        var name = s_item.Item3;
                        // Slot rows get a suffix cut from a localized label, unless the name
                        // contains the third-party slot text.
                        if (!name.Contains(LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_3rdParty")))
                        {
                            if (s_item.Item4 == InputSignalCommandType.Slot1)
                            {
                                // Slot1 uses the segment of the label after its first '1',
                                // trimmed.
                                name = name + " " + LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_DVI1").Split('1')[1].Trim(); //DVI1
                            }
                            else if (s_item.Item4 == InputSignalCommandType.Slot2)
                            {
                                // Slot2 uses the segment after the first '2' of its label.
                                name = name + " " + LanguageUtils.GetLanguageText("O_PJ_Input_SLOT1_DVI2").Split('2')[1].Trim(); //DVI2
                            }
                            else if (s_item.Item4 == InputSignalCommandType.CMD_3rdParty)
                            {
                                // CMD_3rdParty uses the segment after the first '1' of the slot 2
                                // label.
                                name = name + " " + LanguageUtils.GetLanguageText("O_PJ_Input_SLOT2_DVI1").Split('1')[1].Trim();
                            }

                        }

                        // New buttons start enabled and Secondary.
                        var model = new InputSelModel(name);
                        foreach (var item in matchItems)
                        {
                            // Every row of the group adds its (MainIndex, command value) pair,
                            // which SendData later sends.
                            model.MainSlotIndexs.Add(new Tuple<int, int>(item.Item1, item.Item2));
                        }
                        result.Add(model);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                // On any exception the buttons built so far are returned.
                return result;
            }
        }

        #endregion

        #region field
        /// <summary>
        /// The controllers
        /// </summary>
        private ConcurrentBag<ControllerModel> controllers = new ConcurrentBag<ControllerModel>();

        /// <summary>
        /// Built in the constructor; ResetSDIDataList edits it before its items are copied into
        /// BtnItemList.
        /// </summary>
        private List<InputSelModel> SourceList = new List<InputSelModel>();

        /// <summary>
        /// Gets or sets the BtnItemList
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<InputSelModel> _btnItemList = new ObservableCollection<InputSelModel>();

        #endregion

        #region public method

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSelectViewModel"/> class.
        /// </summary>
        public InputSelectViewModel(List<string> projectorList)
        {
            // A null list means no projector is queried and BtnItemList stays empty.
            if (projectorList == null)
            {
                return;
            }

            try
            {
                // ProgressBarWindow
                ProgressBarWindow.ShowDialog(() =>
                {
                    int value = 0;

                    var tasks = new List<Task>();

                    // One query task per projector id.
                    foreach (var projectorId in projectorList)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            // create controler
                            var controler = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId) as ProjectorController;
                            // The cast gives null when the manager returns no ProjectorController,
                            // and that id is skipped.
                            if (controler != null)
                            {
                                // The connection status is copied into the input controller before
                                // its queries run.
                                controler.InputSelectController.PjServiceConnectStatus = controler.PjStatus.ConnectStatus;
                                // 入力信号　選択状態
                                controler.InputSelectController.GetInputSignalSelected(ref value);
                                var signalDatas = controler.InputSelectController.GetInputSignalList();

                                int slot1Selected = 0;
                                // Slot selections are numbers matched later against the Value of
                                // slot list entries.
                                controler.InputSelectController.GetInputSlot1Selected(ref slot1Selected);
                                var slot1Datas = controler.InputSelectController.GetInputSlot1List();

                                int slot2Selected = 0;
                                controler.InputSelectController.GetInputSlot2Selected(ref slot2Selected);
                                var slot2Datas = controler.InputSelectController.GetInputSlot2List();

                                // The lock makes reading Count and adding one step, so controllers
                                // get distinct MainIndex values 0, 1, 2 in the order their queries
                                // finish; because the bag keeps no insertion order, MainIndex, not
                                // position, identifies a controller.
                                lock (controllers)
                                {
                                    controllers.Add(new ControllerModel(controler, signalDatas, value, slot1Selected, slot1Datas, slot2Selected, slot2Datas, controllers.Count));
                                }
                            }
                        }));
                    }
                    // Every query must finish before the rows below are built from the bag.
                    Task.WaitAll(tasks.ToArray());
                });

                // temp_array holds main input rows, slot1_array and slot2_array hold slot card
                // rows; each row is (MainIndex, command value, display name, type).
                List<Tuple<int, int, string, InputSignalCommandType>> temp_array = new List<Tuple<int, int, string, InputSignalCommandType>>();
                List<Tuple<int, int, string, InputSignalCommandType>> slot1_array = new List<Tuple<int, int, string, InputSignalCommandType>>();
                List<Tuple<int, int, string, InputSignalCommandType>> slot2_array = new List<Tuple<int, int, string, InputSignalCommandType>>();

                // Shared by both slot sections and cleared at the start of each.
                string ctlMappingKey = string.Empty;

                foreach (var item in controllers)
                {
                    // 入力信号 データセット
                    var standardList = CommonGlobal.SignalMappingDic.SelectMany(c => c.Value);

                    // Main rows come from keys without a comma that appear among the
                    // SignalMappingDic values; comma keys carry slot signals and are read in the
                    // slot sections.
                    var filteredInputSignalDatas = item.SignalDatas.Where(c => !c.Key.Contains(',') && standardList.Contains(c.Key));

                    if (filteredInputSignalDatas.Any())
                    {
                        foreach (var item2 in filteredInputSignalDatas)
                        {
                            // The category is the SignalMappingDic key whose value list contains
                            // the signal key.
                            var itemMapping = CommonGlobal.SignalMappingDic.FirstOrDefault(c => c.Value.Contains(item2.Key));
                            var mappingKey = itemMapping.Key;

                            var value = item2.Key;

                            // A key ending in a digit keeps its number, with the category's slot
                            // signal text replaced by the category key; e.g. key "X2", replace
                            // text "X" and category "Y" give "Y2". Without a SlotSignalMappingDic
                            // entry the raw key is kept; other keys take the bare category name.
                            if (Regex.IsMatch(item2.Key, @"\d$"))
                            {
                                if (CommonGlobal.SlotSignalMappingDic.ContainsKey(mappingKey))
                                {
                                    var replaceText = CommonGlobal.SlotSignalMappingDic[mappingKey];
                                    value = item2.Key.Replace(replaceText, mappingKey);
                                }
                            }
                            else
                            {
                                value = mappingKey;
                            }
                            // Main rows are typed CMD_Main and carry the entry's Value as command
                            // value.
                            temp_array.Add(new Tuple<int, int, string, InputSignalCommandType>(item.MainIndex, item2.Value, value, InputSignalCommandType.CMD_Main));
                        }
                    }

                    ////////////////////////////////////////////////////////////////////////////////
                    // スロット2 データセット
                    if (item.Slot2SelIndex > 0)
                    {
                        // Slot 2 is read before slot 1 for each projector because the slot 1 rows
                        // pick their type from whether slot2_array already holds rows of this
                        // projector.
                        if (item.Slot2Datas.Any())
                        {
                            // The selected card is the slot entry whose Value equals the selection
                            // number.
                            var c_item = item.Slot2Datas.FirstOrDefault(f => f.Value == item.Slot2SelIndex);
                            var ctlMapping = CommonGlobal.Slot2MappingDic.FirstOrDefault(f => f.Value.Contains(c_item.Key));

                            ctlMappingKey = string.Empty;
                            // When no mapping contains the card, FirstOrDefault returns a default
                            // pair whose Key is null, and the slot adds no rows.
                            if (ctlMapping.Key != null)
                            {
                                if (CommonGlobal.SlotSignalMappingDic.ContainsKey(ctlMapping.Key))
                                {
                                    ctlMappingKey = CommonGlobal.SlotSignalMappingDic[ctlMapping.Key];
                                }


                                var ctrSlot2MappingList = CommonGlobal.SlotMappingDic["SLOT2"];
                                // A comma key pairs a slot name with a signal: with "S" in the
                                // SLOT2 list and ctlMappingKey "D", a key containing "S,D"
                                // matches, and the row is named from its part after the first
                                // comma.
                                var temp = item.SignalDatas.Where(c => c.Key.Contains(","));

                                // DVI-Dが２つある場合は、DVI-D1を表示
                                if (!string.IsNullOrEmpty(ctlMappingKey) && temp.Any())
                                {
                                    foreach (var value in temp)
                                    {
                                        foreach (var i in ctrSlot2MappingList)
                                        {
                                            var g_value = string.Join(',', new[] { i, ctlMappingKey });
                                            if (value.Key.Contains(g_value))
                                            {
                                                var key = ctlMapping.Key;
                                                if (CommonGlobal.SlotSignalMappingDic.ContainsKey(ctlMapping.Key))
                                                {
                                                    var replaceText = CommonGlobal.SlotSignalMappingDic[ctlMapping.Key];
                                                    key = value.Key.Split(',')[1].Replace(replaceText, ctlMapping.Key);
                                                }
                                                // Slot 2 rows are typed CMD_3rdParty, keeping their
                                                // counter and suffix apart from slot 1 rows.
                                                slot2_array.Add(new Tuple<int, int, string, InputSignalCommandType>(item.MainIndex, value.Value, key, InputSignalCommandType.CMD_3rdParty));
                                                // Leaving the inner loop after the first matching
                                                // slot name means a signal key yields at most one
                                                // row.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    ////////////////////////////////////////////////////////////////////////////////
                    if (item.Slot1SelIndex > 0)
                    {
                        // Same steps as slot 2, using Slot1MappingDic and the SLOT1 slot names.
                        if (item.Slot1Datas.Any())
                        {
                            var c_item = item.Slot1Datas.FirstOrDefault(f => f.Value == item.Slot1SelIndex);
                            // インターフェイスカードマッピング
                            var ctlMapping = CommonGlobal.Slot1MappingDic.FirstOrDefault(f => f.Value.Contains(c_item.Key));

                            // Cleared so the card key found for slot 2 does not carry over into
                            // slot 1.
                            ctlMappingKey = string.Empty;
                            if (ctlMapping.Key != null)
                            {
                                if (CommonGlobal.SlotSignalMappingDic.ContainsKey(ctlMapping.Key))
                                {
                                    ctlMappingKey = CommonGlobal.SlotSignalMappingDic[ctlMapping.Key];
                                }

                                // When this projector's slot 2 produced rows, its slot 1 rows are
                                // typed CMD_Slot2 and slot 2 rows are typed CMD_3rdParty. This keeps
                                // their counters and suffixes separate when the two lists are merged
                                // below.
                                InputSignalCommandType command = slot2_array.Any(s => s.Item1 == item.MainIndex) ? InputSignalCommandType.Slot2 : InputSignalCommandType.Slot1;
                                var ctrSlot1MappingList = CommonGlobal.SlotMappingDic["SLOT1"];
                                var temp = item.SignalDatas.Where(c => c.Key.Contains(","));

                                // DVI-Dが２つある場合は、DVI-D1を表示
                                if (!string.IsNullOrEmpty(ctlMappingKey) && temp.Any())
                                {
                                    foreach (var value in temp)
                                    {
                                        foreach (var i in ctrSlot1MappingList)
                                        {
                                            var g_value = string.Join(',', new[] { i, ctlMappingKey });
                                            if (value.Key.Contains(g_value))
                                            {
                                                var key = ctlMapping.Key;
                                                if (CommonGlobal.SlotSignalMappingDic.ContainsKey(ctlMapping.Key))
                                                {
                                                    var replaceText = CommonGlobal.SlotSignalMappingDic[ctlMapping.Key];
                                                    // The row name is the part after the first comma
                                                    // with the card's slot signal text replaced by the
                                                    // card key.
                                                    key = value.Key.Split(',')[1].Replace(replaceText, ctlMapping.Key);
                                                }
                                                slot1_array.Add(new Tuple<int, int, string, InputSignalCommandType>(item.MainIndex, value.Value, key, command));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Without any rows, no buttons are added.
                if (temp_array.Any() || slot1_array.Any() || slot2_array.Any())
                {
                    // 入力信号（Main, Slot1, Slot2) Group & Sort
                    var models = CollectionNameCombination(temp_array);

                    // Main input buttons are placed first in SourceList, slot buttons after them.
                    if (models.Any())
                    {
                        foreach (var item in models)
                        {
                            SourceList.Add(item);
                        }
                    }

                    var temp = new List<Tuple<int, int, string, InputSignalCommandType>>();
                    temp.AddRange(slot1_array);
                    temp.AddRange(slot2_array);

                    // With slot 2 rows present, slot 1 and slot 2 rows are combined in one call so
                    // their type counters and suffixes work over the joint list; otherwise slot 1
                    // rows are combined alone.
                    if (slot2_array.Any())
                    {
                        var models_slot_sum = CollectionNameCombination(temp);
                        if (models_slot_sum.Any())
                        {
                            foreach (var item in models_slot_sum)
                            {
                                SourceList.Add(item);
                            }
                        }
                    }
                    else
                    {
                        var models_slot1 = CollectionNameCombination(slot1_array);
                        if (models_slot1.Any())
                        {
                            foreach (var item in models_slot1)
                            {
                                SourceList.Add(item);
                            }
                        }
                    }

                    // SDIが4個以上の場合は、互に依存するため、分かる。
                    foreach (var item in controllers)
                    {
                        // Runs once per controller on the same SourceList, so each call sees the
                        // list as earlier calls left it.
                        ResetSDIDataList(item, SourceList);
                    }

                    foreach (var item in SourceList)
                    {
                        // Copying only after trimming means the bound collection receives the
                        // final set of buttons.
                        BtnItemList.Add(item);
                    }

                    // The current input is highlighted only for a single projector, whose
                    // selection is the one read into SignalSelIndex.
                    if (projectorList.Count == 1)
                    {
                        ControllerModel fcontroller = controllers.FirstOrDefault();
                        if (fcontroller == null)
                        {
                            DebugInfo.GetLocation();
                            // Thrown here and caught below, where it is logged.
                            throw new InvalidOperationException(DebugInfo.FormatMessage("fcontroller is null"));
                        }
                        SetBtnOnData(fcontroller.SignalSelIndex);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is logged; any other exception is swallowed and
                // leaves whatever buttons were already added.
                LogUtils.Error(ex);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The ResetDataList
        /// </summary>
        /// <param name="controler">The controler<see cref="ControllerModel"/></param>
        /// <param name="dataList">The dataList<see cref="List{InputSelModel}"/></param>
        private void ResetSDIDataList(ControllerModel controler, List<InputSelModel> dataList)
        {
            // 互に依存母台カード名称
            var slot1Name = string.Empty;
            // Each name stays empty unless that slot's selected entry has exactly the key compared
            // below.
            var slot2Name = string.Empty;
            // 4個以上なら依存関係発生
            const int maxCount = 4;
            // Any exception is swallowed, leaving dataList as far as it had been edited.
            try
            {
                if (controler == null || dataList == null)
                {
                    return;
                }

                var sdiInfo1 = controler.Slot1Datas;
                var sdiInfo2 = controler.Slot2Datas;
                if (sdiInfo1.Any())
                {
                    // Here the selection number is used as a list position; the Count check keeps
                    // the read inside the list.
                    if (controler.Slot1Datas.Count > controler.Slot1SelIndex)
                    {
                        var value = controler.Slot1Datas[controler.Slot1SelIndex];
                        slot1Name = value.Key;

                        // Any other key clears the name, which later blocks trimming for slot 1.
                        if (slot1Name != "SLII1=+00001")
                        {
                            slot1Name = string.Empty;
                        }
                    }
                }

                if (sdiInfo2.Any())
                {
                    if (controler.Slot2Datas.Count > controler.Slot2SelIndex)
                    {
                        var value = controler.Slot2Datas[controler.Slot2SelIndex];
                        slot2Name = value.Key;

                        if (slot2Name != "SLII2=+00001")
                        {
                            slot2Name = string.Empty;
                        }
                    }
                }

                // SDIのインターフェースを取得するカード名称
                var slot1Card = CommonGlobal.Slot1MappingDic.FirstOrDefault(f => f.Value.Contains(slot1Name));
                // SDIのインターフェースを取得するカード名称
                var slot2Card = CommonGlobal.Slot2MappingDic.FirstOrDefault(f => f.Value.Contains(slot2Name));

                // SDIでなかったら終了
                if (slot1Card.Key != LanguageUtils.GetLanguageText("O_PJ_Input_SDI") &&
                    slot2Card.Key != LanguageUtils.GetLanguageText("O_PJ_Input_SDI"))
                {
                    // Nothing changes unless slot 1 or slot 2 maps to the localized SDI card key.
                    return;
                }

                // SDIが4個以上であるかどうか調査
                var c_slot1 = dataList.Count(c => c.Name.Contains("SDI") && c.Name.Contains("SLOT1")) >= maxCount;
                // Counts buttons whose names contain both "SDI" and the slot text; four or more
                // enables trimming for that slot.
                var c_slot2 = dataList.Count(c => c.Name.Contains("SDI") && c.Name.Contains("SLOT2")) >= maxCount;

                // 互にデータを取得できない
                if (!c_slot1 && !c_slot2)
                {
                    return;
                }

                // Slot 1 keeps the first two matching buttons and removes the rest; ToList
                // materializes the selection first, so dataList is not modified while it is being
                // enumerated.
                if (c_slot1 && slot1Name != string.Empty)
                {
                    foreach (var item in dataList.Where(c => c.Name.Contains("SDI") && c.Name.Contains("SLOT1")).Skip(2).ToList())
                    {
                        dataList.Remove(item);
                    }
                }

                if (c_slot2 && slot2Name != string.Empty)
                {
                    // slotList is a deferred query over dataList and is evaluated again after the
                    // first two buttons are removed.
                    var slotList = dataList.Where(c => c.Name.Contains("SDI") && c.Name.Contains("SLOT2"));

                    // ToList fixes the first two matches before they are removed from dataList.
                    var output = slotList.Take(2).ToList();
                    foreach (var item in output)
                    {
                        dataList.Remove(item);
                    }
                    var idx = 1;
                    // Example: with five SLOT2 SDI buttons A to E, A and B are removed and C, D, E
                    // are renamed "SDI1 [SLOT2]", "SDI2 [SLOT2]", "SDI3 [SLOT2]".
                    foreach (var item in slotList.Except(output))
                    {
                        item.Name = "SDI" + idx.ToString() + " [SLOT2]";
                        idx++;
                    }
                }

            }
            catch (Exception)
            {
            }

        }
        #endregion

        #region use button abstraction models
        /// <summary>
        /// Defines the <see cref="InputSelModel" />
        /// </summary>
        public partial class InputSelModel : ObservableObject
        {
            /// <summary>
            /// Gets or sets the Name
            /// </summary>
            [ObservableProperty]
            public string _name;

            /// <summary>
            /// Gets or sets the Enabled
            /// </summary>
            [ObservableProperty]
            public bool _enabled;
            /// <summary>
            /// Gets or sets the Appearance
            /// </summary>
            [ObservableProperty]
            public ControlAppearance _appearance;

            /// <summary>
            /// Pairs of (controller MainIndex, command value): SendData and SendCommon use Item1 to
            /// find the projector and pass Item2 to OnSetCommand, and SetBtnOnData matches on
            /// Item2.
            /// </summary>
            public List<Tuple<int, int>> MainSlotIndexs = new List<Tuple<int, int>>();

            /// <summary>
            /// Initializes a new instance of the <see cref="InputSelModel"/> class.
            /// </summary>
            /// <param name="c_name">The c_name<see cref="string"/></param>
            /// <param name="c_enabled">The c_enabled<see cref="bool"/></param>
            /// <param name="c_controlAppearance">The c_controlAppearance<see cref="ControlAppearance"/></param>
            public InputSelModel(string c_name, bool c_enabled = true, ControlAppearance c_controlAppearance = ControlAppearance.Secondary)
            {
                // Assigning through the generated properties raises change notification for the
                // bound button.
                Name = c_name;
                Enabled = c_enabled;
                Appearance = c_controlAppearance;
            }
        }
        #endregion

        #region define inner class

        /// <summary>
        /// Holds one projector's controller with its signal and slot lists and selections, read
        /// once in the constructor and used later for building and sending.
        /// </summary>
        private class ControllerModel
        {
            /// <summary>
            /// Set from the bag's Count when added, giving 0, 1, 2 in insertion order; defaults to
            /// 0.
            /// </summary>
            public int MainIndex;
            public ProjectorController Controller;
            /// <summary>
            /// Signal keys with their command values; keys with a comma carry slot card signals.
            /// </summary>
            public List<KeyValuePair<string, int>> SignalDatas;
            /// <summary>
            /// Main input selection read from the projector, used to highlight its button.
            /// </summary>
            public int SignalSelIndex;
            public int Slot1SelIndex;
            public List<KeyValuePair<string, int>> Slot1Datas;
            public int Slot2SelIndex;
            public List<KeyValuePair<string, int>> Slot2Datas;
            public bool IsSingleSlot = true;
            public ControllerModel(
                ProjectorController _controller,
                List<KeyValuePair<string, int>> _datas,
                int _signalIndex,
                int _slot1SelIndex,
                List<KeyValuePair<string, int>> _slot1Datas,
                int _slot2SelIndex,
                List<KeyValuePair<string, int>> _slot2Datas,
                int mainIndex = 0)
            {
                this.Controller = _controller;
                SignalDatas = _datas;
                SignalSelIndex = _signalIndex;
                Slot1SelIndex = _slot1SelIndex;
                Slot1Datas = _slot1Datas;
                Slot2SelIndex = _slot2SelIndex;
                Slot2Datas = _slot2Datas;
                MainIndex = mainIndex;

                // IsSingleSlot becomes false only when the slot 2 list has entries; a null or
                // empty list leaves it true.
                if (_slot2Datas != null && _slot2Datas.Any())
                {
                    IsSingleSlot = false;
                }
            }
        }
        #endregion
    }
}
