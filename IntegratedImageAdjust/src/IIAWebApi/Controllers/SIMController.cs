/*
 * Serves simulation routes. The search route filters catalog projectors by minimum brightness,
 * optional minimum resolution and optional technology, then picks one projector and one matching
 * lens. Private helpers turn the catalog's free-text brightness, resolution, throw-ratio and
 * technology fields into numbers or keys, and return -1 or empty values when a field cannot be
 * read. The remaining routes read, save and delete auto-layout results through the DB helper. When
 * a project id is given, they also set or clear that project's sim_id so the project points at the
 * current layout. A health route returns the current local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IIA.WebApi.DataModel;
using IIAWebApi.Constant;
using IIAWebApi.DataModel;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using Microsoft.AspNetCore.Authorization;
using IIAWebApi.ViewModel;

namespace IIAWebApi.Controllers
{
    /// <summary>
    /// Every route here requires UniqueIdAuth and sits under api/sim/.
    /// </summary>
    [Authorize(AuthenticationSchemes = "UniqueIdAuth")]
    [Microsoft.AspNetCore.Mvc.Route("api/sim/")]
    [Microsoft.AspNetCore.Mvc.ApiController]
    public class SIMController : BaseController
    {
        private readonly IHelper _helper;
        private readonly ISIMService _service;
        private readonly IProjectService _project;
        private readonly IUserContextProxy _userContextProxy;

        public SIMController(IHelper helper, ISIMService service, IProjectService project, IUserContextProxy userContextProxy)
        {
            _helper = helper;
            _service = service;
            _project = project;
            _userContextProxy = userContextProxy;
        }

        /// <summary>
        /// 解像度文字列から数値を抽出
        /// </summary>
        private (int width, int height, string type) extractResolution(string resolutionText)
        {
            // (-1, -1, "") is the "no resolution" result, and callers test width <= 0 for it.
            if (string.IsNullOrEmpty(resolutionText))
                return (-1, -1, "");

            // Quad Pixel Drive対応の特殊文字列かチェック
            if (resolutionText.Contains("when Quad Pixel Drive set to ON") || 
                resolutionText.Contains("when [QUAD PIXEL DRIVE] is set to [ON]"))
            {
                // QPD時の解像度を抽出 (例: (3840 x 2160) when Quad Pixel Drive set to ON, (1920 x 1080) when ...)
                var qpdMatch = System.Text.RegularExpressions.Regex.Match(resolutionText, @"\((\d{4})\s*x\s*(\d{4})\s*[^)]*\).*when.*quad.*pixel.*drive", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // The Quad Pixel Drive regex needs a parenthesised 4-digit x 4-digit pair followed
                // later by "when ... quad ... pixel ... drive", ignoring case. For example, "(3840
                // x 2160) when Quad Pixel Drive set to ON" gives 3840 and 2160. This result skips
                // the 500 to 8192 range check, and if the regex fails the standard patterns below
                // are tried.
                if (qpdMatch.Success)
                {
                    int width = 0, height = 0;
                    int.TryParse(qpdMatch.Groups[1].Value, out width);
                    int.TryParse(qpdMatch.Groups[2].Value, out height);
                    string type = "Quad Pixel Drive ON";
                    return (width, height, type);
                }
            }

            // 様々な解像度パターンに対応
            string[] patterns = new string[]
            {
                @"\((\d{4})\s*x\s*(\d{4})\)",               // (1280 x 800)
                @"(\d{1,2},?\d{3})\s*x\s*(\d{1,2},?\d{3})",  // 1,280 x 800 または 1280 x 800
                @"(\d{4})\s*x\s*(\d{4})",                   // 1280 x 800
                @"(\d{4})\s*x\s*(\d{3,4})",                 // 1920 x 1080 または 1280 x 800
                @"(\d{3,4})\s*x\s*(\d{3,4})"                // 800 x 600 など
            };
            
            // Patterns are tried in order. Each pattern looks only at its first match, and a match
            // outside 500 to 8192 moves on to the next pattern. For example, "(1280 x 800)" fails
            // the first three patterns because 800 has three digits, and the fourth gives 1280 and
            // 800, which pass.
            foreach (var pattern in patterns)
            {
                var resolutionMatch = System.Text.RegularExpressions.Regex.Match(resolutionText, pattern);
                if (resolutionMatch.Success)
                {
                    int width = 0, height = 0;
                    // Commas are stripped before parsing so that "1,920" becomes 1920. A failed
                    // parse leaves 0, which then fails the range check.
                    int.TryParse(resolutionMatch.Groups[1].Value.Replace(",", ""), out width);
                    int.TryParse(resolutionMatch.Groups[2].Value.Replace(",", ""), out height);
                    
                    // 健全性チェック（異常に小さいまたは大きい値を除外）
                    if (width >= 500 && width <= 8192 && height >= 500 && height <= 8192)
                    {
                        return (width, height, "Standard");
                    }
                }
            }
            
            // Reached when no pattern produced a pair within 500 to 8192 on both sides.
            return (-1, -1, "");
        }
        
        /// <summary>
        /// プロジェクターの実際の最大解像度を取得
        /// </summary>
        private (int width, int height, string type) getProjectorResolution(string resolution1, string resolution2)
        {
            // Resolution2にQuad Pixel Driveが含まれているかチェック
            if (!string.IsNullOrEmpty(resolution2))
            {
                // Contains is case-sensitive, so both spellings are checked. A Resolution2 text
                // without either spelling, or one whose parse gives width <= 0, falls back to
                // Resolution1.
                if (resolution2.Contains("Quad Pixel Drive") || resolution2.Contains("QUAD PIXEL DRIVE"))
                {
                    var result = extractResolution(resolution2);
                    if (result.width > 0)
                    {
                        return result;
                    }
                }
            }
            
            // デフォルトはResolution1を使用
            return extractResolution(resolution1);
        }
        
        /// <summary>
        /// プロジェクターの解像度が最小解像度以上かどうか確認
        /// </summary>
        private bool isResolutionAboveMin(int pjWidth, int pjHeight, int minWidth, int minHeight)
        {
            // A width of 0 or less means the resolution was unreadable, so it never counts as
            // meeting the minimum.
            if (pjWidth <= 0) return false;
            
            // 幅と高さのいずれも最小解像度以上であることを確認
            return pjWidth >= minWidth && pjHeight >= minHeight;
        }
        

        /// <summary>
        /// 明るさ文字列から数値を抽出
        /// </summary>
        private int extractBrightness(string brightnessText)
        {
            // Stays 0 for null or empty text, for text without digits, and when int.TryParse fails
            // on a number too large for int.
            int brightness = 0;
            if (string.IsNullOrEmpty(brightnessText))
                return brightness;
                
            // Only the first number is read; comma thousands separators within it are removed,
            // so "5,000 lm" gives 5000.
            var numberRegex = new System.Text.RegularExpressions.Regex(@"(\d{1,3}(?:,\d{3})+|\d+)");
            var match = numberRegex.Match(brightnessText);
            if (match.Success)
            {
                int.TryParse(match.Groups[1].Value.Replace(",", ""), out brightness);
            }
            
            return brightness;
        }
        
        /// <summary>
        /// スローレシオ文字列から数値範囲を抽出（例: "1.5-2.8:1" → (1.5, 2.8)）
        /// </summary>
        private (float min, float max) extractThrowRatioRange(string throwRatioText)
        {
            // (-1, -1) means unreadable; isThrowRatioInRange and the search treat a min of 0 or
            // less as no range.
            if (string.IsNullOrEmpty(throwRatioText))
                return (-1, -1);
                
            // 範囲指定の場合 (例: "1.5-2.8:1")
            var rangeMatch = System.Text.RegularExpressions.Regex.Match(throwRatioText, @"([\d.]+)-([\d.]+):1");
            // The range form must be tried before the single form, because "1.5-2.8:1" also
            // contains "2.8:1". Tried the other way round, it would read as (2.8, 2.8).
            if (rangeMatch.Success)
            {
                float min = 0, max = 0;
                float.TryParse(rangeMatch.Groups[1].Value, out min);
                float.TryParse(rangeMatch.Groups[2].Value, out max);
                return (min, max);
            }
            
            // 単一値の場合 (例: "2.8:1")
            var singleMatch = System.Text.RegularExpressions.Regex.Match(throwRatioText, @"([\d.]+):1");
            // A single value becomes a zero-width range. For example, "2.8:1" gives (2.8, 2.8),
            // which matches only a request of exactly 2.8.
            if (singleMatch.Success)
            {
                float value = 0;
                float.TryParse(singleMatch.Groups[1].Value, out value);
                return (value, value);
            }
            
            return (-1, -1);
        }
        
        
        /// <summary>
        /// 技術名を正規化
        /// </summary>
        private string normalizeTechnology(string technology)
        {
            // Matching is by case-sensitive substring, in the order shown. Unknown text gives "",
            // which never equals a non-empty technology filter, so such projectors are dropped
            // whenever a filter is given.
            if (string.IsNullOrEmpty(technology)) return "";
            
            // 3-Chip DLP
            if (technology.Contains("3-Chip DLP"))
                return "3-chip-dlp";
                
            // 1-Chip DLP
            if (technology.Contains("1-Chip DLP"))
                return "1-chip-dlp";
                
            // LCD
            if (technology.Contains("LCD"))
                return "lcd";
                
            return "";
        }
        
        /// <summary>
        /// 指定したスローレシオがレンジ内に収まるかチェック
        /// </summary>
        private bool isThrowRatioInRange(float requestedThrowRatio, float min, float max)
        {
            // Guards against the (-1, -1) result and any zero minimum, so lenses with unreadable
            // throw ratios are never in range.
            if (min <= 0) return false;
            return requestedThrowRatio >= min && requestedThrowRatio <= max;
        }

        /// <summary>
        /// プロジェクターとレンズの組み合わせを検索
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet("search")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> SearchProjectors([Microsoft.AspNetCore.Mvc.FromQuery] IIAWebApi.ViewModel.SearchProjectorRequest query)
        {
            // Filled only along the success path and returned after the try block.
            IIAWebApi.ViewModel.SearchProjectorResult responseData = new IIAWebApi.ViewModel.SearchProjectorResult();
            try
            {     
                // brightness_minとthrow_ratio_maxは必須パラメータ
                if (string.IsNullOrEmpty(query.brightness_min) || string.IsNullOrEmpty(query.throw_ratio_max))
                {
                    // brightness_min and throw_ratio_max are required. resolution_min and
                    // technology are optional filters.
                    return StatusCodeExtend(400, "brightness_min と throw_ratio_max は必須パラメータです", new List<string>());
                }
                
                // パラメータを数値型に変換
                int minBrightness = 0;
                if (!int.TryParse(query.brightness_min, out minBrightness))
                {
                    return StatusCodeExtend(400, "brightness_min と throw_ratio_max は有効な数値である必要があります", new List<string>());
                }
                
                float maxThrowRatio = 0;
                if (!float.TryParse(query.throw_ratio_max, out maxThrowRatio))
                {
                    return StatusCodeExtend(400, "brightness_min と throw_ratio_max は有効な数値である必要があります", new List<string>());
                }
                
                // 解像度パラメータのパース（すべての解像度形式をサポートする前に実行）
                int minResolutionW = -1;
                int minResolutionH = -1;
                // resolution_min is split on 'x', then 'X', then '×', keeping the first split that
                // gives exactly two parts. For example, "1920x1200" gives 1920 and 1200.
                // "1920*1200" never splits into two, so both values stay -1 and a 400 is returned.
                if (!string.IsNullOrEmpty(query.resolution_min))
                {
                    // 様々な形式をサポート: NxN, NXN, N×N
                    string[] resolutionParts = query.resolution_min.Split('x');
                    if (resolutionParts.Length != 2)
                    {
                        resolutionParts = query.resolution_min.Split('X');
                    }
                    if (resolutionParts.Length != 2)
                    {
                        resolutionParts = query.resolution_min.Split('×');
                    }
                    
                    if (resolutionParts.Length == 2)
                    {
                        // A part that fails to parse becomes 0 and is rejected by the check below.
                        int.TryParse(resolutionParts[0], out minResolutionW);
                        int.TryParse(resolutionParts[1], out minResolutionH);
                    }
                    
                    // 解像度の解析に失敗した場合は、必須パラメータとして有効な形式でない場合はエラー
                    if (minResolutionW <= 0 || minResolutionH <= 0)
                    {
                        return StatusCodeExtend(400, "resolution_min は \"幅x高さ\" または \"幅×高さ\" の形式で指定してください（例: 1920x1200 または 1920×1200）", new List<string>());
                    }
                }

                // モデルデータローダーを取得
                var dataLoader = LorviZa.IntegratedImageAdjust.App.GetService<ProjectorSettingSimulator.ProjectorModel.ModelDataLoader>();

                
                // すべてのプロジェクターデータを取得
                var projectorList = await _service.GetAllProjector();
               
                // 候補となるプロジェクターをリストアップ
                var candidateProjectors = new System.Collections.ObjectModel.Collection<ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter>();
                
                

                // A projector becomes a candidate only if it passes brightness, resolution (when
                // requested) and technology (when requested). Catalog order is kept.
                foreach (var projector in projectorList)
                {
                    // モデル名
                    string modelName = projector.ModelName;
                    
                    // 明るさをチェック（最小要件を満たす必要あり）
                    int brightness = extractBrightness(projector.TecnicalParameter.Brightness);
                    // Brightness text that cannot be read counts as 0, so that projector is
                    // dropped unless brightness_min is 0 or less.
                    if (brightness < minBrightness)
                        continue;
                    
                    // 解像度をチェック（Resolution1とResolution2を考慮）
                    if (minResolutionW > 0)
                    {
                        // The resolution is taken from a Quad Pixel Drive line in Resolution2 when
                        // one can be read, and from Resolution1 otherwise.
                        var (width, height, _) = getProjectorResolution(projector.TecnicalParameter.Resolution1, projector.TecnicalParameter.Resolution2);
                        if (width <= 0 || !isResolutionAboveMin(width, height, minResolutionW, minResolutionH))
                            continue;
                    }
                    
                    // 技術フィルターがあれば適用
                    if (!string.IsNullOrEmpty(query.technology))
                    {
                        var normalizedTech = normalizeTechnology(projector.TecnicalParameter.Based);
                        // The filter must equal one of "3-chip-dlp", "1-chip-dlp" or "lcd"
                        // exactly.
                        if (normalizedTech != query.technology)
                            continue;
                    }
                    
                    // 全ての条件をクリアしたプロジェクターを追加
                    candidateProjectors.Add(projector);
                }
                
                // 有効な組み合わせが見つからない
                if (candidateProjectors.Count == 0)
                {
                    // No projector passed the filters, which returns the same 400 message used
                    // when no lens fits.
                    return StatusCodeExtend(400, "条件に合うプロジェクター・レンズの組み合わせが見つかりませんでした", new List<string>());
                }
                
                // 候補プロジェクターを解像度で優先ソート
                ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter selectedProjector = null;
                // Chooses the candidate with the fewest pixels, and on equal pixels the one with
                // the smallest brightness excess over the minimum. Both comparisons are strict, so
                // earlier catalog entries win full ties. For example, with a minimum of 5000,
                // 1920x1080 at 6000 lm (2,073,600 px) beats 1920x1200 at 5500 lm. Two 1920x1200
                // candidates at 5500 and 6000 lm resolve to 5500, with an excess of 500.
                long smallestPixels = uint.MaxValue;
                // Starting value for the tie-break, so the first candidate at the initial pixel
                // value is compared against it.
                int bestBrightnessDiff = 16777215;
                
                foreach (var projector in candidateProjectors)
                {
                    int pjBrightness = extractBrightness(projector.TecnicalParameter.Brightness);
                    var (pjWidth, pjHeight, _) = getProjectorResolution(projector.TecnicalParameter.Resolution1, projector.TecnicalParameter.Resolution2);

                    // ピクセル数を計算（小さい方が優先）
                    long totalPixels = pjWidth > 0 ? (long)pjWidth * pjHeight : uint.MaxValue;
                    int brightnessDiff = pjBrightness - minBrightness;
                    if (totalPixels < smallestPixels)
                    {
                        smallestPixels = totalPixels;
                        bestBrightnessDiff = brightnessDiff;
                        selectedProjector = projector;
                    }
                    else if (totalPixels == smallestPixels && brightnessDiff < bestBrightnessDiff)
                    {
                        bestBrightnessDiff = brightnessDiff;
                        selectedProjector = projector;
                    }
                }
                
                // 選択されたプロジェクターに対応可能なレンズを検索
                System.Collections.Generic.List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter> matchingLenses = 
                    new System.Collections.Generic.List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter>();
                
                // プロジェクターに対応するレンズを探す
                if (selectedProjector != null && selectedProjector.LensParameters != null)
                {
                    // First pass: keep lenses whose throw-ratio range contains the requested
                    // throw_ratio_max. For example, a request of 2.0 keeps "1.5-2.8:1" but not
                    // "3.0-5.0:1".
                    foreach (var lens in selectedProjector.LensParameters)
                    {
                        var (minThrowRatio, maxThrowRatioValue) = extractThrowRatioRange(lens.ThrowRatio);
                        
                        // スローレシオが0より大きい、かつ要求されたスローレシオがレンジ内にある場合
                        if (minThrowRatio > 0 && isThrowRatioInRange(maxThrowRatio, minThrowRatio, maxThrowRatioValue))
                        {
                            matchingLenses.Add(lens);
                        }
                    }
                }
                
                // 該当レンズがない場合、最大投映比が要求値以下のレンズを候補にする
                if (matchingLenses.Count == 0 && selectedProjector != null && selectedProjector.LensParameters != null)
                {
                    // Fallback pass: keep lenses whose range tops out at or below the request. For
                    // example, a request of 3.0 keeps "1.5-2.8:1" (3.0 - 2.8 = 0.2) but not
                    // "3.5-5.0:1".
                    foreach (var lens in selectedProjector.LensParameters)
                    {
                        var (minThrowRatio, maxThrowRatioValue) = extractThrowRatioRange(lens.ThrowRatio);
                        
                        if (minThrowRatio > 0)
                        {
                            // 最大投映比が要求値以下のレンズ
                            var ratioDifference = maxThrowRatio - maxThrowRatioValue;
                            if (ratioDifference >= 0)
                            {
                                matchingLenses.Add(lens);
                            }
                        }
                    }
                }
                
                // 対応するレンズが見つからない場合
                if (matchingLenses.Count == 0)
                {
                    // Neither pass found a lens, or the selected projector has no lens list.
                    return StatusCodeExtend(400, "条件に合うプロジェクター・レンズの組み合わせが見つかりませんでした", new List<string>());
                }
                
                // 要求されたスローレシオが範囲内に含まれるレンズを優先
                ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter selectedLens = null;
                // Starting value for the smallest non-negative gap between the request and a lens
                // maximum.
                float bestDifference = 999999f;
                
                var exactMatches = new List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter>();
                
                // 完全一致を優先的に検索
                foreach (var lens in matchingLenses)
                {
                    // When the first pass succeeded, every lens in matchingLenses is in range, so
                    // this list equals it. Only the fallback set yields no exact matches.
                    var (minThrowRatio, maxThrowRatioValue) = extractThrowRatioRange(lens.ThrowRatio);
                    
                    if (minThrowRatio > 0 && isThrowRatioInRange(maxThrowRatio, minThrowRatio, maxThrowRatioValue))
                    {
                        exactMatches.Add(lens);
                    }
                }
                
                // 完全一致が見つかった場合
                if (exactMatches.Count > 0)
                {
                    // The first in-range lens in catalog order is taken; among exact matches there
                    // is no further ranking.
                    selectedLens = exactMatches[0];
                }
                else
                {
                    // 完全一致がない場合は、最大投映比が最も近いのを優先
                    foreach (var lens in matchingLenses)
                    {
                        // Fallback lenses all have a gap of 0 or more, so the smallest gap picks
                        // the largest maximum that does not exceed the request. For example, a
                        // request of 3.0 with maxima 2.8 and 2.0 gives gaps of 0.2 and 1.0, so 2.8
                        // is chosen. Strict < keeps the earlier lens on ties.
                        var (_, maxThrowRatioValue) = extractThrowRatioRange(lens.ThrowRatio);
                        var ratioDifference = maxThrowRatio - maxThrowRatioValue;
                        if (ratioDifference < bestDifference)
                        {
                            bestDifference = ratioDifference;
                            selectedLens = lens;
                        }
                    }
                }
                
                // The exception thrown here is caught below and becomes the generic 500 reply.
                if (selectedProjector == null || selectedLens == null)
                {
                    throw new NullReferenceException("data is empty");
                }
                    
                var projectorBrightness = extractBrightness(selectedProjector.TecnicalParameter.Brightness);
                var selectedLensThrowRatio = extractThrowRatioRange(selectedLens.ThrowRatio).max;
                // Parsed again for the reply with the same helpers the filters used.
                var (selectedPjWidth, selectedPjHeight, selectedPjResType) = getProjectorResolution(selectedProjector.TecnicalParameter.Resolution1, selectedProjector.TecnicalParameter.Resolution2);

                // プロジェクター情報をセット
                responseData.projector.model = selectedProjector.ModelName;
                responseData.projector.brightness = selectedProjector.TecnicalParameter.Brightness;
                responseData.projector.brightnessText =selectedProjector.TecnicalParameter.BrightnessText;
                responseData.projector.technology = selectedProjector.TecnicalParameter.Based;
                // The raw Resolution1 text is returned even when extractedResolution came from a
                // Quad Pixel Drive line in Resolution2.
                responseData.projector.resolution = selectedProjector.TecnicalParameter.Resolution1;
                if (selectedPjWidth > 0)
                {
                    // For example, "3840x2160". "N/A" marks an unreadable resolution.
                    responseData.projector.extractedResolution = $"{selectedPjWidth}x{selectedPjHeight}";
                }
                else
                {
                    responseData.projector.extractedResolution = "N/A";
                }
                responseData.projector.contrastRatio = selectedProjector.TecnicalParameter.ContrastRatio;
                responseData.projector.dimensions = selectedProjector.TecnicalParameter.Dimensions;
                responseData.projector.productImage = selectedProjector.TecnicalParameter.ProductImage;
                
                // レンズ情報をセット
                responseData.lens.model = selectedLens.LensName;
                responseData.lens.throwRatio = selectedLens.ThrowRatio;
                responseData.lens.focalLength = selectedLens.f_;
                responseData.lens.fNumber = selectedLens.F_;
                responseData.lens.weight = selectedLens.Weight;
                responseData.lens.productImage = selectedLens.ProductImage;

                // マッチスコア情報 - 実際の比較値を返す
                responseData.matchScore.brightnessDifference = projectorBrightness - minBrightness;
                // The gap between the requested ratio and the chosen lens's maximum. For example,
                // 3.0 against 2.8 gives 0.2, and -1 marks an unreadable lens ratio.
                responseData.matchScore.throwRatioProximity = selectedLensThrowRatio > 0
                    ? Math.Abs(maxThrowRatio - selectedLensThrowRatio)
                    : -1;
                // The pixel count is an int product, for example 1920 x 1200 = 2304000, and -1
                // marks an unknown resolution.
                responseData.matchScore.totalPixels = selectedPjWidth > 0
                    ? selectedPjWidth * selectedPjHeight
                    : -1;
                // 成功レスポンスを返す
        
            }
            catch (Exception )
            {
                // Every exception here, including the null check above, gives this fixed message
                // through StatusCode rather than StatusCodeExtend.
                return StatusCode(500, "サーバー内部エラーが発生しました");
            }
            // Reached only when the try block finished without returning early.
            return StatusCodeExtend(200, "",true,responseData);
        }

        /// <summary>
        /// APIの健全性チェック
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet("health")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> CheckHealth()
        {
            IIAWebApi.ViewModel.HealthResult responseData = new IIAWebApi.ViewModel.HealthResult();
            // Local server time, formatted as year-month-day hour:minute:second.
            responseData.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return StatusCodeExtend(200, "", responseData);
        }


        /// <summary>
        /// 可视化布局数据获取(最新)
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpGet("auto-layout-results-last")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> GetAllAutoLayout(int projectId)
        {
            LayoutResultsDataModel data = new LayoutResultsDataModel();
            try
            {
                // For example, projectId 5 gives AutoLayoutUri + "-last?projectId=5".
                var uri = UriConstant.AutoLayoutUri + "-last?projectId=" + projectId;
                var result = await _helper.SelectToDB(uri);
                if (result.State == CustomizedStatusCode.Ok)
                {
                    data = _helper.JsonConvertDeserializeObject<LayoutResultsDataModel>(result.Data);
                    return StatusCodeExtend(200,"",data);
                }
                // A DB helper state other than Ok is passed back as the HTTP status, with its
                // message.
                return StatusCodeExtend((int)result.State, result.Message);
            }
            catch (Exception ex)
            {
                return StatusCodeExtend(500, ex.Message);
            }
        }

        /// <summary>
        /// 布局删除
        /// </summary>
        /// <param name="id">布局ID</param>
        /// <param name="projectId">投影ID</param>
        [Microsoft.AspNetCore.Mvc.HttpDelete("auto-layout-results/{id}")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> DeleteAutoLayoutById(int id, int projectId)
        {
            try
            {
                var user = _userContextProxy.GetCurrentUser();
                // For example, id 3 and projectId 7 give AutoLayoutUri + "/3?projectId=7".
                var uri = UriConstant.AutoLayoutUri + $"/{id}?projectId=" + projectId;
                var result = await _helper.DeleteToDB(uri);
                if (result.State == CustomizedStatusCode.Deleted)
                {
                    // projectId 0 skips the project update. Otherwise the project's sim_id is
                    // cleared, and if that update fails its state is returned, even though the
                    // layout is already deleted.
                    if (projectId != 0)
                    {
                        var updateResult = await _project.UpdateProject(projectId, new UpdateProjectSimIdDataModel { sim_id = null });
                        if (updateResult.State != CustomizedStatusCode.Updated)
                        {
                            return StatusCodeExtend((int)updateResult.State, updateResult.Message);
                        }
                    }
                    return StatusCodeExtend(200, "");
                }
                return StatusCodeExtend((int)result.State, result.Message);
            }
            catch (Exception ex)
            {
                return StatusCodeExtend(500, ex.Message);
            }
        }

        /// <summary>
        /// 自動配置描画結果保存
        /// </summary>
        /// <param name="data"></param>
        [Microsoft.AspNetCore.Mvc.HttpPost("auto-layout-results")]
        public async Task<Microsoft.AspNetCore.Mvc.IActionResult> CreateLayout(CreateLayoutResultsDataModel data)
        {
            try
            {
                var user = _userContextProxy.GetCurrentUser();
                string uri = UriConstant.AutoLayoutUri;
                string body = string.Empty;
                ResultModel resp;
                // A null simId creates a new layout at AutoLayoutUri. Otherwise the layout at
                // AutoLayoutUri/{simId} is updated.
                if (data.simId == null)
                {
                    body = _helper.JsonConvertSerializeObject(data);
                    resp =  await _helper.CreateToDB(uri, body);
                }
                else
                {
                    uri = $"{uri}/{data.simId}";
                    body = _helper.JsonConvertSerializeObject(data);
                    resp = await _helper.UpdateToDB(uri, body);
                }
                
                // Create and update report different success states, so both are accepted.
                if (resp.State == CustomizedStatusCode.Created || resp.State == CustomizedStatusCode.Updated )
                {
                    var result = _helper.JsonConvertDeserializeObject<CreateLayoutResultsDataModel>(resp.Data);
                    if (data.projectId != 0)
                    {
                        // The project is linked to the simId from the DB reply, not the request,
                        // so a newly created layout's id is used.
                        var updateResult = await _project.UpdateProject(data.projectId, new UpdateProjectSimIdDataModel { sim_id = result.simId });
                        if (updateResult.State != CustomizedStatusCode.Updated)
                        {
                            return StatusCodeExtend((int)updateResult.State, updateResult.Message);
                        }
                    }
                    return StatusCodeExtend(200,"",result);
                }
                else
                {
                    return StatusCodeExtend((int)resp.State, resp.Message);
                }
            }
            catch (Exception ex)
            {
                return StatusCodeExtend(500, ex.Message);
            }
        }
    }
}
