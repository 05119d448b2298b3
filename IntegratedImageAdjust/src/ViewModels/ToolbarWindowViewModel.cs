/*
 * Holds the state of a WPF floating toolbar: which editing tool is checked (select, move, rotate,
 * resize or dimension), which tools are allowed, the shortcut-list toggle and the undo/redo
 * buttons. Setting IsActive in the constructor registers messenger handlers, so other code drives
 * the toolbar by sending strings under MessageToken keys. These carry object ids to recompute
 * allowed tools, "True"/"False" flags for enable, edit and toggle states, and undo-history
 * notices. Tool commands pass a numeric type (0 select up to 4 dimension) to handleToolMsg, whose
 * callback sends SetIsSelectState_CallBack. Edit locks save undo, dimension and shortcut states in
 * the Temp fields and restore them when editing resumes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorviZa.ViewModels.Messager;


namespace LorviZa.ViewModels
{
    public partial class ToolbarWindowViewModel : ObservableRecipient
    {
		/// <summary>
		/// Tool and dimension requests go through this; every call site uses it with the
		/// null-forgiving operator, so it must be set before any tool command or message runs.
		/// </summary>
		HandleToolMsg? handleToolMsg;
		#region  Member

		/// <summary>
		/// The toolbar starts hidden and only becomes visible when setVisibility receives an index
		/// found in showIndexs.
		/// </summary>
		[ObservableProperty]
		private Visibility _isShowStatus = Visibility.Hidden;
		/// <summary>
		/// Set to true by SelectNavigatePage; no other shown code reads it.
		/// </summary>
		private bool _hadNavigate = true;
		public event EventHandler<Visibility>? ShowChange;
		/// <summary>
		/// Raised by setVisibility after every visibility message, whether the toolbar was shown or
		/// hidden, so listeners always get the current value.
		/// </summary>
		protected virtual void OnShowChange(Visibility visibility)
		{
			ShowChange?.Invoke(this, visibility);
		}
		/// <summary>
		/// Message values for which the toolbar is shown; the constructor fills it with only "1".
		/// </summary>
		List<string> showIndexs;

		/// <summary>
		/// Bound toolbar size in device-independent units, starting at 500 by 50.
		/// </summary>
		[ObservableProperty]
		private double _geo3DToolbarH = 50;

		[ObservableProperty]
		private double _geo3DToolbarW = 500;
		[ObservableProperty]
		private bool _isContentsDeviceRightPanel;

		/// <summary>
		/// The tool flags are set independently here; code that forces the select tool only sets
		/// IsSelect to true and does not clear the other flags itself.
		/// </summary>
		[ObservableProperty]
		private bool _isSelect = true;

		[ObservableProperty]
		private bool _isMove;

		[ObservableProperty]
		private bool _isRotates;

		[ObservableProperty]
		private bool _isResize;

		[ObservableProperty]
		private bool _isDimension;

		/// <summary>
		/// The five icon paths are pack URIs into the application's Resources; the tool commands
		/// assign these same defaults back when a tool is checked or unchecked.
		/// </summary>
		[ObservableProperty]
		private string _selectImagePath = "pack://application:,,,/Resources/icon_tool_select.png";

		[ObservableProperty]
		private string _moveImagePath = "pack://application:,,,/Resources/icon_tool_move.png";

		[ObservableProperty]
		private string _rotatesImagePath = "pack://application:,,,/Resources/icon_tool_rotate.png";

		[ObservableProperty]
		private string _resizeImagePath = "pack://application:,,,/Resources/icon_tool_scale.png";

		[ObservableProperty]
		private string _dimensionModeImagePath = "pack://application:,,,/Resources/icon_dimension.png";

		#region Toolbar IsEnabled Control
		/// <summary>
		/// ToolBarEnable is the master switch: SetToolsType refuses move, rotate, resize and
		/// dimension while it is false, even if the tool's own flag is true.
		/// </summary>
		[ObservableProperty]
		private bool _toolBarEnable = true;
		/// <summary>
		/// Move, rotate and resize start disabled and only become allowed once a selection message
		/// runs SetIsEnabled, SetIsSelect, UpadataDivicesLock or MultipleIsEnabled.
		/// </summary>
		[ObservableProperty]
		private bool _isMoveEnabled;
		[ObservableProperty]
		private bool _isRotatesEnabled;
		[ObservableProperty]
		private bool _isResizeEnabled;
		[ObservableProperty]
		private bool _isDimensionModeEnabled = true;
		[ObservableProperty]
		private bool _undoEnable = true;
		[ObservableProperty]
		private bool _redoEnable = true;
		[ObservableProperty]
		private bool _isDimensionEnable = true;
		[ObservableProperty]
		private bool _isShortcutListEnable = true;

		[ObservableProperty]
		private bool _isShortcutList;

		[ObservableProperty]
		private bool _isDimensionMode;
		/// <summary>
		/// 一時保存用File
		/// </summary>
		private bool TempUndoEnable;
		/// <summary>
		/// Undo and redo states saved by ChangeCanEditFlag when editing is locked, and put back
		/// when it is unlocked.
		/// </summary>
		private bool TempRedoEnable;
		/// <summary>
		/// Dimension and shortcut-list checks saved on lock, so unlocking can restore the toggles
		/// as they were.
		/// </summary>
		private bool TempDimensionCheck = false;
		private bool TempShortcutListCheck = false;
		/// <summary>
		/// Tool saved by setToolBarEnableState when the toolbar is disabled; TempIsSelect is
		/// written but only move and rotate are restored.
		/// </summary>
		private bool TempIsSelect;
		private bool TempIsMove = false;
		private bool TempIsRotates = false;
		/// <summary>
		/// When false, undo-history messages no longer refresh UndoEnable and RedoEnable;
		/// OnUpdateCommandActivationStatus sets it.
		/// </summary>
		private bool isCommandActivated = true;
		/// <summary>
		/// Static, so subscribers attach to the type rather than an instance; the two events are
		/// raised with the new checked state of the dimension and shortcut-list buttons.
		/// </summary>
		public static event Action<bool>? DimensionModeOnEventTriggered;

		public static event Action<bool>? ShortcutListOnEventTriggered;

		#endregion

		/// <summary>
		/// The Width of Menubar Panel
		/// </summary>
		public double _menubarWidth;
        /// <summary>
        /// id of last open device Contents
        /// </summary>
        public string ShowDeviceId { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Setting IsActive to true makes ObservableRecipient call OnActivated at once, so the
		/// messenger handlers are live as soon as the object exists.
		/// </summary>
		public ToolbarWindowViewModel()
		{
			IsActive = true;
			ShowDeviceId = string.Empty;
			showIndexs = new List<string>() { "1" };
			// Taken here, so that a tool shortcut works before the toolbar window has loaded.
			handleToolMsg = CommunicationMsgManager.Default.GetMessage<HandleToolMsg>();
		}

		/// <summary>
		/// List of The Object that can not be Resize
		/// </summary>
		/// <returns></returns>
		private List<ObjectTypes> NotResizeList()
		{
			// Object types that may be moved and rotated but not resized; a new list is built on
			// each call and membership is tested with Count != 0.
			var notResizeList = new List<ObjectTypes> { ObjectTypes.GeoNode, ObjectTypes.GeoDevice,
                ObjectTypes.GeoLink,ObjectTypes.RemoteController,ObjectTypes.Speaker};
			return notResizeList;
		}

		/// <summary>
		/// List of The StructureObject that can not be Resize
		/// </summary>
		/// <returns></returns>
		private List<StructureTypes> NotStructureResizeList()
		{
			// Structure kinds that may be moved and rotated but not resized.
			var NotresizeList = new List<StructureTypes> { StructureTypes.Human, StructureTypes.Light, StructureTypes.ImageMarker};
			return NotresizeList;
		}

		/// <summary>
		/// List of The StructureObject that can be Resize
		/// </summary>
		/// <returns></returns>
		private List<StructureTypes> StructureResizeList()
		{
			// Structure kinds that allow move, rotate and resize; a structure kind in neither
			// structure list leaves the tool flags as they were.
			var resizeList = new List<StructureTypes> { StructureTypes.Arc, StructureTypes.Wall, StructureTypes.Balcony,
				StructureTypes.Rectangle, StructureTypes.RainEave, StructureTypes.LightStandFace,StructureTypes.Cube, StructureTypes.Spotlight};
			return resizeList;
		}

		/// <summary>
		/// List of The Object Only Can Select
		/// </summary>
		/// <returns></returns>
		private List<ObjectTypes> OnlySelectList()
		{
			// Object types for which move, rotate and resize are all disabled, leaving only the
			// select tool.
			var onlySelectList = new List<ObjectTypes> { ObjectTypes.Memo, ObjectTypes.Physics };
			return onlySelectList;
		}
		#endregion

		#region Method
		/// <summary>
		///  toolbar position change
		/// </summary>
		public event EventHandler? PositionChange;
        /// <summary>
        /// Raised whenever a FloatingWinChangeSize message arrives; the message text is ignored.
        /// </summary>
        protected virtual void OnPositionChange()
        {
            PositionChange?.Invoke(this, EventArgs.Empty);
        }

		/// <summary>
		/// registe message event
		/// </summary>
		protected override void OnActivated()
		{
			// Register Visibility Message
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinShow, (o, m) => { setVisibility(m); });
			// Each handler takes the string payload sent under its token; handlers that need no
			// payload, such as FloatingWinChangeSize and SetSelect, discard it.
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetToolObjectState, (o, m) => { SetIsEnabled(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) => { this.setFloatingWinPosition(); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateToolbarEnableState, (o, m) => { setToolBarEnableState(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetIsSelectState, (o, m) => { SetIsSelect(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetSelect, (o, m) => { SetSelect(); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetToolsTypeChange, (o, m) => { SetToolsType(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) => { UpadataDivicesLock(m); });
			// UndoHistory is registered by message type, with no token; the IsRegistered check
			// avoids the exception the messenger throws when the same recipient registers twice
			// for one message type.
			if (!WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this)) WeakReferenceMessenger.Default.Register<UndoHistory>(this, (recipient, message) => OnUndoCallback(recipient, message));
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ChangeUndoHistory, (o, m) => { OnChangeUndoHistory(); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ToolBarUndoClearState, (o, m) => { OnUndoClearState(); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ToolBarCommandActivationStatus, (o, m) => { OnUpdateCommandActivationStatus(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ToolBarShortcutListCommand, (o, m) => { UpdateShortcutListButtonChecked(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ToolBarDimensionModeCommand, (o, m) => { UpdateDimensionModeButtonChecked(m); });
			WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MultipletToolsChange, (o, m) => { MultipleIsEnabled(m); });
			// Registered with an object payload because ChangeCanEditFlag converts it with
			// Convert.ToBoolean rather than comparing strings.
			WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.ChangeCanEditFlag, (o, m) => { this.ChangeCanEditFlag(m); });
		}

		/// <summary>
		/// unregiste message event
		/// </summary>
		protected override void OnDeactivated()
		{
			// Handlers are removed by the same token and message type under which OnActivated
			// registered them.
			base.OnDeactivated();
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingWinShow);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetToolObjectState);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingWinChangeSize);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateToolbarEnableState);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetIsSelectState);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetToolsTypeChange);
			WeakReferenceMessenger.Default.Unregister<UndoHistory>(this);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ChangeUndoHistory);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ToolBarUndoClearState);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ToolBarCommandActivationStatus);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ToolBarShortcutListCommand);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ToolBarDimensionModeCommand);
			WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MultipletToolsChange);
		}

		#endregion

		#region Delegate Command
		/// <summary>
		/// Loaded command
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		public void Loaded(object obj)
		{
			// Fetches the message channel again when the view loads, replacing the instance taken
			// in the constructor.
			handleToolMsg = CommunicationMsgManager.Default.GetMessage<HandleToolMsg>();
		}

		/// <summary>
		/// The navigete page select
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		public void SelectNavigatePage(object obj)
		{
			_hadNavigate = true;

		}

		/// <summary>
		/// geo3DRadioButtonChecked command
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		private void Geo3DRadioButtonChecked(object obj)
		{
			// The tool type sent to the handle is picked from the first true flag in the order
			// select, move, rotate, resize; if none is true, type stays 0 (select).
			int type = 0;
			if (IsSelect == true)
			{
				SelectImagePath = "pack://application:,,,/Resources/icon_tool_select.png";
				type = 0;
			}
			else if (IsMove == true)
			{
				MoveImagePath = "pack://application:,,,/Resources/icon_tool_move.png";
				type = 1;
			}
			else if (IsRotates == true)
			{
				RotatesImagePath = "pack://application:,,,/Resources/icon_tool_rotate.png";
				type = 2;
			}
			else if(IsResize == true)
			{
				ResizeImagePath = "pack://application:,,,/Resources/icon_tool_scale.png";
				type = 3;
			}
			// The callback announces completion through SetIsSelectState_CallBack with an empty
			// payload, so listeners can react once the tool handle has changed.
			this.handleToolMsg!.ChangeControlHandleWpf(type, (v) =>
			{
				WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
			});

		}


		/// <summary>
		/// geo3DRadioButtonUnchecked command
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		private void Geo3DRadioButtonUnchecked(object obj)
		{
			// The command parameter's text names the tool that was unchecked; a null parameter or
			// an unknown name returns without changing anything.
			string? toolButtonType = obj == null ? string.Empty : obj.ToString();
			switch (toolButtonType)
			{
				case "IsSelect":
					SelectImagePath = "pack://application:,,,/Resources/icon_tool_select.png";
					break;

				case "IsMove":
					MoveImagePath = "pack://application:,,,/Resources/icon_tool_move.png";
					break;

				case "IsRotates":
					RotatesImagePath = "pack://application:,,,/Resources/icon_tool_rotate.png";
					break;

				case "IsResize":
					ResizeImagePath = "pack://application:,,,/Resources/icon_tool_scale.png";
					break;

				default:
					return;
			}
		}

		/// <summary>
		/// dimensionChecked command
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		private void DimensionChecked(object obj)
		{
			DimensionModeImagePath = "pack://application:,,,/Resources/icon_dimension.png";
			// Besides setting the global flag, this also tells the tool channel to enable
			// dimension display; the empty callback means nothing waits for the result.
			CommonGlobal.IsDimensionMode = true;
			this.handleToolMsg!.EnableDimensionWpf(true,(v) =>
			{
			});
		}


		/// <summary>
		/// dimensionUncheckedCommand command
		/// </summary>
		/// <param name="parameter"></param>
		[RelayCommand]
		private void DimensionUnchecked(object obj)
		{
			DimensionModeImagePath = "pack://application:,,,/Resources/icon_dimension.png";
			CommonGlobal.IsDimensionMode = false;
            this.handleToolMsg!.EnableDimensionWpf(false, (v) =>
            {
            });
		}


		/// <summary>
		/// 次元モードのボタンがチェックされた時の処理
		/// </summary>
		/// <param name="obj">次元のチェックボックスが選択</param>
		[RelayCommand]
		private void DimensionModeButtonChecked(object obj)
		{
			// Unlike DimensionChecked, this raises the static event and updates IsDimension and
			// the global flag, but does not call EnableDimensionWpf.
			DimensionModeOnEventTriggered?.Invoke(true);
			IsDimension = true;
            CommonGlobal.IsDimensionMode = true;
        }

		/// <summary>
		/// Handles the unchecked event for the dimension mode button.
		/// </summary>
		/// <param name="obj">次元のチェックボックスが選択解除</param>
		[RelayCommand]
		private void DimensionModeButtonUnchecked(object obj)
		{
			DimensionModeOnEventTriggered?.Invoke(false);
			IsDimension = false;
            CommonGlobal.IsDimensionMode = false;
        }

		
		/// <summary>
		/// ショートカットリストトグルボタンがチェックされた時の処理
		/// </summary>
		/// <param name="obj"></param>
		[RelayCommand]
		private void ShortcutListButtonChecked(object obj)
		{
			// Only the static event is raised; IsShortcutList itself is not changed here.
			ShortcutListOnEventTriggered?.Invoke(true);
			var value = IsShortcutList;
		}
		/// <summary>
		/// ショートカットリストトグルボタンのチェックが外された時の処理
		/// </summary>
		/// <param name="obj"></param>
		[RelayCommand]
		private void ShortcutListButtonUnchecked(object obj)
		{
			ShortcutListOnEventTriggered?.Invoke(false);
			var value = IsShortcutList;
		}
		#endregion

		/// <summary>
		/// MultipleIsEnabled the Tools
		/// </summary>
		/// <param name="message"></param>
		private void MultipleIsEnabled(string message)
		{
			// The comparison is exact and case-sensitive. "True" disables every action tool and
			// forces select; "False" re-enables move and rotate but leaves resize as it was; any
			// other text changes nothing.
			if (message.Equals("True"))
			{
				IsMoveEnabled = false;
				IsRotatesEnabled = false;
				IsResizeEnabled = false;
				IsSelect = true;
			}
			else
			{
				if (message.Equals("False"))
				{
					IsMoveEnabled = true;
					IsRotatesEnabled = true;
				}
			}
		}

		/// <summary>
		/// Update the checked state of the shortcut list button
		/// </summary>
		/// <param name="message"></param>
		private void UpdateShortcutListButtonChecked(string message)
		{
			// Only exact "True" or "False" change the check; this does not raise
			// ShortcutListOnEventTriggered.
			if (message.Equals("True"))
			{
				IsShortcutList = true;
			}
			else
			{
				if (message.Equals("False"))
				{
					IsShortcutList = false;
				}
			}
		}

		/// <summary>
		/// Update the checked state of the dimension mode button
		/// </summary>
		/// <param name="message"></param>
		private void UpdateDimensionModeButtonChecked(string message)
		{
			// Text other than "True" or "False" leaves IsDimension as it is, but the global flag
			// and EnableDimensionWpf are still re-synced with the current value. For example, "x"
			// while IsDimension is true sends true again.
			if (message.Equals("True"))
			{
				IsDimension = true;
			}
			else if (message.Equals("False"))
			{
				IsDimension = false;
			}
			CommonGlobal.IsDimensionMode = IsDimension;
			this.handleToolMsg!.EnableDimensionWpf(IsDimension, (v) =>
			{
			});

		}
		#region Member Function
		private void setVisibility(string message)
		{

			// With showIndexs as built in the constructor, only "1" shows the toolbar, giving a
			// menu-bar width of 50; other values hide it and leave the width unchanged.
			if (showIndexs.Contains(message))
			{
				IsShowStatus = Visibility.Visible;
				this._menubarWidth = message == "1" ? 50 : 0;

			}
			else
			{
				IsShowStatus = Visibility.Hidden;
			}
			OnShowChange(IsShowStatus);

		}

		private void setFloatingWinPosition()
		{
			OnPositionChange();
		}

		private void setToolBarEnableState(string blnState)
		{
			// bool.Parse accepts "True" or "False" in any letter case and throws FormatException
			// for other text.
			bool blnEnable = bool.Parse(blnState);
			this.ToolBarEnable = blnEnable;
			if (!this.ToolBarEnable)
			{
				// Disabling saves the current tool and switches to select; re-enabling restores
				// move if it was saved, otherwise rotate, and leaves select if neither was. A
				// resize tool is not restored.
				this.TempIsSelect = this.IsSelect;
				this.TempIsMove = this.IsMove;
				this.TempIsRotates = this.IsRotates;
				this.IsSelect = true;
			}
			else
			{
				if (this.TempIsMove)
				{
					this.IsMove = this.TempIsMove;
				}
				else if (this.TempIsRotates)
				{
					this.IsRotates = this.TempIsRotates;
				}

			}
			// The edit lock follows the toolbar state, so disabling the toolbar also locks undo,
			// dimension and the shortcut list through the shared Temp fields.
			this.ChangeCanEditFlag(ToolBarEnable);
		}

		/// <summary>
		/// SetIsEnabled the Tools
		/// </summary>
		/// <param name="message"></param>
		public void SetIsEnabled(string objId)
		{
			// Rules are applied in order and later steps overwrite earlier ones: first the
			// object's type, then its lock, then the multi-selection checks. A null lookup result
			// is treated like a mixed selection and disables all three action tools.
			BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
			if (obj != null)
			{
				if (obj.ObjType == ObjectTypes.Structure)
				{
					StructureObject StructureObj = (StructureObject)obj;
					// Structure kinds in neither structure list skip both branches and keep the
					// current flags.
					if (NotStructureResizeList().Count(item => item == StructureObj.StructureType) != 0)
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = false;
						if (IsResize == true)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
					if (StructureResizeList().Count(item => item == StructureObj.StructureType) != 0)
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = true;
					}
				}
				else if (obj.ObjType == ObjectTypes.Sim)
				{
					// For a Sim object the decision rests on CommonGlobal.Sim_SelectObjectId; when
					// that id is empty the method returns here, skipping the lock and
					// multi-selection checks below.
					if (string.IsNullOrEmpty(CommonGlobal.Sim_SelectObjectId))
					{
						return;
					}
					BaseObject bObject = IIAController.Controller.MasterDataManager.Default.GetObject(CommonGlobal.Sim_SelectObjectId);
					if (bObject.ObjType == ObjectTypes.ObstacleSim)
					{

						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						if (IsResize || IsRotates || IsMove)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
					else
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = false;
						if (IsResize == true)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
				}
				else
				{
					// An object type in neither OnlySelectList nor NotResizeList leaves the tool
					// flags as they were.
					if (OnlySelectList().Count(item => item == obj.ObjType) != 0)
					{
						// Object only select
						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						if (IsResize || IsRotates || IsMove)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
					if (NotResizeList().Count(item => item == obj.ObjType) != 0)
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = false;
						if (IsResize == true)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
				}
			}
			else
			{
				// More than one item be select
				IsMoveEnabled = false;
				IsRotatesEnabled = false;
				IsResizeEnabled = false;
				if (IsResize || IsRotates || IsMove)
				{
					// Change From Resize to Select
					IsSelect = true;
				}
			}

			if (obj != null)
			{
				// A locked object overrides the type rules above and allows only selection.
				if (obj.Lock)
				{
					IsMoveEnabled = false;
					IsRotatesEnabled = false;
					IsResizeEnabled = false;
					if (IsResize || IsRotates || IsMove)
					{
						// Change From Resize to Select
						IsSelect = true;
					}
				}
			}

			bool isOnly = true;
			bool isLock = false;
            var control = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
            // With more than one selected element, move and rotate are switched back on here, even
            // if the lock check above had just disabled them; the two loops below then decide the
            // final state.
            if (control.SelectElement.Count > 1)
            {
				IsMoveEnabled = true;
				IsRotatesEnabled = true;
				IsResizeEnabled = false;
			}
			if (control.SelectElement.Count > 1)
			{
				foreach (var element in control.SelectElement)
				{
					var selectObject = IIAController.Controller.MasterDataManager.Default.GetObject(element);
					if (selectObject != null)
					{
						// isOnly stays true only if every selected element that resolves to an
						// object is an ObstacleSim or a StructureBimFile; elements that do not
						// resolve are skipped.
						if (selectObject.ObjType != ObjectTypes.ObstacleSim && selectObject.ObjType != ObjectTypes.StructureBimFile)
						{
							isOnly = false;
							break;
						}
					}
				}
				if (isOnly)
				{
					// Only Structure Obstacle Sim Or BimFile be Select
					IsMoveEnabled = false;
					IsRotatesEnabled = false;
					IsResizeEnabled = false;
					IsSelect = true;
				}
				foreach (var element in control.SelectElement)
				{
					var selectObject = IIAController.Controller.MasterDataManager.Default.GetObject(element);
					if (selectObject != null)
					{
						if (selectObject.Lock)
						{
							isLock = true;
							break;
						}
					}
				}
				// Example: a wall and a locked light are selected. Move and rotate are first
				// enabled, the wall clears isOnly, then the lock loop finds the light and all
				// three tools end disabled with select forced.
				if (isLock)
				{
					// A locked object is selected
					IsMoveEnabled = false;
					IsRotatesEnabled = false;
					IsResizeEnabled = false;
					IsSelect = true;
				}
			}
		}

		private void UpadataDivicesLock(string objId)
		{
			// A non-empty id means one object whose lock changed: if it is locked only select is
			// allowed, otherwise the full rules of SetIsEnabled and then SetIsSelect are re-run
			// for it.
			if (!string.IsNullOrEmpty(objId))
			{
				BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
				if (obj.Lock)
				{
					IsMoveEnabled = false;
					IsRotatesEnabled = false;
					IsResizeEnabled = false;
					if (IsResize || IsRotates || IsMove)
					{
						// Change From action(Resize/Move/Rotate) to Select
						IsSelect = true;
					}
				}
				else
				{
					SetIsEnabled(objId);
					SetIsSelect(objId);
				}
			}
			else
			{
				// An empty id with several selected elements checks only the first element's lock;
				// with zero or one selected element nothing changes.
				var control = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
				if (control.SelectElement.Count > 1)
				{
					var selectObject = IIAController.Controller.MasterDataManager.Default.GetObject(control.SelectElement[0]);
					if (selectObject != null && selectObject.Lock)
					{
						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						if (IsResize || IsRotates || IsMove)
						{
							// Change From Resize/Move/Rotate to Select
							IsSelect = true;
						}
					}
					else
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = false;
					}
				}
			}
		}

		/// <summary>
		/// SetToolsType the Tools
		/// </summary>
		/// <param name="message"></param>
		public void SetToolsType(string strType)
		{
			int type = 0;
			// Select is always accepted. Every other tool returns early, without calling the tool
			// handle, when its own enable flag or ToolBarEnable is false.
			if (strType == "IsSelect")
			{
				type = 0;
				IsSelect = true;
				SelectImagePath = "pack://application:,,,/Resources/icon_tool_select.png";
			}
			else if (strType == "IsMove")
			{
				if (!IsMoveEnabled || !ToolBarEnable)
				{
					return;
				}
				type = 1;
				IsMove = true;
				MoveImagePath = "pack://application:,,,/Resources/icon_tool_move.png";
			}
			else if (strType == "IsRotates")
			{
				if (!IsRotatesEnabled || !ToolBarEnable)
				{
					return;
				}
				type = 2;
				IsRotates = true;
				RotatesImagePath = "pack://application:,,,/Resources/icon_tool_rotate.png";
			}
			else if (strType == "IsResize")
			{
				if (!IsResizeEnabled || !ToolBarEnable)
				{
					return;
				}
				type = 3;
				IsResize = true;
				ResizeImagePath = "pack://application:,,,/Resources/icon_tool_scale.png";
			}
			else if (strType == "IsDimension")
			{
				// Dimension is sent as tool type 4 through ChangeControlHandleWpf;
				// CommonGlobal.IsDimensionMode is not set on this path.
				if (!IsDimensionModeEnabled || !ToolBarEnable)
				{
					return;
				}
				type = 4;
				IsDimension = true;
				DimensionModeImagePath = "pack://application:,,,/Resources/icon_dimension.png";
			}
			// An unknown tool name changes no flag but still sends type 0 (select) to the handle,
			// followed by the callback message.
			this.handleToolMsg!.ChangeControlHandleWpf(type, (v) =>
			{
				WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
			});

		}

		public void SetSelect()
		{
			this.IsSelect = true;

		}

		/// <summary>
		/// SetIsSelect the Tools
		/// </summary>
		/// <param name="message"></param>
		public void SetIsSelect(string objId)
		{
			// Enables tools for one selected object and signals SetIsSelectState_CallBack in the
			// cases where the select tool is not forced here. A null lookup result only sends the
			// callback.
			var obj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
			if (obj != null)
			{
				if (obj.ObjType != ObjectTypes.Structure && obj.ObjType != ObjectTypes.Sim)
				{
					// The two list counts are kept so the final check can send the callback for
					// types that are in neither list.
					var isOnlyCount = OnlySelectList().Count(item => item == obj.ObjType);
					if (isOnlyCount != 0)
					{
						// Object only select
						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						if (IsResize || IsRotates || IsMove)
						{
							// Change From Resize/Move/Rotate to Select
							IsSelect = true;
						}
						else
						{
							WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
						}
					}

					var notResizeListCount = NotResizeList().Count(item => item == obj.ObjType);
					if (notResizeListCount != 0)
					{
						IsMoveEnabled = true;
						IsRotatesEnabled = true;
						IsResizeEnabled = false;
						if (IsResize == true)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
						else
						{
							WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
						}
					}
					// StructureBimFile objects allow only selection.
					if (obj.ObjType == ObjectTypes.StructureBimFile)
					{
						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						if (IsResize || IsRotates || IsMove)
						{
							// Change From Resize/Move/Rotate to Select
							IsSelect = true;
						}
					}
					bool isOnlyMulti = true;
					var multiControl = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
					// When several elements are selected and every one that resolves is an
					// ObstacleSim or a StructureBimFile, only selection is allowed.
					if (multiControl.SelectElement.Count > 1)
					{
						foreach (var element in multiControl.SelectElement)
						{
							var selectObject = IIAController.Controller.MasterDataManager.Default.GetObject(element);
							if (selectObject != null && selectObject.ObjType != ObjectTypes.ObstacleSim && selectObject.ObjType != ObjectTypes.StructureBimFile)
							{
								isOnlyMulti = false;
								break;
							}
						}
						if (isOnlyMulti)
						{
							// Only Structure Obstacle Sim Or BimFile be Select
							IsMoveEnabled = false;
							IsRotatesEnabled = false;
							IsResizeEnabled = false;
							IsSelect = true;
						}
					}
					// Example: a StructureBimFile is in neither list, so both counts are 0 and the
					// callback is sent here, after the select tool may already have been forced
					// above.
					if (isOnlyCount == 0 && notResizeListCount == 0)
					{
						WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
					}
				}
				else
				{
					bool isOnly = true;
                    var control = IIAController.Controller.MasterDataManager.Default.GetMultiControlObject();
                    // For Structure and Sim objects, selecting more than one element takes away
                    // resize only; move and rotate keep their current flags.
                    if (control.SelectElement.Count > 1)
                    {
						IsResizeEnabled = false;
						if (IsResize == true)
						{
							// Change From Resize to Select
							IsSelect = true;
						}
					}
					// An empty selection list leaves isOnly true, so every action tool is disabled
					// and select is forced.
					foreach (var element in control.SelectElement)
					{
						var selectObject = IIAController.Controller.MasterDataManager.Default.GetObject(element);
						if (selectObject != null && selectObject.ObjType != ObjectTypes.ObstacleSim && selectObject.ObjType != ObjectTypes.StructureBimFile)
						{
							isOnly = false;
							break;
						}
					}
					if (isOnly)
					{
						// Only Structure Obstacle Sim Or BimFile be Select
						IsMoveEnabled = false;
						IsRotatesEnabled = false;
						IsResizeEnabled = false;
						IsSelect = true;
					}
					// This branch always ends by sending the callback, whatever the checks above
					// decided.
					WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
				}
			}
			else
			{
				WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.SetIsSelectState_CallBack);
			}
		}

		public void OnUndoCallback(object recipient, UndoHistory message)
		{
			if (!isCommandActivated)
			{
				return;
			}
			
			// Buttons follow the live undo and redo stacks: each is enabled when its count is
			// above zero.
			this.UndoEnable = UndoUtils.UndoCount() > 0;
			this.RedoEnable = UndoUtils.RedoCount() > 0;
		}
		public void OnChangeUndoHistory()
		{
			if (!isCommandActivated)
			{
				return;
			}
			this.UndoEnable = UndoUtils.UndoCount() > 0;
			this.RedoEnable = UndoUtils.RedoCount() > 0;
		}
		/// <summary>
		/// Unlike the history handlers, clearing ignores isCommandActivated and always disables
		/// both buttons.
		/// </summary>
		public void OnUndoClearState()
		{
			this.UndoEnable = false;
			this.RedoEnable = false;
		}

		public void ChangeCanEditFlag(object editFlag)
		{
			// Convert.ToBoolean turns null into false, parses "True"/"False" strings and throws
			// FormatException for other text. False locks editing: undo is locked, the button
			// states are saved, then forced off, and shortcut keys are disabled.
			if (!Convert.ToBoolean(editFlag))
			{
				UndoUtils.IsLock = true;
				this.TempUndoEnable = this.UndoEnable;
				this.TempRedoEnable = this.RedoEnable;
				this.UndoEnable = false;
				this.RedoEnable = false;
				// The dimension and shortcut toggles are saved before being cleared; two locks in
				// a row save the already-cleared values, so the next unlock restores them as off.
				this.TempDimensionCheck = this.IsDimension;
				this.UpdateDimensionModeButtonChecked("False");
				this.IsDimensionEnable = false;
				this.TempShortcutListCheck = this.IsShortcutList;
				this.UpdateShortcutListButtonChecked("False");
				this.IsShortcutListEnable = false;
				CommonGlobal.IsShortCutKeyEnable = false;
			}
			else
			{
				// Unlocking restores undo and redo from the saved values rather than from the undo
				// stacks, and reapplies the saved toggles, which also re-sends the dimension state
				// through EnableDimensionWpf.
				UndoUtils.IsLock = false;
				this.UndoEnable = this.TempUndoEnable;
				this.RedoEnable = this.TempRedoEnable;
				this.IsDimensionEnable = true;
				this.IsShortcutListEnable = true;
				if (this.TempDimensionCheck)
				{
					this.UpdateDimensionModeButtonChecked("True");
				}
				else
				{
					this.UpdateDimensionModeButtonChecked("False");
				}
				if (this.TempShortcutListCheck)
				{
					this.UpdateShortcutListButtonChecked("True");
				}
				else
				{
					this.UpdateShortcutListButtonChecked("False");
				}
				CommonGlobal.IsShortCutKeyEnable = true;
			}
			
		}

		private void OnUpdateCommandActivationStatus(string Status)
		{
			// Only exact "True" activates; any other text, including "true", deactivates.
			// Reactivating does not refresh the undo buttons until the next history message.
			if (Status.Equals("True"))
			{
				isCommandActivated = true;
			}
			else
			{
				isCommandActivated = false;
			}
		}

		#endregion
	}
}
