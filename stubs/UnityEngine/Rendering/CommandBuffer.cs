// Stand-in for UnityEngine.Rendering's CommandBuffer and Camera's render hooks (engine not present):
// commands are recorded by name for the host; nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeForwardOpaque = 10, AfterForwardOpaque = 11, BeforeSkybox = 14, AfterSkybox = 15,
        BeforeForwardAlpha = 16, AfterForwardAlpha = 17, BeforeImageEffects = 18, AfterImageEffects = 19, AfterEverything = 20
    }

    /// <summary>A list of recorded draw commands.</summary>
    public class CommandBuffer : IDisposable
    {
        public string name = "";
        /// <summary>Names of the commands recorded so far, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        /// <summary>
        /// Only the command's name is recorded; all arguments are ignored.
        /// </summary>
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1,
            MaterialPropertyBlock properties = null) => Commands.Add("DrawMesh");

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) => Commands.Add("DrawRenderer");
        public void Clear() => Commands.Clear();
        public void Release() => Commands.Clear();
        public void Dispose() => Release();
    }
}

namespace UnityEngine
{
    public partial class Camera
    {
        private readonly List<KeyValuePair<CameraEvent, CommandBuffer>> _buffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();
        public RenderTexture targetTexture;
        /// <summary>
        /// Render does nothing in this stub, unlike Unity, where it renders the camera once.
        /// </summary>
        public void Render() { }
        public int commandBufferCount => _buffers.Count;
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => _buffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) => _buffers.RemoveAll(p => p.Key == evt && p.Value == buffer);
        public void RemoveAllCommandBuffers() => _buffers.Clear();
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => _buffers.FindAll(p => p.Key == evt).ConvertAll(p => p.Value).ToArray();
    }
}
