/*
 * Reacts to a selection change in the left device tree. It first broadcasts messages that
 * unregister listeners and ask for projector module state to be stored. It then marks the new node
 * as current and rebuilds the selected-ID list from the whole tree for the controller layer. With
 * one or no selection it resizes the floating window and navigates the right panel by device type;
 * on success it sets the menus, test patterns and stack list, and on failure it restores the
 * previous node. With several selections it disables the single-object controls and shows the
 * empty page.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Service;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using LorviZa.Utilities;

namespace LorviZa.ViewModels {
  public partial class GeometryLeftViewModel : BasePageViewModel
  {
    /// <summary>
    /// obj must be a RoutedPropertyChangedEventArgs&lt;object&gt; whose NewValue and OldValue are
    /// TreeNodeViewModel instances, or the casts below throw InvalidCastException.
    /// </summary>
    private async Task SelectionChangeAsync(object obj)
    {
      //ブロック削除し失敗した場合の、Storage保存処理をスキップします
      WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAll);
      WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAllRootPanel);
      WeakReferenceMessenger.Default.Send<string, string>("LeftTree", MessageToken.ProjectorModuleStoreConfirm);

      if (null != obj)
      {
        RoutedPropertyChangedEventArgs<object> args = (RoutedPropertyChangedEventArgs<object>)obj;
        TreeNodeViewModel selectedNode = (TreeNodeViewModel)args.NewValue;
        //セカンドレベル以下を選択した場合は選択状態を初期化
        if (HasSecondLevel && null != selectedNode)
        {
          // ResetSelection runs before the two flags are set, so the new node's flags are the last
          // ones written.
          ResetSelection(selectedNode);
          selectedNode.IsCurrentSelected = true;
          selectedNode.IsSelect = true;

          UpdateShiftAnchorNode?.Invoke(selectedNode);
        }

        // 表面上の選択情報を更新
        ListSelected.Clear();
        // The list is rebuilt from the whole DeviceCollection, not only from the new node, so its
        // Count decides between the single and multiple branches below.
        CollectSelectedStrings(DeviceCollection, ListSelected, null);

        // Contorller層に選択情報を伝達
        MasterDataManager.Default.SetMultiControlObject(ListSelected);

        // 単体選択or複数選択
        if (ListSelected.Count <= 1)
        {
          // --単体選択--

          // 実際の遷移可/不可結果
          bool isNavigationSucceeded = true;
          // 選択したオブジェクト
          string dbgName = "";
          // dbgName is used as the page name only when ListSelected is empty.
          if (null != selectedNode)
          {
            dbgName = selectedNode.DeviceType.ToString();
          }
          else
          {
            dbgName = "EmptyPage";// 空に出来る筈が無いのでデフォルト遷移先
          }

          // Gives "1" for projector, projector group, both contents outline types and media, and
          // "0" otherwise; a null node also gives "0" because every ?. comparison is false.
          string winSizeMode = "0";
          // 各デバイスにより、遷移可/不可判定を行う
          if (selectedNode?.DeviceType == ObjectTypes.Projector ||
            selectedNode?.DeviceType == ObjectTypes.ProjectorGroup ||
            selectedNode?.DeviceType == ObjectTypes.ContentsOutlineProjector ||
            selectedNode?.DeviceType == ObjectTypes.ContentsOutlineFMP ||
            selectedNode?.DeviceType == ObjectTypes.Media)
          {
            winSizeMode = "1";
          }
          else
          {
            winSizeMode = "0";
          }
          
          WeakReferenceMessenger.Default.Send<string, string>(winSizeMode, MessageToken.FloatingWinChangeSize);

          if (ListSelected.Count != 0)
          {
            TreeNodeViewModel findTreeNode = null;
            // With one selected ID, the page comes from the type of the tree node that holds that
            // ID, which need not be selectedNode. If no node is found, isNavigationSucceeded stays
            // true.
            TreeNodeViewModel hitObjectNode = FindObjectInTree(DeviceCollection, ListSelected[0], ref findTreeNode);

            if (null != hitObjectNode)
            {
              isNavigationSucceeded = PageUtilities.RightPanelNavigatePage(hitObjectNode.DeviceType.ToString(),
                ListSelected[0], true);
            }
          }
          else
          {
            // With no selected IDs, a null node navigates to "EmptyPage" with a null object ID.
            isNavigationSucceeded = PageUtilities.RightPanelNavigatePage(dbgName, selectedNode?.ObjectID, true);
          }

          // 空なら右エリアを使わない
          if (null == selectedNode)
          {
            ImageControlEnable = false;

            // 単体選択が可能な状態だった場合、かつ空を選択した場合、スタック情報を初期化する必要がある
            ResetStackList();
          }
          // 遷移失敗なら選択状態を戻す
          else if (false == isNavigationSucceeded)
          {
            // Uiからの選択が時間差になる時があるので、先入観入れるのはよくない
            selectedNode.IsCurrentSelected = false;

            // On failure the new node loses IsCurrentSelected and the previous node (OldValue)
            // gets it back, if there was one.
            selectedNode = (TreeNodeViewModel)args.OldValue;
            if (null != selectedNode)
            {
              selectedNode.IsCurrentSelected = true;
            }
          }
          // 遷移成功なら、下記処理を行う
          else
          {
            // 遷移成功なのに遷移失敗する可能性がある処理が終わったので、ここ前提として記述を続ける

            // テストパターンの結果リストをクリアしておく
            TestPatternList.Clear();

            // 単一選択しているObjIdを一時保存
            _selectedObjId = selectedNode.ObjectID;
            // スタックは、TreeNode単位、デバイス単位の管理情報が必要
            _selectedNodeId = selectedNode.TreeNodeId;

            // メッセージ出力
            if (false == this._statusChkSkipFlg)
            {
              // _statusChkSkipFlg suppresses a single status update: it is cleared right after, so
              // only the next successful selection is skipped.
              this.UpdateStatus("", false);
            }
            this._statusChkSkipFlg = false;

            // テキスト入力系枠の表示/クリア初期化(★本来DataBindするべき)
            // ↓デバイスの型を判断してエリア表示/クリア書き込み系
            if (selectedNode.DeviceType == ObjectTypes.ProjectorGroup || selectedNode.DeviceType == ObjectTypes.ContentsOutlineFMP)
            {
              ClearMarkerAndGeo();// クリアしないといけないが、初期化タイミングを洗い出して、表示しなければいけない部分下だけを記述しないといけない
            }

            // テストパターン結果リスト取得
            ProjectorController pc = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _selectedObjId);
            // If GetController returns null, pc is null and TestPatternList stays empty after the
            // Clear above.
            List<IIAPjCmdValueSet> currentTestPatternList = pc?.TestPatternList;
            if (null != currentTestPatternList)
            {
              foreach (IIAPjCmdValueSet valueSet in currentTestPatternList)
              {
                // Each entry becomes a (valueIdx, valueName) pair.
                TestPatternList.Add(new KeyValuePair<int, string>(valueSet.valueIdx, valueSet.valueName));
              }
            }

            // 投映系メニューを表示してよいデバイスなら
            if (selectedNode.DeviceType == ObjectTypes.Projector ||
                selectedNode.DeviceType == ObjectTypes.ProjectorGroup ||
                selectedNode.DeviceType == ObjectTypes.ContentsOutlineProjector)
            {
              // テスト投影が可能
              BasicControlEnable = true;
            }
            else
            {
              BasicControlEnable = false;
            }
            // 画像補正系メニューを表示してよいデバイスなら
            if (selectedNode.DeviceType == ObjectTypes.Projector ||
                selectedNode.DeviceType == ObjectTypes.Camera ||
                selectedNode.DeviceType == ObjectTypes.Media ||
                selectedNode.DeviceType == ObjectTypes.ProjectorGroup ||
                selectedNode.DeviceType == ObjectTypes.ContentsOutlineProjector)
            {
              ImageControlEnable = true;
            }
            else
            {
              ImageControlEnable = false;
            }

            //コンテンツエリアか判定
            if(selectedNode.DeviceType == ObjectTypes.ContentsOutlineProjector)
            {
              // The stack list is updated only for a contents outline projector; every other
              // device type resets it.
              UpdateStackList();
              // Storageにデータが残り続け無いように、空にすると戻る時に困るので初回分は残っている
              // 無条件で実行して良いかな...とりあえず、空にしない限り問題は起こってないのでケアしない
              // ここでstorageを空にすると、遷移のタイミングで再調達しないといけなくなり、設計が複雑になる
            }
            else
            {
              ResetStackList();
            }

            // みんな大好きテストパターン
            if (selectedNode.DeviceType == ObjectTypes.Projector || selectedNode.DeviceType == ObjectTypes.ContentsOutlineProjector)
            {
              // SelectableTestPatternsを設定してもらう
              IsFMPTestPattern = false;
              // IsFMPTestPattern is set before the sort call in both branches. Device types not
              // listed here, such as ContentsOutlineFMP, leave the test pattern settings
              // unchanged.
              ProjectorTestPatternSort();
            }
            else if (selectedNode.DeviceType == ObjectTypes.Camera ||
                     selectedNode.DeviceType == ObjectTypes.ProjectorGroup ||
                     selectedNode.DeviceType == ObjectTypes.Media)
            {
              // SelectableTestPatternsを設定してもらう
              IsFMPTestPattern = true;
              ProjectorTestPatternSort();
            }
          }
        }
        else
        {
          // Stack候補は単体選択時のみ操作可能とする
          StackControlEnable = false;

          // ベーシックコントロール系操作可能状態リセット（全てエリア非表示処理）
          ImageControlEnable = false;

          // In multi-selection, image controls come back only when the selection contains a
          // projector.
          if (HasProjectorInSelected(ListSelected))
          {
            ImageControlEnable = true;
          }
          // 画面遷移
          PageUtilities.RightPanelNavigatePage("EmptyPage", null, true);
        }
      }
    }
  }
}
