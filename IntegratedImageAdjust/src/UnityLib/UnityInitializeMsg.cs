using LorviZa.Views;

namespace LorviZa.UnityLib
{
    /// <summary>
    /// Receives the 3D viewer's call that it has finished starting (the viewer's
    /// UnityInitializeMsg.UnityInit) and lets the main window set the view up.
    /// </summary>
    public class UnityInitializeMsg
    {
        private readonly IIAMainWindow mainWindow;

        public UnityInitializeMsg(IIAMainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>Called by the viewer with the marker "UNITYINIT"; the reply is not used.</summary>
        public object UnityInit(object parms)
        {
            mainWindow?.InitUnityView();
            return true;
        }
    }
}
