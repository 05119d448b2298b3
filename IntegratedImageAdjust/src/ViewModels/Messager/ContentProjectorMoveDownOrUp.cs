/*
 * Plain message data holding an integer DealType and a lower-row projector's device ID, which
 * start as 0 and null.
 */
namespace LorviZa.ViewModels.Messager
{
    public class ContentProjectorMoveDownOrUp
    {
        public ContentProjectorMoveDownOrUp()
        { 
        }

        /// <summary>
        /// 映像表示エリアのID
        /// </summary>
        public int DealType { get; set; }

        /// <summary>
        /// 下段プロジェクターのId
        /// </summary>
        public string DeviceId { get; set; }
    }
}
