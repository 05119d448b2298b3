/*
 * Wraps the native IIAUnityCommunication library in instance methods that forward their arguments
 * unchanged to P/Invoke entry points. A caller gets a library handle from InitLibrary, creates
 * texture senders, texture receivers or mesh senders with it, uses those handles for frame, status
 * and mesh calls, then deletes them with the same library handle and ends with FinishLibrary. The
 * only logic added on the managed side is in SetTextureReceiverStatus, which polls the receiver's
 * busy flag until it clears before it changes the active state. The native objects are shared
 * state, and nothing here tracks or checks handle lifetimes.
 */
using LorviZa.Model;
using System;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    /// <summary>
    /// Thin wrapper over the native IIAUnityCommunication library; every call passes handles
    /// straight through, so each handle must come from the matching Create call and stay valid
    /// until its Delete call.
    /// </summary>
    public class IIAUnityCommunicationNative
    {
        #region API

        /// <summary>
        /// The library name has no extension, so the runtime adds the platform's usual prefix and
        /// suffix when it loads the library; Cdecl must match how the native exports were built, or
        /// x86 calls will unbalance the stack.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityInitLibrary();

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunityFinishLibrary(IntPtr unityCommLib);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityCreateTextureSender(IntPtr unityCommLib, IntPtr texureID);

        /// <summary>
        /// Takes no handle, so this call cannot name a particular sender; OutputTextureImage below
        /// is the same.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityUpdateTextureImage();

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunitySendVideoFrame(IntPtr textureSender, IntPtr videoFrame);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunityDeleteTextureSender(IntPtr unityCommLib,IntPtr textureSender);

        /// <summary>
        /// Unlike the sender, the receiver is created with an explicit texture width and height in
        /// pixels, passed as plain ints.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityCreateTextureReceiver(IntPtr unityCommLib, IntPtr texureIn, int textureWidth, int textureHeight);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityOutputTextureImage();

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityGetVideoFrame(IntPtr textureReceiver);
        
        /// <summary>
        /// Takes both the receiver and a frame pointer, which pairs it with a frame obtained from
        /// GetVideoFrame on the same receiver.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunityRemoveLockAndRelease(IntPtr textureReceiver, IntPtr iVideoFrame);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunityDeleteTextureReceiver(IntPtr unityCommLib ,IntPtr textureReceiver);

        /// <summary>
        /// This raw setter has no busy check; the public wrapper adds the wait before it calls
        /// through.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunitySetTextureReceiverStatus(IntPtr textureReceiver, bool isActive);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunitySetTextureSenderStatus(IntPtr textureSender, bool isActive);

        /// <summary>
        /// Native bool returns are marshalled as one byte (U1); the default four-byte mapping would
        /// read extra bytes that are not part of the value.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool iiaunityGetTextureReceiverStatus(IntPtr textureReceiver);
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool iiaunityGetTextureSenderStatus(IntPtr textureSender);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr iiaunityCreateUnityMeshSender(IntPtr unityCommLib, int meshID);

        /// <summary>
        /// The mesh is passed by ref so the native side works on the caller's own variable; the
        /// result is read as a one-byte bool like the other bool returns.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool iiaunityGetUnityMesh(IntPtr meshSender, ref IIAMesh iIAMesh);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool iiaunityClearReceiverCache(IntPtr textureReceiver);

        /// <summary>
        /// The render status and frame count come back as raw ints; nothing here maps them to named
        /// values.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern int iiaunityGetTextureSenderRenderStatus(IntPtr textureSender);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern int iiaunityGetTextureSenderFrameCount(IntPtr textureSender);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunityTextureSenderRenderFrame(IntPtr textureSender);

        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool iiaunityGetTextureReceiverBusyingStatus(IntPtr textureReceiver);

        /// <summary>
        /// Writes the flag that SetTextureReceiverStatus polls, so another thread clearing it is
        /// what releases that wait.
        /// </summary>
        [DllImport("IIAUnityCommunication", CallingConvention = CallingConvention.Cdecl)]
        static extern void iiaunitySetTextureReceiverBusyingStatus(IntPtr textureReceiver, bool isBusy);
        #endregion

        #region Public methods
        /// <summary>
        /// Static so one library handle can be shared by all instances; nothing here assigns it, so
        /// it stays IntPtr.Zero until a caller stores the result of InitLibrary.
        /// </summary>
        public static IntPtr LibraryIntPtr = IntPtr.Zero;

        /// <summary>
        /// Each call returns whatever handle the native init gives back; the caller must keep it
        /// for the Create, Delete and FinishLibrary calls.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiaunityInitLibrary();
        }

        public void FinishLibrary(IntPtr unityCommLib)
        {
            // Pass the handle from InitLibrary, after the senders and receivers made with it have
            // been deleted through the Delete methods.
            iiaunityFinishLibrary(unityCommLib);
        }

        public IntPtr CreateTextureSender(IntPtr unityCommLib, IntPtr texureID)
        {
            return iiaunityCreateTextureSender(unityCommLib, texureID);
        }

        public IntPtr UpdateTextureImage()
        {
            return iiaunityUpdateTextureImage();
        }

        public void SendVideoFrame(IntPtr textureSender, IntPtr videoFrame)
        {
            iiaunitySendVideoFrame(textureSender,videoFrame);
        }

        /// <summary>
        /// The library handle goes in alongside the sender, so it must be the same one used in
        /// CreateTextureSender.
        /// </summary>
        public void DeleteTextureSender(IntPtr unityCommLib, IntPtr textureSender)
        {
            iiaunityDeleteTextureSender(unityCommLib, textureSender);
        }

        public IntPtr CreateTextureReceiver(IntPtr unityCommLib, IntPtr texureID, int textureWidth,int textureHeight)
        {
            return iiaunityCreateTextureReceiver(unityCommLib, texureID, textureWidth, textureHeight);
        }

        public IntPtr OutputTextureImage()
        {
            return iiaunityOutputTextureImage();
        }

        /// <summary>
        /// Hand the returned frame pointer back through RemoveLockAndRelease with the same receiver
        /// once the frame has been used.
        /// </summary>
        public IntPtr GetVideoFrame(IntPtr textureReceiver)
        {
            return iiaunityGetVideoFrame(textureReceiver);
        }

        public void RemoveLockAndRelease(IntPtr textureReceiver, IntPtr iVideoFrame)
        {
            iiaunityRemoveLockAndRelease(textureReceiver, iVideoFrame);
        }

        public void DeleteTextureReceiver(IntPtr unityCommLib, IntPtr textureReceiver)
        {
            iiaunityDeleteTextureReceiver(unityCommLib,textureReceiver);
        }

        /// <summary>
        /// Blocks the calling thread while the receiver reports busy, polling every 10 ms, with no
        /// timeout: if busy is never cleared this never returns, and calling it on the same thread
        /// that would clear the flag deadlocks.
        /// </summary>
        public void SetTextureReceiverStatus(IntPtr textureReceiver, bool isActive)
        {
            #region Wait until TextureReceiverBusy is unlocked before updating Active state

            // Reading busy once before the loop lets an idle receiver change state without any
            // sleep.
            var busying = GetTextureReceiverBusyingStatus(textureReceiver);
            // Trace: if the first read is true, the loop reads again, for example false, sleeps 10
            // ms and exits; once busy has been seen, the state change is always delayed by at
            // least one sleep.
            while (busying)
            {
                busying = GetTextureReceiverBusyingStatus(textureReceiver);

                // The sleep comes after the read, so the last pass still waits 10 ms even after it
                // has seen busy cleared.
                System.Threading.Thread.Sleep(10);
            }

            #endregion

            // The busy check and this call are separate native calls, so the wait only ensures
            // that busy was false at the last read.
            iiaunitySetTextureReceiverStatus(textureReceiver, isActive);
        }

        public void SetTextureSenderStatus(IntPtr textureSender, bool isActive)
        {
            // Unlike the receiver setter, the sender's active state is changed straight away, with
            // no busy wait.
            iiaunitySetTextureSenderStatus(textureSender, isActive);
        }

        public bool GetTextureReceiverStatus(IntPtr textureReceiver)
        {
            return iiaunityGetTextureReceiverStatus(textureReceiver);
        }

        public bool GetTextureSenderStatus(IntPtr textureSender)
        {
            return iiaunityGetTextureSenderStatus(textureSender);
        }

        public IntPtr CreateUnityMeshSender(IntPtr unityCommLib, int meshID)
        {
            // The mesh sender is keyed by an int mesh ID rather than a texture pointer; the handle
            // it returns is what GetUnityMesh takes.
            return iiaunityCreateUnityMeshSender(unityCommLib, meshID);
        }

        public bool GetUnityMesh(IntPtr meshSender, ref IIAMesh iIAMesh)
        {
            return iiaunityGetUnityMesh(meshSender, ref iIAMesh);
        }

        public bool ClearReceiverCache(IntPtr textureReceiver)
        {
            // Returns the native bool result unchanged; nothing here retries or throws when it is
            // false.
            return iiaunityClearReceiverCache(textureReceiver);
        }

        /// <summary>
        /// Parameter is named textureReceiver but is passed to a texture-sender function, so supply
        /// the sender handle here and in the two methods below.
        /// </summary>
        public int GetTextureSenderRenderStatus(IntPtr textureReceiver)
        {
            return iiaunityGetTextureSenderRenderStatus(textureReceiver);
        }

        public int GetTextureSenderFrameCount(IntPtr textureReceiver)
        {
            return iiaunityGetTextureSenderFrameCount(textureReceiver);
        }

        public void TextureSenderRenderFrame(IntPtr textureReceiver)
        {
            // Same as the two getters above: pass the handle from CreateTextureSender, despite the
            // parameter name.
            iiaunityTextureSenderRenderFrame(textureReceiver);
        }

        public bool GetTextureReceiverBusyingStatus(IntPtr textureReceiver)
        {
            // Also polled by SetTextureReceiverStatus, once before its loop and then once on each
            // pass.
            return iiaunityGetTextureReceiverBusyingStatus(textureReceiver);
        }

        public void SetTextureReceiverBusyingStatus(IntPtr textureReceiver, bool isBusy)
        {
            iiaunitySetTextureReceiverBusyingStatus(textureReceiver, isBusy);
        }

        #endregion
    }
}
