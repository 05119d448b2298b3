/*
 * A MonoBehaviour reachable through a static Instance, kept across scene loads, with three groups
 * of helpers. Coroutines can be started per owner object and are kept in a dictionary, so one
 * coroutine or all of an owner's coroutines can be stopped; finished ones remove themselves
 * through a callback. A separate queue runs enqueued enumerators, or arrays of them, strictly one
 * after another: Update starts the first item when idle, and each finished item dequeues the next
 * itself. The remaining methods load images as textures, adjust materials and layers, and compute
 * spawn positions; LoadBMP offers a wider BMP decoder.
 */
using LorviZa.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Execution order 100 makes this Update, which polls the work queue, run after scripts with
    /// lower order values each frame.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class Tools : MonoBehaviour
    {
        /// <summary>
        /// Coroutines grouped by the owner object passed to StartCoroutine; a finished or stopped
        /// coroutine leaves its list, and StopAllCoroutines removes the owner's key.
        /// </summary>
        private Dictionary<object, List<NewCoroutine>> coroutineDic = new Dictionary<object, List<NewCoroutine>>();

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy, so Instance is null before the component
        /// wakes and after it is destroyed; a second instance's Awake would overwrite it.
        /// </summary>
        private static Tools _instance;
        public static Tools Instance { get { return GetInstance(); } }
        /// <summary>
        /// Non-generic queue of coroutineClass items; the code that dequeues each item casts it
        /// back.
        /// </summary>
        private Queue _coroutineQueue = new Queue();
        /// <summary>
        /// Last value produced by CalculateFPS; it stays 0 until the first one-second window ends.
        /// </summary>
        private float FPS;

        /// <summary>
        /// The queue item being run; StartEnumerator dispatches on this field.
        /// </summary>
        private coroutineClass _currentWork;
        /// <summary>
        /// Inner coroutine the runner is currently waiting on, which ClearEnqueueWork stops.
        /// </summary>
        private Coroutine _currentCoroutine;
        /// <summary>
        /// True from when an item starts until the queue is found empty; while it is true Update
        /// starts nothing, which keeps queued work sequential.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Seconds and frames accumulated by CalculateFPS since its last result.
        /// </summary>
        private float _time;
        private int _frameCount;

        private void Awake()
        {
            _instance = this;
            // Keeps the object alive across scene loads, so the queue and tracked coroutines
            // outlive the scene that created them.
            DontDestroyOnLoad(this);
        }

        private void Update()
        {
            // Only starts an item when nothing is running; later items are chained by the runner
            // coroutines themselves.
            CheckEnqueueWork();
        }
        private void OnDestroy()
        {
            // Stops queued work first, then every tracked coroutine, before dropping the static
            // reference.
            ClearEnqueueWork();
            ClearCoroutineDic();
            _instance = null;
        }
        private static Tools GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Runs the enumerator through NewCoroutine.Run with the finish callback attached and files
        /// the wrapper under target; a null target makes the dictionary throw
        /// ArgumentNullException. The returned wrapper is what StopCoroutine expects.
        /// </summary>
        public NewCoroutine StartCoroutine(object target, IEnumerator enumerator)
        {
            var newCo = new NewCoroutine(target, newCoroutineFinishCallBack);
            var coroutine = StartCoroutine(newCo.Run(enumerator));
            // The Unity handle is kept on the wrapper so StopCoroutine and StopAllCoroutines can
            // stop it later.
            newCo.coroutine = coroutine;

            if (!coroutineDic.TryGetValue(target, out List<NewCoroutine> list))
            {
                coroutineDic.Add(target, new List<NewCoroutine>() { newCo });
            }
            else
            {
                list.Add(newCo);
            }
            return newCo;
        }

        /// <summary>
        /// Stops the coroutine only when it is registered under that same target; an unknown pair
        /// is ignored.
        /// </summary>
        public void StopCoroutine(object target, NewCoroutine coroutine)
        {
            if (coroutineDic.TryGetValue(target, out List<NewCoroutine> list))
            {
                if (list.Contains(coroutine))
                {
                    StopCoroutine(coroutine.coroutine);
                    list.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Stops and forgets every coroutine filed under target, then removes the key; an unknown
        /// target does nothing.
        /// </summary>
        public void StopAllCoroutines(object target)
        {
            if (coroutineDic.TryGetValue(target, out List<NewCoroutine> list))
            {
                list.ForEach(coroutine =>
                {
                    StopCoroutine(coroutine.coroutine);
                });
                list.Clear();
            }
            coroutineDic.Remove(target);
        }

        /// <summary>
        /// Passed to each NewCoroutine as its finish callback; it drops that coroutine from its
        /// owner's list, leaving a possibly empty list under the key.
        /// </summary>
        private void newCoroutineFinishCallBack(object target, NewCoroutine coroutine)
        {
            if (coroutineDic.TryGetValue(target, out List<NewCoroutine> list))
            {
                if (list.Contains(coroutine))
                {
                    list.Remove(coroutine);
                }
            }
        }

        private void ClearCoroutineDic()
        {
            // Keys are copied first because StopAllCoroutines removes entries, and changing the
            // dictionary while enumerating its live key collection would throw.
            var keys = coroutineDic.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                StopAllCoroutines(key);
            }
        }

        /// <summary>
        /// Add work to ordered queue
        /// </summary>
        public void AddEnqueueWork(IEnumerator work, Action callBack = null)
        {
            // Items start in the order added, either at the next Update when idle or right after
            // the current item finishes.
            var temp = new coroutineClass() { coroutine = work, callBack = callBack };
            _coroutineQueue.Enqueue(temp);
        }

        /// <summary>
        /// Add work to ordered queue
        /// </summary>
        public void AddEnqueueWork(IEnumerator[] work, Action callBack = null)
        {
            // An array item runs its enumerators one by one and invokes callBack once, after the
            // last one.
            var temp = new coroutineClass() { coroutine = work, callBack = callBack };
            _coroutineQueue.Enqueue(temp);
        }


        /// <summary>
        /// Stops the inner coroutine currently awaited, drops all pending items without invoking
        /// their callbacks, and clears the running flag so the next Update may start newly queued
        /// work.
        /// </summary>
        public void ClearEnqueueWork()
        {
            if (_isRunning && _currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);

            }
            _coroutineQueue.Clear();
            _isRunning = false;
        }


        /// <summary>
        /// Meant to be called once per frame: it accumulates deltaTime and frames, and after at
        /// least one second sets FPS to frames per elapsed second. Example: 61 frames in 1.016 s
        /// gives 1 / (1.016 / 61) ≈ 60.0. Between windows it returns the previous value.
        /// </summary>
        public float CalculateFPS()
        {
            _time += Time.deltaTime;
            _frameCount++;

            if (_time >= 1)
            {
                FPS = 1 / (_time / _frameCount);
                _time = 0;
                _frameCount = 0;
            }

            return FPS;
        }

        /// <summary>
        /// Starts at most one item per frame, and only when no item is running.
        /// </summary>
        private void CheckEnqueueWork()
        {
            if (_isRunning)
            {
                return;
            }
            if (_coroutineQueue.Count > 0)
            {
                _currentWork = (coroutineClass)_coroutineQueue.Dequeue();
                StartEnumerator(_currentWork);
            }
        }

        /// <summary>
        /// Marks the queue busy and picks a runner: a non-array enumerator goes to enumerator,
        /// while an array or a null item goes to enumerators, whose fallback branch handles null.
        /// </summary>
        private void StartEnumerator(coroutineClass coroutine)
        {
            _isRunning = true;
            if (_currentWork.coroutine != null && !_currentWork.coroutine.GetType().IsArray)
            {
                StartCoroutine(enumerator((IEnumerator)_currentWork.coroutine, _currentWork.callBack));
            }
            else
            {
                StartCoroutine(enumerators((IEnumerator[])_currentWork.coroutine, _currentWork.callBack));
            }
        }

        /// <summary>
        /// Waits for the work as a nested coroutine, then runs the callback and starts the next
        /// queued item directly, so back-to-back items do not wait for Update; an empty queue
        /// clears the running flag.
        /// </summary>
        private IEnumerator enumerator(IEnumerator coroutine, Action callBack)
        {
            _currentCoroutine = StartCoroutine(coroutine);
            yield return _currentCoroutine;

            callBack?.Invoke();

            if (_coroutineQueue.Count > 0)
            {
                _currentWork = (coroutineClass)_coroutineQueue.Dequeue();
                StartEnumerator(_currentWork);
            }
            else
            {
                _isRunning = false;
            }
        }

        /// <summary>
        /// Runs the element at index, then starts a fresh runner for index + 1 instead of looping,
        /// so only the runner for the last element invokes callBack and advances the queue.
        /// Example: with three elements, runners 0, 1 and 2 run in turn; runner 2 raises index to
        /// 3, which is not below the length, so it finishes the item.
        /// </summary>
        private IEnumerator enumerators(IEnumerator[] coroutines, Action callBack, int index = 0)
        {
            if (coroutines != null && coroutines.Length > index)
            {
                _currentCoroutine = StartCoroutine(coroutines[index]);
                yield return _currentCoroutine;

                if (coroutines.Length > ++index)
                {
                    StartCoroutine(enumerators(coroutines, callBack, index));
                }
                else
                {
                    callBack?.Invoke();
                    if (_coroutineQueue.Count > 0)
                    {
                        _currentWork = (coroutineClass)_coroutineQueue.Dequeue();
                        StartEnumerator(_currentWork);
                    }
                    else
                    {
                        _isRunning = false;
                    }
                }
            }
            else
            {
                // Reached for a null or empty array: one frame passes, an error is logged, and
                // callBack still runs before the queue advances.
                yield return null;
                Debug.LogError("Coroutines is null");
                callBack?.Invoke();
                if (_coroutineQueue.Count > 0)
                {
                    _currentWork = (coroutineClass)_coroutineQueue.Dequeue();
                    StartEnumerator(_currentWork);
                }
                else
                {
                    _isRunning = false;
                }
            }

        }

        /// <summary>
        /// Calculate the coordinates of the place to create an object
        /// </summary>
        /// <param name="distance">Distance in front of the main camera</param>
        public IIAVector3 GetCreateEntityPos(float distance = 5)
        {
            var targetPoint = UnityEngine.Camera.main;

            if (targetPoint == null)
            {
                return new IIAVector3(0, 0, 0);
            }

            var pos = targetPoint.transform.position + targetPoint.transform.forward * distance;
            var iiaPos = new IIAVector3(pos.x, pos.y, pos.z);

            return iiaPos;
        }

        /// <summary>
        /// Set Layer Recursively
        /// </summary>
        public void ChangeLayersRecursively(GameObject obj, int layer)
        {
            obj.layer = layer;

            foreach (Transform child in obj.transform)
            {
                ChangeLayersRecursively(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Chooses a loader from the header signature: BMP goes to the 24-bit reader, and every
        /// other result, including "Unknown" and "File not found", goes to Texture2D.LoadImage,
        /// which yields null for a missing or undecodable file.
        /// </summary>
        public Texture2D LoadImageFromPath(string path)
        {
            var type = GetImageType(path);
            Texture2D tex2d = null;

            if (type == "BMP")
            {
                tex2d = LoadBMP24FromPath(path);
            }
            else
            {
                tex2d = LoadImageFromPathIO(path);
            }
            return tex2d;
        }

        /// <summary>
        /// Returns null when the path does not exist or LoadImage cannot decode the bytes.
        /// </summary>
        private Texture2D LoadImageFromPathIO(string path)
        {
            var filePath = path;
            if (File.Exists(filePath))
            {
                var imageData = File.ReadAllBytes(filePath);
                // The 1×1 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                var tex2d = new Texture2D(1, 1);
                if (tex2d.LoadImage(imageData))        // Load  PNG-JPG-GIF
                {
                    return tex2d;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes only 24-bit data; any other depth logs an error and returns null. The data
        /// offset comes from one header byte, and width and height from two little-endian bytes
        /// each.
        /// </summary>
        private Texture2D LoadBMP24FromPath(string filePath)
        {
            byte[] data = File.ReadAllBytes(filePath);

            int bitDepth = data[28];
            if (bitDepth != 24)
            {
                Debug.LogError("Unsupported format: " + bitDepth.ToString() + "bit");
                return null;
            }
            // 이미지 데이터 시작 주소
            int offset = data[10];

            // 해상도
            int width = data[18] + (data[19] << 8);
            int height = data[22] + (data[23] << 8);

            Texture2D tex = new Texture2D(width, height);

            // Rows are padded to a multiple of four bytes. Example: width 5 gives 15 bytes, and 15
            // % 4 = 3, so one byte is added for a stride of 16.
            int stride = width * bitDepth / 8;
            //(4비트의 배수가 아닌 경우 패딩을 추가)
            int padding = stride % 4;

            if (padding != 0)
            {
                stride += (4 - padding);
            }

            // byte[] to Color[]
            Color32[] pixels = new Color32[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // 데이터 획득
                    int dataIndex = offset + y * stride + x * bitDepth / 8;
                    // File bytes are stored in blue, green, red order.
                    byte blue = data[dataIndex + 0];
                    byte green = data[dataIndex + 1];
                    byte red = data[dataIndex + 2];

                    // Color[]에 색상 대입
                    pixels[(height - y - 1) * width + x] = new Color32(red, green, blue, 255);
                }
            }

            // The second pass flips the rows back, so after both flips texture row k holds file
            // row k; SetPixels32 fills rows from the bottom up.
            Color32[] resultPixels =new Color32[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    resultPixels[ (height - y-1) * width + x] = pixels[y * width + x];
                }
            }

            tex.SetPixels32(resultPixels);
            tex.Apply();

            return tex;
        }

        /// <summary>
        /// WMF Format cant get.
        /// </summary>
        public string GetImageType(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "File not found";
            }

            byte[] buffer = new byte[8];

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                fs.Read(buffer, 0, 8);
            }

            // JPEG 검사
            if (buffer[0] == 0xFF && buffer[1] == 0xD8 && buffer[2] == 0xFF)
            {
                return "JPEG";
            }

            // PNG 검사
            if (buffer[0] == 0x89 && buffer[1] == 0x50 && buffer[2] == 0x4E && buffer[3] == 0x47 && buffer[4] == 0x0D && buffer[5] == 0x0A && buffer[6] == 0x1A && buffer[7] == 0x0A)
            {
                return "PNG";
            }

            // GIF 검사
            if (buffer[0] == 0x47 && buffer[1] == 0x49 && buffer[2] == 0x46 && buffer[3] == 0x38 && (buffer[4] == 0x37 || buffer[4] == 0x39) && buffer[5] == 0x61)
            {
                return "GIF";
            }

            // BMP 검사
            if (buffer[0] == 0x42 && buffer[1] == 0x4D)
            {
                return "BMP";
            }

            return "Unknown";
        }

        /// <summary>
        /// Switches a material between opaque and transparent by writing the surface, blend, cull,
        /// alpha clip and depth write floats, the RenderType tag, the render queue and the surface
        /// keywords together. Opaque uses queue 2000, one/zero blending and depth writes;
        /// Transparent uses queue 3000, source alpha over one minus source alpha, and no depth
        /// writes. Any other type leaves the material unchanged.
        /// </summary>
        public void SetLitShaderSurfaceType(Battlehub.Utils.URP.SurfaceType type, Material material)
        {
            switch (type)
            {
                case Battlehub.Utils.URP.SurfaceType.Opaque:
                    material.SetFloat("_Surface", 0);
                    material.SetOverrideTag("RenderType", "Opaque");
                    material.renderQueue = 2000;
                    material.SetFloat("_Blend", 0);
                    material.SetFloat("_Cull", 2); // 2 = Back, 0 = Off
                    material.SetFloat("_AlphaClip", 0);
                    material.SetFloat("_SrcBlend", 1.0f);
                    material.SetFloat("_DstBlend", 0.0f);
                    material.SetFloat("_ZWrite", 1.0f);
                    material.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    material.EnableKeyword("_SURFACE_TYPE_OPAQUE");
                    break;

                case Battlehub.Utils.URP.SurfaceType.Transparent:
                    material.SetFloat("_Surface", 1);
                    material.SetOverrideTag("RenderType", "Transparent");
                    material.renderQueue = 3000;
                    material.SetFloat("_Blend", 0);
                    material.SetFloat("_Cull", 2); // 2 = Back, 0 = Off
                    material.SetFloat("_AlphaClip", 0);
                    material.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    material.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    material.SetFloat("_ZWrite", 0.0f);
                    material.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    material.DisableKeyword("_SURFACE_TYPE_OPAQUE");
                    break;
            }
        }

        /// <summary>
        /// Returns the smallest power of two not below value by doubling from 1; zero or negative
        /// input returns 1. Example: 100 doubles 1, 2, 4 … 64 up to 128, while 64 returns 64.
        /// </summary>
        public int NextPowerOfTwo(int value)
        {
            int power = 1;
            while (power < value)
            {
                power *= 2;
            }
            return power;
        }

    }

    /// <summary>
    /// Decodes BMP files of 1, 4, 8, 16, 24 or 32 bits per pixel into an RGBA32 texture through
    /// LoadBMP22, which reads the header, builds a palette for the indexed depths and hands off to
    /// one parser per depth.
    /// </summary>
    public static class LoadBMP
    {
        /// <summary>
        /// Reads colorCount four-byte entries starting at offset, taking blue, green and red and
        /// skipping the fourth byte; alpha is set to 255.
        /// </summary>
        private static Color32[] ReadPalette(byte[] bmpBytes, int colorCount, int offset)
        {
            Color32[] palette = new Color32[colorCount];
            for (int i = 0; i < colorCount; i++)
            {
                int colorOffset = offset + i * 4;
                byte blue = bmpBytes[colorOffset];
                byte green = bmpBytes[colorOffset + 1];
                byte red = bmpBytes[colorOffset + 2];
                palette[i] = new Color32(red, green, blue, 255);
            }
            return palette;
        }

        /// <summary>
        /// A row's byte count is its pixel bits rounded up to whole bytes, then to a multiple of
        /// four. Example: width 10 needs 2 bytes, padded to 4. The most significant bit is the
        /// leftmost pixel, and file row y goes to texture row height - y - 1, placing the first
        /// stored row at the top.
        /// </summary>
        private static void Parse1BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture, Color32[] palette)
        {
            int bytesPerRow = ((width + 7) / 8 + 3) & ~0x03;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int byteIndex = dataOffset + y * bytesPerRow + x / 8;
                    int bitIndex = 7 - x % 8;
                    int colorIndex = (bmpBytes[byteIndex] >> bitIndex) & 0x01;
                    texture.SetPixel(x, height - y - 1, palette[colorIndex]);
                }
            }
        }

        /// <summary>
        /// Two pixels per byte, high nibble first. Example: width 5 needs 3 bytes, padded to 4 per
        /// row.
        /// </summary>
        private static void Parse4BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture, Color32[] palette)
        {
            int bytesPerRow = ((width + 1) / 2 + 3) & ~0x03;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int byteIndex = dataOffset + y * bytesPerRow + x / 2;
                    int colorIndex = x % 2 == 0 ? (bmpBytes[byteIndex] >> 4) & 0x0F : bmpBytes[byteIndex] & 0x0F;
                    texture.SetPixel(x, height - y - 1, palette[colorIndex]);
                }
            }
        }

        /// <summary>
        /// One palette index per byte; width 5 pads each row from 5 to 8 bytes.
        /// </summary>
        private static void Parse8BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture, Color32[] palette)
        {
            int bytesPerRow = (width + 3) & ~0x03;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int byteIndex = dataOffset + y * bytesPerRow + x;
                    int colorIndex = bmpBytes[byteIndex];
                    texture.SetPixel(x, height - y - 1, palette[colorIndex]);
                }
            }
        }

        /// <summary>
        /// Two bytes per pixel, read as one 16-bit value; width 3 gives 6 bytes, padded to 8 per
        /// row.
        /// </summary>
        private static void Parse16BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture)
        {
            int bytesPerRow = (width * 2 + 3) & ~0x03;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int colorOffset = dataOffset + y * bytesPerRow + x * 2;
                    ushort pixel = BitConverter.ToUInt16(bmpBytes, colorOffset);

                    // Reads uncompressed data as 5-5-5 bits and bit-field data as 5-6-5 bits for red,
                    // green and blue, and scales each channel to the range 0 to 1.
                    bool is555 = BitConverter.ToInt32(bmpBytes, 30) == 0;
                    // Example in 5-6-5 mode: green spans bits 5 to 10 and is divided by 63, so a
                    // full green field gives 1.
                    byte r = (byte)((pixel >> (is555 ? 10 : 11)) & 0x1F);
                    byte g = (byte)((pixel >> 5) & (is555 ? 0x1F : 0x3F));
                    byte b = (byte)(pixel & 0x1F);

                    Color color = new Color(r / 31.0f, g / (is555 ? 31.0f : 63.0f), b / 31.0f);
                    texture.SetPixel(x, height - y - 1, color);
                }
            }
        }

        /// <summary>
        /// Blue, green, red triples; width 5 gives 15 bytes, padded to 16 per row, with the same
        /// row flip as the other parsers.
        /// </summary>
        private static void Parse24BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture)
        {
            int bytesPerRow = (width * 3 + 3) & ~0x03;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int colorOffset = dataOffset + y * bytesPerRow + x * 3;
                    byte blue = bmpBytes[colorOffset];
                    byte green = bmpBytes[colorOffset + 1];
                    byte red = bmpBytes[colorOffset + 2];

                    Color color = new Color32(red, green, blue, 255);
                    texture.SetPixel(x, height - y - 1, color);
                }
            }
        }

        /// <summary>
        /// Four bytes per pixel keep every row four-byte aligned, so no padding is added. Alpha is
        /// 255 when the header value at byte 30 is zero; otherwise the fourth byte is used.
        /// </summary>
        private static void Parse32BPP(byte[] bmpBytes, int dataOffset, int width, int height, Texture2D texture)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int colorOffset = dataOffset + (y * width + x) * 4;
                    byte blue = bmpBytes[colorOffset];
                    byte green = bmpBytes[colorOffset + 1];
                    byte red = bmpBytes[colorOffset + 2];
                    byte alpha = BitConverter.ToInt32(bmpBytes, 30) == 0 ? (byte)255 : bmpBytes[colorOffset + 3];

                    Color color = new Color32(red, green, blue, alpha);
                    texture.SetPixel(x, height - y - 1, color);
                }
            }
        }

        /// <summary>
        /// Logs and returns null when the file is missing or the depth is unsupported. Otherwise it
        /// reads the 32-bit width, height and data offset and the 16-bit depth from the header,
        /// decodes the pixels and applies the texture.
        /// </summary>
        public static Texture2D LoadBMP22(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Debug.LogError("file not found: " + filePath);
                return null;
            }

            byte[] bmpBytes = File.ReadAllBytes(filePath);

            // BMP Header
            int width = BitConverter.ToInt32(bmpBytes, 18);
            int height = BitConverter.ToInt32(bmpBytes, 22);
            short bitsPerPixel = BitConverter.ToInt16(bmpBytes, 28);
            int dataOffset = BitConverter.ToInt32(bmpBytes, 10);

            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            // Indexed depths get 2, 16 or 256 palette entries and other depths none; a used-colors
            // value between 1 and that count shrinks it. Example: 8-bit with 16 used colors reads
            // a 16-entry palette.
            int colorCount = bitsPerPixel == 1 ? 2 : bitsPerPixel == 4 ? 16 : bitsPerPixel == 8 ? 256 : 0;
            int usedColors = BitConverter.ToInt32(bmpBytes, 46);
            if (colorCount > 0 && usedColors > 0 && usedColors < colorCount) colorCount = usedColors;
            // The palette is always read starting at byte 54.
            Color32[] palette = colorCount > 0 ? ReadPalette(bmpBytes, colorCount, 54) : null;

            switch (bitsPerPixel)
            {
                case 1:
                    Parse1BPP(bmpBytes, dataOffset, width, height, texture, palette);
                    break;
                case 4:
                    Parse4BPP(bmpBytes, dataOffset, width, height, texture, palette);
                    break;
                case 8:
                    Parse8BPP(bmpBytes, dataOffset, width, height, texture, palette);
                    break;
                case 16:
                    Parse16BPP(bmpBytes, dataOffset, width, height, texture);
                    break;
                case 24:
                    Parse24BPP(bmpBytes, dataOffset, width, height, texture);
                    break;
                case 32:
                    Parse32BPP(bmpBytes, dataOffset, width, height, texture);
                    break;
                default:
                    Debug.LogError("Unsupported format: " + bitsPerPixel + "bit");
                    return null;
            }

            // Uploads the pixels that the parser set with SetPixel.
            texture.Apply();
            return texture;
        }
    }

}
