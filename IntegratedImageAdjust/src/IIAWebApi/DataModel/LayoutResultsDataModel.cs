/*
 * Holds layout results in two shapes. LayoutResultsDataModel carries a stored row with calculated
 * values, query criteria, scores and insert/update stamps. CreateLayoutResultsDataModel carries
 * the smaller set of values sent to create one. The two classes disagree on some property types,
 * so copying between them needs conversion.
 */
using System;

namespace IIAWebApi.DataModel
{
    public class LayoutResultsDataModel
    {
        public LayoutResultsDataModel()
        {

        }

        public int simId { get; set; }
        public int? calcProjectorNum { get; set; }
        /// <summary>
        /// This is text here but decimal? in CreateLayoutResultsDataModel, and
        /// calcRequiredResolution differs in the same way.
        /// </summary>
        public string calcProjectionSurfaceSize { get; set; }
        public decimal? calcBlendingWidth { get; set; }
        public decimal? calcThrowRatio { get; set; }
        public string calcRequiredResolution { get; set; }
        public int? queryBrightnessMin { get; set; }
        public decimal? queryThrowRatioMax { get; set; }
        public string queryResolutionMin { get; set; }
        public string queryTechnology { get; set; }
        public decimal? scoreBrightnessDifference { get; set; }
        public decimal? scoreThrowRatioProximity { get; set; }
        public decimal? scoreResolutionMatch { get; set; }
        public decimal? scoreTotalPixels { get; set; }
        public DateTime insertYmd { get; set; }
        public string insertUserId { get; set; }
        public DateTime updateYmd { get; set; }
        public string updateUserId { get; set; }

    }

    public class CreateLayoutResultsDataModel
    {
        public CreateLayoutResultsDataModel()
        {

        }

        public int projectId { get; set; }
        /// <summary>
        /// This is nullable here, whereas simId in LayoutResultsDataModel is a plain int.
        /// </summary>
        public int? simId { get; set; }
        public decimal? calcBlendingWidth { get; set; }
        public decimal? calcProjectionSurfaceSize { get; set; }
        public decimal? calcRequiredResolution { get; set; }
        public decimal? calcThrowRatio { get; set; }
        /// <summary>
        /// The initializers keep these strings non-null when a caller omits them, and both user ids
        /// fall back to "VSS".
        /// </summary>
        public string queryTechnology { get; set; } = "";
        public string insertUserId { get; set; } = "VSS";
        public string updateUserId { get; set; } = "VSS";
    }
}
