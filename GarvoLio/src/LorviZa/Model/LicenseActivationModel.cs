/*
 * Holds license activation data. The request, activation and deactivation codes and the activation
 * time are written to JSON, while the license name and the start and end dates are marked
 * JsonIgnore.
 */
using Newtonsoft.Json;

using System;

namespace LorviZa.Model
{
    public class LicenseActivationModel
    {
        [JsonIgnore]
        public string LicenseName { get => licenseName; set => licenseName = value; }
        public string RequestCode { get => requestCode; set => requestCode = value; }
        public string ActivationCode { get => activationCode; set => activationCode = value; }
        public string DeActivationCode { get => deActivationCode; set => deActivationCode = value; }
        /// <summary>
        /// The activation time is kept as a string rather than a DateTime, so any parsing is left
        /// to the code that reads it.
        /// </summary>
        public string ActivationTime { get => activationTime; set => activationTime = value; }
        /// <summary>
        /// StartDate and EndDate are not written to JSON, so after a load they hold
        /// default(DateTime) until code fills them in.
        /// </summary>
        [JsonIgnore]
        public DateTime StartDate { get => startDate; set => startDate = value; }
        [JsonIgnore]
        public DateTime EndDate { get => endDate; set => endDate = value; }

        private string licenseName = string.Empty;
        private string requestCode = string.Empty;
        private string activationCode = string.Empty;
        private string deActivationCode = string.Empty;
        private string activationTime = string.Empty;
        private DateTime startDate;
        private DateTime endDate;
    }
}
