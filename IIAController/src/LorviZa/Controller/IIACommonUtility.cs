/*
 * Static helpers for the controllers. The text helpers convert between strings, byte arrays and
 * uppercase hex, and pass the bytes to a FmpDeviceControlService that is created and disposed
 * within each call. GetPjLayoutNameHV turns a projector's 1-based position number into a
 * "row-column" name. Both camera binding lookups rely on it for every projector bound to the
 * camera, so they need each projector's ObjName to hold that number. GetNumList and
 * GetMaxNumWithVacancy together pick the next projector number to use.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LorviZa.Controller
{
    /// <summary>
    /// コントローラ用ユーティリティクラス
    /// </summary>
    public class IIACommonUtility
    {
        /// <summary>
        /// ProjectorInformation.BlkLevelGeoLinked: 0 when black level and geometry are not linked.
        /// </summary>
        public enum BlkLevelGeoLinkedState
        {
            NoLink = 0,
        }

        /// <summary>
        /// 暗号化・復号化用の１ブロックあたりの文字列長[byte]
        /// </summary>
        private const int MAX_BLOCK_LENGTH = 32;

        /// <summary>
        /// 文字列復号化処理
        /// </summary>
        /// <param name="inputText">復号化前文字列</param>
        /// <returns>復号化後文字列</returns>
        public static string DeCryptText(string inputText)
        {
            // Null or empty input returns an empty string without creating the service.
            if (string.IsNullOrEmpty(inputText))
            {
                return "";
            }

            //テキスト⇒byte配列
            int inputLen = inputText.Length / 2;
            int outputLen = inputLen;
            byte[] inputData = new byte[inputLen];
            byte[] outputData = new byte[outputLen];
            // Each pair of hex characters becomes one byte, so "4A1F" gives 0x4A, 0x1F. An odd
            // trailing character is dropped by the halving, and a pair that is not hex throws
            // FormatException.
            for (int i = 0; i < inputLen; i++)
            {
                inputData[i] = Convert.ToByte(inputText.Substring(i * 2, 2), 16);
            }

            FmpDeviceControlService fmpService = new FmpDeviceControlService();
            // The service writes into outputData and may change outputLen through ref.
            fmpService.CommonUtility_DeCryptText(inputData, inputLen,outputData, ref outputLen);
            fmpService.Dispose();

            // The whole outputData array (inputLen bytes) is decoded as UTF-8, regardless of the
            // outputLen the service reports.
            return Encoding.UTF8.GetString(outputData);
        }

        /// <summary>
        /// 文字列暗号化処理
        /// </summary>
        /// <param name="inputText">暗号化前文字列</param>
        /// <returns>暗号化後文字列</returns>
        public static string CryptText(string inputText)
        {
            // Null or empty input returns an empty string without creating the service.
            if (string.IsNullOrEmpty(inputText))
            {
                return "";
            }

            //テキスト⇒byte配列
            int inputLen = inputText.Length;
            int outputLen = inputLen;
            byte[] inputData = new byte[inputLen];
            byte[] outputData = new byte[inputLen];
            for (int i = 0; i < inputLen; i++)
            {
                // Each character is converted to a single byte. Convert.ToByte(char) throws
                // OverflowException above U+00FF, so only text in that range can be passed.
                inputData[i] = Convert.ToByte(inputText.ToCharArray()[i]);
            }

            FmpDeviceControlService fmpService = new FmpDeviceControlService();
            fmpService.CommonUtility_CryptText(inputData,inputLen,outputData, ref outputLen);
            fmpService.Dispose();

            //byte配列⇒テキスト
            return string.Join("", outputData.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// 文字列AES復号化処理
        /// </summary>
        /// <param name="inputText">AES復号化前文字列</param>
        /// <returns>AES復号化後文字列</returns>
        public static string DeCryptTextAES(string inputText)
        {
            //テキスト⇒（input文字長 / 2）byte配列
            int inputLen = inputText.Length / 2;
            // This method has no empty check: null input throws at Length. The output buffer gets
            // MAX_BLOCK_LENGTH spare bytes beyond the input size.
            int outputLen = inputLen + MAX_BLOCK_LENGTH;
            byte[] inputData = new byte[inputLen];
            byte[] outputData = new byte[outputLen];
            for (int i = 0; i < inputLen; i++)
            {
                inputData[i] = Convert.ToByte(inputText.Substring(i * 2, 2), 16);
            }

            FmpDeviceControlService fmpService = new FmpDeviceControlService();
            fmpService.CommonUtility_DeCryptTextAES(inputData, inputLen, outputData, ref outputLen);
            fmpService.Dispose();

            // Only the first outputLen bytes, as set by the service, are decoded, so the spare
            // bytes at the end are not included.
            return Encoding.UTF8.GetString(outputData, 0, outputLen);
        }

        /// <summary>
        /// 文字列AES暗号化処理
        /// </summary>
        /// <param name="inputText">AES暗号化前文字列</param>
        /// <returns>AES暗号化後文字列</returns>
        public static string CryptTextAES(string inputText)
        {
            //テキスト⇒（input文字長 + MAX_BLOCK_LENGTH）byte配列
            int inputLen = inputText.Length;
            // The buffer is MAX_BLOCK_LENGTH bytes larger than the input so the service has room
            // to write a longer result. For example, a 10-character input gets a 42-byte buffer.
            int outputLen = inputLen + MAX_BLOCK_LENGTH;
            byte[] inputData = new byte[inputLen];
            byte[] outputData = new byte[outputLen];
            for (int i = 0; i < inputLen; i++)
            {
                inputData[i] = Convert.ToByte(inputText.ToCharArray()[i]);
            }

            FmpDeviceControlService fmpService = new FmpDeviceControlService();
            fmpService.CommonUtility_CryptTextAES(inputData,inputLen,outputData, ref outputLen, 0);
            fmpService.Dispose();

            //（input文字長 + MAX_BLOCK_LENGTH）byte配列⇒テキスト
            StringBuilder encStr = new StringBuilder();
            // Only the outputLen bytes that the service reports are written out as hex, not the
            // whole buffer.
            for (int i = 0; i < outputLen; i++)
            {
                encStr.Append(outputData[i].ToString("X2"));
            }
            return encStr.ToString();
        }

        /// <summary>
        /// 投影エリア名取得
        /// </summary>
        public static string GetPjLayoutNameHV(String curNum, int pjLayoutH, int pjLayoutV)
        {
            // Names are built row by row in "v-h" form. With H=3 and V=2 the list is 1-1, 1-2,
            // 1-3, 2-1, 2-2, 2-3.
            List<string> pjLayoutName= new List<string>(); 

            for (int v = 1; v <= pjLayoutV; v++)
            {
                for (int h = 1; h <= pjLayoutH; h++)
                {
                    pjLayoutName.Add(v+"-"+h);
                }
            }

            // curNum is a 1-based index into that list, so "5" maps to index 4, "2-2". A
            // non-numeric value throws FormatException, and a value outside 1..H*V throws
            // ArgumentOutOfRangeException.
            return pjLayoutName[int.Parse(curNum) - 1];
        }

        /// <summary>
        /// カメラ紐づけ状態
        /// </summary>
        public static List<string> GetCameraBindingInfo(String cameraId)
        {
            // A null or empty camera ID, or a camera found in neither lookup, returns an empty
            // list.
            List<string> pjLayoutNameText = new List<string>();
            if (!String.IsNullOrEmpty(cameraId))
            {
                // The content-area lookup is tried first. The projector-area lookup below is used
                // only when this one returns null.
                var contentRegionObject = IIAController.Controller.MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
                if (contentRegionObject != null)
                {
                    //コンテンツエリア指定の場合
                    int pjLayoutH = contentRegionObject.PjLayoutInfo.PjLayoutNumH;
                    int pjLayoutV = contentRegionObject.PjLayoutInfo.PjLayoutNumV;
                    // FirstOrDefault takes the first layout entry for this camera. If none
                    // matches, the list stays empty.
                    CamLayout cameraObj = contentRegionObject.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == cameraId);
                    if (cameraObj != null)
                    {
                        foreach (string pjId in cameraObj.PjObjIdList)
                        {
                            PjLayout pjLayoutObj = contentRegionObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(o => o.ObjId == pjId);
                            // If a projector ID is missing from PjLayoutList, pjLayoutObj is null
                            // and this throws NullReferenceException. Names are added in the order
                            // of PjObjIdList.
                            pjLayoutNameText.Add(GetPjLayoutNameHV(pjLayoutObj.ObjName, pjLayoutH, pjLayoutV));
                        }
                    }
                }
                else
                {
                    //プロジェクターエリア指定の場合
                    var projectorAreaObject = IIAController.Controller.MasterDataManager.Default.GetContentAreasSimByCameraId(cameraId);
                    if (projectorAreaObject != null)
                    {
                        int pjLayoutH = projectorAreaObject.PjLayoutInfo.PjLayoutNumH;
                        int pjLayoutV = projectorAreaObject.PjLayoutInfo.PjLayoutNumV;
                        CamLayout cameraObj = projectorAreaObject.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == cameraId);
                        if (cameraObj != null)
                        {
                            foreach (string pjId in cameraObj.PjObjIdList)
                            {
                                PjLayout pjLayoutObj = projectorAreaObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(o => o.ObjId == pjId);
                                pjLayoutNameText.Add(GetPjLayoutNameHV(pjLayoutObj.ObjName, pjLayoutH, pjLayoutV));
                            }
                        }
                    }
                }
            }
            return pjLayoutNameText;
        }

        /// <summary>
        /// カメラ紐づけ状態
        /// </summary>
        public static List<string> GetCameraBindingInfo_1by1(String cameraId)
        {
            // Works like GetCameraBindingInfo, but reads the projector IDs from UiPjObjIdList
            // instead of PjObjIdList.
            List<string> pjLayoutNameText = new List<string>();
            if (!String.IsNullOrEmpty(cameraId))
            {
                var contentRegionObject = IIAController.Controller.MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
                if (contentRegionObject != null)
                {
                    //コンテンツエリア指定の場合
                    int pjLayoutH = contentRegionObject.PjLayoutInfo.PjLayoutNumH;
                    int pjLayoutV = contentRegionObject.PjLayoutInfo.PjLayoutNumV;
                    CamLayout cameraObj = contentRegionObject.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == cameraId);
                    if (cameraObj != null)
                    {
                        // UiPjObjIdList sets both which projectors are named and the order of the
                        // results.
                        foreach (string pjId in cameraObj.UiPjObjIdList)
                        {
                            PjLayout pjLayoutObj = contentRegionObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(o => o.ObjId == pjId);
                            pjLayoutNameText.Add(GetPjLayoutNameHV(pjLayoutObj.ObjName, pjLayoutH, pjLayoutV));
                        }
                    }
                }
                else
                {
                    //プロジェクターエリア指定の場合
                    var projectorAreaObject = IIAController.Controller.MasterDataManager.Default.GetContentAreasSimByCameraId(cameraId);
                    if (projectorAreaObject != null)
                    {
                        int pjLayoutH = projectorAreaObject.PjLayoutInfo.PjLayoutNumH;
                        int pjLayoutV = projectorAreaObject.PjLayoutInfo.PjLayoutNumV;
                        CamLayout cameraObj = projectorAreaObject.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == cameraId);
                        if (cameraObj != null)
                        {
                            foreach (string pjId in cameraObj.UiPjObjIdList)
                            {
                                PjLayout pjLayoutObj = projectorAreaObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(o => o.ObjId == pjId);
                                pjLayoutNameText.Add(GetPjLayoutNameHV(pjLayoutObj.ObjName, pjLayoutH, pjLayoutV));
                            }
                        }
                    }
                }
            }
            return pjLayoutNameText;
        }

        /// <summary>
        /// PJリストのNumリストを取得する
        /// </summary>
        public static List<int> GetNumList(List<ProjectorObject> projectorObjectList)
        {
            // Projector numbers are collected in list order, and duplicates are kept.
            List<int> numList = new List<int> { };
            foreach (ProjectorObject objProjector in projectorObjectList)
            {
                numList.Add(objProjector.ObjNumId);
            }
            return numList;
        }

        /// <summary>
        /// PJリストのNumリストの空き番号、なければ最大値＋１を取得する
        /// </summary>
        /// <param name="numList">PJリストのNumリスト</param>
        public static int GetMaxNumWithVacancy(List<int> numList)
        {
            int newNum = 0;
            if (numList.Count() > 0)
            {
                int[] array = numList.ToArray();
                // Searches 1..max-1 for the first number missing from the list. For [1,2,4], max 4
                // gives range 1..3, so the result is 3. For [1,2,3] the range 1..2 has no gap, so
                // the result is 0. Numbers are expected to be 1 or more, because a maximum below 1
                // makes Range's count negative, which throws ArgumentOutOfRangeException.
                int number = Enumerable.Range(1, Enumerable.Max(array) - 1).Except(array).FirstOrDefault();
                // Zero is used as the "no gap" marker, which works because the range starts at 1.
                // In that case the result is max+1, so [1,2,3] gives 4.
                if (number == 0)
                {
                    newNum = Enumerable.Max(numList) + 1;
                }
                else
                {
                    newNum = number;
                }
            }
            else
            {
                // An empty list gives 1.
                newNum++;
            }
            return newNum;
        }
    }
}
