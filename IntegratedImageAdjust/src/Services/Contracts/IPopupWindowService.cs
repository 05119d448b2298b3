/*
 * Shows a dialog either by its runtime Type, which returns nothing, or by a generic class type T,
 * which returns a T. owner and parms are untyped objects.
 */
using System;

namespace LorviZa.Services.Contracts;

/// <summary>
/// ポップアップウィンドウ表示サービス
/// </summary>
public interface IPopupWindowService
{
    void ShowDialog(Type windowType, object owner, object parms);

    T ShowDialog<T>(object owner, object parms) where T : class;
}
