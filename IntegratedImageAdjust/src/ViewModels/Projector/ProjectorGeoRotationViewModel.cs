/*
 * Holds the rotation angle and auto-reduce flag for a projector's geometry correction, in either
 * keystone or four-corner mode, and keeps them in step with a shared WarpAdjustData record, the
 * panel and the undo history. SetFmpGeoKeystone must run first: it picks the mode, finds or
 * creates the record in the current save-in slot, and loads its values with IsInit set so that no
 * undo is recorded. After that, each property change is snapped, sent on the messenger token of
 * the current mode, written to the record and pushed as an undo entry. Incoming messages for the
 * shown device either overwrite the angle or reload everything, and a slider drag is folded into
 * one undo entry.
 */
using System;

using LorviZa.Service;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using IIAController.Controller;
using log4net.Repository.Hierarchy;

namespace LorviZa.ViewModels.Projector
{
	/// <summary>
	/// [ALIGN/四面補正/キーストーン]回転
	/// </summary>
	public partial class ProjectorGeoRotationViewModel : BasePageViewModel
	{
		/// <summary>
		/// 画面上の表示データ
		/// </summary>
		[ObservableProperty]
		private double _rotateDegree;

		/// <summary>
		/// [ALIGN/第二アイコン]自動縮小
		/// </summary>
		[ObservableProperty]
		private bool _isAutoRecuction;

		/// <summary>
		/// Chooses which pair of fields in _data and which messenger tokens every handler uses; it
		/// is set only by SetFmpGeoKeystone.
		/// </summary>
		private bool _isKeyStone;

		/// <summary>
		/// Device id of the loaded projector; incoming messages are ignored unless it is the
		/// current object. It keeps its previous value when no id is shown.
		/// </summary>
		string _projectId = "";

		/// <summary>
		/// Undo entry opened by SliderMouseDown and completed or dropped by SliderMouseUp; it is
		/// null when no drag is in progress.
		/// </summary>
		private UndoPropertyValue sliderUndoPropertyValue;

		public ProjectorGeoRotationViewModel()
		{
			// Setting IsActive runs OnActivated, so the message handlers are registered as soon as
			// the view model is built.
			IsActive = true;
		}


		/// <summary>
		/// アクティブ状態になったときのみ受信を行うのでいい
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();

			// Each handler is keyed by a string token and is removed again in OnDeactivated, so
			// messages are handled only while the view model is active.
			WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel,
			   (o, m) =>
			   {
				   refresh4CornerRotation(m);
			   });

			WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel,
			   (o, m) =>
			   {
				   refreshKeyStoneRotation(m);
			   });

			WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio,
				(o, m) =>
				{
					refreshAspectRatio(m);
				});

			WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn,
				(o, m) =>
				{
					refreshSaveIn(m);
				});

			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ProjectorGeoReload,
				(o, m) =>
				{
					// The reload message carries no value. A dummy zero is passed because
					// refreshSaveIn does not read the value and simply reloads.
					refreshSaveIn(new TransferValueMessage<int>(0));
				});



		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();

			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoAspectRatio);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ProjectorGeoReload);
		}

		protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == "RotateDegree")
			{
				// Snaps the angle to a 0.05 grid. For example, 1.237 rounds to 1.24; divided by 5
				// that gives 0.248, which rounds to 0.25, and times 5 gives 1.25. Working in
				// decimal keeps the two-place rounding exact.
				decimal val = (decimal)RotateDegree;
				val = Math.Round(val, 2, MidpointRounding.AwayFromZero);
				val = val / 5;
				val = Math.Round(val, 2, MidpointRounding.AwayFromZero);
				val = val * 5;

				// Assigning a different snapped value raises RotateDegree again; that nested pass
				// sends the panel message and records undo, so this pass stops here.
				if ((double)val != RotateDegree)
				{
					RotateDegree = (double)val;
					return;
				}

				// Only a value already on the grid reaches this point, so the panel receives
				// snapped angles.
				var msg = new TransferValueMessage<double>(RotateDegree);

				//キーストーンの場合とFMPの場合で送信するメッセージを変更する
				if (_isKeyStone)
				{
					WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoKeyStoneRotation);
				}
				else
				{
					WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerRotation);
				}
			}
			else if (e.PropertyName == "IsAutoRecuction")
			{
				var msg = new TransferValueMessage<bool>(IsAutoRecuction);

				//キーストーンの場合とFMPの場合で送信するメッセージを変更する
				if (_isKeyStone)
				{
					WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
				}
				else
				{
					WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerAutoReduce);
				}
			}

			// Skipped while SetFmpGeoKeystone loads values (IsInit) and when inactive. Both
			// properties are recorded in one entry even if only one changed. The old values are
			// taken from _data before it is overwritten, so _data holds the last committed state.
			if (!IsInit && IsActive)
			{
				UndoPropertyValueList undoList = new UndoPropertyValueList();

				UndoPropertyValue undoPropertyValue = null;

				if (_isKeyStone)
				{
					undoPropertyValue = CreateUndoPropertyHistory("IsAutoRecuction", _data.KeyStoneRotationAuto, IsAutoRecuction);
					undoList.PropertyValues.Add(undoPropertyValue);

					undoPropertyValue = CreateUndoPropertyHistory("RotateDegree", _data.KeyStoneRotation, RotateDegree);
					undoList.PropertyValues.Add(undoPropertyValue);

					_data.KeyStoneRotationAuto = IsAutoRecuction;
					_data.KeyStoneRotation = RotateDegree;
				}
				else
				{
					undoPropertyValue = CreateUndoPropertyHistory("IsAutoRecuction", _data.FourCornerRotationAuto, IsAutoRecuction);
					undoList.PropertyValues.Add(undoPropertyValue);

					undoPropertyValue = CreateUndoPropertyHistory("RotateDegree", _data.FourCornerRotation, RotateDegree);
					undoList.PropertyValues.Add(undoPropertyValue);

					_data.FourCornerRotationAuto = IsAutoRecuction;
					_data.FourCornerRotation = RotateDegree;
				}

				// OwnerUIParts lets OnUndoCallback recognise its own entries and apply only those.
				undoList.OwnerUIParts = this;
				UndoUtils.Add(undoList);
			}
		}

		private WarpAdjustData _data = new WarpAdjustData();
		/// <summary>
		/// キーストーンか4隅補正かを設定
		/// </summary>
		/// <param name="isKeyStone"></param>
		public void SetFmpGeoKeystone(bool isKeyStone)
		{
			// The mode must be set before the property assignments below, because
			// OnPropertyChanged picks tokens and fields by it.
			_isKeyStone = isKeyStone;

			// The device shown in the right floating window decides which projector's data is
			// loaded. If that view model is missing, Id stays empty.
			RightFloatingWindowViewModel rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
			string Id = string.Empty;
			if (rightFloatingWindowViewModel != null)
			{
				Id = rightFloatingWindowViewModel.ShowDeviceId;
				if (!string.IsNullOrEmpty(Id))
				{
					_projectId = Id;
				}
			}

			ProjectorObject obj = MasterDataManager.Default.GetObject(Id) as ProjectorObject;
			// If no projector is found, _data keeps whatever record it held before, starting with
			// the blank one made at construction.
			if (obj != null)
			{
				// The slot chosen by GeoSaveInIndex is first filled with an empty history, so the
				// search below has a history to scan.
				if (obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex] == null)
				{
					obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
				}

				bool isFind = false;
				foreach (var item in obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex].AdjustDataList)
				{
					if (item.AdjustDataType == AdjustDataTypes.WarpData)
					{
						// The first Warp entry in the history is taken as the live data, and later
						// edits change it in place. If there is none, a new _data is added instead,
						// so one WarpAdjustData is shared between this view model and the history.
						_data = item as WarpAdjustData;
						isFind = true;
						break;
					}
				}

				if (!isFind)
				{
					_data = new WarpAdjustData();
					_data.AdjustDataType = AdjustDataTypes.WarpData;
					obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(_data);
				}
			}

			// IsInit suppresses undo recording and the writes to _data while the stored values are
			// loaded into the properties.
			IsInit = true;

			if (isKeyStone)
			{
				IsAutoRecuction = _data.KeyStoneRotationAuto;
				RotateDegree = _data.KeyStoneRotation;

				var msg = new TransferValueMessage<bool>(IsAutoRecuction);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
			}
			else
			{
				IsAutoRecuction = _data.FourCornerRotationAuto;
				RotateDegree = _data.FourCornerRotation;

				var msg = new TransferValueMessage<bool>(IsAutoRecuction);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerAutoReduce);
			}

			//値を強制的に変えて、その後送信 絶対に強制的に送信が必要。
			RotateDegree = RotateDegree + 0.0000001;

			// The nudge above changes the value, so the property change runs. Snapping then brings
			// it back: for example, 1.25 plus 0.0000001 snaps to 1.25, and the nested pass sends
			// the rotation message even when the loaded angle equals the old one. IsInit is
			// cleared only after that, so nothing is recorded.
			IsInit = false;
		}

		/// <summary>
		/// ４隅補正で回転を更新するメッセージを受けた場合
		/// </summary>
		/// <param name="msg"></param>
		private void refresh4CornerRotation(TransferValueMessage<double> msg)
		{
			// Messages for a different device are dropped. The angle is then applied only in
			// four-corner mode, and assigning it records undo and updates _data just like a user
			// edit.
			if (!Utilities.Utilities.IsCurrentObject(_projectId))
			{
				return;
			}

			//４隅補正で、キーストーンの場合以外を受け入れる
			if (!_isKeyStone)
			{
				RotateDegree = msg.TValue;
			}
		}

		/// <summary>
		/// キーストーンで回転を更新するメッセージを受けた場合
		/// </summary>
		/// <param name="msg"></param>
		private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
		{
			// Same device filter as refresh4CornerRotation, but only keystone mode takes the
			// value.
			if (!Utilities.Utilities.IsCurrentObject(_projectId))
			{
				return;
			}

			//キーストーンの場合のみ受け入れる
			if (_isKeyStone)
			{
				RotateDegree = msg.TValue;
			}
		}

		/// <summary>
		/// アスペクト比が変更され、変更直後に値を渡されたとき、データを反映させる
		/// </summary>
		/// <param name="msg"></param>
		private void refreshAspectRatio(TransferValueMessage<int> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(_projectId))
			{
				return;
			}

			// A new aspect ratio resets the angle to 0, which is sent to the panel and recorded
			// like any other change.
			RotateDegree = 0;
		}

		/// <summary>
		/// SaveIn値が変更されたときは最新値に更新する
		/// </summary>
		/// <param name="msg"></param>
		private void refreshSaveIn(TransferValueMessage<int> msg)
		{
			// Reloads from the save-in slot now selected, keeping the current mode; the message
			// value is not used.
			if (!Utilities.Utilities.IsCurrentObject(_projectId))
			{
				return;
			}

			//最新値に更新する
			SetFmpGeoKeystone(_isKeyStone);
		}

		/// <summary>
		/// UndoRedo用の差分データを作成
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="oldValue"></param>
		/// <param name="newVlaue"></param>
		/// <returns></returns>
		private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
		{
			UndoPropertyValue propertyValue = new UndoPropertyValue();

			propertyValue.OwnerUIParts = this;
			propertyValue.PropertyName = propertyName;

			// The slot is chosen by the runtime type of oldValue, and newVlaue is cast to that
			// same type, so both must share it. Any other type, or a null oldValue, leaves both
			// values unset.
			if (oldValue is int)
			{
				propertyValue.OldValue.IntValue = (int)oldValue;
				propertyValue.NewValue.IntValue = (int)newVlaue;
			}
			else if (oldValue is bool)
			{
				propertyValue.OldValue.BoolValue = (bool)oldValue;
				propertyValue.NewValue.BoolValue = (bool)newVlaue;
			}
			else if (oldValue is double)
			{
				propertyValue.OldValue.DoubleValue = (double)oldValue;
				propertyValue.NewValue.DoubleValue = (double)newVlaue;
			}
			else if (oldValue is string)
			{
				propertyValue.OldValue.StringValue = oldValue as string;
				propertyValue.NewValue.StringValue = newVlaue as string;
			}

			return propertyValue;
		}

		/// <summary>
		/// Undo用の値をセットする
		/// </summary>
		/// <param name="propertyValue"></param>
		/// <param name="newVlaue"></param>
		/// <returns></returns>
		private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
		{
			// Returns -1 when the new value equals the one captured at the start, so the caller
			// can skip adding an entry. It returns 0 otherwise, including for types it does not
			// handle.
			if (newVlaue is int)
			{
				propertyValue.NewValue.IntValue = (int)newVlaue;
				if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
				{
					return -1;
				}
			}
			else if (newVlaue is bool)
			{
				propertyValue.NewValue.BoolValue = (bool)newVlaue;
				if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
				{
					return -1;
				}
			}
			else if (newVlaue is double)
			{
				propertyValue.NewValue.DoubleValue = (double)newVlaue;
				if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
				{
					return -1;
				}
			}
			else if (newVlaue is string)
			{
				propertyValue.NewValue.StringValue = newVlaue as string;
				if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
				{
					return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Ctrl+Z/Yのリクエストを受け取る
		/// </summary>
		/// <param name="recipient">受取先オブジェクト</param>
		/// <param name="message">Undo/Redoするオブジェクト</param>
		/// <returns>int</returns>
		public override int OnUndoCallback(object recipient, UndoHistory message)
		{
			//自分のオブジェクトではなかったので、情報取得よろしく。
			if (message.OwnerUIParts != this)
			{
				// Entries owned by other view models are ignored. For its own entries, Undo
				// applies OldValue and Redo applies NewValue.
				return 0;
			}
			if (message is UndoPropertyValueList)
			{
				var undoProperty = message as UndoPropertyValueList;
				if (undoProperty != null)
				{
					// Each assignment goes through OnPropertyChanged, so the values are snapped,
					// sent to the panel and written to _data just as in a normal edit.
					foreach (var h in undoProperty.PropertyValues)
					{
						if (h.PropertyName == "IsAutoRecuction")
						{
							if (undoProperty.DataType == HistoryType.Undo)
							{
								IsAutoRecuction = h.OldValue.BoolValue;
							}
							else
							{
								IsAutoRecuction = h.NewValue.BoolValue;
							}
						}
						else if (h.PropertyName == "RotateDegree")
						{
							if (undoProperty.DataType == HistoryType.Undo)
							{
								RotateDegree = h.OldValue.DoubleValue;
							}
							else
							{
								RotateDegree = h.NewValue.DoubleValue;
							}
						}
					}
				}
				else
				{
					try
					{
						DebugInfo.GetLocation();
						throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
					}
					catch (InvalidOperationException ex)
					{
						LogUtils.Error(ex);
					}
				}
			}

			return 0;
		}

		/// <summary>
		///  スライダー用/ドラックイベントのダウン
		/// </summary>
		/// <param name="sliderType">RotateDegree</param>
		[RelayCommand]
		private void SliderMouseDown(string sliderType)
		{
			// Undo機能のロック開始
			UndoUtils.Lock();

			// Lock is paired with UnLock in SliderMouseUp. The old value comes from _data, the
			// last committed angle, rather than from the displayed property.
			if (sliderType == "RotateDegree")
			{
				double oldValue = 0;

				if (_isKeyStone)
				{
					oldValue = _data.KeyStoneRotation;
				}
				else
				{
					oldValue = _data.FourCornerRotation;
				}

				sliderUndoPropertyValue = CreateUndoPropertyHistory("RotateDegree", oldValue, RotateDegree);
			}
		}

		/// <summary>
		///  スライダー用/ドラックイベントのアップ
		///  sliderTypeで判定
		/// </summary>
		/// <param name="sliderType">RotateDegree</param>
		[RelayCommand]
		private void SliderMouseUp(string sliderType)
		{
			// Without a matching mouse-down there is nothing to commit.
			if (sliderUndoPropertyValue == null)
			{
				return;
			}

			int savesult = 0;

			// Undo機能のロックを開放し、まとめてひとつのUndoで処理
			UndoUtils.UnLock();

			// sliderType
			if (sliderType == "RotateDegree")
			{
				// A drag that ends on its starting angle yields -1 and adds no entry.
				savesult = UpdateNewPropertyHistory(sliderUndoPropertyValue, RotateDegree);
			}

			// 値に変化がある時はUndo/Redoのバッファに追加
			if (savesult == 0)
			{
				UndoUtils.Add(new UndoPropertyValueList()
				{
					PropertyValues = { sliderUndoPropertyValue },
					OwnerUIParts = this
				});
			}

			// Cleared so that the next drag starts a fresh entry.
			sliderUndoPropertyValue = null;
		}
	}
}
