/*
 * Serves two administrative routes. The reset route clears in-memory master and CMS data and the
 * task registry. It then sends four delete requests in a fixed order and replies 200 only if each
 * one reports Deleted. The import route passes a project id to the project service and returns
 * that service's state as the HTTP status.
 */
using IIAWebApi.Constant;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using IIAController.Controller;
using Microsoft.AspNetCore.Authorization;
using LorviZa.Controller;
using System;
using System.Threading.Tasks;

namespace IIAWebApi.Controllers
{
    /// <summary>
    /// セッティング情報API
    /// </summary>
    [Authorize(AuthenticationSchemes = "UniqueIdAuth")]
    [Microsoft.AspNetCore.Mvc.Route("api/system/")]
    [Microsoft.AspNetCore.Mvc.ApiController]
    public class SystemController : BaseController
    {
        private readonly IHelper _helper;
        private readonly IProjectService _project;

        public SystemController(IHelper helper, IProjectService projectService)
        {
            _helper = helper;
            _project = projectService;
        }

        /// <summary>
        /// All data delete
        /// </summary>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("reset-data")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> ResetSystemData()
        { 
            // Starts true so the first delete result decides it. After any failure it stays false.
            var opResult = true;
            // The in-memory clears run before any delete request, and they are not undone if a
            // later delete fails.
            MasterDataManager.Default.Clear();  // 起動時のDB情報クリア
            CmsDataManager.Default.ClearCMS();  // CMSデータクリア
            APIManager.ClearTask();

            var uri = UriConstant.SIMDeleteDataAll;
            // Each of the four deletes is always sent, even after an earlier one failed. For
            // example, if the second fails, the third and fourth still run and the reply is 500.
            ResultModel result = await _helper.DeleteToDB(uri);
            if (opResult)
            {
                opResult = result.State == CustomizedStatusCode.Deleted;
            }
           
            uri = UriConstant.GeoDeleteAllContentAreas;
            result = await _helper.DeleteToDB(uri);
            if (opResult)
            {
                opResult = result.State == CustomizedStatusCode.Deleted;
            }
            uri = UriConstant.CmsContentPlayListLinkDeleteAll;
            result = await _helper.DeleteToDB(uri);
            if (opResult)
            {
                opResult = result.State == CustomizedStatusCode.Deleted;
            }
            uri = UriConstant.ProjectUri;
            result = await _helper.DeleteToDB(uri);
            if (opResult)
            {
                opResult = result.State == CustomizedStatusCode.Deleted;
            }
            if(opResult)
            {
                return StatusCodeExtend(200, "reset ok");
            }
            else
            {
                return StatusCodeExtend(500, "reset error");
            }         
        }

        /// <summary>
        /// 导入projact
        /// </summary>
        /// <param name="project_id"></param>
        /// <returns></returns>
        [Microsoft.AspNetCore.Mvc.HttpPost("ImportProject/{project_id}")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> ImportProject(int project_id)
        {
            // The service's state is cast straight to the HTTP status code, and its message is
            // passed back unchanged.
            var result = await _project.ImportProject(project_id);
            return StatusCodeExtend((int)result.State, result.Message);
        }
    }
}
