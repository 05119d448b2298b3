/*
 * Authenticates each request by looking for the header named by Options.HeaderKey. A missing
 * header or an empty first value fails with an empty message. Otherwise the first value is placed
 * unchanged in a "TokenInfo" claim inside a ticket for this scheme.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;
using IIAWebApi.Helper;
using IIAWebApi.Interface;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using String = System.String;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace IIAWebApi.Helper;

public class AuthHandler : AuthenticationHandler<IIA.WebApi.DataModel.AuthOptionsDataModel>
{
    // DI注入 (ヘルパー)
    private readonly IHelper _helper;

    public AuthHandler(IOptionsMonitor<IIA.WebApi.DataModel.AuthOptionsDataModel> options, ILoggerFactory logger,
        UrlEncoder encoder, IHelper helper)
        : base(options, logger, encoder)
    {
        // 初期化処理
        _helper = helper;
    }

    // 認証を実施
    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // リクエストヘッダー内に認証ヘッダーの情報があるかをチェック
        if (!Request.Headers.TryGetValue(Options.HeaderKey, out var values)) return AuthenticateResult.Fail("");

        // 認証ヘッダーの値を取得
        string value = values.FirstOrDefault();

        // 認証ヘッダーの値が存在しない場合
        if (string.IsNullOrEmpty(value)) return AuthenticateResult.Fail("");

        // Any non-empty value succeeds at this point. If the header appears with several values,
        // only the first becomes the claim, and both the identity and the ticket are tagged with
        // Scheme.Name.
        return AuthenticateResult.Success(new AuthenticationTicket(
            new ClaimsPrincipal(
                new ClaimsIdentity(
                    new List<Claim> { new Claim("TokenInfo", value) },
                    Scheme.Name)),
            Scheme.Name));
    }
}
