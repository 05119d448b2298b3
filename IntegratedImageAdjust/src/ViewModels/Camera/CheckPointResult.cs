/*
 * Plain data holder for one check result: a date, a list of camera entries (camera_id, is_flip,
 * roate), a list of result entries, and separate counts n_camera and n_result that nothing here
 * ties to the list sizes.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.ViewModels.Camera
{
    public class CheckPointResult
    {
        /// <summary>
        /// カメラ情報
        /// </summary>
        public class CameraNode
        {
            public int camera_id;

            public bool is_flip;

            public int roate;
        }

        /// <summary>
        /// 結果情報
        /// </summary>
        public class ResultNode
        {
            public double effective_point_ratio;

            public string file_name;

            public bool is_valid;

            public int common_group;

            public int common_valid;
        }

        public List<CameraNode> camera;

        public DateTime date;

        public int n_camera;

        public int n_result;

        public bool not_found_common;

        public List<ResultNode> result;
    }
}
