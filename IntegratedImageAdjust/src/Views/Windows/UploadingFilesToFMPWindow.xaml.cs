/*
 * Shows the sending of playlists or schedules from each CMS group to that group's checked FMP
 * devices, with one progress row per group. The constructor keeps only the groups that pass the
 * send checks and adds a row for each. It also hooks a one-shot Loaded handler, which sends group
 * by group on a background task and then updates all rows and the header on the UI thread. The
 * static UploadingPlayList and UploadingSchedule methods run one group's work while a half-second
 * timer refreshes its row. The abort callback and timer they store are static and shared with the
 * close button.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.CMS.Schedule;
using SharpCompress;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LorviZa.Views.Windows
{
	public partial class UploadingFilesToFMPWindow : Window
	{
		/// <summary>
		/// Records which button closed the window; the shown code only ever assigns Close.
		/// </summary>
		public enum ButtonType
		{
			Close,
			Confirm
		}

		private ButtonType _clickButtonType = ButtonType.Close;

		public ButtonType ClickButtonType
		{
			get { return _clickButtonType; }
		}

		/// <summary>
		/// One row per group that passed the send checks in the constructor. Rows are later looked
		/// up by GropId with FirstOrDefault, so if a group id appeared twice, only its first row
		/// would be updated.
		/// </summary>
		public ObservableCollection<UploadingFilesToFMPWindowModel> UploadingFilesGrops { get; set; } = new ObservableCollection<UploadingFilesToFMPWindowModel>();
		/// <summary>
		/// Filled only in playlist mode and walked by index on the background task. It holds every
		/// group, including those that got no row.
		/// </summary>
		public ObservableCollection<PlaySyncGroupSectionViewModel> PlaylistGroupSections = new ObservableCollection<PlaySyncGroupSectionViewModel>();
		/// <summary>
		/// Filled only in schedule mode; like the playlist list, it holds every group, not just
		/// those with a row.
		/// </summary>
		public ObservableCollection<CalendarGroupSectionViewModel> ScheduleGroupSections = new ObservableCollection<CalendarGroupSectionViewModel>();

		public UploadingFilesToFMPWindow()
		{
			InitializeComponent();

			DataContext = this;
		}

		/// <summary>
		/// isPlayList picks the playlist or the schedule path. Each path fills its own section
		/// list, builds rows and attaches a different Loaded handler, so the two lists are never
		/// both filled.
		/// </summary>
		public UploadingFilesToFMPWindow(string title, string message, string abortBbuttonText, Boolean isPlayList) : this()
		{
			if (isPlayList)
			{

				foreach (var group in CmsDataManager.Default.GroupList)
				{
					PlaySyncGroupSectionViewModel _groupSection = new PlaySyncGroupSectionViewModel(group.ContentsId);
					PlaylistGroupSections.Add(_groupSection);
				}

				foreach (var groupSection in PlaylistGroupSections)
				{
					// A group qualifies only if it is not already playing on the FMP, has playlist
					// items, has at least one checked FMP and its item paths raise no error. The
					// Loaded handler repeats this same test, so send attempts line up with the
					// rows built here.
					if (!groupSection.IsPlayonFMP && groupSection.PlaylistItemsCollection.Count > 0)
					{
						if (groupSection.FmpModelsCollection.Count(fmp => fmp.IsChecked) > 0 && !groupSection.PopPlaylistPathError(groupSection.PlaylistItemsCollection.ToList()))
						{
							var item = new UploadingFilesToFMPWindowModel();
							item.GroupName = groupSection.GroupName;
							item.GropId = groupSection.GroupId;
							item.UploadProgressForBarValue = 0;
							item.UploadProgressForNumberValue = 0;
							// Rows start at zero progress and a zero time, which the upload timer
							// later replaces with the elapsed time.
							item.UploadTimeValue = LanguageUtils.GetLanguageText("NM_CMS_SE_Time") + "00:00:00";

							UploadingFilesGrops.Add(item);
						}
					}
				}
				this.titleTextBlock.Text = title;
				this.contentTextBlock.Text = message;
				this.closeBtn.Content = abortBbuttonText;
				// Owning the window by the main window keeps this dialog above it.
				this.Owner = Application.Current.MainWindow;

				Loaded += UploadingPlayListToFMPWindow_Loaded;

				// Returning here keeps the schedule path below from also running.
				return;
			}

			foreach (var group in CmsDataManager.Default.GroupList)
			{
				CalendarGroupSectionViewModel _groupSection = new CalendarGroupSectionViewModel(group.ContentsId);
				ScheduleGroupSections.Add(_groupSection);
			}

			foreach (var groupSection in ScheduleGroupSections)
			{
				// A schedule group qualifies when at least one FMP is checked, a schedule exists
				// and the media check on it reports no error.
				if (groupSection.FmpList.Count(fmp => fmp.IsChecked) != 0 && groupSection.Schedule != null && !groupSection.CheckScheduleMediaError(groupSection.Schedule))
				{
					var item = new UploadingFilesToFMPWindowModel();
					item.GroupName = groupSection.GroupName;
					item.GropId = groupSection.GroupId;
					item.UploadProgressForBarValue = 0;
					item.UploadProgressForNumberValue = 0;
					item.UploadTimeValue = LanguageUtils.GetLanguageText("NM_CMS_SE_Time") + "00:00:00";

					UploadingFilesGrops.Add(item);
				}
			}

			this.titleTextBlock.Text = title;
			this.contentTextBlock.Text = message;
			this.closeBtn.Content = abortBbuttonText;
			this.Owner = Application.Current.MainWindow;

			Loaded += UploadingScheduleToFMPWindow_Loaded;
		}

		/// <summary>
		/// Runs once: the handler removes itself first, so a later Loaded event cannot start a
		/// second send.
		/// </summary>
		private void UploadingPlayListToFMPWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Loaded -= UploadingPlayListToFMPWindow_Loaded;

			// Sending runs off the UI thread. The final changes to the rows and header controls go
			// through the dispatcher.
			Task.Factory.StartNew(() =>
			{
				for (int i = 0; i < PlaylistGroupSections.Count; i++)
				{
					var group = PlaylistGroupSections[i];
					var fmpList = group.FmpModelsCollection.Where(fmp => fmp.IsChecked).ToList();

					if (!group.IsPlayonFMP && group.PlaylistItemsCollection.Count > 0)
					{
						if (group.FmpModelsCollection.Count(fmp => fmp.IsChecked) > 0 && !group.PopPlaylistPathError(group.PlaylistItemsCollection.ToList()))
						{
							// A group whose playlist holds HAP video and whose targets include an
							// SDM device is not sent. Instead, its row is switched to the error
							// state with the HAP title and tip.
							if (CheckCannotPlayHAPError(group.PlaylistItemsCollection, fmpList)) {

								var windowModel = UploadingFilesGrops.FirstOrDefault(x => x.GropId == group.GroupId);
								if (windowModel != null)
								{
									windowModel.Title = LanguageUtils.GetLanguageText("WM_CMS_HSD_Title");
									windowModel.Tip = LanguageUtils.GetLanguageText("WM_CMS_HSD_Content");

									windowModel.IsError = true;
									windowModel.IsSuccessResult = false;

									// update UI
									windowModel.Running_UpdateUIControl();
								}
							} else if (group.SendAllPlayListToFmp(group.GroupId, this, fmpList, null))
							{
								// A true result from the send ends the task at once, so the
								// remaining groups are not sent and the final row and header
								// update below does not run.
								return;
							}
						}
					}
				}

				// update result info to UI
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					// ToList runs the ForEach over a copy of the rows, and each row switches to
					// its finished display. Replacing the abort text on the button means a later
					// click no longer matches the abort check in the close handler.
					UploadingFilesGrops.ToList().ForEach(x => {
						// update UI
						x.Runed_UpdateUIControl();
					});

					this.closeBtn.Content = LanguageUtils.GetLanguageText("GL_Close");
					this.titleTextBlock.Text = LanguageUtils.GetLanguageText("NM_CMS_SEC_Title");
					this.contentTextBlock.Text = "\n";
				}));
			});
		}

		/// <summary>
		/// Mirrors the playlist handler for schedules, including the early return when
		/// CmsHelper.SendAllScheduleToFmp returns true.
		/// </summary>
		private void UploadingScheduleToFMPWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Loaded -= UploadingScheduleToFMPWindow_Loaded;

			Task.Factory.StartNew(() =>
			{
				for (int i = 0; i < ScheduleGroupSections.Count; i++)
				{
					var group = ScheduleGroupSections[i];
					var fmpList = group.FmpList.Where(fmp => fmp.IsChecked).ToList();

					if (fmpList.Count != 0 && group.Schedule != null && !group.CheckScheduleMediaError(group.Schedule))
					{
						// The schedule overload of the HAP check takes the schedule's ContentsId
						// instead of a list of playlist items.
						if (CheckCannotPlayHAPError(group.Schedule.ContentsId, fmpList))
						{
							var windowModel = UploadingFilesGrops.FirstOrDefault(x => x.GropId == group.GroupId);
							if (windowModel != null)
							{
								windowModel.Title = LanguageUtils.GetLanguageText("WM_CMS_HSD_Title");
								windowModel.Tip = LanguageUtils.GetLanguageText("WM_CMS_HSD_Content");

								windowModel.IsError = true;
								windowModel.IsSuccessResult = false;

								// update UI
								windowModel.Running_UpdateUIControl();
							}
						}
						else if (CmsHelper.SendAllScheduleToFmp(group.FmpList, group.Schedule, group.SendScheduleToAllFmp, group.GroupId, this))
						{
							return;
						}
					}
				}

				// update result info to UI
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					UploadingFilesGrops.ToList().ForEach(x => {
						// update UI
						x.Runed_UpdateUIControl();
					});

					this.closeBtn.Content = LanguageUtils.GetLanguageText("GL_Close");
					this.titleTextBlock.Text = LanguageUtils.GetLanguageText("NM_CMS_SEC_Title");
					this.contentTextBlock.Text = "\n";
				}));
			});
		}

		/// <summary>
		/// Runs one group's work on the calling thread and, when processWork is given, refreshes
		/// that group's row every half second until the work returns. If no row has the given
		/// groupId, nothing runs, not even work. The abort callback is stored before the lookup, so
		/// it is replaced even in that case.
		/// </summary>
		public static void UploadingPlayList(UploadingFilesToFMPWindow messageBox, string groupId, Action work, Action abortwork, Action<UploadingFilesToFMPWindowModel> processWork = null, Action<UploadingFilesToFMPWindowModel> resultWork = null)
		{
			abortAction = abortwork;

			var group = messageBox.UploadingFilesGrops.FirstOrDefault(x => x.GropId == groupId);
			if (group != null)
			{
				if (processWork != null)
				{
					double elapsedTime = 0;

					// A DispatcherTimer ticks on the dispatcher it was created on. Creating it
					// through the UI dispatcher lets ticks update the row while work blocks this
					// thread.
					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						timer = new DispatcherTimer();
					}));

					timer.Interval = TimeSpan.FromSeconds(0.5);
					timer.Tick += (s, e) =>
					{
						processWork?.Invoke(group);

						// The number shown is the bar value truncated, so 42.9 becomes 42.
						group.UploadProgressForNumberValue = (int)group.UploadProgressForBarValue;

						// Elapsed time counts ticks rather than reading a clock. After seven ticks
						// it is 3.5 seconds, which hh:mm:ss shows as 00:00:03.
						elapsedTime += 0.5;
						TimeSpan timeSpan = TimeSpan.FromSeconds(elapsedTime);
						group.UploadTimeValue = LanguageUtils.GetLanguageText("NM_CMS_SE_Time") + timeSpan.ToString(@"hh\:mm\:ss");
					};
					timer.Start();
				}

				if (work != null)
				{
					// work runs synchronously, so this method returns only after the work and
					// resultWork finish. The timer is stopped afterwards through the dispatcher.
					work();

					if(resultWork != null)
					{
						resultWork?.Invoke(group);
					}

					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						if (timer != null && timer.IsEnabled == true)
						{
							timer.Stop();
						}
					}));
				} 
			}
		}

		/// <summary>
		/// Same steps as UploadingPlayList. Both methods write the same static abortAction and
		/// timer, so the latest call owns them.
		/// </summary>
		public static void UploadingSchedule(UploadingFilesToFMPWindow messageBox, string groupId, Action work, Action abortwork, Action<UploadingFilesToFMPWindowModel> processWork = null, Action<UploadingFilesToFMPWindowModel> resultWork = null)
		{
			abortAction = abortwork;

			var group = messageBox.UploadingFilesGrops.FirstOrDefault(x => x.GropId == groupId);
			if (group != null)
			{
				if (processWork != null)
				{
					double elapsedTime = 0;

					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						timer = new DispatcherTimer();
					}));

					timer.Interval = TimeSpan.FromSeconds(0.5);
					timer.Tick += (s, e) =>
					{
						processWork?.Invoke(group);

						group.UploadProgressForNumberValue = (int)group.UploadProgressForBarValue;

						elapsedTime += 0.5;
						TimeSpan timeSpan = TimeSpan.FromSeconds(elapsedTime);
						group.UploadTimeValue = LanguageUtils.GetLanguageText("NM_CMS_SE_Time") + timeSpan.ToString(@"hh\:mm\:ss");
					};
					timer.Start();
				}

				if (work != null)
				{
					work();

					if (resultWork != null)
					{
						resultWork?.Invoke(group);
					}

					Application.Current.Dispatcher.Invoke(new Action(() =>
					{
						if (timer != null && timer.IsEnabled == true)
						{
							timer.Stop();
						}
					}));
				}
			}
		}

		private void ConfirmBtnClick(object sender, RoutedEventArgs e)
		{
		}

		private static bool isAbort = false;
		private static Action abortAction;
		private static DispatcherTimer timer;
		private void CloseBtnClick(object sender, RoutedEventArgs e)
		{
			// While the button still shows the abort text, sending is treated as running. The
			// timer is stopped, the stored abort callback runs and a notice is shown.
			if (closeBtn.Content as string == LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort")) {

				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					if (timer != null && timer.IsEnabled == true)
					{
						timer.Stop();
					}
				}));

				// run abort action
				abortAction?.Invoke();
				// Cleared so that a second press cannot run the same abort again.
				abortAction = null;

				MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Info, LanguageUtils.GetLanguageText("NM_CMS_Abort_Title"), string.Empty, string.Empty, string.Empty);
			}

			// Closing always reports a false dialog result, whether or not an abort ran.
			_clickButtonType = ButtonType.Close;
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// 传输结果综合显示页面，点击提示按钮显示提示信息
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowMessageButton_Click(object sender, RoutedEventArgs e)
		{
			// Each result button is bound to one row, so its DataContext supplies the title and
			// tip to show.
			var model = (sender as Button).DataContext as UploadingFilesToFMPWindowModel;
			if (model == null) return;

			// The flags are checked in the order success, warning, error, and the first one set
			// picks the icon. If none is set, no icon is shown.
			var iconType = MessageBoxWindow.IconType.None;
			if (model.IsSuccess)
			{
				iconType = MessageBoxWindow.IconType.Success;
			}
			else if (model.IsWarning)
			{
				iconType = MessageBoxWindow.IconType.Warning;
			}
			else if (model.IsError)
			{
				iconType = MessageBoxWindow.IconType.Error;
			}

			MessageBoxWindow.ShowDialog(null, iconType, model.Title, model.Tip, "", LanguageUtils.GetLanguageText("GL_Close"));
		}

		/// <summary>
		/// 根据设置信息，判断是否能够成功传输任务
		/// </summary>
		/// <returns></returns>
		private bool CheckCannotPlayHAPError(string scheduleId, IList<FmpItem> fmpList)
		{
			// The result is true only when the schedule contains HAP video and at least one target
			// is an SDM device. An empty fmpList gives false.
			bool isCanNotPlayHAPError = false;
			bool containSDM = false;
			bool containHAP = false;

			if (CmsHelper.ScheduleContainHAPVideo(scheduleId))
			{
				containHAP = true;
			}

			// The loop stops at the first SDM device, since one is enough to decide.
			foreach (var fmp in fmpList)
			{
				// Check whether the target displays include SCP/SDM.
				if (CmsHelper.IsSDMDevice(fmp.Fmp))
				{
					containSDM = true;
					break;
				}
			}

			if (containSDM && containHAP)
			{
				isCanNotPlayHAPError = true;
			}

			return isCanNotPlayHAPError;
		}

		private bool CheckCannotPlayHAPError(IList<PlaylistItemModel> playListItemLists ,IList<FMPItemModel> fmpList)
		{
			bool isCanNotPlayHAPError = false;
			bool containSDM = false;
			bool containHAP = false;

			// containHAP is overwritten on each pass, but the loop stops at the first item with
			// HAP, so it ends true if any item has HAP. An empty playlist leaves it false.
			foreach (var item in playListItemLists)
			{
				containHAP = CmsHelper.PlayListContainHAPVideo(item.PlaylistContent.ContentsId);
				if (containHAP)
				{
					break;
				}
			}

			foreach (var fmp in fmpList)
			{
				// Check whether the target displays include SCP/SDM.
				if (CmsHelper.IsSDMDevice(fmp.FmpObj))
				{
					containSDM = true;
					break;
				}
			}

			// As in the schedule overload, a send is blocked only when HAP content and an SDM
			// target are both found.
			if (containSDM && containHAP)
			{
				isCanNotPlayHAPError = true;
			}

			return isCanNotPlayHAPError;
		}
	}
}
