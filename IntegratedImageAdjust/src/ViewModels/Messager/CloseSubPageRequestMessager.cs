/*
 * Carries a request to close a child page, named by its management ID, while the RequestMessage<T>
 * base lets a receiver reply with a T to the sender.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 子画面を閉じるメッセージ
    /// </summary>
    public class CloseSubPageRequestMessager<T> : RequestMessage<T>
    {
        /// <summary>
        /// 子画面の管理ID
        /// </summary>
        public string ObjectId { get; set; }

        public CloseSubPageRequestMessager() 
        { 

        }

        /// <summary>
        /// パラメータ付きコンストラクタ
        /// </summary>
        /// <param name="objID">子Page管理ID</param>
        public CloseSubPageRequestMessager(string objID) : this()
        {
            // The parameterless constructor runs first, then the given ID is stored.
            ObjectId = objID;
        }
    }
}
