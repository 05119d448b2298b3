/*
 * View model for the grid layout window that, when built, fetches its ContentsOutlineObject from
 * MasterDataManager by ObjectId.
 */
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using LorviZa.Views;
using System.Net.Http;
using LorviZa.ViewModels.Messager;
using System.Windows.Controls;

namespace LorviZa.ViewModels
{
  public class GridLayoutWindowViewModel : BasePageViewModel
  {
    #region コンストラクタ

    public GridLayoutWindowViewModel()
    {
      // ObjectId is read during construction, so it holds whatever the base class provides at that
      // point; the cast throws if the object is another type.
      this.contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(this.ObjectId);
    }

    #endregion

    #region メンバ変数
    public ContentsOutlineObject contentsOutlineObject;
    #endregion
  }
}
