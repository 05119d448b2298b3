/*
 * Response envelopes that pair a payload with a status and a message. The service variants start
 * with State Ok and an empty Message, so a result reads as success unless it is changed.
 */
using IIAWebApi.Constant;
using System.Collections.Generic;

namespace IIAWebApi.Model;

/// <summary>
/// サービスメッセージモデルを定義
/// </summary>
/// <typeparam name="T"></typeparam>
public class ResultModel<T>
{
    public T Data { get; set; }
    public CustomizedStatusCode State { get; set; } = CustomizedStatusCode.Ok;
    public string Message { get; set; } = "";
}

/// <summary>
/// サービスメッセージモデルを定義
/// </summary>
public class ResultModel
{
    public string Message { get; set; } = "";
    /// <summary>
    /// Holds serialized text, which SIMService deserializes into a projector list when State is Ok.
    /// </summary>
    public string Data { get; set; } = "";
    public CustomizedStatusCode State { get; set; } = CustomizedStatusCode.Ok;
}

/// <summary>
/// サービスメッセージ（List）モデルを定義
/// </summary>
/// <typeparam name="T"></typeparam>
public class ResultListModel<T>
{
    public List<T> Data { get; set; }
    public CustomizedStatusCode State { get; set; } = CustomizedStatusCode.Ok;
    public string Message { get; set; } = "";
}

/// <summary>
/// The API variants carry a raw integer StatusCode that stays 0 until it is set.
/// </summary>
public class APIResponse<T>
{
    // 返却ステータスコード
    public int StatusCode { get; set; }

    // 処理成否フラグ
    public bool Success { get; set; }

    // データ
    public T Data { get; set; }

    // 処理メッセージ
    public string Message { get; set; } = "";
}

public class APIResponseExtend<T>
{
    // 返却ステータスコード
    public int StatusCode { get; set; }

    // データ
    public List<T> Data { get; set; }

    // 処理メッセージ
    public string Message { get; set; } = "";
}

public class APIResponseBase
{
    // 返却ステータスコード
    public int StatusCode { get; set; }

    // 処理メッセージ
    public string Message { get; set; } = "";
}
