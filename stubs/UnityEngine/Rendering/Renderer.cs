// Stand-in for UnityEngine.Renderer: draws nothing; keeps material and sorting, gives world bounds and visibility in the main camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of the renderers. isVisible says whether the bounds lie at least partly in the main
    /// camera's view; each LateUpdate the renderer sends OnBecameVisible / OnBecameInvisible to its
    /// GameObject when that changes.
    /// </summary>
    public class Renderer : Component
    {
        private static readonly List<string> SortingLayerNames = new List<string> { "Default" };
        private static readonly Dictionary<Type, bool> VisibilityReceivers = new Dictionary<Type, bool>();

        private bool m_Enabled = true;
        private Material m_Material;
        private bool m_MaterialIsInstance;
        private string m_SortingLayerName = "Default";
        private int m_SortingLayerID;
        private int m_SortingOrder;
        private bool m_WasVisible;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>World-space axis-aligned box around what the renderer draws.</summary>
        public Bounds bounds
        {
            get { return ComputeWorldBounds(); }
        }

        public bool isVisible
        {
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }

                // Only the main camera counts here; Unity's isVisible is true when any camera, the
                // Scene view included, renders the object.
                Camera camera = Camera.main;
                return camera != null && camera.SeesBounds(bounds);
            }
        }

        /// <summary>This renderer's own material: the shared one is copied on first access.</summary>
        public Material material
        {
            get
            {
                if (!m_MaterialIsInstance)
                {
                    Material shared = sharedMaterial;
                    if (shared == null)
                    {
                        return null;
                    }

                    m_Material = new Material(shared);
                    m_Material.name = shared.name + " (Instance)";
                    m_MaterialIsInstance = true;
                }

                return m_Material;
            }
            set
            {
                m_Material = value;
                m_MaterialIsInstance = value != null;
            }
        }

        public Material sharedMaterial
        {
            get
            {
                if (m_Material == null && DefaultShaderName != null)
                {
                    m_Material = new Material(Shader.Find(DefaultShaderName));
                    m_Material.name = "Sprites-Default";
                }

                return m_Material;
            }
            set
            {
                m_Material = value;
                m_MaterialIsInstance = false;
            }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set
            {
                // IDs here are positions in the name list, whereas Unity's sorting layer IDs are
                // unique numbers not tied to layer order.
                m_SortingLayerID = value;
                m_SortingLayerName = value >= 0 && value < SortingLayerNames.Count ? SortingLayerNames[value] : string.Empty;
            }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set
            {
                m_SortingLayerName = value ?? "Default";
                int id = SortingLayerNames.IndexOf(m_SortingLayerName);
                if (id < 0)
                {
                    // An unknown name is added as a new layer here; Unity does not create sorting
                    // layers this way, as they come from the project's settings.
                    SortingLayerNames.Add(m_SortingLayerName);
                    id = SortingLayerNames.Count - 1;
                }

                m_SortingLayerID = id;
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>Engine side: the shader of the material a new renderer of this kind has, or null for none.</summary>
        internal virtual string DefaultShaderName
        {
            get { return null; }
        }

        /// <summary>Engine side: world bounds; a renderer with nothing to draw is a point at its position.</summary>
        internal virtual Bounds ComputeWorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>Engine side: the world box around a box given in this transform's local space.</summary>
        internal Bounds LocalToWorldBounds(Bounds local)
        {
            Vector3 scale = Vector3.one;
            for (Transform current = transform; current != null; current = current.parent)
            {
                scale = Vector3.Scale(scale, current.localScale);
            }

            Quaternion rotation = transform.rotation;
            Vector3 position = transform.position;
            Vector3 axisX = rotation * Vector3.right * scale.x;
            Vector3 axisY = rotation * Vector3.up * scale.y;
            Vector3 axisZ = rotation * Vector3.forward * scale.z;
            Vector3 min = local.min;
            Vector3 max = local.max;
            float loX = float.MaxValue, loY = float.MaxValue, loZ = float.MaxValue;
            float hiX = float.MinValue, hiY = float.MinValue, hiZ = float.MinValue;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 world = position
                    + axisX * ((corner & 1) == 0 ? min.x : max.x)
                    + axisY * ((corner & 2) == 0 ? min.y : max.y)
                    + axisZ * ((corner & 4) == 0 ? min.z : max.z);
                loX = Math.Min(loX, world.x);
                loY = Math.Min(loY, world.y);
                loZ = Math.Min(loZ, world.z);
                hiX = Math.Max(hiX, world.x);
                hiY = Math.Max(hiY, world.y);
                hiZ = Math.Max(hiZ, world.z);
            }

            Bounds result = new Bounds();
            result.SetMinMax(new Vector3(loX, loY, loZ), new Vector3(hiX, hiY, hiZ));
            return result;
        }

        /// <summary>
        /// In Unity the engine sends these messages itself as cameras render; here they follow the
        /// main camera, checked once per LateUpdate.
        /// </summary>
        private void LateUpdate()
        {
            // Visibility is only worked out for objects that have someone to tell.
            if (!m_WasVisible && !HasVisibilityReceiver())
            {
                return;
            }

            bool visible = isVisible;
            if (visible != m_WasVisible)
            {
                m_WasVisible = visible;
                SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
        }

        private bool HasVisibilityReceiver()
        {
            foreach (Component component in GetComponents<Component>())
            {
                Type type = component.GetType();
                bool receives;
                lock (VisibilityReceivers)
                {
                    if (!VisibilityReceivers.TryGetValue(type, out receives))
                    {
                        receives = Messages.Find(type, "OnBecameVisible") != null || Messages.Find(type, "OnBecameInvisible") != null;
                        VisibilityReceivers[type] = receives;
                    }
                }

                if (receives)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnDisable()
        {
            m_WasVisible = false;
        }
    }
}
