/*
 * Backs the calendar's schedule list panel. It mirrors CmsDataManager.Default.ScheduleList as
 * ScheduleItem rows, tracks the selected row in Schedule, and reaches the calendar views only
 * through WeakReferenceMessenger tokens. Selecting a schedule broadcasts its date and contents,
 * and then a selected date; that SelectedDateChanged message also comes back here, showing the
 * property section and possibly rebuilding day properties or the selected mode. Add, update and
 * delete rebuild every row and reselect by ScheduleId. Two flags carry state from a selection
 * change to that returning message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Services.Contracts;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Wpf.Ui.Controls;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.ViewModels.CMS.Schedule
{
    public partial class CalendarRightPanelViewModel : ObservableRecipient
    {
        /// <summary>
        /// Both services come from App.GetService in the constructor; ScheduleEdit does nothing
        /// when either of them is null.
        /// </summary>
        private INavigationWindow iiaMainWindow;
        private IPopupWindowService popupWindowService;

        [ObservableProperty]
        private ScheduleItem _schedule;

        [ObservableProperty]
        private ObservableCollection<ScheduleItem> _scheduleContents = new ObservableCollection<ScheduleItem>();

        private ScheduleItem preScheduleItem; //保存並匹配是否為Schedule按鈕切換

        /// <summary>
        /// Set in OnPropertyChanged: true when the latest non-null Schedule has a different
        /// ScheduleId from the one before, and false when the id is the same. Nothing else resets
        /// it, so it stays true across later date selections until Schedule is set again.
        /// </summary>
        private bool blnScheduleSelectChange = false;

        /// <summary>
        /// Visibility of the property section. refreshCalendarPropertySection shows it, and the
        /// PropertySectionHidden message collapses it.
        /// </summary>
        [ObservableProperty]
        private Visibility _showCalendarProperty = Visibility.Collapsed;

        /// <summary>
        /// refreshCalendarSchedule clears this, so the SelectedDateChanged round trip caused by
        /// reselecting after a rebuild does not send RefreshCalendarSelectedMode.
        /// refreshCalendarPropertySection sets it back to true; if no such message arrives, it
        /// stays false until the next one.
        /// </summary>
        private bool isUpdateSelectedMode = true;

        /// <summary>
        /// CalendarRightPanelViewModel constructor.
        /// </summary>
        public CalendarRightPanelViewModel()
        {
            // Setting IsActive runs OnActivated, so those handlers are registered before
            // InitAllSchedule selects the first row and before its messages return to this
            // instance.
            this.IsActive = true;
            iiaMainWindow = App.GetService<INavigationWindow>();
            popupWindowService = App.GetService<IPopupWindowService>();

            // This token is registered here rather than in OnActivated, so OnDeactivated does not
            // remove it.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.RefreshAllSchedule, (o, m) => 
            {
                InitAllSchedule();
            });

            InitAllSchedule();
          

        }
        /// <summary>
        /// Reacts only when Schedule is set to a non-null item; a null selection leaves
        /// preScheduleItem and the flag untouched and sends nothing. The id comparison matters
        /// because list rebuilds create new ScheduleItem instances: reselecting the same schedule
        /// after a rebuild raises the change but leaves blnScheduleSelectChange false.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "Schedule")
            {
                if (null != Schedule)
                {
                    if (null == preScheduleItem || Schedule.ScheduleId != preScheduleItem.ScheduleId)
                    {
                        blnScheduleSelectChange = true;
                        preScheduleItem = Schedule;
                    }
                    else
                    {
                        blnScheduleSelectChange = false;
                    }

                    // Sent for every non-null selection, including the same id, so the calendar is
                    // refreshed after rebuilds too.
                    notifyCalendarEditSectionUpdate();
                }              
            }
        }

        /// <summary>
        /// Add and info-update messages rebuild the list. A date change refreshes the property
        /// section, hide collapses it, and a timetable update re-sends the calendar data for the
        /// current selection.
        /// </summary>
        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<ScheduleContents>, string>(this, MessageToken.AddNewSchedule, (o, m) =>
            {
                refreshCalendarSchedule(m);
            });

            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<ScheduleContents>, string>(this, MessageToken.ScheduleInfoUpdated, (o, m) =>
            {
                refreshCalendarSchedule(m);
            });

            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<DateTime>, string>(this, MessageToken.SelectedDateChanged, (o, m) =>
            {
                refreshCalendarPropertySection(m);
            });

            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.PropertySectionHidden, (o, m) =>
            {
                hiddenPropertySection();
            });

            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.UpdateTimeTableInfoInCalendar, (o, m) =>
            {
                notifyCalendarEditSectionUpdate();
            });

        }

        /// <summary>
        /// Unregisters every handler added in OnActivated, using the message types they were registered with.
        /// </summary>
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.AddNewSchedule);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.ScheduleInfoUpdated);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<DateTime>, string>(this, MessageToken.SelectedDateChanged);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PropertySectionHidden);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateTimeTableInfoInCalendar);
        }

        [RelayCommand]
        public void ScheduleEdit(object obj)
        {
            if(!(obj is ScheduleItem)) 
                return;

            ScheduleItem si = (ScheduleItem)obj;

            // The popup receives a two-element list: the stored contents for the row's ScheduleId,
            // followed by the mode index.
            if (iiaMainWindow != null && popupWindowService != null)
            {
                var ScheduleList = new List<object>();
                ScheduleList.Add(CmsDataManager.Default.GetContents(si.ScheduleId));                

                //Setting index = 1 for 編輯排程.
                ScheduleList.Add(1);
                popupWindowService.ShowDialog<ScheduleCopyOrChangePopWindow>(iiaMainWindow, ScheduleList);
            }
        }

        [RelayCommand]
        public void ScheduleCopy(object obj)
        {
            // Copying stops once the stored list holds Utilities.Maximum entries, unless the
            // warning dialog returns true; GetValueOrDefault treats both null and false as stop.
            if (CmsDataManager.Default.ScheduleList.Count>= Utilities.Utilities.Maximum)
            {
                bool? result = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MS_Title"), LanguageUtils.GetLanguageText("WM_CMS_MS_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
                if (!result.GetValueOrDefault())
                    return;

            }

            if (!(obj is ScheduleItem)) return;

            ScheduleItem si = (ScheduleItem)obj;
            // GetCopyName derives the new name from the existing schedules and the source name.
            // The result is checked against InputMaxLength in the same way as the count check
            // above.
            string newName = Utilities.Utilities.GetCopyName(CmsDataManager.Default.ScheduleList, si.ScheduleName);
            if (newName.Length > Utilities.Utilities.InputMaxLength)
            {
                bool? result = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_EC_Title"), LanguageUtils.GetLanguageText("WM_CMS_EC_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
                if (!result.GetValueOrDefault())
                    return;

            
            }
            copyNewSchedule(newName, si.ScheduleId);
        }

        [RelayCommand]
        public void ScheduleDelete(object obj)
        {
            if (!(obj is ScheduleItem)) return;

            // Nothing is deleted unless the confirmation returns true.
            bool? result = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_DS_Title"), LanguageUtils.GetLanguageText("WM_CMS_DS_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
            if (result.GetValueOrDefault())
            {

                // Collapses the property section first; while active, this instance is itself
                // registered for this token.
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.PropertySectionHidden);
                                            
                ScheduleItem si = (ScheduleItem)obj;
                CmsDataManager.Default.DeleteContents(si.ScheduleId);


                // The index is taken before the list is rebuilt, so the list still contains the
                // deleted row. Example with rows A, B, C: deleting B (index 1) selects C, deleting
                // C (index 2, the last) selects B, and deleting an only row leaves Schedule on the
                // deleted item.
                int current = ScheduleContents.ToList().FindIndex(o => o.ScheduleId == si.ScheduleId);
                if (current == (ScheduleContents.Count-1))
                {                
                    if (current > 0)
                    {
                        this.Schedule = ScheduleContents[current- 1];                        
                    }
                }
               else
                {
                    this.Schedule = ScheduleContents[current + 1];
                }
              
                // A null payload makes refreshCalendarSchedule keep the selection chosen above. In
                // the single-row case the deleted id is no longer found, so Schedule becomes null.
                refreshCalendarSchedule(new TransferValueMessage<ScheduleContents>(null));
               
                // Broadcast for other listeners once the list and the selection are updated.
                WeakReferenceMessenger.Default.Send("", MessageToken.DeletedSchedule);
            }
        }

        /// <summary>
        /// Replaces the collection with a fresh one built from the stored list, with every row out
        /// of edit mode. It then selects the first row, which starts the calendar update through
        /// OnPropertyChanged. With no schedules, Schedule keeps its previous value.
        /// </summary>
        private void InitAllSchedule()
        {
            ScheduleContents = new ObservableCollection<ScheduleItem>();
            CmsDataManager.Default.ScheduleList.ForEach(o =>
            {
                ScheduleItem item = new ScheduleItem();
                item.ScheduleId = o.ContentsId;
                item.ScheduleName = o.ContentsName;
                item.IsEdit = Visibility.Collapsed;
                ScheduleContents.Add(item);
            });

            if (ScheduleContents.Count > 0)
            {
                Schedule = ScheduleContents[0];
            }
        }

        /// <summary>
        /// 實作:新增行程後刷新GUI的Calendar行程清單並自動顯示新的行程的日曆明細
        /// </summary>
        /// <param name="msg"></param>
        private void refreshCalendarSchedule(TransferValueMessage<ScheduleContents> msg)
        {
            // The target id comes from the message when it carries contents (a new or updated
            // schedule). Otherwise it comes from the current selection, as after a delete.
            ScheduleItem scheduleTemp = new ScheduleItem();
            isUpdateSelectedMode = false;
            if (null != msg.TValue)
            {
                scheduleTemp.ScheduleId = msg.TValue.ContentsId;
                scheduleTemp.ScheduleName = msg.TValue.ContentsName;
            }
            else
            {
                scheduleTemp = Schedule;
            }

            // The rows are rebuilt rather than edited, so the previous ScheduleItem instances are
            // discarded and the selection must be looked up again by id.
            ScheduleContents = new ObservableCollection<ScheduleItem>();
            CmsDataManager.Default.ScheduleList.ForEach(o =>
            {
                ScheduleItem item = new ScheduleItem();
                item.ScheduleId = o.ContentsId;
                item.ScheduleName = o.ContentsName;
                item.IsEdit = Visibility.Collapsed;
                ScheduleContents.Add(item);
            });

            if (null != scheduleTemp)
            {
                // Example: with rebuilt rows A, X, B and target X, the index is 1 and the new X
                // row is selected. A target missing from the stored list gives -1 and clears the
                // selection.
                int current = ScheduleContents.ToList().FindIndex(o => o.ScheduleId == scheduleTemp.ScheduleId);
                if (current < 0)
                {
                    Schedule = null;
                }
                else
                {
                    Schedule = ScheduleContents[current];
                }
            }
        }

        /// <summary>
        /// 實作:讓CalendarEditSection區域刷新月份和日期相關資訊 條件:行程選擇下拉選單和語言非必要更動
        /// </summary>
        private void notifyCalendarEditSectionUpdate()
        {
           
            if (null != Schedule)
            {
                // Looks up the stored contents by id; if the selection no longer exists there,
                // nothing is sent.
                var result = CmsDataManager.Default.ScheduleList.Find(o => o.ContentsId == Schedule.ScheduleId);
                if (null != result)
                {                                        
                    // The calendar first moves to CurrentDate and receives the full contents. Then
                    // a selected date is announced, which also reaches
                    // refreshCalendarPropertySection on this instance.
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>(result.CurrentDate), MessageToken.CalendarUpdateSelectedDay);
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(result), MessageToken.CalendarInfoUpdate);
                    // The first DayInfoList entry supplies the selected date; a schedule with no
                    // days falls back to the current time.
                    if (result.DayInfoList != null && result.DayInfoList.Count > 0)
                    {                        
                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>(result.DayInfoList[0].DateTime), MessageToken.SelectedDateChanged);
                    }
                    else
                    {                        
                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>(DateTime.Now), MessageToken.SelectedDateChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every SelectedDateChanged message, whether it comes from this class or
        /// elsewhere.
        /// </summary>
        private void refreshCalendarPropertySection(TransferValueMessage<DateTime> msg)
        {      
            ShowCalendarProperty = Visibility.Visible;

            // Day properties are re-initialised only while blnScheduleSelectChange is true, that
            // is, after a switch to a different schedule id.
            if (null != Schedule && blnScheduleSelectChange == true)
            {                
                var sc = (ScheduleContents)CmsDataManager.Default.GetContents(Schedule.ScheduleId);
                WeakReferenceMessenger.Default.Send<ScheduleContents, string>(sc, MessageToken.InitScheduleDayProperty);
            }

            // Skipped once right after refreshCalendarSchedule, which clears isUpdateSelectedMode;
            // resetting it below limits the skip to a single message.
            if (null != Schedule && true == isUpdateSelectedMode)
            {
                var sc = (ScheduleContents)CmsDataManager.Default.GetContents(Schedule.ScheduleId);
                WeakReferenceMessenger.Default.Send<ScheduleContents, string>(sc, MessageToken.RefreshCalendarSelectedMode);
            }

            isUpdateSelectedMode = true;
        }

        private void hiddenPropertySection()
        {
            ShowCalendarProperty = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the copy through CmsFactory and copies DayStaTime and CurrentDate from the
        /// source. It creates a new DayInfoContents for each source day with that day's start, end,
        /// date and timetable id, so the copy's day list holds separate objects. The copy is
        /// announced as AddNewSchedule, which this instance handles by rebuilding the list and
        /// looking the copy up by ContentsId.
        /// </summary>
        private void copyNewSchedule(string scheduleName, string objID)
        {
            ScheduleContents temp = new ScheduleContents();
            ScheduleContents sc = (ScheduleContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(temp);


            // The source is fetched by objID, but the copy takes the new name rather than the
            // source's name.
            ScheduleContents si = (ScheduleContents)CmsDataManager.Default.GetContents(objID);
            sc.ContentsName = scheduleName;
            sc.DayStaTime = si.DayStaTime;
            sc.CurrentDate = si.CurrentDate;
            foreach (DayInfoContents e in si.DayInfoList)
            {
                DayInfoContents dayInfo = new DayInfoContents();
                dayInfo.StartTime = e.StartTime;
                dayInfo.EndTime = e.EndTime;
                dayInfo.DateTime = e.DateTime;
                dayInfo.TimeTableId = e.TimeTableId;
                sc.DayInfoList.Add(dayInfo);
            }
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(sc), MessageToken.AddNewSchedule);
        }
    }
}
