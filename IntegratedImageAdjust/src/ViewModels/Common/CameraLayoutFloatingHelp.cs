/*
 * Holds one master-data object looked up by ID and reads its open-old-project flag and its camera
 * and projector layout info. The object may be either a ContentsOutlineSimObject or a
 * ContentsOutlineObject. SetObjectID must run first, because every other member reads the held
 * object. Any object that is not a ContentsOutlineSimObject is cast to ContentsOutlineObject.
 */
using LorviZa.Model;
using GarvoLio.Data;
using System;
namespace LorviZa.ViewModels.Common;

/// <summary>
/// CameraLayoutFloatingHelp
/// </summary>
public class CameraLayoutFloatingHelp
{
    /// <summary>
    /// CameraLayoutFloatingHelp
    /// </summary>
    public CameraLayoutFloatingHelp() { }

    /// <summary>
    /// SetObjectID
    /// </summary>
    /// <param name="objectId"></param>
    public void SetObjectID(string objectId)
    {
        // Replaces the held object; all later calls act on the new one.
        baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
    }

    /// <summary>
    /// OpenOldProject
    /// </summary>
    public Boolean OpenOldProject
    {
        // The getter and setter use the same type test, so both always reach the same concrete
        // object.
        get { return baseObject is ContentsOutlineSimObject ? ((ContentsOutlineSimObject)baseObject).OpenOldProject : ((ContentsOutlineObject)baseObject).OpenOldProject; }
        set
        {
            if (baseObject is ContentsOutlineSimObject) { ((ContentsOutlineSimObject)baseObject).OpenOldProject = value; }
            else { ((ContentsOutlineObject)baseObject).OpenOldProject = value; }
        }
    }

    /// <summary>
    /// GetCamLayoutInfo
    /// </summary>
    /// <returns></returns>
    public CamLayoutInformation GetCamLayoutInfo()
    {
        return baseObject is ContentsOutlineSimObject ? ((ContentsOutlineSimObject)baseObject).CamLayoutInfo : ((ContentsOutlineObject)baseObject).CamLayoutInfo;
    }

    /// <summary>
    /// GetPjLayoutInfo
    /// </summary>
    /// <returns></returns>
    public PjLayoutInformation GetPjLayoutInfo()
    {
        return baseObject is ContentsOutlineSimObject ? ((ContentsOutlineSimObject)baseObject).PjLayoutInfo : ((ContentsOutlineObject)baseObject).PjLayoutInfo;
    }

    /// <summary>
    /// IsSim3D
    /// </summary>
    /// <returns></returns>
    public Boolean IsSim3D()
    {
        // This is the same type test that GetCamLayoutInfo and GetPjLayoutInfo use to pick the Sim
        // branch.
        Boolean bIsSim = false;
        if (baseObject is ContentsOutlineSimObject)
        {
            bIsSim = true;
        }
        else
        {
            bIsSim = false;
        }
        return bIsSim;
    }

    /// <summary>
    /// Null until SetObjectID is called.
    /// </summary>
    private BaseObject baseObject;
}
