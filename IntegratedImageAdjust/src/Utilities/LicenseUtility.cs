/*
 * Checks, decodes and tracks product activation codes for this machine. It also shows or hides
 * licensed features to match. An activation code is Base64 text with an 8-character head and a
 * 12-character body. The body is put through AES-GCM with a key and nonce taken from SHA-512 over
 * the request code and head bytes, and the recovered bytes must repeat the head before a product
 * key and day counts are accepted. AppStart must run first: it reads the stored config and license
 * list, decides IsSuspended, and has ActivationTimeAnalyzer rewrite or drop each entry.
 * CheckLicense(callback), OpenLicense and CloseLicense then act on that shared static state, and
 * the machine is identified by a six-character password in the credential store.
 */
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;



namespace LorviZa.Utilities
{
    /// <summary>
    /// Working record for one decoded code: the raw head and body bytes, plus the product and day
    /// counts that GetActivationCodeStructMsg or GetDeActivationCodeStructTimes fill in.
    /// </summary>
    public class ActivationCodeStruct
    {

        /// <summary>
        /// Decoded head. Byte 0 marks activation or deactivation. Bytes 1 to 5 feed key derivation
        /// and must match the recovered bytes. Bytes 2 to 5 hold the two day counts in clear.
        /// </summary>
        public byte[] ParameterInfo;
        /// <summary>
        /// Decoded body. Byte 0 is mixed into the key, and bytes 1 to 8 are the eight protected
        /// bytes.
        /// </summary>
        public byte[] ActivationInfo;
        /// <summary>
        /// Filled in place with the 16-byte GCM tag by AesGcm256Encrypt.
        /// </summary>
        public byte[] Tag = new byte[16];

        /// <summary>
        /// Whole days after StartDateLocal, read as 16-bit big-endian values (0 to 65535). A value
        /// of zero is rejected by DateStringToDateTime.
        /// </summary>
        public int StartDays = 0;
        public int EndDays = 0;
        /// <summary>
        /// Three characters recovered from the body, or empty when the head comparison fails.
        /// </summary>
        public string Product = "";
        public ActivationCodeStruct() { }
    }

    /// <summary>
    /// Start and end dates plus the full product name of one license, as handed out by
    /// CheckLicense(reqCode, actCode) and GetExitActivationResultList.
    /// </summary>
    public class ActivationResult
    {
        
        /// <summary>
        /// Get start date
        /// </summary>
        public DateTime StartDate = new DateTime();
        /// <summary>
        /// Get due date
        /// </summary>
        public DateTime EndDate = new DateTime();
        
        /// <summary>
        /// Product Key 特徴
        /// </summary>
        public string Product = "";
        /// <summary>
        /// ActivationResult
        /// </summary>

        public ActivationResult() { }
    }

    /// <summary>
    /// All members are static, so the license list, config and callback are shared by every caller
    /// in the process.
    /// </summary>
    public class LicenseUtility
    {

        /// <summary>
        /// When false, CheckLicense opens nothing and OpenLicense and CloseLicense return without
        /// changing any feature.
        /// </summary>
        public static bool IsOpenLicense = true;

        /// <summary>
        /// Overwritten on each OpenLicense call. When true, opening the SIM license also clears
        /// IsHide3DSim.
        /// </summary>
        public static bool IsRedirectPage = true;

        public static string Waiting3DSimProjectPath = "";

        public static int MaxLicCount = 99;

        /// <summary>
        /// Set by AppStart. While true, CheckLicense opens nothing and every status query returns
        /// 3.
        /// </summary>
        public static bool IsSuspended = false;

        /// <summary>
        /// Apllication name to management password write to WCM
        /// </summary>
        private const string ApplicationName = "VssLicenseManager/Account";

        /// <summary>
        /// User name to management password write to WCM
        /// </summary>
        private const string UserName = "VssRC";

        /// <summary>
        /// 2023/1/1 00:00:00 of machine
        /// </summary>
        private static DateTime StartDateLocal = new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// Key of VSS-3D-SIM
        /// </summary>
        private static string KEYSIM = "VIS";

        /// <summary>
        /// Key of VSS Image Quality Adjustment
        /// </summary>
        private static string KEYISO = "IAO";

        /// <summary>
        /// Key of Color Adjustment
        /// </summary>
        private static string KEYCAP = "CAP";
        /// <summary>
        /// Key of Cloud Setup
        /// </summary>
        private static string KEYCLOUD = "CSO";

        /// <summary>
        /// Full license names. After analysis, LicenseActivationModel.LicenseName holds one of
        /// these, and OpenLicense and CloseLicense compare against them.
        /// </summary>
        public static string SIMPRONAME = "C_License_3d_sim";
        public static string ISOPRONAME = "C_License_Initial_setup";
        public static string CAPPRONAME = "C_ColorAdjustment";
        public static string CLOUDPRONAME = "C_License_Cloud_setup";

        /// <summary>
        /// Generate random class object
        /// </summary>
        private static Random random = new();
        /// <summary>
        /// Stored by CheckLicense(callback) and invoked with (opened, license name). It stays null
        /// until that call, so earlier opens and closes fire no callback.
        /// </summary>
        private static System.Action<bool, string> CtlLicenseCallBack = null;

        /// <summary>
        /// Maps the three-character key recovered from a code to its full name. A key missing from
        /// this table makes the code rejected.
        /// </summary>
        public static Dictionary<string, string> ProductKeyTables = new()
        {
            { KEYSIM, SIMPRONAME},
            { KEYISO, ISOPRONAME},
            { KEYCAP, CAPPRONAME},
            { KEYCLOUD, CLOUDPRONAME}
        };

        /// <summary>
        /// Builds one result per license name from the entries that have an activation code.
        /// Requires AppStart to have run so the list is not null.
        /// </summary>
        public static Dictionary<string,ActivationResult> GetExitActivationResultList()
        {
            Dictionary<string, ActivationResult> exitActivationResultList = new();
            for (int i =0; i< LicenseActivationModels.Count; i++)
            {
                if (!string.IsNullOrEmpty(LicenseActivationModels[i].ActivationCode))
                {
                    // The first entry seen for a name is copied as it is.
                    if (!exitActivationResultList.ContainsKey(LicenseActivationModels[i].LicenseName))
                    {
                        ActivationResult tempActivationResult = new ActivationResult();
                        tempActivationResult.Product = LicenseActivationModels[i].LicenseName;
                        tempActivationResult.StartDate = Convert.ToDateTime(LicenseActivationModels[i].StartDate);
                        tempActivationResult.EndDate = Convert.ToDateTime(LicenseActivationModels[i].EndDate);
                        exitActivationResultList.Add(LicenseActivationModels[i].LicenseName, tempActivationResult);
                    }else
                    {
                        ActivationResult tempActivationResult = exitActivationResultList[LicenseActivationModels[i].LicenseName];
                        DateTime tempStartDate = Convert.ToDateTime(LicenseActivationModels[i].StartDate);
                        // A later duplicate replaces the kept one only if it starts strictly
                        // earlier, taking its end date too. For example, with entries starting on
                        // day 10 and day 5, the day-5 entry and its own end date are kept, and
                        // equal starts keep the first.
                        if (tempActivationResult.StartDate > tempStartDate)
                        {
                            tempActivationResult.Product = LicenseActivationModels[i].LicenseName;
                            tempActivationResult.StartDate = Convert.ToDateTime(LicenseActivationModels[i].StartDate);
                            tempActivationResult.EndDate = Convert.ToDateTime(LicenseActivationModels[i].EndDate);
                        }
                    }
                }
            }
            return exitActivationResultList;
        }


        /// <summary>
        /// Days of an activation code to Date (DateTime)
        /// </summary>
        /// <param name="activationCodeStruct"></param>
        /// <returns></returns>
        private static ActivationResult? DateStringToDateTime(ActivationCodeStruct activationCodeStruct)
        {
            // Returns null for a missing struct or a non-positive day count, so the earliest start
            // accepted is one day after StartDateLocal.
            if (activationCodeStruct == null)
            {
                return null;
            }
            if(activationCodeStruct.StartDays <= 0 || activationCodeStruct.EndDays <= 0)
            {
                return null;
            }
            int startDays = activationCodeStruct.StartDays;
            int endDays = activationCodeStruct.EndDays;

            // The catch turns any exception from building the dates into a null result.
            try
            {
                ActivationResult startAndEndDateDateTime = new ActivationResult()
                {
                    StartDate = GetDateTimeByDays(startDays),
                    EndDate = GetDateTimeByDays(endDays)
                };
                return startAndEndDateDateTime;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Holds cks, where cks[0] is the last start time and cks[1] is the last exit time or the
        /// fixed default. Set by AppStart, and AppExit needs it non-null.
        /// </summary>
        public static LicenseConfigModel LicenseConfigModel = null;

        /// <summary>
        /// Null until AppStart, which leaves it as a list (empty if nothing was read). CloseLicense
        /// and GetExitActivationResultList index it with no null check.
        /// </summary>
        public static List<LicenseActivationModel> LicenseActivationModels = null;

        private static Dictionary<string,string> ReplaceTables = new()
        {
            {"0","G" },//  '0' -> 'G'   '1' -> 'H'    '2' -> 'J'   '3' -> 'K'   '4' -> 'L'
            {"1","H"},
            {"2","J"},
            {"3","K"},
            {"4","L"},

            {"5","M" },//  '5' -> 'M'   '6' -> 'N'    '7' -> 'P'   '8' -> 'Q'   '9' -> 'R'
            {"6","N"},
            {"7","P"},
            {"8","Q"},
            {"9","R"},

        };

        /// <summary>
        /// Swaps each digit for the letter in ReplaceTables. All replacement values are letters
        /// that are not keys, so one pass gives the same result in any enumeration order, e.g.
        /// "A10" becomes "AHG".
        /// </summary>
        private static string ReplaceKey(string input)
        {
            foreach (var key in ReplaceTables.Keys)
            {
                input = input.Replace(key, ReplaceTables[key]);
            }
            return input;
        }

        /// <summary>
        /// To calculate hash by sha256 algorithm
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string ComputeSha256Hash(string input)
        {
            // Lowercase hex of the 32-byte digest, giving 64 characters.
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                byte[] tags = sha256.ComputeHash(bytes);
                StringBuilder builder = new();
                for (int i = 0; i < tags.Length; i++)
                {
                    builder.Append(tags[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Machine identity. The first call on a machine creates six random uppercase letters or
        /// digits and saves them under ApplicationName/UserName. Later calls return the stored
        /// value, and every request code made here starts with it.
        /// </summary>
        private static string GetComputerCredentialPassword()
        {
            string computerCredentialPassword = CredentialHelper.ReadCredential(ApplicationName, UserName);

            if (string.IsNullOrEmpty(computerCredentialPassword))
            {
                // If the read gave null, string concatenation treats it as empty, so the result is
                // six characters.
                for (int i = 0; i < 6; i++)
                {
                    computerCredentialPassword += GenerateAlphaNumericUpperChar();
                }
                CredentialHelper.WriteCredential(ApplicationName, UserName, computerCredentialPassword);
            }
            return computerCredentialPassword;
        }

        /// <summary>
        /// To calculate hash by sha512 algorithm
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string ComputeSha512Hash(string input)

        {
            // Lowercase hex of the 64-byte digest, giving 128 characters.
            using (SHA512 sha256 = SHA512.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                byte[] tags = sha256.ComputeHash(bytes);
                StringBuilder builder = new();
                for (int i = 0; i < tags.Length; i++)
                {
                    builder.Append(tags[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// To calculate hash by sha512 algorithm
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static byte[] ComputeSha512Hash(byte[] bytes)
        {
            // Raw 64-byte digest. Code derivation takes bytes 0 to 31 as the AES key and bytes 32
            // to 43 as the nonce.
            using (SHA512 sha256 = SHA512.Create())
            {
                return sha256.ComputeHash(bytes);
            }
        }


        /// <summary>
        /// Must run before any other license call.
        /// </summary>
        public static void AppStart()
        {
            LicenseConfigModel? tempLicenseConfigModel = Utilities.ReadLicenseConfig();

            // No stored config is treated as a first run: no suspension check is made and no
            // license list is read.
            if (tempLicenseConfigModel == null)
            {
                tempLicenseConfigModel = new LicenseConfigModel();
            }
            else
            {
                IsSuspended = false;
                try
                {
                    // cks[0] was written by GetUtcNow with a trailing Z, so parsing gives a local
                    // time that can be compared with DateTime.Now. A clock set earlier than the
                    // last recorded start suspends licensing.
                    DateTime systemUtcLastRunTime = Convert.ToDateTime(tempLicenseConfigModel.cks[0]);
                    // Parsed only so that a malformed exit value also fails into the catch below.
                    DateTime systemUtcLastExitTime = Convert.ToDateTime(tempLicenseConfigModel.cks[1]);
                    if(DateTime.Now< systemUtcLastRunTime)
                    {
                        IsSuspended = true;
                    }
                }
                catch(Exception ex)
                {
                    // Any parse failure, including a missing cks entry, suspends licensing.
                    IsSuspended = true;
                }

                // A locked license file suspends licensing and leaves the list unread, so it
                // becomes an empty list below.
                if (Utilities.IsLicenseFileLocked())
                {
                    IsSuspended = true;
                }else
                {
                    LicenseActivationModels = Utilities.ReadLicenseActivationConfig();
                }
            }

            // Records this start as the newest run time and resets the exit slot to the fixed
            // default until AppExit overwrites it.
            tempLicenseConfigModel.cks[0] = GetUtcNow();
            tempLicenseConfigModel.cks[1] = GetUtcDefault();

            LicenseConfigModel = tempLicenseConfigModel;
            // Written at once, so the start time is stored even if the app never reaches AppExit.
            Utilities.WriteLicenseConfig(tempLicenseConfigModel);
            if (LicenseActivationModels == null)
            {
                LicenseActivationModels = new List<LicenseActivationModel>();
            }
            // Rewrites each entry's name and dates from its own code and removes entries whose
            // codes fail.
            ActivationTimeAnalyzer(LicenseActivationModels);
        }

        public static void AppExit()
        {
            // Records the exit time in the config kept since AppStart.
            LicenseConfigModel.cks[1] = GetUtcNow();
            Utilities.WriteLicenseConfig(LicenseConfigModel);
        }

        /// <summary>
        /// Opens every license stored for this machine whose dates cover today. The callback is
        /// stored first so that OpenLicense can report through it; it is also stored when
        /// suspended, even though nothing is opened then.
        /// </summary>
        public static void CheckLicense(Action<bool, string> callback)
        {
            string computerCredentialPassword = GetComputerCredentialPassword();
            CtlLicenseCallBack = callback;
            if (IsOpenLicense && !IsSuspended)
            {
                if (LicenseActivationModels != null)
                {
                    for (int i = 0; i < LicenseActivationModels.Count; i++)
                    {
                        var license = LicenseActivationModels[i];
                        // Entries made on another machine carry a different six-character prefix
                        // and are skipped. This Substring sits outside the try, so each stored
                        // request code must have at least six characters.
                        string requestCode = license.RequestCode.Substring(0, 6);
                        if (computerCredentialPassword.Equals(requestCode))
                        {
                            if (license.ActivationCode != "")
                            {
                                try
                                {
                                    // ActivationTime is an invariant-culture string. A parse
                                    // failure lands in the empty catch, so that entry is simply
                                    // not opened.
                                    DateTime licenseActivationTime = DateTime.Parse(license.ActivationTime, System.Globalization.CultureInfo.InvariantCulture);
                                    DateTime licenseStartTime = license.StartDate;
                                    DateTime licenseEndTime = license.EndDate;
                                    // An activation recorded later than the current UTC instant
                                    // means the clock moved back, and the entry is ignored.
                                    if (licenseActivationTime > DateTimeOffset.UtcNow)
                                    {
                                        continue;
                                    }
                                    // The window is inclusive on both ends by calendar date. For
                                    // example, a start on day 5 and an end on day 10 open the
                                    // license on day 5 through day 10.
                                    if (licenseStartTime.Date <= DateTime.Now.Date)
                                    {
                                        if (licenseEndTime.Date >= DateTime.Now.Date)
                                        {
                                            // Opens without redirect. Two current entries for the
                                            // same license open it twice and fire the callback
                                            // twice.
                                            OpenLicense(license, false);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <param name="license"></param>
        /// <param name="isRedirectPage"></param>
        public static void OpenLicense(LicenseActivationModel license, bool isRedirectPage)
        {
            // Stored before the IsOpenLicense check, so it changes even when nothing is opened.
            IsRedirectPage = isRedirectPage;
            if (!IsOpenLicense)
            {
                return;
            }

            // A license name matches at most one of the four branches below.
            if (SIMPRONAME.Equals(license.LicenseName))
            {
                GlobalRecentlyOpenedService.Instance.Is3DSimVisibility = Visibility.Visible;
                WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NavigationItemVisibility);
                if (CtlLicenseCallBack != null)
                {
                    CtlLicenseCallBack(true, SIMPRONAME);
                }
                if (IsRedirectPage)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim = false;
                }
            }
            // The cloud license only unhides the cloud view and fires no callback.
            if (CLOUDPRONAME.Equals(license.LicenseName))
            {
                // Show Cloud IQA
                VssCloudInfo.Instance.IsHide = false;
            }

            if (ISOPRONAME.Equals(license.LicenseName))
            {
                // Refresh Initial setup interface license
                WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NotifyLicenseRegistrationStatus); 
                if (CtlLicenseCallBack != null)
                {
                    CtlLicenseCallBack(true, ISOPRONAME);
                }
            }
            if (CAPPRONAME.Equals(license.LicenseName))
            {
                // Refresh color adjustment interface license
                WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NotifyLicenseColorAdjustPlugin);
                
                if (CtlLicenseCallBack != null)
                {
                    CtlLicenseCallBack(true, CAPPRONAME);
                }
            }
        }
        /// <param name="license"></param>
        public static void CloseLicense(LicenseActivationModel license)
        {
            // Maps the license name to its known constant. An unknown non-empty name leaves the
            // key empty, and the check below then does nothing.
            string licenseNameKey = string.Empty;
            if (SIMPRONAME.Equals(license.LicenseName))
            {
                licenseNameKey = SIMPRONAME;
            }
            else if (ISOPRONAME.Equals(license.LicenseName))
            {
                licenseNameKey = ISOPRONAME;
            }
            else if (CAPPRONAME.Equals(license.LicenseName))
            {
                licenseNameKey = CAPPRONAME;
            }
            else if (CLOUDPRONAME.Equals(license.LicenseName))
            {
                licenseNameKey = CLOUDPRONAME;
            }
            if (!IsOpenLicense)
            {
                return;
            }
            if (licenseNameKey.Equals(license.LicenseName))
            {
                string computerCredentialPassword = GetComputerCredentialPassword();


                // A license stays open if another entry for the same name is still current on this
                // machine.
                bool isSameLicense = false;
                for (int i = 0; i < LicenseActivationModels.Count; i++)
                {
                    // Reference comparison, so the entry being closed is skipped even when another
                    // entry has equal values.
                    if (LicenseActivationModels[i] == license)
                    {
                        continue;
                    }
                    // Only entries that have an activation code and no deactivation code count.
                    if ( LicenseActivationModels[i].ActivationCode != "" &&  LicenseActivationModels[i].DeActivationCode == "" &&  licenseNameKey.Equals(LicenseActivationModels[i].LicenseName))
                    {
                        try
                        {
                            // Inside the try, so a request code shorter than six characters just
                            // skips the entry.
                            string requestCode = LicenseActivationModels[i].RequestCode.Substring(0, 6);
                            if (!computerCredentialPassword.Equals(requestCode))
                            {
                                continue;
                            }
                            DateTime licenseActivationTime = DateTime.Parse(LicenseActivationModels[i].ActivationTime, System.Globalization.CultureInfo.InvariantCulture);
                            DateTime licenseStartTime = LicenseActivationModels[i].StartDate;
                            DateTime licenseEndTime = LicenseActivationModels[i].EndDate;
                            if (licenseActivationTime > DateTimeOffset.UtcNow)
                            {
                                continue;
                            }
                            if (licenseStartTime.Date <= DateTime.Now.Date)
                            {
                                if (licenseEndTime.Date >= DateTime.Now.Date)
                                {
                                    isSameLicense = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                if (isSameLicense)
                {
                    return;
                }
                // Reverses what OpenLicense did for the same name.
                if (SIMPRONAME.Equals(licenseNameKey))
                {
                    GlobalRecentlyOpenedService.Instance.Is3DSimVisibility = Visibility.Collapsed;
                    WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.NavigationItemVisibility);

                }else if (ISOPRONAME.Equals(licenseNameKey))
                {
                     WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.NotifyLicenseRegistrationStatus);
                }else if (CAPPRONAME.Equals(licenseNameKey))
                {
                    WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.NotifyLicenseColorAdjustPlugin);
                }else if (CLOUDPRONAME.Equals(licenseNameKey))
                {
                    // Hidden Cloud IQA
                    VssCloudInfo.Instance.IsHide = true;
                    // Closing the cloud license also logs the user out when login data is saved.
                    if (!string.IsNullOrEmpty(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.UserInfoJson)){
                        LoginHelper.UserLogout();
                    }
                    
                }

                // Fired once per actual close, with opened set to false.
                if (CtlLicenseCallBack != null)
                {
                    CtlLicenseCallBack(false, licenseNameKey);
                }
            }
        }



        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static bool CheckLicenseDateTimeActivationState(DateTime startTime,DateTime endTime)
        {
            {
                // Same inclusive calendar-date window as CheckLicense, with times of day ignored.
                if (startTime.Date <= DateTime.Now.Date)
                {
                    if (endTime.Date >= DateTime.Now.Date)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check Activation Code
        /// </summary>
        /// <param name="reqCode"></param>
        /// Request Code
        /// <param name="actCode"></param>
        /// Activation Code
        /// <returns></returns>
        public static ActivationResult? CheckLicense(string reqCode, string actCode)
        {
            // Returns the full product name and dates when actCode belongs to reqCode, or null for
            // a bad format, failed match, unknown product or bad day counts.
            ActivationCodeStruct? activationCodeStruct = GetActivationCodeStruct(actCode);
            if (activationCodeStruct == null)
            {
                return null;
            }
            // Fills Product, StartDays and EndDays only when the recovered bytes match the head.
            // Otherwise Product stays empty.
            GetActivationCodeStructMsg(reqCode, activationCodeStruct);
            if (activationCodeStruct.Product != "")
            {
                string productKey = GetActivationProductKey(activationCodeStruct);
                if(ProductKeyTables.ContainsKey(productKey))
                {
                    ActivationResult? licenseDate = DateStringToDateTime(activationCodeStruct);
                    if(licenseDate == null)
                    {
                        return null;
                    }
                    licenseDate.Product = ProductKeyTables[productKey];
                    return licenseDate;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// To generate Request code from the computer credential password and three random characters
        /// </summary>
        /// <returns></returns>
        public static string GetRequestCode()
        {
            // Six stored characters plus three random ones give nine characters. Code derivation
            // relies on this length: 9 request bytes, 1 body byte and 5 head bytes exactly fill
            // its 15-byte buffer.
            string requestCode = GetComputerCredentialPassword();
            for(int i = 0; i < 3; i++)
            {
                requestCode += GenerateAlphaNumericUpperChar();
            }
            return requestCode;
        }

        /// <summary>
        /// To extract the parameter of activation code
        /// </summary>
        /// <param name="actCode"></param>
        /// <returns></returns>
        public static ActivationCodeStruct? GetActivationCodeStruct(string actCode)
        {
            // Twenty characters split into 8 Base64 characters (6 bytes) and 12 Base64 characters
            // (9 bytes).
            if (actCode.Length != 20)
            {
                return null;
            }
            // Base64Decode returns null on malformed text, which is rejected here.
            byte[]? ParameterInfo = Base64Decode(actCode.Substring(0, 8));
            if (ParameterInfo == null || ParameterInfo.Length == 0)
            {
                return null;
            }
            // The first head byte must be the activation marker, which GetActivationProductKey
            // checks again.
            if (ParameterInfo[0] != 0x41)
            {
                return null;
            }

            byte[] ActivationInfo = Base64Decode(actCode.Substring(8, 12));
            if (ActivationInfo == null || ActivationInfo.Length == 0)
            {
                return null;
            }
            ActivationCodeStruct activationCodeStruct = new ActivationCodeStruct()
            {
                ParameterInfo = ParameterInfo,
                ActivationInfo = ActivationInfo,
            };
            return activationCodeStruct;
        }

        /// <summary>
        /// To extract the parameter of deactivation code
        /// </summary>
        /// <param name="deActCode"></param>
        /// <returns></returns>
        public static ActivationCodeStruct? GetDeActivationCodeStruct(string deActCode)
        {
            // A 28-character code is the 8-character head followed by 20 characters from a 15-byte
            // block. This reads the block's first 6 bytes from characters 8 to 15 and its last 9
            // bytes from the final 12.
            if (deActCode.Length != 28)
            {
                return null;
            }
            byte[]? ParameterInfo = Base64Decode(deActCode.Substring(8, 8));
            if (ParameterInfo == null || ParameterInfo.Length == 0)
            {
                return null;
            }
            if (ParameterInfo[0] != 0x44)
            {
                return null;
            }

            byte[] ActivationInfo = Base64Decode(deActCode.Substring(16, 12));
            if (ActivationInfo == null || ActivationInfo.Length == 0)
            {
                return null;
            }
            ActivationCodeStruct activationCodeStruct = new ActivationCodeStruct()
            {
                ParameterInfo = ParameterInfo,
                ActivationInfo = ActivationInfo,
            };
            return activationCodeStruct;
        }


        /// <summary>
        /// To extract the start and end days of deactivation code
        /// </summary>
        /// <param name="deActCode"></param>
        /// <returns></returns>
        public static ActivationCodeStruct? GetDeActivationCodeStructTimes(string deActCode)
        {
            // Reads only the clear head, so the dates are available without the request code.
            if (deActCode.Length != 28)
            {
                return null;
            }
            byte[]? ParameterInfo = Base64Decode(deActCode.Substring(0, 8));
            if (ParameterInfo == null || ParameterInfo.Length == 0)
            {
                return null;
            }

            if (ParameterInfo[0] != 0x44)
            {
                return null;
            }
            ActivationCodeStruct activationCodeStruct = new ActivationCodeStruct()
            {
                StartDays = (ParameterInfo[2] << 8) | ParameterInfo[3],
                EndDays = (ParameterInfo[4] << 8) | ParameterInfo[5],
            };
            return activationCodeStruct;
        }
        public static void GetDeActivationCodeStructMsg(string requestCode, ActivationCodeStruct activationCodeStruct)
        {
            
        }

        /// <summary>
        /// Derives the key and nonce from the request code and the code, then recovers the eight
        /// protected bytes. It writes the product and days into the struct only if those bytes
        /// repeat the head.
        /// </summary>
        public static void GetActivationCodeStructMsg(string requestCode, ActivationCodeStruct activationCodeStruct)
        {

            Byte[] bytesRequestCode = Encoding.UTF8.GetBytes(requestCode);
            Byte[] bytesInfo = new Byte[15];
            int index = 0;
            // Buffer layout: the request code bytes, then body byte 0, then head bytes 1 to 5. A
            // nine-character request code fills all 15 bytes, and one longer than 9 bytes makes
            // Array.Copy throw.
            Array.Copy(bytesRequestCode, 0, bytesInfo, index, bytesRequestCode.Length);
            index = bytesRequestCode.Length;
            Array.Copy(activationCodeStruct.ActivationInfo, 0, bytesInfo, index, 1);
            index = index + 1;
            Array.Copy(activationCodeStruct.ParameterInfo, 1, bytesInfo, index, 5);

            bytesInfo = ComputeSha512Hash(bytesInfo);

            Byte[] bytesKey = new Byte[32];
            Byte[] bytesIV = new Byte[12];
            Byte[] bytesCode = new Byte[8];

            // First 32 hash bytes become the AES-256 key, and the next 12 become the GCM nonce.
            Array.Copy(bytesInfo, 0, bytesKey, 0, 32);
            Array.Copy(bytesInfo, 32, bytesIV, 0, 12);

            Array.Copy(activationCodeStruct.ActivationInfo, 1, bytesCode, 0, 8);

            // GCM encryption XORs a counter keystream, so running it over bytes made with the same
            // key and nonce gives the original bytes back.
            bytesCode = AesGcm256Encrypt(bytesCode, bytesKey, bytesIV, ref activationCodeStruct.Tag);

            Byte[] headParameterInfo = new Byte[5];
            Array.Copy(activationCodeStruct.ParameterInfo, 1, headParameterInfo, 0, 5);

            // Cleared first, so any mismatch leaves Product empty for the caller to test.
            activationCodeStruct.Product = "";

            bool isPValid = true;
            // Recovered bytes 0 to 4 must equal head bytes 1 to 5. A wrong request code gives a
            // different keystream, and the comparison then fails.
            for (int i = 0; i < headParameterInfo.Length; i++)
            {
                if (bytesCode[i] != headParameterInfo[i])
                {
                    isPValid = false;
                    break;
                }
            }
            if (isPValid)
            {
                // Bytes 5 to 7 are the product key characters. Bytes 1 to 4 give the day counts,
                // and since they just matched head bytes 2 to 5, these are the same days a
                // deactivation code carries in clear.
                activationCodeStruct.Product = "" + (char)bytesCode[5] + (char)bytesCode[6] + (char)bytesCode[7];
                activationCodeStruct.StartDays = (bytesCode[1] << 8) | bytesCode[2];
                activationCodeStruct.EndDays = (bytesCode[3] << 8) | bytesCode[4];
            }
        }

        /// <summary>
        /// To get Product Key
        /// </summary>
        /// <param name="activationCodeStruct"></param>
        /// <param name="isDeAct"></param>
        /// <returns></returns>
        public static string GetActivationProductKey(ActivationCodeStruct activationCodeStruct,bool isDeAct = false)
        {
            // Returns the product key only if it is non-empty, the head marker fits the mode
            // chosen by isDeAct, and ProductKeyTables knows the key. Otherwise it returns an empty
            // string. ParameterInfo must be set whenever Product is non-empty.
            if (activationCodeStruct == null || activationCodeStruct.Product == "")
            {
                return "";
            }
            if (!isDeAct)
            {
                if (activationCodeStruct.ParameterInfo[0] != 0x41)
                {
                    return "";
                }
            }
            else
            {
                if (activationCodeStruct.ParameterInfo[0] != 0x44)
                {
                    return "";
                }
            }
            string productKey = activationCodeStruct.Product;
            if (ProductKeyTables.Keys.Contains(productKey))
            {
                return productKey;
            }
            return ""; 
        }

        /// <summary>
        /// To generate Deactivation from request code and activation code
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="activationCode"></param>
        /// <returns></returns>
        public static string GetDeActivationCode(string requestCode, string activationCode)
        {
            // Builds a 28-character deactivation code. The body is the activation head bytes 1 to
            // 5 plus the first 9 request code bytes, protected with the same key derivation used
            // for activation. It returns an empty string if the activation code cannot be parsed.
            ActivationCodeStruct? activationCodeStruct = GetActivationCodeStruct(activationCode);
            if (activationCodeStruct == null)
            {
                return string.Empty;
            }
            Byte[] bytesRequestCode = Encoding.UTF8.GetBytes(requestCode);
            Byte[] bytesInfo = new Byte[15];
            int index = 0;
            Array.Copy(bytesRequestCode, 0, bytesInfo, index, bytesRequestCode.Length);
            index = bytesRequestCode.Length;
            Array.Copy(activationCodeStruct.ActivationInfo, 0, bytesInfo, index, 1);
            index = index + 1;
            Array.Copy(activationCodeStruct.ParameterInfo, 1, bytesInfo, index, 5);

            bytesInfo = ComputeSha512Hash(bytesInfo);

            Byte[] bytesKey = new Byte[32];
            Byte[] bytesIV = new Byte[12];
            Byte[] bytesData = new Byte[14];

            Array.Copy(bytesInfo, 0, bytesKey, 0, 32);
            Array.Copy(bytesInfo, 32, bytesIV, 0, 12);

            Array.Copy(activationCodeStruct.ParameterInfo, 1, bytesData, 0, 5);
            // Copies exactly nine bytes, so requestCode must be at least nine bytes long.
            Array.Copy(bytesRequestCode, 0, bytesData, 5, 9);

            bytesData = AesGcm256Encrypt(bytesData, bytesKey, bytesIV, ref activationCodeStruct.Tag);

            Byte[] bytesCode = new Byte[15];
            Byte[] head = new Byte[6];
            // Body byte 0 is carried over unprotected, and the 14 protected bytes follow, giving
            // 15 bytes and 20 Base64 characters.
            bytesCode[0] = activationCodeStruct.ActivationInfo[0];
            Array.Copy(bytesData, 0, bytesCode, 1, 14);

            string code1 = Base64Encode(bytesCode);

            // The head gets the deactivation marker, a fixed byte, and the activation day counts
            // copied unchanged. Its 6 bytes give 8 Base64 characters, for 28 characters in all.
            head[0] = 0x44;
            head[1] = 0x01;
            head[2] = activationCodeStruct.ParameterInfo[2];
            head[3] = activationCodeStruct.ParameterInfo[3];
            head[4] = activationCodeStruct.ParameterInfo[4];
            head[5] = activationCodeStruct.ParameterInfo[5];

            return Base64Encode(head) + code1;
        }


        /// <param name="requestCode"></param>
        /// <returns></returns>
        public static LicenseActivationModel CreateDefaultLicenseActivationModel(string requestCode)
        {
            // Placeholder entry with "---" as its name and DateTime.MinValue dates. It has no
            // activation code until one is added.
            LicenseActivationModel licenseActivationModel = new LicenseActivationModel()
            {
                RequestCode = requestCode,
                LicenseName = "---",
                StartDate = new DateTime(),
                EndDate = new DateTime()
            };
            return licenseActivationModel;
        }

        /// <summary>
        /// Status codes: 3 means suspended, another machine, a future activation time, an end
        /// before its start, or a parse error. 0 means current, 1 means not started yet, 2 means
        /// expired, 4 means deactivated with no activation code, and -1 means no codes at all.
        /// </summary>
        public static int GetLicenseModelStatusFormLicenseActivationModel(LicenseActivationModel licenseActivation)
        {
            if (IsSuspended)
            {
                return 3;
                        }
            string computerCredentialPassword = GetComputerCredentialPassword();
            // This Substring sits outside the try, so the stored request code must have at least
            // six characters.
            string requestCode = licenseActivation.RequestCode.Substring(0,6);
            if (!computerCredentialPassword.Equals(requestCode))
            {
                return 3;
            }
            if (licenseActivation.ActivationCode != "")
            {
                try
                {
                    DateTime licenseActivationTime = DateTime.Parse(licenseActivation.ActivationTime, System.Globalization.CultureInfo.InvariantCulture);
                    DateTime licenseStartTime = licenseActivation.StartDate;
                    DateTime licenseEndTime = licenseActivation.EndDate;
                    if(licenseActivationTime > DateTimeOffset.UtcNow)
                    {
                        return 3;
                    }
                    if(licenseEndTime.Date < licenseStartTime.Date)
                    {
                        return 3;
                    }
                    if (licenseStartTime.Date <= DateTime.Now.Date && licenseEndTime.Date >= DateTime.Now.Date)
                    {
                        return 0;
                    }
                    if(licenseStartTime.Date > DateTime.Now.Date)
                    {
                        // For example, a start tomorrow and an end next week return 1. The full
                        // EndDate is compared with today's midnight here.
                        if(licenseEndTime > DateTime.Now.Date)
                        {
                            return 1;
                        }
                    }
                    if(licenseEndTime.Date < DateTime.Now.Date)
                    {
                        return 2;
                    }
                }
                catch (Exception ex)
                {
                    return 3;
                }
            }
            // Reached only when the activation code is empty, or when no date branch above
            // returned.
            if (licenseActivation.DeActivationCode != "")
            {
                return 4;
            }
            return -1;
        }


        /// <summary>
        /// Takes a full license name such as SIMPRONAME, not a three-character key. Returns true if
        /// any entry with that name is current on this machine.
        /// </summary>
        public static bool GetLicenseStateByLicenseNameWordKey(string licenseNameWordKey)
        {
            if (LicenseActivationModels == null || LicenseActivationModels.Count <= 0)
            {
                return false;
            }

            string computerCredentialPassword = GetComputerCredentialPassword();

            foreach (var license in LicenseActivationModels)
            {
                if (license.LicenseName.Equals(licenseNameWordKey) && license.ActivationCode != "")
                {
                    try
                    {
                        // Inside the try, so a short request code skips the entry instead of
                        // throwing.
                        string requestCode = license.RequestCode.Substring(0, 6);
                        if (!computerCredentialPassword.Equals(requestCode))
                        {
                            continue;
                        }
                        DateTime licenseActivationTime = DateTime.Parse(license.ActivationTime, System.Globalization.CultureInfo.InvariantCulture);
                        DateTime licenseStartTime = license.StartDate;
                        DateTime licenseEndTime = license.EndDate;
                        if (licenseActivationTime > DateTimeOffset.UtcNow)
                        {
                            continue;
                        }
                        if (licenseStartTime.Date <= DateTime.Now.Date)
                        {
                            if (licenseEndTime.Date >= DateTime.Now.Date)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            return false;
        }

        /// <param name="licenseActivationModels"></param>
        private static void ActivationTimeAnalyzer(List<LicenseActivationModel> licenseActivationModels)
        {
            // Blank request codes mark entries for removal. The entries are removed only after the
            // loop, because changing a list during foreach would throw.
            foreach(var licenseActivationModel in licenseActivationModels)
            {
                ActivationTimeAnalyzer(licenseActivationModel);
            }
            licenseActivationModels.RemoveAll(item => item.RequestCode == "");
        }


        /// <summary>
        /// For an activation code, replaces the entry's name and dates with those decoded from the
        /// code, and blanks RequestCode on any failure so the caller removes the entry. For a
        /// deactivation code, only updates the dates and never marks the entry. Entries with
        /// neither code are left unchanged.
        /// </summary>
        private static void ActivationTimeAnalyzer(LicenseActivationModel licenseActivationModel)
        {
            ActivationResult activationResult = null;
            if (licenseActivationModel.ActivationCode != "")
            {
                ActivationCodeStruct? activationCodeStruct = GetActivationCodeStruct(licenseActivationModel.ActivationCode);
                if (activationCodeStruct == null)
                {
                    licenseActivationModel.RequestCode = "";
                    return;
                }

                GetActivationCodeStructMsg(licenseActivationModel.RequestCode, activationCodeStruct);
                if (activationCodeStruct.Product == "")
                {
                    licenseActivationModel.RequestCode = "";
                    return;
                }

                string productKey = GetActivationProductKey(activationCodeStruct);
                if (!ProductKeyTables.ContainsKey(productKey))
                {
                    licenseActivationModel.RequestCode = "";
                    return;
                }
                // The stored name is overwritten with the one taken from the code itself.
                licenseActivationModel.LicenseName = ProductKeyTables[productKey];

                activationResult = DateStringToDateTime(activationCodeStruct);
                if (activationResult == null)
                {
                    licenseActivationModel.RequestCode = "";
                    return;
                }
                licenseActivationModel.StartDate = activationResult.StartDate;
                licenseActivationModel.EndDate = activationResult.EndDate;
            }
            else if(licenseActivationModel.DeActivationCode != "")
            {
                // Uses the clear head only, because the deactivation body is not checked here.
                ActivationCodeStruct? activationCodeStruct = GetDeActivationCodeStructTimes(licenseActivationModel.DeActivationCode);
                if(activationCodeStruct == null)
                {
                    return;
                }

                activationResult = DateStringToDateTime(activationCodeStruct);
                if (activationResult == null)
                {
                    return;
                }
                licenseActivationModel.StartDate = activationResult.StartDate;
                licenseActivationModel.EndDate = activationResult.EndDate;
            }
        }


        /// <summary>
        /// To Base64 a text
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        private static string Base64Encode(string plainText)
        {
            // UTF-8 bytes of the text, then Base64.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// To Base64 bytes
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        private static string Base64Encode(byte[] plainText)
        {
            return Convert.ToBase64String(plainText);
        }

        /// <summary>
        /// To decode bytes from the base64 format string
        /// </summary>
        /// <param name="base64EncodedData"></param>
        /// <returns></returns>
        private static byte[]? Base64Decode(string base64EncodedData)
        {
            // Returns null on malformed input instead of throwing. Every 4 characters give 3
            // bytes, so 8 characters give 6 bytes and 12 give 9.
            try
            {
                return Convert.FromBase64String(base64EncodedData);
            }catch (Exception) 
            {
                return null;
            }
        }

        /// <summary>
        /// To generate number or char
        /// </summary>
        /// <returns></returns>
        private static char GenerateAlphaNumericUpperChar()
        {
            // Rejection sampling from 0 to 127. Thirty-six of the 128 values are accepted, so each
            // call takes about 3.6 draws on average, and each accepted character is equally
            // likely.
            do
            {
                char ch = (char)random.Next(0, 128);
                if (ch >= '0' && ch <= '9')
                {
                    return ch;
                }
                if (ch >= 'A' && ch <= 'Z')
                {
                    return ch;
                }
            } while (true);
        }

        /// <summary>
        /// To encrypt a string by using AES-GCM
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        private static string AesGcm256Encrypt(string text, string key, string iv)
        {
            // key and iv are UTF-8 encoded, so their byte lengths must be a valid AES key size and
            // nonce size. The tag is discarded, and the output bytes are returned as UTF-8 text.
            Byte[] bytesText = Encoding.UTF8.GetBytes(text);
            Byte[] bytesData = new Byte[bytesText.Length];
            Byte[] bytesTag = new Byte[16];
            Byte[] bytesIV = Encoding.UTF8.GetBytes(iv);

            using (AesGcm gcm = new AesGcm(Encoding.UTF8.GetBytes(key)))
            {
                gcm.Encrypt(bytesIV, bytesText, bytesData, bytesTag);
            }
            return Encoding.UTF8.GetString(bytesData);
        }

        /// <param name="text">Plaintext data</param>
        /// <param name="key">32 byte key</param>
        /// <param name="iv">12 byte IV</param>
        /// <param name="tags">16 byte tags</param>
        /// <returns></returns>
        private static byte[] AesGcm256Encrypt(byte[] text, byte[] key, byte[] iv,ref byte[] tags)
        {
            // Output has the same length as the input. tags must already be a buffer of a valid
            // GCM tag size, since Encrypt fills it in place.
            Byte[] bytesData = new Byte[text.Length];

            using (AesGcm gcm = new AesGcm(key))
            {
                gcm.Encrypt(iv, text, bytesData, tags);
            }
            return bytesData;
        }

        private static byte[] AesGcm256Decrypt(byte[] text, byte[] key, byte[] iv, byte[] tags)
        {
            Byte[] bytesData = new Byte[text.Length];

            using (AesGcm gcm = new AesGcm(key))
            {
                // AesGcm.Decrypt throws if the tag does not match the key, nonce and ciphertext.
                gcm.Decrypt(iv, text, tags, bytesData);
            }
            return bytesData;
        }

        /// <summary>
        /// to convert DateTime by Days from 2023/1/1 00:00:00 of machine
        /// </summary>
        /// <param name="days"></param>
        /// <returns></returns>
        private static DateTime GetDateTimeByDays(int days)
        {
            // Whole days after StartDateLocal, keeping local kind. For example, 1 gives midnight
            // of the next day.
            return StartDateLocal.AddDays(days);
        }

        /// <summary>
        /// to get Days from today to 2023/1/1 00:00:00 of machine
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private static int GetDaysByDateTime(DateTime date)
        {
            // Counts whole days from StartDateLocal to today's UTC date, and TimeSpan.Days drops
            // any fraction of a day.
            var dateToday = DateTime.UtcNow.Date;
            var dateStart = StartDateLocal;
            TimeSpan difference = dateToday - dateStart;
            return difference.Days;
        }

        /// <param name="diskSN"></param>
        /// <param name="systemUtcNow"></param>
        /// <returns></returns>
        private static string GetNewString(string diskSN, string systemUtcNow)
        {

            // Interleaves the first 8 characters of each input, appends the rest of systemUtcNow,
            // then splits the result into groups of 5 joined by hyphens. The minimum lengths of 8
            // and 11 give 19 characters, grouped as 5-5-5-4, so every Substring stays in range.
            if(diskSN.Length < 8 || systemUtcNow.Length < 11)
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < 8; i++)
            {
                builder.Append(diskSN[i]);
                builder.Append(systemUtcNow[i]);
            }
            for (int i = 8; i < systemUtcNow.Length; i++)
            {
                builder.Append(systemUtcNow[i]);
            }
            var requestCode = builder.ToString();

            var tempCode1 = requestCode.Substring(0, 5);
            var tempCode2 = requestCode.Substring(5, 5);
            var tempCode3 = requestCode.Substring(10, 5);
            var tempCode4 = requestCode.Substring(15, requestCode.Length-15);
            requestCode = tempCode1 + "-" + tempCode2 + "-" + tempCode3 + "-" + tempCode4;

            return requestCode;
        }

        /// <summary>
        /// To calcurate a hashcode from Request code
        /// </summary>
        /// <param name="requestCode"></param>
        /// <returns></returns>
        private static int GetHash(string requestCode)
        {
            // Sum of each uppercased character's hash code. The sum wraps on int overflow in the
            // default unchecked context.
            int add = 0;
            requestCode = requestCode.ToUpper();
            foreach (char ch in requestCode)
            {
                add += ch.GetHashCode();
            }
            return add;
        }


        static string GetUtcNow()
        {
            // Invariant culture with seven fraction digits and a literal Z, so AppStart can parse
            // the value back regardless of the user's locale.
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", System.Globalization.CultureInfo.InvariantCulture);
        }

        static string GetUtcDefault()
        {
            // Fixed placeholder stored in cks[1] while the app runs, overwritten by AppExit.
            DateTime date = new DateTime(1958, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
