/*
 * Drives virtual projector devices through three native libraries loaded in the constructor: a
 * projector device library, an image provider library and a Unity communication library, each kept
 * with its own handle. SetupPjDevice builds an IIAPjVirtual that pairs a projector interface with
 * an image render bound to a caller's texture sender. Later methods take that object to show
 * images and test patterns, apply warp, blend and mask data, or send named commands to the render,
 * and most image methods rebind the render to the device's texture sender before acting.
 * ReleasePjDevice frees a device's native objects, and Dispose finishes all three libraries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;

namespace LorviZa.Service
{
	public class PjVirtualControlService
	{
		private IIAPjDeviceNative _pjDeviceNative;
		private IntPtr _pjDeviceHandle;

		private IIAImageProviderNative _imageProviderNative;
		private IntPtr _imageProviderHandle;

		private IIAUnityCommunicationNative _unityCommNative;
		private IntPtr _unityCommHandle;

		public PjVirtualControlService()
		{
			// IIAPjDeviceNativeのハンドル取得
			_pjDeviceNative = new IIAPjDeviceNative();
			// Each handle returned by InitLibrary is passed with every call into that same library
			// until Dispose finishes it.
			_pjDeviceHandle = _pjDeviceNative.InitLibrary();

			// IIAImageProviderNativeのハンドル取得
			_imageProviderNative = new IIAImageProviderNative();
			_imageProviderHandle = _imageProviderNative.InitLibrary();

			// IIAUnityCommunicationNativeのハンドル取得
			_unityCommNative = new IIAUnityCommunicationNative();
			_unityCommHandle = _unityCommNative.InitLibrary();
		}

		public void Dispose()
		{
			// The null check makes a second Dispose do nothing, because the Unity communication
			// wrapper is the last one cleared. Libraries are finished in the same order they were
			// loaded.
			if (_unityCommNative != null)
			{
				// IIAPjDeviceNativeの解放
				_pjDeviceNative.FinishLibrary(_pjDeviceHandle);
				_pjDeviceNative = null;

				// IIAImageProviderNativeの解放
				_imageProviderNative.FinishLibrary(_imageProviderHandle);
				_imageProviderNative = null;

				// IIAUnityCommunicationNativeの解放
				_unityCommNative.FinishLibrary(_unityCommHandle);
				_unityCommNative = null;
			}
		}

		#region [プロジェクターデバイス用メソッド]

		/// <summary>
		/// プロジェクターデバイスのセットアップ
		/// </summary>
		/// <param name="folderPath">XMLの格納先のフォルダパス</param>
		/// <param name="modelName">XMLのモデル名</param>
		/// <param name="texureSender">テクスチャのポインタ</param>
		/// <param name="pjInfo4Rmia">機種情報</param>
		/// <returns>RmiaプロジェクターIF、デバイス情報、機種情報、主要設定情報</returns>
		public IIAPjVirtual SetupPjDevice(string folderPath, string modelName, IntPtr texureSender, PjInfo4Rmia pjInfo4Rmia)
		{
			// The returned object carries the projector interface, its device, model and setting
			// info, the image render and the texture sender. The caller keeps it, passes it to the
			// other methods and ends with ReleasePjDevice.
			IIAPjVirtual iiaPjVirDevice = new IIAPjVirtual();

			// The XML folder is set before the projector is set up, because the setup call is
			// given only the model name.
			_pjDeviceNative.SetXmlDirectry(_pjDeviceHandle, folderPath);
			iiaPjVirDevice.IRmiaProjector = _pjDeviceNative.SetupRmiaProjectorVirtual(_pjDeviceHandle, modelName, pjInfo4Rmia);

			var devInfo = new VisualDeviceInfo();
			var modInfo = new RmiaModelInfo();
			var setInfo = new RmiaPjSetting();
			// Device, model and setting info are read from the projector just created.
			// RmiaPjSetting.PjResolution later decides the video format and the pattern files in
			// SetTestPattern and StartRendering.
			_pjDeviceNative.GetPjDeviceInfo(_pjDeviceHandle, iiaPjVirDevice.IRmiaProjector, ref devInfo, ref modInfo, ref setInfo);
			iiaPjVirDevice.DeviceInfo = devInfo;
			iiaPjVirDevice.RmiaModelInfo = modInfo;
			iiaPjVirDevice.RmiaPjSetting = setInfo;

			// The image render is created, initialized and then bound to the texture sender, in
			// that order, so it draws into the caller's texture.
			IntPtr imageRender = _imageProviderNative.CreateImageRender(_imageProviderHandle);
			_imageProviderNative.ImageRender_Initialize(_imageProviderHandle, imageRender);
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, imageRender, texureSender);
			iiaPjVirDevice.ImageRender = imageRender;
			iiaPjVirDevice.TextureSender = texureSender;
			return iiaPjVirDevice;
		}

		/// <summary>
		/// プロジェクターデバイスの解放
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		public void ReleasePjDevice(IIAPjVirtual iiaVirDevice)
		{
			// A null device is ignored. Both native handles are zeroed after release, while the
			// texture sender is not released here and stays with the caller.
			if (iiaVirDevice != null)
			{
				_pjDeviceNative.ReleaseRmiaProjector(_pjDeviceHandle, iiaVirDevice.IRmiaProjector);
				iiaVirDevice.IRmiaProjector = IntPtr.Zero;

				_imageProviderNative.ReleaseImageRender(_imageProviderHandle, iiaVirDevice.ImageRender);
				iiaVirDevice.ImageRender = IntPtr.Zero;
			}
		}

		/// <summary>
		/// 電源状態の変更 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="enable"></param>
		public void SetPower(IIAPjVirtual iiaVirDevice, bool enable)
		{
			// Image files come from the PIC folder under the process's current directory, so the
			// working directory decides which files are found.
			string curPath = Environment.CurrentDirectory;
			ImageContentInfo imageContentInfo = new ImageContentInfo();
			// Each image method repeats the binding made in SetupPjDevice before drawing, so the
			// image goes to this device's texture sender.
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
			// enable false shows black.bmp and enable true shows blu.bmp.
			if (!enable) // ON
			{
				imageContentInfo.szFilePath = curPath + "\\PIC\\black.bmp";
			}
			else // OFF
			{
				imageContentInfo.szFilePath = curPath + "\\PIC\\blu.bmp";
			}
			// The source is switched to image-file mode before the file is set.
			_imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_IMAGEFILE);
			_imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
		}

		/// <summary>
		/// 　シャッター状態の変更 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="enable"></param>
		public void SetShutter(IIAPjVirtual iiaVirDevice, bool enable)
		{
			string curPath = Environment.CurrentDirectory;
			ImageContentInfo imageContentInfo = new ImageContentInfo();
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
			// This mapping is the reverse of SetPower: enable false shows blu.bmp and enable true
			// shows black.bmp.
			if (!enable) // メモリ非表示(0:ON時)
			{
				imageContentInfo.szFilePath = curPath + "\\PIC\\blu.bmp";
			}
			else // メモリ表示(1:OFF時)
			{
				imageContentInfo.szFilePath = curPath + "\\PIC\\black.bmp";
			}

			_imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_IMAGEFILE);
			_imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
		}

		/// <summary>
		/// レンズホーム動作の実施 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		public void LensHome(IIAPjVirtual iiaVirDevice)
		{
		}

		/// <summary>
		/// レンズシフト動作を行います。 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="horShift">横シフト</param>
		/// <param name="verShift">縦シフト</param>
		public void LensShift(IIAPjVirtual iiaVirDevice, int verShift, int horShift)
		{
		}

		/// <summary>
		/// レンズズーム動作を行います。 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="zoom">ズーム</param>
		public void LensZoom(IIAPjVirtual iiaVirDevice, int zoom)
		{
		}

		/// <summary>
		/// テストパターン一覧の取得
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <returns>テストパターンの名称と値</returns>
		public List<IIAPjCmdValueSet> GetTestPatternList(IIAPjVirtual iiaVirDevice)
		{
			List<IIAPjCmdValueSet> testPatternList = new List<IIAPjCmdValueSet>();
			// The native call gets room for 50 entries and reports how many it filled in
			// countSetValue. Only that many are copied, so the loop relies on the count being at
			// most 50.
			IIAPjCmdValueSet[] tagValue = new IIAPjCmdValueSet[50];
			uint countSetValue = 0;

			_pjDeviceNative.PjCmdExecute_GetTestPatternList(_pjDeviceHandle, iiaVirDevice.IRmiaProjector, 50, tagValue, ref countSetValue);
			for (int i = 0; i < countSetValue; i++)
			{
				testPatternList.Add(tagValue[i]);
			}
			return testPatternList;
		}

		/// <summary>
		/// テストパターンの設定 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="valueSet">テストパターンの名称と値</param>
		public void SetTestPattern(IIAPjVirtual iiaVirDevice, IIAPjCmdValueSet valueSet, bool isSync = false)
		{
			// The folder, suffix and aspect ratio start with defaults and are overwritten below;
			// every resolution branch, including the final else, assigns all three.
			string patternFolder = "4K";
			ImageContentInfo imageContentInfo = new ImageContentInfo();
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
			var curPath = Environment.CurrentDirectory;
			// This format is sent to StartRendering: progressive, the projector's own resolution,
			// and Frame over Scale giving 30000/1001, about 29.97 frames per second.
			VideoFormat vFormat = new VideoFormat();
			vFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;/*progressive*/
			vFormat.Resolution.Width = (int)iiaVirDevice.RmiaPjSetting.PjResolution.Width;
			vFormat.Resolution.Height = (int)iiaVirDevice.RmiaPjSetting.PjResolution.Height;
			vFormat.FrameRate.Frame = 30000;
			vFormat.FrameRate.Scale = 1001;
			string patternSuffix = null;

			// PJの機種によって「grid」の画像ファイル切り替え
			if (iiaVirDevice.RmiaPjSetting.PjResolution.Width >= 4096 && iiaVirDevice.RmiaPjSetting.PjResolution.Height >= 2160)
			{
				patternSuffix = "_4k";
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
				patternFolder = "DCI4K";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 3840 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 2400)
			{
				patternSuffix = "_4k";
				vFormat.AspectRatio.X = 8;
				vFormat.AspectRatio.Y = 5;
				patternFolder = "4K";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 3840 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 2160)
			{
				patternSuffix = "_4k";
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
				patternFolder = "4KUHD";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1920 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1200)
			{
				patternSuffix = "_1610";
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 10;
				patternFolder = "WUXGA";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1920 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1440)
			{
				patternSuffix = "_34";
				vFormat.AspectRatio.X = 3;
				vFormat.AspectRatio.Y = 4;
				patternFolder = "WUXGA";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1920 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1080)
			{
				patternSuffix = "_169";
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
				patternFolder = "WUXGA";
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1400 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1050)
			{
				patternSuffix = "_34";
				vFormat.AspectRatio.X = 4;
				vFormat.AspectRatio.Y = 3;
				patternFolder = "SXGA";
			}
			else
			{
				patternSuffix = "_169";
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
				patternFolder = "4K";
			}

			// Maps pattern names to paths relative to the current directory, and is rebuilt on
			// every call because several entries depend on the suffix and folder chosen above.
			// With 1920x1200, for example, Cross Hatch becomes \PIC\crosshatchwhite_1610.png and
			// GDTP_RED becomes \PIC\WUXGA\R_Posi.png. The Color entry is computed on every call,
			// whatever pattern is requested.
			var patternFileDict = new Dictionary<string, string>
			{
				{ "White", "\\PIC\\white.png" },
				{ "Black", "\\PIC\\black.png" },
				{ "Red", "\\PIC\\red.png" },
				{ "Green", "\\PIC\\green.png" },
				{ "Blue", "\\PIC\\blu.png" },
				{ "Cyan", "\\PIC\\cyan.png" },
				{ "Magenta", "\\PIC\\magenta.png" },
				{ "Yellow", "\\PIC\\yellow.png" },
				{ "16:9/4:3", "\\PIC\\screensspectframe" + patternSuffix + ".png" },
				{ "Cross Hatch", "\\PIC\\crosshatchwhite" + patternSuffix + ".png" },
				{ "FMP series Default", "\\PIC\\fmpseriesdefalut" + patternSuffix + ".png" },
				{ "Color", GetColorPatternFilePath(valueSet.valueName, (int)iiaVirDevice.RmiaPjSetting.PjResolution.Width, (int)iiaVirDevice.RmiaPjSetting.PjResolution.Height) }, // 解像度に合わせたPNGファイルパスを取得,
																																																										// ジオメトリ調整テストパターン
				{ "GDTP_OFF", "\\PIC\\black.png" },
				{ "GDTP_RED", "\\PIC\\" + patternFolder + "\\R_Posi.png"  },
				{ "GDTP_GREEN", "\\PIC\\" + patternFolder + "\\G_Posi.png"  },
				{ "GDTP_BLUE", "\\PIC\\" + patternFolder + "\\B_Posi.png"  },
				{ "GDTP_RED_INV", "\\PIC\\" + patternFolder + "\\R_Nega.png"  },
				{ "GDTP_GREEN_INV", "\\PIC\\" + patternFolder + "\\G_Nega.png"  },
				{ "GDTP_BLUE_INV", "\\PIC\\" + patternFolder + "\\B_Nega.png"  },
			};
			// A name not in the table is used as the file path itself, without the current
			// directory prefix, so callers can pass a full path as the value name.
			if (patternFileDict.ContainsKey(valueSet.valueName))
			{
				imageContentInfo.szFilePath = curPath + patternFileDict[valueSet.valueName];
			}
			else
			{
				imageContentInfo.szFilePath = valueSet.valueName;
			}

			// VIDEO FORMAT設定
			_imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iiaVirDevice.ImageRender, ref vFormat);

			// Rendering has already been started with the format above before the source is
			// chosen. The plain name OFF switches to the black source instead of a file, while
			// GDTP_OFF is a separate key that shows black.png as an image file.
			if (valueSet.valueName != "OFF")
			{
				_imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_IMAGEFILE);
				//表示していないデバイスのイメージ描画を優先しないように同期関数でパネルに描画
				if (isSync && iiaVirDevice.IsHide == false)
				{
					// The sync call runs only when isSync is set and the device is not hidden.
					// Otherwise, including for every hidden device, the ordinary SetImageFile is
					// used.
					_imageProviderNative.ImageRender_SetImageFileSync(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
				}
				else
				{
					//マルチ(クラスター)プロジェクション時にシーケンス番号が重複しないように同期版関数を非同期で描画
					_imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, iiaVirDevice.ImageRender, ref imageContentInfo);
				}
			}
			else
			{
				_imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
			}
			// Blocks the calling thread for 100 ms after every pattern change, whichever branch
			// ran.
			System.Threading.Thread.Sleep(100);
		}

		/// <summary>
		/// ジオメトリ調整モード一覧の取得
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <returns>ジオメトリ調整モードの名称と値</returns>
		public List<IIAPjCmdValueSet> GetGeometoryModeList(IIAPjVirtual iiaVirDevice)
		{
			List<IIAPjCmdValueSet> testPatternList = new List<IIAPjCmdValueSet>();
			IIAPjCmdValueSet[] tagValue = new IIAPjCmdValueSet[20];
			uint countSetValue = 0;

			// Asks for the geometry mode list into a 20-entry buffer.
			_pjDeviceNative.PjCmdExecute_GetGeometoryModeList(_pjDeviceHandle, iiaVirDevice.IRmiaProjector, 20, tagValue, ref countSetValue);
			// Copies only the countSetValue entries the native call filled, which relies on that
			// count not exceeding the 20-entry buffer.
			for (int i = 0; i < countSetValue; i++)
			{
				testPatternList.Add(tagValue[i]);
			}
			return testPatternList;
		}

		/// <summary>
		/// Geometry内部調整
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		public void WriteWarpDataRAM(IIAPjVirtual iiaVirDevice, IntPtr phIRenderSetting)
		{
			// The texture sender is rebound first, as in the other image methods. Then the
			// caller's render setting object is applied to this device's render; the pointer is
			// only passed on, and this method does not release it.
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
			
			_imageProviderNative.ImageRender_SetRenderSetting(_imageProviderHandle, iiaVirDevice.ImageRender, phIRenderSetting);
		}

		/// <summary>
		/// Masking内部調整
		/// </summary>
		public void WriteMaskData(IIAPjVirtual iiaVirDevice, IntPtr phIRenderSetting)
		{
			// The steps are the same as in WriteWarpDataRAM; only the content of the caller's
			// render setting object differs.
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);
			
			_imageProviderNative.ImageRender_SetRenderSetting(_imageProviderHandle, iiaVirDevice.ImageRender, phIRenderSetting);
		}

		/// <summary>
		/// Edge Blend内部調整
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="phIRenderSetting">外部エッジブレンドデータ</param>
		public void WriteEdgeBlendData(IIAPjVirtual iiaVirDevice, IntPtr phIRenderSetting)
		{
			// The steps are the same as in WriteWarpDataRAM and WriteMaskData; the setting object
			// here carries the edge blend data.
			_imageProviderNative.ImageRender_SetRenderIF(_imageProviderHandle, iiaVirDevice.ImageRender, iiaVirDevice.TextureSender);

			_imageProviderNative.ImageRender_SetRenderSetting(_imageProviderHandle, iiaVirDevice.ImageRender, phIRenderSetting);
		}

		/// <summary>
		/// エッジブレンドファイルの読み込み
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns>エッジブレンドデータ</returns>
		public IIAEdgeBlendData ReadEdgeBlendDataByFile(string filePath)
		{
			var IRmiaGeoAdjustInfo = new IIAEdgeBlendData();
			// The native geo adjust info created here is stored in the returned object and is not
			// released in this method, so it outlives the call and the caller owns it.
			IntPtr iRmiaGeoAdjustInfo = _pjDeviceNative.CreateRmiaGeoAdjustInfo(_pjDeviceHandle);
			_pjDeviceNative.RmiaGeoAdjustInfo_Initialize(_pjDeviceHandle, iRmiaGeoAdjustInfo, 0, "");

			byte[] file;
			uint length = 0;
			// The whole file is read into memory and its length is passed along with the bytes.
			// FileMode.Open throws FileNotFoundException when the path does not exist.
			using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				file = new byte[fs.Length];
				fs.Read(file, 0, (int)fs.Length);
				length = (uint)fs.Length;
			}
			RmiaGeoEdgeBlendSettingTag edgeBlendSetting;
			RmiaGeoEdgeBlendLocationTag edgeBlendLocation;
			RmiaGeoEdgeBlendBrightInsideTag edgeBlendBright;
			RmiaGeoEdgeBlendGammaDataTag edgeBlendGammaData;
			// Deserialize has to come before GetEdgeBlendInfo, which reads the four edge blend
			// structures from the object just filled. Those structures are then copied into the
			// result next to the native handle.
			_pjDeviceNative.RmiaGeoAdjustInfo_DeSerialize(_pjDeviceHandle, iRmiaGeoAdjustInfo, file, length);
			IRmiaGeoAdjustInfo.IRmiaGeoAdjustInfo = iRmiaGeoAdjustInfo;
			edgeBlendSetting = new RmiaGeoEdgeBlendSettingTag();
			edgeBlendLocation = new RmiaGeoEdgeBlendLocationTag();
			edgeBlendBright = new RmiaGeoEdgeBlendBrightInsideTag();
			edgeBlendGammaData = new RmiaGeoEdgeBlendGammaDataTag();
			_pjDeviceNative.RmiaGeoAdjustInfo_GetEdgeBlendInfo(_pjDeviceHandle, iRmiaGeoAdjustInfo, ref edgeBlendSetting, ref edgeBlendLocation, ref edgeBlendBright, ref edgeBlendGammaData);
			IRmiaGeoAdjustInfo.EBSettingTag = edgeBlendSetting;
			IRmiaGeoAdjustInfo.EBLocationTag = edgeBlendLocation;
			IRmiaGeoAdjustInfo.EBBrightInsideTag = edgeBlendBright;
			IRmiaGeoAdjustInfo.EBGammaDataTag = edgeBlendGammaData;

			return IRmiaGeoAdjustInfo;
		}

		/// <summary>
		/// OBJファイルの取り込み SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int ImportObjFile(IIAPjVirtual iiaVirDevice, string filePath)
		{
			///取り込まれたウォープデータを現在の両眼モードにも保存する
			int ret = (int)Result.PANA_IIA_OK;
			// The OBJ file goes to this device's image render with the warp mesh type.
			_imageProviderNative.ImageRender_ImportObjFile(_imageProviderHandle, iiaVirDevice.ImageRender, filePath, (int)OBJ_WARP_TYPE.OBJ_WARP_TYPE_WARPMESH);
			return ret;
		}

		/// <summary>
		/// エッジブレンドPNGファイルの取り込み SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int ImportBlendPngFile(IIAPjVirtual iiaVirDevice, string filePath)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_ImportBlendPngFile(_imageProviderHandle, iiaVirDevice.ImageRender, filePath);
			return ret;
		}

		/// <summary>
		/// マスキングPNGファイルの取り込み SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="filePath">ファイルパス</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int ImportMaskPngFile(IIAPjVirtual iiaVirDevice, string filePath)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_ImportMaskPngFile(_imageProviderHandle, iiaVirDevice.ImageRender, filePath);
			return ret;
		}

		/// <summary>
		/// ジオメトリ調整モードの設定 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="mode">ジオメトリ調整モード値</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int SetGeometryMode(IIAPjVirtual iiaVirDevice, int mode)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_SetGeometryMode(_imageProviderHandle, iiaVirDevice.ImageRender, mode);
			return ret;
		}

		/// <summary>
		/// エッジブレンドモードの設定 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="mode">エッジブレンドモード値</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int SetBlendMode(IIAPjVirtual iiaVirDevice, int mode)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_SetBlendMode(_imageProviderHandle, iiaVirDevice.ImageRender, mode);
			return ret;
		}

		/// <summary>
		/// マスキングモードの設定 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="mode">マスキングモード値</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int SetMaskingMode(IIAPjVirtual iiaVirDevice, int mode)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_SetMaskingMode(_imageProviderHandle, iiaVirDevice.ImageRender, mode);
			return ret;
		}

		/// <summary>
		/// 名称表示の設定 SendCommandを使用し、イメージプロバイダのコマンドを送信
		/// </summary>
		/// <param name="iiaPjVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <param name="mode">表示モード</param>
		/// <param name="deviceName">表示名称</param>
		/// <param name="bgColor">Alphaブレンド色</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int ShowName(IIAPjVirtual iiaVirDevice, int mode, string deviceName, int bgColor)
		{
			int ret = (int)Result.PANA_IIA_OK;
			// Mode, name and background color go to the render unchanged; unlike the image
			// methods, this one does not rebind the texture sender.
			_imageProviderNative.ImageRender_ShowName(_imageProviderHandle, iiaVirDevice.ImageRender, mode, deviceName, bgColor);
			return ret;
		}

		public void SetDispCursorCameraLink(IIAPjVirtual iiaVirDevice, IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, uint num)
		{
			// Builds the parameter as uppercase hex text: eight zero digits, the cursor count in
			// two digits, then 18 digits per cursor (on/off 2, grid 2, X 4, Y 4, and R, G, B 2
			// each). For example, num 1 with on/off 1, grid 3, X 100, Y 200 and color 255,0,0
			// gives 00000000010103006400C8FF0000.
			var data = new System.Text.StringBuilder();
			data.Append(string.Format("{0:X8}", 0));
			data.Append(string.Format("{0:X2}", num));
			// cursor must hold at least num entries. A value that needs more digits than its field
			// width widens that field and shifts every field after it.
			for(int i = 0; i < num; i++)
			{
				data.Append(string.Format("{0:X2}", cursor[i].isOnOff));
				data.Append(string.Format("{0:X2}", cursor[i].gridNo));
				data.Append(string.Format("{0:X4}", cursor[i].positionX));
				data.Append(string.Format("{0:X4}", cursor[i].positionY));
				data.Append(string.Format("{0:X2}", cursor[i].colorR));
				data.Append(string.Format("{0:X2}", cursor[i].colorG));
				data.Append(string.Format("{0:X2}", cursor[i].colorB));
			}

			SendCommand(iiaVirDevice, "CAMERA LINK - Grid display", data.ToString());
		}
		public void SetPanelOuterFrameCameraLink(IIAPjVirtual iiaVirDevice, IIAPjCmdValueSet valueSet, uint gridRgbColor)
		{
			// The parameter is valueIdx as two hex digits followed by the color as eight, so
			// valueIdx 1 with color 0x00FF0000 gives 0100FF0000.
			var data = new System.Text.StringBuilder();
			data.Append(string.Format("{0:X2}", valueSet.valueIdx));
			data.Append(string.Format("{0:X8}", gridRgbColor));

			SendCommand(iiaVirDevice, "CAMERA LINK - DISPLAY OF PANEL OUTER FRAME", data.ToString());
		}

		public int SendCommand(IIAPjVirtual iiaVirDevice, string commandName, string paramBuffer)
		{
			int ret = (int)Result.PANA_IIA_OK;
			// commandName selects the render command and paramBuffer is passed as text; the camera
			// link methods above build their hex parameters for this call.
			_imageProviderNative.ImageRender_SendCommand(_imageProviderHandle, iiaVirDevice.ImageRender, commandName, paramBuffer);
			return ret;
		}

		/// <summary>
		/// 画像レンダリング開始
		/// </summary>
		/// <param name="iiaVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int StartRendering(IIAPjVirtual iiaVirDevice)
		{
			int ret = (int)Result.PANA_IIA_OK;
			// VIDEO FORMAT設定
			VideoFormat vFormat = new VideoFormat();
			// Uses the same progressive, native-resolution, 30000/1001 format as SetTestPattern.
			vFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;/*progressive*/
			vFormat.Resolution.Width = (int)iiaVirDevice.RmiaPjSetting.PjResolution.Width;
			vFormat.Resolution.Height = (int)iiaVirDevice.RmiaPjSetting.PjResolution.Height;
			vFormat.FrameRate.Frame = 30000;
			vFormat.FrameRate.Scale = 1001;
			// PJの機種によって「タイルの表示比」の切り替え
			if (iiaVirDevice.RmiaPjSetting.PjResolution.Width > 3840 || iiaVirDevice.RmiaPjSetting.PjResolution.Height > 2160)
			{
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1920 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1200)
			{
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 10;
			}
			else if (iiaVirDevice.RmiaPjSetting.PjResolution.Width == 1920 && iiaVirDevice.RmiaPjSetting.PjResolution.Height == 1440)
			{
				vFormat.AspectRatio.X = 3;
				vFormat.AspectRatio.Y = 4;
			}
			else
			{
				vFormat.AspectRatio.X = 16;
				vFormat.AspectRatio.Y = 9;
			}

			// The black source is selected before rendering starts, so a newly started device
			// shows black until an image is set.
			_imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, iiaVirDevice.ImageRender, (uint)ImageSigSrcmode.IIA_ISS_BLACKFILE);
			_imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, iiaVirDevice.ImageRender, ref vFormat);

			return ret;
		}

		/// <summary>
		/// 画像レンダリング停止
		/// </summary>
		/// <param name="iiaVirDevice">プロジェクター用バーチャルデバイス</param>
		/// <returns>処理成功で0 失敗でそれ以外</returns>
		public int StopRendering(IIAPjVirtual iiaVirDevice)
		{
			int ret = (int)Result.PANA_IIA_OK;
			_imageProviderNative.ImageRender_StopRendering(_imageProviderHandle, iiaVirDevice.ImageRender);
			return ret;
		}

		#endregion

		/// <summary>
		/// Looks up a Color pattern by a width_height key. For example, 1920x1200 gives
		/// \PIC\WUXGA\Color_WUXGA.png, while 1920x1080 has no entry and falls back to
		/// \PIC\grid.png. The returned path is relative, and SetTestPattern adds the current
		/// directory in front of it.
		/// </summary>
		private string GetColorPatternFilePath(string testPattern, int width, int height)
		{
			string colorPatternFilePath = "\\PIC\\grid.png";
			var colorPatternFileDict = new Dictionary<string, string>
			{
				{ "3840_2400", "\\PIC\\4K\\Color_4K.png" },
				{ "3840_2160", "\\PIC\\4KUHD\\Color_4KUHD.png" },
				{ "4096_2160", "\\PIC\\DCI4K\\Color_DCI4K.png" },
				{ "1400_1050", "\\PIC\\SXGA\\Color_SXGA+.png" },
				{ "1920_1200", "\\PIC\\WUXGA\\Color_WUXGA.png" }
			};

			string key = string.Format("{0}_{1}", width, height);
			if (colorPatternFileDict.ContainsKey(key))
			{
				colorPatternFilePath = colorPatternFileDict[key];
			}
			return colorPatternFilePath;
		}

		public int IsSupportCommand(IIAPjVirtual iiaVirDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, ref bool suppport)
		{
			// Returns the native result code unchanged, while the support answer comes back
			// through suppport, so callers need to check both.
			return _pjDeviceNative.PjCmdExecute_IsSupportCommand(_pjDeviceHandle, iiaVirDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, ref suppport);
		}
	}
}
