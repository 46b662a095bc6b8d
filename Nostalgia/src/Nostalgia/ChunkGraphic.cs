/*
 * Draws a canvas chunk as a UI MaskableGraphic whose mesh comes from Chunk.FillVertexHelper, using
 * the material's texture when it has one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Nostalgia
{
    [AddComponentMenu("")]
    public sealed class ChunkGraphic : MaskableGraphic
    {
        [SerializeField]
        private Chunk _Chunk;

        public override Texture mainTexture
        {
            get
            { 
                if (material != null && material.mainTexture != null)
                    return material.mainTexture;
                return base.mainTexture;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Turned off on each enable so the tiles do not catch UI raycasts.
            raycastTarget = false;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // The graphic's color is passed on as the vertex tint.
            _Chunk.FillVertexHelper(vh, color);
        }

        internal static ChunkGraphic Attach(Chunk chunk)
        {
            var chunkGraphic = chunk.gameObject.AddComponent<ChunkGraphic>();
            chunkGraphic._Chunk = chunk;

            return chunkGraphic;
        }
    }
}
