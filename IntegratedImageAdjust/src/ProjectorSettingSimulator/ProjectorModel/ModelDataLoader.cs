/*
 * Loads projector and lens model data, then answers lookups from the simulator against it. The
 * constructor has ModelDataLoaderManager load two JavaScript data sets, a calculator set and a
 * fisheye-lens set, for Japanese and English. It then reads projector.json and lens_rotation.json
 * into private lists. Lens transmittance is loaded only when LoadProjectorLensTransmittance is
 * called with the archive password. Projector lists, lens lists, zoom defaults and lens
 * configuration come from the manager's model parameters for the ja_JP entry; id and
 * parameter-file lookups use the projector list, and rotation lookups use the lens list.
 * GetLensConfigParams copies one lens's data into caller objects, derives zoom and shift ranges,
 * and clamps the current lens shift into them.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms.Design;
using System.Xml.Schema;
using Newtonsoft.Json;
using SharpCompress.Common;
using SharpCompress.Readers;
using ProjectorSettingSimulator.ProjectorModel.Json;
using GarvoLio;
using GarvoLio.Enumeration;
using static System.Net.Mime.MediaTypeNames;
using System.CodeDom;
using System.Xml;
using System.Collections.ObjectModel;

namespace ProjectorSettingSimulator.ProjectorModel
{
    /// <summary>
    /// Model data loader class.
    /// </summary>
    public class ModelDataLoader
    {
        /// <summary>
        /// Shape of one entry in projector.json; Newtonsoft.Json fills these public fields by
        /// matching JSON property names. OldType switches the id getters from decimal to
        /// hexadecimal parsing and changes how GetParamFileName builds the file name. DisplayName
        /// falls back to ModelName after loading when it is empty.
        /// </summary>
        private class ProjectorInfoNode
        {
            // Protocol
            public bool OldType = false;
            // ModelName
            public string ModelName = "";
            // DisplayName
            public string DisplayName = "";
            // MajorId
            public string MajorId = "";
            // MinorId
            public string MinorId = "";
            // ExtId
            public string ExtId = "";
        };

        /// <summary>
        /// Root object of projector.json. Its Projectors array becomes _pjInfoList when present;
        /// otherwise the list keeps its previous contents.
        /// </summary>
        private class ProjectorRootNode
        {
            public List<ProjectorInfoNode> Projectors = new List<ProjectorInfoNode>();
        };

        /// <summary>
        /// Shape of one entry in lens_rotation.json. The rotation getters treat only RotationType
        /// equal to 1 as rotatable; 0 and any other value count as fixed.
        /// </summary>
        private class LensInfoNode
        {
            // 1:火星あり 0:火星なし
            public int RotationType = 0;
            // ModelName
            public string ModelName = "";
            // DisplayName
            public string DisplayName = "";

        };

        /// <summary>
        /// Root object of lens_rotation.json; a null or missing Lens array leaves _lensInfoList
        /// unchanged.
        /// </summary>
        private class LensInfoRootNode
        {
            public List<LensInfoNode> Lens = new List<LensInfoNode>();
        };

        /// <summary>
        /// Root object of the transmittance JSON read from inside the archive; on success its
        /// LensInfo array replaces _lensTransmittanceList.
        /// </summary>
        public class LensTransmittanceRootNode
        {
            public List<LensTransmittanceModel> LensInfo = new List<LensTransmittanceModel>();
        }

        // Projector name list * Contains protocol information
        private List<ProjectorInfoNode> _pjInfoList = new List<ProjectorInfoNode>();
        // Lens name list * Contains lens information
        private List<LensInfoNode> _lensInfoList = new List<LensInfoNode>();

        /// <summary>
        /// Stays null until LoadProjectorLensTransmittance runs. After that call it is always a
        /// list, empty on any failure. Before the load, GetLensTransmittanceByName returns default
        /// values.
        /// </summary>
        private List<LensTransmittanceModel> _lensTransmittanceList;

        // Model data loader manager
        public ModelDataLoaderManager _loaderManager = new ModelDataLoaderManager();

        /// <summary>
        /// TDC data file save folder
        /// </summary>
        private const string TDCDataFolder = @"Sim\tdc\";
        /// <summary>
        /// FisheyeLens data file save folder
        /// </summary>
        private const string FisheyeLensDataFolder = @"Sim\fls\";
        /// <summary>
        /// Projector list file
        /// </summary>
        private const string ProjectorListFile = @"Sim\projector.json";
        /// <summary>
        /// Lens list file
        /// </summary>
        private const string LensListFile = @"Sim\lens_rotation.json";
        /// <summary>
        /// Lens transmittance file
        /// </summary>
        private const string LensTransmittanceFile = @"Lens_transmittance.json";      
        /// <summary>
        /// tdc and flens file
        /// </summary>
        private const string Simapp_sdataFile = @"Sim\app_sdata.zip";        


        //----------------------------------------------------------------------
        // Constructor
        public ModelDataLoader()
        {
            // The lookup methods below do not use this list. They index the manager's
            // languageModelParameters with the integer value of the ja_JP enum member.
            var supportedLanguages = new System.Collections.Generic.List<LanguageModelParameter.LanguageCode>();
            supportedLanguages.Add(LanguageModelParameter.LanguageCode.LanguageCode_ja);
            supportedLanguages.Add(LanguageModelParameter.LanguageCode.LanguageCode_en);
            // The calculator set takes a definition file and a data file, and its third path is
            // left empty; the fisheye-lens set passes three files. Paths are relative, so they
            // resolve against the process's current directory.
            _loaderManager.LoadModelData(
                ModelDataLoaderManager.ModelDataFileType.ModelDataFileType_CalculatorJavaScript,
                supportedLanguages,
                new object[] { TDCDataFolder + "ModelDataDef.js",
                                TDCDataFolder + "ModelData.js",
                                "" });
            _loaderManager.LoadModelData(
                ModelDataLoaderManager.ModelDataFileType.ModelDataFileType_FisheyeLensSimulatorJavaScript,
                supportedLanguages,
                new object[] { FisheyeLensDataFolder + "ModelAndLensDataDef.js",
                                FisheyeLensDataFolder + "LensData.js",
                                FisheyeLensDataFolder + "ModelData.js" });

            // The return codes of both list loaders are not checked. A missing or malformed file
            // leaves that list empty, so ModelNameCheck, the id getters and the rotation getters
            // fall back to false, 0 or empty results.
            LoadProjectorList();
            LoadLensList();
        }
        /// <summary>
        /// 指定されたレンズ名の透過率情報を取得する
        /// </summary>
        /// <param name="lensName"></param>
        /// <returns></returns>
        public LorviZa.Model.LensTransmittance GetLensTransmittanceByName(string lensName, string projectorName)
        {
            // The result keeps its default Tele, Wide and Fixed values when no entry matches or
            // when the transmittance list has not been loaded yet.
            var ret = new LorviZa.Model.LensTransmittance();
            if (_lensTransmittanceList != null)
            {
                LensTransmittanceModel? lensOrg = null;
                LensTransmittanceModel? lensSpecial = null;
                // Each entry matching lensName goes into one of two slots. Entries without a
                // Projector value are generic; entries whose Projector value contains
                // projectorName are specific to it. A later match overwrites an earlier one in the
                // same slot, so the last matching entry of each kind wins.
                foreach (var lens in _lensTransmittanceList)
                {
                    if (!string.IsNullOrEmpty(lens.LensName))
                    {
                        // GetLensNameForModel returns its argument unchanged, so both sides of
                        // this test compare the same string.
                        if (lens.LensName.Equals(lensName) || GetLensNameForModel(lens.LensName).Equals(lensName))
                        {
                            if (lens.Projector == null || lens.Projector.Length == 0)
                            {
                                lensOrg = lens;
                            }
                            else if (lens.Projector.Contains(projectorName))
                            {
                                lensSpecial = lens;
                            }
                        }
                    }       
                }
                // A projector-specific entry takes priority over the generic one. For example, a
                // generic Tele of 0.9 and a specific Tele of 0.8 for the requested projector yield
                // 0.8.
                if (lensSpecial != null)
                {
                    ret.Tele = lensSpecial.Tele;
                    ret.Wide = lensSpecial.Wide;
                    ret.Fixed = lensSpecial.Fixed;
                }
                else if (lensOrg != null)
                {
                    ret.Tele = lensOrg.Tele;
                    ret.Wide = lensOrg.Wide;
                    ret.Fixed = lensOrg.Fixed;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets a list of projector names.
        /// </summary>
        /// <returns>Projector name list</returns>
        public ObservableCollection<KeyValuePair<string, string>> GetProjectorList()
        {
            // Only the ja_JP entry of the manager's language data is consulted. If the manager
            // holds fewer entries than that enum value, an empty collection is returned.
            GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes lang = GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.ja_JP;
            ObservableCollection<KeyValuePair<string, string>> result = new ObservableCollection<KeyValuePair<string, string>>();
            if ((int)lang < _loaderManager.languageModelParameters.Count)
            {
                foreach (ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter model in _loaderManager.languageModelParameters[(int)lang].modelParameters)
                {
                    // Every model in the language data is tested against every projector in
                    // _pjInfoList. A model name matched by several list entries is therefore added
                    // once per match.
                    foreach (ProjectorInfoNode pjInfo in _pjInfoList)
                    {
                        string tmpModel = pjInfo.ModelName;
                        if (model.ModelName.Contains(tmpModel))
                        {
                            // The character right after the first occurrence of the listed name
                            // decides inclusion. With AB-10 listed, the model AB-100 has the digit
                            // '0' next and is skipped. If the name ends there, suffix stays -1 and
                            // the model is added. If it continues with a non-digit, the model is
                            // also added; for example 'X' - '0' = 40, which is above 9.
                            int pos = model.ModelName.IndexOf(tmpModel);
                            int suffix = -1;
                            if (model.ModelName.Length > pos + tmpModel.Length)
                            {
                                suffix = model.ModelName[pos + tmpModel.Length] - '0';
                            }

                            if (suffix < 0 || suffix > 9)
                            {
                                // Key and value are both the model name from the data set, not the
                                // DisplayName from projector.json.
                                result.Add(new KeyValuePair<string, string>(model.ModelName,model.ModelName));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the specified projector model name. From the projector model name in the TDC data
        /// </summary>
        /// <param name="projectorModelName">Projector model name</param>
        /// <returns>Original projector model name</returns>
        public string GetProjectorNameForModel(string projectorModelName)
        {
            // Returns its input unchanged. Callers compare its results with plain string equality,
            // so matching is exact and case-sensitive.
            string modelName = projectorModelName;
            return modelName;
        }

        /// <summary>
        /// 指定したプロジェクターのモデル名がリストに存在するかどうかを確認する
        /// </summary>
        /// <param name="projectorModelName"></param>
        /// <returns></returns>
        public bool ModelNameCheck(string projectorModelName)
        {
            // Compares exactly and case-sensitively against the ModelName values of
            // projector.json, so it returns false whenever that file failed to load.
            if (_pjInfoList.FirstOrDefault(t => t.ModelName == projectorModelName) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定したプロジェクターのレンズ名がリストに存在するかどうかを確認する
        /// </summary>
        /// <param name="projectorModelName"></param>
        /// <returns></returns>
        public bool LensNameCheck(string projectorModelName, string lensName)
        {
            // Returns true at the first lens, in any model whose name equals projectorModelName,
            // that has exactly this lens name. An out-of-range language index or no match gives
            // false.
            GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes lang = GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.ja_JP;
            string pj_mame = GetProjectorNameForModel(projectorModelName);
            if ((int)lang < _loaderManager.languageModelParameters.Count)
            {
                foreach (ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter model in _loaderManager.languageModelParameters[(int)lang].modelParameters)
                {
                    if (GetProjectorNameForModel(model.ModelName) == pj_mame)
                    {
                        foreach (ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter lens in model.LensParameters)
                        {
                            string str = lens.LensName;
                            if (lensName == str)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the specified lens model name. Restore the TDC data lens model name.
        /// </summary>
        /// <param name="lensModelName"></param>
        /// <returns></returns>
        public string GetLensNameForModel(string lensModelName)
        {
            // Returns its input unchanged, so lens names from the data set are compared as they
            // are.
            return lensModelName;
        }

        /// <summary>
        /// Gets a list of lens names corresponding to the specified projector.
        /// </summary>
        /// <param name="projectorModelName">Projector model name</param>
        /// <returns>Lens name list</returns>
        public ObservableCollection<KeyValuePair<string, string>> GetLensList(string projectorModelName)
        {
            // An empty collection results when the ja_JP index is out of range or no model has
            // exactly this name.
            GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes lang = GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.ja_JP;
            ObservableCollection<KeyValuePair<string, string>> result = new ObservableCollection<KeyValuePair<string, string>>();
            string pj_mame = GetProjectorNameForModel(projectorModelName);
            if ((int)lang < _loaderManager.languageModelParameters.Count)
            {
                foreach (ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter model in _loaderManager.languageModelParameters[(int)lang].modelParameters)
                {
                    // Lenses of every model with this exact name are added in data-set order. A
                    // name shared by several models adds each model's lenses, repeats included.
                    if (GetProjectorNameForModel(model.ModelName) == pj_mame)
                    {
                        foreach (ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter lens in model.LensParameters)
                        {
                            result.Add(new KeyValuePair<string, string>(lens.LensName, lens.LensName));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the default lens rotation value for the specified lens.
        /// </summary>
        /// <param name="lensName">Lens name</param>
        /// <returns>Lens rotation value</returns>
        public int GetDefaultLensRotateValue(string lensName)
        {
            // Looks up the first lens_rotation.json entry with this exact name; an unknown lens
            // gives 0.
            int ret = 0;
            LensInfoNode? info = _lensInfoList.FirstOrDefault(t => t.ModelName == lensName);

            // For every input this gives the same value as GetLensRotationType.
            if (info != null)
            {
                // Fisheye lens (1:Rotatable 0:Fixed)
                if (info.RotationType == 1)
                {
                    // Rotatable
                    ret = 1;
                }
                else
                {
                    // Fixed
                    ret = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the lens rotation value of the specified lens.
        /// </summary>
        /// <param name="lensName">Lens name</param>
        /// <returns>Lens rotation value</returns>
        public int GetLensRotationType(string lensName)
        {
            int ret = 0;
            // An unknown lens and an empty lens list both give 0, the same value as a fixed lens.
            LensInfoNode? info = _lensInfoList.FirstOrDefault(t => t.ModelName == lensName);

            if (info != null)
            {
                // Fisheye lens (1:Rotatable 0:Fixed)
                if(info.RotationType == 1)
                {
                    // Rotatable
                    ret = 1;
                }
                else
                {
                    // Fixed
                    ret = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the lens zoom default value of the specified lens.
        /// </summary>
        /// <param name="projectorObj">Object of projector</param>
        /// <returns>Lens zoom default value</returns>
        public double GetDefaultZoomValue(LorviZa.Model.ProjectorObject? projectorObj)
        {
            // Returns the lens's minimum throw ratio as the default zoom. It returns 0 when the
            // projector is null, the model or lens is not found, the lens is fisheye, or the value
            // cannot be parsed.
            GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes lang = GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.ja_JP;
            if ((int)lang < _loaderManager.languageModelParameters.Count)
            {
                foreach (ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter model in _loaderManager.languageModelParameters[(int)lang].modelParameters)
                {
                    // When projectorObj is null, the right-hand side is null, no model matches,
                    // and the method falls through to return 0.
                    if (GetProjectorNameForModel(model.ModelName) == projectorObj?.ProjectorInfo.ModelName)
                    {
                        // Projection size initialization
                        if (projectorObj?.ProjectorInfo.ScreenFormat.X == 0 || projectorObj?.ProjectorInfo.ScreenFormat.Y == 0)
                        {
                            int width = 0;
                            int height = 0;
                            // Fills a missing screen format from the model's first aspect-ratio
                            // name; for example "16:10" gives X = 16 and Y = 10. This call is
                            // outside the try, so a name GetAspect cannot convert throws to the
                            // caller. The object is modified even if the lens is never found.
                            GetAspect(model.TecnicalParameter.AspectRatio[0].AspectRatioName, ref width, ref height);
                            projectorObj.ProjectorInfo.ScreenFormat.X = width;
                            projectorObj.ProjectorInfo.ScreenFormat.Y = height;
                        }

                        foreach (ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter lens in model.LensParameters)
                        {
                            if (GetLensNameForModel(lens.LensName) == projectorObj?.ProjectorInfo.LensName)
                            {
                                try
                                {
                                    // Fisheye lens
                                    if (CheckLensType(lens) == LorviZa.Model.LensTypeEnum.FisheyeLens)
                                    {
                                        // Leaves only the lens loop; the model loop continues. If
                                        // no other model supplies a matching zoom lens, the method
                                        // returns 0.
                                        break;
                                    }
                                    // With invariant culture, "1.5" always parses with a dot. A
                                    // value such as "NONE" throws FormatException; the catch
                                    // swallows it and the search continues.
                                    return Convert.ToDouble(lens.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the specified lens model setting info
        /// </summary>
        /// <param name="projectorObj">Object of projector</param>
        /// <param name="lensModelName">Lens model name</param>
        /// <remarks>Set the projection simulator etc. from the lens model setting info</remarks>
        public void GetLensConfigParams(string projectorModelName, string lensModelName, ref LorviZa.Model.ProjectorLensTypeObject lensTypeObject, ref LorviZa.Model.ProjectorObject projectorObj)
        {
            // Mutates both ref arguments in place. lensTypeObject receives the lens data.
            // projectorObj receives the resolved lens name, the zoom limits and the lens shift
            // range, with its current shift clamped into that range.
            GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes lang = GarvoLio.Enumeration.ApplicationSettingTypes.LangTypes.ja_JP;
            string projectorNameStr = GetProjectorNameForModel(projectorModelName);
            string tmpLensNameStr = lensModelName;
            //レンズ名を変換
            foreach (var lensEntry in this.GetLensList(projectorModelName))
            {
                // Accepts the lens name either exactly or with every '/' removed from the list
                // entry; for example, input "AB12" matches the entry "AB/12". The entry's spelling
                // then replaces the input and is written back to projectorObj. Without a match,
                // the input is used as given and projectorObj's lens name is not touched.
                if (tmpLensNameStr.Equals(lensEntry.Value) || lensEntry.Value.Replace("/", "").Equals(tmpLensNameStr))
                {
                    tmpLensNameStr = lensEntry.Value;
                    projectorObj.ProjectorInfo.LensName = tmpLensNameStr;
                    break;
                }
            }
            // There is no try here, unlike GetDefaultZoomValue. A failing conversion below, such
            // as Polygon, a throw ratio or Brightness, propagates to the caller with
            // lensTypeObject partly filled.
            if ((int)lang < _loaderManager.languageModelParameters.Count)
            {
                foreach (ProjectorSettingSimulator.ProjectorModel.Json.ModelParameter model in _loaderManager.languageModelParameters[(int)lang].modelParameters)
                {
                    if (GetProjectorNameForModel(model.ModelName) == projectorNameStr)
                    {
                        foreach (ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter lens in model.LensParameters)
                        {
                            string lensModelStr = GetLensNameForModel(lens.LensName);
                            // In each matching model, only the first lens with the resolved name
                            // is copied. The model loop continues, so a later model with the same
                            // name would overwrite the results.
                            if (lensModelStr == tmpLensNameStr)
                            {
                                // Projector lens type
                                lensTypeObject.LensName = lensModelStr;
                                // Projector lens f1.4
                                lensTypeObject.f_ = lens.f_;
                                // Projector lens F2.8
                                lensTypeObject.F_ = lens.F_;
                                // Projector lens throw ratio
                                lensTypeObject.ThrowRatio = lens.ThrowRatio;
                                // Projector lens V count
                                lensTypeObject.Polygon = Convert.ToInt32(lens.Polygon);
                                // Projector lens shift direction
                                lensTypeObject.ShiftDirection = lens.ShiftDirection;
                                // Projector lens v Shift Vpos
                                lensTypeObject.LensShiftVp = new LorviZa.Model.LensShiftVp[lens.LensShiftVp.Length];
                                for (int i = 0; i < lens.LensShiftVp.Length; i++)
                                {
                                    lensTypeObject.LensShiftVp[i].x = lens.LensShiftVp[i].x;
                                    lensTypeObject.LensShiftVp[i].y = lens.LensShiftVp[i].y;
                                }
                                // Projector lens HS1 upper
                                lensTypeObject.HS1 = lens.HS1;
                                // Projector lens HS2 lower
                                lensTypeObject.HS2 = lens.HS2;
                                // Projector lens VS1 upper
                                lensTypeObject.VS1 = lens.VS1;
                                // Projector lens VS2 lower
                                lensTypeObject.VS2 = lens.VS2;
                                // Projector lens A0 (Projector offset)
                                lensTypeObject.A0 = lens.A0;
                                // Projector lens A3 (Lens offset)
                                lensTypeObject.A3 = lens.A3;
                                // LENS HEIGHT
                                lensTypeObject.L0 = lens.L0;
                                // LENS HS1 VALUE
                                lensTypeObject.L5 = lens.L5;
                                // LENS HS2 VALUE
                                lensTypeObject.L6 = lens.L6;
                                // Projector lens shift offset vertical
                                lensTypeObject.LensShiftOffsetV = lens.LensShiftOffsetV;
                                // The lens type decides which fields are filled. Fisheye lenses
                                // take lumen and panel figures from the model and leave
                                // AspectRatio and the zoom limits untouched. Zoom lenses copy
                                // every aspect-ratio entry and set the zoom limits.
                                lensTypeObject.LensType = CheckLensType(lens);

                                if (lensTypeObject.LensType == LorviZa.Model.LensTypeEnum.FisheyeLens)
                                {
                                    // Luminous flux
                                    lensTypeObject.Lumen = model.TecnicalParameter.Lumen;
                                    // Center brightness
                                    lensTypeObject.LumenCenter = model.TecnicalParameter.LumenCenter;
                                    // Panel diagonal
                                    lensTypeObject.PanelDiagonal = model.TecnicalParameter.PanelSize.diagonal;
                                    // Panel Height
                                    lensTypeObject.PanelHeight = model.TecnicalParameter.PanelSize.height;
                                    // Panel Width
                                    lensTypeObject.PanelWidth = model.TecnicalParameter.PanelSize.width;
                                    // Projector lens f
                                    lensTypeObject.f = lens.f;
                                    // Projector lens F
                                    lensTypeObject.F = lens.F;
                                    // Projector lens D
                                    lensTypeObject.D = lens.D;
                                }
                                else
                                {
                                    // Aspect ratio settings
                                    lensTypeObject.AspectRatio = new LorviZa.Model.AspectRatio[lens.AspectRatio.Length];
                                    // Every aspect-ratio entry is copied, and twelve of its values
                                    // are cast to float. The zoom limits below are taken from
                                    // entry 0 only.
                                    for (int i = 0; i < lens.AspectRatio.Length; i++)
                                    {
                                        // Fix min
                                        lensTypeObject.AspectRatio[i].FixMinScreenSize = (float)lens.AspectRatio[i].FixMinScreenSize;
                                        // Fix max
                                        lensTypeObject.AspectRatio[i].FixMaxScreenSize = (float)lens.AspectRatio[i].FixMaxScreenSize;
                                        // Projector lens f (fix)
                                        lensTypeObject.AspectRatio[i].FixCaluclateValue1 = (float)lens.AspectRatio[i].FixCaluclateValue1;
                                        // Projector lens D (fix)
                                        lensTypeObject.AspectRatio[i].FixCaluclateValue2 = (float)lens.AspectRatio[i].FixCaluclateValue2;
                                        // Projector lens F (fix)
                                        lensTypeObject.AspectRatio[i].FixCaluclateValue3 = lens.AspectRatio[i].FixCaluclateValue3;
                                        // Min min
                                        lensTypeObject.AspectRatio[i].MinMinScreenSize = (float)lens.AspectRatio[i].MinMinScreenSize;
                                        // Min max
                                        lensTypeObject.AspectRatio[i].MinMaxScreenSize = (float)lens.AspectRatio[i].MinMaxScreenSize;
                                        // Max min
                                        lensTypeObject.AspectRatio[i].MaxMinScreenSize = (float)lens.AspectRatio[i].MaxMinScreenSize;
                                        // Max max
                                        lensTypeObject.AspectRatio[i].MaxMaxScreenSize = (float)lens.AspectRatio[i].MaxMaxScreenSize;
                                        // Projector lens f1.4 (Min)
                                        lensTypeObject.AspectRatio[i].MinCaluclateValue1 = (float)lens.AspectRatio[i].MinCaluclateValue1;
                                        // Projector lens F2.8 (Min)
                                        lensTypeObject.AspectRatio[i].MinCaluclateValue2 = (float)lens.AspectRatio[i].MinCaluclateValue2;
                                        // Projector lens D （Min)
                                        lensTypeObject.AspectRatio[i].MinCaluclateValue3 = lens.AspectRatio[i].MinCaluclateValue3;
                                        // Projector lens f1.4 (Max)
                                        lensTypeObject.AspectRatio[i].MaxCaluclateValue1 = (float)lens.AspectRatio[i].MaxCaluclateValue1;
                                        // Projector lens F2.8 (Max)
                                        lensTypeObject.AspectRatio[i].MaxCaluclateValue2 = (float)lens.AspectRatio[i].MaxCaluclateValue2;
                                        // Projector lens D （Max)
                                        lensTypeObject.AspectRatio[i].MaxCaluclateValue3 = lens.AspectRatio[i].MaxCaluclateValue3;
                                        // Max limit value
                                        lensTypeObject.AspectRatio[i].MaxLimitValue = lens.AspectRatio[i].MaxLimitValue;
                                        // Common 176 − 2 × 0.03 = 0.11444  0.11444×1.09
                                        lensTypeObject.AspectRatio[i].Parameter1 = lens.AspectRatio[i].Parameter1;
                                        // Common 2.6/tan((TargetAngle[1]/2)*(PI/180))
                                        lensTypeObject.AspectRatio[i].Parameter2 = lens.AspectRatio[i].Parameter2;
                                        // Common  ((160.2-2×0.03)/2) * (16/10) * (313/1024)  16.063 * 1.09
                                        lensTypeObject.AspectRatio[i].Parameter3 = lens.AspectRatio[i].Parameter3;
                                        // Common 0.03172 × 1.09
                                        lensTypeObject.AspectRatio[i].Parameter4 = lens.AspectRatio[i].Parameter4;
                                        // Common  TanSita
                                        lensTypeObject.AspectRatio[i].Parameter5 = lens.AspectRatio[i].Parameter5;
                                    }

                                    // Set zoom value
                                    if (lens.AspectRatio[0].MaxThrowRatioValue == "NONE" && lens.AspectRatio[0].MinThrowRatioValue == "NONE")
                                    {
                                        // The throw ratios are strings in which "NONE" marks a
                                        // missing limit. When both are missing, the zoom range is
                                        // set to 0..0.
                                        projectorObj.AdjustInfo.LensZoomMax = 0;
                                        projectorObj.AdjustInfo.LensZoomMin = 0;
                                    }
                                    else if (lens.AspectRatio[0].MaxThrowRatioValue != "NONE" && lens.AspectRatio[0].MinThrowRatioValue == "NONE")
                                    {
                                        // Only a maximum is given, so the fixed zoom uses it for
                                        // both limits; for example Max "1.2" with Min "NONE" gives
                                        // Min = Max = 1.2.
                                        projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lens.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                        projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lens.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                    }
                                    else if (lens.AspectRatio[0].MaxThrowRatioValue == "NONE" && lens.AspectRatio[0].MinThrowRatioValue != "NONE")
                                    {
                                        // Mirror case: only the minimum is given, and it becomes
                                        // both limits.
                                        projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lens.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                        projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lens.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        // Both limits are given; each is parsed with invariant
                                        // culture and stored as is.
                                        projectorObj.AdjustInfo.LensZoomMin = Convert.ToDouble(lens.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                        projectorObj.AdjustInfo.LensZoomMax = Convert.ToDouble(lens.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                    }
                                }

                                // Get brightness values for center and edges
                                lensTypeObject.Brightness1 = 0;
                                // Brightness is read as one or two numbers separated by '/'. Empty
                                // parts stay 0, and three or more parts leave both values at 0.
                                // Unlike the throw ratios, these values are parsed with the
                                // current culture.
                                lensTypeObject.Brightness2 = 0;
                                string[] brightness = model.TecnicalParameter.Brightness.Split('/');
                                if (brightness.Length == 2)
                                {
                                    if (brightness[0].Length > 0)
                                        lensTypeObject.Brightness1 = Convert.ToDouble(brightness[0]);     //Bigger
                                    if (brightness[1].Length > 0)
                                        lensTypeObject.Brightness2 = Convert.ToDouble(brightness[1]);     //Cloudy
                                }
                                else if (brightness.Length == 1)
                                {
                                    if (brightness[0].Length > 0)
                                        lensTypeObject.Brightness1 = Convert.ToDouble(brightness[0]);
                                }
                                // Orders the pair so Brightness1 is the larger. "4000/5000" ends
                                // as Brightness1 = 5000 and Brightness2 = 4000. A single value
                                // "5000" gives 5000 and 0 and needs no swap.
                                if (lensTypeObject.Brightness1 < lensTypeObject.Brightness2)
                                {
                                    double tmp = lensTypeObject.Brightness1;
                                    lensTypeObject.Brightness1 = lensTypeObject.Brightness2;
                                    lensTypeObject.Brightness2 = tmp;
                                }

                                // The range must be set before the clamping below, because the
                                // clamping reads the new limits.
                                GetLensShiftRange(lens, ref projectorObj);

                                // Correction value adjustment
                                if (projectorObj.AdjustInfo.LensShiftV > projectorObj.AdjustInfo.LensShiftVMax)
                                {
                                    // Clamps the current vertical shift into
                                    // LensShiftVMin..LensShiftVMax; for example a shift of 80 with
                                    // a maximum of 50 becomes 50. If the range lookup failed, both
                                    // limits are 0 and any nonzero shift is reset to 0.
                                    projectorObj.AdjustInfo.LensShiftV = projectorObj.AdjustInfo.LensShiftVMax;
                                }
                                else if (projectorObj.AdjustInfo.LensShiftV < projectorObj.AdjustInfo.LensShiftVMin)
                                {
                                    projectorObj.AdjustInfo.LensShiftV = projectorObj.AdjustInfo.LensShiftVMin;
                                }
                                // The horizontal shift is clamped the same way against
                                // LensShiftHMin and LensShiftHMax.
                                if (projectorObj.AdjustInfo.LensShiftH > projectorObj.AdjustInfo.LensShiftHMax)
                                {
                                    projectorObj.AdjustInfo.LensShiftH = projectorObj.AdjustInfo.LensShiftHMax;
                                }
                                else if (projectorObj.AdjustInfo.LensShiftH < projectorObj.AdjustInfo.LensShiftHMin)
                                {
                                    projectorObj.AdjustInfo.LensShiftH = projectorObj.AdjustInfo.LensShiftHMin;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the lens shift range of the specified lens.
        /// </summary>
        /// <param name="lens">Lens setting</param>
        /// <param name="projectorObj">Object of projector</param>
        public void GetLensShiftRange(
            Json.LensData.LensParameter lens,
            ref LorviZa.Model.ProjectorObject projectorObj)
        {
            // Limits are stored as integers in hundredths of the lens's VS1, VS2, HS1 and HS2
            // strings. For example, VS1 "0.5" gives 50, and VS2 "0.3" gives a minimum of -30.
            // Math.Round rounds halves to even, so a product of exactly 12.5 gives 12. The strings
            // are parsed with the current culture, and any exception sets all four limits to 0.
            try
            {
                // Projector lens shift direction
                switch (lens.ShiftDirection)
                {
                    // TRAN1 uses separate upper and lower values on both axes: VS1 and VS2
                    // vertically, HS1 and HS2 horizontally.
                    case "TRAN1":
                        // Projector lens vertical maximum value
                        projectorObj.AdjustInfo.LensShiftVMax = (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens vertical minimum value
                        projectorObj.AdjustInfo.LensShiftVMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.VS2) * 100);
                        // Projector lens horizontal maximum value
                        projectorObj.AdjustInfo.LensShiftHMax = (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        // Projector lens horizontal minimum value
                        projectorObj.AdjustInfo.LensShiftHMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.HS2) * 100);
                        break;
                    // BOTH is symmetric on both axes and negates VS1 and HS1 for the minimums; VS2
                    // and HS2 are not read.
                    case "BOTH":
                        // Projector lens vertical maximum value
                        projectorObj.AdjustInfo.LensShiftVMax = (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens vertical minimum value
                        projectorObj.AdjustInfo.LensShiftVMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens horizontal maximum value
                        projectorObj.AdjustInfo.LensShiftHMax = (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        // Projector lens horizontal minimum value
                        projectorObj.AdjustInfo.LensShiftHMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        break;
                    // VDEFF is asymmetric vertically, with VS1 up and VS2 down, and symmetric
                    // horizontally from HS1.
                    case "VDEFF":
                        // Projector lens vertical maximum value
                        projectorObj.AdjustInfo.LensShiftVMax = (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens vertical minimum value
                        projectorObj.AdjustInfo.LensShiftVMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.VS2) * 100);
                        // Projector lens horizontal maximum value
                        projectorObj.AdjustInfo.LensShiftHMax = (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        // Projector lens horizontal minimum value
                        projectorObj.AdjustInfo.LensShiftHMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        break;
                    // HDEFF is symmetric vertically from VS1; the horizontal minimum depends on
                    // the ShiftRangeImage file name.
                    case "HDEFF":
                        // Projector lens vertical maximum value
                        projectorObj.AdjustInfo.LensShiftVMax = (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens vertical minimum value
                        projectorObj.AdjustInfo.LensShiftVMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens horizontal maximum value
                        projectorObj.AdjustInfo.LensShiftHMax = (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        // Projector lens horizontal minimum value
                        if (lens.ShiftRangeImage.Equals("l_shape_pattern_a_en.png"))
                        {
                            // For this image and for any unlisted one, HS2 keeps its own sign, so
                            // a positive HS2 gives a positive minimum. Only the pattern_b image
                            // negates it, and the leu100 image pins the minimum to 0. A null
                            // ShiftRangeImage throws inside the try, so all four limits become 0.
                            projectorObj.AdjustInfo.LensShiftHMin = (int)Math.Round(Convert.ToDouble(lens.HS2) * 100);
                        }
                        else if(lens.ShiftRangeImage.Equals("l_shape_pattern_b_en.png"))
                        {
                            projectorObj.AdjustInfo.LensShiftHMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.HS2) * 100);
                        }
                        else if (lens.ShiftRangeImage.Equals("leu100_rq35ksft_en.png"))
                        {
                            projectorObj.AdjustInfo.LensShiftHMin = 0;
                        }
                        else 
                        {
                            projectorObj.AdjustInfo.LensShiftHMin = (int)Math.Round(Convert.ToDouble(lens.HS2) * 100);
                        }
                        break;
                    // UP allows only upward vertical shift, with a minimum of 0, and symmetric
                    // horizontal shift from HS1.
                    case "UP":
                        // Projector lens vertical maximum value
                        projectorObj.AdjustInfo.LensShiftVMax = (int)Math.Round(Convert.ToDouble(lens.VS1) * 100);
                        // Projector lens vertical minimum value
                        projectorObj.AdjustInfo.LensShiftVMin =  0 ;
                        // Projector lens horizontal maximum value
                        projectorObj.AdjustInfo.LensShiftHMax = (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        // Projector lens horizontal minimum value
                        projectorObj.AdjustInfo.LensShiftHMin = (-1) * (int)Math.Round(Convert.ToDouble(lens.HS1) * 100);
                        break;
                    // Unknown directions, null included, reset every limit to 0. The caller's
                    // clamping then forces the current shift to 0.
                    default:
                        projectorObj.AdjustInfo.LensShiftVMax = 0;
                        projectorObj.AdjustInfo.LensShiftVMin = 0;
                        projectorObj.AdjustInfo.LensShiftHMax = 0;
                        projectorObj.AdjustInfo.LensShiftHMin = 0;
                        break;
                }
            }
            catch
            {
                projectorObj.AdjustInfo.LensShiftVMax = 0;
                projectorObj.AdjustInfo.LensShiftVMin = 0;
                projectorObj.AdjustInfo.LensShiftHMax = 0;
                projectorObj.AdjustInfo.LensShiftHMin = 0;
            }
        }

        /// <summary>
        /// Parses an aspect name of the form "W:H", with optional text after a '(' on the height
        /// side; for example "16:9(Wide)" gives x = 16 and y = 9. A name without exactly one ':'
        /// leaves x and y untouched. Non-numeric parts make Convert.ToInt32 throw.
        /// </summary>
        private void GetAspect(string str, ref int x, ref int y)
        {
            string[] splits = str.Split(":");
            if (splits.Length == 2)
            {
                string[] sp = splits[1].Split("(");

                x = Convert.ToInt32(splits[0]);
                y = Convert.ToInt32(sp[0]);
            }
        }

        /// <summary>
        /// Check the lens type
        /// </summary>
        /// <param name="parameter">Lens setting</param>
        /// <returns>Lens type</returns>
        public LorviZa.Model.LensTypeEnum CheckLensType(Json.LensData.LensParameter parameter)
        {
            // 魚眼レンズ
            if (parameter.LensType.Equals("Fisheye"))
            {
                // Only the exact, case-sensitive string "Fisheye" marks a fisheye lens; every
                // other LensType value is treated as a zoom lens.
                return LorviZa.Model.LensTypeEnum.FisheyeLens;
            }

            return LorviZa.Model.LensTypeEnum.ZoomLens;
        }

        /// <summary>
        /// プロジェクターリストファイルの読み込み
        /// </summary>
        /// <returns></returns>
        private int LoadProjectorList()
        {
            // Returns 0 after a successful load and also when the file does not exist. Returns -1
            // when deserialization fails; on failure _pjInfoList keeps its previous contents.
            int ret = 0;
            if (File.Exists(ProjectorListFile))
            {
                // File.OpenText sits outside the try, so an existing file that cannot be opened
                // throws to the constructor instead of producing -1.
                using (StreamReader file = File.OpenText(ProjectorListFile))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    try
                    {
                        ProjectorRootNode root = serializer.Deserialize(file, typeof(ProjectorRootNode)) as ProjectorRootNode;
                        if (root != null && root.Projectors != null)
                        {
                            _pjInfoList = root.Projectors;
                        }
                        // Entries without a display name reuse their model name, so the projector
                        // list and the lens list expose the same fallback.
                        foreach (var info in _pjInfoList)
                        {
                            if (string.IsNullOrEmpty(info.DisplayName))
                            {
                                info.DisplayName = info.ModelName;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ret = -1;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// レンズリストファイルの読み込み
        /// </summary>
        /// <returns></returns>
        private int LoadLensList()
        {
            // Follows the same scheme as LoadProjectorList for lens_rotation.json. It returns 0
            // when the file is missing or loaded and -1 on a deserialization error, keeping the
            // previous list on failure.
            int ret = 0;
            if (File.Exists(LensListFile))
            {
                using (StreamReader file = File.OpenText(LensListFile))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    try
                    {
                        LensInfoRootNode root = serializer.Deserialize(file, typeof(LensInfoRootNode)) as LensInfoRootNode;
                        if (root != null && root.Lens != null)
                        {
                            _lensInfoList = root.Lens;
                        }
                        foreach (var info in _lensInfoList)
                        {
                            if (string.IsNullOrEmpty(info.DisplayName))
                            {
                                info.DisplayName = info.ModelName;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ret = -1;
                    }
                }
            }
            return ret;
        }


        /// <summary>
        /// プロジェクターレンズの透過率ファイルの読み込み。
        /// </summary>
        /// <returns></returns>
        public bool LoadProjectorLensTransmittance(string password)
        {
            // Collects every file in the archive as UTF-8 text keyed by its file name, then
            // deserializes the transmittance JSON from it. Every failure path installs an empty
            // list and returns false, so the list is never null after this call. Returns true only
            // when the JSON produced a LensInfo array.
            Dictionary<string, string> filesInZipDic = new Dictionary<string, string>();

            if (!File.Exists(Simapp_sdataFile))
            {
                _lensTransmittanceList = new List<LensTransmittanceModel>();     
                return false;            
            }
            try
            {
                 // The password goes to SharpCompress for the archive. Any exception while opening
                 // or enumerating the archive is caught below and ends the load with false.
                 using (var archive = SharpCompress.Archives.Zip.ZipArchive.Open(Simapp_sdataFile, new ReaderOptions { Password = password, LookForHeader = true }))
                {
                    // Entries are read independently. A failure on one entry is swallowed and that
                    // file is simply absent from the dictionary; if it was the transmittance file,
                    // the lookup below fails.
                    foreach (var entry in archive.Entries.Where(e => !e.IsDirectory))
                    {
                        try
                        {
                            using (var mem = new MemoryStream())
                            {
                                using (var pn = entry.OpenEntryStream())
                                {
                                    pn.CopyTo(mem);
                                    string content = Encoding.UTF8.GetString(mem.ToArray());                              
                                    
                                    // Folders are dropped from the key, so the JSON is found
                                    // wherever it sits in the archive. If two entries share a file
                                    // name, the later one in archive order replaces the earlier
                                    // one.
                                    string key = Path.GetFileName(entry.Key);
                                    if (!filesInZipDic.ContainsKey(key))
                                    {
                                        filesInZipDic.Add(key, content);                           
                                    }
                                    else
                                    {
                                        filesInZipDic[key] = content;                              
                                    }                                                                                                       
                                }                                
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch
            {
                _lensTransmittanceList = new List<LensTransmittanceModel>();                
                return false;
            }



            // The dictionary uses the default case-sensitive comparer, so the file name inside the
            // archive must match Lens_transmittance.json exactly.
            if (filesInZipDic.ContainsKey(LensTransmittanceFile))
            {
                using (var reader = new StringReader(filesInZipDic[LensTransmittanceFile]))
                using (var jsonTextReader = new JsonTextReader(reader))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Formatting = Newtonsoft.Json.Formatting.Indented;

                    try
                    {
                        LensTransmittanceRootNode root = serializer.Deserialize(jsonTextReader, typeof(LensTransmittanceRootNode)) as LensTransmittanceRootNode;
                        if (root != null && root.LensInfo != null)
                        {
                            _lensTransmittanceList = root.LensInfo;
                        }
                        else
                        {
                            _lensTransmittanceList = new List<LensTransmittanceModel>();
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        _lensTransmittanceList = new List<LensTransmittanceModel>();                        
                        return false;
                    }
                }
            }
            else
            {
                _lensTransmittanceList = new List<LensTransmittanceModel>();            
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the MajorId KEY corresponding to the specified projector.
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>MajorId KEY</returns>
        public uint GetMajorIdByModel(string model)
        {
            // Parses the MajorId of the first projector with this exact model name. Old-type
            // entries use hexadecimal ("1A" gives 26); others use decimal ("26" gives 26). Returns
            // 0 when no entry matches, and a malformed id throws from uint.Parse.
            uint ret = 0;
            foreach(ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    if(info.OldType)
                    {
                        ret = uint.Parse(info.MajorId, System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        ret = uint.Parse(info.MajorId);
                    }
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the MinorId KEY corresponding to the specified projector.
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>MinorId KEY</returns>
        public uint GetMinorIdByModel(string model)
        {
            // Applies the same rule as GetMajorIdByModel to MinorId: hexadecimal for old-type
            // entries, decimal otherwise, 0 when no entry matches.
            uint ret = 0;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    if (info.OldType)
                    {
                        ret = uint.Parse(info.MinorId, System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        ret = uint.Parse(info.MinorId);
                    }
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the ExtId KEY corresponding to the specified projector.
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>ExtId KEY</returns>
        public uint GetExtIdByModel(string model)
        {
            // Old-type entries have no extension id and always give 0; other entries parse ExtId
            // as decimal.
            uint ret = 0;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    if (info.OldType)
                    {
                        ret = 0;
                    }
                    else
                    {
                        ret = uint.Parse(info.ExtId);
                    }
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the value of the “MajorId” tag corresponding to the specified projector (unconverted value).
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>"MajorId" tag value</returns>
        public string GetOriginalMajorIdByModel(string model)
        {
            // Returns the MajorId text exactly as stored in projector.json, without parsing, or an
            // empty string when no projector matches.
            string ret = string.Empty;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    ret = info.MajorId;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the value of the “MinorId” tag corresponding to the specified projector (unconverted value).
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>"MinorId" tag value</returns>
        public string GetOriginalMinorIdByModel(string model)
        {
            // Returns the stored MinorId text unparsed, or an empty string for an unknown model.
            string ret = string.Empty;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    ret = info.MinorId;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the value of the “ExtId” tag corresponding to the specified projector (unconverted value).
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>"ExtId" tag value</returns>
        public string GetOriginalExtIdByModel(string model)
        {
            // Returns the stored ExtId text unparsed, including for old-type entries, or an empty
            // string for an unknown model.
            string ret = string.Empty;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    ret = info.ExtId;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the parameter file name (with folder) corresponding to the specified projector
        /// </summary>
        /// <param name="model">Projector name</param>
        /// <returns>Parameter File path</returns>
        public string GetParamFileName(string model)
        {
            // Builds the name of the command XML for a projector as
            // Param_{major}_{ext}_{minor}.xml, taking the parts from the first matching projector
            // entry.
            string majorIDStr = string.Empty;
            string minorIDStr = string.Empty;
            string extIDStr = string.Empty;
            foreach (ProjectorInfoNode info in _pjInfoList)
            {
                if (model.Equals(info.ModelName))
                {
                    // Old-type entries already hold MajorId as hex text and use "00" as the
                    // extension. New-type entries hold a decimal MajorId, which is reformatted as
                    // four upper-case hex digits ("26" becomes "001A"), and their ExtId is used as
                    // stored.
                    if (info.OldType)
                    {
                        majorIDStr = info.MajorId;
                        extIDStr = "00";
                    }
                    else
                    {
                        // Convert.ToInt32 throws on a MajorId that is not a decimal number, so
                        // this method throws for such an entry.
                        int mid = Convert.ToInt32(info.MajorId);
                        majorIDStr = string.Format("{0:X4}", mid);
                        extIDStr = info.ExtId;
                    }
                    minorIDStr = info.MinorId;
                    break;
                }
            }
            // A new-type entry with MajorId "26", ExtId "01" and MinorId "03" gives
            // Param_001A_01_03.xml inside the CommandXML folder. An unknown model leaves all three
            // parts empty and gives Param___.xml.
            string fileName = string.Format("Param_{0}_{1}_{2}.xml", majorIDStr, extIDStr, minorIDStr);
            return Path.Combine("CommandXML", fileName);
        }

    }
}
