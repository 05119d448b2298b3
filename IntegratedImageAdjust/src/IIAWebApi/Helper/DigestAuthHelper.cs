/*
 * Sends GET or JSON POST requests that answer an HTTP Digest challenge. The request first goes out
 * without credentials, and any non-401 reply is checked for success and its body returned. A 401
 * reply instead has its WWW-Authenticate header parsed, an Authorization header built from the
 * challenge and the caller's credentials, and the same method, URL and content sent once more.
 * Every call shares one static HttpClient, so its cookie container carries cookies from the
 * challenge response into the retry and into later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IIAWebApi.Interface;

namespace IIAWebApi.Helper
{
    /// <summary>
    /// Digest认证帮助工具
    /// </summary>
    public class DigestAuthHelper : IDigestAuthHelper
    {
        /// <summary>
        /// Shared by every instance and call. Redirects are followed before any status is
        /// inspected, and cookies are kept across requests.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(new HttpClientHandler
        {
            UseDefaultCredentials = false,
            AllowAutoRedirect = true,
            CookieContainer = new CookieContainer(),
            UseCookies = true
        });

        // 封装Digest请求所需的全部上下文
        private class DigestContext
        {
            /// <summary>
            /// Carries the credentials, the challenge values and the request details into
            /// GenerateAuthorizationHeader. Opaque stays null when the challenge has none, and
            /// Content is hashed only for qop auth-int.
            /// </summary>
            public string Username { get; set; }
            public string Password { get; set; }
            public string Realm { get; set; }
            public string Nonce { get; set; }
            public string Qop { get; set; }
            public string Opaque { get; set; }
            public string Method { get; set; }
            public string RequestUri { get; set; }
            public HttpContent Content { get; set; }
        }

        /// <summary>
        /// 发送GET请求（携带Digest认证）
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="username">认证用户名</param>
        /// <param name="password">认证密码</param>
        /// <returns>响应内容</returns>
        public async Task<string> GetWithDigestAuthAsync(string url, string username, string password)
        {
            // GET sends no body, so under auth-int the body hash is the MD5 of an empty string.
            return await SendRequestWithDigestAuthAsync(url, username, password, HttpMethod.Get, null);
        }

        /// <summary>
        /// 发送POST请求（携带Digest认证，JSON内容）
        /// </summary>
        /// <param name="url">请求URL</param>
        /// <param name="username">认证用户名</param>
        /// <param name="password">认证密码</param>
        /// <param name="jsonBody">JSON格式的请求体</param>
        /// <returns>响应内容</returns>
        public async Task<string> PostJsonWithDigestAuthAsync(string url, string username, string password,
            string jsonBody)
        {
            // The same StringContent instance is attached to both the unauthenticated request and
            // the authenticated request.
            var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            return await SendRequestWithDigestAuthAsync(url, username, password, HttpMethod.Post, content);
        }

        /// <summary>
        /// 核心：发送带Digest认证的请求（适配POST JSON）
        /// </summary>
        private static async Task<string> SendRequestWithDigestAuthAsync(string url, string username, string password,
            HttpMethod method, HttpContent content)
        {
            // Empty strings are rejected as well as null, before any network traffic.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                throw new ArgumentNullException("url、username、password is null");

            // 1. 第一次请求（不带认证头，获取认证挑战）
            var initRequest = new HttpRequestMessage(method, url);
            if (content != null)
            {
                initRequest.Content = content; // POST请求先带上正文（避免后续重设）
            }

            var initResponse = await _httpClient.SendAsync(initRequest);

            // 2. 处理401挑战响应（获取realm、nonce等）
            if (initResponse.StatusCode != HttpStatusCode.Unauthorized)
            {
                // Non-2xx statuses throw HttpRequestException here. A 2xx body is returned without
                // an Authorization header ever being built.
                initResponse.EnsureSuccessStatusCode();
                return await initResponse.Content.ReadAsStringAsync();
            }

            // 3. 解析WWW-Authenticate头
            var authHeader = initResponse.Headers.GetValues("WWW-Authenticate").FirstOrDefault();
            // GetValues throws InvalidOperationException if the 401 has no WWW-Authenticate
            // header. Only the first value is examined, and the "Digest " prefix match is
            // case-sensitive.
            if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Digest "))
                throw new InvalidOperationException("not support Digest");

            // 4. 解析认证参数
            var digestParams = ParseDigestParameters(authHeader);
            // realm and nonce are indexed directly below, so they must exist. qop defaults to auth
            // and opaque to null.
            ValidateRequiredParams(digestParams);

            // 5. 生成Digest认证头（传入method和content用于计算auth-int）
            var digestContext = new DigestContext
            {
                Username = username,
                Password = password,
                Realm = digestParams["realm"],
                Nonce = digestParams["nonce"],
                Qop = digestParams.GetValueOrDefault("qop", "auth"),
                Opaque = digestParams.GetValueOrDefault("opaque"),
                Method = method.Method,
                RequestUri = new Uri(url).PathAndQuery,
                Content = content
            };

            // 6. 构建带认证的请求对象
            var authorizationHeader = GenerateAuthorizationHeader(digestContext);
            // A fresh HttpRequestMessage is needed because HttpClient will not send a message that
            // has already been sent.
            var authRequest = new HttpRequestMessage(method, url);
            authRequest.Headers.Add("Authorization", authorizationHeader);

            // 重新设置请求内容
            if (content != null)
            {
                authRequest.Content = content;
            }

            // 7. 发送带认证的最终请求
            var finalResponse = await _httpClient.SendAsync(authRequest);
            // A 401 or other failure on the authenticated retry throws instead of starting another
            // challenge round.
            finalResponse.EnsureSuccessStatusCode();

            return await finalResponse.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// 解析WWW-Authenticate头为键值对
        /// </summary>
        private static Dictionary<string, string> ParseDigestParameters(string authHeader)
        {
            var paramDict = new Dictionary<string, string>();
            // Splitting on every comma ignores quotes. For Digest realm="r", nonce="n",
            // qop="auth,auth-int" the pieces give realm=r, nonce=n and qop=auth, and the leftover
            // piece auth-int" has no '=' and is dropped.
            var paramStr = authHeader.Substring("Digest ".Length).Split(',');

            foreach (var param in paramStr.Select(p => p.Trim()).Where(p => !string.IsNullOrEmpty(p)))
            {
                // Splitting at the first '=' keeps any later '=' inside the value, such as Base64
                // padding in a nonce. A repeated key keeps its last value, and keys are
                // case-sensitive.
                var keyValue = param.Split('=', 2);
                if (keyValue.Length == 2)
                {
                    var key = keyValue[0].Trim();
                    var value = keyValue[1].Trim().Trim('"');
                    paramDict[key] = value;
                }
            }

            return paramDict;
        }

        /// <summary>
        /// 校验必需的认证参数
        /// </summary>
        private static void ValidateRequiredParams(Dictionary<string, string> digestParams)
        {
            // Collects every missing name so one exception lists them all, for example "realm,
            // nonce" when both are absent.
            List<string> requiredParams = ["realm", "nonce"];
            var missingParams = requiredParams.Where(p => !digestParams.ContainsKey(p)).ToList();
            if (missingParams.Any())
            {
                throw new InvalidOperationException("Digest param miss：" + string.Join(", ", missingParams));
            }
        }
        
        // 生成Digest认证头
        private static string GenerateAuthorizationHeader(DigestContext context)
        {
            // 生成客户端随机数（16位小写十六进制）
            var cnonce = GenerateCnonce();
            // The nonce count stays at 00000001 because each call parses a fresh challenge and
            // uses its nonce for exactly one authenticated request.
            var nc = "00000001";

            // 1. 计算HA1：MD5(username:realm:password)
            var ha1Input = $"{context.Username}:{context.Realm}:{context.Password}";
            // ComputeMd5 hashes ASCII bytes, so any non-ASCII character in the username, realm or
            // password is hashed as '?'.
            var ha1 = ComputeMd5(ha1Input);

            string ha2;
            // 2. 计算HA2（核心：auth和auth-int的计算规则不同）
            if (context.Qop.Equals("auth-int", StringComparison.OrdinalIgnoreCase))
            {
                // 对POST正文计算MD5（明确取原始内容的哈希）
                var entityBodyHash = ComputeContentMd5(context.Content);
                // auth-int规则：HA2 = MD5(method:uri:entityBodyHash)
                var ha2Input = $"{context.Method}:{context.RequestUri}:{entityBodyHash}";
                // RequestUri holds only path and query, so a URL with path /api/x and query ?id=1
                // gives HA2 = MD5("POST:/api/x?id=1:" + body hash).
                ha2 = ComputeMd5(ha2Input);
            }
            else
            {
                // auth规则：HA2 = MD5(method:uri)
                var ha2Input = context.Method + ":" + context.RequestUri;
                ha2 = ComputeMd5(ha2Input);
            }

            // 3. 计算客户端响应hash
            var responseInput = $"{ha1}:{context.Nonce}:{nc}:{cnonce}:{context.Qop}:{ha2}";
            // Binds HA1 and HA2 to the server nonce, the count and the client nonce in the order
            // ha1:nonce:nc:cnonce:qop:ha2.
            var responseHash = ComputeMd5(responseInput);

            // 4. 拼接最终认证头
            return $"Digest " +
                   $"username=\"{context.Username}\", " +
                   $"realm=\"{context.Realm}\", " +
                   $"nonce=\"{context.Nonce}\", " +
                   $"uri=\"{context.RequestUri}\", " +
                   $"qop={context.Qop}, " +
                   $"nc={nc}, " +
                   $"cnonce=\"{cnonce}\", " +
                   $"response=\"{responseHash}\"" +
                   (context.Opaque != null ? $", opaque=\"{context.Opaque}\"" : "");
        }

        /// <summary>
        /// 生成客户端随机数
        /// </summary>
        /// <returns></returns>
        private static string GenerateCnonce()
        {
            // Eight random bytes become 16 lowercase hex characters once the dashes from
            // BitConverter.ToString are removed.
            var bytes = new byte[8];
            RandomNumberGenerator.Fill(bytes);
            return BitConverter.ToString(bytes).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 计算MD5
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string ComputeMd5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var inputBytes = Encoding.ASCII.GetBytes(input);
                var hashBytes = md5.ComputeHash(inputBytes);
                // Yields the 32-character lowercase hex form used for HA1, HA2 and the response.
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// 计算HttpContent的MD5
        /// </summary>
        private static string ComputeContentMd5(HttpContent content)
        {
            if (content == null)
                return ComputeMd5(""); // 空内容的MD5

            // The body is read in full and hashed as raw bytes, so for a JSON POST these are its
            // UTF-8 bytes.
            var contentBytes = content.ReadAsByteArrayAsync().Result;
            content = new ByteArrayContent(contentBytes);
            foreach (var header in content.Headers)
            {
                content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            // 计算字节数据的MD5（而非流的MD5）
            using (var md5 = MD5.Create())
            {
                var hashBytes = md5.ComputeHash(contentBytes);
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            }
        }
    }
}
