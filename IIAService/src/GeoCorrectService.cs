/*
 * Computes distortion-correction parameters for a project. It first makes sure the project's work
 * directory exists, then passes that directory, an empty string, the project and the detected grid
 * points to AutoGeoBlendService. The constructor and Initialize do nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;

namespace LorviZa.Service
{
    public class GeoCorrectService
    {
        public GeoCorrectService()
        {
        }
        public void Initialize()
        {
        }
        /// <summary>
        /// 歪み補正の自動実行（仮想）
        /// :: 歪み補正パラメータを返却する
        /// </summary>
        /// <param name="iIAAutoScreenProject"></param>
        /// <param name="gridPointList"></param>
        /// <returns></returns>
        public IIAGeoCorrectResult GeoCorrectVirtual(IIAAutoScreenProject iIAAutoScreenProject, List<IIADetectGridPoint> gridPointList)
        {
            // 歪み補正パラメータの算出
            AutoGeoBlendService autoGeoBlendService = new AutoGeoBlendService();

            var workPath = iIAAutoScreenProject.WorkPath;
            // DirectoryInfo.Create also creates any missing parent folders.
            if (!Directory.Exists(workPath))
            {
                var info = new System.IO.DirectoryInfo(workPath);
                info.Create();
            }
            return autoGeoBlendService.ExecuteGeoCorrect(workPath, "", iIAAutoScreenProject, gridPointList);
        }

    }
}
