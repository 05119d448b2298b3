/*
 * Keeps a projector's geometric-adjust display options (grid, cursor, guide lines, control points,
 * coordinates, aspect ratio, flips) in step with the on-screen grid panel, the projector
 * controller and the stored warp-adjust record. Selecting an object loads that object's record for
 * the current save slot into the bindable properties while change handling is suppressed. After
 * that, each property change drives the panel and controller and writes the option values back
 * into the record. Values that other views broadcast reach it through the default messenger, but
 * only while the message concerns the object currently shown. Aspect-ratio changes are also
 * recorded for undo and replayed through the undo callback.
 */
using System;
using System.Linq;
using System.Windows;
using static LorviZa.Model.ProjectorObject;
using MessageBox = System.Windows.MessageBox;

using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using static System.Net.WebRequestMethods;
using System.Net.WebSockets;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Color = System.Drawing.Color;
using Brushes = System.Drawing.Brushes;
using System.Windows.Resources;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Views.Pages.Projector;
using System.Windows.Controls;
using static LorviZa.Views.Pages.Projector.ProjectorGeoAdjustGridPanel;
using LorviZa.Model;
using LorviZa.Views.Pages;
using LorviZa.Models;
using LorviZa.ViewModels.Camera;
using System.Runtime.CompilerServices;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;

namespace LorviZa.ViewModels.Projector
{
	public partial class ProjectorGeoOptionViewModel : BasePageViewModel
	{
		#region Variables
		// ProjectorGeoOptionViewModel object ID
		[ObservableProperty]
		private string _strObjId = "";

		[ObservableProperty]
		private bool _isShowGrid;
		[ObservableProperty]
		private bool _isShowCursor;
		[ObservableProperty]
		private bool _isShowGuide = true;
		[ObservableProperty]
		private bool _isShowOpePoint;
		[ObservableProperty]
		private bool _isShowCoordinate;
		/// <summary>
		/// Zero-based coordinate mode; the panel receives this value plus one, and 0 there means
		/// coordinates are hidden.
		/// </summary>
		[ObservableProperty]
		private int _coordinateIdx;
		[ObservableProperty]
		private bool _isFlipV;
		[ObservableProperty]
		private bool _isFlipH;
		/// <summary>
		/// Index 0 to 7 into getColorVal and WColorkItems, which share the same order; any other
		/// value produces color 0 in getColorVal.
		/// </summary>
		[ObservableProperty]
		private int _gridColorIdx;
		/// <summary>
		/// Only its change notification is used, as a trigger to resend the grid; the counts
		/// actually sent come from the panel.
		/// </summary>
		[ObservableProperty]
		private int _gridNumHor = 2;
		[ObservableProperty]
		private int _gridNumVer = 2;
		/// <summary>
		/// Only used as a trigger: a change resends the cursor and grid points while the cursor is
		/// shown.
		/// </summary>
		[ObservableProperty]
		private double _cursorSelect;
		/// <summary>
		/// Taken from the record's IsGeoEnable (1 means true) or from the enable message; cursor
		/// display and the grid points sent depend on it.
		/// </summary>
		[ObservableProperty]
		private bool _isEnable;
		[ObservableProperty]
		private Visibility _projectionSettingVisibility;
		[ObservableProperty]
		private Visibility _aspectRationVisibility;
		[ObservableProperty]
		private bool _isShowAspectRatio;
		/// <summary>
		/// Zero-based aspect index; the panel and the aspect message receive it plus one, and 0
		/// means off.
		/// </summary>
		[ObservableProperty]
		private int _aspectRatioIdx;
		/// <summary>
		/// Eight named colors whose texts are relabelled by NeedUpdateLangText in the same order as
		/// getColorVal.
		/// </summary>
		[ObservableProperty]
		private ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.GeoOptionColorkItems;

		/// <summary>
		/// The warp record for the selected object's current save slot; OnPropertyChanged writes
		/// the option values into it.
		/// </summary>
		private LorviZa.Model.WarpAdjustData _data = new LorviZa.Model.WarpAdjustData();
		/// <summary>
		/// Looked up again on every object selection; all controller calls are skipped while it is
		/// null.
		/// </summary>
		private LorviZa.Controller.ProjectorController _controller;
		/// <summary>
		/// True only while ProjectSelectChange copies stored values into properties, so
		/// OnPropertyChanged neither drives hardware nor writes back during the load.
		/// </summary>
		private bool _isInitial = false;
		#endregion
		#region Events & Callbacks

		/// <summary>
		/// Setting IsActive makes the messenger base call OnActivated, so the registrations below
		/// exist from construction on.
		/// </summary>
		public ProjectorGeoOptionViewModel()
		{
			IsActive = true;
		}
		/// <summary>
		/// Each handler is keyed by a string token on the shared messenger, so every instance
		/// receives each message and the handlers filter by object themselves.
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();
			
			//註冊RefreshProjectorGeoEnable的處理程序
			WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoEnable,
				(o, m) =>
				{
					//接收到的需更新的ProjectorGeoEnable數值
					refreshEnable(m);
				}
			);
			//註冊RefreshGeoSaveIn
			WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoSaveIn,
				(o, m) =>
				{
					//接收到的需更新的ProjectorGeoSaveIn數值
					refreshSaveIn(m);
				}
			);

			//更新Ope Point (Geo Options) - Grid H數值
			WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptGridNumH,
				(o, m) =>
				{
					//接收到的需更新的 Ope Point (Geo Options) - Grid H 數值
					refreshOpeGridNumH(m);
				}
			);

			//更新Ope Point (Geo Options) - Grid V數值
			WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptGridNumV,
				(o, m) =>
				{
					refreshOpeGridNumV(m);
				}
			);

			//更新Ope Point (Geo Options) - Cursor數值
			WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptCursor,
				(o, m) =>
				{
					refreshOpeCursor(m);
				}
			);

			//註冊 ShowProjectorGeoOptGrid
			WeakReferenceMessenger.Default.Register<string, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.ShowProjectorGeoOptGrid,
				(o, m) =>
				{
					showGrid(m);
				}
			);
		}
		/// <summary>
		/// Removes exactly the six token registrations made in OnActivated, with matching message
		/// types.
		/// </summary>
		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoEnable);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoSaveIn);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptGridNumH);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptGridNumV);
			WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoOptCursor);
			WeakReferenceMessenger.Default.Unregister<string, string>(this,
				LorviZa.ViewModels.Messager.MessageToken.ShowProjectorGeoOptGrid);
		}

		/// <summary>
		/// Relabels only when there are exactly eight entries, since the indices below assume the
		/// red-to-black order.
		/// </summary>
		public override void NeedUpdateLangText()
		{
			base.NeedUpdateLangText();
			if (WColorkItems.Count == 8)
			{
				WColorkItems.ElementAt(0).ItemText = LanguageUtils.GetLanguageText("GL_Red");
				WColorkItems.ElementAt(1).ItemText = LanguageUtils.GetLanguageText("GL_Blue");
				WColorkItems.ElementAt(2).ItemText = LanguageUtils.GetLanguageText("GL_Green");
				WColorkItems.ElementAt(3).ItemText = LanguageUtils.GetLanguageText("GL_Cyan");
				WColorkItems.ElementAt(4).ItemText = LanguageUtils.GetLanguageText("GL_Magenta");
				WColorkItems.ElementAt(5).ItemText = LanguageUtils.GetLanguageText("GL_Yellow");
				WColorkItems.ElementAt(6).ItemText = LanguageUtils.GetLanguageText("GL_White");
				WColorkItems.ElementAt(7).ItemText = LanguageUtils.GetLanguageText("GL_Black");
			}
		}

		public override void UpdateShowData(string strObjId)
		{
			ProjectSelectChange(strObjId);
		}
		/// <summary>
		/// Loads the stored options of the object with this ID for its current save slot, then
		/// binds the controller that later calls use.
		/// </summary>
		public void ProjectSelectChange(string strObjId)
		{
			//保存鏡頭的編號
			this.StrObjId = strObjId;
			//讀取記錄數據

			LorviZa.Model.BaseObject iiaDevice = MasterDataManager.Default.GetObject(strObjId);
			LorviZa.Model.ProjectorObject d = iiaDevice as LorviZa.Model.ProjectorObject;
			if (d != null)
			{
				// An empty slot gets a fresh history, so the search below always has a list to
				// walk.
				if (d.AdjustInfo.WarpHistoryList[d.AdjustInfo.GeoSaveInIndex] == null) { d.AdjustInfo.WarpHistoryList[d.AdjustInfo.GeoSaveInIndex] = new AdjustHistory(); }
				bool blnDataExist = false;
				foreach (LorviZa.Model.AdjustData data in d.AdjustInfo.WarpHistoryList[d.AdjustInfo.GeoSaveInIndex].AdjustDataList)
				{
					if (data.AdjustDataType == AdjustDataTypes.WarpData)
					{
						_data = (LorviZa.Model.WarpAdjustData)data;
						blnDataExist = true;
						break;
					}
				}
				// The slot has no Geo entry yet, so a new _data is tagged as Geo and appended, and
				// later edits are saved into that slot.
				if (!blnDataExist)
				{
					_data = new LorviZa.Model.WarpAdjustData();
					_data.AdjustDataType = AdjustDataTypes.WarpData;
					d.AdjustInfo.WarpHistoryList[d.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(_data);
				}
				// From here to the reset, the setters below raise change events that
				// OnPropertyChanged ignores, so the panel is updated directly.
				_isInitial = true;
				IsShowGrid = _data.OptionGridCheck;
				GridColorIdx = _data.OptionGridColor;
				IsShowCursor = _data.OptionCursorCheck;
				IsShowGuide = _data.OptionGuideLineCheck;
				IsShowOpePoint = _data.OptionControlPointCheck;
				IsShowCoordinate = _data.OptionCoordinateCheck;
				CoordinateIdx = _data.OptionCoordinateMode;
				IsShowAspectRatio = _data.OptionAspectRatioCheck;
				AspectRatioIdx = _data.OptionAspectIndex;

				IsEnable = _data.IsGeoEnable == 1;
				ProjectorGeoAdjustGridPanel panel = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
				if (panel != null)
				{
					panel.SetGudiLineDispOrNot(IsShowGuide);
					panel.SetOpePointShowAlways(IsShowOpePoint);
					if (IsShowCoordinate)
					{
						// For example, CoordinateIdx 0 with coordinates shown selects panel mode
						// 1.
						panel.SetCoordinateMode(CoordinateIdx + 1);
					}
					else
					{
						panel.SetCoordinateMode(0);
					}
				}

				_isInitial = false;
			}
			// Runs whether or not the object is a projector, and after the load, so the load
			// itself never reaches the controller.
			_controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strObjId) as LorviZa.Controller.ProjectorController;
		}
		#endregion
		#region Private Functions
		/// <summary>
		/// Maps each property change to panel and controller updates, then copies the option values
		/// into _data and, for aspect changes, records undo.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Returning early also skips the write-back below, so loaded values are not written
			// back into the record they came from.
			if (_isInitial)
			{
				return;
			}

			ProjectorGeoAdjustGridPanel panel = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
			switch (e.PropertyName)
			{
				case nameof(IsShowCoordinate):
				case nameof(CoordinateIdx):
					if (panel != null)
					{
						if (IsShowCoordinate)
						{
							panel.SetCoordinateMode(CoordinateIdx + 1);
						}
						else
						{
							panel.SetCoordinateMode(0);
						}
						// The mode is set first, because ShowCoordinate redraws using the mode
						// just set.
						panel.ShowCoordinate();
					}
					break;

				case nameof(IsShowAspectRatio):
				case nameof(AspectRatioIdx):
					// When aspect ratio is on, the ASPECT custom command is sent before the panel
					// reset on each change of either property.
					if (IsShowAspectRatio)
					{
						if (_controller != null)
						{
							IIAPjCmdValueSet setValue = new IIAPjCmdValueSet();
							setValue.valueIdx = 4;
							_controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "ASPECT", "ASPECT", setValue);
						}
					}
					if (panel != null)
					{
						if (!IsShowAspectRatio)
						{
							// Turning aspect ratio off broadcasts and applies 0 once; an index
							// change while it is off leaves the panel alone.
							if (e.PropertyName == nameof(IsShowAspectRatio))
							{
								TransferValueMessage<int> valueAspectRatio = new TransferValueMessage<int>(0x00);
								WeakReferenceMessenger.Default.Send(valueAspectRatio, LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoAspectRatio);
								panel.ResetByAspectRatio(0x00);
							}
						}
						else
						{
							// For example, AspectRatioIdx 2 is broadcast and applied as 3.
							TransferValueMessage<int> valueAspectRatio = new TransferValueMessage<int>(AspectRatioIdx + 1);
							WeakReferenceMessenger.Default.Send(valueAspectRatio, LorviZa.ViewModels.Messager.MessageToken.RefreshProjectorGeoAspectRatio);
							panel.ResetByAspectRatio(AspectRatioIdx + 1);
						}
					}
					break;

				case nameof(IsShowGuide):
					if (panel != null)
					{
						panel.SetGudiLineDispOrNot(IsShowGuide);
					}
					break;

				case nameof(IsShowOpePoint):
					if (panel != null)
					{
						panel.SetOpePointShowAlways(IsShowOpePoint);
					}
					break;

				// The panel reports line counts minus one per direction; with 2 and 2 the
				// controller gets a 3 by 3 grid, and with no panel the counts stay 0 and give 1 by
				// 1.
				case nameof(IsShowGrid):
					{
						int intOpeGridNumH = 0;
						int intOpeGridNumV = 0;
						if (panel != null)
						{
							//取得目前控制項格線數量(格線-1)
							panel.GetOpeGridNum(ref intOpeGridNumH, ref intOpeGridNumV);
						}
						if (_controller != null)
						{
							// Sends IsShowGrid alone here, while refreshEnable also requires
							// IsEnable.
							_controller.SetDispGlid_GridAll(IsShowGrid, intOpeGridNumH + 1, intOpeGridNumV + 1, getColorVal(GridColorIdx));
						}
					}
					break;

				// Both calls run whether the cursor is turned on or off, so the controller hides
				// it or shows it and the grid points follow.
				case nameof(IsShowCursor):
					SetDispCursorAll();
					SetGeoGridPoint();
					break;

				// A new selection matters only while the cursor is shown.
				case nameof(CursorSelect):
					if (IsShowCursor)
					{
						SetDispCursorAll();
						SetGeoGridPoint();
					}
					break;

				// The counts and color are resent from the panel and GridColorIdx; the cursor and
				// grid points are refreshed too, because the grid size may have changed.
				case nameof(GridNumHor):
				case nameof(GridNumVer):
				case nameof(GridColorIdx):
					{
						int intOpeGridNumH = 0;   //H方向格線數量
						int intOpeGridNumV = 0;   //V方向格線數量
						if (panel != null)
						{
							//取得目前控制項格線數量(格線-1)
							panel.GetOpeGridNum(ref intOpeGridNumH, ref intOpeGridNumV);
						}
						if (_controller != null)
						{
							_controller.SetDispGlid_GridAll(IsShowGrid, intOpeGridNumH + 1, intOpeGridNumV + 1, getColorVal(GridColorIdx));
						}
						if (IsShowCursor)
						{
							SetDispCursorAll();
							SetGeoGridPoint();
						}
					}
					break;

				// Each change, true or false, calls the flip once; the property's value itself is
				// not passed to the panel.
				case nameof(IsFlipV):
					if (panel != null)
					{
						panel.FlipVer();
					}
					break;

				case nameof(IsFlipH):
					if (panel != null)
					{
						panel.FlipHor();
					}
					break;
			}

			// Always true at this point because of the early return; only these option properties
			// are copied into the record.
			if (!_isInitial)
			{
				if (e.PropertyName == nameof(IsShowGrid) ||
					 e.PropertyName == nameof(GridColorIdx) ||
					 e.PropertyName == nameof(IsShowCursor) ||
					 e.PropertyName == nameof(IsShowGuide) ||
					 e.PropertyName == nameof(IsShowOpePoint) ||
					 e.PropertyName == nameof(IsShowCoordinate) ||
					 e.PropertyName == nameof(CoordinateIdx) ||
					 e.PropertyName == nameof(IsShowAspectRatio) ||
					 e.PropertyName == nameof(AspectRatioIdx))
				{
					// This runs before _data is overwritten, so _data still holds the previous
					// values, which become the undo values; for example, switching aspect ratio on
					// records false then true.
					if (e.PropertyName == nameof(IsShowAspectRatio) ||
						e.PropertyName == nameof(AspectRatioIdx))
					{
						// 1) Save undo/redo data
						UndoPropertyValueList undoHistory = new UndoPropertyValueList();
						UndoPropertyValue value = null;
						value = UndoUtils.CreateUndoPropertyHistory(this, nameof(IsShowAspectRatio), _data.OptionAspectRatioCheck, IsShowAspectRatio);
						undoHistory.PropertyValues.Add(value);
						value = UndoUtils.CreateUndoPropertyHistory(this, nameof(AspectRatioIdx), _data.OptionAspectIndex, AspectRatioIdx);
						undoHistory.PropertyValues.Add(value);
						undoHistory.OwnerUIParts = this;
						UndoUtils.Add(undoHistory);
					}

					// Every option field is rewritten, not just the changed one, so _data always
					// matches the current properties.
					_data.OptionGridCheck = IsShowGrid;
					_data.OptionGridColor = GridColorIdx;
					_data.OptionCursorCheck = IsShowCursor;
					_data.OptionGuideLineCheck = IsShowGuide;
					_data.OptionControlPointCheck = IsShowOpePoint;
					_data.OptionCoordinateCheck = IsShowCoordinate;
					_data.OptionCoordinateMode = CoordinateIdx;
					_data.OptionAspectRatioCheck = IsShowAspectRatio;
					_data.OptionAspectIndex = AspectRatioIdx;
				}
			}
		}
		/// <summary>
		/// Shows the controller cursor only when the panel reports a selected cursor and both
		/// IsEnable and IsShowCursor are true.
		/// </summary>
		private void SetDispCursorAll()
		{
			ProjectorGeoAdjustGridPanel panel = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
			if (panel != null)
			{
				int intReCode = 0;
				int intCursorID = 0;     //控制項Cursor ID = 0:Off, 1:Cursor_1, 2:Cursor_2,...
				int intCursorNumIdx = 0;    //控制項Cursor編號 = 0:Cursor_1, 1:Cursor_2,...

				//是否選定Cursor?
				intReCode = panel.GetCursorPosition(ref intCursorID, ref intCursorNumIdx);

				if (_controller != null)
				{
					// A nonzero return code means no cursor is selected, so the cursor is hidden
					// whatever the flags say.
					if (intReCode != 0)
					{
						//沒有選定Cursor
						_controller.SetDispCursorAll(false, intCursorID, intCursorNumIdx, 0);
					}
					else
					{
						//已選定Cursor
						_controller.SetDispCursorAll(IsEnable && IsShowCursor, intCursorID, intCursorNumIdx, 0);
					}
				}
			}
		}


		/// <summary>
		/// Sends one byte per grid crossing point to the controller, taken from the panel or all
		/// zero.
		/// </summary>
		private void SetGeoGridPoint()
		{
			ProjectorGeoAdjustGridPanel panel = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
			if (panel != null)
			{
				int intOpeGridNumH = 0;    //H方向格線數量
				int intOpeGridNumV = 0;    //V方向格線數量

				//取得目前控制項格線數量(格線-1)
				panel.GetOpeGridNum(ref intOpeGridNumH, ref intOpeGridNumV);

				//傳送各格線交叉點數值

				byte[] bGridCursorPos;
				// When off, a zeroed array sized to the crossings is sent; with panel counts 2 and
				// 2 that is 3 times 3, or 9 bytes.
				if (IsEnable && IsShowCursor)
				{
					// 傳送各格線交叉點數值
					bGridCursorPos = panel.GetCursorPositionMulti();
				}
				else
				{
					//Geometric調整沒有選定時, 全部傳送 0x00
					bGridCursorPos = new byte[(intOpeGridNumH + 1) * (intOpeGridNumV + 1)];
				}
				if (_controller != null)
				{
					_controller.SetGeoGridPoint(true, intOpeGridNumH + 1, intOpeGridNumV + 1, bGridCursorPos);
				}
			}
		}
		/// <summary>
		/// Like the other message handlers, it drops values meant for another object; setting the
		/// property then re-enters OnPropertyChanged to resend grid and cursor.
		/// </summary>
		private void refreshOpeGridNumH(TransferValueMessage<int> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}
			GridNumHor = msg.TValue;

		}
		private void refreshOpeGridNumV(TransferValueMessage<int> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}
			GridNumVer = msg.TValue;
		}
		private void refreshOpeCursor(TransferValueMessage<double> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}
			CursorSelect = msg.TValue;
		}

		/// <summary>
		/// The message text is ignored; it only triggers a resend of the cursor and grid points.
		/// </summary>
		private void showGrid(string s)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}
			SetDispCursorAll();
			SetGeoGridPoint();
		}

		/// <summary>
		/// Turns a color index into a 24-bit RGB value; an index outside 0 to 7 falls through and
		/// returns 0, the same as black.
		/// </summary>
		private int getColorVal(int colorIdx)
		{
			int intColor = 0;
			switch (colorIdx)
			{
				case 0:
					intColor = 0xFF0000;   //Red
					break;
				case 1:
					intColor = 0x0000FF;   //Blue
					break;
				case 2:
					intColor = 0x00FF00;   //Green
					break;
				case 3:
					intColor = 0x00FFFF;   //Cyan
					break;
				case 4:
					intColor = 0xFF00FF;   //Magenta
					break;
				case 5:
					intColor = 0xFFFF00;   //Yellow
					break;
				case 6:
					intColor = 0xFFFFFF;   //White
					break;
				case 7:
					intColor = 0x000000;   //Black
					break;
			}
			return intColor;
		}

		/// <summary>
		/// Update Enable data
		/// </summary>
		/// <param name="msg">接收到的Enable數值</param>
		private void refreshEnable(TransferValueMessage<bool> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}

			// Setting IsEnable goes through OnPropertyChanged, but IsEnable has no case there, so
			// the grid, cursor and points are pushed here explicitly.
			IsEnable = msg.TValue;
			ProjectorGeoAdjustGridPanel panel = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorGeoAdjustGridPanel>();
			int intOpeGridNumH = 0;   //H方向格線數量
			int intOpeGridNumV = 0;   //V方向格線數量

			if (panel != null)
			{
				//取得目前控制項格線數量(格線-1)
				panel.GetOpeGridNum(ref intOpeGridNumH, ref intOpeGridNumV);
			}
			if (_controller != null)
			{
				// The grid is shown only when geometric adjust is enabled and the grid option is
				// checked.
				_controller.SetDispGlid_GridAll(IsEnable && IsShowGrid, intOpeGridNumH + 1, intOpeGridNumV + 1, getColorVal(GridColorIdx));
			}
			SetDispCursorAll();
			SetGeoGridPoint();
		}

		// SaveIn編號更新
		private void refreshSaveIn(TransferValueMessage<int> msg)
		{
			if (!Utilities.Utilities.IsCurrentObject(this.StrObjId))
			{
				return;
			}

			// Reloads from the record so the properties reflect the newly chosen save slot's
			// stored data.
			ProjectSelectChange(StrObjId);
		}
		/// <summary>
		/// Restores only the two aspect-ratio properties from the old or new values; setting them
		/// goes through OnPropertyChanged, which reapplies them to the panel and controller.
		/// </summary>
		public override int OnUndoCallback(object recipient, UndoHistory message)
		{
			// Returns 0 for history that belongs to another view.
			if (message.OwnerUIParts != this)
			{
				return 0;
			}
			if (message is LorviZa.Models.UndoPropertyValueList)
			{
				var history = message as UndoPropertyValueList;
				if (history != null)
				{
					foreach (var v in history.PropertyValues)
					{
						if (v.PropertyName == nameof(IsShowAspectRatio))
						{
							if (history.DataType == HistoryType.Undo)
							{
								IsShowAspectRatio = v.OldValue.BoolValue;
							}
							else
							{
								IsShowAspectRatio = v.NewValue.BoolValue;
							}
						}
						else if (v.PropertyName == nameof(AspectRatioIdx))
						{
							if (history.DataType == HistoryType.Undo)
							{
								AspectRatioIdx = v.OldValue.IntValue;
							}
							else
							{
								AspectRatioIdx = v.NewValue.IntValue;
							}
						}
					}
				}
				else
				{
					try
					{
						throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
					}
					catch (InvalidOperationException ex)
					{
						LogUtils.Error(ex);
					}
				}
			}
			// Returns 1 for any history owned by this view, even when it holds no aspect-ratio
			// entries.
			return 1;
		}
		#endregion
	}
}
