// Stand-in for the Unity engine (UnityEngine): 2D colliders, Physics2D.OverlapPoint over objects' rects, and the camera.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public static class Physics2D
    {
        // The enabled collider on an active object whose world rect (position ± sizeDelta * lossyScale / 2) holds the point;
        // the topmost (last in hierarchy order: later roots, later siblings, children over parents) wins.
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D hit = null;
            foreach (var g in Engine.all) if (g.transform.par == null) Visit(g, point, ref hit);
            return hit;
        }
        static void Visit(GameObject g, Vector2 p, ref Collider2D hit)
        {
            if (!g.active || g.asset) return;
            var t = (RectTransform)g.transform;
            Vector3 c = t.position, s = t.lossyScale;
            float hw = System.Math.Abs(t.sizeDelta.x * s.x) / 2, hh = System.Math.Abs(t.sizeDelta.y * s.y) / 2;
            foreach (var col in g.comps)
                if (col is Collider2D c2 && c2.enabled && System.Math.Abs(p.x - c.x) <= hw && System.Math.Abs(p.y - c.y) <= hh) hit = c2;
            foreach (var ch in t.children) Visit(ch.go, p, ref hit);
        }
    }

    public class Camera : Behaviour
    {
        static Camera main_;
        public static Camera main => main_ ? main_ : (main_ = new GameObject("Main Camera").AddComponent<Camera>());
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
