/*
 * Wraps a status code, a message and optional data in one response object and returns it as an
 * ObjectResult, so derived controllers share one body shape. The arguments decide which overload
 * runs, and that picks the wrapper type. The status code goes into the body's StatusCode field.
 */
using Microsoft.AspNetCore.Mvc;
using IIAWebApi.Model;
using System.Collections.Generic;

namespace IIAWebApi.Controllers
{
    public class BaseController : ControllerBase
    {
        /// <summary>
        /// Never assigns Success. Use the four-argument overload when the flag must be set.
        /// </summary>
        protected IActionResult StatusCodeExtend<T>(int statusCode, string message, T data)
        {
            var apiResponse = new APIResponse<T>
            {
                StatusCode = statusCode,
                Message = message,
                Data = data
            };

            return new ObjectResult(apiResponse);
        }

        protected IActionResult StatusCodeExtend<T>(int statusCode, string message, bool success, T data)
        {
            var apiResponse = new APIResponse<T>
            {
                StatusCode = statusCode,
                Success = success,
                Message = message,
                Data = data
            };

            return new ObjectResult(apiResponse);
        }

        /// <summary>
        /// When a List&lt;X&gt; is passed, C# prefers this overload to the generic T one because
        /// List&lt;T&gt; is the more specific type, so lists are wrapped in APIResponseExtend
        /// rather than APIResponse.
        /// </summary>
        protected IActionResult StatusCodeExtend<T>(int statusCode, string message, List<T> data)
        {
            var apiResponse = new APIResponseExtend<T>
            {
                StatusCode = statusCode,
                Message = message,
                Data = data
            };

            return new ObjectResult(apiResponse);
        }

        protected IActionResult StatusCodeExtend(int statusCode, string message)
        {
            var apiResponse = new APIResponseBase
            {
                StatusCode = statusCode,
                Message = message
            };

            return new ObjectResult(apiResponse);
        }
    }
}
