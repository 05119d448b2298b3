/*
 * Gives the program one lazily created wrapper around a single IIAUnityCommunicationNative
 * instance. InitLibrary obtains a library handle and stores it in commLib. The texture sender and
 * receiver create and delete calls, and FinishLibrary, pass that stored handle along, so
 * InitLibrary or SetUnityCommunicationLib has to run first. The other methods take a sender,
 * receiver or mesh handle, or nothing, and forward the call directly.
 */
using System;
using LorviZa.Model;
using UnityEngine;
using LorviZa.Service;
namespace LorviZa.View3D
{
public class UnityCommunicationNativeManager
{
  private IIAUnityCommunicationNative UnityCommunicationNative = new IIAUnityCommunicationNative();
  private System.IntPtr commLib;

  private static UnityCommunicationNativeManager _instance;

  public static UnityCommunicationNativeManager Instance
  {
    get
    {
      return getInstance();
    }
  }

  /// <summary>
  /// Creates the instance on first access and returns that same instance afterwards.
  /// </summary>
  private static UnityCommunicationNativeManager getInstance()
  {
    if (_instance == null)
    {
      _instance = new UnityCommunicationNativeManager();
    }
    return _instance;
  }

  public void InitLibrary()
  {
    IntPtr token = UnityCommunicationNative.InitLibrary();
    SetUnityCommunicationLib(token);
  }

  public void FinishLibrary()
  {

    UnityCommunicationNative.FinishLibrary(commLib);
  }

  /// <summary>
  /// Replaces any handle stored earlier and logs the new one. It returns true whatever the value,
  /// including a zero pointer.
  /// </summary>
  public bool SetUnityCommunicationLib(IntPtr unityCommLib)
  {
    commLib = unityCommLib;
    Debug.Log("communicationLib:" + commLib.ToString());
    return true;
  }

  /// <summary>
  /// The returned handle is what this class's sender status, render, frame and delete methods take
  /// as textureSender.
  /// </summary>
  public IntPtr CreateTextureSender(IntPtr textureID)
  {
    return UnityCommunicationNative.CreateTextureSender(commLib, textureID);
  }


  public IntPtr UpdateTextureImage()
  {
    return UnityCommunicationNative.UpdateTextureImage();
  }

  public void SetTextureSenderStatus(IntPtr textureSender, bool isActive)
  {
    UnityCommunicationNative.SetTextureSenderStatus(textureSender, isActive);
  }

  public void DeleteTextureSender(IntPtr textureSender)
  {
    UnityCommunicationNative.DeleteTextureSender(commLib, textureSender);
  }

  public void SendVideoFrame(IntPtr textureSender, IntPtr videoFrame)
  {
    UnityCommunicationNative.SendVideoFrame(textureSender, videoFrame);
  }

  public bool GetTextureSenderStatus(IntPtr textureSender)
  {
    return UnityCommunicationNative.GetTextureSenderStatus(textureSender);

  }

  public bool GetTextureReceiverStatus(IntPtr textureReceiver)
  {
    return UnityCommunicationNative.GetTextureReceiverStatus(textureReceiver);
  }

  /// <summary>
  /// Width and height are forwarded together with the texture id. The returned handle is what the
  /// receiver status, frame and delete methods take.
  /// </summary>
  public IntPtr CreateTextureReceiver(IntPtr textureID, int textureWidth, int textureHeight)
  {
    return UnityCommunicationNative.CreateTextureReceiver(commLib, textureID, textureWidth, textureHeight);
  }
  public void DeleteTextureReceiver(IntPtr textureReceiver)
  {
    UnityCommunicationNative.DeleteTextureReceiver(commLib, textureReceiver);
  }

  public IntPtr GetVideoFrame(IntPtr textureReceiver)
  {
    return UnityCommunicationNative.GetVideoFrame(textureReceiver);
  }

  public int GetTextureSenderRenderStatus(IntPtr textureSender)
  {
    return UnityCommunicationNative.GetTextureSenderRenderStatus(textureSender);
  }

  public void TextureSenderRenderFrame(IntPtr textureSender)
  {
    UnityCommunicationNative.TextureSenderRenderFrame(textureSender);
  }

  public IntPtr OutputTextureImage()
  {
    return UnityCommunicationNative.OutputTextureImage();
  }

  /// <summary>
  /// Passes iIAMesh by reference so the native call can fill it, and returns its bool result
  /// unchanged.
  /// </summary>
  public bool GetUnityMesh(IntPtr meshSender, ref IIAMesh iIAMesh)
  {
    return UnityCommunicationNative.GetUnityMesh(meshSender, ref iIAMesh);
  }

}
}
