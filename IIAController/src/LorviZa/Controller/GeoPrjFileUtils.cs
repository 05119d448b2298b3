/*
 * Reads a project file made of bracketed section headers and key=value lines. It tracks the most
 * recent header in a NodeTypes value and applies only the key regexes that belong to that section.
 * GetMajorVersion pulls out a single version number. The GeoPrjFile overload of LoadFile builds
 * one GeoPrjFileFmp per PROJECTOR_ADDRESS value and fills it from the sections that follow, while
 * the PrjsConfig overload hands the whole file to IniConfig. CheckLoadFileByNodeKey counts keys
 * against [PROJECTOR] headers. The LoadFile overloads and the check return 0 or -1;
 * GetMajorVersion returns the number itself or -1.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace LorviZa.Controller
{
    public class GeoPrjFileUtils
    {
        /// <summary>
        /// None of these patterns is anchored, so Match finds the text anywhere in a line,
        /// including after leading spaces or other text. Each key pattern needs the '=' right after
        /// the key name, which keeps "Major=" from matching a "MajorVersion=" line and "FilePath="
        /// from matching a "FilePath_3Color=" line.
        /// </summary>
        private static readonly Regex VERSIONRegex = new Regex(@"\[VERSION\]"); // prj file Node VERSION
        private static readonly Regex MajorVersionRegex = new Regex(@"MajorVersion=(\d+)"); // prj file Node VERSION MajorVersion
        private static readonly Regex MinorVersionRegex = new Regex(@"MinorVersion=(\d+)"); // prj file Node VERSION MinorVersion

        /// <summary>
        /// Captures everything between the brackets, for example "PROJECTOR_ADDRESS[abc]" gives
        /// "abc". The header pattern for [PROJECTOR] needs the closing bracket right after the
        /// name, so it does not match this line.
        /// </summary>
        private static readonly Regex ProjectorAddressRegex = new Regex(@"PROJECTOR_ADDRESS\[([^\]]+)\]"); // prj file Node PROJECTOR_ADDRESS

        private static readonly Regex LOGINRegex = new Regex(@"\[LOGIN\]"); // prj file Node LOGIN
        private static readonly Regex PortRegex = new Regex(@"Port=(\d+)"); // prj file Node LOGIN Port
        /// <summary>
        /// The value runs to the end of the line or to the first ']', whichever comes first, so a
        /// value containing ']' is cut short. The same applies to the other [^\]]+ captures below.
        /// </summary>
        private static readonly Regex UserRegex = new Regex(@"User2=([^\]]+)"); // prj file Node LOGIN User
        private static readonly Regex PassWordRegex = new Regex(@"Password2=([^\]]+)"); // prj file Node LOGIN PassWord

        private static readonly Regex PROJECTORRegex = new Regex(@"\[PROJECTOR\]"); // prj file Node PROJECTOR
        private static readonly Regex MajorRegex = new Regex(@"Major=(\d+)"); // prj file Node PROJECTOR Major
        private static readonly Regex MinorRegex = new Regex(@"Minor=(\d+)"); // prj file Node PROJECTOR Minor
        private static readonly Regex PanelRegex = new Regex(@"Panel=(\d+)"); // prj file Node PROJECTOR Panel
        private static readonly Regex ScreenRegex = new Regex(@"Screen=(\d+)"); // prj file Node PROJECTOR Screen
        /// <summary>
        /// The layout offsets alone accept a leading minus sign. Every other numeric key takes only
        /// digits, so a negative value there fails to match and the line is ignored.
        /// </summary>
        private static readonly Regex LAYOUT_XRegex = new Regex(@"LAYOUT_X=(-?\d+)"); // prj file Node PROJECTOR LAYOUT_X
        private static readonly Regex LAYOUT_YRegex = new Regex(@"LAYOUT_Y=(-?\d+)"); // prj file Node PROJECTOR LAYOUT_Y
        private static readonly Regex Grid_XRegex = new Regex(@"Grid_X=(\d+)"); // prj file Node PROJECTOR Grid_X
        private static readonly Regex Grid_YRegex = new Regex(@"Grid_Y=(\d+)"); // prj file Node PROJECTOR Grid_Y
        private static readonly Regex Resol_XRegex = new Regex(@"Resol_X=(\d+)"); // prj file Node PROJECTOR Resol_X
        private static readonly Regex Resol_YRegex = new Regex(@"Resol_Y=(\d+)"); // prj file Node PROJECTOR Resol_Y
        private static readonly Regex Tbl_XRegex = new Regex(@"Tbl_X=(\d+)"); // prj file Node PROJECTOR Tbl_X
        private static readonly Regex Tbl_YRegex = new Regex(@"Tbl_Y=(\d+)"); // prj file Node PROJECTOR Tbl_Y


        private static readonly Regex FMP_GEOMETRYRegex = new Regex(@"\[FMP_GEOMETRY\]"); // prj file Node FMP_GEOMETRY
        private static readonly Regex FMP_BLACKLEVELRegex = new Regex(@"\[FMP_BLACKLEVEL\]"); // prj file Node FMP_BLACKLEVEL
        private static readonly Regex FMP_EDGEBLENDINGRegex = new Regex(@"\[FMP_EDGEBLENDING\]"); // prj file Node FMP_EDGEBLENDING
        private static readonly Regex FMP_MASKINGRegex = new Regex(@"\[FMP_MASKING\]"); // prj file Node FMP_MASKING
        private static readonly Regex FMP_COLORMATCHINGRegex = new Regex(@"\[FMP_COLORMATCHING\]"); // prj file Node FMP_COLORMATCHING
        /// <summary>
        /// These two patterns are shared by all the FMP sections. Which FMP object receives the
        /// value depends only on the current section state.
        /// </summary>
        private static readonly Regex ControlModeRegex = new Regex(@"ControlMode=(\d+)"); // prj file Node FMP_XXX ControlMode
        private static readonly Regex FilePathRegex = new Regex(@"FilePath=([^\]]+)"); // prj file Node FMP_XXX FilePath

        /// <summary>
        /// Used only in the colour-matching section, which has two paths instead of the single
        /// FilePath.
        /// </summary>
        private static readonly Regex FilePath_3ColorRegex = new Regex(@"FilePath_3Color=([^\]]+)"); // prj file Node FMP_XXX FilePath_3Color
        private static readonly Regex FilePath_7ColorRegex = new Regex(@"FilePath_7Color=([^\]]+)"); // prj file Node FMP_XXX FilePath_7Color

        /// <summary>
        /// Values start at 1 so that 0, the starting state in every reader below, means no
        /// recognised header has been seen yet.
        /// </summary>
        private enum NodeTypes
        {
            VersionNode = 1,
            LoginNode,
            ProjectorNode,
            FmpGeoNode,
            FmpBlackNode,
            FmpBlendingNode,
            FmpMaskingNode,
            FmpColorNode,
        }

        //prj文件读取
        public static int GetMajorVersion(string prjfilePath)
        {
            // Stays -1 if the file ends before a MajorVersion line is found after a [VERSION]
            // header.
            int majorVersion = -1;
            if (!System.IO.File.Exists(prjfilePath))
            {
                return -1;
            }

            using (System.IO.StreamReader rdr = new System.IO.StreamReader(prjfilePath))
            {
                // Only the [VERSION] header changes this state. Once it is set, the first
                // MajorVersion line anywhere later in the file is returned, even one under another
                // section.
                NodeTypes nodeType = 0;
                while (true)
                {
                    // An exception thrown on a line, such as int.Parse overflowing on a very long
                    // digit string, is swallowed, and reading moves on to the next line.
                    try
                    {
                        string strLine = rdr.ReadLine();
                        if (strLine == null)
                        {
                            // A null line means end of stream, which is the only way out besides
                            // finding the value.
                            break;
                        }

                        // match Node.
                        Match match = VERSIONRegex.Match(strLine);
                        if (match.Success)
                        {
                            nodeType = NodeTypes.VersionNode;
                            continue;
                        }

                        // match Info.
                        if (nodeType == NodeTypes.VersionNode)
                        {
                            match = MajorVersionRegex.Match(strLine);
                            if (match.Success)
                            {
                                majorVersion = int.Parse(match.Groups[1].Value);
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            return majorVersion;
        }


        /// <summary>
        /// 读取prj文件，返回GeoPrjFile的model.
        /// </summary>
        /// <param name="prjfilePath"></param>
        /// <returns></returns>
        public static int LoadFile(string prjfilePath, out GeoPrjFile geoPrjFile)
        {
            // 0 means loaded. It turns into -1 only when the version section declares a major
            // version other than 5.
            int retCode = 0;
            NodeTypes nodeType = 0;
            // Carries the most recent PROJECTOR_ADDRESS value. Every keyed line after it is stored
            // on the projector with that address until another address line replaces it.
            string projectorAddress = "";

            // Created before the existence check, so the out value is an empty, non-null model
            // even when -1 is returned.
            geoPrjFile = new GeoPrjFile();
            if (!System.IO.File.Exists(prjfilePath))
            {
                return -1;
            }

            // Reads the whole file at once. Unlike GetMajorVersion there is no try/catch, so an
            // int.Parse failure on any number goes straight to the caller.
            string[] allLines = System.IO.File.ReadAllLines(prjfilePath);
            foreach (string strline in allLines)
            {
                // match Node.
                Match match = VERSIONRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.VersionNode;
                    continue;
                }
                // The address line does not change nodeType. Section state and current address are
                // tracked independently, so a header seen before the address line still applies to
                // the lines after it.
                match = ProjectorAddressRegex.Match(strline);
                if (match.Success)
                {
                    projectorAddress = match.Groups[1].Value;
                    continue;
                }
                match = LOGINRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.LoginNode;
                    continue;
                }
                match = PROJECTORRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.ProjectorNode;
                    continue;
                }
                match = FMP_GEOMETRYRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.FmpGeoNode;
                    continue;
                }
                match = FMP_BLACKLEVELRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.FmpBlackNode;
                    continue;
                }
                match = FMP_EDGEBLENDINGRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.FmpBlendingNode;
                    continue;
                }
                match = FMP_MASKINGRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.FmpMaskingNode;
                    continue;
                }
                match = FMP_COLORMATCHINGRegex.Match(strline);
                if (match.Success)
                {
                    nodeType = NodeTypes.FmpColorNode;
                    continue;
                }
                // match Version.
                if (nodeType == NodeTypes.VersionNode)
                {
                    match = MajorVersionRegex.Match(strline);
                    if (match.Success)
                    {
                        geoPrjFile.MajorVersion = int.Parse(match.Groups[1].Value);
                        // Only major version 5 is accepted. On any other value the loop stops at
                        // once, leaving geoPrjFile with whatever was read so far and -1 as the
                        // result.
                        if (geoPrjFile.MajorVersion != 5)
                        {
                            retCode = -1;
                            break;
                        }
                        continue;
                    }
                    match = MinorVersionRegex.Match(strline);
                    if (match.Success)
                    {
                        geoPrjFile.MinorVersion = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    continue;
                }
                // Lines that come before the first address line, outside the version section, are
                // dropped.
                if (string.IsNullOrEmpty(projectorAddress))
                {
                    continue;
                }
                // Entries are matched by exact address string, so a repeated address merges into
                // one GeoPrjFileFmp instead of adding a second. Any non-header line, even a blank
                // one, creates the entry once an address is known.
                GeoPrjFileFmp target = geoPrjFile.Projector.FirstOrDefault(t => t.ProjectorAddress == projectorAddress);
                if (target == null)
                {
                    target = new GeoPrjFileFmp();
                    target.ProjectorAddress = projectorAddress;
                    geoPrjFile.Projector.Add(target);
                }
                // match LOGIN Node.
                if (nodeType == NodeTypes.LoginNode)
                {
                    // Each branch tries its keys in order and stops at the first match. A line
                    // that matches none of them falls through the remaining section checks, none
                    // of which applies, and is ignored.
                    match = PortRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Port = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = UserRegex.Match(strline);
                    if (match.Success)
                    {
                        // Both login credentials are stored after passing through
                        // IIACommonUtility.DeCryptText; the raw file text is not kept.
                        target.User2 = IIACommonUtility.DeCryptText(match.Groups[1].Value);
                        continue;
                    }
                    match = PassWordRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Password2 = IIACommonUtility.DeCryptText(match.Groups[1].Value);
                        continue;
                    }
                }
                // match PROJECTOR Node.
                if (nodeType == NodeTypes.ProjectorNode)
                {
                    // Major is checked before MajorVersion, but the '=' in each pattern keeps the
                    // two keys apart, so order does not change the result.
                    match = MajorRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Major = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = MinorRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Minor = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = MajorVersionRegex.Match(strline);
                    if (match.Success)
                    {
                        target.MajorVersion = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = MinorVersionRegex.Match(strline);
                    if (match.Success)
                    {
                        target.MinorVersion = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = PanelRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Panel = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = ScreenRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Screen = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = LAYOUT_XRegex.Match(strline);
                    if (match.Success)
                    {
                        target.LAYOUT_X = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = LAYOUT_YRegex.Match(strline);
                    if (match.Success)
                    {
                        target.LAYOUT_Y = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Grid_XRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Grid_X = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Grid_YRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Grid_Y = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Resol_XRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Resol_X = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Resol_YRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Resol_Y = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Tbl_XRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Tbl_X = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = Tbl_YRegex.Match(strline);
                    if (match.Success)
                    {
                        target.Tbl_Y = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                }
                // match FMP_XXX Node.
                if (nodeType == NodeTypes.FmpGeoNode)
                {
                    // hasNode is set by any line in the section once an address is known, even one
                    // holding neither key. A section with no lines after it leaves hasNode
                    // unchanged.
                    target.FMP_GEOMETRY.hasNode = true;
                    match = ControlModeRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_GEOMETRY.ControlMode = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = FilePathRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_GEOMETRY.FilePath = match.Groups[1].Value;
                        continue;
                    }
                }
                if (nodeType == NodeTypes.FmpBlackNode)
                {
                    target.FMP_BLACKLEVEL.hasNode = true;
                    match = ControlModeRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_BLACKLEVEL.ControlMode = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = FilePathRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_BLACKLEVEL.FilePath = match.Groups[1].Value;
                        continue;
                    }
                }
                if (nodeType == NodeTypes.FmpBlendingNode)
                {
                    target.FMP_EDGEBLENDING.hasNode = true;
                    match = ControlModeRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_EDGEBLENDING.ControlMode = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = FilePathRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_EDGEBLENDING.FilePath = match.Groups[1].Value;
                        continue;
                    }
                }
                if (nodeType == NodeTypes.FmpMaskingNode)
                {
                    target.FMP_MASKING.hasNode = true;
                    match = ControlModeRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_MASKING.ControlMode = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = FilePathRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_MASKING.FilePath = match.Groups[1].Value;
                        continue;
                    }
                }
                if (nodeType == NodeTypes.FmpColorNode)
                {
                    // The colour section reads FilePath_3Color and FilePath_7Color instead of
                    // FilePath, so a plain FilePath line here is ignored.
                    target.FMP_COLORMATCHING.hasNode = true;
                    match = ControlModeRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_COLORMATCHING.ControlMode = int.Parse(match.Groups[1].Value);
                        continue;
                    }
                    match = FilePath_3ColorRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_COLORMATCHING.FilePath3Color = match.Groups[1].Value;
                        continue;
                    }
                    match = FilePath_7ColorRegex.Match(strline);
                    if (match.Success)
                    {
                        target.FMP_COLORMATCHING.FilePath7Color = match.Groups[1].Value;
                        continue;
                    }
                }
            }

            return retCode;
        }

        //prj文件读取
        public static int LoadFile(string prjfilePath, out PrjsConfig geoPrjsFile)
        {
            int retCode = 0;
            // Unlike the other overload, the out value stays null when the file does not exist.
            geoPrjsFile = null;

            if (!System.IO.File.Exists(prjfilePath))
            {
                return -1;
            }

            // Parsing and mapping are done entirely by IniConfig. This method adds only the
            // existence check and always returns 0 once the file is found.
            var parser = new IniConfig();
            parser.Load(prjfilePath);
            geoPrjsFile = parser.MapTo<PrjsConfig>();
            return retCode;
        }

        //获取Node的健值
        public static int CheckLoadFileByNodeKey(string prjfilePath)
        {
            // Returns 0 when every GeoPrjFileFmp property marked "Check" appears as a key exactly
            // as many times as there are [PROJECTOR] headers. It returns -1 otherwise, or when the
            // file is missing, has no version keys, or has no key lines left.
            int retCode = 0;
            if (!System.IO.File.Exists(prjfilePath))
            {
                return -1;
            }
            int indexLine = 0;
            List<int> indexs = new List<int>();
            // Only [VERSION] and [PROJECTOR] headers change this state. Headers such as [LOGIN]
            // placed after [VERSION] leave it in the version state, so version keys under them are
            // collected too.
            NodeTypes nodeType = 0;
            List<string> lines = System.IO.File.ReadAllLines(prjfilePath).ToList();
            foreach (var line in lines)
            {
                // match Node.
                Match matchVersion = VERSIONRegex.Match(line);
                if (matchVersion.Success)
                {
                    nodeType = NodeTypes.VersionNode;
                }
                Match matchProjector = PROJECTORRegex.Match(line);
                if (matchProjector.Success)
                {
                    nodeType = NodeTypes.ProjectorNode;
                }
                // match VersionInfo.
                if (nodeType == NodeTypes.VersionNode)
                {
                    Match matchMajorVersion = MajorVersionRegex.Match(line);
                    if (matchMajorVersion.Success)
                    {
                        // Records the zero-based index of each version key line. They are used
                        // only to find the first and last such line.
                        indexs.Add(indexLine);
                    }
                    else
                    {
                        Match matchMinorVersion = MinorVersionRegex.Match(line);
                        if (matchMinorVersion.Success)
                        {
                            indexs.Add(indexLine);
                        }
                    }
                }
                indexLine++;
            }
            // Indices are added in line order, so after sorting the first and last entries are the
            // outer bounds of the range removed below.
            indexs.Sort();
            if (indexs.Count() <= 0)
            {
                return -1;
            }
            // Removes the whole inclusive span from the first to the last version key line,
            // including any lines between them. For example, keys at indices 1 and 2 give
            // RemoveRange(1, 2), which drops both lines. This keeps version keys from being
            // counted as projector keys.
            lines.RemoveRange(indexs[0], indexs[indexs.Count() - 1] - indexs[0] + 1);
            if (lines == null || lines.Count() <= 0)
            {
                return -1;
            }
            // Unlike the regex used elsewhere, this needs the line to equal "[PROJECTOR]" exactly,
            // so a header with surrounding spaces is not counted.
            int projectorCount = lines.Where(o => o.Equals(@"[PROJECTOR]")).Count();
            var propExists = lines.Where(x => x.Contains("=")).ToArray();
            if (propExists == null || propExists.Count() <= 0)
            {
                return -1;
            }

            // Key names are taken as the text before the first '=' from key lines in every
            // section. They are not trimmed, so "Resol_X = 1" yields "Resol_X " and will not match
            // a property name.
            string[] allProjectorNames = propExists.Select(x =>
                {
                    var temps = x.Split('=');
                    if (temps.Length <= 0)
                    {
                        return "";
                    }
                    return temps[0];
                }
            ).ToArray();

            // Only properties carrying PropAttribute with Prop equal to "Check" take part; every
            // other property is skipped.
            foreach (var property in typeof(GeoPrjFileFmp).GetProperties())
            {
                if (property.GetCustomAttribute<GarvoLio.Data.PropAttribute>() != null && property.GetCustomAttribute<GarvoLio.Data.PropAttribute>().Prop.Equals("Check"))
                {
                    //比较数量。是否一致
                    int allProjectorNameCount = allProjectorNames.Where(x => x.Equals(property.Name)).Count();
                    if (allProjectorNameCount != projectorCount)
                    {
                        retCode = -1;
                        break;
                    }
                }
            }

            return retCode;
        }
    }
}
