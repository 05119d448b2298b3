/*
 * Keeps a camera grid as one flat list in row-major order, VerNum rows by HorNum columns. Setting
 * either count clears the list and, once both are positive, refills it with new empty camera
 * objects, which drops any cameras stored earlier. CameraLayoutShape is only stored.
 */
using LorviZa.Model;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    /// <summary>
    /// カメラのレイアウト情報
    /// </summary>
    public class IIACameraLayout
    {

        List<IIACamObject> iIACamObject = new List<IIACamObject>();

        private int hor;
        private int ver;
        private int shape;
        public int VerNum
        {
            get
            {
                return ver;
            }
            // Setting VerNum and then HorNum rebuilds the list twice. While HorNum is still 0, the
            // first rebuild leaves the list empty.
            set
            {
                ver = value;
                InitCamObjectList();
            }
        }

        public int HorNum
        {
            get
            {
                return hor;
            }
            set
            {
                hor = value;
                InitCamObjectList();
            }
        }

        public int CameraLayoutShape
        {
            get
            {
                return shape;
            }
            set
            {
                this.shape = value;
            }
        }

        public void SetCamera(int iverIdx, int ihorIdx, IIACamObject camObj)
        {
            // With HorNum 3, row 1 column 2 maps to 3 × 1 + 2 = 5. Unlike GetCamera, an index
            // outside the list throws ArgumentOutOfRangeException.
            int index = HorNum * iverIdx + ihorIdx;
            iIACamObject[index] = camObj;
        }

        public IIACamObject GetCamera(int iverIdx, int ihorIdx)
        {
            int index = HorNum * iverIdx + ihorIdx;
            if (index >= 0 && index <= iIACamObject.Count() - 1) {
                return iIACamObject[index];
            }
            return null;
        }

        private void InitCamObjectList()
        {
            iIACamObject.Clear();
            if (HorNum > 0 && VerNum > 0) {
                for (int i = 0; i < HorNum * VerNum; i++) {
                    iIACamObject.Add(new IIACamObject());
                }
            }
        }
    }
}
