/*
 * Detects calibration marks by describing one fixed camera, setting up a device for it through the
 * camera service, wrapping that device in a camera object and passing it to a calibration service
 * that works in the current project's workspace. The mark info returned by initial detection is
 * what the recalibration call takes as input. Each call builds its own service instances, so
 * nothing carries over between calls.
 */
using LorviZa.Service;
using System.Windows;

namespace LorviZa.Controller 
{
  public class AutoCalibController : BaseController
  {

    public AutoCalibController() : base()
    {

    }
    public void Dispose()
    {

    }

    public IIAInitialMarkInfo ExecuteDetectMarkInitialDevice()
    {
      AravisCamDeviceControlService aravisCamDeviceControlService = new AravisCamDeviceControlService();
      AutoCalibService autoCalibService = new AutoCalibService();
      autoCalibService.SetBaseWorkSpace(ProjectManager.GetInstance().GetWorkspace());
      AravisCameraInfo aravisCameraInfo = new AravisCameraInfo();
      aravisCameraInfo.deviceId = "GEV-MV-CU120-10GC-K71604070";
      aravisCameraInfo.cameraName = "aravis camera";
      aravisCameraInfo.ipAddress = "192.168.0.66";
      aravisCameraInfo.resolution.Width = 2000;
      aravisCameraInfo.resolution.Height = 1500;
      IIAAravisCamDevice iiaAravisCamDevice = aravisCamDeviceControlService.SetupAravisCamDevice(aravisCameraInfo);
      IIACamObject iiaCamObject = new IIACamObject();
      iiaCamObject.AravisCamDevice = iiaAravisCamDevice;
      return (autoCalibService.ExecuteDetectMarkInitialDevice(iiaCamObject));
    }

    public void ExecuteDetectMarkRecalibDevice(IIAInitialMarkInfo iIAInitialMarkInfo)
    {
      AutoCalibService autoCalibService = new AutoCalibService();
      autoCalibService.SetBaseWorkSpace(ProjectManager.GetInstance().GetWorkspace());
      autoCalibService.ExecuteDetectMarkRecalibDevice(iIAInitialMarkInfo);
    }
  }
}
