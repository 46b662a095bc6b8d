// Stand-in for Unity (UnityEngine.UI), written from this project's calls. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    // A UI graphic rebuilds its mesh from OnPopulateMesh when its vertices are dirty, at the end of the frame,
    // and hands it to its CanvasRenderer.
    [ExecuteInEditMode]
    public abstract class Graphic : MonoBehaviour
    {
        private static readonly List<Graphic> s_Dirty = new List<Graphic>();
        private static Material s_DefaultMaterial;
        private static Texture2D s_WhiteTexture;

        [SerializeField] private Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                    return m_Material;
                if (s_DefaultMaterial == null)
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return s_DefaultMaterial;
            }
            set
            {
                if (m_Material == value)
                    return;
                // Only the field changes in this stub, while Unity's setter also calls
                // SetMaterialDirty so that the renderer gets the new material.
                m_Material = value;
            }
        }

        public virtual Texture mainTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(4, 4);
                    var white = new Color[16];
                    for (int i = 0; i < white.Length; i++) white[i] = Color.white;
                    s_WhiteTexture.SetPixels(white);
                    s_WhiteTexture.Apply();
                }
                return s_WhiteTexture;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        protected virtual void OnEnable()
        {
            SetVerticesDirty();
        }

        protected virtual void OnDisable()
        {
            s_Dirty.Remove(this);
        }

        public virtual void SetVerticesDirty()
        {
            if (isActiveAndEnabled && !s_Dirty.Contains(this))
                s_Dirty.Add(this);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // This stub leaves an empty mesh, while Unity's Graphic fills a quad over its
            // RectTransform's rect in its color.
            vh.Clear();
        }

        // Called by the frame step after LateUpdate, as the canvas update before rendering.
        internal static void RebuildDirty()
        {
            var dirty = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (var graphic in dirty)
            {
                if (graphic == null || !graphic.isActiveAndEnabled)
                    continue;
                var renderer = graphic.canvasRenderer;
                if (renderer == null)
                    continue;
                using (var vh = new VertexHelper())
                {
                    graphic.OnPopulateMesh(vh);
                    var mesh = renderer.mesh ?? new Mesh();
                    vh.FillMesh(mesh);
                    renderer.mesh = mesh;
                }
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
