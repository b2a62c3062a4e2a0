/*
 * Draws the assigned sprite three times, at x = -2, -1 and 1. It builds a mesh from the sprite's
 * geometry and records one DrawMesh per matrix into a command buffer that the main camera runs
 * before forward transparent rendering. The texture comes from a per-draw property block, so the
 * shared material is not changed. OnDestroy detaches the buffer and releases it.
 */
namespace CutTheBalloon
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Rendering;

    public class ShowSprite : MonoBehaviour
    {
        [SerializeField] Material mat;

        static int idMainTex = Shader.PropertyToID("_MainTex");

        

        [SerializeField] Sprite sprite;

        CommandBuffer buffer;
        Matrix4x4[] matrices;
        void Start()
        {
            this.matrices = new Matrix4x4[]
            {
            Matrix4x4.TRS (new Vector3 (-2, 0, 0), Quaternion.identity, Vector3.one),
            Matrix4x4.TRS (new Vector3 (-1, 0, 0), Quaternion.identity, Vector3.one),
            Matrix4x4.TRS (new Vector3 (1, 0, 0), Quaternion.identity, Vector3.one),
            };

            var mesh = SpriteToMesh(this.sprite);
            var props = new MaterialPropertyBlock();
            props.SetTexture(idMainTex, sprite.texture);

            this.buffer = new CommandBuffer();

            foreach (var matrix in this.matrices)
            {
                this.buffer.DrawMesh(mesh, matrix, this.mat, 0, 0, props);
            }

            Camera.main.AddCommandBuffer(CameraEvent.BeforeForwardAlpha, this.buffer);
        }

        void OnDestroy()
        {
            // The copies go with this object, even while the camera lives on.
            if (Camera.main) Camera.main.RemoveCommandBuffer(CameraEvent.BeforeForwardAlpha, this.buffer);
            this.buffer?.Release();
        }

        Mesh SpriteToMesh(Sprite sprite)
        {
            var mesh = new Mesh();
            // Sprite vertices are 2D, so each one becomes a Vector3 with z = 0; the ushort
            // triangle indices are converted to ints for submesh 0.
            mesh.SetVertices(System.Array.ConvertAll(sprite.vertices, c => (Vector3)c).ToList());
            mesh.SetUVs(0, sprite.uv.ToList());
            mesh.SetTriangles(System.Array.ConvertAll(sprite.triangles, c => (int)c), 0);
            return mesh;
        }
    }
}
