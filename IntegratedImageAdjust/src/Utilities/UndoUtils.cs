/*
 * Keeps process-wide undo and redo lists of UndoHistory records and replays them by messaging. Add
 * pushes a record and clears redo, may fold a mouse-up record into the previous one for the same
 * owner, and keeps at most 100 entries. Undo and Redo move the newest record between the two
 * lists, tag it and send it through WeakReferenceMessenger, so subscribers apply the change.
 * IsExecuting is raised around that send, so edits made by subscribers aren't recorded. The public
 * IsLock field blocks only Undo and Redo, while Lock and UnLock set IsLocking, which blocks Add,
 * Update and Delete.
 */
using LorviZa.Models;
using CommunityToolkit.Mvvm.Messaging;
using static LorviZa.ViewModels.Messager.MessageToken;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Utilities
{
    public static class UndoUtils
    {
        /// <summary>
        /// When an Add pushes the count past this, the oldest entry at index 0 is dropped.
        /// </summary>
        private static uint MaxHistoryCount = 100;
        /// <summary>
        /// True only while a record is being sent from Undo or Redo; Add, Update and Delete do
        /// nothing during that window.
        /// </summary>
        private static bool IsExecuting = false;
        private static bool IsLocking = false;
        private static List<UndoHistory> undoHistoryList = new List<UndoHistory>();
        private static List<UndoHistory> redoHistoryList = new List<UndoHistory>();

        /// <summary>
        /// Shared by Undo and Redo, so a call to either one throttles the other.
        /// </summary>
        private static DateTime _lastUndoRedoTime = DateTime.MinValue;
        private static readonly TimeSpan UndoRedoThrottleInterval = TimeSpan.FromMilliseconds(300);

        public static bool IsLock = false;

        /// <summary>
        /// 操作をアンドゥする
        /// また、アンドゥ対象の操作情報をredoHistoryListに登録する
        /// </summary>
        public static int Undo()
        {
            //undoHistoryListからアンドゥ対象を取得する
            if (IsLock)
            {
                return 0;
            }
            // Both constants are 0, so every path of this method returns 0.
            const int IS_SKIP_EVENT = 0;
            const int IS_REGISTERED_HISTORY = 0;
            int result = IS_SKIP_EVENT;

            // Prevent rapid successive undo/redo actions
            DateTime now = DateTime.UtcNow;
            // Calls within 300 ms of the last accepted undo or redo are ignored and do not update
            // the timestamp. Example: an undo at 0 ms followed by a redo at 200 ms drops the redo,
            // while a redo at 350 ms runs. An accepted call stamps the time even when the list is
            // empty.
            if (now - _lastUndoRedoTime < UndoRedoThrottleInterval)
            {
                return result;
            }
            _lastUndoRedoTime = now;
            
            int target_index = undoHistoryList.Count - 1;
            if (target_index >= 0)
            {
                var target = undoHistoryList[target_index];

                // The record is moved before the message goes out, so subscribers already find it
                // on the redo list.
                undoHistoryList.RemoveAt(target_index);
                redoHistoryList.Add(target);  //redoリストに操作情報を登録する

                //親プロシジャーで、操作情報を持ったメッセージを送信する
                IsExecuting = true;
                target.DataType = HistoryType.Undo; //Undo動作で実行中
                // Subscribers receive the same instance that is stored in the list, with DataType
                // telling them which direction to apply.
                WeakReferenceMessenger.Default.Send(target);
                IsExecuting = false;

                result = IS_REGISTERED_HISTORY;
            }

            return result;
        }

        public static List<UndoHistory> GetUndoHistoryList()
        {
            // Returns the live list, so changes made by the caller alter the history directly.
            return undoHistoryList;
        }

        /// <summary>
        /// アンドゥをやり直す
        /// また、やり直し対象の操作情報をundoHistoryListに登録する
        /// </summary>
        public static int Redo()
        {
            if (IsLock)
            {
                return 0;
            }
            const int IS_SKIP_EVENT = 0;
            const int IS_REGISTERED_HISTORY = 0;
            int result = IS_SKIP_EVENT;

            // Prevent rapid successive undo/redo actions
            DateTime now = DateTime.UtcNow;
            if (now - _lastUndoRedoTime < UndoRedoThrottleInterval)
            {
                return result;
            }
            _lastUndoRedoTime = now;

            int target_index = redoHistoryList.Count - 1;
            if (target_index >= 0)
            {
                var target = redoHistoryList[target_index];

                redoHistoryList.RemoveAt(target_index);
                // The record goes back to the end of the undo list, so the next Undo takes the
                // same record again.
                undoHistoryList.Add(target);  //undoリストに操作情報を登録する

                //親プロシジャーで、操作情報を持ったメッセージを送信する
                IsExecuting = true;
                target.DataType = HistoryType.Redo; //Redo動作で実行中
                WeakReferenceMessenger.Default.Send(target);
                IsExecuting = false;

                result = IS_REGISTERED_HISTORY;
            }

            return result;
        }

        /// <summary>
        /// 操作履歴を追加する
        /// </summary>
        /// <param name="history">履歴情報</param>
        public static int Add(UndoHistory history)
        {
            int ret = 0;
            if (!IsExecuting && !IsLocking)
            {
                bool is_mergin = false;

                // Any new action discards the redo list, including one that ends up merged into
                // the previous record.
                redoHistoryList.Clear();

                if (undoHistoryList.Count > 0)
                {
                    //過去に登録された情報と、今回の登録情報がシェイプ編集の情報かどうか
                    var past_data = undoHistoryList.Last() as UndoMouseEvent;
                    var new_data = history as UndoMouseEvent;
                    // Merging needs both records to be UndoMouseEvent with the same owner, the
                    // older one without mouse-up and the new one with it. The older record then
                    // takes the new selection and bezier index, and the new record is not stored,
                    // so a whole drag becomes one undo step.
                    if (past_data != null && new_data!= null)
                    {
                        //同じシェイプに対する操作か判定する
                        if (past_data.OwnerUIParts == new_data.OwnerUIParts)
                        {
                            //マウスボタンUP操作なしで、新しく登録する情報がマウスボタンUP操作が起因された情報か
                            if (past_data.IsMouseUp == false && new_data.IsMouseUp == true)
                            {
                                past_data.IsMouseUp = true;
                                past_data.NewSelectedRectangles = new_data.NewSelectedRectangles;                                
                                past_data.NewBezierOpePointIdx = new_data.NewBezierOpePointIdx;

                                is_mergin = true;
                            }
                        }
                    }

                }

                if (is_mergin == false)
                {
                    undoHistoryList.Add(history);
                }

                // Checked after adding, so the list briefly reaches 101 and is cut back to 100.
                if (undoHistoryList.Count > MaxHistoryCount)
                {
                    undoHistoryList.RemoveAt(0);
                }
                // The empty payload sent under the ChangeUndoHistory token serves only as a notice
                // that the history changed.
                WeakReferenceMessenger.Default.Send("", ChangeUndoHistory.ToString());
            }

            return ret;
        }

        /// <summary>
        /// 操作履歴を更新する
        /// </summary>
        /// <param name="history">履歴情報</param>
        public static int Update(UndoHistory history)
        {
            int ret = 0;
            // Replaces the newest record in place, without clearing redo and without a
            // notification; with an empty list nothing happens.
            if (!IsExecuting && !IsLocking && undoHistoryList.Count > 0)
            {
                undoHistoryList[undoHistoryList.Count - 1] = history;
            }
            return ret;
        }

        /// <summary>
        /// 操作履歴分削除する
        /// </summary>
        /// <returns>戻ったあとのuuidを返す。履歴リストが空ならString.Emptyを返す</returns>
        public static string Delete(string Id)
        {
            string selectedParentId = string.Empty; // default

            if (!IsExecuting && !IsLocking)
            {
                redoHistoryList.Clear();
                // Removes single transform records for Id, then strips Id from grouped transform
                // records and drops any group left empty.
                undoHistoryList.RemoveAll(x => x is TransformUndoHistory && ((TransformUndoHistory)x).ObjId == Id);
                // ToList takes a snapshot of the groups because the loop removes items from
                // undoHistoryList, which would break enumeration of the live list.
                foreach (TransformUndoHistoryList item in undoHistoryList.OfType<TransformUndoHistoryList>().ToList())
                {
                    item.TransformList.RemoveAll(item => item.ObjId == Id);
                    if(item.TransformList.Count == 0)
                    {
                        undoHistoryList.Remove(item);
                    }
                }
                // 削除したあと、もっとも末尾のm_uidもってくる
                if(undoHistoryList.Count != 0)
                {
                    // Gives the ObjId of the record that is now newest; the result stays empty
                    // when the list is empty or the call was blocked.
                    selectedParentId = undoHistoryList.Last().ObjId;
                }

                WeakReferenceMessenger.Default.Send("", ChangeUndoHistory.ToString());
            }
            return selectedParentId;
        }

        /// <summary>
        /// 追加・更新・アンドゥ・リドゥが出来ない様にブロックする
        /// </summary>
        public static void Lock()
        {
            IsLocking = true;
        }

        /// <summary>
        /// 追加・更新・アンドゥ・リドゥをブロックを解除する
        /// </summary>
        public static void UnLock()
        {
            IsLocking = false;
        }

        /// <summary>
        /// 操作履歴をクリアする
        /// </summary>
        public static void Clear()
        {
            // Ignores both lock flags and sends no change notification.
            undoHistoryList.Clear();
            redoHistoryList.Clear();
        }

        public static int UndoCount()
        {
            return undoHistoryList.Count;
        }

        public static int RedoCount()
        {
            return redoHistoryList.Count;
        }

        public static UndoPropertyValue CreateUndoPropertyHistory(object owner, string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue history = new UndoPropertyValue();
            history.OwnerUIParts = owner;
            history.PropertyName = propertyName;

            // The branch is chosen by oldValue's type, and newVlaue is cast to that same type. For
            // int, bool or double, a mismatched newVlaue throws InvalidCastException and a null
            // one throws NullReferenceException. For string, a mismatched newVlaue becomes null.
            // Any other type leaves both values untouched.
            if (oldValue is int)
            {
                history.OldValue.IntValue = (int)oldValue;
                history.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                history.OldValue.BoolValue = (bool)oldValue;
                history.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                history.OldValue.DoubleValue = (double)oldValue;
                history.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                history.OldValue.StringValue = oldValue as string;
                history.NewValue.StringValue = newVlaue as string;
            }

            return history;
        }

        public static UndoPropertyValue UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            // Changes the passed record in place and returns the same instance.
            if (newVlaue is int)
            {
                propertyValue.NewValue.IntValue = (int)newVlaue;
            }
            else if (newVlaue is bool)
            {
                propertyValue.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (newVlaue is double)
            {
                propertyValue.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (newVlaue is string)
            {
                propertyValue.NewValue.StringValue = newVlaue as string;
            }

            return propertyValue;
        }

        public static bool IsLocked()
        {
            // Reports IsLocking from Lock and UnLock, not the public IsLock field.
            return IsLocking;
        }
    }
}
