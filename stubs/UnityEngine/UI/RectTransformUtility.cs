// Stand-in for Unity: RectTransformUtility (screen ↔ world ↔ rect-local points through a camera; no camera = screen-space overlay).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        // Where the ray through the screen point meets the plane of the rect.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 normal = rect.rotation * Vector3.back;
            Vector3 a, b;
            if (cam == null) { a = new Vector3(screenPoint.x, screenPoint.y, 0); b = a + Vector3.forward; }
            else { a = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0)); b = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1)); }
            float denom = Vector3.Dot(normal, b - a);
            if (Mathf.Abs(denom) < 1e-6f) { worldPoint = Vector3.zero; return false; }
            // Here a plane behind the ray's start (t below zero) still gives a point and true;
            // Unity's plane raycast returns false for it.
            float t = Vector3.Dot(normal, rect.position - a) / denom;
            worldPoint = a + (b - a) * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) { localPoint = Vector2.zero; return false; }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
