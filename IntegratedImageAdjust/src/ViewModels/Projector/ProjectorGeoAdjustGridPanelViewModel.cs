/*
 * Backs the projector geometry grid panel by pairing a native grid calculator with the projector's
 * controller. The native library is initialized in the constructor, or again in UpdateShowData if
 * it is missing, and the finalizer releases it; each native call after that passes
 * _gridCalcHandle. UpdateShowData should run first: it resolves the projector object, reads the
 * warp resolution and geometry mode into SaveInIndex, and derives the corner limits. The send and
 * get methods then use that object and SaveInIndex to choose an obj file and exchange data with
 * the device. Property changes are turned into WeakReferenceMessenger messages, and undo callbacks
 * refresh the undo and redo flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LorviZa.ViewModels.Projector
{
	public partial class ProjectorGeoAdjustGridPanelViewModel : BasePageViewModel
	{
		#region メンバ変数

		/// <summary>
		/// Native grid calculator. The constructor creates it together with _gridCalcHandle, and
		/// UpdateShowData creates it again if it is null.
		/// </summary>
		public IIAGridCalcNative _gridCalcNative;
		/// <summary>
		/// Set by UpdateShowData. Both send methods return early while it is null, and it gives the
		/// object space folder that prefixes the obj file path.
		/// </summary>
		public Model.BaseObject? _baseObject;
		/// <summary>
		/// The same object cast to ProjectorObject, or null if it is not a projector. Its ObjId
		/// selects the ProjectorController, so a null here means a null id in every controller
		/// lookup.
		/// </summary>
		private Model.ProjectorObject? _projectorObject;
		/// <summary>
		/// UpadataDivicesLock sets this to the inverse of the projector's Lock flag; it starts as
		/// true.
		/// </summary>
		[ObservableProperty] private bool _simLock = true;

		#endregion
		/// <summary>
		/// Handle from InitProjectorDeviceLibrary; it stays zero until that call returns, and
		/// FinishLibrary releases it in the finalizer.
		/// </summary>
		public nint _gridCalcHandle = IntPtr.Zero;
		#region ObservableProperty
		[ObservableProperty]
		private bool _geoEnable;
		/// <summary>
		/// Geometry save slot 0 to 2. It picks the manual_Geo_{n}.obj file name and decides whether
		/// a numbered store clears IsManualGeoChanged.
		/// </summary>
		[ObservableProperty]
		private int _saveInIndex;
		[ObservableProperty]
		private bool _hasSelected;
		[ObservableProperty]
		private bool _bezierEnable;
		[ObservableProperty]
		private bool _bezierDisable;
		[ObservableProperty]
		private bool _isVerticalEnable;
		[ObservableProperty]
		private bool _isHorizontalEnable;
		/// <summary>
		/// For the V and H coordinates, only a change to the value itself sends a message, carrying
		/// value, Max and Min together; changing only Max or Min sends nothing.
		/// </summary>
		[ObservableProperty]
		private double _coordinateV_Abs;
		[ObservableProperty]
		private double _coordinateVMax_Abs;
		[ObservableProperty]
		private double _coordinateVMin_Abs;
		[ObservableProperty]
		private double _coordinateH_Abs;
		[ObservableProperty]
		private double _coordinateHMax_Abs;
		[ObservableProperty]
		private double _coordinateHMin_Abs;
		[ObservableProperty]
		private double _coordinateV_Rel;
		[ObservableProperty]
		private double _coordinateVMax_Rel;
		[ObservableProperty]
		private double _coordinateVMin_Rel;
		[ObservableProperty]
		private double _coordinateH_Rel;
		[ObservableProperty]
		private double _coordinateHMax_Rel;
		[ObservableProperty]
		private double _coordinateHMin_Rel;
		/// <summary>
		/// Corner offsets. OnPropertyChanged clamps each one to CornerMin..CornerMax before sending
		/// it.
		/// </summary>
		[ObservableProperty]
		private double _fourCornerLTH;
		[ObservableProperty]
		private double _fourCornerLTV;
		[ObservableProperty]
		private double _fourCornerRTH;
		[ObservableProperty]
		private double _fourCornerRTV;
		[ObservableProperty]
		private double _fourCornerLBH;
		[ObservableProperty]
		private double _fourCornerLBV;
		[ObservableProperty]
		private double _fourCornerRBH;
		[ObservableProperty]
		private double _fourCornerRBV;
		[ObservableProperty]
		private double _cursorSelect;
		[ObservableProperty]
		private Visibility _toolBarVisibility = Visibility.Collapsed;
		[ObservableProperty]
		private Visibility _titleVisibility;
		/// <summary>
		/// Sign factors for mirroring, combined with scale into ScaleX and ScaleY.
		/// </summary>
		private double flipX = 1.0;
		private double flipY = 1.0;
		/// <summary>
		/// Zoom factor with a default of 0.25; the Scale setter keeps it at 0.1 or above.
		/// </summary>
		private double scale = 0.25;
		[ObservableProperty]
		private double scaleX = 1.0;
		[ObservableProperty]
		private double scaleY = 1.0;
		[ObservableProperty]
		private string _devicesName = "";
		[ObservableProperty]
		private int _guideLineGridVerCount = 75;
		[ObservableProperty]
		private int _guideLineGridHorCount = 120;
		[ObservableProperty]
		private int _cornerMax;
		[ObservableProperty]
		private int _cornerMin;
		/// <summary>
		/// Stays at -1 until UpdateShowData reads WarpViewSize from a controller that has a device.
		/// </summary>
		[ObservableProperty]
		private int _resolutionWidth = -1;
		[ObservableProperty]
		private int _resolutionHeight = -1;
		[ObservableProperty]
		private int _flipAngle;
		[ObservableProperty]
		private double _flipCenterX;
		[ObservableProperty]
		private double _flipCenterY;
		[ObservableProperty]
		private bool _undoEnable;
		[ObservableProperty]
		private bool _redoEnable;
		#endregion

		#region Properties
		public double FlipX
		{
			get => flipX;
			set
			{
				SetProperty(ref flipX, value);
				// ScaleX is recomputed on each set, even when SetProperty found no change. For
				// example, FlipX -1 with Scale 0.25 gives ScaleX -0.25, a mirrored quarter-size
				// view.
				ScaleX = FlipX * Scale;
			}
		}
		public double FlipY
		{
			get => flipY;
			set
			{
				SetProperty(ref flipY, value);
				ScaleY = FlipY * Scale;
			}
		}
		public double Scale
		{
			get => scale;
			set
			{
				// A value of 0.05 becomes 0.1. The Scale case in OnPropertyChanged fires only if
				// the stored value actually changed.
				if (value <= 0.1)
				{
					value = 0.1;
				}
				SetProperty(ref scale, value);
				ScaleX = FlipX * Scale;
				ScaleY = FlipY * Scale;
			}
		}
		#endregion

		#region コンストラクタ

		/// <summary>
		/// The field has no initializer, so the null check always passes here, and each instance
		/// initializes its own native library.
		/// </summary>
		public ProjectorGeoAdjustGridPanelViewModel()
		{
			IsActive = true;
			if (_gridCalcNative == null)
			{
				_gridCalcNative = new IIAGridCalcNative();
				_gridCalcHandle = _gridCalcNative.InitProjectorDeviceLibrary();
			}
		}
		~ProjectorGeoAdjustGridPanelViewModel()
		{
			// Runs on the finalizer thread when the instance is collected, releasing the handle
			// taken in the constructor or UpdateShowData.
			_gridCalcNative.FinishLibrary(_gridCalcHandle);
		}
		/// <summary>
		/// デバイス情報のデータ更新 (SimLock true: the device can be edited, as ContentAreaProjectorSettingPageViewModel sets it)
		/// </summary>
		public void UpadataDivicesLock()
		{
			if (_projectorObject == null)
			{
				return;
			}
			// Does nothing until UpdateShowData has found a projector object.
			SimLock = !_projectorObject.Lock;
		}

		/// <summary>プロジェクター情報更新処理</summary>
		/// <param name="strObjId">更新値を取得するプロジェクターオブジェクトID</param>
		public override void UpdateShowData(String strObjId)
		{
			// Restores the native calculator and handle if they are missing, so the native calls
			// below have a handle.
			if (_gridCalcNative == null)
			{
				_gridCalcNative = new IIAGridCalcNative();
				_gridCalcHandle  = _gridCalcNative.InitProjectorDeviceLibrary();
			}
            _baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId);
			_projectorObject = _baseObject as Model.ProjectorObject;
			if (_projectorObject != null)
			{
				DevicesName = _projectorObject.ObjName;
			}
			// Controller lookup keyed by the projector id; it yields null if the object was not a
			// projector or no controller exists.
			var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;

			if (controller != null)
			{
				if (controller.iiaPjDevice is { })
				{
					ResolutionWidth = controller.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
					ResolutionHeight = controller.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;
				}
				// Geometry mode values 3, 4 and 5 map to SaveInIndex 0, 1 and 2. For example,
				// valueIdx 4 gives 1, which is also passed to the native side. Any other value
				// leaves SaveInIndex unchanged.
				var test = controller.GetGeometoryMode();
				if (test is not null && test?.valueIdx >= 3 && test?.valueIdx <= 5)
				{
					SaveInIndex = (int)test?.valueIdx - 3;
					_gridCalcNative.GridManager_SetGeoAdjProjectorSaveIn(_gridCalcHandle, (uint)SaveInIndex);
				}
			}
			// Corner limits come from half the warp height, less one. With a height of 1080,
			// CornerMax is 539 and CornerMin is -539. If the resolution was never read, both stay
			// at -1, so CornerMax is held at 0 and CornerMin becomes 0.
			CornerMax = Math.Max(ResolutionHeight / 2 - 1, 0);
			CornerMin = CornerMax * -1;
		}
		/// <summary>
		/// With storageType 0, the data is sent through GridManager_SendGeoObjData and the geometry
		/// is marked changed. With a nonzero type, it is sent synchronously to that store, followed
		/// by time and grid-number commands. Nothing happens while GeoEnable is false or no object
		/// is loaded.
		/// </summary>
		public void SendGeoWarpData(int storageType = 0, bool refreshPanel = true)
		{
			if (!GeoEnable)
				return;
			if (_baseObject == null)
				return;
			// The file name is appended directly to the object space path. For example,
			// SaveInIndex 2 gives manual_Geo_2.obj.
			var storeFileName = $"manual_Geo_{SaveInIndex}.obj";
			_gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetObjectSpace(_baseObject) + storeFileName);
			var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;

			if (controller is not null && controller.iiaPjDevice is not null)
			{
				if (storageType != 0)
				{
					_gridCalcNative.GridManager_SendGeoObjDataSync(_gridCalcHandle, controller.iiaPjDevice.IRmiaProjector,storageType);
					// The changed flag is cleared only when the store matches the current slot.
					// For example, SaveInIndex 1 with storageType 2 clears it, while storageType 3
					// leaves it set.
					if (SaveInIndex == (storageType - 1))
					{
						controller.IsManualGeoChanged = false;
					}
				}
				else
				{
					if (controller.iiaPjDevice is not null)
					{
						_gridCalcNative.GridManager_SendGeoObjData(_gridCalcHandle, controller.iiaPjDevice.IRmiaProjector,storageType);
					}
					controller.IsManualGeoChanged = true;
				}

				if (storageType != 0)
				{
					// UTC time is sent as six Type 1 values in the order year, month, day, hour,
					// minute, second, under STORE TIME PC{storageType}, for example STORE TIME
					// PC2.
					var time = DateTime.UtcNow;

					string commandName = $"STORE TIME PC{storageType}";
					List<IIAPjCmdValueSetOther> cmdValues = new List<IIAPjCmdValueSetOther>();
					IIAPjCmdValueSetOther year = new IIAPjCmdValueSetOther();
					year.Type = 1;
					year.Value = time.Year;
					cmdValues.Add(year);
					IIAPjCmdValueSetOther month = new IIAPjCmdValueSetOther();
					month.Type = 1;
					month.Value = time.Month;
					cmdValues.Add(month);
					IIAPjCmdValueSetOther date = new IIAPjCmdValueSetOther();
					date.Type = 1;
					date.Value = time.Day;
					cmdValues.Add(date);
					IIAPjCmdValueSetOther hour = new IIAPjCmdValueSetOther();
					hour.Type = 1;
					hour.Value = time.Hour;
					cmdValues.Add(hour);
					IIAPjCmdValueSetOther minute = new IIAPjCmdValueSetOther();
					minute.Type = 1;
					minute.Value = time.Minute;
					cmdValues.Add(minute);
					IIAPjCmdValueSetOther second = new IIAPjCmdValueSetOther();
					second.Type = 1;
					second.Value = time.Second;
					cmdValues.Add(second);
					controller.SetCustomCommandOther("GEOMETRY", commandName, cmdValues.ToArray());

					// Grid counts are taken from the panel plus one, horizontal first. For
					// example, dispOpeHorGridCount 8 is sent as 9. The command is skipped if the
					// panel service is unavailable.
					var pjGridPage = App.GetService<ProjectorGeoAdjustGridPanel>();
					if (pjGridPage is not null)
					{
						List<IIAPjCmdValueSetOther> gridCmdValues = new List<IIAPjCmdValueSetOther>();
						string gridCommandName = $"GRID NUMBER PC{storageType}";
						IIAPjCmdValueSetOther gridHor = new IIAPjCmdValueSetOther();
						gridHor.Type = 1;
						gridHor.Value = pjGridPage.dispOpeHorGridCount+1;
						gridCmdValues.Add(gridHor);
						IIAPjCmdValueSetOther gridVer = new IIAPjCmdValueSetOther();
						gridVer.Type = 1;
						gridVer.Value = pjGridPage.dispOpeVerGridCount+1;
						gridCmdValues.Add(gridVer);
						controller.SetCustomCommandOther("GEOMETRY", gridCommandName, gridCmdValues.ToArray());
					}
						
					// Dispatcher.Invoke runs RefreshGeoData on the UI thread and blocks the caller
					// until it returns.
					if (refreshPanel)
					{
						var viewModel = App.GetService<ProjectorGeoEnableViewModel>();
						if (viewModel is not null)
						{ 
							Application.Current.Dispatcher.Invoke(() =>
							{
								viewModel.RefreshGeoData();
							});
						}
					}
				}
			}
			else
			{
				// When the controller or device is missing, the exception is thrown and caught at
				// once so that it can be logged with its location; the caller sees no exception.
				try
				{
					DebugInfo.GetLocation();
					throw new System.InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
				}
				catch (System.InvalidOperationException ex)
				{
					// 捕捉異常并記錄日志  
					LogUtils.Error(ex);
				}
			}
		}

		/// <summary>
		/// Like SendGeoWarpData with storageType 0, but sent synchronously inside a progress
		/// dialog, and the changed flag is cleared afterwards. It sends no time or grid commands
		/// and logs nothing if the controller is missing.
		/// </summary>
		public void SendGeoWarpDataSync()
		{
			if (!GeoEnable)
				return;
			if (_baseObject == null)
				return;
			//処理中ダイアログを表示して実行
			ProgressBarWindow.ShowDialog(null, () =>
			{
				var storeFileName = $"manual_Geo_{SaveInIndex}.obj";
				_gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetObjectSpace(_baseObject) + storeFileName);
				var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;

				if (controller is not null && controller.iiaPjDevice is not null)
				{
					_gridCalcNative.GridManager_SendGeoObjDataSync(_gridCalcHandle, controller.iiaPjDevice.IRmiaProjector,0);
					controller.IsManualGeoChanged = false;
				}
			}, "");
		}
		public void SendToUnity()
		{
			
		}

		/// <summary>
		/// Loads geometry from the given path into native slot 0, the same slot that
		/// SetGeometryGridData writes.
		/// </summary>
		public void GetGeoObjDataFromFile(string contentAreaGeoSavePath)
		{
			_gridCalcNative.GridManager_GetGeoObjDataFromFile(_gridCalcHandle, 0, contentAreaGeoSavePath);
		}

		#endregion

		#region メソッド

		/// <summary>
		/// モデルから座標操作点を取得
		/// </summary>
		public int GetGeoObjData()
		{
			// Stays -1 if no controller or device was found. Otherwise it holds the native result,
			// assigned inside the dialog action.
			int ret = -1;
			ProgressBarWindow.ShowDialog(null, () =>
			{
				var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;

				if (controller is not null && controller.iiaPjDevice is not null)
				{
					ret = _gridCalcNative.GridManager_GetGeoObjData(_gridCalcHandle, controller.iiaPjDevice.IRmiaProjector);
				}
			}, "");
			// All points are refreshed after the dialog, whether or not the read took place.
			_gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
			return ret;
		}

		public void SetGeometryGridData(RmiaPosition2D[] warpData, uint count)
		{
			// Writes the supplied points into native slot 0, passing count as given alongside the
			// array.
			_gridCalcNative.GridManager_SetGeometryGridData(_gridCalcHandle, 0, warpData, count);
		}

		/// <summary>
		/// 座標操作有効
		/// </summary>
		/// <param name="enable">有効/無効</param>
		public void SetCoordinateEnable(bool enable)
		{
			//照射要求
			TransferValueMessage<bool> msg = new(enable);
			// Only broadcasts the flag; no state in this view model changes.
			WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoCoordinateEnable);
		}
		public void SetFlipAngle(int flipAngle)
		{
			FlipAngle = flipAngle;
		}
		/// <summary>プロパティ変更イベントの発生時に実行する処理を記述します</summary>
		/// <param name="e">プロパティの変更情報</param>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The base call raises PropertyChanged before any of the messages below are sent.
			base.OnPropertyChanged(e);

			switch (e.PropertyName)
			{
				case nameof(Scale):
					{
						var control = App.GetService<ProjectorGeoAdjustGridPanel>();
						control?.SetOpePointScale(Scale);
						// Scale is applied to the grid panel's operation points and also stored in
						// ProjectManager.ManualGeoScale.
						ProjectManager.GetInstance().ManualGeoScale = Scale;
						break;
					}
				case nameof(CoordinateV_Abs):
					{
						//照射要求
						TransferValueMessage<double[]> msg = new([CoordinateV_Abs, CoordinateVMax_Abs, CoordinateVMin_Abs]);
						WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoCoordinateVAbs);
						break;
					}
				case nameof(CoordinateH_Abs):
					{
						//照射要求
						TransferValueMessage<double[]> msg = new([CoordinateH_Abs, CoordinateHMax_Abs, CoordinateHMin_Abs]);
						WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoCoordinateHAbs);
						break;
					}
				case nameof(CoordinateV_Rel):
					{
						//照射要求
						TransferValueMessage<double[]> msg = new([CoordinateV_Rel, CoordinateVMax_Rel, CoordinateVMin_Rel]);
						WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoCoordinateVRel);
						break;
					}
				case nameof(CoordinateH_Rel):
					{
						//照射要求
						TransferValueMessage<double[]> msg = new([CoordinateH_Rel, CoordinateHMax_Rel, CoordinateHMin_Rel]);
						WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoCoordinateHRel);
						break;
					}
				// An out-of-range value is replaced by the limit, and that assignment re-enters
				// this handler, which sends the limit. For example, with CornerMax 539, setting
				// 600 stores 539 and sends 539, so only in-range values are ever sent.
				case nameof(FourCornerLTH):
					if (FourCornerLTH > CornerMax)
					{
						FourCornerLTH = CornerMax;
						break;
					}
					if (FourCornerLTH < CornerMin)
					{
						FourCornerLTH = CornerMin;
						break;
					}
					SendFourCornerLTH();
					break;
				case nameof(FourCornerLTV):
					if (FourCornerLTV > CornerMax)
					{
						FourCornerLTV = CornerMax;
						break;
					}
					if (FourCornerLTV < CornerMin)
					{
						FourCornerLTV = CornerMin;
						break;
					}
					SendFourCornerLTV();
					break;
				case nameof(FourCornerRTH):
					if (FourCornerRTH > CornerMax)
					{
						FourCornerRTH = CornerMax;
						break;
					}
					if (FourCornerRTH < CornerMin)
					{
						FourCornerRTH = CornerMin;
						break;
					}
					SendFourCornerRTH();
					break;
				case nameof(FourCornerRTV):
					if (FourCornerRTV > CornerMax)
					{
						FourCornerRTV = CornerMax;
						break;
					}
					if (FourCornerRTV < CornerMin)
					{
						FourCornerRTV = CornerMin;
						break;
					}
					SendFourCornerRTV();
					break;
				case nameof(FourCornerLBH):
					if (FourCornerLBH > CornerMax)
					{
						FourCornerLBH = CornerMax;
						break;
					}
					if (FourCornerLBH < CornerMin)
					{
						FourCornerLBH = CornerMin;
						break;
					}
					SendFourCornerLBH();
					break;
				case nameof(FourCornerLBV):
					if (FourCornerLBV > CornerMax)
					{
						FourCornerLBV = CornerMax;
						break;
					}
					if (FourCornerLBV < CornerMin)
					{
						FourCornerLBV = CornerMin;
						break;
					}
					SendFourCornerLBV();
					break;
				case nameof(FourCornerRBH):
					if (FourCornerRBH > CornerMax)
					{
						FourCornerRBH = CornerMax;
						break;
					}
					if (FourCornerRBH < CornerMin)
					{
						FourCornerRBH = CornerMin;
						break;
					}
					SendFourCornerRBH();
					break;
				case nameof(FourCornerRBV):
					if (FourCornerRBV > CornerMax)
					{
						FourCornerRBV = CornerMax;
						break;
					}
					if (FourCornerRBV < CornerMin)
					{
						FourCornerRBV = CornerMin;
						break;
					}
					SendFourCornerRBV();
					break;
				// The cursor selection is forwarded as a single value on its own token.
				case nameof(CursorSelect):
					{
						TransferValueMessage<double> msg = new(CursorSelect);
						WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorGeoOptCursor);
						break;
					}
			}
			// Keeps execution from falling into the local functions below.
			return;

			// Each corner is sent on its own token, so the receivers only see the corner that
			// changed.
			void SendFourCornerLTH()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerLTH);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerLTH);
			}
			void SendFourCornerLTV()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerLTV);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerLTV);

			}
			void SendFourCornerRTH()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerRTH);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerRTH);
			}
			void SendFourCornerRTV()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerRTV);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerRTV);
			}
			void SendFourCornerLBH()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerLBH);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerLBH);
			}
			void SendFourCornerLBV()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerLBV);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerLBV);

			}
			void SendFourCornerRBH()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerRBH);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerRBH);
			}
			void SendFourCornerRBV()
			{
				//照射要求
				TransferValueMessage<double> msg = new(FourCornerRBV);
				WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeo4CornerRBV);

			}
		}

		/// <summary>
		/// The base result is passed through unchanged; only the two flags are recomputed from
		/// UndoUtils counts.
		/// </summary>
		public override int OnUndoCallback(object recipient, UndoHistory message)
		{
			var curId = base.OnUndoCallback(recipient, message);
			UndoEnable = UndoUtils.UndoCount() > 0;
			RedoEnable = UndoUtils.RedoCount() > 0;
			return curId;
		}

		/// <summary>
		/// Same flag refresh as OnUndoCallback, here after any change to the undo history.
		/// </summary>
		public override int OnChangeUndoHistory()
		{
			var curId = base.OnChangeUndoHistory();
			 
			UndoEnable = Utilities.UndoUtils.UndoCount() > 0;
			RedoEnable = Utilities.UndoUtils.RedoCount() > 0;
			return curId;
		}
		#endregion
	}
}
