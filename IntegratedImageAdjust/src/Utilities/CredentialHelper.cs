/*
 * Wraps advapi32's CredReadW and CredWriteW for generic credentials, with each secret held as
 * UTF-16 text. ReadCredential copies the secret out of the buffer Windows returns and then frees
 * that buffer with CredFree. WriteCredential copies the secret into an HGlobal block, hands the
 * block to CredWrite and frees it afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Reads and writes a generic credential of the Windows Credential Manager (target
    /// application name, user name, secret).
    /// </summary>
    public static class CredentialHelper
    {
        /// <summary>
        /// These are the Windows values for a generic credential and for one kept for every later
        /// logon session on this machine.
        /// </summary>
        private const int CRED_TYPE_GENERIC = 1;
        private const int CRED_PERSIST_LOCAL_MACHINE = 2;

        /// <summary>
        /// Field order and types follow the native CREDENTIALW layout, which PtrToStructure and
        /// CredWrite read by position, so moving or retyping a field would misread every
        /// credential.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, int type, int reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite([In] ref CREDENTIAL credential, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);

        /// <summary>The secret stored for the application and user; null when there is none.</summary>
        public static string ReadCredential(string applicationName, string userName)
        {
            // A failed read, such as a target with no stored credential, returns null instead of
            // throwing.
            if (!CredRead(applicationName, CRED_TYPE_GENERIC, 0, out IntPtr pointer))
            {
                return null;
            }
            try
            {
                var credential = Marshal.PtrToStructure<CREDENTIAL>(pointer);
                // When a user name is given, a stored credential for a different user counts as
                // missing; a null or empty userName accepts any user.
                if (!string.IsNullOrEmpty(userName) && !string.Equals(credential.UserName, userName, StringComparison.Ordinal))
                {
                    return null;
                }
                // A stored empty secret returns an empty string, so callers can tell it apart from
                // the null returned for a missing credential.
                if (credential.CredentialBlob == IntPtr.Zero || credential.CredentialBlobSize == 0)
                {
                    return string.Empty;
                }
                // The blob size is in bytes but PtrToStringUni counts characters, so the size is
                // halved: a 6-byte blob gives 3 characters.
                return Marshal.PtrToStringUni(credential.CredentialBlob, credential.CredentialBlobSize / 2);
            }
            finally
            {
                CredFree(pointer);
            }
        }

        /// <summary>Stores the secret for the application and user, replacing what was there.</summary>
        public static void WriteCredential(string applicationName, string userName, string secret)
        {
            // A null secret is stored as an empty one.
            byte[] blob = Encoding.Unicode.GetBytes(secret ?? string.Empty);
            // At least one byte is allocated so an empty secret still gets a block, while
            // CredentialBlobSize stays 0 and later reads back as an empty string.
            IntPtr blobPointer = Marshal.AllocHGlobal(Math.Max(blob.Length, 1));
            try
            {
                Marshal.Copy(blob, 0, blobPointer, blob.Length);
                var credential = new CREDENTIAL
                {
                    Type = CRED_TYPE_GENERIC,
                    TargetName = applicationName,
                    UserName = userName,
                    CredentialBlob = blobPointer,
                    CredentialBlobSize = blob.Length,
                    Persist = CRED_PERSIST_LOCAL_MACHINE,
                };
                // SetLastError on the import lets GetLastWin32Error report the Windows error code
                // of this failed call.
                if (!CredWrite(ref credential, 0))
                {
                    throw new InvalidOperationException($"CredWrite failed ({Marshal.GetLastWin32Error()})");
                }
            }
            finally
            {
                // This runs whether CredWrite returned or the failure was thrown, so the block is
                // released on every path.
                Marshal.FreeHGlobal(blobPointer);
            }
        }
    }
}
