/*
 * Backs a page that edits the position, rotation and scale of one object, identified by the base
 * ObjectId. Each edited value raises OnPropertyChanged. The override groups the change by the text
 * before the first underscore, records an undo entry, sends the new vector to the Unity side
 * through UpdateObjectMsg and writes it into the object's ConfigInfo. Values that arrive the other
 * way, from Unity messages, undo callbacks or UpdateShowData, are applied with IsInit set, so that
 * chain does not run again. With linked scaling, a change on one scale axis is added to the other
 * two and clamped, and LastScale* holds the previous values used to take the difference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.ViewModels.Pages.Object
{
	public partial class TransformPageViewModel : BasePageViewModel
	{
		#region 属性
		/// <summary>
		/// Bound position component. Its limits below are recomputed from the first stage's
		/// UserCoordinate whenever a change is handled.
		/// </summary>
		[ObservableProperty]
		private double _position_X;

		/// <summary>
		/// The default of -999..999 holds only until the constructor or the change handler replaces
		/// it with the stage-based range.
		/// </summary>
		[ObservableProperty]
		private double _position_X_Min = -999;

		[ObservableProperty]
		private double _position_X_Max = 999;

		[ObservableProperty]
		private double _position_Y;

		[ObservableProperty]
		private double _position_Y_Min = -999;

		[ObservableProperty]
		private double _position_Y_Max = 999;

		[ObservableProperty]
		private double _position_Z;

		[ObservableProperty]
		private double _position_Z_Min = -999;

		[ObservableProperty]
		private double _position_Z_Max = 999;

		[ObservableProperty]
		private double _rotation_X;

		[ObservableProperty]
		private double _rotation_Y;

		[ObservableProperty]
		private double _rotation_Z;

		/// <summary>
		/// Scale starts at 1 on each axis. InitSizeData resets FBX imports to 0.01 instead.
		/// </summary>
		[ObservableProperty]
		private double _scale_X = 1;

		[ObservableProperty]
		private double _scale_Y = 1;

		[ObservableProperty]
		private double _scale_Z = 1;

		/// <summary>
		/// Lower scale bound. The linked scaling logic clamps the axes it moves to this value.
		/// </summary>
		[ObservableProperty]
		private double _scale_X_Min = 0.001f;

		[ObservableProperty]
		private double _scale_Y_Min = 0.001f;

		[ObservableProperty]
		private double _scale_Z_Min = 0.001f;

		/// <summary>
		/// Upper scale bound. The constructor sets it to 100, or to 1000 for FakeRiver and Import
		/// structures.
		/// </summary>
		[ObservableProperty]
		private double _scale_X_Max = 100;

		[ObservableProperty]
		private double _scale_Y_Max = 100;

		[ObservableProperty]
		private double _scale_Z_Max = 100;

		/// <summary>
		/// Relative Uri of the extra settings page for structure objects, chosen in UpdateShowData.
		/// CheckCanbeClose asks that page before closing, but only when this is set.
		/// </summary>
		[ObservableProperty]
		private Uri _expandContent;

		/// <summary>
		/// Made visible only for Import structures and collapsed for every other object type.
		/// </summary>
		[ObservableProperty]
		private Visibility _isShowScale = Visibility.Collapsed;

		/// <summary>
		/// Made visible only for camera objects.
		/// </summary>
		[ObservableProperty]
		private Visibility _isShowRotationSetting = Visibility.Collapsed;

		[ObservableProperty]
		private Visibility _isShowScaleZ = Visibility.Collapsed;

		/// <summary>
		/// When true, a change on one scale axis moves the other two by the same amount. For Import
		/// structures the flag is read from and written back to the StructureImport prefab. Its
		/// generated name starts with "Scale_", so toggling it also passes through the scale branch
		/// of OnPropertyChanged.
		/// </summary>
		[ObservableProperty]
		public Boolean _scale_IsSolidLinked = true;

		/// <summary>
		/// Invoked by BaseOnLoad without a null check, so it must be assigned before a
		/// SimUndoCommandActivation message arrives.
		/// </summary>
		public Action UIUndoAction;

		public Action UnUIUndoAction;

		/// <summary>
		/// Held while a Unity update message is being applied. The NotifyUnity* methods return
		/// early while it is set.
		/// </summary>
		private Boolean isUnitySend = false;

		/// <summary>
		/// Set in the constructor when an Import structure's model file has an .fbx extension. It
		/// makes InitSizeData reset to 0.01 instead of 1.
		/// </summary>
		private Boolean _isFbxObject = false;

		/// <summary>
		/// Scale values as of the last handled change. Linked scaling takes the difference between
		/// the new value and these. UpdateShowData, the Unity scale handler and the reset methods
		/// resync them, so the next difference starts from the shown value.
		/// </summary>
		private double LastScaleX = 1;

		private double LastScaleY = 1;

		private double LastScaleZ = 1;
		#endregion

		#region コマンド
		[RelayCommand]
		public void InitPositionData()
		{
			IsInit = true;
			Position_X = 0;
			Position_Y = 0;
			// X and Y are set silently. Z first gets a tiny non-zero value so the final assignment
			// of 0 always differs from the stored value, because the generated setter raises no
			// notification for an equal value. That one handled change then produces a single undo
			// entry and a single Unity update carrying all three components.
			Position_Z = 0.000001; //Z轴不能为0
			var structObj = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as StructureObject;
			if (structObj != null)
			{
				// FakeRiver structures are reset to Y = 0.001 instead of 0.
				if (structObj.StructureType == StructureTypes.FakeRiver)
				{
					Position_Y = 0.001;
				}
			}
			IsInit = false;
			Position_Z = 0;
		}

		[RelayCommand]
		public void InitRotationData()
		{
			IsInit = true;
			Rotation_X = 0;
			Rotation_Y = 0;
			// This uses the same trick as InitPositionData: only the final Rotation_Z = 0 is
			// handled, giving one rotation undo entry.
			Rotation_Z = 0.000001; //Z轴不能为0
			IsInit = false;
			Rotation_Z = 0;
		}

		[RelayCommand]
		public void InitSizeData()
		{
			// FBX imports reset to 0.01 on each axis and other objects to 1. The link flag is
			// forced on while handling is suppressed.
			IsInit = true;
			if (_isFbxObject)
			{
				Scale_X = 0.01;
				Scale_Y = 0.01;
				Scale_Z = 0.000001; //Z轴不能为0
				LastScaleX = 0.01;
				LastScaleY = 0.01;
				// LastScale* are set to the target before the final Scale_Z assignment. In the
				// linked branch this gives dif = 0.01 - 0.01 = 0, so X and Y stay where they were
				// set.
				LastScaleZ = 0.01;
				Scale_IsSolidLinked = true;
				IsInit = false;
				Scale_Z = 0.01;
			}
			else
			{
				Scale_X = 1;
				Scale_Y = 1;
				Scale_Z = 0.000001; //Z轴不能为0
				LastScaleX = 1;
				LastScaleY = 1;
				LastScaleZ = 1;
				Scale_IsSolidLinked = true;
				IsInit = false;
				Scale_Z = 1;
			}
			// Broadcasts "IsSolidLinked" on FlatScaleSelectedUpdate after the reset.
			ScaleChange("IsSolidLinked");
		}

		[RelayCommand]
		public void PresetScale(object parameter)
		{
			Double x = 0;
			// If the parameter text does not parse as a double, nothing changes. With linking on
			// and all axes at 1, a preset of 2 runs like this: Scale_X = 2 gives dif = 1 and the
			// handler moves Y and Z to 2. The following Y and Z assignments then equal the stored
			// values and raise nothing, so one scale undo entry results. When unlinked, each axis
			// produces its own entry.
			if (Double.TryParse(parameter.ToString(), out x))
			{
				Scale_X = x;
				Scale_Y = x;
				Scale_Z = x;
			}
		}
		#endregion

		#region Scaleのリンク項目
		/// <summary>
		/// Central handler for user edits. It ignores changes while IsInit is set, and sets IsInit
		/// itself for its whole run so that the values it writes (limits, linked axes) do not
		/// re-enter it.
		/// </summary>
		protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (!IsInit)
			{
				var propertyName = e.PropertyName;
				if (!string.IsNullOrEmpty(propertyName))
				{
					IsInit = true;
					// Position limits follow the first stage's UserCoordinate: ±250 for X and Z
					// and ±500 for Y, each shifted by minus that coordinate. For example,
					// UserCoordinate.X = 50 gives an X range of -300 to 200.
					var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
					if (stage != null)
					{
						Position_X_Min = -250 - stage.UserCoordinate.X;
						Position_X_Max = 250 - stage.UserCoordinate.X;
						Position_Y_Min = -500 - stage.UserCoordinate.Y;
						Position_Y_Max = 500 - stage.UserCoordinate.Y;
						Position_Z_Min = -250 - stage.UserCoordinate.Z;
						Position_Z_Max = 250 - stage.UserCoordinate.Z;
					}
					propertyName = propertyName.Trim();
					// The group is the property name up to the first underscore, lowercased:
					// "Position_Y" gives "position" and "Scale_IsSolidLinked" gives "scale". Names
					// without an underscore, such as ExpandContent or IsShowScale, skip undo,
					// notification and saving.
					int _idx = propertyName.IndexOf("_");
					if (_idx > -1)
					{
						propertyName = propertyName.Substring(0, _idx).ToLower();
						GeneralObject generalObject = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as GeneralObject;

						var transformUndoHistory = new TransformUndoHistory();
						transformUndoHistory.ObjId = ObjectId;
						transformUndoHistory.OwnerUIParts = this;
						switch (propertyName)
						{
							case "position":
								{
									// The undo entry is created before the notify and save steps,
									// and AddTransformUndoHistory commits it after the switch.
									CreateTransformUndoHistory(TransformOperate.Position);
									NotifyUnityPosition(this.ObjectId);
									SaveChangeInfoCenter(this.ObjectId);
								}
								break;
							case "rotation":
								{
									CreateTransformUndoHistory(TransformOperate.Rotation);
									NotifyUnityRotation(this.ObjectId);
									SaveChangeInfoRotation(this.ObjectId);
								}
								break;
							case "scale":
								// Only the edited axis drives the link. For Scale_IsSolidLinked
								// none of the three branches match, but the undo entry, Unity
								// update and save still run, which stores the new flag for Import
								// structures.
								if (e.PropertyName == "Scale_X")
								{
									if (Scale_IsSolidLinked)
									{

										// When linked, the change on X is added to Y and Z, each
										// clamped into its own min/max. Example: X goes from 1 to
										// 0.5 (dif -0.5) with Y at 0.2 and a minimum of 0.001.
										// Since 0.2 - 0.5 = -0.3 is below the minimum, Y becomes
										// 0.001, while Z at 1 becomes 0.5.
										double dif = Scale_X - LastScaleX;

										//check limits
										if (LastScaleY + dif < Scale_Y_Min)
										{
											Scale_Y = Scale_Y_Min;
										}
										else if (LastScaleY + dif > Scale_Y_Max)
										{
											Scale_Y = Scale_Y_Max;
										}
										else
										{
											Scale_Y = Scale_Y + dif;
										}
										// Recording the new value here keeps the next difference
										// on Y relative to what is shown.
										LastScaleY = Scale_Y;

										if (LastScaleZ + dif < Scale_Z_Min)
										{
											Scale_Z = Scale_Z_Min;
										}
										else if (LastScaleZ + dif > Scale_Z_Max)
										{
											Scale_Z = Scale_Z_Max;
										}
										else
										{
											Scale_Z = Scale_Z + dif;
										}
										LastScaleZ = Scale_Z;
									}

									// Updated whether or not linking is on, so a later linked edit
									// measures only its own change.
									LastScaleX = Scale_X;
								}
								else if (e.PropertyName == "Scale_Y")
								{
									if (Scale_IsSolidLinked)
									{

										// Same rule as for X, with Y driving X and Z.
										double dif = Scale_Y - LastScaleY;

										//check limits
										if (LastScaleX + dif < Scale_X_Min)
										{
											Scale_X = Scale_X_Min;
										}
										else if (LastScaleX + dif > Scale_X_Max)
										{
											Scale_X = Scale_X_Max;
										}
										else
										{
											Scale_X = Scale_X + dif;
										}
										LastScaleX = Scale_X;

										if (LastScaleZ + dif < Scale_Z_Min)
										{
											Scale_Z = Scale_Z_Min;
										}
										else if (LastScaleZ + dif > Scale_Z_Max)
										{
											Scale_Z = Scale_Z_Max;
										}
										else
										{
											Scale_Z = Scale_Z + dif;
										}
										LastScaleZ = Scale_Z;
									}

									LastScaleY = Scale_Y;
								}
								else if (e.PropertyName == "Scale_Z")
								{
									if (Scale_IsSolidLinked)
									{

										// Same rule as for X, with Z driving X and Y.
										double dif = Scale_Z - LastScaleZ;

										//check limits
										if (LastScaleX + dif < Scale_X_Min)
										{
											Scale_X = Scale_X_Min;
										}
										else if (LastScaleX + dif > Scale_X_Max)
										{
											Scale_X = Scale_X_Max;
										}
										else
										{
											Scale_X = Scale_X + dif;
										}
										LastScaleX = Scale_X;

										if (LastScaleY + dif < Scale_Y_Min)
										{
											Scale_Y = Scale_Y_Min;
										}
										else if (LastScaleY + dif > Scale_Y_Max)
										{
											Scale_Y = Scale_Y_Max;
										}
										else
										{
											Scale_Y = Scale_Y + dif;
										}
										LastScaleY = Scale_Y;
									}

									LastScaleZ = Scale_Z;

								}


								// Runs after the axis branches, so the undo entry, the Unity
								// message and the saved Scaling all carry the already linked
								// values.
								CreateTransformUndoHistory(TransformOperate.Scale);
								NotifyUnityScale(this.ObjectId);
								SaveChangeInfoScale(this.ObjectId);
								break;
						}
						AddTransformUndoHistory();

					}

					IsInit = false;
				}
			}
		}
		#endregion

		#region メッセージウィンドウ
		/// <summary>
		/// Registers the messenger handlers for the page's active lifetime. OnDeactivated removes
		/// these same six registrations.
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();
			// CheckCanbeClose answers close requests, replying only for this page's object.
			WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(
				this,
				MessageToken.TransformPageClose,
				(o, m) => CheckCanbeClose(m));

			// unityで何かの理由でconfinfoが変わったら通知を受け取ります。
			WeakReferenceMessenger.Default.Register<object, String>(
				this,
				MessageToken.DeviceUpdateConfigInfoCenter,
				(o, m) => UpdateDeviceConfigInfoCenter(m));

			WeakReferenceMessenger.Default.Register<object, String>(
				this,
				MessageToken.DeviceUpdateConfigInfoRotation,
				(o, m) => UpdateDeviceConfigInfoRotation(m));


			WeakReferenceMessenger.Default.Register<object, String>(
				this,
				MessageToken.DeviceUpdateConfigInfoScale,
				(o, m) => UpdateDeviceConfigInfoScale(m));

			/// <summary>再做著鍵卸載界面
			/// </summary>
			WeakReferenceMessenger.Default.Register<object, String>(
				this,
				MessageToken.SimUndoCommandDeactivate,
				(o, m) => BaseOnDeactivated());


			/// <summary>重做著鍵加載界面
			/// </summary>
			WeakReferenceMessenger.Default.Register<object, String>(
				this,
				MessageToken.SimUndoCommandActivation,
				(o, m) => BaseOnLoad());
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, String>(this, MessageToken.TransformPageClose);
			WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.DeviceUpdateConfigInfoCenter);
			WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.DeviceUpdateConfigInfoRotation);
			WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.DeviceUpdateConfigInfoScale);
			WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.SimUndoCommandDeactivate);
			WeakReferenceMessenger.Default.Unregister<object, String>(this, MessageToken.SimUndoCommandActivation);
		}

		/// <summary>
		/// 再做著鍵卸載界面
		/// </summary>
		public void BaseOnDeactivated()
		{
			//ウィンドウクローズ時の機能
			SimUnregisterUndoAction();
			// UnUIUndoAction is called directly, so it must be set before a
			// SimUndoCommandDeactivate message arrives.
			UnUIUndoAction();
		}

		/// <summary>
		/// 重做著鍵加載界面
		/// </summary>
		public void BaseOnLoad()
		{
			//ウィンドウクローズ時の機能
			SimRegisterUndoAction();
			UIUndoAction();
		}
		#endregion

		/// <summary>
		/// Activating the recipient here runs OnActivated, so the messenger handlers exist as soon
		/// as the view model is built.
		/// </summary>
		public TransformPageViewModel() : base()
		{
			if (!this.IsActive)
			{
				IsInit = true;
				this.IsActive = true;
				IsInit = false;
			}

			// The result is used without a null check, so ObjectId must already name an existing
			// object. IsInit stays set below so none of the type-specific assignments counts as an
			// edit.
			var objInfo = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
			IsInit = true;
			// Structures hide scale by default with limits of 100. FakeRiver raises the limits to
			// 1000, and Import also shows every scale control.
			if (objInfo.ObjType == ObjectTypes.Structure)
			{
				IsShowScale = Visibility.Collapsed;
				IsShowScaleZ = Visibility.Collapsed;
				Scale_X_Max = 100;
				Scale_Y_Max = 100;
				Scale_Z_Max = 100;

				StructureObject structureObject = (StructureObject)objInfo;
				if (structureObject.StructureType == StructureTypes.FakeRiver)
				{
					Scale_X_Max = 1000;
					Scale_Y_Max = 1000;
					Scale_Z_Max = 1000;
				}
				else if (structureObject.StructureType == StructureTypes.Import)
				{
					IsShowScale = Visibility.Visible;
					IsShowScaleZ = Visibility.Visible;
					Scale_X_Max = 1000;
					Scale_Y_Max = 1000;
					Scale_Z_Max = 1000;

					FileInfo fileInfo = new FileInfo(Utilities.Utilities.getPathFromFileName(((StructureImport)structureObject.StructurePrefab).ModelFilePath, "Model", this.ObjectId));
					// The model file's extension is compared in lower case, so ".FBX" also marks
					// the object as FBX.
					if (fileInfo.Extension.ToLower().Equals(".fbx"))
					{
						_isFbxObject = true;
					}
				}
			}
			else
			{
				// Other object types never show scale, and cameras additionally show rotation
				// settings.
				IsShowScale = Visibility.Collapsed;
				if (objInfo.ObjType == ObjectTypes.Camera)
				{
					IsShowRotationSetting = Visibility.Visible;
				}
			}

			// Applies the same stage-based position range as OnPropertyChanged.
			var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
			if (stage != null)
			{
				Position_X_Min = -250 - stage.UserCoordinate.X;
				Position_X_Max = 250 - stage.UserCoordinate.X;
				Position_Y_Min = -500 - stage.UserCoordinate.Y;
				Position_Y_Max = 500 - stage.UserCoordinate.Y;
				Position_Z_Min = -250 - stage.UserCoordinate.Z;
				Position_Z_Max = 250 - stage.UserCoordinate.Z;
			}
			IsInit = false;
		}

		#region Private Method
		/// <summary>
		/// Replies whether the page may close. A message for another object returns without any
		/// reply. When an expand page is shown, a close request is sent to it on
		/// SettingExpandPageClose from a started task that is waited on synchronously, and that
		/// answer is passed on. Otherwise the reply is true.
		/// </summary>
		protected void CheckCanbeClose(CloseSubPageRequestMessager<Boolean> message)
		{
			Boolean isCanClose = true;

			if (this.ObjectId != message.ObjectId)
			{
				return;
			}

			if (this.ExpandContent != null)
			{
				Task task = new Task(() =>
				{
					isCanClose = (Boolean)WeakReferenceMessenger.Default.Send<CloseSubPageRequestMessager<Boolean>, String>(new CloseSubPageRequestMessager<Boolean>(this.ObjectId), MessageToken.SettingExpandPageClose);
				});
				task.Start();
				task.Wait();
			}
			message.Reply(isCanClose);
		}
		public override void InitShowData(object obj)
		{
			// The parameter selects which group to reset: "Position", "Rotation" or "Scale". A
			// null parameter or any other text changes nothing.
			String paramName = obj == null ? String.Empty : obj.ToString();
			switch (paramName)
			{
				case "Position":
					{
						LoadPositionData(this.ObjectId);
						break;
					}
				case "Rotation":
					{
						LoadRotationData(this.ObjectId);
						break;
					}
				case "Scale":
					{
						LoadScalingData(this.ObjectId);
						break;
					}
			}
		}

		public override void UpdateShowData(string message)
		{
			// Loads the stored ConfigInfo into the page without producing edits, since IsInit
			// covers every assignment. An id that is not a GeneralObject clears IsInit and
			// returns.
			IsInit = true;
			base.UpdateShowData(message);
			GeneralObject generalObject = IIAController.Controller.MasterDataManager.Default.GetObject(message) as GeneralObject;
			if (generalObject == null)
			{
				IsInit = false;
				return;
			}

			this.Position_X = generalObject.ConfigInfo.Center.X;
			this.Position_Y = generalObject.ConfigInfo.Center.Y;
			this.Position_Z = generalObject.ConfigInfo.Center.Z;
			this.Rotation_X = generalObject.ConfigInfo.Rotation.X;
			this.Rotation_Y = generalObject.ConfigInfo.Rotation.Y;
			this.Rotation_Z = generalObject.ConfigInfo.Rotation.Z;
			this.Scale_X = generalObject.ConfigInfo.Scaling.X;
			this.Scale_Y = generalObject.ConfigInfo.Scaling.Y;
			this.Scale_Z = generalObject.ConfigInfo.Scaling.Z;
			// Resynced so the next linked edit measures from the loaded scale.
			LastScaleX = Scale_X;
			LastScaleY = Scale_Y;
			LastScaleZ = Scale_Z;

			if (generalObject.ObjType == ObjectTypes.Structure)
			{
				StructureObject structure = (StructureObject)generalObject;
				String sType = structure.StructureType.ToString();
				// The expand page path is built from the structure type name, relative to this
				// page: the pages stand flat in Structure/, the cone's one folder up.
				String fileName = structure.StructureType == StructureTypes.Cone ? "../TransformExpand{0}Page.xaml" : "Structure/TransformExpand{0}Page.xaml";
				fileName = fileName.Replace("{0}", sType);
				Uri uri = new Uri(fileName, UriKind.Relative);

				this.ExpandContent = new Uri(fileName, UriKind.Relative);
				// Import structures keep their link choice on the prefab. It is restored here and
				// written back by SaveChangeInfoScale.
				if (structure.StructureType == StructureTypes.Import)
				{
					StructureImport imp = (StructureImport)structure.StructurePrefab;
					Scale_IsSolidLinked = imp.IsSolidLinked;
				}
			}

			IsInit = false;
		}

		private void LoadPositionData(String objID)
		{
			// Uses the same Z trick as InitPositionData, so the final assignment yields one
			// tracked position change, but without the FakeRiver offset.
			IsInit = true;
			Position_X = 0;
			Position_Y = 0;
			Position_Z = 0.000001; //Z轴不能为0
			IsInit = false;
			Position_Z = 0;
		}

		private void LoadRotationData(String objID)
		{
			IsInit = true;
			Rotation_X = 0;
			Rotation_Y = 0;
			Rotation_Z = 0.000001; //Z轴不能为0
			IsInit = false;
			Rotation_Z = 0;
		}

		private void LoadScalingData(String objID)
		{
			// Unlike InitSizeData, this always resets to 1 and leaves the link flag and the FBX
			// default aside.
			IsInit = true;
			Scale_X = 1;
			Scale_Y = 1;
			Scale_Z = 0.000001; //Z轴不能为0
			LastScaleX = 1;
			LastScaleY = 1;
			LastScaleZ = 1;
			IsInit = false;
			Scale_Z = 1;
		}

		private void NotifyUnityPosition(String objID)
		{
			// Skipped while a Unity update is being applied.
			if (this.isUnitySend)
			{
				return;
			}

			UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
			IIAVector3 pos = new IIAVector3();
			// Components pass through GetNumberFloat2 with 6, the same as in SaveChangeInfoCenter,
			// so what is sent matches what is stored. The reply callback does nothing.
			pos.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
			pos.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
			pos.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
			msg.UpdateConfigInfo_CenterWpf(this.ObjectId, pos, _ =>
			{
			});
		}

		private void NotifyUnityRotation(String objID)
		{
			if (this.isUnitySend)
			{
				return;
			}

			UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
			IIAVector3 rotation = new IIAVector3();
			// Rotation uses 1 instead of 6, in step with SaveChangeInfoRotation.
			rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
			rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
			rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
			msg.UpdateConfigInfo_RotationWpf(this.ObjectId, rotation, _ =>
			{
			});
		}

		private void NotifyUnityScale(String objID)
		{
			if (this.isUnitySend)
			{
				return;
			}

			UpdateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
			IIAVector3 scale = new IIAVector3();
			scale.X = Utilities.Utilities.GetNumberFloat2(Scale_X, 6);
			scale.Y = Utilities.Utilities.GetNumberFloat2(Scale_Y, 6);
			scale.Z = Utilities.Utilities.GetNumberFloat2(Scale_Z, 6);
			msg.UpdateConfigInfo_ScaleWpf(this.ObjectId, scale, _ =>
			{
			});
		}


		private void UpdateDeviceConfigInfoCenter(object obj)
		{
			// Applies a position pushed from Unity. The payload is a two-element object array: the
			// ids, and a vector array read at the same index as the matching id. IsInit keeps the
			// change handler out, so no undo entry or outgoing message results and only
			// ConfigInfo.Center is saved. Payloads of any other length are ignored.
			this.isUnitySend = true;
			IsInit = true;
			object[] param = (object[])obj;
			if (param.Length == 2)
			{
				String[] objIds = (String[])param[0];
				if (objIds.Length != 0)
				{
					for (int i = 0; i < objIds.Length; i++)
					{
						if (objIds[i] == this.ObjectId)
						{
							IIAVector3[] tmp = (IIAVector3[])param[1];
							if (tmp.Length != 0)
							{
								var stage = IIAController.Controller.MasterDataManager.Default.StageList(true)[0];
								if (stage != null)
								{
									Position_X_Min = -250 - stage.UserCoordinate.X;
									Position_X_Max = 250 - stage.UserCoordinate.X;
									Position_Y_Min = -500 - stage.UserCoordinate.Y;
									Position_Y_Max = 500 - stage.UserCoordinate.Y;
									Position_Z_Min = -250 - stage.UserCoordinate.Z;
									Position_Z_Max = 250 - stage.UserCoordinate.Z;
								}
								IIAVector3 vec = tmp[i];
								this.Position_X = vec.X;
								this.Position_Y = vec.Y;
								this.Position_Z = vec.Z;
								SaveChangeInfoCenter(this.ObjectId);
							}
						}
					}
				}
			}
			IsInit = false;
			this.isUnitySend = false;
		}

		private void UpdateDeviceConfigInfoRotation(object obj)
		{
			// Same flow for rotation, except this message must carry three elements, of which only
			// the first two are read.
			this.isUnitySend = true;
			IsInit = true;
			object[] param = (object[])obj;
			if (param.Length == 3)
			{
				String[] objIds = (String[])param[0];
				if (objIds.Length != 0)
				{
					for (int i = 0; i < objIds.Length; i++)
					{
						if (objIds[i] == this.ObjectId)
						{
							IIAVector3[] tmp = (IIAVector3[])param[1];
							if (tmp.Length != 0)
							{
								IIAVector3 vec = tmp[i];
								this.Rotation_X = vec.X;
								this.Rotation_Y = vec.Y;
								this.Rotation_Z = vec.Z;
								SaveChangeInfoRotation(this.ObjectId);
							}
						}
					}
				}
			}
			IsInit = false;
			this.isUnitySend = false;
		}

		private void UpdateDeviceConfigInfoScale(object obj)
		{
			this.isUnitySend = true;
			IsInit = true;
			object[] param = (object[])obj;
			if (param.Length == 2)
			{
				String[] objIds = (String[])param[0];
				if (objIds.Length != 0)
				{
					for (int i = 0; i < objIds.Length; i++)
					{
						if (objIds[i] == this.ObjectId)
						{
							IIAVector3[] tmp = (IIAVector3[])param[1];
							if (tmp.Length != 0)
							{
								IIAVector3 vec = tmp[i];
								this.Scale_X = vec.X;
								this.Scale_Y = vec.Y;
								this.Scale_Z = vec.Z;
								// Resynced to the incoming scale so a later linked edit starts
								// from it.
								LastScaleX = Scale_X;
								LastScaleY = Scale_Y;
								LastScaleZ = Scale_Z;
								SaveChangeInfoScale(this.ObjectId);
							}
						}
					}
				}
			}
			IsInit = false;
			this.isUnitySend = false;
		}

		private void SaveChangeInfoCenter(String objID)
		{
			// An id that is not a GeneralObject is ignored, and nothing is saved.
			GeneralObject generalObject = IIAController.Controller.MasterDataManager.Default.GetObject(objID) as GeneralObject;
			if (generalObject != null)
			{
				IIAVector3 pos = new IIAVector3();
				pos.X = Utilities.Utilities.GetNumberFloat2(Position_X, 6);
				pos.Y = Utilities.Utilities.GetNumberFloat2(Position_Y, 6);
				pos.Z = Utilities.Utilities.GetNumberFloat2(Position_Z, 6);
				generalObject.ConfigInfo.Center = pos;
			}
		}

		private void SaveChangeInfoRotation(String objID)
		{
			GeneralObject generalObject = IIAController.Controller.MasterDataManager.Default.GetObject(objID) as GeneralObject;
			if (generalObject != null)
			{
				IIAVector3 rotation = new IIAVector3();
				rotation.X = Utilities.Utilities.GetNumberFloat2(Rotation_X, 1);
				rotation.Y = Utilities.Utilities.GetNumberFloat2(Rotation_Y, 1);
				rotation.Z = Utilities.Utilities.GetNumberFloat2(Rotation_Z, 1);
				generalObject.ConfigInfo.Rotation = rotation;
			}
		}

		private void SaveChangeInfoScale(String objID)
		{
			GeneralObject generalObject = IIAController.Controller.MasterDataManager.Default.GetObject(objID) as GeneralObject;
			if (generalObject != null)
			{
				IIAVector3 scale = new IIAVector3();
				scale.X = Utilities.Utilities.GetNumberFloat2(Scale_X, 6);
				scale.Y = Utilities.Utilities.GetNumberFloat2(Scale_Y, 6);
				scale.Z = Utilities.Utilities.GetNumberFloat2(Scale_Z, 6);
				generalObject.ConfigInfo.Scaling = scale;

				// Import structures also persist the current link flag on their prefab.
				if (generalObject is StructureObject strObject && strObject.StructureType == StructureTypes.Import)
				{
					StructureImport imp = (StructureImport)strObject.StructurePrefab;
					imp.IsSolidLinked = Scale_IsSolidLinked;
				}
			}
		}

		private void ScaleChange(String scale)
		{
			WeakReferenceMessenger.Default.Send<String, String>(scale, MessageToken.FlatScaleSelectedUpdate);
		}
		#endregion

		#region Undo / Redo
		public override int OnUndoCallback(object recipient, UndoHistory message)
		{
			// Returns 0 for another object, for another owner type, or for a history that is not a
			// TransformUndoHistory. Otherwise it applies the step and returns 1.
			if (message.ObjId != this.ObjectId || message.OwnerUIParts.GetType() != this.GetType())
			{
				return 0;
			}

			if (message is TransformUndoHistory)
			{
				TransformUndoHistory param = (TransformUndoHistory)message;
				IIAVector3 msg;
				// DataType 0 restores the old vector, and any other value applies the new one.
				if (message.DataType == 0)
				{
					msg = (IIAVector3)param.OldTransformDate;
				}
				else
				{
					msg = (IIAVector3)param.NewTransformDate;
				}

				switch (param.Operate)
				{
					case TransformOperate.Position:
						// Values are written under IsInit, so no new undo entry is recorded. Unity
						// notification and saving are therefore called explicitly.
						IsInit = true;
						this.Position_X = msg.X;
						this.Position_Y = msg.Y;
						this.Position_Z = msg.Z;
						NotifyUnityPosition(param.ObjId);
						SaveChangeInfoCenter(param.ObjId);
						IsInit = false;
						break;
					case TransformOperate.Rotation:
						IsInit = true;
						this.Rotation_X = msg.X;
						this.Rotation_Y = msg.Y;
						this.Rotation_Z = msg.Z;
						NotifyUnityRotation(param.ObjId);
						SaveChangeInfoRotation(param.ObjId);
						IsInit = false;
						break;
					case TransformOperate.Scale:
						IsInit = true;
						this.Scale_X = msg.X;
						this.Scale_Y = msg.Y;
						this.Scale_Z = msg.Z;
						NotifyUnityScale(param.ObjId);
						SaveChangeInfoScale(param.ObjId);
						IsInit = false;
						break;
				}

				// After applying the step, reselects this object by sending its id on
				// DeviceSelected.
				List<String> devices = new List<String>();
				devices.Add(ObjectId);
				WeakReferenceMessenger.Default.Send<List<String>, String>(devices, MessageToken.DeviceSelected);
				return 1;
			}

			return 0;
		}
		#endregion
	}
}
