/*
 * Pushes the geometry correction held in a geometry project file to one projector, for three
 * screens in turn. A native grid-calculation handle is opened and configured once from the
 * device's warp settings and the file's grid counts. Each screen then gets save index 0, 1 or 2,
 * its scaled warp grid, and either four-corner or keystone values, followed by a synchronous send
 * with object id 1, 2 or 3. After each send the controller receives that screen's grid counts and
 * stored time as GEOMETRY commands, and the local projector model gets its square-grid flag. The
 * control mode is sent once at the end, and then the handle is released.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Generic;
using IIAController.Controller;

namespace LorviZa.ViewModels {
    #region IIAMainWindowViewModel Members

    /// <summary>
    /// IIAMainWindowViewModelクラス
    /// </summary>
    public partial class IIAMainWindowViewModel : BasePageViewModel {

        /// <summary>
        /// Geometryファイルに記載ある情報をプロジェクタに送信します。
        /// </summary>
        /// <param name="deviceId">対象となるプロジェクタのデバイスID</param>
        /// <param name="geoPrjFile">Geometryファイルモデル</param>
        private int SendGeometryToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            // The result starts at 0 and nothing below assigns it again, so the caller receives 0
            // both when the data was sent and when the controller or device was missing.
            int ret = 0;

            // GridCalc動的ライブラリを使う準備をする
            IIAGridCalcNative gridCalcNatieLib = new IIAGridCalcNative();
            // Every GridManager call below takes this handle as its first argument. It is opened
            // before the controller checks, so FinishLibrary at the end runs even when nothing is
            // sent to the projector.
            IntPtr hLibrary = gridCalcNatieLib.InitProjectorDeviceLibrary();

            // 台形補正の必要情報を登録
            ProjectorObject obj = MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
            // Both lookups use the same deviceId, and the as casts turn an entry of another type
            // into null. A null obj only skips the square-grid flag updates, while a null
            // controller skips all sending.
            ProjectorController controller = ProjectManager.GetInstance().GetController(deviceId) as ProjectorController;
            // Without a controller, or (next check) without its device object, the method goes
            // straight to releasing the library and returns 0, so no command reaches the
            // projector.
            if (controller != null)
            {
                if (controller.iiaPjDevice != null)
                {
                    // Geometryデータを保存した時の計算結果をプロジェクターに送信しない様に修正
                    #region 計算に必要な設定値を取得します

                    // ワープ用仮央視サイズの値を取得
                    RmiaUnitSize warpWorkSize = new RmiaUnitSize();
                    // ワープ用仮想中央サイズに機種の最大サイズを設定する
                    warpWorkSize.HorSize = controller.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
                    // warpWorkSize is the device's warp view size. It is the multiplier when warp
                    // points are rescaled below and the divisor for the four-corner offsets, so
                    // both components need to be non-zero for meaningful corner values.
                    warpWorkSize.VerSize = controller.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;

                    // ワープ配列の格子分割数の値を取得
                    RmiaUnitSize warpStepSize = new RmiaUnitSize();
                    // 注)計算ロジック側でG形状の配列サイズ = 1分割数分 + 1 = 1分割数+1となるように修正が入る。
                    warpStepSize.HorSize = (controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.HorSize + controller.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize - 1) / controller.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize;
                    // Each count is WarpInnerSize divided by GridStepSize, rounded up for
                    // whole-number sizes. For example, inner 1930 with step 64 gives (1930 + 63) /
                    // 64 = 31, while 1920 gives exactly 30. GridStepSize must be non-zero. These
                    // counts also fix the grid array size and both loop bounds below.
                    warpStepSize.VerSize = (controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize + controller.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize - 1) / controller.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize;

                    // グリッド数設定値の（分割数）を設定します
                    RmiaUnitSize gridPixCount = new RmiaUnitSize();
                    // 格子数は1格子の数＝横グリッド数 -1
                    gridPixCount.HorSize = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_X - 1;
                    // Grid counts in the file are point counts, so one is subtracted to get cell
                    // counts: a GUIGridCount_X of 17 becomes 16. A count of 0 in the file yields
                    // -1 here.
                    gridPixCount.VerSize = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_Y - 1;

                    // グリッドの間隔設定値を計算します
                    RmiaUnitSize gridStepSize = new RmiaUnitSize();
                    // gridStepSize receives the same GUIGridCount-minus-1 values as gridPixCount,
                    // and the two are passed to GridManager_SetParam as separate arguments.
                    gridStepSize.HorSize = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_X - 1;
                    gridStepSize.VerSize = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_Y - 1;

                    // 内部グリッドサイズを取得
                    RmiaUnitSize innerSize = new RmiaUnitSize();
                    // innerSize is the device's effective picture size. It divides every warp
                    // coordinate in the conversion loops, so a zero component would make that
                    // conversion divide by zero.
                    innerSize.HorSize = controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.HorSize;
                    innerSize.VerSize = controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize;

                    // Warpの移動範囲を取得
                    double warpMovRange = controller.iiaPjDevice.RmiaPjSetting.WarpMovableRange.HorSize;

                    #endregion

                    #region グリッドを初期化します

                    // 格子数設定
                    // 画サイズ(RmiaUnitInt)導出。
                    gridCalcNatieLib.GridManager_SetParam(
                        hLibrary,
                        ref warpWorkSize,                   // ワープ用仮想サイズ
                        ref innerSize,                      // 有効画サイズ
                        ref warpStepSize,                   // ワープ形状分割数
                        ref gridStepSize,                   // 1格子の分割数
                        ref gridPixCount,                   // グリッドの分割数
                        warpMovRange,                       // ワープ補正の移動幅
                        warpMovRange,                       // グリッドガイド補正の移動幅
                        true                                // キーストーン、4for3等の設定値をグリッドに焼き付ける(true：格子線が歪んだ状態、false：格子線が初期状態)
                    );

                    // エリアエリア調整有効
                    gridCalcNatieLib.GridManager_SetGeoAdjEnable(
                        hLibrary,
                        true
                    );

                    // 保存先プロジェクタ番号
                    gridCalcNatieLib.GridManager_SetGeoAdjProjectorSaveIn(
                        hLibrary,
                        0         // プロジェクタ番号には画面番号を使用（0start）
                    );

                    // 幾何学補正モード設定
                    gridCalcNatieLib.GridManager_SetGeoAdjMode(
                        hLibrary,
                        true
                    );

                    // There is one grid point per line intersection, that is (cells + 1) in each
                    // direction, so 31 by 17 cells gives 32 * 18 = 576 points. The array length
                    // and the count passed to SetGeometryGridData both come from this value, and
                    // the loops below fill exactly that many entries.
                    uint POINT_COUNT = (uint)((warpStepSize.HorSize + 1) * (warpStepSize.VerSize + 1));

                    // グリッド配列の初期化
                    RmiaPosition2D[] gridData;

                    // グリッドは分割数(格子数+1)を格納できる配列
                    gridData = new RmiaPosition2D[POINT_COUNT];

                    // グリッドの初期化ここまで
                    #endregion

                    #region G形状ファイル保存時にプロジェクタに送信するワープデータを変更
                    int counter = 0;

                    // ワープ側の分割数にもとづき値を生成
                    for (int i = 0; i < (warpStepSize.VerSize + 1); i++)
                        {
                            // 横の格子線の分だけ繰り返します
                            for (int j = 0; j < (warpStepSize.HorSize + 1); j++)
                            {
                                // グリッド保存の変換式(必ず実機で確認が必要)
                                gridData[counter].X = (geoPrjFile.OTHER_SCREEN_10.WarpData[i, j].X * warpWorkSize.HorSize / innerSize.HorSize);
                                // Both coordinates of each warp point are rescaled from the
                                // effective picture size to the warp view size: X 960 with view
                                // width 2048 and inner width 1920 gives 960 * 2048 / 1920 = 1024.
                                // WarpData is indexed [row, column] and must have at least VerSize
                                // + 1 rows and HorSize + 1 columns, or the read throws.
                                gridData[counter].Y = (geoPrjFile.OTHER_SCREEN_10.WarpData[i, j].Y * warpWorkSize.VerSize / innerSize.VerSize);
                                // counter advances row by row, so point (row i, column j) lands at
                                // index i * (HorSize + 1) + j. With 32 columns, row 1 column 0 is
                                // index 32.
                                counter++;
                            }
                        }

                        // Hands the whole screen-1 grid to the library. The first argument is 0
                        // here and also in the calls for screens 2 and 3, which differ only in the
                        // preceding SetGeoAdjProjectorSaveIn value and the array contents.
                        gridCalcNatieLib.GridManager_SetGeometryGridData(
                            hLibrary,
                            0,
                            gridData,
                            POINT_COUNT
                        );

                        #endregion

                        #region これまで設定されていない画面1用の値を設定する処理

                        // 4隅補正の時
                        if (geoPrjFile.GEOMETRY_SETTING1.Screen != 2)
                        {
                            // キーストーン無効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                false
                            );

                            // ルール設定に依るPinCushion補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.Screen != 33;

                            // RmiaPosition2Dの座標値を生成します。第２引数にはマイナス値を設定して、上下反転させます。
                            RmiaPosition2D topLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LeftUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LeftUpY / warpWorkSize.VerSize));
                            // Corner offsets are normalised by the warp view size onto a unit
                            // square whose corners are (0,0), (1,0), (0,1) and (1,1) when every
                            // offset is 0. Right corners add 1 to X, lower corners add 1 to Y, and
                            // every Y offset is negated. With a view width of 2048, a RightUpX of
                            // 512 puts the top-right X at 1.25.
                            RmiaPosition2D topRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.RightUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.RightUpY / warpWorkSize.VerSize));
                            // These four-corner values come from GEOMETRY_4CORNER_SCREEN_10
                            // whenever GEOMETRY_SETTING1.Screen is anything but 2, and ruleVal
                            // here is true unless that block's Screen equals 33. When the setting
                            // is 2, the keystone branch runs instead: Pitching, Angle and Th are
                            // divided by 10.0, Rolling by 100.0, the shifts are passed unscaled,
                            // and ruleVal is true unless Screen equals 98.
                            RmiaPosition2D bottomLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LeftLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LeftLowY) / warpWorkSize.VerSize));
                            // As a Y example, LeftLowY 256 with a view height of 1024 gives 1 +
                            // (-256 / 1024) = 0.75, so a positive file offset lowers the
                            // coordinate value. The points are passed to SetPinCushion in the
                            // order top-left, top-right, bottom-right, bottom-left, which is not
                            // the order they are built in.
                            RmiaPosition2D bottomRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.RightLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.RightLowY) / warpWorkSize.VerSize));
                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_SetPinCushion(hLibrary, ref topLeftPoint, ref topRightPoint, ref bottomRightPoint, ref bottomLeftPoint, geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.PincushionLeft / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.PincushionUpper / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.PincushionRight / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.PincushionLower / 100.0, ruleVal);

                            // Geoファイルの16ビット値はプロジェクタの幾何補正値に換算して設定
                            // スケールが足りないので×127/90で線形リニア値にしたあと90で乗算
                            double convertedY = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LinearityY / 127 * 90;
                            // Both linearity values are scaled by 90 / 127, so 127 maps to 90.0
                            // and 64 to about 45.35, and the cast to double keeps the division
                            // from truncating. The pincushion amounts above and the rotation below
                            // are divided by 100.0, so 25 in the file becomes 0.25.
                            double convertedX = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.LinearityX / 127 * 90;
                            // SetLinearity takes the Y value before the X value, matching the
                            // order computed above.
                            gridCalcNatieLib.GridManager_SetLinearity(
                                hLibrary,
                                convertedY,
                                convertedX
                            );

                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_Set4CornerRotation(
                                hLibrary,
                                geoPrjFile.GEOMETRY_4CORNER_SCREEN_10.Rolling / 100.0,
                                ruleVal
                            );
                        }
                        else
                        {
                            // キーストーン有効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                true
                            );

                            // ルール設定に依るキーストーン補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.Screen != 98;

                            // キーストーン補正値を設定
                            gridCalcNatieLib.GridManager_SetKeyStone(
                                hLibrary,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.Pitching / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.Angle / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.Rolling / 100.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.Th / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.H_shift,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_10.V_shift,
                                0.0,
                                ruleVal
                            );
                        }

                        // Geometry値をプロジェクタに送信する
                        gridCalcNatieLib.GridManager_SendGeoObjDataSync(
                            hLibrary,
                            controller.iiaPjDevice.IRmiaProjector,
                            1 // 第３引数のobj_idは「ファイル番号 + 1」を入れ込んでください（何れにしても、先の検索結果を反映させる処理を別途設けていただく必要があります）
                        );

                        // グリッド数をプロジェクタに送信、Set(x, y)
                        List<IIAPjCmdValueSetOther> gridCount1SendValues = new List<IIAPjCmdValueSetOther>();
                        // After the synchronous send with object id 1, the raw GUIGridCount values
                        // go to the projector through the controller. These are not the minus-one
                        // cell counts used for SetParam. They form a two-entry payload, X first
                        // and then Y, each tagged Type 1.
                        var guiGridCountX = new IIAPjCmdValueSetOther();
                        guiGridCountX.Type = 1;
                        guiGridCountX.Value = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_X;
                        // The list order is the order of values in the command, so the X entry
                        // must be added before the Y entry.
                        gridCount1SendValues.Add(guiGridCountX);
                        var guiGridCountY = new IIAPjCmdValueSetOther();
                        guiGridCountY.Type = 1;
                        guiGridCountY.Value = geoPrjFile.GEOMETRY_SETTING1.GUIGridCount_Y;
                        gridCount1SendValues.Add(guiGridCountY);
                        // The command name ends in PC1 for screen 1, and screens 2 and 3 send the
                        // same structure under PC2 and PC3.
                        controller.SetCustomCommandOther("GEOMETRY", "GRID NUMBER PC1", gridCount1SendValues.ToArray());

                        // obj内の制御モードを取得し、グリッドにモードを適用させます
                        if (obj != null)
                        {
                            // Screen 1 maps to WarpHistoryList[0]. AdjustInfo must be set, the
                            // list needs at least one entry (three by the screen-3 step), and the
                            // first adjust data must be a WarpAdjustData or the cast throws.
                            // IsGridSquare becomes true for any non-zero UserSquareGrid. This only
                            // changes the local model, and nothing here is sent.
                            if (obj.AdjustInfo.WarpHistoryList[0] != null && obj.AdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                            {
                                ((WarpAdjustData)obj.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).IsGridSquare = (geoPrjFile.GEOMETRY_SETTING1.UserSquareGrid != 0);
                            }
                        }

                        // 取得日時をプロジェクタに送信、Set(年月日時分秒)
                        // UINIX タイムを DateTime クラスに変換する
                        DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(geoPrjFile.GEOMETRY_SETTING1.StoredDateTime);
                        // local dateをUTC dateに変換します
                        DateTime utcDateTime = dateTimeOffset.UtcDateTime;
                        // FromUnixTimeSeconds reads StoredDateTime as seconds since the Unix epoch
                        // and throws ArgumentOutOfRangeException outside the DateTimeOffset range.
                        // The result has offset zero, so UtcDateTime carries the same clock
                        // values: 3661 seconds gives hour 1, minute 1, second 1 on the epoch day.
                        List<IIAPjCmdValueSetOther> timeData = new List<IIAPjCmdValueSetOther>();
                        var yearCmd = new IIAPjCmdValueSetOther();
                        yearCmd.Type = 1;
                        // Year is sent as the full calendar year taken from DateTime.Year, not as
                        // an offset.
                        yearCmd.Value = utcDateTime.Year;
                        timeData.Add(yearCmd);
                        var monthCmd = new IIAPjCmdValueSetOther();
                        monthCmd.Type = 1;
                        monthCmd.Value = utcDateTime.Month;
                        timeData.Add(monthCmd);
                        var dayCmd = new IIAPjCmdValueSetOther();
                        dayCmd.Type = 1;
                        dayCmd.Value = utcDateTime.Day;
                        timeData.Add(dayCmd);
                        var hourCmd = new IIAPjCmdValueSetOther();
                        hourCmd.Type = 1;
                        hourCmd.Value = utcDateTime.Hour;
                        timeData.Add(hourCmd);
                        var minuteCmd = new IIAPjCmdValueSetOther();
                        minuteCmd.Type = 1;
                        minuteCmd.Value = utcDateTime.Minute;
                        timeData.Add(minuteCmd);
                        var secondCmd = new IIAPjCmdValueSetOther();
                        secondCmd.Type = 1;
                        secondCmd.Value = utcDateTime.Second;
                        timeData.Add(secondCmd);
                        // Six values are sent in the order year, month, day, hour, minute, second,
                        // each tagged Type 1, under STORE TIME PC1 and after the grid-count
                        // command.
                        controller.SetCustomCommandOther("GEOMETRY", "STORE TIME PC1", timeData.ToArray());

                        #endregion

                        #region 画面２用のグリッドの値を設定する処理

                        // 取得画面番号を設定
                        gridCalcNatieLib.GridManager_SetGeoAdjProjectorSaveIn(
                            hLibrary,
                            1
                        );

                        // 幾何学補正データ取得モード設定
                        gridCalcNatieLib.GridManager_SetGeoAdjMode(
                            hLibrary,
                            true
                        );

                        // For this screen only the save index and mode are set again, and the
                        // SetParam and SetGeoAdjEnable calls made before screen 1 are not
                        // repeated. The count is recomputed from the unchanged warpStepSize, so it
                        // equals screen 1's count.
                        POINT_COUNT = (uint)(warpStepSize.HorSize + 1) * (uint)(warpStepSize.VerSize + 1);

                        // グリッド配列の初期化
                        // グリッドは分割数(格子数+1)を格納できる配列
                        gridData = new RmiaPosition2D[POINT_COUNT];

                    #region G形状ファイル保存時にプロジェクタに送信するワープデータを変更
                    // counter must be reset here because it still holds the previous screen's
                    // total. Without the reset, the first write would index past the new array.
                    counter = 0;

                        // ワープ側の分割数にもとづき値を生成
                        for (int i = 0; i < (warpStepSize.VerSize + 1); i++)
                        {
                            // 横の格子線の分だけ繰り返します
                            for (int j = 0; j < (warpStepSize.HorSize + 1); j++)
                            {
                                // グリッド保存の変換式(必ず実機で確認が必要)
                                gridData[counter].X = (geoPrjFile.OTHER_SCREEN_20.WarpData[i, j].X * warpWorkSize.HorSize / innerSize.HorSize);
                                // Same rescaling as screen 1, but the source is
                                // OTHER_SCREEN_20.WarpData, which needs the same minimum rows and
                                // columns.
                                gridData[counter].Y = (geoPrjFile.OTHER_SCREEN_20.WarpData[i, j].Y * warpWorkSize.VerSize / innerSize.VerSize);
                                counter++;
                            }
                        }

                        // Sends the screen-2 grid with the same first argument 0 that screen 1
                        // used.
                        gridCalcNatieLib.GridManager_SetGeometryGridData(
                            hLibrary,
                            0,
                            gridData,
                            POINT_COUNT
                        );

                        #endregion

                        // 4隅補正の時
                        if (geoPrjFile.GEOMETRY_SETTING2.Screen != 2)
                        {
                            // キーストーン無効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                false
                            );

                            // ルール設定に依るPinCushion補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.Screen != 33;

                            // RmiaPosition2Dの座標値を生成します。第２引数にはマイナス値を設定して、上下反転させます。
                            RmiaPosition2D topLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LeftUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LeftUpY / warpWorkSize.VerSize));
                            // Screen 2 chooses its branch from GEOMETRY_SETTING2.Screen and takes
                            // its values from GEOMETRY_4CORNER_SCREEN_20, with the same
                            // normalisation, negated Y offsets and ruleVal test (not 33) as screen
                            // 1.
                            RmiaPosition2D topRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.RightUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.RightUpY / warpWorkSize.VerSize));
                            RmiaPosition2D bottomLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LeftLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LeftLowY) / warpWorkSize.VerSize));
                            RmiaPosition2D bottomRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.RightLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.RightLowY) / warpWorkSize.VerSize));
                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_SetPinCushion(hLibrary, ref topLeftPoint, ref topRightPoint, ref bottomRightPoint, ref bottomLeftPoint, geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.PincushionLeft / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.PincushionUpper / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.PincushionRight / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.PincushionLower / 100.0, ruleVal);

                            // Geoファイルの16ビット値はプロジェクタの幾何補正値に換算して設定
                            // スケールが足りないので×127/90で線形リニア値にしたあと90で乗算
                            double convertedY = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LinearityY / 127 * 90;
                            // Same 90 / 127 linearity scaling as screen 1, so 127 again maps to
                            // 90.0.
                            double convertedX = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.LinearityX / 127 * 90;
                            gridCalcNatieLib.GridManager_SetLinearity(
                                hLibrary,
                                convertedY,
                                convertedX
                            );

                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_Set4CornerRotation(
                                hLibrary,
                                geoPrjFile.GEOMETRY_4CORNER_SCREEN_20.Rolling / 100.0,
                                ruleVal
                            );
                        }
                        else
                        {
                            // キーストーン有効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                true
                            );

                            // ルール設定に依るキーストーン補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.Screen != 98;

                            // キーストーン補正値を設定
                            gridCalcNatieLib.GridManager_SetKeyStone(
                                hLibrary,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.Pitching / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.Angle / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.Rolling / 100.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.Th / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.H_shift,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_20.V_shift,
                                0.0,
                                ruleVal
                            );
                        }

                        // Geometry値をプロジェクタに送信する
                        gridCalcNatieLib.GridManager_SendGeoObjDataSync(
                            hLibrary,
                            controller.iiaPjDevice.IRmiaProjector,
                            2 // 第３引数のobj_idは「ファイル番号 + 1」を入れ込んでください（何れにしても、先の検索結果を反映させる処理を別途設けていただく必要があります）
                        );

                        // グリッド数をプロジェクタに送信、Set(x, y)
                        List<IIAPjCmdValueSetOther> gridCount2SendValues = new List<IIAPjCmdValueSetOther>();
                        // The X and Y entry variables from screen 1 are reassigned to new
                        // instances, so the entries already sent for PC1 are left as they were.
                        // The values now come from GEOMETRY_SETTING2.
                        guiGridCountX = new IIAPjCmdValueSetOther();
                        guiGridCountX.Type = 1;
                        guiGridCountX.Value = geoPrjFile.GEOMETRY_SETTING2.GUIGridCount_X;
                        gridCount2SendValues.Add(guiGridCountX);
                        guiGridCountY = new IIAPjCmdValueSetOther();
                        guiGridCountY.Type = 1;
                        guiGridCountY.Value = geoPrjFile.GEOMETRY_SETTING2.GUIGridCount_Y;
                        gridCount2SendValues.Add(guiGridCountY);
                        // Grid counts for screen 2 go out under PC2, after the synchronous send
                        // with object id 2.
                        controller.SetCustomCommandOther("GEOMETRY", "GRID NUMBER PC2", gridCount2SendValues.ToArray());

                        // obj内の制御モードを取得し、グリッドにモードを適用させます
                        if (obj != null)
                        {
                            // Screen 2 maps to WarpHistoryList[1], so when obj is not null the
                            // list needs at least two entries here.
                            if (obj.AdjustInfo.WarpHistoryList[1] != null && obj.AdjustInfo.WarpHistoryList[1].AdjustDataList.Count > 0)
                            {
                                ((WarpAdjustData)obj.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).IsGridSquare = (geoPrjFile.GEOMETRY_SETTING2.UserSquareGrid != 0);
                            }
                        }

                        // 取得日時をプロジェクタに送信、Set(年月日時分秒)
                        // UINIX タイムを DateTime クラスに変換する
                        dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(geoPrjFile.GEOMETRY_SETTING2.StoredDateTime);
                        // local dateをUTC dateに変換します
                        utcDateTime = dateTimeOffset.UtcDateTime;
                        // The same six-value time payload is built from
                        // GEOMETRY_SETTING2.StoredDateTime into fresh objects and a fresh list.
                        timeData = new List<IIAPjCmdValueSetOther>();
                        yearCmd = new IIAPjCmdValueSetOther();
                        yearCmd.Type = 1;
                        yearCmd.Value = utcDateTime.Year;
                        timeData.Add(yearCmd);
                        monthCmd = new IIAPjCmdValueSetOther();
                        monthCmd.Type = 1;
                        monthCmd.Value = utcDateTime.Month;
                        timeData.Add(monthCmd);
                        dayCmd = new IIAPjCmdValueSetOther();
                        dayCmd.Type = 1;
                        dayCmd.Value = utcDateTime.Day;
                        timeData.Add(dayCmd);
                        hourCmd = new IIAPjCmdValueSetOther();
                        hourCmd.Type = 1;
                        hourCmd.Value = utcDateTime.Hour;
                        timeData.Add(hourCmd);
                        minuteCmd = new IIAPjCmdValueSetOther();
                        minuteCmd.Type = 1;
                        minuteCmd.Value = utcDateTime.Minute;
                        timeData.Add(minuteCmd);
                        secondCmd = new IIAPjCmdValueSetOther();
                        secondCmd.Type = 1;
                        secondCmd.Value = utcDateTime.Second;
                        timeData.Add(secondCmd);
                        // Sent under STORE TIME PC2. Screen 3 then repeats the whole sequence with
                        // save index 2 and object id 3.
                        controller.SetCustomCommandOther("GEOMETRY", "STORE TIME PC2", timeData.ToArray());

                        #endregion

                        #region 画面３用のグリッドの値を設定する処理

                        // 取得画面番号を設定
                        gridCalcNatieLib.GridManager_SetGeoAdjProjectorSaveIn(
                            hLibrary,
                            2
                        );

                        // 幾何学補正データ取得モード設定
                        gridCalcNatieLib.GridManager_SetGeoAdjMode(
                            hLibrary,
                            true
                        );

                        // The count is unchanged again. SetGeoAdjProjectorSaveIn(2) and the mode
                        // call above are the only library settings made for this screen before its
                        // grid.
                        POINT_COUNT = (uint)(warpStepSize.HorSize + 1) * (uint)(warpStepSize.VerSize + 1);

                        // グリッド配列の初期化
                        // グリッドは分割数(格子数+1)を格納できる配列
                        gridData = new RmiaPosition2D[POINT_COUNT];

                    #region G形状ファイル保存時にプロジェクタに送信するワープデータを変更
                    // Reset for the same reason as for screen 2, since the index would otherwise
                    // start at the previous total.
                    counter = 0;

                        // ワープ側の分割数にもとづき値を生成
                        for (int i = 0; i < (warpStepSize.VerSize + 1); i++)
                        {
                            // 横の格子線の分だけ繰り返します
                            for (int j = 0; j < (warpStepSize.HorSize + 1); j++)
                            {
                                // グリッド保存の変換式(必ず実機で確認が必要)
                                gridData[counter].X = (geoPrjFile.OTHER_SCREEN_30.WarpData[i, j].X * warpWorkSize.HorSize / innerSize.HorSize);
                                // Screen 3 reads OTHER_SCREEN_30.WarpData, with the same scale
                                // factors and index minimums.
                                gridData[counter].Y = (geoPrjFile.OTHER_SCREEN_30.WarpData[i, j].Y * warpWorkSize.VerSize / innerSize.VerSize);
                                counter++;
                            }
                        }

                        // Sends the screen-3 grid with first argument 0, as for the other two
                        // screens.
                        gridCalcNatieLib.GridManager_SetGeometryGridData(
                            hLibrary,
                            0,
                            gridData,
                            POINT_COUNT
                        );

                        #endregion

                        // 4隅補正の時
                        if (geoPrjFile.GEOMETRY_SETTING3.Screen != 2)
                        {
                            // キーストーン無効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                false
                            );

                            // ルール設定に依るPinCushion補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.Screen != 33;

                            // RmiaPosition2Dの座標値を生成します。第２引数にはマイナス値を設定して、上下反転させます。
                            RmiaPosition2D topLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LeftUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LeftUpY / warpWorkSize.VerSize));
                            // Screen 3 selects its branch from GEOMETRY_SETTING3.Screen and reads
                            // corners from GEOMETRY_4CORNER_SCREEN_30, using the same formulas as
                            // the first two screens.
                            RmiaPosition2D topRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.RightUpX / warpWorkSize.HorSize), ((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.RightUpY / warpWorkSize.VerSize));
                            RmiaPosition2D bottomLeftPoint = new RmiaPosition2D(((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LeftLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LeftLowY) / warpWorkSize.VerSize));
                            RmiaPosition2D bottomRightPoint = new RmiaPosition2D(1 + ((double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.RightLowX / warpWorkSize.HorSize), 1 + (((-1) * (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.RightLowY) / warpWorkSize.VerSize));
                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_SetPinCushion(hLibrary, ref topLeftPoint, ref topRightPoint, ref bottomRightPoint, ref bottomLeftPoint, geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.PincushionLeft / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.PincushionUpper / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.PincushionRight / 100.0, geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.PincushionLower / 100.0, ruleVal);

                            // Geoファイルの16ビット値はプロジェクタの幾何補正値に換算して設定
                            // スケールが足りないので×127/90で線形リニア値にしたあと90で乗算
                            double convertedY = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LinearityY / 127 * 90;
                            // Same 90 / 127 linearity scaling, with Y passed before X.
                            double convertedX = (double)geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.LinearityX / 127 * 90;
                            gridCalcNatieLib.GridManager_SetLinearity(
                                hLibrary,
                                convertedY,
                                convertedX
                            );

                            // 4隅補正値を設定
                            gridCalcNatieLib.GridManager_Set4CornerRotation(
                                hLibrary,
                                geoPrjFile.GEOMETRY_4CORNER_SCREEN_30.Rolling / 100.0,
                                ruleVal
                            );
                        }
                        else
                        {
                            // キーストーン有効
                            gridCalcNatieLib.GridManager_SetKeyStoneMode(
                                hLibrary,
                                true
                            );

                            // ルール設定に依るキーストーン補正値の符号を定義します（ソフト毎に定義が異なり、且つプロジェクタ保存値とも定義が違うため）
                            // 前提：プロジェクタ保存値はルール１の値が反映される
                            // ファイルがルール１の場合はfalse、ルール２の場合はtrue
                            bool ruleVal = geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.Screen != 98;

                            // キーストーン補正値を設定
                            gridCalcNatieLib.GridManager_SetKeyStone(
                                hLibrary,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.Pitching / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.Angle / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.Rolling / 100.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.Th / 10.0,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.H_shift,
                                geoPrjFile.GEOMETRY_KEYSTONE_SCREEN_30.V_shift,
                                0.0,
                                ruleVal
                            );
                        }

                        // Geometry値をプロジェクタに送信する
                        gridCalcNatieLib.GridManager_SendGeoObjDataSync(
                            hLibrary,
                            controller.iiaPjDevice.IRmiaProjector,
                            3 // 第３引数のobj_idは「ファイル番号 + 1」を入れ込んでください（何れにしても、先の検索結果を反映させる処理を別途設けていただく必要があります）
                        );

                        // グリッド数をプロジェクタに送信、Set(x, y)
                        List<IIAPjCmdValueSetOther> gridCount3SendValues = new List<IIAPjCmdValueSetOther>();
                        // Screen-3 grid counts come from GEOMETRY_SETTING3, again as fresh entries
                        // in a new list.
                        guiGridCountX = new IIAPjCmdValueSetOther();
                        guiGridCountX.Type = 1;
                        guiGridCountX.Value = geoPrjFile.GEOMETRY_SETTING3.GUIGridCount_X;
                        gridCount3SendValues.Add(guiGridCountX);
                        guiGridCountY = new IIAPjCmdValueSetOther();
                        guiGridCountY.Type = 1;
                        guiGridCountY.Value = geoPrjFile.GEOMETRY_SETTING3.GUIGridCount_Y;
                        gridCount3SendValues.Add(guiGridCountY);
                        // Sent under PC3, after the synchronous send with object id 3.
                        controller.SetCustomCommandOther("GEOMETRY", "GRID NUMBER PC3", gridCount3SendValues.ToArray());

                        // obj内の制御モードを取得し、グリッドにモードを適用させます
                        if (obj != null)
                        {
                            // Screen 3 maps to WarpHistoryList[2], so whenever obj is not null the
                            // list needs at least three entries or this access throws.
                            if (obj.AdjustInfo.WarpHistoryList[2] != null && obj.AdjustInfo.WarpHistoryList[2].AdjustDataList.Count > 0)
                            {
                                ((WarpAdjustData)obj.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).IsGridSquare = (geoPrjFile.GEOMETRY_SETTING3.UserSquareGrid != 0);
                            }
                        }

                        // 取得日時をプロジェクタに送信、Set(年月日時分秒)
                        // UINIX タイムを DateTime クラスに変換する
                        dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(geoPrjFile.GEOMETRY_SETTING3.StoredDateTime);
                        // local dateをUTC dateに変換します
                        utcDateTime = dateTimeOffset.UtcDateTime;
                        // The time payload for screen 3 is built from
                        // GEOMETRY_SETTING3.StoredDateTime, in the same order and with the same
                        // Type as before.
                        timeData = new List<IIAPjCmdValueSetOther>();
                        yearCmd = new IIAPjCmdValueSetOther();
                        yearCmd.Type = 1;
                        yearCmd.Value = utcDateTime.Year;
                        timeData.Add(yearCmd);
                        monthCmd = new IIAPjCmdValueSetOther();
                        monthCmd.Type = 1;
                        monthCmd.Value = utcDateTime.Month;
                        timeData.Add(monthCmd);
                        dayCmd = new IIAPjCmdValueSetOther();
                        dayCmd.Type = 1;
                        dayCmd.Value = utcDateTime.Day;
                        timeData.Add(dayCmd);
                        hourCmd = new IIAPjCmdValueSetOther();
                        hourCmd.Type = 1;
                        hourCmd.Value = utcDateTime.Hour;
                        timeData.Add(hourCmd);
                        minuteCmd = new IIAPjCmdValueSetOther();
                        minuteCmd.Type = 1;
                        minuteCmd.Value = utcDateTime.Minute;
                        timeData.Add(minuteCmd);
                        secondCmd = new IIAPjCmdValueSetOther();
                        secondCmd.Type = 1;
                        secondCmd.Value = utcDateTime.Second;
                        timeData.Add(secondCmd);
                        // After STORE TIME PC3, the control mode is sent once, taken from
                        // GEOMETRY_SETTING rather than any per-screen setting. It is the last
                        // command sent before the library is released.
                        controller.SetCustomCommandOther("GEOMETRY", "STORE TIME PC3", timeData.ToArray());

                        // 制御モードをプロジェクタに送信、Set(1 or 0)
                        // false時:４隅補正モードの場合：2 | キーストーンモードの場合：0
                        controller.SetGeometryMode(geoPrjFile.GEOMETRY_SETTING.ControlMode);

                        #endregion
                    }
            }

            // ライブラリを開放する
            gridCalcNatieLib.FinishLibrary(hLibrary);

            // Reached after FinishLibrary, whether or not a controller and device were found.
            return ret;
        }
    }
    #endregion
}
