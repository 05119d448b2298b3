/*
 * Hosts an ASP.NET Core web API on a background task and reports to the caller whether it came up.
 * Start builds the host with CORS, a header-token authentication scheme, Swagger and singleton
 * services, and resets a default project folder. It then blocks until the host signals it has
 * started or startup throws. The built application is kept in a field that Stop uses to shut the
 * host down, so Stop only has something to stop after Start has built it.
 */
using IIA.WebApi.DataModel;
using IIAWebApi.Constant;
using IIAWebApi.Helper;
using IIAWebApi.Interface;
using IIAWebApi.Service;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Cors;
using Microsoft.OpenApi.Models;
using LorviZa.Controller;
using LorviZa.SingletonModel;
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Hosting;

namespace LorviZa.WebApi
{
    /// <summary>
    /// WebApi Server
    /// </summary>
    public class WebApiServer
    {
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static WebApiServer sInstance = new WebApiServer();

        /// <summary>
        /// WebApplication
        /// </summary>
        private WebApplication? webApplication;

        /// <summary>
        /// シングルトンインスタンスを取得する
        /// </summary>
        public static WebApiServer Default
        {
            // The instance is created once by the static field initializer, so every caller shares
            // the same server and the same stored application.
            get { return sInstance; }
        }


        /// <summary>
        /// 起動
        /// </summary>
        /// <returns></returns>
        public int Start()
        {
            int ret = 0;
            // Completed with null once the host has started, or with the exception that stopped
            // startup; RunContinuationsAsynchronously keeps continuations from running inline on
            // the server thread that completes it.
            var startup = new TaskCompletionSource<Exception?>(TaskCreationOptions.RunContinuationsAsynchronously);

                // The host runs on a thread-pool task because app.Run blocks until shutdown; Start
                // itself only waits for the startup signal below.
                Task.Run(() =>
                {
                try
                {

                    var builder = WebApplication.CreateBuilder();

                    // 西暦で動作するように、カルチャをセットする
                    var culture = new CultureInfo("en-US");
                    // These assignments affect only the background task's thread; request threads
                    // get the same culture from the localization middleware configured after
                    // Build.
                    CultureInfo.CurrentCulture = culture;
                    CultureInfo.CurrentUICulture = culture;

                #region Cors


                // Cors: only the API's own address (its Swagger page) may call it from a browser; the
                // policy is built with the pipeline, after UriConstant.Initialize below has read it.
                builder.Services.AddCors(options =>
                    {
                        options.AddPolicy("SafeCors",
                            policy =>
                            {
                                policy.WithOrigins(UriConstant.ApplicationUrl)
                                      .AllowAnyMethod()
                                      .AllowAnyHeader()
                                      .AllowCredentials();  
                            });
                    });

                #endregion
                // Add services to the container.
                builder.Services.AddControllers();

                #region Authed
                // 認証有りのエンドポイントファイルを設定
                builder.Services.AddAuthentication(options =>
                {
                    // Both defaults point at the scheme name held in AuthOptionsDataModel, so
                    // endpoints that require authorization are authenticated and challenged
                    // through it without naming a scheme.
                    options.DefaultAuthenticateScheme = AuthOptionsDataModel.DefaultScheme;
                    options.DefaultChallengeScheme = AuthOptionsDataModel.DefaultScheme;
                })
                    .AddScheme<AuthOptionsDataModel, AuthHandler>(
                        "UniqueIdAuth",
                        options =>
                        {
                            // The header name given to the handler options is the same name
                            // Swagger declares as an API-key header below, so requests sent from
                            // the Swagger page carry the token under this name.
                            options.HeaderKey = "tokeninfo";
                        });



                builder.Services.AddAuthorization();
                #endregion

                builder.Services.AddEndpointsApiExplorer();

                // Swagger
                builder.Services.AddSwaggerGen(options =>
                {
                    options.SwaggerDoc("v1", new OpenApiInfo()
                    {
                        Title = "IIA WebApi",
                        Version = "v1",
                        Description = "IIA WebApi"
                    });

                    // SecuritySchemeの設定
                    options.AddSecurityDefinition("tokeninfo",new OpenApiSecurityScheme
                    {
                        Name = "tokeninfo",
                        Type = SecuritySchemeType.ApiKey,
                        In = ParameterLocation.Header,
                        Scheme = "tokeninfo"
                    });

                    // The requirement refers to the definition by its Id, so it must stay equal to
                    // the name passed to AddSecurityDefinition; the empty array means no scopes,
                    // since an API key has none.
                    options.AddSecurityRequirement(new OpenApiSecurityRequirement {
                        {
                            new OpenApiSecurityScheme
                            {
                                Reference = new OpenApiReference
                                {
                                    Type = ReferenceType.SecurityScheme,
                                    Id = "tokeninfo"
                                }
                            },
                            new string[] {}
                        }
                    });
                });

                // Singletons are created once and shared by all requests, so they must tolerate
                // concurrent use; only IUserContext below is registered per request.
                builder.Services.AddSingleton<IDigestAuthHelper, DigestAuthHelper>();
                builder.Services.AddSingleton<IHelper, Helper>();
                builder.Services.AddSingleton<IEquipmentService, EquipmentService>();
                builder.Services.AddSingleton<IMediaProcService, MediaProcService>();
                builder.Services.AddSingleton<IGEOService, GEOService>();
                builder.Services.AddSingleton<ICMSSerivce, CMSService>();
                builder.Services.AddSingleton<IMMCSService, MMCSService>();
                builder.Services.AddSingleton<ISIMService, SIMService>();
                builder.Services.AddSingleton<IProjectService, ProjectService>();
                builder.Services.AddSingleton<IUserContextProxy, UserContextProxy>();

                builder.Services.AddHttpContextAccessor();
                // AddHttpContextAccessor makes the current request reachable from services, and
                // the scoped IUserContext gets a new instance for each request.
                builder.Services.AddScoped<IUserContext, UserContext>();

                // Reads the application URL from configuration; this must happen before the URL is
                // added to app.Urls.
                UriConstant.Initialize(builder.Configuration);

                // デフォルトプロジェクトのカスタム対応
                string saveRootPath = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;

                // The default project is always named Demo Project and placed under the last save
                // root path from the global settings, e.g. a root of D:\Work gives D:\Work\Demo
                // Project.
                string deflProjName = "Demo Project";
                string deflProjPath = System.IO.Path.Combine(saveRootPath, deflProjName);
                ProjectManager.GetInstance().ProjectName = deflProjName;

                ProjectManager.GetInstance().CreateTime = DateTime.Now;
                ProjectManager.GetInstance().UpdateTime = DateTime.Now;

                ProjectManager.GetInstance().SaveFolder = deflProjPath;

                // 事前データ削除
                if (System.IO.Directory.Exists(deflProjPath))
                {
                    // The existing folder is deleted recursively with all its contents and then
                    // recreated empty, so each start begins the default project with no earlier
                    // data; a failure here is caught below and makes Start return -1.
                    System.IO.Directory.Delete(deflProjPath, true);
                }
                System.IO.Directory.CreateDirectory(deflProjPath);


                // All service registrations above must be complete before this call.
                var app = builder.Build();

                // 西暦で動作するように、カルチャをセットする
                app.UseRequestLocalization(new RequestLocalizationOptions
                {
                    DefaultRequestCulture = new Microsoft.AspNetCore.Localization.RequestCulture(culture),
                    SupportedCultures = new List<CultureInfo> { culture },
                    SupportedUICultures = new List<CultureInfo> { culture }
                });

                // Configure the HTTP request pipeline.

                app.UseCors("SafeCors");

                // Swagger JSON and UI are served only when the host environment is Development.
                if (app.Environment.IsDevelopment())
                {
                    app.UseSwagger();
                    app.UseSwaggerUI();
                }

                // The host listens on the same URL that the CORS policy admits as its only origin.
                app.Urls.Add(UriConstant.ApplicationUrl);

                app.UseHttpsRedirection();

                app.UseRouting();

                #region Authed
                // Authentication must run before authorization so the user set by the scheme
                // handler is present when policies are checked; both come after routing so
                // endpoint metadata is available.
                app.UseAuthentication();
                app.UseAuthorization();
                #endregion

                app.MapControllers();

                // Stored before Run so Stop can reach the application while Run is blocking this
                // task.
                webApplication = app;

                // Registered before Run so the callback is in place when the host reports it has
                // started, which releases the waiting Start with a null result.
                app.Lifetime.ApplicationStarted.Register(() => startup.TrySetResult(null));
                app.Run();
                }
                catch (Exception ex)
                {
                    Utilities.LogUtils.Error(ex);
                    // Completes the startup signal with the error so Start returns -1; if the host
                    // had already started, TrySetResult does nothing and the earlier null result
                    // stands.
                    startup.TrySetResult(ex);
                }
            });

            // Result blocks the calling thread until the background task has either started the
            // host or failed.
            if (startup.Task.Result != null)
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <returns></returns>
        public int Stop()
        {
            try
            {
                // StopAsync asks the host to shut down, which lets app.Run return and ends the
                // background task; exceptions thrown here are ignored.
                webApplication.StopAsync();
            }
            catch (Exception)
            {

            }

            // Stop reports 0 in every case, even when shutting down threw.
            return 0;
        }

    }
}
