/*
 * Drives a manual test scene for the 3D view from the keyboard. Start is empty, so the scene is
 * built when Backspace calls Init. Init pushes a device list, stage, scene camera, flight area,
 * three structures with ids 00001 to 00003, key shortcuts and a contents outline through the
 * message objects of ShareMemoryMsgManager. Update then maps single key presses to handle modes,
 * viewport layouts, focus, camera updates, lock and hide toggles, point editing and deletion, and
 * several of these address the ids that Init created. LoadBMP is a standalone static helper that
 * turns a BMP file into a Texture2D.
 */
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.View3D;
using System;
using System.IO;
using UnityEngine;

public class MainTestControl : MonoBehaviour
{
    public float TX = 0;
    public float TY;
    public Texture2D texture1;

    private float ttx = 0, tty = 0;

    private ProjectorEntity projector;
    private ContentsOutlineSimEntity contents;
    private bool isInter = false;


    /// <summary>
    /// Local copy of the lock-all flag that B sends; it starts false and is flipped before sending,
    /// so the first press sends true.
    /// </summary>
    private bool LockAllUnityObject = false;

    private StructureEntity structureEntity;
    private void Start()
    {
    }

    /// <summary>
    /// Sends, in order, the device list settings, the environment, the camera, the flight area, the
    /// structures and the key shortcuts, and builds the contents outline last. Pressing Backspace
    /// again reruns it with the same fixed ids.
    /// </summary>
    private void Init()
    {
       
        DeviceList3DSimulatorObject device = new DeviceList3DSimulatorObject();
        // Puts the device list view into simulation editing and hides list names before any object
        // is created.
        device.ViewSettingObject.EditMode = EditModeType.Simulation;
        device.ViewSettingObject.ShowListName = false;
        ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateDeviceList3DSimulatorWpf(new DeviceList3DSimulatorObject[] { device });

        StageObject stageObject = new StageObject();
        stageObject.ObjId = "objectId";
        stageObject.ObjName = "Stage";
        stageObject.ObjType = ObjectTypes.Environment;
        stageObject.Appearance.Ranging.ShowStartPoint = false;
        stageObject.Appearance.Ranging.ShowEndPoint = false;
        // The ranging start and end are set to (1,0,1) and (-1,0,-1), although both endpoints are
        // hidden.
        stageObject.Appearance.Ranging.StartPoint = new IIAVector3(1, 0, 1);
        stageObject.Appearance.Ranging.EndPoint = new IIAVector3(-1, 0, -1);

        stageObject.Appearance.Stage.WallColor = new IIAColor(230, 230, 230, 255);
        stageObject.Appearance.Stage.ShowGrid = true;
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(stageObject);

        //カメラ作成
        SceneObject sceneObject = new SceneObject();
        sceneObject.ObjType = ObjectTypes.SceneCamera;
        // The camera sits at (5,5,-15) with rotation (10,-15,0) and a field of view of 55; the M
        // key later resends the same position with a different rotation.
        var pos = new IIAVector3(5, 5, -15);
        sceneObject.ConfigInfo.Center = pos;
        var rot = new IIAVector3(10, -15, 0);
        sceneObject.ConfigInfo.Rotation = rot; ;
        sceneObject.Fov = 55;
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(sceneObject);

        // フライトエリア
        FmpObject fmpObject = new FmpObject();
        fmpObject.ObjType = ObjectTypes.Fmp;
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(fmpObject);
      
        //作成
        StructureObject structureObject = new StructureObject();
        structureObject.StructureType = StructureTypes.Screen;
        structureObject.StructurePrefab = new StructureScreen();
        structureObject.StructurePropertiesPrefab = new StructureProperties();

        // The fixed ids 00001 to 00003 are what the S key selects from (00002 and 00003); the
        // three structures are spaced along X at 0, 2 and -1.
        structureObject.ObjId = "00001";
        structureObject.ObjName = "structureObject.ObjName";
        structureObject.ConfigInfo = new ConfigInformation();
        structureObject.ConfigInfo.Center = new IIAVector3(0, 0, 0);
        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
        structureObject.ConfigInfo.Rotation = new IIAVector3(0, 0, 0);
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(structureObject);

         // The variable is reused for a fresh StructureObject, after the previous one has already
         // been handed to CreateObjectWpf.
         structureObject = new StructureObject();
        structureObject.StructureType = StructureTypes.Cylinder;
        structureObject.StructurePrefab = new StructureCylinder();
        structureObject.StructurePropertiesPrefab = new StructureProperties();

        structureObject.ObjId = "00002";
        structureObject.ObjName = "structureObject.ObjName";
        structureObject.ConfigInfo = new ConfigInformation();
        structureObject.ConfigInfo.Center = new IIAVector3(2, 0, 0);
        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
        structureObject.ConfigInfo.Rotation = new IIAVector3(0, 0, 0);
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(structureObject);

        structureObject = new StructureObject();
        structureObject.StructureType = StructureTypes.Plane;
        structureObject.StructurePrefab = new StructurePlane();
        structureObject.StructurePropertiesPrefab = new StructureProperties();

        structureObject.ObjId = "00003";
        structureObject.ObjName = "structureObject.ObjName";
        structureObject.ConfigInfo = new ConfigInformation();
        structureObject.ConfigInfo.Center = new IIAVector3(-1, 0, 0);
        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
        structureObject.ConfigInfo.Rotation = new IIAVector3(0, 0, 0);
        ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(structureObject);

        //操作系統を作成
        ShareMemoryMsgManager.Instance.ToolMsg.SetSimKeyShortcutsGroupWpf(new object[] { new KeyShortcutsGroup[] { CreateKeyShortcuts.Emulate3ButtonMouseConfig,CreateKeyShortcuts.KeyConfig }, 0 });

        // The contents outline goes through its own CreateObjectMsg instance instead of the shared
        // manager, and the returned entity is kept in contents.
        CreateContentSimObject();
    }

    /// <summary>
    /// Polls keys once per frame. Each branch uses GetKeyDown, so holding a key fires it once, and
    /// several keys pressed in the same frame all run in the order below.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            ShareMemoryMsgManager.Instance.HandleToolMsg.ChangeControlHandleWpf(1);
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            ShareMemoryMsgManager.Instance.HandleToolMsg.ChangeControlHandleWpf(2);
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            ShareMemoryMsgManager.Instance.HandleToolMsg.ChangeControlHandleWpf(3);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            ShareMemoryMsgManager.Instance.HandleToolMsg.ChangeControlHandleWpf(0);
        }

        //初期化
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            // Rebuilds the whole test scene; the keys below that look up fixed ids or the
            // Environment entity rely on it having run.
            Init();
        }

        //セットメッセージのテスト
        if (Input.GetKeyDown(KeyCode.S))
        {
            ShareMemoryMsgManager.Instance.SelectionObjectMsg.SelectionObjectsWpf(new string[] { "00002", "00003" });
        }

        //視点移動
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Keys 1 to 5 pick the three-view, top, forward, left or first-person layout.
            ViewportManager.Instance.ViewPortType = ViewPortType.ThreeViews;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            ViewportManager.Instance.ViewPortType = ViewPortType.TOP;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            ViewportManager.Instance.ViewPortType = ViewPortType.FORWARD;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            ViewportManager.Instance.ViewPortType = ViewPortType.LEFT;
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            ViewportManager.Instance.ViewPortType = ViewPortType.FPV;
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            // Keys 6, 7 and 8 focus the top, forward and left views on the first Environment
            // entity, which is the stage that Init creates.
            ViewManager.Instance.RuntimeSceneComponentTop.Focus(new Transform[] {EntityManager.Instance.Get(ObjectTypes.Environment)[0].gameObject.transform});
        }

        // Key 9 casts the top view's component to RuntimeSelectionComponent to use its focus-mode
        // overload.
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {

            ((RuntimeSelectionComponent)ViewManager.Instance.RuntimeSceneComponentTop).Focus(Battlehub.RTHandles.FocusMode.Default);
        }

        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            ViewManager.Instance.RuntimeSceneComponentFwd.Focus(new Transform[] { EntityManager.Instance.Get(ObjectTypes.Environment)[0].gameObject.transform });
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            ViewManager.Instance.RuntimeSceneComponentLeft.Focus(new Transform[] { EntityManager.Instance.Get(ObjectTypes.Environment)[0].gameObject.transform });
        }

     

        // M sends a camera update with the position from Init but with rotation (10,-5,45) instead
        // of (10,-15,0).
        if(Input.GetKeyDown(KeyCode.M))
        {
            var pos = new IIAVector3(5, 5, -15);
            var rot = new IIAVector3(10, -5, 45);


            SceneObject sceneObject = new SceneObject();
            sceneObject.ConfigInfo.Center = pos;
            sceneObject.ConfigInfo.Rotation = rot; ;
            sceneObject.Fov = 55;

            var controlMsgArguments = new SceneObject[] { sceneObject };
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateSceneWpf(controlMsgArguments);
        }

        //ロック解除
        if (Input.GetKeyDown(KeyCode.L))
        {
            // L and H act only on the first selected entity. They read its current Lock or Hide
            // value from the entity data and send the negation, so each press toggles it.
            var selection = ViewManager.Instance.SelectionView.SelectionEntity;
            // A null or empty selection makes the key do nothing.
            if (selection != null && selection.Length > 0)
            {
                var b = EntityManager.Instance.Get(selection[0].objId).data.Lock;
                object[] parm = new object[] { new string[] { selection[0].objId }, !b };
                // The message argument is an object array that holds the id array followed by the
                // new flag.
                ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateDeviceLockWpf(parm);
            }
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            var selection = ViewManager.Instance.SelectionView.SelectionEntity;
            if (selection != null && selection.Length > 0)
            {
                var b = EntityManager.Instance.Get(selection[0].objId).data.Hide;
                object[] parm = new object[] { new string[] { selection[0].objId }, !b };
                ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateDeviceShowHideWpf(parm);
            }
        }

        //PPointの編集
        if (Input.GetKeyDown(KeyCode.N))
        {
            // N toggles point editing according to the manager's IsEnabled state.
            if (!PPointManager.Instance.IsEnabled)
            {
                PPointManager.Instance.OpenPpointEdit();
            }
            else
            {
                PPointManager.Instance.ClosePpointEdit();
            }
        }

        if(Input.GetKeyDown(KeyCode.Delete))
        {
            DeleteObjectMsg deleteObject = new DeleteObjectMsg();
            // Deletes id 111, which is the id CreateContentSimObject gives the contents outline.
            deleteObject.DeleteObjectWpf("111");
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            // B flips the local flag and sends it boxed as object.
            LockAllUnityObject = !LockAllUnityObject;
            object parm = LockAllUnityObject;
            ShareMemoryMsgManager.Instance.SelectionObjectMsg.LockAllUnityObjectWpf(parm);
        }
    }

    #region 作成テスト

    //コンテンツアウトラインのオブジェクト作成
    public void CreateContentSimObject()
    {
        // All child layouts and points take this id as ParentId, and the Delete key later removes
        // the object by the same id.
        var id = "111";
        ContentsOutlineSimObject contentsOutlineObject = new ContentsOutlineSimObject();
        contentsOutlineObject.Is3DObject = true;
        contentsOutlineObject.ObjId = id;
        contentsOutlineObject.ObjType = ObjectTypes.ContentsOutline;
        contentsOutlineObject.ContentsOutlineTypes = ContentsOutlineTypes.Sim;
        contentsOutlineObject.PjLayoutInfo.LayoutType = PjLayoutTypes.Normal;
        contentsOutlineObject.Sim_Transform_IsFlatOrCircle = false;
        contentsOutlineObject.PjLayoutInfo.PjLayoutNumH = 3;
        contentsOutlineObject.PjLayoutInfo.PjLayoutNumV = 3;
        contentsOutlineObject.PjLayoutInfo.PjLayoutNumS = 1;
        contentsOutlineObject.Color = new IIAColor(255, 0, 0, 255);
        // The layout count is NumV times NumH, so 3 by 3 gives nine PjLayout entries whose ids and
        // names run from 01 to 09; NumS plays no part in the count.
        int layoutCount = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
        for (int i = 0; i < layoutCount; i++)
        {
            PjLayout PjLayoutClass = new PjLayout();
            PjLayoutClass.ObjId = (i + 1).ToString("00");
            PjLayoutClass.ObjName = (i + 1).ToString("00");
            PjLayoutClass.ParentId = id;
            contentsOutlineObject.PjLayoutInfo.PjLayoutList.Add(PjLayoutClass);
        }


        contentsOutlineObject.NumV = 2;
        contentsOutlineObject.NumH = 2;
        // Spacing is 1/(count-1), so the points span 0 to 1. With NumV and NumH both 2, both
        // intervals are 1 and the four points land at (0,0), (0,1), (1,0) and (1,1).
        float intervalX = 1f / (contentsOutlineObject.NumV - 1);
        float intervalY = 1f / (contentsOutlineObject.NumH - 1);
        for (int j = 0; j < contentsOutlineObject.NumH; j++)
        {
            for (int k = 0; k < contentsOutlineObject.NumV; k++)
            {
                ContentsOutlinePoint contentsOutlinePoint = new ContentsOutlinePoint();
                contentsOutlinePoint.ObjId = (j + 1).ToString("00");
                contentsOutlinePoint.ParentId = id;
                // X follows the outer row index j, and Y follows the inner index k.
                contentsOutlinePoint.ConfigInfo.Center = new IIAVector3(intervalY * j, intervalX * k, 0f);
                contentsOutlineObject.ContetnsOutlinePointList.Add(contentsOutlinePoint);

            }
        }
        contentsOutlineObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);

        CreateObjectMsg createObject = new CreateObjectMsg();

        // CreateObjectWpfTest returns the created entity, which is cast to
        // ContentsOutlineSimEntity; the cast throws if any other entity type comes back.
        contents = (ContentsOutlineSimEntity)createObject.CreateObjectWpfTest(contentsOutlineObject);
    }

    //四角の平面作成
    public void CreateStructurePlane()
    {
        // Sends a plane structure with Vertex set to 15 and unit scale through a new
        // CreateObjectMsg.
        StructureObject structureObject = new StructureObject();
        structureObject.ObjName = "111";

        StructurePlane structurePlane = new StructurePlane();
        structureObject.StructurePrefab = structurePlane;
        structurePlane.Vertex = 15;

        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);

        CreateObjectMsg createObject = new CreateObjectMsg();
        createObject.CreateObjectWpf(structureObject);
    }

    //円柱作成
    public void CreateStructureCylinder()
    {
        // Sends a cylinder with both its top and bottom faces turned off.
        StructureObject structureObject = new StructureObject();
        structureObject.ObjName = "Cylinder111";
        StructureCylinder structureCylinder = new StructureCylinder();
        structureCylinder.IsTopFace = false;
        structureCylinder.IsBottomFace = false;
        structureObject.StructurePrefab = structureCylinder;
        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);

        CreateObjectMsg createObject = new CreateObjectMsg();
        createObject.CreateObjectWpf(structureObject);
    }

    //プロジェクター作成
    public void CreateProjecter(string pid)
    {

        ProjectorObject projectorObject = new ProjectorObject();
        projectorObject.ObjId = pid;
        projectorObject.ObjName = "0001";
        projectorObject.ObjType = ObjectTypes.Projector;
        projectorObject.ConfigInfo.Center = new IIAVector3(0, 2.5f, 0);
        projectorObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
        projectorObject.ConfigInfo.Rotation = new IIAVector3(0, 0, 0);
        projectorObject.ProjectionInfo.PerspectiveInfo.AspectInfo.X = 1280;
        projectorObject.ProjectionInfo.PerspectiveInfo.AspectInfo.Y = 800;
        projectorObject.AdjustInfo.LensFocus = 1;
        CreateObjectMsg createObject = new CreateObjectMsg();
    }
    #endregion

    /// <summary>
    /// Reads an uncompressed BMP by hand from fixed header offsets. It takes three bytes per pixel
    /// as blue, green and red, sets alpha to 255 and returns the result as a Texture2D.
    /// </summary>
    public static Texture2D LoadBMP(string filePath)
    {
        byte[] bmpBytes = File.ReadAllBytes(filePath);
        // By the BMP layout, offset 10 holds where the pixel data starts, 18 and 22 hold width and
        // height, and 28 holds the bits per pixel. Only the low byte of the data offset and the
        // low two bytes of width and height are read.
        int dataOffset = bmpBytes[10];
        int width = bmpBytes[18] + (bmpBytes[19] << 8);
        int height = bmpBytes[22] + (bmpBytes[23] << 8);
        int bitPerPixel = bmpBytes[28];
        Texture2D texture = new Texture2D(width, height);
        // Rows are padded to a multiple of four bytes. A 3-pixel, 24-bit row has 9 bytes, 9 % 4 is
        // 1, so padding is 3 and rowSize is 12.
        int padding = (width * bitPerPixel / 8) % 4;
        if (padding != 0)
        {
            padding = 4 - padding;
        }
        int rowSize = width * bitPerPixel / 8 + padding;
        Color32[] colors = new Color32[width * height];

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Each pixel starts bitPerPixel/8 bytes after the one before it, and blue, green
                // and red come from its first three bytes.
                int offset = dataOffset + i * rowSize + j * bitPerPixel / 8;
                byte blue = bmpBytes[offset];
                byte green = bmpBytes[offset + 1];
                byte red = bmpBytes[offset + 2];

                // File row i is written to row height-i-1 here, and the second pass flips it back,
                // so the two flips cancel and file row r ends up as texture row r.
                colors[(height - i - 1) * width + j] = new Color32(red, green, blue, 255);
            }
        }
        Color32[] reversedColors = new Color32[width * height];
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                reversedColors[(height - i - 1) * width + j] = colors[i * width + j];
            }
        }

        // SetPixels32 gets width*height entries, which matches the texture size; Apply uploads the
        // pixels.
        texture.SetPixels32(reversedColors);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Builds an imported-model structure from a fixed file path and sends it.
    /// </summary>
    private void CreateStructureImport()
    {
        StructureObject structureObject = new StructureObject();
        structureObject.ConfigInfo.Center = new IIAVector3(0, 0, 0);
        structureObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
        structureObject.ConfigInfo.Rotation = new IIAVector3(0, 0, 0);
        structureObject.StructureType = StructureTypes.Import;

        StructureImport structureImportPrefab = new StructureImport();
        structureImportPrefab.ModelFilePath = @"\\?\C:\Users\sampleuser\Documents\0606\New Project 682\SIM\Model\43a16b99-1c8b-4530-add4-bcd779f02cb5\Chair.dxf";

        string ex = new FileInfo(structureImportPrefab.ModelFilePath).Extension;
        // Only a .fbx extension, compared after lowering its case, shrinks the scale to 0.01 on
        // each axis; any other extension, such as the .dxf here, keeps scale 1.
        if (ex.ToLower().Equals(".fbx"))
        {
            structureObject.ConfigInfo.Scaling = new IIAVector3(0.01f, 0.01f, 0.01f);
        }

        structureObject.StructurePrefab = structureImportPrefab;
        structureObject.StructurePropertiesPrefab = new StructureProperties();
        structureObject.StructurePropertiesPrefab.IsEnabledBaseMap = false;

        CreateObjectMsg createObject = new CreateObjectMsg();
        createObject.CreateObjectWpf(structureObject);
    }

    private void CreateCyModel()
    {
     }
}
