// Stand-in for Unity's Camera: a perspective or orthographic view placed by its transform, with the
// projections between world, viewport and screen that the game asks for.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        public Rect pixelRect
        {
            // pixelRect always scales by the Screen size and ignores targetTexture; Unity measures
            // against the render texture's size when one is set.
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        // Half the view's height at a distance z in front of the camera.
        float HalfHeight(float z)
        {
            return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        float Aspect
        {
            get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(p.z);
            float w = h * Aspect;
            return new Vector3(p.x / (2f * w) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            float w = h * Aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 origin = ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * new Vector3(0f, 0f, 1f) : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
