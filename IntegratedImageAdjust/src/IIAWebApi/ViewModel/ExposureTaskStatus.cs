/*
 * The three states of an exposure task. With no explicit values InProgress is 0, so a default
 * status reads as InProgress.
 */
using IIAWebApi.Constant;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace IIAWebApi.ViewModel
{
    public enum ExposureTaskStatus { InProgress, Completed, Failed }
}
