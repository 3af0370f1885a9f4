// Stand-in for UnityEngine.Camera (+ CameraClearFlags, DepthTextureMode, RenderingPath): renders nothing, does real view maths.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4,
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3,
    }

    /// <summary>
    /// A camera looking along its forward axis (+z unrotated). Orthographic by default (this
    /// project is 2D; stand-in choice): the view is 2 * orthographicSize high and aspect times that
    /// wide, centred on the camera's position. A perspective camera uses a 60 degree field of view.
    /// Pixel size is the target texture's, else the Screen's (1920x1080 by default).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private const float FieldOfView = 60f;

        private bool m_Orthographic = true;
        private float m_OrthographicSize = 5f;
        private bool m_AspectSet;
        private float m_Aspect = 1f;
        private Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        private bool m_ClearStencilAfterLightingPass;
        private int m_CullingMask = -1;
        private DepthTextureMode m_DepthTextureMode = DepthTextureMode.None;
        private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
        private RenderTexture m_TargetTexture;

        // The search scans every live component, and each renderer asks for the main camera every
        // frame; so a found camera is kept for the rest of the frame while it still qualifies.
        private static Camera s_CachedMain;
        private static int s_CachedMainFrame = -1;

        static Camera()
        {
            EngineLoop.AfterReset += () => s_CachedMain = null;
        }

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                if (s_CachedMainFrame == Time.frameCount && IsMainCandidate(s_CachedMain))
                {
                    return s_CachedMain;
                }

                s_CachedMain = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (IsMainCandidate(camera))
                    {
                        s_CachedMain = camera;
                        s_CachedMainFrame = Time.frameCount;
                        break;
                    }
                }

                return s_CachedMain;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        /// <summary>Width / height: pixelWidth / pixelHeight unless set.</summary>
        public float aspect
        {
            get { return m_AspectSet ? m_Aspect : pixelWidth / (float)Math.Max(1, pixelHeight); }
            set
            {
                m_Aspect = value;
                m_AspectSet = true;
            }
        }

        public int pixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public bool clearStencilAfterLightingPass
        {
            get { return m_ClearStencilAfterLightingPass; }
            set { m_ClearStencilAfterLightingPass = value; }
        }

        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        public DepthTextureMode depthTextureMode
        {
            get { return m_DepthTextureMode; }
            set { m_DepthTextureMode = value; }
        }

        public RenderingPath renderingPath
        {
            get { return m_RenderingPath; }
            set { m_RenderingPath = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>Copies the other camera's settings, and its position and rotation.</summary>
        public void CopyFrom(Camera other)
        {
            if (other == null)
            {
                return;
            }

            m_Orthographic = other.m_Orthographic;
            m_OrthographicSize = other.m_OrthographicSize;
            m_AspectSet = other.m_AspectSet;
            m_Aspect = other.m_Aspect;
            m_BackgroundColor = other.m_BackgroundColor;
            m_ClearFlags = other.m_ClearFlags;
            m_ClearStencilAfterLightingPass = other.m_ClearStencilAfterLightingPass;
            m_CullingMask = other.m_CullingMask;
            m_DepthTextureMode = other.m_DepthTextureMode;
            m_RenderingPath = other.m_RenderingPath;
            m_TargetTexture = other.m_TargetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>Draws nothing.</summary>
        public void Render()
        {
        }

        /// <summary>Viewport: (0,0) bottom left to (1,1) top right; z = distance along the camera's forward axis.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            Vector3 offset = position - transform.position;
            float x = Vector3.Dot(offset, rotation * Vector3.right);
            float y = Vector3.Dot(offset, rotation * Vector3.up);
            float z = Vector3.Dot(offset, rotation * Vector3.forward);
            float halfHeight = HalfHeightAt(z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(
                halfWidth != 0f ? x / (2f * halfWidth) + 0.5f : 0.5f,
                halfHeight != 0f ? y / (2f * halfHeight) + 0.5f : 0.5f,
                z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            float x = (position.x - 0.5f) * 2f * halfWidth;
            float y = (position.y - 0.5f) * 2f * halfHeight;
            return transform.position + rotation * Vector3.right * x + rotation * Vector3.up * y + rotation * Vector3.forward * position.z;
        }

        /// <summary>Screen: pixels from the bottom left; z = distance along the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Math.Max(1, pixelWidth), position.y / Math.Max(1, pixelHeight), position.z));
        }

        /// <summary>Engine side: whether the box lies at least partly inside this camera's view.</summary>
        internal bool SeesBounds(Bounds bounds)
        {
            Quaternion rotation = transform.rotation;
            Vector3 cameraPosition = transform.position;
            Vector3 right = rotation * Vector3.right;
            Vector3 up = rotation * Vector3.up;
            Vector3 forward = rotation * Vector3.forward;
            float viewAspect = aspect;
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            float left = float.MaxValue;
            float rightmost = float.MinValue;
            float bottom = float.MaxValue;
            float top = float.MinValue;
            bool inFront = m_Orthographic;

            // Depth does not matter to an orthographic view, so the four x/y corners are enough.
            int corners = m_Orthographic ? 4 : 8;
            for (int corner = 0; corner < corners; corner++)
            {
                Vector3 offset = new Vector3(
                    (corner & 1) == 0 ? min.x : max.x,
                    (corner & 2) == 0 ? min.y : max.y,
                    (corner & 4) == 0 ? min.z : max.z) - cameraPosition;
                float depth = Vector3.Dot(offset, forward);
                if (!m_Orthographic && depth <= 0f)
                {
                    continue;
                }

                inFront = true;
                float halfHeight = HalfHeightAt(depth);
                float x = Vector3.Dot(offset, right) / (halfHeight * viewAspect);
                float y = Vector3.Dot(offset, up) / halfHeight;
                left = Math.Min(left, x);
                rightmost = Math.Max(rightmost, x);
                bottom = Math.Min(bottom, y);
                top = Math.Max(top, y);
            }

            // In view-relative units the view spans -1..1 on both axes.
            return inFront && left <= 1f && rightmost >= -1f && bottom <= 1f && top >= -1f;
        }

        private static bool IsMainCandidate(Camera camera)
        {
            return camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera";
        }

        private float HalfHeightAt(float distance)
        {
            if (m_Orthographic)
            {
                return m_OrthographicSize;
            }

            return distance * (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
        }
    }
}
